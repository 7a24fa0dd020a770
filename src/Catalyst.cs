using UnityEngine;

/// <summary>
/// Sits on a ball while a spell is put on it. It fires the spell prefab when the white ball hits its ball,
/// or when its ball is potted, as the prefab is set.
/// </summary>
public class Catalyst : MonoBehaviour {

    [SerializeField]
    private CatalystType type;
    [SerializeField]
    private GameObject spellPrefab;
    [SerializeField]
    private bool activateOnCollision = true;
    [SerializeField]
    private bool activateOnPocket;

    public CatalystType GetCatalystType() {
        return type;
    }

    public GameObject GetSpellPrefab() {
        return spellPrefab;
    }

    public bool ShouldActivateOnCollision() {
        return activateOnCollision;
    }

    public bool ShouldActivateOnPocket() {
        return activateOnPocket;
    }
}
