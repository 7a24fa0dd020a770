using com.ootii.Messages;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One player of the match: aim, cue power and spin, ball in hand, and the spells held. GameManager.CreatePlayer
/// spawns it with its data; CPUController drives the CPU's.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public int order;
    public BallType playerBallType = BallType.NONE;
    public float intensityInput;
    [SerializeField]
    private List<PlayerSpell> spells = new List<PlayerSpell>();
    [SerializeField]
    private GameObject aimLine;
    [SerializeField]
    private LayerMask ballsLayerMask;
    [SerializeField]
    private float aimLength = 30f;

    private int id;
    private string playFabId;
    private string playerName;
    private float rotationInput;
    private Vector2 spinInput;
    private bool spellsWidgetVisible;
    private Ball aimedBall;
    private PhotonView photonView;

    /// <summary>
    /// The instantiation data is { photon id, name, order, PlayFab id, isCPU }.
    /// </summary>
    private void Awake()
    {
        photonView = GetComponent<PhotonView>();
        object[] data = photonView.instantiationData;
        if (data == null)
        {
            return;
        }
        SetId((int)data[0]);
        SetName((string)data[1]);
        SetOrder((int)data[2]);
        SetPlayFabId((string)data[3]);
        GetComponent<CPUController>().enabled = (bool)data[4];
        GameManager.Instance.AddPlayer(this);
    }

    /// <summary>
    /// While this player aims, the aim line shows unless a blinding spell affects this player, and
    /// AIMING_BALL is sent each time the ball the aim meets changes.
    /// </summary>
    private void Update()
    {
        bool aiming = IsMyInputPhase();
        aimLine.SetActive(aiming && !IsBlinded());
        RaycastHit hit;
        Ball ball = aiming && AimRay(out hit) ? hit.transform.GetComponent<Ball>() : null;
        if (ball != aimedBall)
        {
            aimedBall = ball;
            if (ball)
            {
                MessageDispatcher.SendMessage(this, MessageTypes.AIMING_BALL, ball);
            }
        }
    }

    private bool IsMyInputPhase()
    {
        GameManager gameManager = GameManager.Instance;
        return gameManager && gameManager.GetCurrentPlayer() == this && isMine()
            && gameManager.GetGameState().phase == GamePhase.WAIT_PLAYER_INPUT;
    }

    /// <summary>
    /// The rule PlayerSpellUI uses: a spell affects this side if it is this side's and affects its owner,
    /// or the opponent's and affects the other player.
    /// </summary>
    private bool IsBlinded()
    {
        return GameManager.Instance.GetGameState().spells.Exists(s => s.hideTargetLines
            && ((s.playerSide == order && s.affectOwner) || (s.playerSide != order && !s.affectOwner)));
    }

    private Vector3 AimDirection()
    {
        return Quaternion.Euler(0, 0, rotationInput) * Vector3.right;
    }

    private bool AimRay(out RaycastHit hit)
    {
        Ball whiteBall = GameManager.Instance.GetWhiteBall();
        float radius = whiteBall.GetComponent<SphereCollider>().radius * whiteBall.transform.localScale.x;
        return Physics.SphereCast(whiteBall.transform.position, radius, AimDirection(), out hit, aimLength, ballsLayerMask);
    }

    public void OnBeginCueSliderDrag()
    {
        if (IsMyInputPhase())
        {
            MessageDispatcher.SendMessage(this, MessageTypes.STARTED_DRAGGING_CUE, null);
        }
    }

    /// <summary>
    /// Shoots towards where the cue ball, moving along the aim, first meets a ball.
    /// </summary>
    public void OnEndCueSliderDrag()
    {
        if (!IsMyInputPhase())
        {
            return;
        }
        RaycastHit hit;
        float distance = AimRay(out hit) ? hit.distance : aimLength;
        Vector3 hitPoint = GameManager.Instance.GetWhiteBallPosition() + AimDirection() * distance;
        GameManager.Instance.PlayerShoot(intensityInput, spinInput, hitPoint);
    }

    /// <summary>
    /// Ball in hand: after a foul the cue ball follows the pointer.
    /// </summary>
    public void OnWhiteBallDrag()
    {
        if (IsMyInputPhase() && GameManager.Instance.GetGameState().canMoveWhiteBall)
        {
            Vector3 pointer = Input.mousePosition;
            pointer.z = GameManager.Instance.GetWhiteBallPosition().z;
            GameManager.Instance.MoveWhiteBall(pointer);
        }
    }

    public void OnEndWhiteBallDrag()
    {
        OnWhiteBallDrag();
    }

    /// <summary>
    /// With a spell selected, puts it on the ball and uses it up.
    /// </summary>
    public void OnBallMouseDown(Ball ball)
    {
        PlayerSpell selectedSpell = spells.Find(s => s.isSelected);
        if (selectedSpell == null || !IsMyInputPhase())
        {
            return;
        }
        ball.GetComponent<CatalystManager>().SetActivatedCatalyst(selectedSpell.type);
        spells.Remove(selectedSpell);
    }

    public void ToggleSpellsWidget()
    {
        spellsWidgetVisible = !spellsWidgetVisible;
    }

    public void SelectSpell(int index)
    {
        if (!spellsWidgetVisible || index < 0 || index >= spells.Count)
        {
            return;
        }
        spells.ForEach(s => s.isSelected = false);
        spells[index].isSelected = true;
    }

    public void ResetControllers()
    {
        intensityInput = 0;
        spinInput = Vector2.zero;
        spells.ForEach(s => s.isSelected = false);
        spellsWidgetVisible = false;
    }

    public void SetIntensityInput(float intensity)
    {
        intensityInput = Mathf.Clamp01(intensity);
    }

    /// <summary>
    /// Degrees around z from Vector3.right.
    /// </summary>
    public void SetRotationInput(float degrees)
    {
        rotationInput = degrees;
    }

    public void SetSpinInput(Vector2 spin)
    {
        spinInput = spin;
    }

    public List<PlayerSpell> GetSpells()
    {
        return spells;
    }

    public bool IsSpellsWidgetVisible()
    {
        return spellsWidgetVisible;
    }

    public bool isMine()
    {
        return photonView.isMine;
    }

    public BallType GetPlayerBallType()
    {
        return playerBallType;
    }

    public void SetOrder(int order)
    {
        this.order = order;
    }

    public void SetId(int id)
    {
        this.id = id;
    }

    public void SetPlayFabId(string playFabId)
    {
        this.playFabId = playFabId;
    }

    public void SetName(string playerName)
    {
        this.playerName = playerName;
    }

    public string GetName()
    {
        return playerName;
    }
}
