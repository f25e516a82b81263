using UnityEngine;

/// <summary>
/// Runs the game as the program joins it: the play/ scenes and starts, and the console's
/// commands, pressed as a player would.
/// </summary>
public abstract class PlayTest : EngineTest
{
    /// <summary>Starts as the program does, and lets the first scenes load.</summary>
    protected static void Boot(string scene = null)
    {
        Scenes.Start(scene);
        Host.Wait(scene == null ? 3.5f : 0.2f);
    }

    protected static string Do(params string[] commands)
    {
        string output = "";
        foreach (string command in commands)
        {
            output += Host.Run(command);
        }
        return output;
    }

    protected static string Look()
    {
        return Host.Look();
    }

    protected static Player Rider(int id)
    {
        return Players.Instance.PlayerList[id];
    }
}
