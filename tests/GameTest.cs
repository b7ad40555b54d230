/*
 * Gives each test an empty world, random seed 1 and its own data folder, named by GAME_DATA_DIR,
 * and clears all three afterwards; tests run one at a time because they share the engine and that
 * variable.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets an empty world, its own data folder and a fixed dice seed.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Directory.CreateDirectory(dataDir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        Engine.Reset();
        UnityEngine.Random.InitState(1);
    }

    public void Dispose()
    {
        Engine.Reset();
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
        // A folder still in use is left behind.
        try { Directory.Delete(dataDir, true); } catch (IOException) { }
    }

    protected static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }
}
