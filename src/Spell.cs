/*
 * Base for spells: Awake caches the PhotonView, and Start plays the enchant at the catalyst,
 * enforces the per-type limit, registers with GameManager and shows a summon sprite for ten
 * seconds. The shown subclasses override Awake and Start and call the base first. On the owner,
 * DestroySelf sends a buffered RPC so every client runs CleanBeforeDestroy and then destroys the
 * object, and OnDestroy unregisters it. SetCatalystManager, SetPlayerSide and SetPhotonViewID are
 * called by the creator right after instantiation, before Start runs.
 */
using UnityEngine;

public class Spell : MonoBehaviour {

    public bool hideTargetLines = false;
    public bool affectOwner = false;
    [SerializeField]
    public Sprite iconSprite;
    [SerializeField]
    protected GameObject enchantPrefab;
    [SerializeField]
    private GameObject summonPrefab;
    [SerializeField]
    public Sprite summonIcon;

    protected Transform catalystManager;
    protected int _playerSide;
    public int playerSide {
        get {
            return _playerSide;
        }
    }
    protected PhotonView photonView;

    protected bool _isActive;
    public bool isActive {
        get {
            return _isActive;
        }
    }
    public bool isGamePhaseSpell = true;
    public int simultaneousSpellsQuantityAllowed = 3;
    public bool followCatalystBall = true;
    public bool activateEnchantOnStart = true;
    public void SetCatalystManager(Transform cm) {
        catalystManager = cm;
    }

    protected virtual void Awake() {
        photonView = GetComponent<PhotonView>();
    }

    protected virtual void Start() {
        if (activateEnchantOnStart && catalystManager) {
            ActivateEnchant(catalystManager.position);
        }

        // Counted before AddSpell, so with the default limit of 3 a fourth copy destroys itself; a
        // copy at the limit is never registered.
        var sameSpellCount = GetActivatedSpellsOfThisType();

        if (sameSpellCount >= simultaneousSpellsQuantityAllowed) {
            // Only the owner sends the destroy RPC; on other clients the copy stays until that RPC
            // arrives.
            DestroySelf();
            return;
        }

        GameManager.Instance.AddSpell(this);

        if (summonPrefab) {
            var summon = Instantiate(summonPrefab);
            summon.GetComponent<SpriteRenderer>().sprite = summonIcon;
            Destroy(summon, 10f);
        }
    }

    public void SetPhotonViewID(int newId) {
        // Must match on every client so that RPCs reach the same spell; CatalystManager passes an
        // id allocated by the caster's owner.
        photonView.viewID = newId;
    }

    public void SetPlayerSide(int playerSide) {
        this._playerSide = playerSide;
    }

    public int GetPlayerSide() {
        return playerSide;
    }

    void Update() {
        if (followCatalystBall && catalystManager) {
            transform.position = catalystManager.position;
        }
    }

    protected void ActivateEnchant(Vector3 enchantPos) {
        if (enchantPrefab) {
            // The enchant is parented to this spell and removed after ten seconds.
            GameObject enchant = Instantiate(enchantPrefab, transform);
            Destroy(enchant, 10f);
        }
    }

    protected void DestroySelf() {
        if (photonView.isMine) {
            photonView.RPC("RPC_DestroySelf", PhotonTargets.AllBuffered);
        }
    }

    protected virtual void CleanBeforeDestroy() { }

    private void OnDestroy() {
        // Unregisters on every destruction, on whichever client it happens.
        GameManager.Instance.RemoveSpell(this);
    }

    protected int GetActivatedSpellsOfThisType() {
        // Matches on the runtime type, so each subclass is counted separately.
        return GameManager.Instance.GetGameState().spells.FindAll(s => s.GetType() == GetType()).Count;
    }

    [PunRPC]
    protected void RPC_DestroySelf() {
        CleanBeforeDestroy();
        Destroy(gameObject);
    }
}
