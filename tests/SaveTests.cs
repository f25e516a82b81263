/*
 * Tests that options, records and the level selection survive a restart, that a won ride is
 * recorded and replayed as a ghost, and that group metadata and shipped sessions are merged on
 * load. They also test how a session looks up states by time. The first two tests drive the
 * running game with simulated keys through Do, read screen text with Look, and reload saved data
 * with Restart. The later tests build a PlayerRecordManager directly and call Save before Load.
 */
using System;
using System.IO;
using System.Linq;
using PlayerRecorder;
using UnityEngine;
using Xunit;

public class SaveTests : PlayTest
{
    /// <summary>Quits, then starts the program again on the same saved data.</summary>
    static void Restart()
    {
        Application.Quit();
        PlayerLoop.Reset();
        Boot();
    }

    /// <summary>From level select: starts the selected level, joins and readies player 0.</summary>
    static void StartRide()
    {
        Do("Return", "wait 0.3", "Space", "Return", "Return");
    }

    /// <summary>Player 0's bike frame goes to z (the stand-in physics move nothing), then wins.</summary>
    static void RideAndWin(float z)
    {
        Rider(0).Bike.Frame.transform.position = new Vector3(0, 1, z);
        Do("wait 0.5", "touch 0 Goal");
    }

    /// <summary>The ghosts in play; ghosts of earlier runs' GhostPlayback stay at the origin.</summary>
    static float[] GhostZ()
    {
        // Ghosts are found by their clone name and only their z positions are returned, so the
        // array is empty when no ghost is in play.
        return UnityEngine.Object.FindObjectsOfType<MeshRenderer>().Where(r => r.name == "Cruiser Ghost(Clone)").Select(r => r.transform.position.z).ToArray();
    }

    [Fact]
    public void OptionsRecordsAndSelectionOutliveTheProgramAndClearKeepsRecords()
    {
        Boot();
        Screen.SetResolution(800, 600, false);
        // Sound wraps from full to 0% and steps to 10%, music wraps to 0%, AI riders go from ghosts to AI to none.
        Do("Tab", "wait 0.3", "Return", "Return", "DownArrow", "Return", "DownArrow", "Return", "Return", "Escape", "wait 0.3");
        Do("Return", "wait 0.3");
        StartRide();
        Do("touch 0 Coin");
        RideAndWin(0);
        // After the win, RightArrow moves the selection to world 0, level 1, which is the pair
        // checked after the restart.
        Do("wait 6", "RightArrow", "Return", "wait 0.3");

        Restart();
        Assert.Equal(new[] { 800, 600 }, new[] { Screen.width, Screen.height });
        Assert.Equal(new[] { 0, 1 }, new[] { Save.GetLastSelectedWorld(), Save.GetLastSelectedLevel() });
        Do("Tab", "wait 0.3");
        Assert.Contains("Sound volume | 10% | Music volume | 0% | AI riders | None", Look());
        Do("UpArrow", "UpArrow", "Return", "Escape", "wait 0.3", "Return", "wait 0.3");
        // The race-1 record shows the one coin touched out of three.
        Assert.Contains("race-1 | 0.6 | 1 / 3", Look());

        // The clear above restored the default AI mode, resolution width and level selection, yet
        // the race-1 record line below is unchanged.
        Restart();
        Assert.Equal(Game.AIMode.Ghosts, Game.Instance.CurrentAIMode);
        Assert.Equal(1366, Screen.width);
        Assert.Equal(0, Save.GetLastSelectedLevel());
        Do("Return", "wait 0.3");
        Assert.Contains("race-1 | 0.6 | 1 / 3", Look());
    }

    [Fact]
    public void AWonRideIsKeptAndRidesAsAGhostOfTheNextRun()
    {
        Boot();
        Do("Return", "wait 0.3");
        StartRide();
        Do("K", "wait 1", "Return", "wait 0.3", "Return", "Return");
        RideAndWin(10);
        Group race = PlayerRecordManager.Instance.GetGroup("race-1");
        // The single session holds three states: the start at z 0, then two at z 10 after the move
        // and the win.
        Assert.Equal(new[] { 0f, 10, 10 }, race.Sessions.Single().States.Select(s => s.Position.z));

        Restart();
        // With a limit of one session per group, the next win replaces the earlier one, which is
        // why Single holds at the end.
        PlayerRecordManager.Instance.GroupSessionLimit = 1;
        Do("Return", "wait 0.3");
        StartRide();
        Do("wait 0.2");
        // At 0.2 s the ghost lies strictly between the recorded z 0 and z 10, so playback moves
        // between states; by 0.7 s it has reached 10.
        Assert.Contains(GhostZ(), z => z > 0 && z < 10);
        Do("wait 0.5");
        Assert.Contains(10f, GhostZ());
        RideAndWin(20);
        Assert.Empty(GhostZ());
        race = PlayerRecordManager.Instance.GetGroup("race-1");
        Assert.Equal(20, race.Sessions.Single().States.Last().Position.z);
    }

    [Fact]
    public void GroupMetadataSurvivesSaveAndLoadWithLaterValuesWinning()
    {
        PlayerRecordManager records = new GameObject("Records").AddComponent<PlayerRecordManager>();
        Group group = records.GetOrCreateGroup("race-1");
        group.SetMetadata("coin-count", 3);
        group.SetMetadata("best-time", 9.5f);
        records.Save();
        Directory.CreateDirectory(Application.streamingAssetsPath);
        // The first save is copied into StreamingAssets, so that Load also reads coin-count 3 and
        // best-time 9.5 from it; the later save overrides best-time and adds coin-1.
        string saved = Directory.GetFiles(DataPath, "*.playerrecords").Single();
        File.Copy(saved, Path.Combine(Application.streamingAssetsPath, Path.GetFileName(saved)));
        group.SetMetadata("best-time", 4.25f);
        group.SetMetadata("coin-1", 1);
        records.Save();

        records.Load();
        group = records.GetGroup("race-1");
        Assert.Equal(new[] { 3, 1 }, new[] { group.GetMetadataInteger("coin-count"), group.GetMetadataInteger("coin-1") });
        Assert.Equal(4.25f, group.GetMetadataFloat("best-time"));
    }

    [Fact]
    public void ShippedSessionsLoadAsDefaultsAndAreNeverWrittenBack()
    {
        // The build folder's StreamingAssets supplies a shipped race-1 session.
        Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        PlayerRecordManager records = new GameObject("Records").AddComponent<PlayerRecordManager>();
        Group race = records.GetGroup("race-1");
        race.Sessions.Add(new Session("race-1", null));

        records.Save();
        Assert.False(race.Sessions.Single().Default);
        records.Load();
        // After Load, the shipped session comes first and is marked Default; the saved session,
        // created in code, is not.
        Assert.Equal(new[] { true, false }, records.GetGroup("race-1").Sessions.Select(s => s.Default));
    }

    [Fact]
    public void SessionFindsStatesAtBetweenAndPastRecordedTimes()
    {
        Session session = new Session();
        for (int i = 0; i < 3; i++)
        {
            session.States.Add(new PlayerState { TimeStamp = i * 0.5f, Position = Vector3.forward * i });
        }
        // The states are at times 0, 0.5 and 1 with z 0, 1 and 2. An exact time makes both lookups
        // return z 1; 0.7 lies between 1 and 2; time 9 and index 5 give the last state; time -1
        // gives the first.
        PlayerState[] found = { session.GetCurrentStateAtTime(0.5f), session.GetNextStateAtTime(0.5f), session.GetCurrentStateAtTime(0.7f),
            session.GetNextStateAtTime(0.7f), session.GetCurrentStateAtTime(9), session.GetStateAtIndex(5), session.GetNextStateAtTime(-1) };
        Assert.Equal(new[] { 1f, 1, 1, 2, 2, 2, 0 }, found.Select(s => s.Position.z));
    }
}
