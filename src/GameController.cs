using UnityEngine;
using POGO;

/// <summary>
/// Runs the match: the shot's state, arrows, scores, the computer's or the online opponent's turns,
/// and the end. Hands the touches to PlayerAiming each frame.
/// </summary>
public class GameController : MonoBehaviour {

    public PlayerAiming playerAiming;
    public SoundManager soundManager;
    public GameState arrowState = GameState.Prepare;
    public bool paused = false;
    public int rewardCoinScale = 1;
    public int balloonCount = 3;
    public int arrowCount;                      // arrows left
    public int[] totalScore = new int[2];       // [0] mine, [1] the opponent's (coins in Reward / Gift)

    private bool gameOver = false;
    private bool opponentShooting = false;      // Vs: the computer's shot is on its way
    private int roundShots = 0;                 // Vs: results shown in this round
    private static GameController _instance;

    void Awake()
    {
        _instance = this;
        arrowCount = GameVar.gameMode == GameMode.VsOnline ? 2 * GameVar.roundCount : GameVar.roundCount;
    }

    public static GameController Instance()
    {
        return _instance;
    }

    void Start()
    {
        GameVar.NewGame();
        if (GameVar.gameMode == GameMode.Reward || GameVar.gameMode == GameMode.Gift)
        {
            playerAiming.SetBalloonCount(balloonCount);
        }
        if (GameVar.gameMode == GameMode.VsOnline)
        {
            GameVar.SetVSOnlineData();
        }
        playerAiming.Init();
    }

    void Update()
    {
        if (paused)
        {
            return;
        }
        bool wasStartTouching = arrowState == GameState.StartTouching;
        if (GameVar.gameMode == GameMode.Vs)
        {
            UpdateVs();
        }
        else if (GameVar.gameMode == GameMode.VsOnline)
        {
            ReceivePvp();
        }
        if (!opponentShooting)
        {
            playerAiming.HandleTouchEvent();
        }
        if (wasStartTouching && arrowState == GameState.StartTouching)
        {
            ChangeState(GameState.Touching);
        }
        if (arrowState == GameState.CameraMoveBack)
        {
            NextShot();
        }
    }

    /// <summary>
    /// Vs: each round both shoot once, I begin the even rounds. The computer aims near the centre;
    /// first in its round it aims with the rig, second its arrow flies in once my result is shown.
    /// </summary>
    private void UpdateVs()
    {
        bool computerFirst = GameVar.roundIndex % 2 == 1;
        if (!opponentShooting && roundShots == (computerFirst ? 0 : 1) && arrowState == (computerFirst ? GameState.Idle : GameState.Dead))
        {
            GameVar.isMyTurn = false;
            opponentShooting = true;
            playerAiming.SetVsTarget(computerFirst, new Vector3(Random.Range(-0.3f, 0.3f), Random.Range(-0.3f, 0.3f), 0));
        }
    }

    /// <summary>
    /// Hands the server's messages to GameVar: the next round at once; the opponent's aim and shot
    /// on its turn, one at a time, the shot once it is touching, so that its aim is seen first.
    /// </summary>
    private void ReceivePvp()
    {
        PvpMessage m = PvpServer.Peek();
        if (m == null || m.type != PvpMessage.NEXT_ROUND && (GameVar.isMyTurn || GameVar.pvpType != -1 || m.type == PvpMessage.SHOT && arrowState != GameState.Touching))
        {
            return;
        }
        PvpServer.Take();
        if (m.type == PvpMessage.NEXT_ROUND)
        {
            GameVar.pvpNextRoundIndex = m.roundIndex;
            GameVar.pvpNextIsMyTurn = m.isMyTurn;
            GameVar.pvpNextRoundData = new VsOnlineData();
            GameVar.pvpNextRoundData.WindSpeed = m.windSpeed;
        }
        else
        {
            GameVar.pvpType = m.type;
            GameVar.pvpAimPos = m.aimPos;
            GameVar.pvpArrowIndex = m.arrowIndex;
        }
    }

    /// <summary>After a result is tapped away: the next shot, or the end.</summary>
    private void NextShot()
    {
        if (GameVar.gameMode == GameMode.Vs)
        {
            if (roundShots == 2)
            {
                roundShots = 0;
                GameVar.roundIndex++;
            }
            GameVar.isMyTurn = roundShots == 1 || GameVar.roundIndex % 2 == 0;
            GameVar.gameResult = GameVar.CalcuGameResult();
        }
        else if (playerAiming.GetBalloonCount() <= 0 || arrowCount <= 0)
        {
            GameVar.gameResult = 1;
        }
        CheckGameEnd();
        if (!gameOver)
        {
            playerAiming.Init();
            ChangeState(GameState.Prepare);
        }
    }

    public void StartVsOnlineRound()
    {
        playerAiming.Init();
        ChangeState(GameState.Idle);
    }

    /// <summary>Once the result is decided the game stops.</summary>
    public void CheckGameEnd()
    {
        if (GameVar.gameResult != -1)
        {
            gameOver = true;
            paused = true;
        }
    }

    public void ChangeState(GameState state)
    {
        arrowState = state;
    }

    public bool IsMyTurn()
    {
        return GameVar.isMyTurn;
    }

    public bool IsGameOver()
    {
        return gameOver;
    }

    public void AddArrow(int count)
    {
        arrowCount += count;
    }

    public bool IsLastArrow(int score)
    {
        return arrowCount <= 0;
    }

    public void AddScore(int score)
    {
        if (score > 0)
        {
            totalScore[IsMyTurn() ? 0 : 1] += score;
        }
        roundShots++;
        if (!IsMyTurn())
        {
            opponentShooting = false;
        }
    }

    public int GetRewardCoinScale()
    {
        return rewardCoinScale;
    }
}
