/*
 * Shared base for the screen tests: its static constructor points the config folder at a fresh
 * temporary directory and then loads the plug-in once, and every test reaches that one ConfigFile
 * through Level and Setting, which return the entry already bound under a section and key. Make
 * and Source build scene objects at the root or under a parent, All finds components on inactive
 * objects too, and Frames runs tenth-second frames. Dispose, called by xUnit after each test, puts
 * the levels and settings back and destroys every root object except BepInEx_Manager and
 * LethalSoundMixer.Runtime.
 */
using System;
using System.IO;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using LethalSoundMixer;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in and the mixer are one a process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Loads the plug-in once, as BepInEx does; after each test its scene is cleared and the levels reset.</summary>
public abstract class PluginTest : IDisposable
{
    protected static readonly string[] Keys = { "Voice", "Music", "Ship", "Terminal", "VehicleEngine", "VehicleOther", "Monsters", "Ambience", "Footsteps", "Items", "Other" };
    protected static readonly ConfigFile Config;
    protected static readonly string ConfigFile;
    static PluginTest()
    {
        // Paths.ConfigPath must be set before the plug-in is created, since BaseUnityPlugin's
        // constructor builds the config file's path from it.
        Paths.ConfigPath = Path.Combine(Path.GetTempPath(), "soundmixer-tests-" + Guid.NewGuid());
        ConfigFile = Path.Combine(Directory.CreateDirectory(Paths.ConfigPath).FullName, "local.lethal.soundmixer.cfg");
        Config = new GameObject("BepInEx_Manager").AddComponent<Plugin>().Config;
    }
    protected static ConfigEntry<float> Level(string key) => Config.Bind("Levels", key, 1f, "");
    protected static ConfigEntry<bool> Setting(string section, string key) => Config.Bind(section, key, false, "");
    /// <summary>
    /// The count is seconds times ten, rounded: Frames(.3f) runs three 0.1 s frames, and
    /// Frames(6.1f) runs 61.
    /// </summary>
    protected static void Frames(float seconds) { for (int i = 0; i < Math.Round(seconds * 10); i++) Engine.Frame(.1f); }
    protected static T[] All<T>() where T : Object => Object.FindObjectsByType<T>(FindObjectsInactive.Include, FindObjectsSortMode.None);
    protected static GameObject Make(string name, Transform parent = null, params Type[] types)
    {
        GameObject o = new(name, types);
        o.transform.SetParent(parent);
        return o;
    }
    protected static AudioSource Source(string name, Transform parent = null, float volume = 1f)
    {
        AudioSource source = Make(name, parent).AddComponent<AudioSource>();
        source.volume = volume;
        return source;
    }
    public void Dispose()
    {
        foreach (string key in Keys) Level(key).Value = 1f;
        Setting("Menu", "MusicMuted").Value = false;
        Setting("Voice", "CleanDeadPlayers").Value = true;
        foreach (Transform root in All<Transform>().Where(t => t.parent == null && t.name != "BepInEx_Manager" && t.name != "LethalSoundMixer.Runtime"))
            Object.DestroyImmediate(root.gameObject);
    }
}
