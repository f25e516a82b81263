/*
 * Registers one podium scene per world under that world's end scene name, built when the scene is
 * made. Each podium is a match end level with four steps of falling height, each with a spawn and
 * a score label. A camera path starts in front of the podium and passes each step in turn.
 */
using UnityEngine;
using UnityEngine.UI;
using static Parts;

/// <summary>
/// Each world's match end scene: a podium with four places, the highest first, where the riders
/// spawn at once by score.
/// </summary>
public static class MatchEndScenes
{
    public static void Register()
    {
        foreach (string[] world in MainScene.Worlds)
        {
            // Each foreach pass gets its own world variable, so every lambda builds its own
            // world's podium, named like "MeadowEnd".
            Scenes.Add(world[1], () => Podium(world[0] + "End"));
        }
    }

    static void Podium(string name)
    {
        LevelMatchEnd level = Levels.Make<LevelMatchEnd>(name, Music.TrackName.RageKage);
        level.SpawnImmediately = true;
        level.PlacementSpawns = new SpawnPoint[4];
        level.ScoreText = new Text[4];
        level.CameraWaypoints = new Waypoint[4];
        level.DestroyIfNoPlayer = new GameObject[4];
        level.FirstWaypoint = Add<Waypoint>("CameraStart", level.transform, new Vector3(0, 6, -10));
        for (int i = 0; i < 4; i++)
        {
            // Steps stand 4 apart from x -6 to 6. First place is 6 tall with its top at y 6,
            // second is 4 tall and third is 2.
            GameObject place = Block("Place" + (i + 1), level.transform, new Vector3(-6 + 4 * i, 3 - i, 10), new Vector3(3, 6 - 2 * i, 3));
            level.PlacementSpawns[i] = Add<SpawnPoint>("Spawn", place.transform, new Vector3(0, 3 - i, 0));
            level.ScoreText[i] = Label("Score", place.transform, "");
            level.CameraWaypoints[i] = Add<Waypoint>("CameraStop" + (i + 1), level.transform, new Vector3(-6 + 4 * i, 5, 4));
            level.DestroyIfNoPlayer[i] = place;
        }
        // The camera runs from the start to stop 1 and then on to stop 4; the last stop has no
        // next waypoint.
        level.FirstWaypoint.NextWaypoint = level.CameraWaypoints[0];
        for (int i = 0; i < 3; i++)
        {
            level.CameraWaypoints[i].NextWaypoint = level.CameraWaypoints[i + 1];
        }
    }
}
