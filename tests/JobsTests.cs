using System;
using System.IO;
using System.Text.RegularExpressions;
using SIS;
using UnityEngine;
using Xunit;

// The engine stand-in keeps its state in statics.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobsTests
{
    private StringWriter output = new StringWriter();

    public JobsTests()
    {
        Console.SetOut(output);
        DBManager.purchased.Clear();
        Program.Start(true);
    }

    /// <summary>
    /// Looked up on each use, since a reload builds a new game object; tests compare instances to
    /// prove a reload happened.
    /// </summary>
    private static game Game => GameObject.FindGameObjectWithTag("game").GetComponent<game>();

    /// <summary>
    /// Escaped so text such as -60 Seconds or Out of Time! matches literally.
    /// </summary>
    private int Count(string text) => Regex.Matches(output.ToString(), Regex.Escape(text)).Count;

    [Fact]
    public void LevelStartFindsCarAndTrailer()
    {
        Car car = GameObject.FindGameObjectWithTag("Car").GetComponent<Car>();
        Assert.Equal(-0.05f, car.rigidbody.centerOfMass.y);
        Assert.Same(Game, car.gameScript);
        Assert.DoesNotContain("tnpark", Program.Run("wait 0.02"));
        Program.Load(1);
        Assert.Contains("tnpark 220", Program.Run("wait 0.02"));
    }

    [Fact]
    public void ClockCountsDownAndShowsMinutesAndSeconds()
    {
        // One frame then 25 more: 26 × 0.02 = 0.52 seconds off 60 leaves 59.48, shown as 00:59.
        Assert.Contains("time 10 01:00", Program.Run("wait 0.02"));
        Assert.Contains("time 10 00:59", Program.Run("wait 0.5"));
        Assert.Equal(59.48, Game.timeLeft, 2);
    }

    [Fact]
    public void OutOfTimeFlashesOnceAndReloads()
    {
        // 3050 frames run past the minute; the clock must stop at 0, and 105 frames later level 0
        // is built again.
        Program.Run("wait 61");
        Assert.Equal(0, Game.timeLeft);
        Assert.Equal(1, Count("Out of Time! Get yourself together!"));
        game ended = Game;
        Program.Run("wait 2.1");
        Assert.NotSame(ended, Game);
        Assert.Equal(0, Application.loadedLevel);
    }

    [Fact]
    public void NoTimeLimitPinsClockButBumpEndsIt()
    {
        DBManager.purchased.Add("no_time");
        // With no_time bought, R must store the NoTimeLimit pref and the clock must hold at 120
        // through 50 frames.
        Program.Run("R");
        Assert.Equal(1, PlayerPrefs.GetInt("NoTimeLimit"));
        Program.Run("wait 1");
        Assert.Equal(120, Game.timeLeft);
        Program.Run("R");
        Program.Run("bump wall");
        Assert.Equal(1, Count("Out of Time!"));
    }

    [Fact]
    public void BumpCostsSixtySecondsOnlyForObstacles()
    {
        Program.Load(1);
        Program.Run("bump cone");
        // Level 1 starts at 120: the cone takes 60 and one frame 0.02, leaving 59.98; the tree
        // adds no message, only the next frame's 0.02.
        Assert.Equal(1, Count("Bump"));
        Assert.Equal(1, Count("-60 Seconds"));
        Assert.Equal(59.98, Game.timeLeft, 2);
        Program.Run("bump tree");
        Assert.Equal(1, Count("Bump"));
        Assert.Equal(59.96, Game.timeLeft, 2);
    }

    [Theory]
    [InlineData("crash", "crashed 266")]
    [InlineData("lose", "cargolost 266")]
    public void CrashAndLostCargoShowLabelAndReload(string command, string label)
    {
        Program.Load(1);
        game failed = Game;
        Assert.Contains(label, Program.Run(command));
        Program.Run("wait 2.1");
        Assert.NotSame(failed, Game);
        Assert.Equal(1, Application.loadedLevel);
    }

    [Fact]
    public void ParkLoadsNextLevelOnceAllIsParked()
    {
        // Level 0 has no trailer, so the car alone finishes it; on level 1 the car flag stays set
        // and the trailer completes the pair.
        Assert.Contains("cpark 10", Program.Run("park car"));
        Program.Run("wait 2.1");
        Assert.Equal(1, Application.loadedLevel);
        Assert.Equal(1, Count("Great Job!"));
        Program.Run("park car");
        Program.Run("wait 2.1");
        Assert.Equal(1, Application.loadedLevel);
        Assert.Contains("tpark 220", Program.Run("park trailer"));
        Program.Run("wait 2.1");
        Assert.Equal(2, Application.loadedLevel);
    }

    [Fact]
    public void RestartSetInTheSameRoundWinsOverPark()
    {
        // Crash and park fall in successive frames, and level 0 reloads rather than advancing.
        Program.Run("crash");
        Program.Run("park car");
        Program.Run("wait 2.1");
        Assert.Equal(0, Application.loadedLevel);
    }

    [Fact]
    public void ParkOnLastLevelWrapsToFirst()
    {
        Application.levelCount = 3;
        Program.Load(2);
        Program.Run("park car");
        Program.Run("park trailer");
        Program.Run("wait 2.1");
        Assert.Equal(0, Application.loadedLevel);
    }

    [Fact]
    public void FHitchesAndUnhitchesOnlyNearTheHook()
    {
        Program.Run("F");
        // The stub logs a failing Update as Update: plus the message, so none may appear on a
        // level with no guide.
        Assert.Equal(0, Count("Update:"));
        Program.Load(1);
        // Hitching moves the tnpark label from 220 to 178; at 0.4 from the hook, twice the
        // starting gap, F no longer hitches.
        Assert.Contains("tnpark 178", Program.Run("F"));
        Assert.True(Game.connected);
        Assert.Contains("tnpark 220", Program.Run("F"));
        Assert.False(Game.connected);
        Program.Run("move 0 0 -2.4");
        Program.Run("F");
        Assert.False(Game.connected);
    }

    [Fact]
    public void RReloadsTheLevel()
    {
        Program.Run("wait 1");
        Program.Run("R");
        Assert.Equal(60, Game.timeLeft);
        Assert.Equal(2, Count("Awake: 1"));
    }

    [Fact]
    public void F1TogglesHelp()
    {
        Assert.Contains("help 10", Program.Run("F1"));
        Assert.DoesNotContain("help", Program.Run("F1"));
    }

    [Fact]
    public void AdsShowUnlessNoAdsIsPurchased()
    {
        Assert.Equal(1, Count("Chartboost: interstitial shown"));
        Assert.Equal(1, Count("Time Limit"));
        Assert.Equal(0, PlayerPrefs.GetInt("NoTimeLimit"));
        DBManager.purchased.Add("no_ads");
        Program.Run("R");
        Assert.Equal(1, Count("Chartboost: interstitial shown"));
        Assert.Equal(1, Count("No ads"));
    }

    [Fact]
    public void AdsShowWithoutStore()
    {
        Program.Start(false);
        // The constructor's start showed the first; starting again with no store shows another.
        Assert.Equal(2, Count("Chartboost: interstitial shown"));
        Assert.Equal(1, Count("No DBManager"));
    }

    [Fact]
    public void AdsKeysQuitSkipAndRate()
    {
        // From level 0, Q moves to level 1, the RateUs button loads the rating screen and Escape
        // quits.
        Program.Run("Q");
        Assert.Equal(1, Application.loadedLevel);
        Program.Run("button RateUs");
        Assert.Equal(3, Application.loadedLevel);
        Program.Run("Escape");
        Assert.True(Application.quit);
    }

    [Fact]
    public void QFromSecondToLastSceneGoesToFirst()
    {
        Program.Load(2);
        Program.Run("Q");
        Assert.Equal(0, Application.loadedLevel);
    }
}
