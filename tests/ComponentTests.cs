using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The small parts the game's classes rest on, each through real objects and frames.
/// </summary>
public class ComponentTests : EngineTest
{
    [Fact]
    public void SplitscreenGivesEachJoinedPlayerItsPartInJoinOrder()
    {
        List<SplitscreenPlayer> players = new List<SplitscreenPlayer>();
        for (int i = 0; i < 4; i++)
        {
            SplitscreenPlayer player = new GameObject("player").AddComponent<SplitscreenPlayer>();
            player.PlayerCamera = new GameObject("camera").AddComponent<Camera>();
            players.Add(player);
        }
        int changes = 0;
        System.Action counted = () => changes++;
        SplitscreenPlayer.OnPlayersChanged += counted;

        string Layout()
        {
            SplitscreenPlayer.UpdateViewports();
            List<string> parts = new List<string>();
            foreach (SplitscreenPlayer p in players)
            {
                Rect r = p.PlayerCamera.rect;
                parts.Add(string.Format("{0} {1} {2} {3} {4}", p.CurrentSide, r.x, r.y, r.width, r.height));
            }
            return string.Join(" | ", parts);
        }

        players[0].Join();
        Assert.StartsWith("Single 0 0 1 1 |", Layout());
        players[1].Join();
        Assert.StartsWith("TopLeft 0 0 0.5 1 | TopRight 0.5 0 0.5 1 |", Layout());
        players[2].Join();
        Assert.StartsWith("TopLeft 0 0.5 0.5 0.5 | TopRight 0.5 0.5 0.5 0.5 | BottomLeft 0 0 0.5 0.5 |", Layout());
        players[3].Join();
        Assert.EndsWith("| BottomRight 0.5 0 0.5 0.5", Layout());
        players[0].Leave();
        Assert.EndsWith("TopLeft 0 0.5 0.5 0.5 | TopRight 0.5 0.5 0.5 0.5 | BottomLeft 0 0 0.5 0.5", Layout());
        Assert.Equal(5, changes);
        SplitscreenPlayer.OnPlayersChanged -= counted;
    }

    [Fact]
    public void LimitInstancesDestroysTheOldestOfThatNameOnly()
    {
        List<GameObject> bikes = new List<GameObject>();
        for (int i = 0; i < 4; i++)
        {
            GameObject bike = new GameObject("bike" + i);
            bike.AddComponent<LimitInstances>().Name = i == 1 ? "Other" : "Dead";
            bikes.Add(bike);
        }
        PlayerLoop.RunFrame();

        LimitInstances.SetInstanceLimit("Dead", 2);
        PlayerLoop.RunFrame();
        Assert.True(bikes[0] == null);
        Assert.True(bikes[1] != null && bikes[2] != null && bikes[3] != null);

        GameObject newest = new GameObject("bike4");
        newest.AddComponent<LimitInstances>().Name = "Dead";
        PlayerLoop.Run(0.1f);
        Assert.True(bikes[2] == null);
        Assert.True(bikes[3] != null && newest != null && bikes[1] != null);
    }

    [Fact]
    public void DeactivateTimerHidesItsObjectAfterItsTimeAndGoes()
    {
        GameObject bell = new GameObject("bell");
        bell.AddComponent<DeactivateTimer>().DeactivateTime = 0.5f;
        Time.timeScale = 0.5f;

        PlayerLoop.Run(0.4f);
        Assert.True(bell.activeSelf);
        PlayerLoop.Run(0.15f);
        Assert.False(bell.activeSelf);
        Assert.Null(bell.GetComponent<DeactivateTimer>());
    }

    [Fact]
    public void CycleObjectsShowsOnlyTheChosenOne()
    {
        CycleObjects cycle = new GameObject("cycle").AddComponent<CycleObjects>();
        cycle.Objects = new[] { new GameObject("a"), new GameObject("b"), new GameObject("c") };

        cycle.SetIndex(1);

        Assert.Equal(new[] { false, true, false }, System.Array.ConvertAll(cycle.Objects, o => o.activeSelf));
    }

    [Fact]
    public void HermiteEasesBetweenItsEnds()
    {
        Assert.Equal(180, Mathfx.Hermite(180, 40, 0));
        Assert.Equal(40, Mathfx.Hermite(180, 40, 1));
        Assert.Equal(110, Mathfx.Hermite(180, 40, 0.5f), 3);
        Assert.Equal(0.104f, Mathfx.Hermite(0, 1, 0.2f), 3);
    }

    class BothHandlers : ImpactReaction
    {
        public List<string> Seen = new List<string>();

        public override void HandleImpact(GameObject obj, bool isTrigger)
        {
            Seen.Add(obj.name + " " + isTrigger);
        }
    }

    class OneHandler : ImpactReaction
    {
        public List<string> Seen = new List<string>();

        public override void HandleImpact(GameObject obj)
        {
            Seen.Add(obj.name);
        }
    }

    [Fact]
    public void ImpactsReachTheHandlersWithTheirKind()
    {
        BoxCollider body = new GameObject("body").AddComponent<BoxCollider>();
        BoxCollider zone = new GameObject("zone").AddComponent<BoxCollider>();
        zone.isTrigger = true;
        BothHandlers both = new GameObject("both").AddComponent<BothHandlers>();
        Collider bothCollider = both.gameObject.AddComponent<BoxCollider>();
        OneHandler one = new GameObject("one").AddComponent<OneHandler>();
        Collider oneCollider = one.gameObject.AddComponent<BoxCollider>();

        Physics.ReportContact(zone, bothCollider);
        Physics.ReportContact(body, bothCollider);
        Physics.ReportContact(oneCollider, zone);

        Assert.Equal(new[] { "zone True", "body False" }, both.Seen);
        Assert.Equal(new[] { "zone" }, one.Seen);
    }

    [Fact]
    public void LevelIsCurrentWhileItsSceneIsLoaded()
    {
        UnityEngine.SceneManagement.SceneManager.AddToBuild("a-level", () => new GameObject("level").AddComponent<Level>());
        List<string> events = new List<string>();
        System.Action<Level> loaded = l => events.Add("loaded " + l.gameObject.scene.name);
        System.Action<Level> unloaded = l => events.Add("unloaded " + l.gameObject.scene.name);
        Level.OnLevelLoaded += loaded;
        Level.OnLevelUnloaded += unloaded;

        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("a-level", UnityEngine.SceneManagement.LoadSceneMode.Additive);
        Assert.Null(Level.Current);
        PlayerLoop.RunFrame();
        Assert.Equal("a-level", Level.Current.gameObject.scene.name);
        Assert.True(Level.Current.PlayingInEditMode);

        UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("a-level");
        PlayerLoop.RunFrame();
        Assert.Null(Level.Current);
        Assert.Equal(new[] { "loaded a-level", "unloaded a-level" }, events);
        Level.OnLevelLoaded -= loaded;
        Level.OnLevelUnloaded -= unloaded;
    }
}
