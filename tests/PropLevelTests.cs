/*
 * Plays the mushroom and water levels and checks their props through physics, sounds, shaders and
 * music timing. LevelPlayTest gives the tests Ride, which boots one level and puts player 0 on a
 * bike, and Part, which finds a named child of the loaded level. The tests mostly set positions,
 * the music's play time or fields directly, advance time with Do waits, then read components.
 * Static events are subscribed only around the step they measure, and a waypoint AI's non-public
 * target is read by reflection through Target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

/// <summary>A level played on its own, and its parts by name.</summary>
public abstract class LevelPlayTest : PlayTest
{
    /// <summary>Plays a level on its own with player 0 on a bike.</summary>
    protected static void Ride(string level)
    {
        Boot(level);
        // Space and two Returns are the same keys the other tests type to get a rider onto a bike.
        Do("Space", "Return", "Return");
    }

    protected static GameObject Part(string name)
    {
        // Transform.Find with a plain name searches only the level root's direct children; a
        // missing name gives null, and reading gameObject from it throws.
        return Level.Current.transform.Find(name).gameObject;
    }
}

/// <summary>
/// The mushroom and water levels played as a rider would: mushrooms, clouds and the LSD event,
/// the music, the sea and its animals.
/// </summary>
public class PropLevelTests : LevelPlayTest
{
    /// <summary>
    /// Added to the level root to count the OnShroomGet messages that object receives, so that
    /// count can be compared with the rider's and the event's.
    /// </summary>
    class ShroomCounter : MonoBehaviour
    {
        public int Got;

        void OnShroomGet(Player player)
        {
            Got++;
        }
    }

    [Fact]
    public void MushroomsHopRunPuffAndDieWhenHitAndTheirCloudsDrugTheRider()
    {
        Ride("mushrooms");
        Mushroom[] shrooms = UnityEngine.Object.FindObjectsOfType<Mushroom>();
        // The mushroom nearest the rider's frame is close; any other is far, so the two can be set
        // off separately.
        Mushroom close = shrooms.OrderBy(m => Vector3.Distance(m.transform.position, Rider(0).Bike.Frame.transform.position)).First();
        Mushroom far = shrooms.First(m => m != close);
        ShroomCounter level = Level.Current.gameObject.AddComponent<ShroomCounter>();

        // Two touches give one alert sound and one cloud, so touching again while alerted does not
        // alert again.
        Do("touch 0 MushroomNear", "touch 0 MushroomNear");
        Assert.Equal(3, close.GetComponent<Rigidbody>().velocity.magnitude, 3);
        Assert.Equal(new[] { close.AlertSound }, close.GetComponent<AudioSource>().OneShots);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<MushroomCloud>());
        // Reports the contact straight to the far mushroom's MushroomNear collider; it moves off
        // at 3 too, yet 0.1 s later there is still only one cloud.
        Physics.ReportContact(Rider(0).Bike.Frame.GetComponent<Collider>(), far.transform.Find("MushroomNear").GetComponent<Collider>());
        Assert.Equal(3, far.GetComponent<Rigidbody>().velocity.magnitude, 3);
        Do("wait 0.1");
        Assert.Single(UnityEngine.Object.FindObjectsOfType<MushroomCloud>());

        // It runs (and so stands itself up) two seconds after the alert.
        close.transform.rotation = Quaternion.Euler(40, 0, 0);
        // At 1.6 s the 40° tilt is untouched; at 2.4 s it is within 10° of upright, which brackets
        // the run.
        Do("wait 1.6");
        Assert.Equal(40, close.transform.eulerAngles.x, 1);
        Do("wait 0.8");
        Assert.InRange(close.transform.eulerAngles.x, 0, 10);

        // The Weed shader goes on the rider's camera and _LSDMod passes 0.9 within a second; after
        // five seconds in all, the effect, the shader and the global value are all gone.
        Do("touch 0 MushroomCloud");
        Camera camera = Rider(0).Camera;
        Assert.Equal("Weed", camera.GetComponent<FullscreenShader>().Shader.name);
        Do("wait 1");
        Assert.True(Shader.GetGlobalFloat("_LSDMod") > 0.9f);
        Do("wait 4");
        Assert.Null(Rider(0).GetComponentInChildren<DrugEffect>());
        Assert.Null(camera.GetComponent<FullscreenShader>());
        Assert.Equal(0, Shader.GetGlobalFloat("_LSDMod"));

        int killed = 0;
        Action count = () => killed++;
        // ShroomKilled is static, so the handler is removed right after the kill rather than left
        // for later tests.
        Mushroom.ShroomKilled += count;
        Do("touch 0 Mushroom", "wait 0.1");
        Mushroom.ShroomKilled -= count;
        // One kill gives one of each: the rider's Shrooms, the level root's messages, and the
        // event.
        Assert.Equal(new[] { 1, 1, 1 }, new[] { Rider(0).Shrooms, level.Got, killed });
        Assert.Contains(close.DeathSound, close.GetComponent<AudioSource>().OneShots);
        Assert.Equal(new[] { "World1_MushroomDeath" }, close.GetComponent<Animation>().Played);
        // The mushroom still exists 0.9 s after the kill and is destroyed by 1.1 s; a destroyed
        // Unity object compares equal to null.
        Do("wait 0.8");
        Assert.True(close != null);
        Do("wait 0.2");
        Assert.True(close == null);
    }

    [Fact]
    public void TheLsdEventWarnsThenDrugsEveryRiderAndReleasesTheSkyForItsWindowOnly()
    {
        Ride("mushrooms");
        AudioSource music = Music.Instance.GetComponent<AudioSource>();
        // From 14.8 s the track reaches 14.9 s with no warning and 15.1 s with it, so the warning
        // begins between those times.
        music.time = 14.8f;
        Do("wait 0.1");
        Assert.DoesNotContain("The sky looks strange", Look());
        Do("wait 0.2");
        Assert.Contains("The sky looks strange", Look());

        // From 20 s of track, five seconds later the warning is gone, each rider has a 15 s LSD
        // effect, and some of the 30 sky mushrooms are shown.
        music.time = 20;
        Do("wait 5");
        Assert.DoesNotContain("The sky looks strange", Look());
        Assert.Equal(15, Rider(0).GetComponentInChildren<DrugEffect>().Duration);
        Assert.Equal("LSD", Rider(0).Camera.GetComponent<FullscreenShader>().Shader.name);
        // Passing true includes inactive objects, so hidden sky mushrooms are counted too.
        List<Transform> sky = Level.Current.GetComponentsInChildren<Transform>(true).Where(t => t.name == "SkyShroom(Clone)").ToList();
        Assert.Equal(30, sky.Count);
        Assert.Contains(sky, t => t.gameObject.activeSelf);

        // At 36 s the sky mushrooms are hidden at once, while the drug effect lasts until the
        // further 15 s wait.
        music.time = 36;
        Do("wait 0.1");
        Assert.DoesNotContain(sky, t => t.gameObject.activeSelf);
        Do("wait 15");
        Assert.Null(Rider(0).GetComponentInChildren<DrugEffect>());

        // The warning is optional: without it the event still starts.
        Part("LSDEvent").GetComponent<MusicEventLSD>().WarningPrefab = null;
        // Putting the track back to 20 s starts the event again within 0.1 s.
        music.time = 20;
        Do("wait 0.1");
        Assert.NotNull(Rider(0).GetComponentInChildren<DrugEffect>());
    }

    [Fact]
    public void EachLevelPlaysItsTrackWhoseBeatSetsThePedalsAndThePulseThenTheVictoryLoop()
    {
        // PeddleSpeed is static and is zeroed first, so the later assert shows that loading the
        // level set it.
        BikeController.PeddleSpeed = 0;
        Ride("mushrooms");
        Assert.Contains("music: World1A", Look());
        Assert.Equal(0.6f, Music.Instance.SecondsPerBeat, 4);
        // 0.6 s a beat gives 1 / 0.6 ≈ 1.667 pedal turns a second.
        Assert.Equal(1 / 0.6f, BikeController.PeddleSpeed, 4);

        Transform flower = Part("Flower").transform;
        List<float> scales = new List<float>();
        // 100 frames of 0.016 s cover 1.6 s, more than two 0.6 s beats, so at least two pulses are
        // sampled.
        for (int i = 0; i < 100; i++)
        {
            Do("wait 0.016");
            scales.Add(flower.localScale.x);
        }
        Assert.Equal(1, scales.Min(), 3);
        Assert.Equal(1.2f, scales.Max(), 3);
        // A beat is a frame where the scale jumps by more than 0.1; 36 to 37 frames of 0.016 s is
        // 0.576 to 0.592 s, near the 0.6 s beat.
        List<int> beats = Enumerable.Range(1, 99).Where(i => scales[i] > scales[i - 1] + 0.1f).ToList();
        Assert.InRange(beats[1] - beats[0], 36, 37);
        // The bush's renderer pulses in step with the flower.
        Assert.Equal(flower.localScale, Part("Bush").transform.Find("renderer").localScale);

        Do("touch 0 Goal");
        Assert.Contains("music: victory-intro", Look());
        // The intro plays for about two seconds before the loop takes over.
        Do("wait 2.1");
        Assert.Contains("music: victory-loop", Look());
    }

    [Fact]
    public void TheSeaWavesSensesPushesFramesUpCarriesTheBuoyAndFogsTheCameraUnder()
    {
        // Booted without riding, so the level's own camera is the one moved.
        Boot("water");
        Assert.Contains("music: World2A", Look());
        Assert.Equal(0.5f, Music.Instance.SecondsPerBeat, 4);

        Camera camera = Level.Current.Camera;
        UnderwaterCamera under = camera.GetComponent<UnderwaterCamera>();
        // At y −5 the camera is under water and gets fog, the UNDERWATER keyword and the water fog
        // colour; at y 40 all of these go back off.
        camera.transform.position = new Vector3(0, -5, 0);
        Do("wait 0.1");
        Assert.InRange(under.Strength, 0.2f, 0.5f);
        Assert.True(camera.GetComponent<GlobalFog>().enabled);
        Assert.True(under.Material.IsKeywordEnabled("UNDERWATER"));
        Assert.Equal(under.WaterFog, RenderSettings.fogColor);
        camera.transform.position = new Vector3(0, 40, 0);
        Do("wait 0.3");
        Assert.Equal(0, under.Strength);
        Assert.False(camera.GetComponent<GlobalFog>().enabled);
        Assert.False(under.Material.IsKeywordEnabled("UNDERWATER"));

        Water water = Water.Instance;
        // The surface height at the origin changes over half a second and stays between −1 and 0.
        float before = water.GetHeight(Vector3.zero);
        Do("wait 0.5");
        Assert.NotEqual(before, water.GetHeight(Vector3.zero));
        Assert.InRange(water.GetHeight(Vector3.zero), -1, 0);

        WaterSensor rock = Part("TideRock").GetComponent<WaterSensor>();
        List<bool> crossings = new List<bool>();
        // The rock is put above the water before subscribing, so only the crossings after count:
        // going under gives true, coming up gives false.
        rock.transform.position = new Vector3(-12, 3, 40);
        Do("wait 0.3");
        rock.OnWaterChange += crossings.Add;
        rock.transform.position = new Vector3(-12, -3, 40);
        Do("wait 0.3");
        rock.transform.position = new Vector3(-12, 3, 40);
        Do("wait 0.3");
        Assert.Equal(new[] { true, false }, crossings);

        Transform buoy = Part("Buoy").transform;
        float waterHeight = buoy.GetComponent<WaterSensor>().WaterHeight;
        // The buoy sits at −0.5 + (h − 0.3 + 0.5) × 0.8 within 0.02; for h = 0 that is −0.5 + 0.16
        // = −0.34.
        Assert.InRange(buoy.position.y - (-0.5f + (waterHeight - 0.3f + 0.5f) * 0.8f), -0.02f, 0.02f);

        Do("Space", "Return", "Return");
        GameObject frame = Rider(0).Bike.Frame;
        // A frame put 3 units under the surface is moving up within 0.3 s.
        frame.transform.position = new Vector3(0, -3, 0);
        Do("wait 0.3");
        Assert.True(frame.GetComponent<Rigidbody>().velocity.y > 0);

        // Under a second, higher sea: its surface counts, and the crossing is told once.
        Parts.Block("HighSea", null, new Vector3(0, 10, 0), Vector3.one).AddComponent<Water>();
        // RebuildCache makes the rock take in the new Water; it then reports one crossing, and its
        // height is near the block's y of 10.
        rock.RebuildCache();
        crossings.Clear();
        Do("wait 0.6");
        Assert.Equal(new[] { true }, crossings);
        Assert.InRange(rock.WaterHeight, 9, 11);
    }

    static Waypoint Target(WaypointAI animal)
    {
        // Reads WaypointAI's non-public currentWaypoint field, so the string must match the
        // field's name exactly.
        return (Waypoint)typeof(WaypointAI).GetField("currentWaypoint", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(animal);
    }

    [Fact]
    public void AnimalsWalkTheirWaypointsForkingAndTurningBackAndPenguinsFeelTires()
    {
        Ride("water");
        PenguinAI penguin = Part("Penguin").GetComponent<PenguinAI>();
        List<string> walked = new List<string>();
        for (int i = 0; i < 200; i++)
        {
            // Nothing moves here, so the penguin is put where it walks.
            penguin.transform.position = Target(penguin).transform.position;
            Do("wait 0.016");
            // Over 200 frames the joined names must show the walk turning back at D and at A, and
            // going B, E, C along a fork.
            walked.Add(Target(penguin).name);
        }
        string path = string.Join(" ", walked);
        Assert.Contains("B C D D C B A A B", path);
        Assert.Contains("B E C", path);

        foreach (string name in new[] { "Whale", "Crab" })
        {
            WaypointAI animal = Part(name).GetComponent<WaypointAI>();
            // The way to the target is taken before the wait; a positive dot product after 0.2 s
            // means the animal moves toward it, and the name labels a failure.
            Vector3 way = Target(animal).transform.position - animal.transform.position;
            Do("wait 0.2");
            Assert.True(Vector3.Dot(animal.GetComponent<Rigidbody>().velocity, way) > 0, name);
        }

        int hits = 0;
        Action hit = () => hits++;
        // PlayerHit is static as well, so the handler is only attached around the touch, which
        // counts once.
        PenguinAI.PlayerHit += hit;
        Do("touch BackTire Penguin");
        PenguinAI.PlayerHit -= hit;
        Assert.Equal(1, hits);
    }
}
