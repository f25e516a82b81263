/*
 * Builds what every playable level scene shares, plus goals and coins. Make creates the level root
 * with its camera, ground and four spawn points and returns it; Goal and Coins then hang further
 * pieces under that root.
 */
using UnityEngine;
using static Parts;

/// <summary>
/// What every level scene has: the Level (or a subclass) at its root, an overview camera, ground,
/// and four spawn points facing down the course (+z).
/// </summary>
public static class Levels
{
    public static T Make<T>(string name, Music.TrackName track) where T : Level
    {
        T level = Add<T>(name);
        level.TrackNumber = track;
        level.Bottom = -20;
        level.Camera = Add<Camera>("LevelCamera", level.transform, new Vector3(0, 40, -30));
        // The camera sits above and behind the start and looks down the course.
        level.Camera.transform.LookAt(new Vector3(0, 0, 40));
        // The ground is 60 wide and 160 long. Centred at z 60, it runs from z -20 to 140, with its
        // top at y 0.
        Block("Ground", level.transform, new Vector3(0, -0.5f, 60), new Vector3(60, 1, 160)).AddComponent<Ground>();

        SpawnPoints spawns = Add<SpawnPoints>("SpawnPoints", level.transform);
        for (int i = 0; i < 4; i++)
        {
            // Spawns are 3 apart around the centre line, at x -4.5, -1.5, 1.5 and 4.5.
            Add<SpawnPoint>("Spawn" + (i + 1), spawns.transform, new Vector3(-4.5f + 3 * i, 0, 0));
        }
        return level;
    }

    public static Goal Goal(Level level, Vector3 position)
    {
        Goal goal = Block("Goal", level.transform, position, new Vector3(20, 4, 1)).AddComponent<Goal>();
        // Relies on Block having given the goal a BoxCollider, which becomes the finish trigger.
        goal.GetComponent<BoxCollider>().isTrigger = true;
        goal.GoalText = Label("GoalText", goal.transform, "Finish").gameObject;
        return goal;
    }

    public static void Coins(Level level, params Vector3[] positions)
    {
        // Each call replaces level.Coins with exactly these coins.
        level.Coins = new GameObject[positions.Length];
        for (int i = 0; i < positions.Length; i++)
        {
            Coin coin = Add<Coin>("Coin", level.transform, positions[i]);
            coin.gameObject.AddComponent<SphereCollider>().isTrigger = true;
            level.Coins[i] = coin.gameObject;
        }
    }
}
