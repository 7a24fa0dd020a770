using UnityEngine;

/// <summary>
/// One of the six pockets, a trigger tagged "Pot". GameManager gives it the power-up of the coming turn;
/// the first ball other than the white potted into it hands that power-up to the player in turn as a
/// spell, and empties the pocket.
/// </summary>
public class Pocket : MonoBehaviour
{
    public bool isInitializing;
    private CatalystType powerUp = CatalystType.NONE;
    private PhotonView photonView;

    private void Awake()
    {
        photonView = GetComponent<PhotonView>();
    }

    /// <summary>
    /// Sent to every client, so all of them hold the same power-up. NONE leaves the pocket empty.
    /// </summary>
    public void Initialize(CatalystType type)
    {
        isInitializing = true;
        photonView.RPC("RPC_SetPowerUp", PhotonTargets.All, type);
    }

    [PunRPC]
    private void RPC_SetPowerUp(CatalystType type)
    {
        powerUp = type;
        isInitializing = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        Ball ball = other.GetComponent<Ball>();
        if (ball && !ball.IsWhite() && powerUp != CatalystType.NONE)
        {
            GameManager.Instance.GetCurrentPlayer().GetSpells().Add(new PlayerSpell { type = powerUp });
            powerUp = CatalystType.NONE;
        }
    }

    public CatalystType GetPowerUp()
    {
        return powerUp;
    }
}
