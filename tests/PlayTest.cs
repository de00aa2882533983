// Each test starts from a clean stand-in with its own data folder and the scenes registered as
// the start registers them; tests run one at a time, as the stand-in is one global world.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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

    /// <summary>MainMenu behind the expiry check, with the tutorial done or not.</summary>
    protected static SavedDataController Menu(bool tutorialDone = true)
    {
        Restart("MainMenu");
        GameObject.Find("BetaCenter").SetActive(false);
        SavedDataController.instance.SettingsSavedData.TutorialDone = tutorialDone;
        return SavedDataController.instance;
    }

    /// <summary>Comes to GameScene as a player does: MainMenu (behind the expiry check) runs once
    /// and its gear items write the equipped gear's paths; the saved data may be changed before the
    /// run loads.</summary>
    protected static void StartRun(Action<SavedDataController> saved = null)
    {
        Load("MainMenu");
        GameObject.Find("BetaCenter").SetActive(false);
        SavedDataController.instance.SettingsSavedData.TutorialDone = true;
        Host.Frame();
        saved?.Invoke(SavedDataController.instance);
        Load("GameScene");
    }

    protected static PlayerController Player { get { return GameObject.FindWithTag("Player").GetComponent<PlayerController>(); } }

    protected static IEnumerable<T> Live<T>() where T : Component { return Host.Live().Select(go => go.GetComponent<T>()).Where(c => c != null); }

    /// <summary>The screen's line for the Text at that path, or null.</summary>
    protected static string Text(string path) { return ScreenPrinter.Texts().FirstOrDefault(t => t.StartsWith(path + ": ")); }

    protected static bool Shows(string line) { return ScreenPrinter.Texts().Contains(line); }

    /// <summary>A key down for a frame, then up for a frame.</summary>
    protected static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        Host.Frame();
        Input.SetKey(key, false);
        Host.Frame();
    }

    /// <summary>Aims at the point and holds the fire button.</summary>
    protected static void ShootAt(Vector3 target)
    {
        Vector3 d = target - Player.transform.position;
        Input.mousePosition = new Vector3(960 + d.x * 10, 540 + d.z * 10, 0);
        Input.SetMouseButton(0, true);
    }

    /// <summary>Holds the arrow keys that walk the player toward the point; true when there.</summary>
    protected static bool WalkTo(Vector3 point)
    {
        Vector3 d = point - Player.transform.position;
        Input.SetKey(KeyCode.RightArrow, d.x > 0.5f);
        Input.SetKey(KeyCode.LeftArrow, d.x < -0.5f);
        Input.SetKey(KeyCode.UpArrow, d.z > 0.5f);
        Input.SetKey(KeyCode.DownArrow, d.z < -0.5f);
        return Mathf.Abs(d.x) <= 0.5f && Mathf.Abs(d.z) <= 0.5f;
    }

    public void Dispose()
    {
        Host.Reset();
        if (Directory.Exists(data)) Directory.Delete(data, true);
    }
}
