/*
 * Plays each special level kind and checks its rules: the infinite road, coins, a timed round,
 * lose-at-end, joust, soccer and paper boy. Join brings riders into a round, and Result reads each
 * rider's round-end text. For the road, Ride keeps moving the bike onto the newest chunk so the
 * level keeps laying road. CheckRoad then walks the chunks in order, checking turns, headings,
 * tiles and caps. Private level state such as LevelInfinite's tileMap and LevelTimed's timeLeft is
 * read by reflection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class LevelKindTests : PlayTest
{
    /// <summary>Player 0 joins on the keyboard, then players 1.. on pads; player 0 presses choose;
    /// all get ready and the round starts.</summary>
    static void Join(int riders, params string[] choose)
    {
        // Pads are numbered from 1 because player 0 is on the keyboard, so one rider gives an
        // empty pad list. Zero riders gives a count of -1, which Enumerable.Range rejects.
        string[] pads = Enumerable.Range(1, riders - 1).Select(i => "pad " + i + " Menu Enter").ToArray();
        Do("Space");
        Do(pads);
        Do(choose);
        Do("Return");
        // The pads are pressed again to mark each one ready, in the order they joined.
        Do(pads);
        Do("Return");
    }

    static string Result(int id)
    {
        // Reads the win or lose line from the rider's round-end panel, such as Bicycle! or Not a
        // Bicycle!.
        return Rider(id).UI.RoundEndUI.GetComponent<RoundEndUI>().WinOrLoseText.text;
    }

    static List<Chunk> Road()
    {
        // Road chunks are told apart from ground by their name prefix. The list keeps the order
        // GetComponentsInChildren gives, which the checks treat as laying order.
        return Level.Current.GetComponentsInChildren<Chunk>().Where(c => c.name.StartsWith("road ")).ToList();
    }

    /// <summary>The physics engine's part: the bike rides to the newest road chunk, frame by frame.</summary>
    static List<Chunk> Ride(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            // Putting the bike on the newest chunk every frame keeps the rider at the road's
            // front, so the level lays more ahead.
            Rider(0).Bike.Frame.transform.position = Road().Last().transform.position;
            Host.Frames(1);
        }
        return Road();
    }

    static IEnumerable<(int, int)> Tiles(Chunk c)
    {
        // Min and Max are both inclusive, so a chunk from 0,0 to 0,1 yields two tiles.
        for (int x = c.Min.x; x <= c.Max.x; x++)
        {
            for (int y = c.Min.y; y <= c.Max.y; y++)
            {
                yield return (x, y);
            }
        }
    }

    /// <summary>Starts with a straight at 0,0; turns only after a straight, never past 90 degrees, never heading back;
    /// one chunk a tile; a cap where a run of NeedsCaps chunks starts, a turned one on the chunk after it.</summary>
    static void CheckRoad(List<Chunk> road)
    {
        Assert.Equal("road 0,0", road[0].name);
        Assert.Equal(Chunk.ChunkType.Straight, road[0].Type);
        HashSet<(int, int)> taken = new HashSet<(int, int)>();
        // The heading relative to the start: Left adds 90 and Right subtracts 90, and it must stay
        // within -90 to 90.
        float angle = 0;
        for (int i = 0; i < road.Count; i++)
        {
            Chunk c = road[i];
            bool turn = c.Type == Chunk.ChunkType.Left || c.Type == Chunk.ChunkType.Right;
            // The first chunk is checked to be a straight, so a turn never comes first and road[i
            // - 1] always exists when this reads it.
            Assert.True(!turn || road[i - 1].Type == Chunk.ChunkType.Straight);
            // Forward z may not go below a small tolerance, so no chunk heads back toward the
            // start.
            Assert.True(c.transform.forward.z > -0.01f);
            angle += c.Type == Chunk.ChunkType.Left ? 90 : c.Type == Chunk.ChunkType.Right ? -90 : 0;
            Assert.InRange(angle, -90, 90);
            // HashSet.Add returns false for a tile seen before, so any overlap between chunks
            // fails here.
            Assert.All(Tiles(c), t => Assert.True(taken.Add(t)));

            bool before = i > 0 && road[i - 1].NeedsCaps;
            Transform[] caps = c.GetComponentsInChildren<Transform>().Where(t => t.name == "RoadCap(Clone)").ToArray();
            // A cap is expected exactly where NeedsCaps differs from the chunk before: on the
            // first chunk of a capped run, and on the chunk just after the run.
            Assert.Equal(c.NeedsCaps != before ? 1 : 0, caps.Length);
            if (before && !c.NeedsCaps)
            {
                // The closing cap sits on the uncapped chunk after the run, turned 180 degrees to
                // face back at it.
                Assert.Equal(180, caps[0].localEulerAngles.y, 2);
            }
        }
    }

    [Fact]
    public void InfiniteRoadIsLaidAheadOfTheRiderOnGroundAndEndsInAGoal()
    {
        Boot("infinite");
        Join(1);
        LevelInfinite level = (LevelInfinite)Level.Current;

        List<Chunk> road = Ride(20);
        // Twenty frames lay the whole course: CourseLength chunks plus two, with the last one the
        // only Goal.
        Assert.Equal(level.CourseLength + 2, road.Count);
        Assert.Equal(Chunk.ChunkType.Goal, road.Last().Type);
        Assert.Single(road, c => c.Type == Chunk.ChunkType.Goal);
        CheckRoad(road);

        // Every tile around each camera holds one chunk, ground where there is no road.
        Dictionary<(int, int), int> count = new Dictionary<(int, int), int>();
        foreach (var t in level.GetComponentsInChildren<Chunk>().SelectMany(Tiles))
        {
            count[t] = count.TryGetValue(t, out int n) ? n + 1 : 1;
        }
        foreach (Camera cam in Camera.allCameras)
        {
            Chunk.TilePos at = Chunk.GetTilePos(cam.transform.position);
            // Offsets -8 to 7 on each axis cover a 16 by 16 square of tiles around each camera's
            // tile.
            for (int x = -8; x < 8; x++)
            {
                for (int y = -8; y < 8; y++)
                {
                    // A missing key would throw here, so each tile must exist and be held by
                    // exactly one chunk.
                    Assert.Equal(1, count[(at.x + x, at.y + y)]);
                }
            }
        }

        Do("touch 0 Goal", "wait 1");
        Assert.Equal("Bicycle!", Result(0));
    }

    [Fact]
    public void RoadNeverTurnsBackAndThrowsAwayAChunkThatWouldOverlap()
    {
        Boot("infinite");
        LevelInfinite level = (LevelInfinite)Level.Current;
        // Forcing IsInfinite keeps the road going past any course length during the long ride
        // below.
        level.IsInfinite = true;
        // The level's private tile map is read so tiles can be filled before the rider joins.
        ChunkMap map = (ChunkMap)typeof(LevelInfinite).GetField("tileMap", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(level);
        Chunk.TilePos exit = Road().Last().ExitTilePos;
        List<Chunk> blocks = new List<Chunk>();
        // The tiles to the sides of the exit tile and ahead of it in +y get a block wherever they
        // are free.
        foreach (var d in new[] { (1, 0), (-1, 0), (0, 1) })
        {
            Chunk held = map.GetChunk(exit.x + d.Item1, exit.y + d.Item2);
            // Empty or ground tiles get a block; road already there is left as it is.
            if (held == null || held.Type == Chunk.ChunkType.Ground)
            {
                Chunk block = new GameObject("block").AddComponent<Chunk>();
                block.transform.position = Chunk.GetWorldPos(new Chunk.TilePos { x = exit.x + d.Item1, y = exit.y + d.Item2 });
                map.PlaceChunk(block);
                blocks.Add(block);
            }
        }
        int laid = Road().Count;
        Join(1);

        // While blocked, 30 frames add no road: each chunk that would overlap is thrown away.
        Assert.Equal(laid, Ride(30).Count);

        blocks.ForEach(map.RemoveChunk);
        // With the blocks gone the road carries on: 150 frames lay more than 150 chunks, including
        // capped runs and turns.
        List<Chunk> road = Ride(150);
        Assert.True(road.Count > 150);
        Assert.Contains(road, c => c.NeedsCaps);
        Assert.Contains(road, c => c.Type == Chunk.ChunkType.Left || c.Type == Chunk.ChunkType.Right);
        CheckRoad(road);
    }

    [Fact]
    public void CoinLevelGivesTheRoundToTheMostCoinsWhenTheTimeIsUp()
    {
        Boot("coins");
        Join(2);

        Do("touch 0 Coin", "hold P", "wait 19");
        Assert.False(Game.Instance.RoundOver);
        // P let go in the round's last frame: the round's end takes the pause with it.
        FieldInfo left = typeof(LevelTimed).GetField("timeLeft", BindingFlags.NonPublic | BindingFlags.Instance);
        // Frames are stepped one at a time until no more than one frame's time is left, so the
        // next frame is the round's last.
        while ((float)left.GetValue(Level.Current) > PlayerLoop.FrameTime)
        {
            Host.Frames(1);
        }
        Do("release P");
        Assert.True(Game.Instance.RoundOver);
        Assert.False(Game.Instance.IsPaused);
        Do("wait 2");
        // Rider 0 holds the only coin, so only rider 0 wins.
        Assert.Equal("Bicycle!", Result(0));
        Assert.Equal("Not a Bicycle!", Result(1));
    }

    class CountedLevel : LevelTimed
    {
        /// <summary>
        /// Static, so the test can read the count from outside the level the scene builds. It is
        /// reset at the start of the test.
        /// </summary>
        public static int Calls;

        protected override void TimesUp()
        {
            Calls++;
            base.TimesUp();
        }
    }

    [Fact]
    public void TimeRunsOnlyOnceTheRoundIsOnEndsOnceAndTiesAllWin()
    {
        CountedLevel.Calls = 0;
        // Registers a test scene whose level is a CountedLevel with a 5 s round.
        Scenes.Add("counted", () => Levels.Make<CountedLevel>("Counted", Music.TrackName.World3A).RoundTime = 5);
        Boot("counted");
        Do("wait 6");
        // No rider has joined, so the round has not started, and 6 s pass without the timer ending
        // it.
        Assert.Equal(0, CountedLevel.Calls);

        Join(2);
        Do("wait 5.1");
        // 5.1 s after the round starts, the 5 s timer has fired once. Two more seconds do not fire
        // it again.
        Assert.Equal(1, CountedLevel.Calls);
        Do("wait 2");
        Assert.Equal(1, CountedLevel.Calls);
        // Neither rider did anything, so the tie gives both riders the win.
        Assert.Equal(new[] { "Bicycle!", "Bicycle!" }, new[] { Result(0), Result(1) });
    }

    [Fact]
    public void LoseAtEndEndsWithNoWinner()
    {
        Boot("lose-at-end");
        Join(1);

        // With one rider and no goal reached, time runs out within 16 s and the round ends with
        // the rider losing.
        Do("wait 16");
        Assert.True(Game.Instance.RoundOver);
        Assert.Equal("Not a Bicycle!", Result(0));
    }

    [Fact]
    public void JoustBikesCarryALanceAlsoAfterARespawn()
    {
        Boot("joust");
        Join(2);
        Assert.All(new[] { 0, 1 }, i => Assert.Equal("Lance(Clone)", Rider(i).Bike.WeaponAttachPoint.transform.GetChild(0).name));
        BikeController first = Rider(0).Bike;

        // These inputs take rider 0 through losing the bike and respawning.
        Do("K", "wait 0.6", "Return", "Return");
        Assert.True(Rider(0).Alive);
        Assert.NotSame(first, Rider(0).Bike);
        Assert.Equal("Lance(Clone)", Rider(0).Bike.WeaponAttachPoint.transform.GetChild(0).name);
    }

    static int[] MarkerLayers(int team)
    {
        return Object.FindObjectsOfType<MeshRenderer>().Where(r => r.name == "DefendMarker" + team + "(Clone)")
            .Select(r => r.gameObject.layer).OrderBy(l => l).ToArray();
    }

    static Collider Named(string name)
    {
        return Object.FindObjectsOfType<Collider>().Single(c => c.name == name);
    }

    [Fact]
    public void SoccerMarkersBallAndGoal()
    {
        Boot("soccer");
        // Team markers appear only once players have joined.
        Assert.Empty(MarkerLayers(0));
        Join(2);

        int layer = LayerMask.NameToLayer("Player1");
        Assert.Equal(new[] { layer }, MarkerLayers(0));
        // With two riders, team 0's marker is on rider 0's layer and team 1's on the next.
        // Shifting the culling mask down to Player1 and keeping two bits gives 1 for rider 0 and 2
        // for rider 1.
        Assert.Equal(new[] { layer + 1 }, MarkerLayers(1));
        // Each camera sees its own player's layer only.
        Assert.Equal(new[] { 1, 2 }, new[] { 0, 1 }.Select(i => (Rider(i).Camera.cullingMask >> layer) & 3));

        // The physics engine's part: the bike moves, and later the ball rolls into a goal.
        Rider(0).Bike.Frame.GetComponent<Rigidbody>().velocity = new Vector3(1, 0, 8);
        // Touching the ball hands it the bike's velocity, (1, 0, 8).
        Do("touch 0 SoccerBall");
        Collider ball = Named("SoccerBall");
        Assert.Equal(new Vector3(1, 0, 8), ball.GetComponent<Rigidbody>().velocity);

        // The ball in SoccerGoal1 gives the win to rider 0's team, so rider 1 loses.
        Do("touch SoccerBall SoccerGoal1", "wait 1");
        Assert.Equal("Bicycle!", Result(0));
        Assert.Equal("Not a Bicycle!", Result(1));
    }

    [Fact]
    public void SoccerTeamsGoByJoinOrder()
    {
        Boot("soccer");
        // With three riders, riders 0 and 1 end up on team 0 and rider 2 on team 1, as their
        // marker layers show.
        Do("pad 1 Menu Enter", "pad 2 Menu Enter", "Space", "pad 1 Menu Enter", "pad 2 Menu Enter", "Return", "Return");

        int layer = LayerMask.NameToLayer("Player1");
        Assert.Equal(new[] { layer, layer + 1 }, MarkerLayers(0));
        Assert.Equal(new[] { layer + 2 }, MarkerLayers(1));

        // The ball in SoccerGoal0 gives the win to team 1, so only rider 2 wins.
        Do("touch SoccerBall SoccerGoal0", "wait 1");
        Assert.Equal(new[] { "Not a Bicycle!", "Not a Bicycle!", "Bicycle!" }, new[] { Result(0), Result(1), Result(2) });
    }

    static Newspaper[] Papers()
    {
        return Object.FindObjectsOfType<Newspaper>();
    }

    [Fact]
    public void PaperBoyThrowsChargedPapersThatKillRidersAndToppleHouses()
    {
        Boot("paper-boy");
        // The two RightArrow presses during the choice pick Paper Bike.
        Join(2, "RightArrow", "RightArrow");
        Assert.Equal("Paper Bike", Rider(0).Bike.Name);
        FillBar bar = Rider(0).Bike.GetComponentInChildren<NewspaperThrower>().ChargeUpBar;

        Do("hold Z", "wait 0.5");
        Assert.True(bar.gameObject.activeInHierarchy);
        // Half a second of holding Z fills about a third of the bar, so a full charge takes
        // roughly 1.5 s.
        Assert.InRange(bar.Fill.fillAmount, 0.3f, 0.37f);
        Assert.Empty(Papers());
        Do("release Z");
        Assert.False(bar.gameObject.activeInHierarchy);
        Vector3 v = Papers().Single().GetComponent<Rigidbody>().velocity;
        // The paper flies straight ahead in z at 400 to 480, with no sideways speed.
        Assert.InRange(v.z, 400, 480);
        Assert.Equal(0, v.x, 3);

        Do("hold X", "wait 1.6");
        // Held for 1.6 s, X throws on its own at full charge. Holding a further second and letting
        // go throws nothing more.
        Assert.Equal(2, Papers().Length);
        Do("wait 1", "release X");
        Assert.Equal(2, Papers().Length);

        Do("touch 1 Newspaper");
        Assert.False(Rider(1).Alive);
        // A paper that kills rider 1 gives its thrower, rider 0, a coin.
        Assert.Equal(1, Rider(0).Coins);

        Do("touch Newspaper House");
        // The struck house is the one that has gained a Rigidbody.
        PaperBoyHouse house = Object.FindObjectsOfType<PaperBoyHouse>().Single(h => h.GetComponent<Rigidbody>() != null);
        Do("wait 1.5");
        // 1.5 s after the hit the house has shrunk to about half size, and by 3.1 s it is
        // destroyed.
        Assert.InRange(house.transform.localScale.x, 0.4f, 0.6f);
        Do("wait 1.6");
        Assert.True(house == null);
    }

    [Fact]
    public void ATapUnderATenthOfAChargeThrowsNothing()
    {
        Boot("paper-boy");
        Join(1, "RightArrow", "RightArrow");

        // Tapping Z and X with no hold charges less than a tenth, so nothing is thrown. Holding X
        // for 0.2 s, about 0.13 of a full charge, throws one paper.
        Do("Z", "X", "wait 0.5");
        Assert.Empty(Papers());
        Do("hold X", "wait 0.2", "release X");
        Assert.Single(Papers());
    }
}
