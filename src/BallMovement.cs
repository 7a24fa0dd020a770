/*
 * Moves a ball's Rigidbody and smooths its copies on other clients. The owner sends position,
 * rotation, velocity and angular velocity; other clients store these as targets and lerp toward
 * them. Once a copy reaches its target during the GAME phase, it switches to local physics with
 * the received velocities until the next packet arrives. The Rigidbody constraint tells the state:
 * None while falling or on the rail, where Update leaves it alone, FreezePositionZ in normal play
 * and FreezeAll while frozen.
 */
using UnityEngine;

public class BallMovement : MonoBehaviour
{
    [SerializeField]
    float smoothMove = 0.25f;
    Vector3 TargetPosition;
    Vector3 TargetVelocity;
    Vector3 TargetAngularVelocity;
    Quaternion TargetRotation;
    Quaternion initRotation;
    /// <summary>
    /// Velocity is compared squared, so 0.005 corresponds to a speed of about 0.07; angular speed
    /// is compared directly.
    /// </summary>
    float minVelocity = 0.005f;
    float minAngularVelocity = 0.25f;
    PhotonView photonView;
    Rigidbody rgbd;
    bool isSimulatingMovement;


    // Use this for initialization
    void Start()
    {
        rgbd = GetComponent<Rigidbody>();
        photonView = GetComponent<PhotonView>();
        initRotation = transform.rotation;
        TargetPosition = transform.position;
        TargetRotation = transform.rotation;

        //When we hit a ball with too much velocity they st clip the console (velocity over 100+). Because of that I put the max here
        rgbd.maxAngularVelocity = 150f;
    }

    void Update()
    {
        // Unconstrained balls (falling into a pocket or rolling on the rail) are left to the physics
        if (rgbd.constraints == RigidbodyConstraints.None)
        {
            return;
        }

        var isGamePhase = GameManager.Instance.GetGameState().phase == GamePhase.GAME;

        if (!photonView.isMine)
        {
            // Unity's Vector3 equality is approximate, so this fires once the lerp has settled on
            // the last received position.
            if (transform.position == TargetPosition && isGamePhase)
            {
                InitiateMovementSimulation();
            }

            // A smoothMove of 0 turns smoothing off.
            if (smoothMove > 0f && !isSimulatingMovement) 
            {
                SmoothMove();
            }

            return;
        } 

        if (photonView.isMine && !IsMoving()) // Stop ball if it isn't moving otherwise it accumulate strenghts and get weird
        {
            rgbd.velocity = Vector3.zero;
            rgbd.angularVelocity = Vector3.zero;
        }
    }

    #region NETWORKING
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(transform.position);
            stream.SendNext(transform.rotation);
            stream.SendNext(rgbd.velocity);
            stream.SendNext(rgbd.angularVelocity);

            TargetPosition = transform.position;
            TargetRotation = transform.rotation;
        }
        else
        {
            // Each new packet ends any local simulation so the copy lerps toward the fresh target
            // again.
            StopMovementSimulation();
            TargetPosition = (Vector3)stream.ReceiveNext();
            TargetRotation = (Quaternion)stream.ReceiveNext();
            TargetVelocity = (Vector3)stream.ReceiveNext();
            TargetAngularVelocity = (Vector3)stream.ReceiveNext();
        }
    }
    #endregion

    #region MOVEMENT
    void SmoothMove() {
        // Each frame covers a quarter of the remaining gap: from 4 units away the step is 1.
        // Dividing by timeScale keeps the 500 degrees per second turn rate from slowing when time
        // is scaled.
        transform.position = Vector3.Lerp(transform.position, TargetPosition, smoothMove);
        transform.rotation = Quaternion.RotateTowards(transform.rotation, TargetRotation, 500 * (Time.deltaTime / Time.timeScale));
    }

    void InitiateMovementSimulation()
    {
        isSimulatingMovement = true;
        rgbd.velocity = TargetVelocity;
        rgbd.angularVelocity = TargetAngularVelocity;
    }

    void StopMovementSimulation() {
        isSimulatingMovement = false;
    }

    public bool IsMoving() {
        return rgbd.velocity.sqrMagnitude >= minVelocity || rgbd.angularVelocity.magnitude >= minAngularVelocity;
    }

    public void MoveToRail() {
        // Releasing every constraint also makes Update skip this ball.
        rgbd.constraints = RigidbodyConstraints.None;
        rgbd.velocity = new Vector3(1, 0, 0);
        rgbd.angularVelocity = Vector3.zero;
        rgbd.transform.position = GameManager.Instance.railBallSpawnPoint.position;
    }

	public void Fall(){
		rgbd.constraints = RigidbodyConstraints.None;
		Vector3 velo = rgbd.velocity;
		// The fall keeps x and y velocity and forces z to 5, which the normal Z freeze would
		// otherwise block.
		velo.z = 5;
		rgbd.velocity = velo;
	}

    public void Stop(){
		rgbd.velocity = Vector3.zero;
		rgbd.angularVelocity = Vector3.zero;
    }

    public void Init(){
        rgbd.constraints = RigidbodyConstraints.FreezePositionZ;
        Stop();
    }

    public void Freeze() {
        rgbd.constraints = RigidbodyConstraints.FreezeAll;
    }

    public void Unfreeze() {
        // The ball stays fully frozen while an active Freeze spell has selected it; otherwise only
        // Z is locked.
        var freeze = (Freeze)GameManager.Instance.GetGameState()
            .spells.Find(s => s.GetType() == typeof(Freeze));

        var isFreezed = freeze && freeze.isActive && freeze.selectedBall == this;

        if (isFreezed)
        {
            rgbd.constraints = RigidbodyConstraints.FreezeAll;
        }
        else
        {
            rgbd.constraints = RigidbodyConstraints.FreezePositionZ;
        }
    }

    #endregion
}
