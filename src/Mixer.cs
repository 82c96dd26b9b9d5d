/*
 * The core of the mixer. One static instance binds the config, installs the Harmony patches and
 * runs the frame work. UpdateCore looks for master-volume options every three seconds to attach
 * the UI. UpdateAudio then saves deferred changes, publishes the voice gain, and classifies
 * sources in small batches whenever any non-voice gain differs from 1 or the menu music is muted.
 * LateCore applies the resulting levels. When no adjustment is active, tracked volumes are
 * restored and the caches cleared. On quit, Shutdown restores everything and saves.
 */
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LethalSoundMixer;

public sealed partial class Mixer
{
    /// <summary>
    /// Holds the sources whose volume is currently altered, with trackers for their own volume.
    /// </summary>
    private readonly Dictionary<AudioSource, VolumeTracker> volumes = new();
    private readonly List<AudioSource> expiredVolumes = new();

    /// <summary>
    /// Caches a source's category together with the parent, clip and mixer group it was computed
    /// from. A change in any of the three causes reclassification.
    /// </summary>
    private sealed class SourceInfo
    {
        public Transform Parent;
        public AudioClip Clip;
        public AudioMixerGroup Group;
        public int Category;
    }

    /// <summary>
    /// Holds a voice source's original mixer group, listener bypass, and effect components with
    /// their enabled flags, so that it can be restored.
    /// </summary>
    private sealed class VoiceState
    {
        internal AudioMixerGroup Group;
        internal bool BypassListener;
        internal OccludeAudio Occlusion;
        internal bool OcclusionEnabled;
        internal AudioLowPassFilter Low;
        internal bool LowEnabled;
        internal AudioHighPassFilter High;
        internal bool HighEnabled;
        internal AudioReverbFilter Reverb;
        internal bool ReverbEnabled;
        internal AudioEchoFilter Echo;
        internal bool EchoEnabled;
    }

    /// <summary>
    /// The index in Keys is the category number returned by Category and the index into gains.
    /// Labels is the matching display list, in the same order.
    /// </summary>
    private static readonly string[] Keys = { "Voice", "Music", "Ship", "Terminal", "VehicleEngine", "VehicleOther", "Monsters", "Ambience", "Footsteps", "Items", "Other" };
    private static readonly string[] Labels = { "Голосовой чат", "Музыка и радио", "Корабль", "Терминал", "Двигатель машины", "Остальные звуки машины", "Монстры", "Окружение и погода", "Шаги", "Предметы и инструменты", "Прочие звуки" };

    private readonly List<ConfigEntry<float>> gains = new();
    private readonly Dictionary<AudioSource, SourceGain> sources = new();
    private readonly Dictionary<SourceGain, int> categories = new();
    private readonly List<GameObject> uiRoots = new();
    private readonly ConfigFile Config;
    private readonly ManualLogSource Logger;

    /// <summary>
    /// Holds the sources from one scan. UpdateAudio takes up to 12 of them per frame.
    /// </summary>
    private readonly Queue<AudioSource> pendingSources = new();
    private readonly Dictionary<AudioSource, SourceInfo> sourceInfo = new();
    private float scanAt, saveAt;
    private bool dirty, masterDirty;
    private static Mixer instance;
    private Harmony patches;
    /// <summary>
    /// The frames start at -1, so both phases run on the first frame.
    /// </summary>
    private int updateFrame = -1, lateFrame = -1;
    private float settingsScanAt;
    private MixerRuntime runtime;
    private ConfigEntry<bool> cleanDeadVoice;

    private readonly Dictionary<AudioSource, VoiceState> dryVoices = new();
    private readonly HashSet<AudioSource> wantedVoices = new();
    private readonly List<AudioSource> removedVoices = new();

    private Mixer(ConfigFile config, ManualLogSource logger)
    {
        Config = config;
        Logger = logger;
    }

    internal static void Start(ConfigFile config, ManualLogSource logger)
    {
        // Later calls are ignored once an instance exists.
        if (instance != null) return;
        instance = new Mixer(config, logger);
        instance.Initialize();
    }

    private static void Destroy(UnityEngine.Object target) => UnityEngine.Object.Destroy(target);
    private static void DontDestroyOnLoad(UnityEngine.Object target) => UnityEngine.Object.DontDestroyOnLoad(target);

    private void Initialize()
    {
        instance = this;
        menuMusicMuted = Config.Bind("Menu", "MusicMuted", false, "Отключить музыку главного меню");
        // With this off, setting a value does not write the file. Writes happen in SaveLevels and
        // Shutdown.
        Config.SaveOnConfigSet = false;
        cleanDeadVoice = Config.Bind("Voice", "CleanDeadPlayers", true, "Убирать фильтры помещения с голосов мёртвых игроков, пока вы тоже мертвы.");
        foreach (string key in Keys)
            gains.Add(Config.Bind("Levels", key, 1f, new ConfigDescription(key == "Voice" ? "Громкость голоса, 0–2.5" : "Громкость группы, 0–1", new AcceptableValueRange<float>(0f, key == "Voice" ? 2.5f : 1f))));

        patches = new Harmony("local.lethal.soundmixer");
        patches.Patch(AccessTools.Method(typeof(SettingsOption), nameof(SettingsOption.SetValueToMatchSettings)),
            postfix: new HarmonyMethod(typeof(Mixer), nameof(SettingsOpened)));
        // This throws when the Dissonance callback is missing. Initialize then stops, and the
        // runtime driver and the quit handler are never installed.
        InstallVoiceGain();
        InstallRuntimeDriver();
        Application.quitting += Shutdown;
    }

    private static void SettingsOpened(SettingsOption __instance) => instance?.EnsureSettings(__instance);

    private void EnsureSettings(SettingsOption option)
    {
        // Only active master-volume options outside the mixer's own UI get an entry.
        if (option == null || !option.isActiveAndEnabled || option.optionType != SettingsOptionType.MasterVolume ||
            option.GetComponentInParent<MixerOwnedUI>() != null) return;
        MixerMarker m = option.GetComponent<MixerMarker>();
        // An option whose marker still has both its entry and its modal is already set up.
        if (m != null && m.Entry != null && m.Panel != null) return;
        try { BuildSettings(option); } catch (Exception error) { Report(error); }
    }

    private bool loggedError;

    private void Report(Exception error)
    {
        // Only the first error is logged, and later ones are silent.
        if (loggedError) return;
        loggedError = true;
        Logger.LogError(error);
    }

    private void UpdateCore()
    {
        if (Time.unscaledTime >= settingsScanAt)
        {
            settingsScanAt = Time.unscaledTime + 3f;
            // The scan includes inactive options, so the UI is attached before the settings screen
            // is shown.
            foreach (SettingsOption option in UnityEngine.Object.FindObjectsByType<SettingsOption>(FindObjectsInactive.Include, FindObjectsSortMode.None))
                EnsureSettings(option);
        }
        try { UpdateAudio(); }
        catch (Exception error) { scanAt = Time.unscaledTime + 1f; Report(error); }
    }

    private void UpdateAudio()
    {
        if (dirty && Time.unscaledTime >= saveAt) SaveLevels();
        // This runs on every frame, so voice gain changes apply even when no group adjustment is
        // active.
        voiceOutputGain = gains[0].Value;
        bool active = menuMusicMuted.Value && musicMenu != null;
        // Index 0 (Voice) is skipped, because it never works through source volumes.
        for (int index = 1; index < gains.Count; index++) if (gains[index].Value != 1f) { active = true; break; }
        if (!active)
        {
            // When nothing is active, altered volumes are restored and the caches cleared. A later
            // activation then reclassifies from scratch.
            if (volumes.Count > 0) RestoreSourceLevels(false);
            sourceInfo.Clear();
            pendingSources.Clear();
            return;
        }
        // A new scan starts only after the queue is empty, and at most once per second.
        if (pendingSources.Count == 0 && Time.unscaledTime >= scanAt)
        {
            scanAt = Time.unscaledTime + 1f;
            // Destroyed keys are removed. ToArray copies the keys first, so removal doesn't happen
            // during enumeration.
            foreach (SourceGain gain in categories.Keys.Where(gain => gain == null).ToArray()) categories.Remove(gain);
            foreach (AudioSource stale in sources.Keys.Where(source => source == null).ToArray()) sources.Remove(stale);
            foreach (AudioSource stale in sourceInfo.Keys.Where(source => source == null).ToArray()) sourceInfo.Remove(stale);
            foreach (AudioSource source in UnityEngine.Object.FindObjectsByType<AudioSource>(FindObjectsInactive.Include, FindObjectsSortMode.None))
            {
                pendingSources.Enqueue(source);
            }
        }
        // At most 12 sources are classified per frame. For example, 300 queued sources take 25
        // frames.
        for (int scanned = 0; scanned < 12 && pendingSources.Count > 0; scanned++)
        {
            AudioSource source = pendingSources.Dequeue(); if (source == null) continue;
            // Objects outside any valid scene are skipped.
            if (!source.gameObject.scene.IsValid()) continue;
            // A source is reclassified only when it is new or its parent, clip or mixer group
            // changed.
            if (!sourceInfo.TryGetValue(source, out SourceInfo info) || info.Parent != source.transform.parent || info.Clip != source.clip || info.Group != source.outputAudioMixerGroup)
            {
                info = new SourceInfo { Parent = source.transform.parent, Clip = source.clip, Group = source.outputAudioMixerGroup, Category = Category(source) };
                sourceInfo[source] = info;
            }
        }
    }

    private void Shutdown()
    {
        // Volumes and voices are restored before the components and UI are destroyed and the
        // config is written.
        RestoreSourceLevels();
        RestoreVoices();
        foreach (SourceGain gain in sources.Values) if (gain != null) { gain.Gain = 1f; Destroy(gain); }
        foreach (GameObject root in uiRoots) if (root != null) Destroy(root);
        Config.Save();
    }
}
