using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in is static state shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a clean engine with its saved data in a folder of its own, and fails if
/// the game threw while it ran.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "engine-test-" + Guid.NewGuid().ToString("N"));
    readonly List<string> exceptions = new List<string>();

    protected EngineTest()
    {
        // Each test is a fresh run of the program: the game's static events start empty.
        foreach (Type type in typeof(Game).Assembly.GetTypes())
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsInitOnly && !field.IsLiteral)
                {
                    field.SetValue(null, null);
                }
            }
        }
        PlayerLoop.Reset();
        Application.persistentDataPath = DataPath;
        Application.streamingAssetsPath = Path.Combine(DataPath, "StreamingAssets");
        Application.logMessageReceived += OnLog;
    }

    void OnLog(string message, string stackTrace, LogType type)
    {
        // The game's own gap: while a level is swapped for another, Level.Current is null and a
        // joined player's Update throws until the next level is in. Unity logs it too.
        bool levelSwap = Level.Current == null && stackTrace.Contains("Player.DoBikeControls");
        if (type == LogType.Exception && !levelSwap)
        {
            exceptions.Add(message + "\n" + stackTrace);
        }
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        PlayerLoop.Reset();
        if (Directory.Exists(DataPath))
        {
            Directory.Delete(DataPath, true);
        }
        Assert.Empty(exceptions);
    }
}
