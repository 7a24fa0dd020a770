/*
 * Holds one catalyst type per object, synced over Photon from the owner, and mirrors it each frame
 * as a child catalyst built from the matching prefab. When the owner's object is hit by the white
 * ball or enters a trigger, the owner broadcasts RPC_ActivateCatalyst. The owner's run of that
 * call allocates a view id and buffers RPC_InstantiateSpell, and each client that runs it spawns
 * the catalyst's spell prefab and resets the type to NONE. SetActivatedCatalyst arms it; the type
 * is the shared state, and the child instance follows it.
 */
using System.Collections.Generic;
using UnityEngine;

public class CatalystManager : MonoBehaviour {

    [SerializeField]
    public List<Catalyst> catalystsPrefabs;

    /// <summary>
    /// Only the owner's value lasts, because OnPhotonSerializeView overwrites it on other clients
    /// with the streamed value.
    /// </summary>
    CatalystType activatedCatalystType = CatalystType.NONE;
    Catalyst activatedCatalist;

    PhotonView photonView;

    void Start() {
        photonView = GetComponent<PhotonView>();
    }

    /// <summary>
    /// Photon calls this while the view observes the component: the owner writes the enum and the
    /// others read it back, so the type spreads only when it is set on the owner.
    /// </summary>
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        if (stream.isWriting) {
            stream.SendNext(this.activatedCatalystType);
        } else {
            this.activatedCatalystType = (CatalystType)stream.ReceiveNext();
        }
    }

    /// <summary>
    /// Keeps the child in step with the type: NONE destroys an existing child, and any other type
    /// instantiates the first prefab whose GetCatalystType matches, when no child exists. A change
    /// from one non-NONE type to another keeps the old child.
    /// </summary>
    void Update() {
        if (activatedCatalystType == CatalystType.NONE) {
            if (activatedCatalist) {
                Destroy(activatedCatalist.gameObject);
            }
        }
        else if (activatedCatalist == null) {
            activatedCatalist = Instantiate<Catalyst>(catalystsPrefabs.Find(c => c.GetCatalystType() == activatedCatalystType), transform);
        }

        if (activatedCatalist) {
            // Reset every frame so the child stays upright while the parent rotates.
            activatedCatalist.transform.rotation = Quaternion.identity;
        }
    }

    [PunRPC]
    void RPC_ActivateCatalyst() {
        // Every client runs this, but it returns at once where the type is already NONE.
        if (activatedCatalystType == CatalystType.NONE) {
            return;
        }
        Catalyst c = GetActivatedCatalyst();
        if (photonView.isMine && c) {
            // The owner allocates the view id and sends it so the spell has the same PhotonView id
            // on every client. AllBuffered lets late joiners create it too, from the sent type, as
            // they have no catalyst child.
            int id = PhotonNetwork.AllocateViewID();
            int playerSide = GameManager.Instance.GetCurrentPlayer().order;
            photonView.RPC("RPC_InstantiateSpell", PhotonTargets.AllBuffered, id, playerSide, c.GetCatalystType());
        }
    }

    [PunRPC]
    void RPC_InstantiateSpell(int spellId, int playerSide, CatalystType catalystType) {
        // Looks up the prefab by the sent type rather than using the child, so it works on clients
        // that never built one.
        Catalyst c = catalystsPrefabs.Find(p => p.GetCatalystType() == catalystType);
        GameObject instance = Instantiate(c.GetSpellPrefab(), transform.position, Quaternion.identity);

        Spell s = instance.GetComponent<Spell>();
        s.SetCatalystManager(transform);
        s.SetPlayerSide(playerSide);
        s.SetPhotonViewID(spellId);

        // Cleared on each client that runs this, so the child is destroyed on that client's next
        // Update.
        activatedCatalystType = CatalystType.NONE;
    }

    void OnCollisionEnter(Collision collision) {
        bool isBall = collision.transform.CompareTag("Ball");
        // Only the owner reacts, only to objects tagged Ball, and then only when the white ball
        // hits and the catalyst asks for activation on collision.
        if (photonView && photonView.isMine && isBall) {
            Ball ball = collision.transform.GetComponent<Ball>();
            Catalyst cat = GetActivatedCatalyst();
            if (ball.IsWhite() && cat && cat.ShouldActivateOnCollision()) {
                photonView.RPC("RPC_ActivateCatalyst", PhotonTargets.All);
            }
        }
    }

    void OnTriggerEnter(Collider other) {
        // On the owner, entering any trigger either fires the catalyst, if it asks for activation
        // on pocket, or clears the type, which removes the catalyst on other clients through
        // serialization.
        if (photonView.isMine) {
            Catalyst cat = GetActivatedCatalyst();
            if (cat && cat.ShouldActivateOnPocket()) {
                photonView.RPC("RPC_ActivateCatalyst", PhotonTargets.All);
            } else {
                this.activatedCatalystType = CatalystType.NONE;
            }
        }
    }

    /// <summary>
    /// Sets the type locally; other clients get it only through OnPhotonSerializeView from the
    /// owner.
    /// </summary>
    public void SetActivatedCatalyst(CatalystType c) {
        activatedCatalystType = c;
    }

    Catalyst GetActivatedCatalyst() {
        return activatedCatalist;
    }
}
