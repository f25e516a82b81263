/*
 * Exercises the game's small building blocks on real GameObjects with simulated frames. The blocks
 * are instance limits kept per name, a deactivation timer under a changed time scale, contacts
 * passed to ImpactReaction overrides, and a Level tracking whether its scene is loaded. Each test
 * drives the engine through PlayerLoop, Physics.ReportContact or SceneManager, and then checks
 * object state.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The small parts the game's classes rest on, each through real objects and frames.
/// </summary>
public class ComponentTests : EngineTest
{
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
        // A frame runs first so the four instances are live before any limit is set.
        PlayerLoop.RunFrame();

        // With a limit of 2 and three Dead objects (bikes 0, 2 and 3), only the oldest, bike 0,
        // goes. Bike 1 is named Other and is never counted.
        LimitInstances.SetInstanceLimit("Dead", 2);
        PlayerLoop.RunFrame();
        Assert.True(bikes[0] == null);
        Assert.True(bikes[1] != null && bikes[2] != null && bikes[3] != null);

        GameObject newest = new GameObject("bike4");
        newest.AddComponent<LimitInstances>().Name = "Dead";
        // A new Dead instance brings the count back to 3, so the oldest left, bike 2, is
        // destroyed. Running 0.1 s gives the new component frames to register.
        PlayerLoop.Run(0.1f);
        Assert.True(bikes[2] == null);
        Assert.True(bikes[3] != null && newest != null && bikes[1] != null);
    }

    [Fact]
    public void DeactivateTimerHidesItsObjectAfterItsTimeAndGoes()
    {
        GameObject bell = new GameObject("bell");
        bell.AddComponent<DeactivateTimer>().DeactivateTime = 0.5f;
        // With timeScale at 0.5, the object is still hidden between 0.4 and 0.55 s of PlayerLoop
        // time, so the timer is expected not to follow time scale.
        Time.timeScale = 0.5f;

        PlayerLoop.Run(0.4f);
        Assert.True(bell.activeSelf);
        PlayerLoop.Run(0.15f);
        Assert.False(bell.activeSelf);
        // When it fires, the timer removes its own component as well as hiding the object.
        Assert.Null(bell.GetComponent<DeactivateTimer>());
    }

    /// <summary>
    /// Overrides the two-argument HandleImpact, which also receives whether the contact came from a
    /// trigger.
    /// </summary>
    class BothHandlers : ImpactReaction
    {
        public List<string> Seen = new List<string>();

        public override void HandleImpact(GameObject obj, bool isTrigger)
        {
            Seen.Add(obj.name + " " + isTrigger);
        }
    }

    /// <summary>
    /// Overrides only the one-argument HandleImpact, which gets no trigger flag.
    /// </summary>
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

        // Each handler hears of the other object whichever side of the report its collider is on:
        // the third call lists one's collider first, and one still records zone.
        Physics.ReportContact(zone, bothCollider);
        Physics.ReportContact(body, bothCollider);
        Physics.ReportContact(oneCollider, zone);

        // The flag follows the other collider's isTrigger: zone is a trigger and body is not.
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

        // Loading is asynchronous, so Level.Current stays null until a frame has run.
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("a-level", UnityEngine.SceneManagement.LoadSceneMode.Additive);
        Assert.Null(Level.Current);
        PlayerLoop.RunFrame();
        Assert.Equal("a-level", Level.Current.gameObject.scene.name);
        // A level scene loaded straight through SceneManager counts as playing in edit mode.
        Assert.True(Level.Current.PlayingInEditMode);

        UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("a-level");
        PlayerLoop.RunFrame();
        Assert.Null(Level.Current);
        Assert.Equal(new[] { "loaded a-level", "unloaded a-level" }, events);
        // The events are static and outlive the test, so the handlers are removed to stop later
        // tests from recording into this list.
        Level.OnLevelLoaded -= loaded;
        Level.OnLevelUnloaded -= unloaded;
    }
}
