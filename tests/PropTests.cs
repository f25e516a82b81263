/*
 * Checks the props of the mushroom and water levels, one kind per test. Each test boots a level,
 * finds its prop by name through Part, lets time pass with Do waits or sets a field, then compares
 * positions, velocities, materials, colours or the text Look returns. A few report physics
 * contacts directly or read a non-public field by reflection.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The props of the mushroom and water levels, one kind a test, each acting in its level.
/// </summary>
public class PropTests : LevelPlayTest
{
    [Fact]
    public void TheCoinFountainSpawnsOnlyOnceTheRoundIsOn()
    {
        Boot("water");
        // With nobody riding, 3.5 s pass with no coin; after the riders join and three more
        // seconds, a coin sits at the fountain moving straight up at 4.
        Do("wait 3.5");
        Assert.Empty(Object.FindObjectsOfType<Coin>());

        Do("Space", "Return", "Return", "wait 3");
        Coin coin = Object.FindObjectOfType<Coin>();
        Assert.Equal(Part("CoinFountain").transform.position, coin.transform.position);
        Assert.Equal(0, Vector3.Distance(Vector3.up * 4, coin.GetComponent<Rigidbody>().velocity), 4);
        // Touching the bonus coin adds to the rider's coin count.
        Do("touch 0 BonusCoin");
        Assert.Contains("coins 1", Look());
    }

    [Fact]
    public void RotatorsAndSpinnersTurn()
    {
        Boot("mushrooms");
        Transform mill = Part("Windmill").transform, rock = Part("FloatingRock").transform;
        Quaternion millBefore = mill.rotation, rockBefore = rock.rotation;
        Do("wait 0.5");
        // 50° in 0.5 s is 100° a second; the forward axis stays within 1°, so the mill turns about
        // that axis.
        Assert.Equal(50, Quaternion.Angle(millBefore, mill.rotation), 0);
        Assert.Equal(0, Vector3.Angle(millBefore * Vector3.forward, mill.forward), 1);
        Assert.InRange(Quaternion.Angle(rockBefore, rock.rotation), 4, 16);
    }

    [Fact]
    public void RolliesPushAndSpinAndResetAllPutsThemBack()
    {
        Boot("mushrooms");
        Rigidbody rollie = Part("Rollie").GetComponent<Rigidbody>();
        Vector3 start = rollie.position;
        Do("wait 0.1");
        // Within 0.1 s the rollie both moves and spins about y.
        Assert.True(rollie.velocity.magnitude > 0);
        Assert.NotEqual(0, rollie.angularVelocity.y);

        rollie.position += Vector3.up * 5;
        rollie.rotation = Quaternion.Euler(0, 90, 0);
        // ResetAll brings the rollie back to its start, with an identity rotation and at rest.
        ResetableObject.ResetAll();
        Assert.Equal(start, rollie.position);
        Assert.Equal(Quaternion.identity, rollie.rotation);
        Assert.Equal(Vector3.zero, rollie.velocity + rollie.angularVelocity);

        // The push goes either way across the width, whatever the height.
        RollieBehaviour roll = rollie.GetComponent<RollieBehaviour>();
        roll.ImpulseWidth = 2;
        roll.ImpulseHeight = 100;
        Do("wait 1.6");
        // ImpulseDirection is non-public and read by reflection; its x and z stay within ±1 even
        // with the height at 100.
        Vector3 push = (Vector3)typeof(RollieBehaviour).GetField("ImpulseDirection", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(roll);
        Assert.True(Mathf.Abs(push.x) <= 1 && Mathf.Abs(push.z) <= 1);
    }

    [Fact]
    public void SeaweedSwaysWithinItsLimit()
    {
        Boot("water");
        Rigidbody weed = Part("Seaweed").GetComponent<Rigidbody>();
        float most = 0;
        // 1200 frames of 0.016 s cover 19.2 s; the largest |vy| or |vz| must reach 0.5 and never
        // pass 1, with 0.001 to spare.
        for (int i = 0; i < 1200; i++)
        {
            Do("wait 0.016");
            most = Mathf.Max(most, Mathf.Abs(weed.velocity.y), Mathf.Abs(weed.velocity.z));
        }
        Assert.InRange(most, 0.5f, 1.001f);
    }

    [Fact]
    public void ThePedalSignTurnsAndBlinksUntilTheRoundStarts()
    {
        Boot("mushrooms");
        Transform sign = Part("PedalSign").transform;
        Image left = sign.Find("LeftIcon").GetComponent<Image>(), right = sign.Find("RightIcon").GetComponent<Image>();
        Quaternion pedal = sign.Find("LeftPedal").localRotation;
        Do("wait 0.25");
        // A 90° turn in 0.25 s is 360° a second.
        Assert.Equal(90, Quaternion.Angle(pedal, sign.Find("LeftPedal").localRotation), 0);
        Do("wait 0.2");
        Color[] lit = { left.color, right.color };
        Assert.NotEqual(lit[0], lit[1]);
        Do("wait 0.5");
        // Half a second later the two icons have swapped colours, so they blink in turn.
        Assert.Equal(new[] { lit[1], lit[0] }, new[] { left.color, right.color });

        Assert.Contains("Pedal with A and D", Look());
        Do("Space", "Return", "Return");
        Assert.DoesNotContain("Pedal with A and D", Look());
    }

    [Fact]
    public void TheOffscreenMushroomIsMarkedForEachRiderUntilInView()
    {
        Boot("mushrooms");
        // Two riders join; Split gives one more piece than there are matches, so subtracting 1
        // counts the markers: one for each rider.
        Do("Space", "pad 1 Menu Enter", "Return", "pad 1 Menu Enter", "Return", "wait 0.1");
        Assert.Equal(2, Look().Split("Mushroom!").Length - 1);

        Mushroom far = Object.FindObjectsOfType<Mushroom>().First(m => m.GetComponent<OffscreenIndicator>() != null);
        // Once the marked mushroom is moved onto rider 0's frame, no marker is left in the text.
        far.transform.position = Rider(0).Bike.Frame.transform.position;
        Do("wait 0.1");
        Assert.DoesNotContain("Mushroom!", Look());
    }

    [Fact]
    public void TheRoidLineStretchesToItsTarget()
    {
        Boot("mushrooms");
        Transform kite = Part("Kite").transform, stake = Part("Stake").transform;
        // With the stake 12 below the kite, the line sits halfway, 12 / 2 = 6 below, points
        // straight down and has a z scale of 3.
        stake.position = kite.position + new Vector3(0, -12, 0);
        Do("wait 0.1");
        Transform line = kite.Find("KiteString(Clone)");
        Assert.Equal(kite.position + new Vector3(0, -6, 0), line.position);
        Assert.Equal(3, line.localScale.z, 4);
        Assert.Equal(0, Vector3.Distance(Vector3.down, line.forward), 4);
    }

    [Fact]
    public void RandomMeshUvScrollerAndSkyboxChangeTheirLooks()
    {
        Boot("water");
        Material kelp = Part("Kelp").GetComponent<SkinnedMeshRenderer>().material;
        float scrolled = kelp.GetTextureOffset("_VertNM").y;
        Do("wait 0.5");
        RandomMesh rock = Part("Rock").GetComponent<RandomMesh>();
        Assert.Contains(rock.GetComponent<MeshFilter>().sharedMesh, rock.Meshes);
        // The kelp's texture offset falls by 0.5 in 0.5 s, one unit a second.
        Assert.Equal(scrolled - 0.5f, kelp.GetTextureOffset("_VertNM").y, 4);
        Vector3 sky = Part("Sky").transform.position, camera = Level.Current.Camera.transform.position;
        // The sky follows the camera across x and z at a fixed height of 10.
        Assert.Equal(new Vector3(camera.x, 10, camera.z), sky);
    }

    [Fact]
    public void BouncyShadowsBounceOnceActive()
    {
        Boot("mushrooms");
        BouncyShadows title = Part("Title").GetComponent<BouncyShadows>();
        Shadow[] shadows = title.GetComponents<Shadow>();
        Do("wait 0.3");
        // While inactive the second shadow stays at (2, −3); once active, x lies between 2.01 and
        // 4 and y = −1 − x, so x = 3 gives −4, and (2, −3) is on the same line.
        Assert.Equal(new Vector2(2, -3), shadows[1].effectDistance);

        title.Active = true;
        Do("wait 0.3");
        Vector2 bounce = shadows[1].effectDistance;
        Assert.InRange(bounce.x, 2.01f, 4);
        Assert.Equal(-1 - bounce.x, bounce.y, 4);
    }

    [Fact]
    public void TheBubblerPushesABikeUpWithACooldown()
    {
        Ride("water");
        Rigidbody frame = Rider(0).Bike.Frame.GetComponent<Rigidbody>();
        // Two touches make one bubble cloud, so a second touch inside the cooldown does nothing.
        Do("touch 0 Bubbler", "touch 0 Bubbler");
        Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "Bubbles(Clone)");
        Do("wait 1");
        float pushed = frame.velocity.y;
        Assert.True(pushed > 0);
        Do("wait 0.5");
        // Half a second after the push the upward speed has not changed, so no second push has
        // come.
        Assert.Equal(pushed, frame.velocity.y);
        Do("touch 0 Bubbler");
        // A later touch makes a second cloud.
        Assert.Equal(2, Object.FindObjectsOfType<Transform>().Count(t => t.name == "Bubbles(Clone)"));
    }

    [Fact]
    public void ABikePartScoresItsOwnerAndAGravityFieldTurnsTheBikesUpAndPullsItWhileInside()
    {
        Boot("mushrooms");
        Do("Space", "RightArrow", "Return", "Return", "pad 1 Menu Enter", "wait 0.1", "pad 1 Menu Enter", "Return");
        Do("touch 1 Bumper");
        // The coin goes to rider 0, not to rider 1.
        Assert.Equal(new[] { 1, 0 }, new[] { Rider(0).Coins, Rider(1).Coins });

        // As the console's touch does, but staying inside the field for a while.
        Rigidbody frame = Rider(0).Bike.Frame.GetComponent<Rigidbody>();
        Collider field = Part("GravityField").GetComponent<Collider>();
        Vector3 away = (frame.position - field.transform.position).normalized;
        // Taken before the contact, so the change covers only the time in the field and just
        // after.
        Vector3 before = frame.velocity;
        Physics.ReportContact(frame.GetComponent<Collider>(), field);
        Do("wait 0.1");
        Assert.Equal(away, Rider(0).Bike.CurrentUp);
        Physics.ReportSeparation(frame.GetComponent<Collider>(), field);
        Do("wait 0.1");
        // Inside the field the bike's up points away from the field's centre; once it leaves, up
        // is the world's again.
        Assert.Equal(Vector3.up, Rider(0).Bike.CurrentUp);
        // About a tenth of a second of the engine's gravity, toward the centre.
        Assert.InRange(Vector3.Dot(frame.velocity - before, away), -1.2f, -0.7f);
    }

    [Fact]
    public void OnlyFifteenBrokenBikesAreKept()
    {
        Ride("mushrooms");
        for (int i = 0; i < 16; i++)
        {
            // Each round breaks the bike with K, waits 0.6 s and takes a new bike, so sixteen
            // break, yet fifteen are kept.
            Do("K", "wait 0.6", "Return", "Return");
        }
        Assert.Equal(15, Object.FindObjectsOfType<BikeBreaks>().Count(b => b.bikeBroken));
    }

    [Fact]
    public void ATireHitShakesTheScreenForItsDuration()
    {
        Ride("mushrooms");
        Do("touch BackTire Ground");
        // The shake is added on the hit and gone within 0.1 s.
        Assert.NotNull(Rider(0).Camera.GetComponent<ScreenShake>());
        Do("wait 0.1");
        Assert.Null(Rider(0).Camera.GetComponent<ScreenShake>());
    }
}
