// Stand-in for the game's PvP server (not rebuilt): it plays the other player. It keeps my last aim
// of a round; on my shot it announces the next round (the other player's, with its wind) and plays
// that round back to me with my last aim and my shot as the other player's.
using System.Collections.Generic;
using UnityEngine;

public class PvpMessage
{
    public const int NEXT_ROUND = 0, AIM = 1, SHOT = 2;

    public int type;
    public Vector3 aimPos;
    public int arrowIndex;
    public int roundIndex;
    public bool isMyTurn;
    public float windSpeed;
}

public static class PvpServer
{
    private static readonly Queue<PvpMessage> messages = new Queue<PvpMessage>();
    private static readonly System.Random random = new System.Random();
    private static PvpMessage lastAim;

    /// <summary>The last ring I reported.</summary>
    public static int ringCount;

    /// <param name="type">PvpMessage.AIM or PvpMessage.SHOT</param>
    /// <param name="roundIndex">the round in which the other player gets it</param>
    public static void Send(int type, Vector3 aimPos, int arrowIndex, int roundIndex)
    {
        PvpMessage m = new PvpMessage { type = type, aimPos = aimPos, arrowIndex = arrowIndex, roundIndex = roundIndex };
        if (type == PvpMessage.AIM)
        {
            lastAim = m;
            return;
        }
        messages.Enqueue(new PvpMessage { type = PvpMessage.NEXT_ROUND, roundIndex = roundIndex, isMyTurn = false, windSpeed = (float)random.NextDouble() * 6 - 3 });
        if (lastAim != null) messages.Enqueue(lastAim);
        messages.Enqueue(m);
        lastAim = null;
    }

    public static void SetRingCount(int ring) { ringCount = ring; }

    /// <summary>The next message for me, left waiting; null when there is none.</summary>
    public static PvpMessage Peek() { return messages.Count > 0 ? messages.Peek() : null; }

    public static PvpMessage Take() { return messages.Dequeue(); }
}
