/*
 * A spell that, on its owner's client, pushes each rigidbody within blastRadius directly away from
 * its centre with blastForce, then destroys itself across the network after five seconds.
 */
using UnityEngine;

public class Combustion : Spell {

    [SerializeField]
    private float blastRadius = 3f;
    [SerializeField]
    private float blastForce = 10f;
    protected override void Start() {
        base.Start();
        if (photonView.isMine) {
            Collider[] blownBalls = Physics.OverlapSphere(transform.position, blastRadius);

            foreach (Collider b in blownBalls) {
                Rigidbody rgbd = b.GetComponent<Rigidbody>();
                if (rgbd) {
                    Vector3 force = b.transform.position - transform.position;
                    // The direction is normalized, so every body gets the same push whatever its
                    // distance.
                    rgbd.AddForce(force.normalized * blastForce);
                }
            }
            Invoke("DestroySelf", 5f);
        }
    }
}
