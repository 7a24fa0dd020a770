/*
 * A spell that, during its side's input phase, shows a button beside the cue ball. Pressing it, or
 * the current player's Fire4 input, moves the white ball back to an earlier recorded position and
 * plays a blast at the catalyst and at the white ball on all clients. Update also spawns an aura
 * while it is that side's turn. The owner destroys the spell once the turn passes, and
 * CleanBeforeDestroy then removes the aura. GetWhiteBallOldPosition reads the ball's position
 * history and keeps one saved position between calls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas)), RequireComponent(typeof(GraphicRaycaster))]
public class Timereaver : Spell {

    [SerializeField]
    private GameObject auraPrefab, blastPrefab, buttonPrefab;

    Vector3 whiteBallOriginalPosition;

    Button cueBallButton;
    Canvas canvas;

    AudioSource audioSrc;

    GameObject aura;

    protected override void Awake() {
        base.Awake();
        canvas = GetComponent<Canvas>();
        audioSrc = GetComponent<AudioSource>();
        var buttonInstance = Instantiate(
            buttonPrefab, Vector3.zero,
            buttonPrefab.transform.rotation, transform
        );
        cueBallButton = buttonInstance.GetComponent<Button>();
        cueBallButton.onClick.AddListener(OnActivation);
        buttonInstance.SetActive(false);
    }

    private void OnActivation() {
        // Only a client whose current player is local may act; the blasts reach the others through
        // RPCs.
        if (!GameManager.Instance.GetCurrentPlayer().isMine()) {
            return;
        }
        Vector3 oldPosition = GetWhiteBallOldPosition();
        GameManager.Instance.MoveWhiteBall(oldPosition);

        Vector3 newWhitePos = GameManager.Instance.GetWhiteBallPosition();

        // Blast positions are sent as values, so every client plays them at the same spots.
        photonView.RPC("RPC_InstantiateBlast", PhotonTargets.All, catalystManager.position);
        photonView.RPC("RPC_InstantiateBlast", PhotonTargets.All, newWhitePos);
    }

    void Update() {
        GameState gameState = GameManager.Instance.GetGameState();
        var isWaitingInput = gameState.phase == GamePhase.WAIT_PLAYER_INPUT;
        var isMyTurn = gameState.currentPlayer == playerSide;

        if (!aura && isMyTurn) {
            aura = Instantiate(auraPrefab);
        }

        // Places the button 0.7 to the left of the white ball and 10 along negative z.
        Vector3 offset = new Vector3(-0.7f, 0, -10);

        // The button shows beside the cue ball during the owner's input phase.
        cueBallButton.gameObject.SetActive(isWaitingInput && isMyTurn);
        cueBallButton.transform.position = GameManager.Instance.GetWhiteBallPosition() + offset;

        // The axis name embeds the current player's order; for order 1 it reads Fire4[1].
        if (cueBallButton.gameObject.activeSelf && Input.GetButtonDown("Fire4[" + GameManager.Instance.GetCurrentPlayer().order + "]")) {
            OnActivation();
        }

        // This also runs on the first frame if the spell starts on the other side's turn;
        // DestroySelf acts only on the owner.
        if (!isMyTurn) {
            DestroySelf();
        }
    }

    /// <summary>
    /// With a history ending in P, Q and the ball at Q, it saves Q and returns P. If the ball
    /// already sits at the second-last entry, it returns the position saved on the last call
    /// instead. With fewer than two entries, it compares the ball's position with the origin.
    /// </summary>
    private Vector3 GetWhiteBallOldPosition() {
        Vector3 currentWhitePos = GameManager.Instance.GetWhiteBallPosition();
        List<Vector3> whitePositionHistory = GameManager.Instance.GetGameState().balls.Find(b => b.IsWhite()).GetPositionHistory();
        Vector3 oldWhitePos = Vector3.zero;

        if (whitePositionHistory.Count > 1) {
            oldWhitePos = whitePositionHistory[whitePositionHistory.Count - 2];
        }

        if (currentWhitePos == oldWhitePos) {
            return whiteBallOriginalPosition;
        }
        whiteBallOriginalPosition = currentWhitePos;
        return oldWhitePos;
    }

    protected override void CleanBeforeDestroy() {
        Destroy(aura);
    }

    [PunRPC]
    private void RPC_InstantiateBlast(Vector3 blastPos) {
        var blast = Instantiate(blastPrefab, blastPos, blastPrefab.transform.rotation);
        Destroy(blast, 5f);
        audioSrc.Play();
    }
}
