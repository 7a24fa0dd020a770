/*
 * A spell that shows an aura over its catalyst ball while that ball is active, potted and not
 * mid-pot. Once the opposing player's input phase begins, it plays an explosion and its sounds and
 * places a canopy over every pocket. The canopies are children of the spell, so they go when the
 * owner destroys it after the phase is neither WAIT_PLAYER_INPUT nor GAME. Unlike Freeze,
 * activation runs locally on each client, with no RPC.
 */
using UnityEngine;

public class ShadowCanopy : Spell {

    [SerializeField]
    private GameObject explosionPrefab;

    [SerializeField]
    private GameObject canopyPrefab;

    [SerializeField]
    private GameObject aura;

    bool activated;

    void Update() {
        aura.transform.rotation = Quaternion.identity;

        // catalystManager is the transform set by CatalystManager and may carry no Ball, in which
        // case the aura is hidden.
        Ball ball = catalystManager.GetComponent<Ball>();

        if (ball) {
            aura.transform.position = ball.transform.position;
            aura.gameObject.SetActive(ball.isActive && !ball.isBeingPoted && ball.isPoted && !activated);
        }
        else {
            aura.SetActive(false);
        }

        GameState gameState = GameManager.Instance.GetGameState();
        var isWaitingInput = gameState.phase == GamePhase.WAIT_PLAYER_INPUT;
        var isOtherPlayersTurn = gameState.currentPlayer != playerSide;

        if (isWaitingInput && isOtherPlayersTurn && !activated) {
            ActivateShadow();
        }

        var shouldDestroy = gameState.phase != GamePhase.WAIT_PLAYER_INPUT && gameState.phase != GamePhase.GAME;

        if (activated && shouldDestroy && photonView.isMine) {
            DestroySelf();
        }
    }

    private void ActivateShadow() {
        aura.SetActive(false);

        // Explosion
        var explosion = Instantiate(explosionPrefab, transform.position, explosionPrefab.transform.rotation);
        // The explosion has no parent, so it is removed on its own after two seconds.
        Destroy(explosion, 2f);

        foreach (AudioSource soundSrc in GetComponents<AudioSource>()) {
            soundSrc.Play();
        }

        // Canopy
        foreach (Pocket pocket in GameManager.Instance.GetPockets()) {
            // Keeps the prefab's own z, so each canopy sits at a set depth over its pocket's x and
            // y.
            Instantiate(canopyPrefab,
                new Vector3(
                    pocket.transform.position.x, pocket.transform.position.y,
                    canopyPrefab.transform.position.z
                ),
                canopyPrefab.transform.rotation,
                transform
            );
        }
        activated = true;
    }
}
