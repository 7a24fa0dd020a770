/*
 * Runs a networked pool match from a phase machine that FixedUpdate polls once every checkRate
 * real seconds. The master client spawns the balls, and balls and players register through AddBall
 * and AddPlayer. A shot moves play to GAME. When the table settles, the current player's client
 * applies the rules in RPC_LoadNextTurn and broadcasts RPC_PassTurn. Every client then updates its
 * own GameState copy and either prepares balls and pockets or waits for input.
 */
using Assets.Scripts.CORE.OOTII;
using com.ootii.Messages;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using UnityEngine.SceneManagement;
using System.IO;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, not Awake, so it is null until this object's Start has run.
    /// </summary>
    public static GameManager Instance;
    public PlayerController playerPrefab;
    public float maxShootForce = 1f;
    public float turnTime = 10f;
    public float checkRate = 2f;
    public float waitTimeOnFinishState = 4f;
    public GameObject ballPrefab;
    public Vector3 triangleStartPoint;
    public Vector3 whiteBallStartPoint;
    public Transform railBallSpawnPoint;
    public bool isTutorial;
    public Vector3 tutorialBallPos;
    public Vector3[] tutorialSpellBallPos;
    [SerializeField]
    private List<Pocket> pockets;
    [SerializeField, Range(0, 1)]
    private float maxBallRandomRange = .1f;

    /// <summary>
    /// Each client keeps its own copy of the phase, players, balls, spells and turn data, and the
    /// RPCs below keep the copies in step.
    /// </summary>
    private GameState gameState = new GameState();
    private Ball whiteBall;
    /// <summary>
    /// Real seconds until FixedUpdate next evaluates the phase. It starts at 3, and each evaluation
    /// adds checkRate.
    /// </summary>
    private float delay = 3f;
    /// <summary>
    /// Snapshot taken in RPC_PassTurn; the next RPC_LoadNextTurn treats as new only the balls
    /// potted after it.
    /// </summary>
    private List<Ball> ballsPotedBeforeShoot = new List<Ball>();
    private bool isRequestingBalls = false;
    private PhotonView photonView;

    private void Awake()
    {
        photonView = GetComponent<PhotonView>();
    }

    private void Start()
    {
        // Game time runs at double speed. Timers divide deltaTime by timeScale and OnFinish
        // multiplies its Invoke delay, so those stay in real seconds.
        Time.timeScale = 2;
        Instance = this;
        gameState.currentPlayer = 1;
        gameState.timeRemaining = turnTime;
        // Only the master spawns balls; PhotonNetwork.Instantiate replicates them to the other
        // clients. The instantiation data carries the ball number, 0 for the white ball.
        if (PhotonNetwork.isMasterClient)
        {
            // Effective radius assumes uniform scale, since only the x scale is used.
            float realBallRadius = ballPrefab.GetComponent<SphereCollider>().radius * ballPrefab.GetComponent<Transform>().localScale.x;
            // One random offset, up to maxBallRandomRange in x and y, is added to the white ball
            // and to every racked ball. The whole setup shifts together and relative spacing is
            // unchanged.
            Vector3 ajustPerfection = new Vector3(UnityEngine.Random.Range(0f, maxBallRandomRange), UnityEngine.Random.Range(0f, maxBallRandomRange), 0);
            GameObject whiteBallGo = PhotonNetwork.Instantiate(Path.Combine("Prefabs", "Ball"), ajustPerfection + whiteBallStartPoint, Quaternion.identity, 0, new object[] { 0 });
            if (isTutorial)
            {
                GameObject tutBallGO = PhotonNetwork.Instantiate(Path.Combine("Prefabs", "Ball"), tutorialBallPos, Quaternion.identity, 0, new object[] { 1 });
                tutBallGO.GetComponent<Rigidbody>().Sleep();
            }
            else
            {
                int ballNumber = 1;
                // Rows 0 to 4 hold 1+2+3+4+5 = 15 balls, numbered 1 to 15 in row order.
                for (int row = 0; row <= 4; row++)
                {
                    for (int col = 0; col <= row; col++)
                    {
                        // 0.87 approximates sqrt(3)/2, the row spacing of touching circles.
                        // Subtracting row*r centres each row. With r = 0.5, row 2 sits at x = 1.74
                        // and its three balls at y = -1, 0 and 1.
                        Vector3 displace = new Vector3(row * 2 * realBallRadius * 0.87f, col * 2 * realBallRadius - (row) * realBallRadius, 0);
                        var position = displace + triangleStartPoint;
                        GameObject ballGo = PhotonNetwork.Instantiate(Path.Combine("Prefabs", "Ball"), ajustPerfection + position, Quaternion.identity, 0, new object[] { ballNumber });
                        // Racked balls sleep so they stay put until PlayerShoot unfreezes them.
                        ballGo.GetComponent<Rigidbody>().Sleep();
                        ballNumber++;
                    }
                }
            }
        }

    }

    private void FixedUpdate()
    {
        if(gameState.phase == GamePhase.WAIT_PLAYER_INPUT)
        {
            // The turn timer ticks on every fixed step during input, even while the evaluation
            // below is delayed.
            gameState.timeRemaining -= Time.deltaTime / Time.timeScale;
        }
         
        if (delay > 0)
        {
            delay -= Time.deltaTime/Time.timeScale;
            return;
        }
        switch (gameState.phase)
        {
            case GamePhase.WAITING_PLAYERS:
                // Play starts once at least two players have registered through AddPlayer.
                if (gameState.players.Count >= 2)
                {
                    ChangeGamePhase(GamePhase.WAIT_PLAYER_INPUT);
                }
                break;
            case GamePhase.PREPARE_BALLS:
                bool allBallsReady = (gameState.balls.FindAll(b => b.IsReady())).Count == gameState.balls.Count;
                bool noPocketInitializing = (pockets.FindAll(p => p.isInitializing)).Count <= 0;
                if (allBallsReady && noPocketInitializing)
                {
                    ChangeGamePhase(GamePhase.WAIT_PLAYER_INPUT);
                }
                break;
            case GamePhase.WAIT_PLAYER_INPUT:
                // Only the client that owns the current turn drives the timeout and turn-end
                // checks; the others follow its RPCs.
                if (!GetCurrentPlayer().isMine())
                {
                    break;
                }
                if (gameState.timeRemaining <= 0f)
                {
                    // On timeout the phase goes to GAME with no shot, so a later check can end the
                    // turn once nothing is moving.
                    ChangeGamePhase(GamePhase.GAME);
                } 
                break;
            case GamePhase.GAME:
                if (!GetCurrentPlayer().isMine())
                {
                    break;
                }
                // Potted or inactive balls are ignored, so a ball still rolling inside a pocket
                // does not hold the turn.
                bool noBallIsMoving = (gameState.balls.FindAll(b => b.IsMoving() && b.isActive && !b.isPoted)).Count <= 0;
                // True while some ball is still dropping into a pocket, so the turn ends only when
                // it is false.
                bool someBallIsBeingPoted = (gameState.balls.FindAll(b => b.isBeingPoted)).Count > 0;
                // Spells flagged as game-phase spells keep the turn open until removed through
                // RemoveSpell.
                bool noSpellActive = (gameState.spells.FindAll(s => s.isGamePhaseSpell)).Count <= 0;
                if (noBallIsMoving && !someBallIsBeingPoted && noSpellActive)
                {
                    // Sent to all clients, this one included, so each one enters LOAD_NEXT_TURN.
                    photonView.RPC("RPC_LoadNextTurn", PhotonTargets.All);
                }
                break;
            case GamePhase.WAIT_MASTER_RESPONSE:
                break;
            case GamePhase.LOAD_NEXT_TURN:
                break;
            case GamePhase.FINISH:
                break;
        }
        // Added after any ChangeGamePhase above has reset delay, so the next evaluation comes
        // checkRate seconds later.
        delay += checkRate;
    }

    /// <summary>
    /// Sets the transform directly, with no phase or canMoveWhiteBall check.
    /// </summary>
    public void MoveWhiteBall(Vector3 newPosition)
    {
        whiteBall.transform.position = newPosition;
    }

    /// <summary>
    /// Ignored outside WAIT_PLAYER_INPUT. It wakes every ball, shoots the white ball and enters
    /// GAME with a 1 s delay so the first settle check runs after the ball is moving. Other clients
    /// only get the phase change.
    /// </summary>
    public void PlayerShoot(float shootIntensity, Vector2 spinInput, Vector3 hitPoint)
    {
        if (gameState.phase != GamePhase.WAIT_PLAYER_INPUT)
            return;

        gameState.balls.ForEach(b =>
        {
            b.GetComponent<BallMovement>().Unfreeze();
        });

        whiteBall.Shoot(shootIntensity, spinInput, maxShootForce, hitPoint);
        ChangeGamePhase(GamePhase.GAME, 1f);

        photonView.RPC("RPC_OnPlayerShoot", PhotonTargets.Others);
    }

    [PunRPC]
    private void RPC_OnPlayerShoot()
    {
        // Remote clients only switch phase here; they call no Shoot.
        ChangeGamePhase(GamePhase.GAME);
    }

    public void OnLoadNextTurn()
    {
        ChangeGamePhase(GamePhase.LOAD_NEXT_TURN);
    }

    /// <summary>
    /// Runs on every client with the outcome decided by the current player's client. A winner ends
    /// the game. Otherwise the turn data is reset, the turn may pass to the other player's order,
    /// and both ball groups are overwritten so all clients agree.
    /// </summary>
    [PunRPC]
    private void RPC_PassTurn(bool changePlayer, bool canMoveWhiteBall, int? winner, BallType p1BallType, BallType p2BallType)
    {
        if (winner != null)
        {
            PlayerNetwork.Instance.FinishGame((int)winner);
            OnFinish((int)winner);
            return;
        }
        // This snapshot is what RPC_LoadNextTurn compares against to find the balls potted on the
        // coming turn.
        ballsPotedBeforeShoot = gameState.balls.FindAll(b => b.isPoted); //Gets all poted balls before shoot
        gameState.firstTurn = false;
        gameState.ballsPotedOnTurn = new List<Ball>();
        if (changePlayer)
        {
            // Find returns the first player whose order differs from the current one.
            gameState.currentPlayer = gameState.players.Find(p => p.order != gameState.currentPlayer).order;
        }
        gameState.canMoveWhiteBall = canMoveWhiteBall;
        gameState.timeRemaining = turnTime;

        gameState.players.Find(p => p.order == 1).playerBallType = p1BallType;
        gameState.players.Find(p => p.order == 2).playerBallType = p2BallType;

        // In offline mode both players live on this client, so it always prepares the table.
        // Otherwise only the new turn owner does.
        if (GetMyPlayer() == GetCurrentPlayer() || PhotonNetwork.offlineMode)
        {
            PrepareBalls();
            ChangeGamePhase(GamePhase.PREPARE_BALLS);
        }
        else
        {
            ChangeGamePhase(GamePhase.WAIT_PLAYER_INPUT);
        }
    }

    /// <summary>
    /// Resets each player's controllers and starts each ball's InitializeBall coroutine. It then
    /// gives catalysts to three distinct random pockets among indices 0 to 5 and NONE to the rest.
    /// Types are drawn with repeats; pockets are drawn without.
    /// </summary>
    private void PrepareBalls()
    {
        print("PREPARE BALLS");
        gameState.players.ForEach(p =>
        {
            p.ResetControllers();
        });

        gameState.balls.ForEach(b =>
        {
            StartCoroutine(b.InitializeBall());
        });

        CatalystType[] pocketPowerUps = new CatalystType[5] { CatalystType.FREEZE, CatalystType.BLIND, CatalystType.BLOCK_POCKET, CatalystType.SHADOW, CatalystType.LIGHTINING };
        List<int> pocketOptions = new List<int> { 0, 1, 2, 3, 4, 5 };
        List<CatalystType> selectedCatalystTypes = new List<CatalystType>();
        List<int> selectedPockets = new List<int>();

        // Three draws, so the same catalyst type can appear more than once.
        for (int i = 0, qtd = 3; i < qtd; i++)
        {
            selectedCatalystTypes.Add(pocketPowerUps[UnityEngine.Random.Range(0, pocketPowerUps.Length)]);
        }

        selectedCatalystTypes.ForEach(sct =>
        {
            int selectedPocketIndex = pocketOptions[UnityEngine.Random.Range(0, pocketOptions.Count)];
            selectedPockets.Add(selectedPocketIndex);
            pocketOptions.Remove(selectedPocketIndex);
        });
        // Pockets are visited in list order and take types from the front of the list. Types
        // [BLIND, FREEZE, BLIND] with pockets {4, 1, 2} give pocket 1 BLIND, pocket 2 FREEZE and
        // pocket 4 BLIND.
        pockets.ForEach(p =>
        {
            if (selectedPockets.Contains(pockets.IndexOf(p)))
            {
                CatalystType selectedCatalystType = selectedCatalystTypes[0];
                selectedCatalystTypes.Remove(selectedCatalystType);
                p.Initialize(selectedCatalystType);
                selectedPockets.Remove(pockets.IndexOf(p));
            }
            else
            p.Initialize(CatalystType.NONE);
        }
        );
    }

    /// <summary>
    /// Every client enters LOAD_NEXT_TURN, where FixedUpdate does nothing. Only the turn owner
    /// scores the shot and broadcasts RPC_PassTurn.
    /// </summary>
    [PunRPC]
    private void RPC_LoadNextTurn()
    {
        ChangeGamePhase(GamePhase.LOAD_NEXT_TURN);
        if (!GetCurrentPlayer().isMine())
        {
            print("WAITING OTHER LOAD NEXT TURN");
            return;
        }
        print("LOAD NEXT TURN");
        // Balls potted since the RPC_PassTurn snapshot, that is, during this shot.
        gameState.ballsPotedOnTurn = gameState.balls.FindAll(b => b.isPoted && !ballsPotedBeforeShoot.Contains(b));
        //Scan rules of every BallType on turn
        bool playerSetWasDefined = GetCurrentPlayer().playerBallType != BallType.NONE;
        // Counts only striped and solid balls; the white ball and the eight ball are handled
        // separately.
        bool anyBallWasPoted = (GetPotedBallsOnTurnByType(BallType.STRIPED)).Count > 0 || (GetPotedBallsOnTurnByType(BallType.SOLID)).Count > 0;
        bool whiteInHole = GetPotedBallsOnTurnByType(BallType.WHITE).Count > 0;
        // NONE means the white ball touched no ball during the shot.
        bool whiteHitSomeBall = whiteBall.GetFirstBallTouchedType() != BallType.NONE;
        bool eitghtInHole = GetPotedBallsOnTurnByType(BallType.BALL8).Count > 0;

        bool canMoveWhiteBall = true;
        bool changePlayer = true;
        int? winner = null;

        // Potting the white ball is a foul: ball in hand for the opponent, or a loss if the eight
        // ball also went down.
        if (whiteInHole) //WHITE Ball scored
        {
            if (eitghtInHole)
            {
                Debug.Log("OponentWins");
                //Oponent wins
                winner = GetOponentPlayer().order;
            }
            else if (anyBallWasPoted)
            {
                if (!playerSetWasDefined)
                {
                    // The eight-ball case was taken above, so the first non-white potted ball is
                    // striped or solid and fixes the groups.
                    Ball ball = gameState.ballsPotedOnTurn.Find(b => !b.IsWhite());
                    SetPlayersBallType(ball.GetBallType());
                }
                canMoveWhiteBall = true;
                changePlayer = true;
            }
            else
            {
                canMoveWhiteBall = true;
                changePlayer = true;
            }
        }
        else
        {
            // Hitting nothing is a foul and gives ball in hand.
            if (!whiteHitSomeBall)
            {
                canMoveWhiteBall = true;
                changePlayer = true;
            }
            else if (playerSetWasDefined)
            {
                bool playerHitBallCorrectly = whiteBall.GetFirstBallTouchedType() == GetCurrentPlayer().playerBallType;
                // Reads the group before the possible switch to BALL8 below, so a player who just
                // cleared their seven still keeps the turn.
                bool pocketedOwnBallOnTurn = GetPotedBallsOnTurnByType(GetCurrentPlayer().playerBallType).Count > 0;
                bool currentPlayerIs8ball = GetCurrentPlayer().playerBallType == BallType.BALL8;
                bool oponentPlayerIs8ball = GetOponentPlayer().playerBallType == BallType.BALL8;
                // Seven potted balls of a group means that group is cleared, counting balls potted
                // on this shot.
                bool currentPlayerHitAllBalls = gameState.balls.FindAll(b => b.GetBallType() == GetCurrentPlayer().playerBallType && b.isPoted).Count == 7;
                bool oponentPlayerHitAllBalls = gameState.balls.FindAll(b => b.GetBallType() == GetOponentPlayer().playerBallType && b.isPoted).Count == 7;
                if (eitghtInHole)
                {
                    // Potting the eight ball wins only when the player was on it or has cleared
                    // their group; otherwise it loses.
                    if (currentPlayerIs8ball) //Player pocketed 8BALL
                    {
                        Debug.Log("CurrentWins");
                        winner = GetCurrentPlayer().order;
                    }
                    else if (currentPlayerHitAllBalls)//Player pocketed 8BALL and Hit all his balls
                    {
                        Debug.Log("CurrentWins");
                        winner = GetCurrentPlayer().order;
                    }
                    else
                    {
                        Debug.Log("OponentWins");
                        winner = GetOponentPlayer().order;
                    }
                }
                else
                {
                    // A player who has cleared their seven balls is moved to BALL8. Both groups
                    // are passed explicitly, so neither is filled in by default.
                    if (!currentPlayerIs8ball && currentPlayerHitAllBalls)
                    {
                        SetPlayersBallType(BallType.BALL8, GetOponentPlayer().playerBallType);
                    }
                    if (!oponentPlayerIs8ball && oponentPlayerHitAllBalls)
                    {
                        SetPlayersBallType(GetCurrentPlayer().playerBallType, BallType.BALL8);
                    }
                    // Potting one's own ball keeps the turn. A legal first contact without a pot
                    // passes it with no ball in hand. A wrong first contact gives ball in hand.
                    if (pocketedOwnBallOnTurn)
                    {
                        canMoveWhiteBall = false;
                        changePlayer = false;
                    }
                    else if (playerHitBallCorrectly)
                    {
                        canMoveWhiteBall = false;
                        changePlayer = true;
                    }
                    else
                    {
                        canMoveWhiteBall = true;
                        changePlayer = true;
                    }
                }
            }
            else if (eitghtInHole)
            {
                Debug.Log("OponentWins");
                winner = GetOponentPlayer().order;
            }
            else if (anyBallWasPoted)
            {
                Ball ball = gameState.ballsPotedOnTurn.Find(b => !b.IsWhite());
                SetPlayersBallType(ball.GetBallType());
                canMoveWhiteBall = false;
                changePlayer = false;
            }
            else
            {
                canMoveWhiteBall = false;
                changePlayer = true;
            }
        }
        // Both groups are sent because SetPlayersBallType above changes them only on this client.
        BallType p1BallType = gameState.players.Find(p => p.order == 1).playerBallType;
        BallType p2BallType = gameState.players.Find(p => p.order == 2).playerBallType;
        photonView.RPC("RPC_PassTurn", PhotonTargets.All, changePlayer, canMoveWhiteBall, winner, p1BallType, p2BallType);
    }

    /// <summary>
    /// Invoke counts scaled time, so 4 s times timeScale 2 gives 8 scaled seconds, which is 4 real
    /// seconds on the finish screen.
    /// </summary>
    public void OnFinish(int winner)
    {
        gameState.winner = winner;
        ChangeGamePhase(GamePhase.FINISH);
        Invoke("LeaveGame", waitTimeOnFinishState * Time.timeScale);
    }

    /// <summary>
    /// If the opponent's group is omitted, it becomes the other group: STRIPED gives SOLID, and any
    /// other value gives STRIPED.
    /// </summary>
    public void SetPlayersBallType(BallType currentPlayerBallType, BallType oponentBallType = BallType.NONE)
    {
        if(oponentBallType == BallType.NONE)
        {
            if(currentPlayerBallType == BallType.STRIPED)
            {
                oponentBallType = BallType.SOLID;
            }
            else
            {
                oponentBallType = BallType.STRIPED;
            }
        }
        Debug.Log("Change Players type:");
        Debug.Log(currentPlayerBallType);
        Debug.Log(oponentBallType);
        GetCurrentPlayer().playerBallType = currentPlayerBallType;
        GetOponentPlayer().playerBallType = oponentBallType;
    }



    public float GetTimeRemaining()
    {
        // The timer keeps running below zero, so it is clamped here.
        return (gameState.timeRemaining >= 0 ? gameState.timeRemaining : 0f);
    }

    public PlayerController GetCurrentPlayer()
    {
        return gameState.players.Find(p => p.order == gameState.currentPlayer);
    }

    public PlayerController GetOponentPlayer()
    {
        return gameState.players.Find(p => p.order != gameState.currentPlayer);
    }

    public PlayerController GetMyPlayer()
    {
        return gameState.players.Find(p => p.isMine());
    }

    /// <summary>
    /// The white ball is remembered so the shot, turn rules and position queries can reach it.
    /// </summary>
    public void AddBall(Ball ball)
    {
        gameState.balls.Add(ball);
        if (ball.IsWhite())
        {
            whiteBall = ball;
        }
    }

    public Vector3 GetWhiteBallPosition()
    {
        // Falls back to the start point until the white ball has registered.
        if(whiteBall == null)
        {
            return whiteBallStartPoint;
        }
        return whiteBall.transform.position;
    }

    public Ball GetWhiteBall()
    {
        return whiteBall;
    }

    /// <summary>
    /// Excludes ball number 0, the number used when spawning the white ball.
    /// </summary>
    public List<Ball> GetNonWhiteBalls()
    {
        return gameState.balls.FindAll(b => b.number != 0);
    }

    public List<Ball> GetSolidBalls()
    {
        return gameState.balls.FindAll(b => b.IsSolid());
    }

    public List<Ball> GetStripedBalls()
    {
        return gameState.balls.FindAll(b => b.IsStriped());
    }

    public Ball GetBallByNumber(int number)
    {
        return gameState.balls.Find(b => b.number == number);
    }

    public List<Ball> GetBallsByType(BallType type)
    {
        return gameState.balls.FindAll(b => b.GetBallType() == type);
    }

    public GameState GetGameState()
    {
        // Returns the live state, so changes made by callers affect this manager.
        return gameState;
    }

    public List<Ball> GetPotedBallsOnTurnByType(BallType ballType)
    {
        return gameState.ballsPotedOnTurn.FindAll(b => b.GetBallType() == ballType);
    }

    public List<Pocket> GetPockets()
    {
        return pockets;
    }
    public void AddPlayer(PlayerController player)
    {
        gameState.players.Add(player);
    }

    /// <summary>
    /// TURN_STARTED is sent before the phase is assigned, so listeners that read the phase still
    /// see the old one. The optional delay postpones the next FixedUpdate evaluation.
    /// </summary>
    private void ChangeGamePhase(GamePhase newGamePhase, float delay = 0)
    {
        Debug.Log("Change phase:" + newGamePhase);
        if (newGamePhase == GamePhase.WAIT_PLAYER_INPUT)
        {
            MessageDispatcher.SendMessage(this, MessageTypes.TURN_STARTED, new TurnInfo(GetCurrentPlayer()));
        }
        gameState.phase = newGamePhase;
        this.delay = delay;
    }

    public void AddSpell(Spell spell)
    {
        // The message goes out before the spell is added to the list.
        MessageDispatcher.SendMessage(this, MessageTypes.SPELL_ACTIVATED, spell);
        gameState.spells.Add(spell);
    }
    public void RemoveSpell(Spell spell)
    {
        gameState.spells.Remove(spell);
    }

    public void LeaveGame()
    {
        // Offline matches also turn offline mode off and authenticate with PlayFab again before
        // the menu loads.
        if (PhotonNetwork.offlineMode)
        {
            PhotonNetwork.offlineMode = false;
            PhotonNetwork.LeaveRoom();
            PlayFabAuthenticator.Instance.AuthenticateWithPlayFab();
        }
        else
        {
            PhotonNetwork.LeaveRoom();
        }
        SceneManager.LoadScene(SceneNames.MENU);
    }

    public void Tutorial_SummonSpellBalls()
    {
        // Spawns balls numbered 2 to 4 at the first three tutorial positions and wakes them so
        // they take part in physics at once.
        for (int i = 0; i < 3; i++)
        {
            GameObject tutBallGO = PhotonNetwork.Instantiate(Path.Combine("Prefabs", "Ball"), tutorialSpellBallPos[i], Quaternion.identity, 0, new object[] { i + 2 });
            tutBallGO.GetComponent<Rigidbody>().WakeUp();
        }
    }

    public void CreatePlayer(int order, string playFabDisplayName, bool isCPU)
    {
        Debug.Log("Creating player");
        //Instantiate player controller
        int id = PhotonNetwork.player.ID;
        string playerPlayfabId = PlayFabAuthenticator.Instance.playFabId;
        // The instantiation data is Photon player id, display name, turn order, PlayFab id and CPU
        // flag, in that order.
        PhotonNetwork.Instantiate(Path.Combine("Prefabs", "Player"), Vector3.zero, Quaternion.identity, 0, new object[] { id, playFabDisplayName, order, playerPlayfabId, isCPU });
    }

    [PunRPC]
    public void RPC_InstantiatePlayer(int playerPhotonId, string playerName, int order, string playerPlayfabId)
    {
        var newPlayer = Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
        newPlayer.SetOrder(order);
        newPlayer.SetId(playerPhotonId);
        newPlayer.SetPlayFabId(playerPlayfabId);
        newPlayer.SetName(playerName);
        // The view ID is allocated on this client, and ownership then passes to the given Photon
        // player.
        newPlayer.GetComponent<PhotonView>().viewID = PhotonNetwork.AllocateViewID();
        newPlayer.GetComponent<PhotonView>().TransferOwnership(playerPhotonId);
        AddPlayer(newPlayer);
    }

}
