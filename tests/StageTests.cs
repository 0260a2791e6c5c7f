/*
 * Plays the later part of "game2020": the door region, the inner and window coins, the boss, the
 * timed money stage, its endings and Exit. This is mostly done by walking and waiting through Play
 * commands. The tests then call ResetObjects.ShouldReset and set GameController.MoneyTime directly
 * to test those rules on their own. Each step here is one helper plus the one before it: LoadAt
 * loads the scene and places the player, CutBoss walks from 98 to the boss and presses J once, and
 * StartMoneyStage waits until the stage is running. Timings rely on each "wait 0.02" being one
 * step.
 */
using System.Collections.Generic;
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;
using InControl;
using UnityEngine;
using Xunit;

/// <summary>
/// Coins, the door, the boss and window, the money stage, both endings, exit, rooms,
/// restart and music; then the rules of ResetObjects.ShouldReset and of the money timer.
/// </summary>
public class StageTests
{
    static GameController Game => GameController.Instance;

    /// <summary>
    /// Uses activeInHierarchy, so an object hidden by a parent counts as not shown; a name that is
    /// not found makes this throw.
    /// </summary>
    static bool Shown(string name) => Play.Find(name).activeInHierarchy;

    static void LoadAt(float x)
    {
        Play.Load("game2020");
        Play.StandAt(x);
    }

    /// <summary>Scissors, then through the door region, the door and the inner coins to the boss, and one cut.</summary>
    static void CutBoss()
    {
        LoadAt(3);
        Play.StandAt(98);
        Play.Run("hold D 170", "hold J 1");
    }

    /// <summary>Cuts the boss and waits until the money stage has begun (3 coins held).</summary>
    static void StartMoneyStage()
    {
        CutBoss();
        // Traced in CutBossOpensTheWindowAndStartsTheMoneyStage: the pause begins 5 s after the
        // cut, the window opens at 6 s, the wind sounds at 7 s, and play resumes at about 8 s, so
        // 8.1 s is past the start.
        Play.Run("wait 8.1");
    }

    static void RunUntil(string command, System.Func<bool> done)
    {
        // 5000 runs of "wait 0.02" cover 100 s, more than the 60 s timer, which takes 3000 steps.
        for (int i = 0; i < 5000 && !done(); i++)
        {
            Play.Run(command);
        }
        Assert.True(done());
    }

    [Fact]
    public void CoinsCountOnceAndAreRemoved()
    {
        LoadAt(97);
        Assert.False(Game.moneyUIGo.activeSelf);
        RunUntil("hold D 1", () => Game.moneyUIGo.activeSelf); // the door region shows the inner coins; onto the first
        // Moving off the coin and back while its animation plays must not count it twice, so the
        // text stays "1".
        Play.Run("hold A 4", "hold D 4");               // off and on again while moneyGot plays
        Assert.Equal("1", Game.moneyText.text);
        Assert.True(Play.Logged("Animator MoneyUI: Jump"));
        Assert.True(Play.Logged("Animator InnerCoin1: moneyGot"));
        Assert.NotNull(Play.Find("InnerCoin1"));
        Play.Run("wait 0.5");
        // The collected coin object is destroyed within 0.5 s.
        Assert.Null(Play.Find("InnerCoin1"));
        RunUntil("hold D 1", () => Game.moneyText.text == "2"); // InnerCoin2
        // Two coins give exactly two money sounds.
        Assert.Equal(2, Play.Count("Sound: clipMoney"));
        Play.NoErrors();
    }

    [Fact]
    public void DoorRegionOpensTheDoorAndShowsTheInnerCoins()
    {
        LoadAt(97);
        Assert.False(Play.Find("InnerCoins").activeSelf);
        Assert.True(Game.door.GetComponent<Collider2D>().enabled);
        Play.Run("hold D 20");
        Assert.True(Play.Logged("Sound: clipOpenDoor"));
        Assert.True(Play.Logged("Animator Door: opening"));
        // Entering the region opens the door, turns off its collider and shows the inner coins.
        Assert.False(Game.door.GetComponent<Collider2D>().enabled);
        Assert.True(Play.Find("InnerCoins").activeSelf);
        Play.Run("hold D 60");                          // through the door at 103
        Assert.True(Game.player.transform.position.x > 104);
        Play.NoErrors();
    }

    [Fact]
    public void CutBossOpensTheWindowAndStartsTheMoneyStage()
    {
        CutBoss();
        Play.Run("wait 4.9");
        Assert.False(Game.IsPause);
        Assert.False(Play.Find("WindowCoins").activeSelf);
        // The pause and the window coins begin between 4.9 and 5.1 s after the cut.
        Play.Run("wait 0.2");                           // 5 s after the cut
        Assert.True(Game.IsPause);
        Assert.True(Play.Find("WindowCoins").activeSelf);
        Assert.True(Camera.main.transform.position.x > 120);
        Play.Run("wait 1");
        Assert.True(Play.Logged("Sound: clipOpenWindow"));
        Assert.True(Play.Logged("Animator Window: opening"));
        Assert.False(Game.windowOut.GetComponent<Collider2D>().enabled);
        Assert.False(Play.Logged("Sound: clipWindowWind"));
        Play.Run("wait 1");
        Assert.True(Play.Logged("Sound: clipWindowWind"));
        Assert.True(Game.IsPause);
        Assert.False(Play.Logged("Sound: clipWin"));
        Play.Run("wait 1");
        Assert.False(Game.IsPause);
        Assert.True(Play.Logged("Sound: clipWin"));
        Assert.True(Camera.main.transform.position.x < 120);
        var rooms = Camera.main.GetComponent<ProCamera2DRooms>();
        Assert.Null(rooms.GetRoom("Window"));
        Assert.NotNull(rooms.GetRoom("Last"));
        Assert.True(Shown("MoneyUI"));
        Assert.True(Shown("TimeText"));
        // The display truncates the remaining seconds, so a 60 s timer just started reads 00:59.
        Assert.Equal("00:59", Game.uiTimeText.text);
        Assert.True(Shown("Skip"));
        Assert.True(Shown("FloatParticle"));
        Play.Run("wait 2.5");
        Assert.True(Play.Logged("Sound: bgmMoneyStage"));
        Assert.Equal("bgmMoneyStage", Game.bgmSource.clip.name);
        Assert.Equal(0.6f, Game.bgmSource.volume, 3);
        Play.NoErrors();
    }

    [Fact]
    public void TimeUpPlaysTheNormalEnding()
    {
        StartMoneyStage();
        float start = Time.timeSinceLevelLoad;
        RunUntil("wait 0.02", () => Play.Logged("Sound: clipMoneyClockEnd"));
        // The clock-end sound comes 59.8–60 s after the stage began.
        Assert.InRange(Time.timeSinceLevelLoad - start, 59.8f, 60f);
        Assert.False(Shown("Skip"));
        Assert.False(Shown("TimeText"));
        Play.Run("wait 0.5");
        // Alpha between 0.3 and 0.7 marks the fade-out 0.5 s after the clock ends.
        Assert.InRange(Game.fadeUI.color.a, 0.3f, 0.7f);   // fading out
        Play.Run("wait 0.5");
        Assert.True(Shown("Ending"));
        Assert.False(Game.player.gameObject.activeSelf);
        Assert.False(TouchManager.Camera.gameObject.activeSelf);
        Assert.False(Camera.main.GetComponent<ProCamera2DRooms>().enabled);
        Assert.Equal(8f, Camera.main.orthographicSize);
        RunUntil("wait 0.02", () => Play.Logged("Animator Ending: end"));
        Assert.Equal(0f, Game.fadeUI.color.a);             // faded back in
        float end = Time.time;

        // Effects from 2.5 s after "end", every 0.5–1 s, inside 80% of the view; a boom on one in every 4–7.
        var seen = new HashSet<GameObject>();
        var times = new List<float>();
        var booms = new List<int>();
        float exitAt = 0;
        var view = Camera.main.transform.position;
        // 750 steps of 0.02 s watch 15 s of the ending.
        for (int i = 0; i < 750; i++)
        {
            int boomCount = Play.Count("Sound: clipBoom");
            Play.Run("wait 0.02");
            foreach (var effect in Engine.Objects.Where(o => o.name == "Firework(Clone)" && seen.Add(o)))
            {
                // With orthographic size 8, 80% of the half height is 6.4, and at 16:9 the half
                // width is 6.4 × 16 / 9 ≈ 11.38.
                Assert.InRange(effect.transform.position.x - view.x, -6.4f * 16 / 9, 6.4f * 16 / 9);
                Assert.InRange(effect.transform.position.y - view.y, -6.4f, 6.4f);
                times.Add(Time.time - end);
                // The boom count is read before the step, so a rise means this step's firework
                // came with a boom; seen.Count records which firework that was.
                if (Play.Count("Sound: clipBoom") > boomCount)
                {
                    booms.Add(seen.Count);
                }
            }
            if (exitAt == 0 && Shown("Exit"))
            {
                exitAt = Time.time - end;
            }
        }
        Assert.InRange(times[0], 2.5f, 2.55f);
        // Gaps between fireworks fall in 0.5–1 s, widened by one hundredth for step rounding.
        Assert.All(times.Zip(times.Skip(1), (a, b) => b - a), gap => Assert.InRange(gap, 0.49f, 1.01f));
        Assert.Equal(1, booms[0]);
        Assert.All(booms.Zip(booms.Skip(1), (a, b) => b - a), gap => Assert.InRange(gap, 4, 7));
        // Exit appears about 3 s after "end".
        Assert.InRange(exitAt, 2.99f, 3.03f);
        Assert.Equal(1, Play.Count("Animator Ending: end"));
        Play.NoErrors();
    }

    [Fact]
    public void SkipEndsAtOnceAndWinRunsOnce()
    {
        StartMoneyStage();
        // Standing at 145 also starts the win area's 10 s count, which must not trigger a second
        // ending.
        Play.StandAt(145);                              // the win area starts its 10 s count too
        Play.Run("click Skip");
        Assert.False(Shown("Skip"));
        Assert.False(Shown("TimeText"));
        Play.Run("wait 2");
        Assert.True(Shown("Ending"));
        Assert.Equal(8f, Camera.main.orthographicSize);
        Assert.True(Play.Logged("Animator Ending: end"));
        // 11 s more passes the win area's 10 s, yet "end" stays logged once and the clock never
        // ends.
        Play.Run("wait 11");                            // the win area's Win comes and does nothing
        Assert.Equal(1, Play.Count("Animator Ending: end"));
        Assert.False(Play.Logged("Sound: clipMoneyClockEnd"));
        Play.NoErrors();
    }

    [Fact]
    public void AllCoinsGiveTheRealWin()
    {
        StartMoneyStage();
        RunUntil("hold D 1", () => Game.moneyText.text == "5"); // one coin short: no real win
        Assert.True(Shown("TimeText"));
        Assert.True(Shown("Skip"));
        // With 5 of 6 coins, WindowCoin3 is still there and the stage keeps running.
        Assert.NotNull(Play.Find("WindowCoin3"));
        RunUntil("hold D 1", () => !Shown("TimeText")); // the last coin
        Assert.Equal("6", Game.moneyText.text);
        var time = Game.uiTimeText.text;
        // The last coin stops the timer and copies its text to winTimeText.
        Assert.Matches("^00:5[0-9]$", time);
        Assert.Equal(time, Game.winTimeText.text);
        Assert.False(Shown("Skip"));
        Play.Run("wait 4.9");
        Assert.False(Shown("RealWin"));
        Assert.Equal(time, Game.uiTimeText.text);        // the timer stopped
        Play.Run("wait 0.2");
        // RealWin appears between 4.9 and 5.1 s after the last coin, instead of the normal Ending.
        Assert.True(Shown("RealWin"));
        Assert.False(Game.player.gameObject.activeSelf);
        Assert.False(TouchManager.Camera.gameObject.activeSelf);
        Play.Run("wait 1");
        Assert.Equal(0f, Game.fadeUI.color.a);
        Assert.False(Shown("Ending"));
        Play.NoErrors();
    }

    [Fact]
    public void WinAreaEndsTenSecondsAfterTheFirstEntry()
    {
        LoadAt(144);                                    // in the win area
        // Counting from entry: StandAt's 0.1 + 0.4 + 0.4 + 9 = 9.9 s, so the fade is still 0.
        // Another 0.2 s brings it to 10.1 s, and the fade begins.
        Play.Run("hold A 20", "hold D 20", "wait 9");   // out and in again: the count goes on
        Assert.Equal(0f, Game.fadeUI.color.a);
        Play.Run("wait 0.2");
        Assert.True(Game.fadeUI.color.a > 0);
        Play.Run("wait 2");
        Assert.True(Shown("Ending"));
        Assert.Equal(8f, Camera.main.orthographicSize);
        Play.Run("wait 3");
        Assert.Equal(1, Play.Count("Animator Ending: end"));
        Play.NoErrors();
    }

    [Fact]
    public void ExitLoadsTheStartScene()
    {
        StartMoneyStage();
        // Ending "end" follows Skip within 2 s, and Exit shows 3 s later, so 5.1 s is enough.
        Play.Run("click Skip", "wait 5.1");
        Play.Run("click Exit");
        Assert.Equal("Start", Engine.SceneName);
        Assert.True(Play.Logged("Scene loaded: Start"));
        // Like only works if the Start scene has already run its setup, and spawning LikeIcon
        // shows that it has.
        Play.Run("click Like");                         // the new scene's Start ran before this command
        Assert.NotNull(Play.Find("LikeIcon(Clone)"));
        Play.NoErrors();
    }

    [Fact]
    public void PuzzleResetsWhenLeftCutOrWhenTheForceRoomIsEntered()
    {
        LoadAt(3);
        Play.StandAt(51);
        // resetRooms[0].obj is the puzzle copy that is currently live; a reset replaces it with a
        // new object.
        var puzzle = Game.resetRooms[0].obj;
        Play.Run("hold A 20");                          // room Middle to Start, nothing cut
        // Leaving with nothing cut keeps the same puzzle object.
        Assert.Same(puzzle, Game.resetRooms[0].obj);
        Play.StandAt(89.5f);
        Play.Run("hold D 10", "hold J 1", "wait 0.5", "hold J 1", "wait 0.1");
        Assert.Null(Play.Find("PuzzleB"));              // split, then cut through
        Play.StandAt(51);
        Play.Run("hold A 20");
        var fresh = Game.resetRooms[0].obj;
        // Unity's == null is true for the destroyed old copy. The fresh copy sits at (88, 0, 0)
        // and has PuzzleB again.
        Assert.True(puzzle == null);
        Assert.Equal(new Vector3(88, 0, 0), fresh.transform.position);
        Assert.NotNull(fresh.transform.Find("PuzzleB"));
        Play.StandAt(97);
        Play.Run("hold D 20");                          // into room Inner, a force room
        // Entering a force room replaces the puzzle even though nothing was cut since the last
        // reset.
        Assert.True(fresh == null);
        Assert.Equal(new Vector3(88, 0, 0), Game.resetRooms[0].obj.transform.position);
        Play.NoErrors();
    }

    [Fact]
    public void RoomTransitionsAreLogged()
    {
        LoadAt(48);
        Play.Run("hold D 30", "hold A 30");
        var lines = new[] { ("Started", 1, 0), ("Finished", 1, 0), ("Started", 0, 1), ("Finished", 0, 1) }
            .Select(l => Engine.Log.IndexOf(string.Format("{0} Room Transition - Current Room:{1} - Previous Room:{2}", l.Item1, l.Item2, l.Item3)))
            .ToList();
        Assert.DoesNotContain(-1, lines);
        // All four lines are found and appear in this order: into room 1 from 0, then back.
        Assert.Equal(lines.OrderBy(i => i), lines);
    }

    [Fact]
    public void RestartReloadsAndF1TogglesMusic()
    {
        LoadAt(10);
        var bgm = Game.bgmSource.gameObject;
        Play.Run("hold F1 1");
        Assert.False(bgm.activeSelf);
        // The 0.1 s wait separates the two F1 presses.
        Play.Run("wait 0.1", "hold F1 1");
        Assert.True(bgm.activeSelf);
        var old = Game;
        Play.Run("hold R 1");
        Assert.Equal(2, Play.Count("Scene loaded: game2020"));
        Assert.NotSame(old, Game);
        // The reload gives a new GameController and puts the player back at (0, 1, 0).
        Assert.Equal(new Vector3(0, 1, 0), Game.player.transform.position);
        Play.NoErrors();
    }

    /// <summary>
    /// Finds the child named "Puzzle" followed by the letter.
    /// </summary>
    static Paper PuzzlePaper(ResetObjects puzzle, char c) => puzzle.transform.Find("Puzzle" + c).GetComponent<Paper>();

    [Theory]
    [InlineData("", "", true)]        // no checkCuts
    [InlineData("A", "", false)]
    [InlineData("A", "AB", true)]     // a paper outside checkCuts destroyed
    [InlineData("AB", "B", true)]     // a paper destroyed while a checkCuts paper exists
    [InlineData("A", "A", false)]
    [InlineData("AB", "AB", false)]
    public void ShouldResetRules(string checkCuts, string destroyed, bool expected)
    {
        Play.Load("game2020");
        // One step lets the scene finish starting before checkCuts is replaced.
        Play.Run("wait 0.02");
        var puzzle = Game.resetRooms[0].obj;
        puzzle.checkCuts = checkCuts.Select(c => PuzzlePaper(puzzle, c)).ToList();
        foreach (var c in destroyed)
        {
            Object.Destroy(PuzzlePaper(puzzle, c).gameObject);
        }
        // Unity destroys objects at the end of the frame, so ShouldReset is called one step later,
        // when the papers are gone.
        Play.Run("wait 0.02");
        Assert.Equal(expected, puzzle.ShouldReset());
    }

    [Fact]
    public void MoneyTimerTextTicksAndEnd()
    {
        Play.Load("game2020");
        Play.Run("wait 0.02");
        Game.MoneyTime = 125.7f;
        // Destroying the boss leads to the money stage, as a cut does.
        Object.Destroy(Game.boss.gameObject);           // a boss gone opens the window too
        RunUntil("wait 0.02", () => Shown("TimeText"));
        Play.Run("wait 0.02");
        // The timer was shown one step ago, so 125.7 − 0.02 = 125.68 s remain, which truncates to
        // 2 minutes and 5 seconds.
        Assert.Equal("02:05", Game.uiTimeText.text);    // 125.68 s left
        Assert.Equal(1, Play.Count("Sound: clipMoneyClock"));
        Play.Run("wait 1.9");
        Assert.Equal("02:03", Game.uiTimeText.text);
        Assert.Equal(1, Play.Count("Sound: clipMoneyClock"));
        Play.Run("wait 0.1");                           // 2 s
        // The clock sounds once at the start and again every 2 s, at 2 s and at 4 s.
        Assert.Equal(2, Play.Count("Sound: clipMoneyClock"));
        Play.Run("wait 1.9");
        Assert.Equal(2, Play.Count("Sound: clipMoneyClock"));
        Play.Run("wait 0.1");                           // 4 s
        Assert.Equal(3, Play.Count("Sound: clipMoneyClock"));
        // By now 4.02 s have passed, so 0.48 s remain. After 0.4 s, 0.08 s remain and the display
        // reads 00:00; 0.1 s later time runs out.
        Game.MoneyTime = 4.5f;
        Play.Run("wait 0.4");
        Assert.Equal("00:00", Game.uiTimeText.text);
        Assert.False(Play.Logged("Sound: clipMoneyClockEnd"));
        Play.Run("wait 0.1");
        Assert.True(Play.Logged("Sound: clipMoneyClockEnd"));
        Assert.False(Shown("TimeText"));
        Assert.False(Shown("Skip"));
        Play.Run("wait 2");
        Assert.True(Shown("Ending"));
        Assert.True(Play.Logged("Animator Ending: end"));
        // No clock tick comes after the end.
        Assert.Equal(3, Play.Count("Sound: clipMoneyClock"));
        Play.NoErrors();
    }
}
