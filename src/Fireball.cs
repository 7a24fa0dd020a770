/*
 * A spell that throws two fireballs from its catalyst ball, one turned 30 degrees up and one 30
 * degrees down from the line from the white ball to the catalyst ball. The first, spawned by
 * CatalystManager, finds fewer than two fireballs registered, takes the upward course and
 * network-instantiates a second copy that carries the catalyst ball's number. That copy finds its
 * ball in Awake, counts two and takes the downward course. The owner destroys each one after ten
 * seconds.
 */
using UnityEngine;
using System.IO;

public class Fireball : Spell {

    [SerializeField]
    private string fireballPath;

    private Rigidbody rgbd;

    [SerializeField]
    private float force = 200f;

    /// <summary>
    /// The second fireball is spawned with its catalyst ball's number as instantiation data, and is
    /// the player in turn's, as the first one.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        if (photonView.instantiationData != null) {
            catalystManager = GameManager.Instance.GetBallByNumber((int)photonView.instantiationData[0]).transform;
            SetPlayerSide(GameManager.Instance.GetCurrentPlayer().order);
        }
    }

    protected override void Start() {
        base.Start();
        rgbd = GetComponent<Rigidbody>();

        Ball catalystBall = catalystManager.GetComponent<Ball>();

        if (photonView.isMine) {
            Ball whiteBall = GameManager.Instance.GetBallByNumber(0);

            Vector3 projectionDirection = catalystBall.transform.position - whiteBall.transform.position;
            // This z has no effect on the result, because rotating about z keeps it separate and
            // it is zeroed on both rotated vectors below.
            projectionDirection.z = catalystBall.transform.position.z;

            // Rotates about the z axis, turning the direction 30 degrees each way in the xy plane.
            Vector3 up = Quaternion.Euler(0, 0, 30f) * projectionDirection;
            Vector3 down = Quaternion.Euler(0, 0, -30f) * projectionDirection;
            up.z = 0;
            down.z = 0;

            if (GetActivatedSpellsOfThisType() < 2) {
                ActivateEnchant(catalystBall.transform.position);
                // Offset from the ball by the whole rotated vector, so the start distance grows
                // with the gap between the white ball and the catalyst ball.
                transform.position = catalystBall.transform.position + up;
                rgbd.AddForce(up.normalized * force);
                // Passing the ball number lets the copy's Awake restore catalystManager and the
                // side, which RPC_InstantiateSpell sets only for the first fireball.
                PhotonNetwork.Instantiate(Path.Combine("Prefabs", fireballPath), catalystBall.transform.position,
                    Quaternion.identity, 0, new object[] { catalystBall.number }
                );
            } else {
                transform.position = catalystBall.transform.position + down;
                rgbd.AddForce(down.normalized * force);
            }
            Invoke("DestroySelf", 10f);
        }
    }
}
