/*
 * Plays single races and a grand prix through their menus: level select, bike choice, riding,
 * scoring, pausing, leaving, split screen and saved best times. JoinRace boots, walks level select
 * to the given level of world 1 and joins player 0, so most tests start at bike choice. Dropped
 * counts the coins lying in the level by their clone name. One test runs three races in turn,
 * calling PlayerLoop.Reset before each further JoinRace.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RaceTests : PlayTest
{
    /// <summary>Single race on level N of world 1, player 0 joined and choosing a bike.</summary>
    static void JoinRace(int level = 1)
    {
        Boot();
        Do("Return", "wait 0.3");
        // Level N takes N − 1 moves right, so JoinRace(2) makes one.
        for (int i = 1; i < level; i++)
        {
            Do("RightArrow", "wait 0.2");
        }
        Do("Return", "wait 0.3", "Space", "wait 0.1");
    }

    static int Dropped()
    {
        // Counts objects named Coin(Clone), the name Unity gives a copy instantiated from a prefab
        // named Coin.
        return Object.FindObjectsOfType<Coin>().Count(c => c.name == "Coin(Clone)");
    }

    [Fact]
    public void SingleRaceGoesFromLevelSelectThroughResultsBackToLevelSelect()
    {
        Boot();
        Do("Return", "wait 0.3");
        Assert.Contains("selected: world 1, level 1", Look());
        Assert.Contains("texts: race-1 | 0 / 3", Look());
        Do("RightArrow", "wait 0.2");
        Assert.Contains("race-2 | 0 / 2", Look());
        Do("UpArrow", "wait 0.2");
        // Up from world 1, level 2 goes to world 4 and keeps level 2.
        Assert.Contains("selected: world 4, level 2", Look());
        Assert.Contains("remix-race", Look());
        Do("DownArrow", "LeftArrow", "wait 0.2");
        // Back on world 1, level 1, race-1 is listed as a loaded scene beside main and
        // prefab-store.
        Assert.Contains("scenes: main, DontDestroyOnLoad, prefab-store, race-1", Look());

        Do("Return", "wait 0.3", "Space", "Return", "Return", "touch 0 Coin");
        Assert.Contains("player 0 Bat: not ready, alive, score 0, coins 1, bike Cruiser", Look());
        // Reaching the goal slows time below 0.1 and shows a new best time; the +10 comes a second
        // later.
        Do("touch 0 Goal", "wait 0.7");
        Assert.True(Time.timeScale < 0.1f);
        Assert.Contains("Bicycle! | New Best Time", Look());
        Do("wait 1");
        Assert.Contains("+10", Look());
        Do("wait 4");

        // After the results the game is back at level select, the best time is shown to one
        // decimal, coin 0 is saved and time runs at 1 again.
        Assert.Contains("selected: world 1, level 1", Look());
        float best = Save.GetLevelTime("race-1");
        Assert.Contains(string.Format("race-1 | {0:F1} | 1 / 3", best), Look());
        Assert.True(Save.GetLevelCoin("race-1", 0));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void PadsJoinAndSplitTheScreenAndTheLastToLeaveGoesBackToLevelSelect()
    {
        JoinRace();
        Rider(0).Score = 5;
        Do("pad 1 Menu Enter", "wait 0.1");
        // The joiner starts at 3 while rider 0 holds 5.
        Assert.Equal(3, Rider(1).Score);
        // Each viewport is [x y width height]: two riders take the left and right halves.
        Assert.Contains("PlayerCamera(Clone) [0 0 0.5 1], Race1/PlayerCamera(Clone) [0.5 0 0.5 1]", Look());

        // Rider 2 is set to AI and added by code; pad 3 then joins as a fourth, and pad 2 takes
        // over rider 2, which loses AI control and sits bottom right.
        Rider(2).AIControlled = true;
        Players.Instance.AddPlayer(Rider(2));
        Do("pad 3 Menu Enter", "wait 0.1");
        Assert.Equal(4, Players.Instance.ActivePlayerList.Count);
        Do("pad 2 Menu Enter", "wait 0.1");
        Assert.False(Rider(2).AIControlled);
        Assert.Equal(SplitscreenPlayer.Side.BottomRight, Rider(2).GetComponent<SplitscreenPlayer>().CurrentSide);

        // Holding back for 1.3 s makes a rider leave; once all remaining riders do so, nobody is
        // left and level select returns.
        Do("hold pad 3 Menu Back", "wait 1.3", "release pad 3 Menu Back");
        Assert.Equal(3, Players.Instance.ActivePlayerList.Count);
        Do("hold Escape", "hold pad 1 Menu Back", "hold pad 2 Menu Back", "wait 1.3");
        Do("release Escape", "release pad 1 Menu Back", "release pad 2 Menu Back", "wait 0.3");
        Assert.True(Players.Instance.NoPlayers);
        Assert.Contains("selected: world 1, level 1", Look());
    }

    [Fact]
    public void BikeChoiceCyclesBikesHeadsAndSchemesAndTheRoundWaitsForEveryone()
    {
        JoinRace();
        BikeSelector selector = Rider(0).BikeSelector;
        Do("LeftArrow");
        // Left from bike 0 gives 2, so there are three bikes; two moves right give 0, then 1, the
        // Racer.
        Assert.Equal(2, selector.BikeIndex);
        Do("RightArrow", "RightArrow");
        Assert.Equal(1, selector.BikeIndex);
        Assert.Contains("Racer", Look());
        foreach (MeshRenderer r in selector.GetComponentsInChildren<MeshRenderer>().Where(r => !r.GetComponent<NoBikeColor>()))
        {
            // Every renderer without NoBikeColor takes one of the rider's colours.
            Assert.Contains(r.material.color, Rider(0).Colors);
        }

        Do("Tab");
        Assert.Equal("Bear Head(Clone)", selector.GetComponentInChildren<BobbleHead>().name);
        // One Tab gives the bear head and two more give none, so the heads wrap round through an
        // empty choice.
        Do("Tab", "Tab");
        Assert.Null(selector.GetComponentInChildren<BobbleHead>());

        Do("PageDown");
        Assert.Contains("| Weird |", Look());
        Do("PageUp", "PageUp");
        Assert.Contains("| Triggers |", Look());

        // Return readies rider 0 and Escape unreadies it; the round does not start until the pad
        // rider is ready too.
        Do("pad 1 Menu Enter", "Return");
        Assert.True(Rider(0).Ready);
        Do("Escape");
        Assert.False(Rider(0).Ready);
        Do("Return", "Return");
        Assert.False(Game.Instance.RoundStarted);
        Do("pad 1 Menu Enter", "Return");
        Assert.True(Game.Instance.RoundStarted);
        Assert.Equal("Racer", Rider(0).Bike.Name);
        // The bike and control scheme chosen are kept once the round starts.
        Assert.Equal(1, Rider(0).ControlSchemeIndex);
    }

    [Fact]
    public void RidingPedalsLeansRingsAndDies()
    {
        JoinRace(2);
        Do("Return", "Return");
        BikeController bike = Rider(0).Bike;

        // Holding A and D together gives no pedal force; pressing them in turn drives the back
        // tire forward.
        Input.SetKey(KeyCode.A, true);
        Input.SetKey(KeyCode.D, true);
        Do("wait 0.3");
        Assert.Equal(0, bike.CurrentPeddleForce);
        Input.SetKey(KeyCode.A, false);
        Input.SetKey(KeyCode.D, false);
        Do("A", "D", "A", "D");
        Assert.True(bike.CurrentPeddleForce > 0);
        Assert.True(bike.BackTires[0].GetComponent<Rigidbody>().velocity.z > 0);

        Do("hold RightArrow", "hold UpArrow", "wait 0.05");
        Assert.Contains("lean 1, pitch -1", Look());
        Assert.True(bike.Front.GetComponent<Rigidbody>().velocity.y < 0);
        Assert.NotEqual(Vector3.zero, bike.Frame.GetComponent<Rigidbody>().angularVelocity);
        Do("release RightArrow", "release UpArrow", "hold S", "wait 1");
        // Holding S for a second gives a negative pedal value and reverse.
        Assert.Matches("pedal -[0-9.]+, lean 0, pitch 0, reverse", Look());
        Do("release S");

        Do("B");
        Assert.Contains("Ding ding!", Look());
        // The last sound played is one of the two bells, and the text is gone by 0.5 s.
        Assert.Contains(Rider(0).GetComponent<AudioSource>().OneShots.Last(), new[] { bike.bell1, bike.bell2 });
        Do("wait 0.5");
        Assert.DoesNotContain("Ding ding!", Look());

        Rider(0).Coins = 5;
        Do("K");
        Assert.Contains(Players.Instance.TotalBurns, b => Look().Contains("| " + b));
        // Breaking the bike leaves 2 of the 5 coins, puts two coin copies in the level and shows
        // one of the burn lines.
        Assert.Equal(2, Rider(0).Coins);
        Assert.Equal(2, Dropped());
        Do("Space");
        Assert.Contains("not alive, score 0, coins 2, bike none", Look());
        // Space right after breaking gives no bike; after 0.5 s it opens bike choice.
        Do("wait 0.5", "Space");
        Assert.Contains("bike choosing", Look());
        Do("Return", "touch 0 Coin");
        // Picking up a dropped coin gives 3 coins and leaves one copy.
        Assert.Equal(3, Rider(0).Coins);
        Assert.Equal(1, Dropped());

        // A frame at y −21 kills the rider within 0.1 s.
        Rider(0).Bike.Frame.transform.position = Vector3.down * 21;
        Do("wait 0.1");
        Assert.False(Rider(0).Alive);
    }

    [Fact]
    public void DyingAloneOnATimedLevelRestartsIt()
    {
        JoinRace();
        // A lone rider dying on this timed level restarts it: no dropped copies, no coins, and all
        // three of the level's coins are back.
        Do("Return", "Return", "touch 0 Coin", "K", "wait 0.5", "Space", "wait 0.2");
        Assert.Equal(0, Dropped());
        Assert.Equal(0, Rider(0).Coins);
        Assert.Contains("bike choosing", Look());
        Assert.Equal(3, Level.Current.Coins.Count(c => c != null));
    }

    [Fact]
    public void PauseStopsTimeAndHoldingQuitLeavesTheRaceAndEndsItsRound()
    {
        JoinRace();
        Do("Return", "Return");
        Time.timeScale = 0.5f;
        Do("P");
        Assert.Contains("paused, time scale 0", Look());
        Assert.Contains("| Paused |", Look());
        Do("P");
        // Unpausing brings back the 0.5 time scale that was in force before, not 1.
        Assert.Equal(0.5f, Time.timeScale);

        Do("P", "hold Q", "wait 1");
        // After a second of holding Q the pause screen is nearly opaque and the game is still
        // paused; 1.3 s in all leaves the race and ends the pause.
        Assert.True(UIManager.Instance.PauseScreenImage.color.a > 0.9f);
        Assert.True(Game.Instance.IsPaused);
        Do("wait 0.3", "release Q", "wait 0.3");
        Assert.Contains("selected: world 1, level 1", Look());
        Assert.False(Game.Instance.IsPaused);

        // A timed level previewed from here runs no round (coins, 20 s at time scale 0.5).
        Do("DownArrow", "wait 0.3", "DownArrow", "wait 41");
        Assert.Contains("selected: world 3, level 1", Look());
        Assert.Contains("game: Menu, SingleRace, time scale 0.5", Look());
    }

    [Fact]
    public void EachRiderSeesThePedalHintsOfItsOwnControls()
    {
        JoinRace();
        Do("pad 1 Menu Enter", "wait 0.1", "Return", "pad 1 Menu Enter", "Return", "wait 1");
        // Takes the single line starting with "texts: ", drops those 7 characters and splits on "
        // | "; the keyboard rider shows one of A and D, the pad rider one of LB and RB.
        string[] texts = Look().Split('\n').Single(l => l.StartsWith("texts: ")).Substring(7).Trim().Split(" | ");
        Assert.Equal(1, texts.Count(t => t == "A" || t == "D"));
        Assert.Equal(1, texts.Count(t => t == "LB" || t == "RB"));
    }

    [Fact]
    public void PausedQuitInAGrandPrixGoesToTheMainMenu()
    {
        Boot("race-2");
        // A grand prix loaded directly: quitting while paused goes to the main menu, not to level
        // select.
        Do("Space", "Return", "Return", "P", "hold Escape", "wait 1.3", "release Escape", "wait 0.3");
        Assert.Contains("main-menu", Look());
    }

    [Fact]
    public void OnlyTheFirstGoalCountsTiesAllScoreAndNoWinnerKeepsNoTime()
    {
        JoinRace();
        Do("pad 1 Menu Enter", "wait 0.1", "pad 1 Menu Enter", "Return", "Return");
        // Only rider 1, first at the goal, gets the 10.
        Do("touch 1 Goal", "touch 0 Goal", "wait 2.6");
        Assert.Equal(new[] { 0, 10 }, new[] { Rider(0).Score, Rider(1).Score });
        Assert.Contains("Not a Bicycle! | ", Look());

        PlayerLoop.Reset();
        JoinRace();
        Do("pad 1 Menu Enter", "wait 0.1", "pad 1 Menu Enter", "Return", "Return");
        // Both riders passed in one call both score 10.
        Game.Instance.GoalReached(new List<Player> { Rider(0), Rider(1) });
        Do("wait 2.6");
        Assert.Equal(new[] { 10, 10 }, new[] { Rider(0).Score, Rider(1).Score });

        PlayerLoop.Reset();
        JoinRace();
        Do("Return", "Return");
        // With no winner the stored time stays positive infinity, and after 6 s level select
        // returns.
        Game.Instance.GoalReached(new List<Player>());
        Do("wait 6");
        Assert.True(float.IsPositiveInfinity(Save.GetLevelTime("race-1")));
        Assert.Contains("selected: world 1, level 1", Look());
    }

    [Fact]
    public void SpawnPointsAreClaimedByJoinOrderAndReleasedOnLeaving()
    {
        JoinRace();
        Do("pad 1 Menu Enter", "wait 0.1");
        SpawnPoint[] points = SpawnPoints.Instance.Points;
        // Riders claim points 0 and 1 in join order; the one leaving frees point 0.
        Assert.Equal(new[] { true, true, false, false }, points.Select(p => p.Claimed));

        Do("hold Escape", "wait 1.3", "release Escape");
        Assert.Equal(new[] { false, true, false, false }, points.Select(p => p.Claimed));
        Rider(1).Respawn(points[3]);
        Do("wait 0.1");
        // Respawning at point 3 frees point 1 and leaves point 3 unclaimed, and the bike selector
        // moves to point 3.
        Assert.Equal(new[] { false, false, false, false }, points.Select(p => p.Claimed));
        Assert.Equal(points[3].transform.position, Rider(1).BikeSelector.transform.position);
    }

    [Fact]
    public void BestTimesAndCoinsAreKeptPerLevel()
    {
        Boot();
        // SaveLevelTime returns true only for a new best: 20 yes, 25 no, 15 yes, so the best is
        // 15.
        Assert.True(Save.SaveLevelTime("race-1", 20));
        Assert.False(Save.SaveLevelTime("race-1", 25));
        Assert.True(Save.SaveLevelTime("race-1", 15));
        Assert.Equal(15, Save.GetLevelTime("race-1"));

        Save.SaveLevelCoinCount("race-2", 3);
        Save.SaveLevelCoin("race-2", 2);
        // With three coins and only coin 2 saved, one is collected and not all; the recorder group
        // also holds coin-2 as 1.
        Assert.Equal(new[] { false, false, true }, new[] { 0, 1, 2 }.Select(i => Save.GetLevelCoin("race-2", i)));
        Assert.Equal(1, Save.GetLevelCollectedCoinCount("race-2"));
        Assert.False(Save.HasAllLevelCoin("race-2"));
        Assert.Equal(1, PlayerRecorder.PlayerRecordManager.Instance.GetGroup("race-2").GetMetadataInteger("coin-2"));
    }
}
