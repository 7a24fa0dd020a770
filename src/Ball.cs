/*
 * Runs one pool ball in a Photon-networked game: it takes its number from spawn data, registers
 * with GameManager, forwards mouse input to the current player, plays hit sounds and reports pots.
 * A pot is detected only by the ball's owner and broadcast through RPC_OnPotedBall, which makes
 * every client drop the ball, hide it a second later and, for coloured balls, send it to the rail
 * 3.5 seconds after that. Shoot puts the white ball on a temporary layer that FixedUpdate watches
 * until the ball overlaps another one. InitializeBall must gain ownership before it replaces a
 * potted white ball, freezes the ball and resets the per-turn state on every client.
 */
using System.Collections;
using System.Collections.Generic;
using PigeonCoopToolkit.Effects.Trails;
using UnityEngine;
using com.ootii.Messages;

public class Ball : MonoBehaviour
{
    /// <summary>
    /// Ball number: 0 is the white ball, 1 to 7 solid, 8 the eight ball and above 8 striped, per
    /// the type checks below. It also indexes ballTextures.
    /// </summary>
    public int number;
    [SerializeField] Renderer ballMesh;
    [SerializeField] AudioSource hitBallAudio;
    [SerializeField] AudioSource hitBumperAudio;
    [SerializeField] AudioSource hitPotAudio;
    [SerializeField] AudioSource rollingRailAudio;
    [SerializeField] Texture[] ballTextures;
    [SerializeField] SpriteRenderer fakeShadow;
    [SerializeField] bool _isPoted;
    [SerializeField] Trail trail;
    [SerializeField] LayerMask sphereCastlayerMask; //For white ball positioning : To manage case of a white ball already touching another ball
    private Rigidbody rigid;
    [SerializeField]bool _isBeingPoted;
    bool active = true;

    bool isOnRails;
    /// <summary>
    /// Grows by one entry on every client each time InitializeBall runs, through RPC_SavePosition.
    /// </summary>
    List<Vector3> positionHistory = new List<Vector3>();
    PhotonView photonView;
    MeshRenderer renderer;
    BallMovement ballMovement;
    /// <summary>
    /// Set once per shot by the white ball's first contact with another ball, and reset to NONE by
    /// InitializeBall.
    /// </summary>
    BallType firstBallTouchedType;
    /// <summary>
    /// Aim point stored by Shoot and consumed once by FixedUpdate.
    /// </summary>
    Vector3? firstCollisonPosition;
    bool isInitializing;

    /// <summary>
    /// ballActive is false once potted, while isActive follows 'active', which goes false a second
    /// after a pot, becomes true again on the rail or when the white ball is replaced, and is
    /// synced over the network.
    /// </summary>
    public bool ballActive { get { return !_isPoted; } }
    public bool isActive { get { return active; } }
    public bool isPoted { get { return _isPoted; } }
    public bool isBeingPoted { get { return _isBeingPoted; } }

    void Awake()
    {
        photonView = GetComponent<PhotonView>();
        // When the ball is spawned through Photon, the first instantiation value carries its
        // number; otherwise the serialized number is kept.
        if (photonView && photonView.instantiationData != null && photonView.instantiationData[0] != null)
        {
            number = (int)photonView.instantiationData[0];
        }

        if (GameManager.Instance != null)
        {
            GameManager.Instance.AddBall(this);
        }

        if (number == 0)
        {
            name = "WhiteBall";
            gameObject.layer = LayerMask.NameToLayer("WhiteBall");
        }

        // Numbers past the end of the texture array keep the material's current texture.
        if (number < ballTextures.Length)
        {
            ballMesh.material.SetTexture("_MainTex", ballTextures[number]);
        }

        ballMovement = GetComponent<BallMovement>();
        rigid = GetComponent<Rigidbody>();
    }

    void OnMouseDrag()
    {
        if (IsWhite())
        {
            GameManager.Instance.GetCurrentPlayer().OnWhiteBallDrag();
        }
    }

    void OnMouseUp()
    {
        if (IsWhite())
        {
            GameManager.Instance.GetCurrentPlayer().OnEndWhiteBallDrag();
        }
    }

    void OnMouseDown()
    {
        GameManager.Instance.GetCurrentPlayer().OnBallMouseDown(this);
    }

    /// <summary>
    /// Hands the view to whichever player asks, with no checks; InitializeBall's RequestOwnership
    /// relies on this to take control of each ball.
    /// </summary>
    public void OnOwnershipRequest(object[] viewAndPlayer)
    {
        PhotonView targetView = viewAndPlayer[0] as PhotonView;
        PhotonPlayer requestingPlayer = viewAndPlayer[1] as PhotonPlayer;

        Debug.Log("OnOwnershipRequest(): Player " + requestingPlayer + " requests ownership of: " + targetView + ".");

        targetView.TransferOwnership(requestingPlayer.ID);
    }

    void FixedUpdate()
    {
        // After a shot the white ball stays on this layer until it overlaps a ball on
        // sphereCastlayerMask; it is then moved to the stored aim point once and put back on the
        // WhiteBall layer. The radius is the collider radius times the x scale, so 0.5 at scale
        // 0.1 checks 0.05.
        if (IsWhite() && gameObject.layer == LayerMask.NameToLayer("WhiteBallBeforeCollision"))
        {
            float sphereCastRadius = GetComponent<SphereCollider>().radius * transform.localScale.x;
            bool isTouchingAnotherBall = Physics.CheckSphere(transform.position, sphereCastRadius, sphereCastlayerMask);

            if (isTouchingAnotherBall && firstCollisonPosition.HasValue)
            {
                transform.position = firstCollisonPosition.Value;
                firstCollisonPosition = null;
                gameObject.layer = LayerMask.NameToLayer("WhiteBall"); // Collision issue fixed since the white ball when placed is collidable
            }
        }
    }

    void Update()
    {
        ballMesh.enabled = active;
        // Resetting the shadow's rotation every frame keeps it from spinning with the rolling
        // ball.
        fakeShadow.transform.rotation = Quaternion.identity;
        fakeShadow.enabled = !isPoted;
        trail.enabled = !isPoted;

        // The rail rolling sound stops once a potted ball comes to rest on the rail.
        if (isPoted && rollingRailAudio.isPlaying && !IsMoving())
        {
            rollingRailAudio.Stop();
        }
    }
    #region NETWORKING
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            // Only the visibility flag is synced here; position and velocity go through
            // BallMovement.
            stream.SendNext(active);
        }
        else
        {
            active = (bool)stream.ReceiveNext();
        }
    }
    #endregion

    void OnTriggerEnter(Collider other)
    {
        // Only the owner reacts, so the RPC goes out once per pot, and the potted and being-potted
        // flags stop a second trigger from repeating it.
        if (!isPoted && !isBeingPoted && other.tag.Contains("Pot") && photonView.isMine) 
        {
            photonView.RPC("RPC_OnPotedBall", PhotonTargets.All);
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        bool isCollidingWithABall = collision.transform.CompareTag("Ball");
        if (photonView.isMine && isCollidingWithABall) //Only local player process this since it trigger events
        {
            Ball collidingBall = collision.transform.GetComponent<Ball>();

            // Only the first ball the white touches counts, since the RPC is skipped until
            // InitializeBall resets the type to NONE.
            if (IsWhite() && firstBallTouchedType == BallType.NONE)
            {
                photonView.RPC("RPC_SetFirstBallTouchedType", PhotonTargets.All, collidingBall.GetBallType());
            }
        }

        if (collision.transform.CompareTag("bumper"))
        {
            // Volume scales with impact speed: 4 units per second gives 0.5.
            hitBumperAudio.volume = GetComponent<Rigidbody>().velocity.magnitude / 8;
            hitBumperAudio.Play();
        }

        if (isCollidingWithABall && !isPoted)
        {
            Vector3 ballVelocity = GetComponent<Rigidbody>().velocity;
            // Speed is measured as the sum of absolute components, and the slower of the two balls
            // sets the volume: (3,0,4) sums to 7, the other ball's (1,0,1) sums to 2, so the
            // volume is 0.2.
            float ballVelocityMagnitude = Mathf.Abs(ballVelocity.x) + Mathf.Abs(ballVelocity.y) + Mathf.Abs(ballVelocity.z);

            Vector3 collidingBallVelocity = collision.gameObject.GetComponent<Rigidbody>().velocity;
            float collidingBallVelocityMagnitude = Mathf.Abs(collidingBallVelocity.x) + Mathf.Abs(collidingBallVelocity.y) + Mathf.Abs(collidingBallVelocity.z);

            if (ballVelocityMagnitude > collidingBallVelocityMagnitude)
            ballVelocityMagnitude = collidingBallVelocityMagnitude;

            hitBallAudio.volume = ballVelocityMagnitude / 10;
            hitBallAudio.Play();
        }
    }

    /// <summary>
    /// Invoked by name 3.5 seconds after deactivateBall for coloured balls. It shows the ball again
    /// on the rail spawn point and removes its bounce.
    /// </summary>
    void moveToRail()
    {
        rollingRailAudio.Play();
        ballMovement.MoveToRail();
        active = true;
        isOnRails = true;
        GetComponent<SphereCollider>().material.bounciness = 0;
    }

    /// <summary>
    /// True only once the ball has been sent to the rail.
    /// </summary>
    public bool HasBallMoved()
    {
        return isOnRails;
    }

    #region RPCs
    [PunRPC]
    void RPC_SetFirstBallTouchedType(BallType ballType)
    {
        firstBallTouchedType = ballType;
    }

    [PunRPC]
    void RPC_OnPotedBall()
    {
        hitPotAudio.Play();
        trail.enabled = false;
        ballMovement.Fall();
        _isPoted = true;
        _isBeingPoted = true;
        Invoke("deactivateBall", 1f);
        MessageDispatcher.SendMessage(this, MessageTypes.BALL_POCKETED, this, 0);
    }
    #endregion

    /// <summary>
    /// The white ball is not sent to the rail, so it stays hidden until RPC_ReplaceWhiteBall brings
    /// it back.
    /// </summary>
    void deactivateBall()
    {
        if (!IsWhite()) Invoke("moveToRail", 3.5f);
        ballMovement.Stop();
        active = false;
        _isBeingPoted = false;
    }

    public void Shoot(float shootIntensity, Vector2 spinInput, float maxShootForce, Vector3 hitPoint)
    {
        // Stored so that FixedUpdate can move the ball to this point if it ends up overlapping
        // another ball.
        firstCollisonPosition = hitPoint;

        Vector3 shootDir = (hitPoint - transform.position).normalized;
        // The impulse points from the ball toward hitPoint with size intensity times
        // maxShootForce: 0.5 with a maximum of 20 gives 10.
        Vector3 shootForce = shootDir * shootIntensity * maxShootForce;
        // Spin moves the contact point off centre by a twentieth of the input: spin (1,0) pushes
        // 0.05 below the centre on y, and the y input offsets z the same way.
        Vector3 hitAppliedPos = new Vector3(0, -spinInput.x / 20, -spinInput.y / 20) + transform.position;

        rigid.AddForceAtPosition(shootForce, hitAppliedPos, ForceMode.Impulse);
        gameObject.layer = LayerMask.NameToLayer("WhiteBallBeforeCollision");
    }

    #region TurnManagement
    [PunRPC]
    void RPC_SavePosition(Vector3 pos)
    {
        positionHistory.Add(pos);
    }

    public IEnumerator InitializeBall()
    {
        // IsReady reports false for as long as this flag is set, which covers the ownership wait.
        isInitializing = true;
        photonView.RequestOwnership();

        // Checks ownership every two seconds; the RPCs below are sent only after the local player
        // owns the view.
        while (photonView.owner != PhotonNetwork.player)
        {
            yield return new WaitForSeconds(2);
        }

        // An inactive white ball means it was potted, so it is put back on the table for every
        // client.
        if (IsWhite() && !active)
        {
            photonView.RPC("RPC_ReplaceWhiteBall", PhotonTargets.All);
        }

        // Potted coloured balls are left free on the rail; balls still on the table are stopped
        // and frozen until the shot.
        if (!isPoted)
        {
            ballMovement.Stop();
            ballMovement.Freeze();
        }

        photonView.RPC("RPC_SetFirstBallTouchedType", PhotonTargets.All, BallType.NONE);
        photonView.RPC("RPC_SavePosition", PhotonTargets.All, transform.position);
        isInitializing = false;
    }

    [PunRPC]
    void RPC_ReplaceWhiteBall(){
        // Init restores the normal Z-only constraint. Only the owner moves the ball to the start
        // point, and other clients receive that position through BallMovement's sync.
        print("Replace white ball");
        ballMovement.Init();

        if (photonView.isMine)
        {
            transform.position = GameManager.Instance.whiteBallStartPoint;
        }

        active = true;
        _isPoted = false;
    }
    #endregion

    #region DataManagement
    public bool IsReady()
    {
        return IsMine() && !isInitializing;
    }

    public bool IsMoving()
    {
        // Counting isBeingPoted keeps the ball reported as moving during its one-second fall into
        // the pocket.
        return ballMovement.IsMoving() || isBeingPoted;
    }

    public BallType GetFirstBallTouchedType()
    {
        return firstBallTouchedType;
    }

    public bool IsStriped()
    {
        return number > 8;
    }

    public bool IsSolid()
    {
        // Excludes the white ball, which is number 0.
        return number < 8 && number != 0;
    }

    public bool IsBall8()
    {
        return number == 8;
    }

    public bool IsWhite()
    {
        return number == 0;
    }

    public bool IsMine()
    {
        return photonView.isMine;
    }

    /// <summary>
    /// Checks run in order, so 0 fails all three and falls through to WHITE, while 12 returns
    /// STRIPED.
    /// </summary>
    public BallType GetBallType()
    {
        if (IsSolid())
            return BallType.SOLID;

        if (IsStriped())
            return BallType.STRIPED;

        if (IsBall8())
            return BallType.BALL8;

        return BallType.WHITE;
    }

    public List<Vector3> GetPositionHistory()
    {
        return positionHistory;
    }
    #endregion
}
