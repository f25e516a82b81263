using System;
using UnityEngine.SceneManagement;

/// <summary>
/// Registers every scene of the game with its builder, as the engine's build settings would.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Add("main", MainScene.Build);
        MenuScenes.Register();
        RaceScenes.Register();
        MatchEndScenes.Register();
        LevelKindScenes.Register();
        PropScenes.Register();
        EditorScenes.Register();
    }

    public static void Add(string name, Action build)
    {
        SceneManager.AddToBuild(name, build);
    }

    /// <summary>
    /// The three starts: the splash (no argument), the level editor, or one level played on its
    /// own; the last two load "main" in the same frame.
    /// </summary>
    public static void Start(string scene)
    {
        Register();
        if (string.IsNullOrEmpty(scene))
        {
            SceneManager.LoadScene("splash");
            return;
        }
        SceneManager.LoadScene("main");
        SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
    }
}
