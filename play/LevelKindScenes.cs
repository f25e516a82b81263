using UnityEngine;
using static Parts;

/// <summary>
/// The scenes for one level of each kind: the infinite road, the paper boy's street, timed coin
/// levels, the joust, lose-at-end and soccer.
/// </summary>
public static class LevelKindScenes
{
    public static void Register()
    {
        Scenes.Add("infinite", Infinite);
        Scenes.Add("paper-boy", PaperBoy);
        Scenes.Add("coins", () => Coins("Coins", Music.TrackName.World3A, 20));
        Scenes.Add("remix-coins", () => Coins("RemixCoins", Music.TrackName.RageKage, 30));
        Scenes.Add("joust", Joust);
        Scenes.Add("lose-at-end", LoseAtEnd);
        Scenes.Add("soccer", Soccer);
    }

    /// <summary>
    /// A road laid from chunk templates ahead of the cameras, on generated ground; the course is short,
    /// since bikes do not move here.
    /// </summary>
    static void Infinite()
    {
        LevelInfinite level = Levels.Make<LevelInfinite>("Infinite", Music.TrackName.World2B);
        level.GetComponentInChildren<Ground>().gameObject.SetActive(false);
        level.CourseLength = 3;
        level.RoadCapPrefab = Prefab("RoadCap", p => Block("Ramp", p.transform, new Vector3(0, 0.5f, 0), new Vector3(16, 1, 2)));
        Piece(level, "Straight", Chunk.ChunkType.Straight, 1, 2, false);
        Piece(level, "Bridge", Chunk.ChunkType.Straight, 2, 1, true);
        Piece(level, "Left", Chunk.ChunkType.Left, 1, 1, false);
        Piece(level, "Right", Chunk.ChunkType.Right, 1, 1, false);
        Transform finish = Piece(level, "Finish", Chunk.ChunkType.Goal, 1, 1, false);
        Levels.Goal(level, new Vector3(0, 2, 0)).transform.SetParent(finish, false);
        Piece(level, "Grass", Chunk.ChunkType.Ground, 1, 1, false);
    }

    static Transform Piece(Level level, string name, Chunk.ChunkType type, int length, int frequency, bool caps)
    {
        Chunk chunk = Add<Chunk>(name, level.transform);
        chunk.Type = type;
        chunk.Length = length;
        chunk.Frequency = frequency;
        chunk.NeedsCaps = caps;
        Block("Top", chunk.transform, new Vector3(0, -0.5f, (length - 1) * 8), new Vector3(16, 1, 16 * length));
        return chunk.transform;
    }

    /// <summary>A street of houses to hit with newspapers (the Paper Bike throws them), and a goal.</summary>
    static void PaperBoy()
    {
        Level level = Levels.Make<Level>("PaperBoy", Music.TrackName.World2A);
        GameObject explosion = Prefab("HouseExplosion", p => p.AddComponent<MeshRenderer>().sharedMaterial = Mat("Explosion"));
        for (int i = 0; i < 6; i++)
        {
            GameObject house = Obj("House", level.transform, new Vector3(i % 2 == 0 ? -10 : 10, 2.5f, 30 + 15 * i));
            Mesh mesh = Mesh(new Vector3(6, 5, 6));
            house.AddComponent<MeshFilter>().sharedMesh = mesh;
            house.AddComponent<MeshRenderer>().sharedMaterial = Mat("Standard");
            house.AddComponent<MeshCollider>().sharedMesh = mesh;
            house.AddComponent<PaperBoyHouse>().ExplodeFXPrefab = explosion;
        }
        level.CustomControls.Add(Prefab("ThrowHint", p =>
        {
            CustomControlUI hint = p.AddComponent<CustomControlUI>();
            hint.Gamepad = Label("Gamepad", p.transform, "Hold Throw Left / Right to throw papers").gameObject;
            hint.Keyboard = Label("Keyboard", p.transform, "Hold Z / X to throw papers").gameObject;
        }).GetComponent<CustomControlUI>());
        Levels.Coins(level, new Vector3(0, 1, 50));
        Levels.Goal(level, new Vector3(0, 2, 130));
    }

    /// <summary>When the time is up, the riders with the most coins win.</summary>
    static void Coins(string name, Music.TrackName track, float seconds)
    {
        LevelTimed level = Levels.Make<LevelTimed>(name, track);
        level.RoundTime = seconds;
        Levels.Coins(level, new Vector3(-3, 1, 10), new Vector3(3, 1, 20), new Vector3(0, 1, 35),
            new Vector3(-6, 1, 50), new Vector3(6, 1, 70));
    }

    /// <summary>Every bike gets a lance; knocked-off riders drop half their coins.</summary>
    static void Joust()
    {
        LevelJoust level = Levels.Make<LevelJoust>("Joust", Music.TrackName.World3B);
        level.RoundTime = 30;
        level.CanLoseCoins = true;
        level.LancePrefab = Prefab("Lance", p =>
        {
            p.AddComponent<Rigidbody>();
            Block("Pole", p.transform, new Vector3(0, 0, -1.5f), new Vector3(0.1f, 0.1f, 3));
        });
        Levels.Coins(level, new Vector3(0, 1, 20), new Vector3(-5, 1, 40), new Vector3(5, 1, 40));
    }

    /// <summary>Reach the goal before the time is up, or nobody wins.</summary>
    static void LoseAtEnd()
    {
        LevelLoseAtEnd level = Levels.Make<LevelLoseAtEnd>("LoseAtEnd", Music.TrackName.World3A);
        level.RoundTime = 15;
        Levels.Goal(level, new Vector3(0, 2, 140));
    }

    /// <summary>Two goals, each with a marker that only its own team sees, and a ball.</summary>
    static void Soccer()
    {
        LevelSoccer level = Levels.Make<LevelSoccer>("Soccer", Music.TrackName.RemixSoccer);
        for (int team = 0; team < 2; team++)
        {
            float z = team == 0 ? -15 : 55;
            GameObject box = Block("SoccerGoal" + team, level.transform, new Vector3(0, 2, z), new Vector3(12, 4, 2));
            SoccerGoal goal = box.AddComponent<SoccerGoal>();
            goal.GetComponent<BoxCollider>().isTrigger = true;
            goal.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            goal.Team = team;
            goal.VisibleOnlyToTeam = new[] { Block("DefendMarker" + team, level.transform, new Vector3(0, 6, z), Vector3.one) };
        }
        GameObject ball = Add<SoccerBall>("SoccerBall", level.transform, new Vector3(0, 0.5f, 20)).gameObject;
        ball.AddComponent<SphereCollider>();
        ball.AddComponent<Rigidbody>();
    }
}
