using UnityEngine;
using POGO;

/// <summary>
/// The game's state shared between scenes: mode, turns, wind, equipment, both players' scores and
/// what the PvP server sends
/// </summary>
public static class GameVar {

    public static GameMode gameMode = GameMode.Vs;
    public static bool isMyTurn = true;
    public static int roundIndex = 0;
    public static int roundCount = 5;       // arrows of each player
    public static float airSpeed = 0f;      // wind
    public static int gameResult = -1;     // -1 undecided, 0 lost, 1 won, 2 draw

    // online: set from what the server sends
    public static int pvpType = -1;         // -1 none, 1 aim, 2 shot
    public static Vector3 pvpAimPos;        // aim: the euler angles; shot: where it lands
    public static int pvpArrowIndex;
    public static int pvpNextRoundIndex = -1;
    public static bool pvpNextIsMyTurn;
    public static VsOnlineData pvpNextRoundData;
    public static VsOnlineData vsOnlineData;

    // score of each round, [0] mine, [1] the opponent's; null: not shot
    private static int?[,] twoScoreArray = new int?[2, 2 * roundCount];

    public static void NewGame()
    {
        isMyTurn = true;
        roundIndex = 0;
        gameResult = -1;
        pvpType = -1;
        pvpNextRoundIndex = -1;
        twoScoreArray = new int?[2, 2 * roundCount];
    }

    public static int GetBowEquipIndex()
    {
        return PlayerPrefs.GetInt("bowIndex", 0);
    }

    public static int GetArrowIndex()
    {
        return PlayerPrefs.GetInt("arrowIndex", 0);
    }

    /// <param name="type">2: items</param>
    /// <param name="index">items: 1 navigator, 2 stabilizer</param>
    /// <param name="status">0: unequipped</param>
    public static void SetEquipStatus(int type, int index, int status)
    {
        PlayerPrefs.SetInt("equip" + type + "_" + index, status);
    }

    public static void SetTwoScoreArray(bool isMine, int round, int score)
    {
        twoScoreArray[isMine ? 0 : 1, round] = score;
    }

    /// <summary>-1 until both have shot all their arrows, then 1 won, 0 lost, 2 draw (a MISS counts 0).</summary>
    public static int CalcuGameResult()
    {
        int[] shots = new int[2];
        int[] totals = new int[2];
        for (int side = 0; side < 2; side++)
        {
            for (int round = 0; round < twoScoreArray.GetLength(1); round++)
            {
                int? score = twoScoreArray[side, round];
                if (score != null)
                {
                    shots[side]++;
                    totals[side] += score > 0 ? score.Value : 0;
                }
            }
        }
        if (shots[0] < roundCount || shots[1] < roundCount)
        {
            return -1;
        }
        return totals[0] > totals[1] ? 1 : totals[0] < totals[1] ? 0 : 2;
    }

    /// <summary>Sends my aim (rig's euler angles) or, when it is where my arrow flies, my shot.</summary>
    public static void SetPvpOpponentPara(Vector3 aimPos, Vector3 targetPos, int nextRoundIndex)
    {
        int type = aimPos == PlayerAiming.Instance().GetFlyingEndPosition() ? PvpMessage.SHOT : PvpMessage.AIM;
        PvpServer.Send(type, aimPos, GetArrowIndex(), nextRoundIndex);
    }

    public static void SetRingCount(int ring)
    {
        PvpServer.SetRingCount(ring);
    }

    /// <summary>My new round's data: its wind.</summary>
    public static void SetVSOnlineData()
    {
        vsOnlineData = new VsOnlineData();
        vsOnlineData.WindSpeed = Random.Range(-3f, 3f);
        airSpeed = vsOnlineData.WindSpeed;
    }
}
