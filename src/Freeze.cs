/*
 * A spell that, once the opposing player's input phase begins, picks a random un-potted ball that
 * player could play, and on every client stores it as selectedBall and sets isActive. Update
 * drives it: while active it keeps an aura on the selected ball, it triggers the pick, and on the
 * owner it destroys the spell once the phase is neither WAIT_PLAYER_INPUT nor GAME. Only the owner
 * picks, and the others get the choice through a buffered RPC.
 */
using System.Collections.Generic;
using UnityEngine;

public class Freeze : Spell {

    [SerializeField]
    private GameObject aura;

    private BallMovement _selectedBall;
    public BallMovement selectedBall {
        get {
            return _selectedBall;
        }
    }

    protected override void Start() {
        base.Start();
    }

    void Update() {
        if (isActive) {
            aura.transform.rotation = Quaternion.identity;
            aura.transform.position = selectedBall.transform.position;
        }
        aura.SetActive(isActive);

        GameState gameState = GameManager.Instance.GetGameState();
        var isWaitingInput = gameState.phase == GamePhase.WAIT_PLAYER_INPUT;
        // The spell belongs to playerSide, so it acts on the opponent's turn.
        var isOtherPlayersTurn = gameState.currentPlayer != playerSide;

        // Runs every frame until the RPC sets isActive; non-owners call it too but return at once.
        if (isWaitingInput && isOtherPlayersTurn && !isActive) {
            ActivateFreeze();
        }

        var shouldDestroy = gameState.phase != GamePhase.WAIT_PLAYER_INPUT && gameState.phase != GamePhase.GAME;

        if (isActive && shouldDestroy && photonView.isMine) {
            DestroySelf();
        }
    }

    private void ActivateFreeze() {
        if (!photonView.isMine) {
            return;
        }
        BallType currentPlayerBallType = GameManager.Instance.GetCurrentPlayer().playerBallType;
        // NONE means no group is assigned yet, so every un-potted ball is a candidate.
        bool isSelectingColors = currentPlayerBallType != BallType.NONE;

        List<Ball> balls = null;
        if (isSelectingColors) {
            balls = GameManager.Instance.GetGameState().balls.FindAll(b => !b.isPoted && b.GetBallType() == currentPlayerBallType);
            // A group potted out on a shot that left the type unchanged (a scratch) leaves the 8 as
            // the player's ball.
            if (balls.Count == 0) {
                balls = GameManager.Instance.GetGameState().balls.FindAll(b => !b.isPoted && b.IsBall8());
            }
        } else {
            balls = GameManager.Instance.GetGameState().balls.FindAll(b => !b.isPoted);
        }

        int index = Random.Range(0, balls.Count);
        // AllBuffered, so late joiners apply the same choice.
        photonView.RPC("RPC_FreezeSelectedBall", PhotonTargets.AllBuffered, balls[index].number);
    }

    [PunRPC]
    private void RPC_FreezeSelectedBall(int ballNumber) {
        _isActive = true;
        _selectedBall = GameManager.Instance.GetGameState().balls.Find(b => b.number == ballNumber).GetComponent<BallMovement>();
    }
}
