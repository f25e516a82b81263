/*
 * Registers three race scenes by name; each makes a Level with its own track, lays coins along z
 * and puts the goal beyond the last coin.
 */
using UnityEngine;

/// <summary>
/// The race levels: ride to the goal, picking up coins on the way.
/// </summary>
public static class RaceScenes
{
    public static void Register()
    {
        Scenes.Add("race-1", () =>
        {
            Level level = Levels.Make<Level>("Race1", Music.TrackName.World1A);
            // Only race-1 turns on the timer and player recording; remix-race leaves CanLoseCoins
            // at the Level's default.
            level.TimeEnabled = true;
            level.PlayerRecordingEnabled = true;
            level.CanLoseCoins = true;
            // Coins sit at z 20, 40 and 60, and the goal at z 100.
            Levels.Coins(level, new Vector3(0, 1, 20), new Vector3(2, 1, 40), new Vector3(-2, 1, 60));
            Levels.Goal(level, new Vector3(0, 2, 100));
        });

        Scenes.Add("race-2", () =>
        {
            Level level = Levels.Make<Level>("Race2", Music.TrackName.World1B);
            level.CanLoseCoins = true;
            Levels.Coins(level, new Vector3(0, 1, 30), new Vector3(0, 1, 50));
            Levels.Goal(level, new Vector3(0, 2, 120));
        });

        Scenes.Add("remix-race", () =>
        {
            Level level = Levels.Make<Level>("RemixRace", Music.TrackName.RageKage);
            Levels.Coins(level, new Vector3(0, 1, 25));
            Levels.Goal(level, new Vector3(0, 2, 80));
        });
    }
}
