// Each test starts from a clean stand-in with its own data folder and the scenes registered as
// the start registers them; tests run one at a time, as the stand-in is one global world.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class PlayTest : IDisposable
{
    protected readonly string data = Path.Combine(Path.GetTempPath(), "play-test-" + Guid.NewGuid().ToString("N"));

    protected PlayTest()
    {
        Host.Reset();
        Host.log = null;
        Host.dataPath = data;
        UnityEngine.Random.InitState(7);
        Scenes.Register();
    }

    /// <summary>Loads a scene now, as the start or a LoadScene would.</summary>
    protected static void Load(string scene) { Host.LoadNow(scene); }

    /// <summary>Runs frames for the given seconds of unscaled time.</summary>
    protected static void Run(float seconds) { Host.Run(seconds); }

    /// <summary>Forgets every object and loads the scene again, as a new start of the game.</summary>
    protected static void Restart(string scene)
    {
        Host.Reset();
        Host.log = null;
        Load(scene);
    }

    public void Dispose()
    {
        Host.Reset();
        if (Directory.Exists(data)) Directory.Delete(data, true);
    }
}
