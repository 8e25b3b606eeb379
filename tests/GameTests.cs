/*
 * Plays whole matches the way the example program does: most tests build a scene with GameScene,
 * feed it text touch commands, advance frames through Host, then check sprites, labels, scores,
 * sounds and GameVar. Sounds are read back from the console, where the AudioSource stub prints
 * them, so each test captures the console output. Shot, Until and TapUntilGameOver drive the frame
 * loop, and Until is bounded, so a stalled game fails an assertion instead of hanging. GameVar,
 * PlayerPrefs and the console are static, which is why the tests must not run in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>What the game does, played on the example's scene with its touches and frames.</summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// The real console, put back in Dispose; output collects everything printed during the test,
    /// the stub's sound lines included.
    /// </summary>
    private readonly TextWriter console = Console.Out;
    private readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        Console.SetOut(output);
        // GameVar reads the bow, the arrow and the items from PlayerPrefs, so keys left by an
        // earlier test, such as bowIndex set to 1 below, would change the shot.
        PlayerPrefs.DeleteAll();
    }

    public void Dispose()
    {
        Console.SetOut(console);
    }

    private string[] Sounds()
    {
        // Keeps the AudioSource stub's lines and cuts the 7-character prefix "sound: ", so "sound:
        // target" gives "target"; Trim drops a carriage return left by splitting on '\n'.
        return output.ToString().Split('\n').Where(l => l.StartsWith("sound: ")).Select(l => l.Substring(7).Trim()).ToArray();
    }

    private static void Run(PlayerAiming a, params string[] lines)
    {
        // Each line is a command of the kind the example program reads from standard input: down x
        // y, move x y, wait seconds, up.
        foreach (string line in lines) GameScene.Input(a, line);
    }

    private static void Until(Func<bool> done, float seconds = 30)
    {
        // Checks done before each frame and stops at the first true, running at most seconds /
        // FRAME frames; the final Assert turns a timeout into a failed test rather than an endless
        // loop.
        for (int i = 0; i < seconds / GameScene.FRAME && !done(); i++) Host.RunFrame(GameScene.FRAME);
        Assert.True(done());
    }

    /// <summary>Taps results away until it is my turn, drags from the centre by (dx, dy) for 0.5 s, releases and waits for the result.</summary>
    private static void Shot(PlayerAiming a, int dx = 0, int dy = 0)
    {
        GameController gc = a.gameController;
        Until(() =>
        {
            // While a result is shown (Dead), a tap at the centre taps it away, so the match moves
            // on toward my next Idle turn.
            if (gc.arrowState == GameState.Dead) Run(a, "down 400 240", "up");
            return gc.arrowState == GameState.Idle && GameVar.isMyTurn;
        });
        Run(a, "down 400 240", "move " + (400 + dx) + " " + (240 + dy), "wait 0.5", "up");
        Until(() => gc.arrowState == GameState.Dead);
        Host.RunFrame(GameScene.FRAME);
    }

    private static void TapUntilGameOver(PlayerAiming a)
    {
        Until(() =>
        {
            // Each check taps once and Until runs a frame between checks, so result screens are
            // tapped away one by one until the match ends.
            Run(a, "down 400 240", "up");
            return a.gameController.IsGameOver();
        });
    }

    [Fact]
    public void AStraightShotHitsTheCentreAndADragMovesTheShot()
    {
        PlayerAiming a = GameScene.Build(GameMode.Vs);
        Shot(a);
        Assert.Equal("10", a.shoot_result.spriteName);
        Assert.Equal(10, a.gameController.totalScore[0]);
        // In order: the long-shot sound, the hit on the target, then the perfect sound for a 10.
        Assert.Equal(new[] { "shoot_long", "target", "perfect" }, Sounds());
        Assert.NotEqual(GameScene.TARGET, a.targetTransform.position);     // shaking

        Shot(a, 60, 0);     // after the computer's shots, tapped away
        Assert.NotEqual("10", a.shoot_result.spriteName);
        Assert.Equal(3, a.gameController.arrowCount);
    }

    [Fact]
    public void AHeldTouchCountsDownFromTenAndFiresByItselfAtZero()
    {
        PlayerAiming a = GameScene.Build(GameMode.Vs);
        Run(a, "wait 0.1", "down 400 240");
        // The countdown starts at 10 seconds once the touch goes down.
        Assert.Equal("10.0", a.textTimeCountingDown.text);
        Run(a, "move 400 240", "wait 4");
        // After 4 s of holding, about 6 remains; the range of 0.1 on each side leaves room for
        // frame rounding.
        Assert.InRange(float.Parse(a.textTimeCountingDown.text), 5.9f, 6.1f);
        Assert.Equal(GameState.Touching, a.gameController.arrowState);
        Run(a, "wait 6.1");
        Assert.Equal("0.0", a.textTimeCountingDown.text);
        // At zero the arrow fires with no up command, so an arrow is already used.
        Assert.Equal(4, a.gameController.arrowCount);
        Assert.NotEqual(GameState.Touching, a.gameController.arrowState);
    }

    [Fact]
    public void WindBeyondTheArrowsStabilityMovesTheShotAndATargetOutOfRangeIsMissed()
    {
        PlayerAiming a = GameScene.Build(GameMode.Vs);
        GameVar.airSpeed = 0.9f;        // the first arrow ignores up to 1
        Shot(a);
        Assert.Equal("10", a.shoot_result.spriteName);

        a = GameScene.Build(GameMode.Vs);
        GameVar.airSpeed = 2.5f;        // 1.5 rings sideways
        Shot(a);
        // Only the wind above the stability moves the shot: 2.5 - 1 = 1.5, so the centre 10
        // becomes a 9.
        Assert.Equal("9", a.shoot_result.spriteName);

        a = GameScene.Build(GameMode.Vs);
        a.targetTransform.position = new Vector3(GameScene.TARGET.x, GameScene.TARGET.y, 22);  // the first bow reaches 20 + 1
        Shot(a);
        Assert.Equal("MISS", a.shoot_result.spriteName);
        Assert.Equal(4, a.cameraSlowMoveEffect.effect);     // dropped short
    }

    [Fact]
    public void ItemsAndEquipmentChangeTheShot()
    {
        PlayerAiming a = GameScene.Build(GameMode.Vs);
        a.SetHasEquipNavigator(true);
        Shot(a, 100, 50);
        Assert.Equal("10", a.shoot_result.spriteName);
        Assert.False(a.HasEquipNavigator());
        // The item is spent by the shot: SetEquipStatus(2, 1, 0) writes the key "equip" + 2 + "_"
        // + 1 = "equip2_1", and the default of -1 would show if it were never written.
        Assert.Equal(0, PlayerPrefs.GetInt("equip2_1", -1));

        a = GameScene.Build(GameMode.Vs);
        a.targetTransform.position = new Vector3(GameScene.TARGET.x, GameScene.TARGET.y, 24);  // beyond the first bow, within the next
        a.SetHasEquipStabilizer(true);
        Shot(a);
        // The stabilizer lends the next bow's range: bowDistance[1] = 25, so the reach is 26 and a
        // target at 24 is hit.
        Assert.NotEqual("MISS", a.shoot_result.spriteName);
        Assert.False(a.HasEquipStabilizer());
        Assert.Equal(0, PlayerPrefs.GetInt("equip2_2", -1));

        a = GameScene.Build(GameMode.Vs);
        GameVar.airSpeed = 2.5f;
        a.ChangeArrowIndex(2);          // ignores up to 3
        Shot(a);
        // arrowStability[2] = 3 is above the 2.5 wind, so nothing is left to move the shot.
        Assert.Equal("10", a.shoot_result.spriteName);

        PlayerPrefs.SetInt("bowIndex", 1);
        a = GameScene.Build(GameMode.Vs);
        // The bow index is read from PlayerPrefs, so it is set before Build.
        Assert.Equal("Gun1", a.getGunInfoMgr().gameObject.name);
        a.SwitchGun(0);
        GunInfoMgr gun = a.getGunInfoMgr();
        Assert.Equal("Gun0", gun.gameObject.name);
        Assert.Same(a.transform, gun.transform.parent);
        Vector3 aim = gun.miaozhunxin.transform.position;
        Run(a, "wait 0.1", "down 400 240", "move 500 240", "wait 0.3");
        // Dragging 100 px to the right turns the gun, so its sight moves right in world x.
        Assert.True(gun.miaozhunxin.transform.position.x > aim.x + 0.001f);
    }

    [Fact]
    public void AgainstTheComputerBothShootEachRoundAndTheResultEndsTheGame()
    {
        PlayerAiming a = GameScene.Build(GameMode.Vs, 2);
        GameController gc = a.gameController;
        Shot(a);                                    // round 0: I begin
        Until(() => gc.totalScore[1] > 0);          // its arrow flies in after my result
        int computer = gc.totalScore[1];
        Shot(a);                                    // round 1: it begins, aiming with the rig
        Assert.True(gc.totalScore[1] > computer);
        Assert.Equal(0, gc.arrowCount);                 // the computer has arrows of its own
        TapUntilGameOver(a);
        // The same rule as GameVar.CalcuGameResult: 1 when my total is higher, 0 when it is lower,
        // 2 on a tie.
        Assert.Equal(gc.totalScore[0] > gc.totalScore[1] ? 1 : gc.totalScore[0] < gc.totalScore[1] ? 0 : 2, GameVar.gameResult);
    }

    [Fact]
    public void TheLastArrowGetsTheLongShotAndTheResultStopsTheGame()
    {
        PlayerAiming a = GameScene.Build(GameMode.Vs, 1);
        Shot(a, 60, 0);                             // off the centre
        Assert.NotEqual("10", a.shoot_result.spriteName);
        Assert.Equal("shoot_long", Sounds()[0]);
        // With effect 0, CameraMove follows the arrow the whole way.
        Assert.Equal(0, a.cameraSlowMoveEffect.effect);
        TapUntilGameOver(a);
        // Once the result is set, CheckGameEnd pauses the controller, and a paused Update returns
        // before handing on touches, so the drag below leaves the state unchanged.
        Assert.True(a.gameController.paused);
        GameState state = a.gameController.arrowState;
        Run(a, "down 400 240", "move 420 240", "up", "wait 1");
        Assert.Equal(state, a.gameController.arrowState);
    }

    [Fact]
    public void RewardBalloonsPayCoinsByColourAndNoBalloonIsAMiss()
    {
        PlayerAiming a = GameScene.Build(GameMode.Reward);
        Shot(a);                                    // at the balloon of colour 0
        Assert.Equal("+ 5", a.shoot_result_coin.text);
        Shot(a);                                    // popped: nothing there now
        // Balloon.Update hid the popped balloon, so the second arrow along the same line finds
        // nothing and the total stays 5.
        Assert.Equal("MISS", a.shoot_result_coin.text);
        Assert.Equal(5, a.gameController.totalScore[0]);
    }

    [Fact]
    public void GiftBalloonsPayEightTimesTheCoinScaleUntilTheArrowsRunOut()
    {
        PlayerAiming a = GameScene.Build(GameMode.Gift, 1);
        a.gameController.rewardCoinScale = 2;
        Shot(a);
        // 8 × rewardCoinScale 2 = 16.
        Assert.Equal("+ 16", a.shoot_result_coin.text);
        TapUntilGameOver(a);
        a.ShowChatByText("hi", true);               // nothing is shown once the game is over
        Assert.False(a.textChat[0].gameObject.active);
    }

    [Fact]
    public void OnlineMyShotComesBackAsTheOpponentsTurnAndTheTurnsDecideTheMatch()
    {
        PlayerAiming a = GameScene.Build(GameMode.VsOnline, 1);
        Shot(a);
        string mine = a.shoot_result.spriteName;
        // My shot went to the PvpServer stub, which queues the next round with isMyTurn false,
        // then my last aim, then my shot; ReceivePvp takes the round message at once.
        Until(() => !GameVar.isMyTurn);             // the server's next round
        Host.RunFrame(GameScene.FRAME);
        Assert.Equal("25.0", a.textTimeCountingDownVs.text);
        Until(() => a.gameController.IsGameOver());
        Assert.Equal(mine, a.shoot_result.spriteName);      // landed where mine did
        // The stub plays my shot back as the opponent's, so the totals match and CalcuGameResult
        // gives 2, a draw.
        Assert.Equal(a.gameController.totalScore[0], a.gameController.totalScore[1]);
        Assert.Equal(2, GameVar.gameResult);
    }

    [Fact]
    public void ChatShowsEachSidesQueueOneMessageAtATime()
    {
        PlayerAiming a = GameScene.Build(GameMode.Vs);
        Host.RunFrame(GameScene.FRAME);
        // Empty text shows nothing.
        a.ShowChatByText("", true);
        Assert.False(a.textChat[0].gameObject.active);
        // Four lines are cut to three and "...", as the first assertion below expects.
        a.ShowChatByText("1\n2\n3\n4", true);
        a.ShowChatByText("x", true);
        a.ShowChatByText("x", true);                // a repeat of the last pending one
        for (int i = 0; i < 12; i++) a.ShowChatByText("m" + i, false);     // one shown, ten pending
        List<string>[] shown = { new List<string>(), new List<string>() };
        Until(() =>
        {
            // Records each new text once per side, so a message that stays up for many frames
            // counts once.
            for (int i = 0; i < 2; i++)
                if (a.textChat[i].gameObject.active && (shown[i].Count == 0 || shown[i].Last() != a.textChat[i].text)) shown[i].Add(a.textChat[i].text);
            return !a.textChat[0].gameObject.active && !a.textChat[1].gameObject.active;
        });
        Assert.Equal(new[] { "1\n2\n3\n...", "x" }, shown[0]);
        // One shown plus ten pending is eleven, so m11, the twelfth, never appears.
        Assert.Equal(Enumerable.Range(0, 11).Select(i => "m" + i), shown[1]);
        // Side 1's eleven messages take 1.6 s each, 17.6 s in all, with 0.5 s to spare for frames.
        Assert.InRange(Time.time, 11 * 1.6f, 11 * 1.6f + 0.5f);
    }

    [Fact]
    public void TheResultWaitsForBothPlayersArrowsAndAMissCountsNothing()
    {
        GameVar.roundCount = 2;
        // roundCount is set first because NewGame sizes the score array as 2 × roundCount, here 4
        // columns.
        GameVar.NewGame();
        GameVar.SetTwoScoreArray(true, 0, 10);
        GameVar.SetTwoScoreArray(false, 0, 9);
        GameVar.SetTwoScoreArray(true, 1, -1);
        Assert.Equal(-1, GameVar.CalcuGameResult());
        GameVar.SetTwoScoreArray(false, 1, 0);
        // Both have two shots now: 10 against 9 + 0, so the result is 1, a win.
        Assert.Equal(1, GameVar.CalcuGameResult());
    }
}
