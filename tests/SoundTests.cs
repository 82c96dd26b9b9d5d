using System.IO;
using System.Linq;
using Dissonance.Audio.Playback;
using GameNetcodeStuff;
using LethalSoundMixer;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;
using Object = UnityEngine.Object;

public sealed class SoundTests : PluginTest
{
    /// <summary>
    /// This empty subclass exists only so an object carries an EnemyAI component. In the order
    /// test, the Music source under it is expected to land in group 6.
    /// </summary>
    sealed class Jester : EnemyAI { }

    [Fact]
    public void PluginStartsItsRuntimeOnce()
    {
        // Adding a second Plugin must not start a second runtime. Exactly one runtime must exist,
        // under a fixed name and with an owner.
        Make("Second plug-in").AddComponent<Plugin>();
        MixerRuntime runtime = Assert.Single(All<MixerRuntime>());
        Assert.Equal(("LethalSoundMixer.Runtime", true), (runtime.name, runtime.Owner != null));
    }

    [Fact]
    public void GroupLevelScalesOnlyItsSourcesFromTheGamesVolume()
    {
        // At Music level .5, the radio's .8 becomes .4 and the boombox's default 1 becomes .5.
        // Rain at .6 is not in that group and stays unchanged. The voice stays at .9 because it is
        // a player's voice chat source.
        AudioSource radio = Source("Radio", volume: .8f), boombox = Source("Boombox"), rain = Source("Rain", volume: .6f), voice = Source("Music voice", volume: .9f);
        PlayerControllerB player = Make("Player").AddComponent<PlayerControllerB>();
        player.currentVoiceChatAudioSource = voice;
        Make("StartOfRound").AddComponent<StartOfRound>().allPlayerScripts = new[] { player };
        Level("Music").Value = .5f;
        Frames(2);
        Assert.Equal(new[] { .4f, .5f, .6f, .9f }, new[] { radio.volume, boombox.volume, rain.volume, voice.volume });
        // When the game writes .6 to the radio, that becomes its new base, so .6 × .5 reads .3.
        // Destroying the boombox must not stop the other sources from updating.
        radio.volume = .6f;
        Object.Destroy(boombox.gameObject);
        Frames(.1f);
        Assert.Equal(.3f, radio.volume, 3);
        // Raising the level back to 1 returns the radio to its game-set .6.
        Level("Music").Value = 1f;
        Frames(.1f);
        Assert.Equal(.6f, radio.volume, 3);
    }

    /// <summary>Each group gets its own level, so a source's volume tells the group it was put in.</summary>
    [Fact]
    public void CategoryChecksInOrder()
    {
        // Group i gets level i/20, so volume × 20 recovers the group's index. Keys[0] is left
        // untouched.
        for (int group = 1; group < Keys.Length; group++) Level(Keys[group]).Value = group / 20f;
        Transform ship = Make("HangarShip").transform, jester = Make("Jester").transform, cruiser = Make("Cruiser").transform;
        jester.gameObject.AddComponent<Jester>();
        VehicleController vehicle = cruiser.gameObject.AddComponent<VehicleController>();
        vehicle.engineAudio1 = Source("Motor", cruiser);
        Source("Boombox", ship).gameObject.AddComponent<GrabbableObject>();
        Source("Flashlight", ship).gameObject.AddComponent<GrabbableObject>();
        Source("Console", ship).gameObject.AddComponent<Terminal>();
        Source("Footsteps", ship);
        Source("Door", ship);
        Source("Music", jester);
        Source("Horn", cruiser);
        Source("Wind");
        Source("Crickets");
        Source("Speaker").gameObject.AddComponent<SamplePlaybackComponent>();
        Frames(2);
        // A volume of exactly 1 prints as 0, which marks a source no group has scaled.
        string groups = string.Join(" ", All<AudioSource>().Select(s => $"{s.name}={(s.volume == 1f ? 0 : Mathf.RoundToInt(s.volume * 20))}"));
        // The expected string fixes which check wins. For example, the cruiser's engine source
        // gets 4 but its Horn gets 5, and the Speaker's voice playback source is left at full
        // volume.
        Assert.Equal("Motor=4 Boombox=1 Flashlight=9 Console=3 Footsteps=8 Door=2 Music=6 Horn=5 Wind=7 Crickets=10 Speaker=0", groups);
    }

    [Fact]
    public void VoiceLevelScalesTheVoiceSamples()
    {
        SamplePlaybackComponent playback = Make("Voice").AddComponent<SamplePlaybackComponent>();
        AudioSource source = playback.gameObject.AddComponent<AudioSource>();
        source.volume = .7f;
        // Music is also set to .5 to show that it does not affect voice samples.
        Level("Music").Value = .5f;
        Level("Voice").Value = .5f;
        Frames(.1f);
        float[] data = { .4f, -.8f };
        // At Voice level .5, the samples .4 and -.8 become .2 and -.4.
        playback.OnAudioFilterRead(data, 2);
        Assert.Equal(new[] { .2f, -.4f }, data);
        // Level 2 gives .8, and -.8 × 2 = -1.6 is clamped to -1.
        Level("Voice").Value = 2f;
        Frames(.1f);
        data = new[] { .4f, -.8f };
        playback.OnAudioFilterRead(data, 2);
        Assert.Equal(new[] { .8f, -1f }, data);
        Level("Voice").Value = 3f;
        // A requested level of 3 reads back as 2.5, the cap.
        Assert.Equal(2.5f, Level("Voice").Value);
        Assert.Equal(.7f, source.volume);
    }

    /// <summary>
    /// Builds a player whose voice source has occlusion, four filters and a non-null mixer group,
    /// so the tests can see them changed and restored.
    /// </summary>
    static AudioSource Voice(string name, out PlayerControllerB player)
    {
        player = Make(name).AddComponent<PlayerControllerB>();
        AudioSource voice = player.currentVoiceChatAudioSource = Make(name + " voice", null, typeof(AudioSource), typeof(OccludeAudio), typeof(AudioLowPassFilter), typeof(AudioHighPassFilter), typeof(AudioReverbFilter), typeof(AudioEchoFilter)).GetComponent<AudioSource>();
        voice.outputAudioMixerGroup = new AudioMixerGroup();
        return voice;
    }
    /// <summary>
    /// Returns the enabled flag of every component except the source, in component order, followed
    /// by bypassListenerEffects as the last entry.
    /// </summary>
    static bool[] Effects(AudioSource voice) => voice.GetComponents<Behaviour>().Where(b => b != voice).Select(b => b.enabled).Append(voice.bypassListenerEffects).ToArray();

    [Fact]
    public void DeadVoicesLoseRoomEffectsWhileLocalPlayerIsDead()
    {
        AudioSource own = Voice("Local", out PlayerControllerB local), dead = Voice("Dead", out PlayerControllerB ghost), living = Voice("Living", out PlayerControllerB alive);
        AudioMixerGroup group = dead.outputAudioMixerGroup;
        // The low-pass filter is off before stripping, and it must still be off after the restore.
        dead.GetComponent<AudioLowPassFilter>().enabled = false;
        StartOfRound round = Make("StartOfRound").AddComponent<StartOfRound>();
        round.allPlayerScripts = new[] { local, ghost, alive };
        Make("GameNetworkManager").AddComponent<GameNetworkManager>().localPlayerController = local;
        local.isPlayerDead = ghost.isPlayerDead = true;
        Frames(.1f);
        // Re-enabling the reverb while the player is dead is undone on the next pass.
        dead.GetComponent<AudioReverbFilter>().enabled = true;
        Frames(.1f);
        Assert.Null(dead.outputAudioMixerGroup);
        Assert.Equal(new[] { false, false, false, false, false, true }, Effects(dead));
        Assert.Equal(new[] { true, true, true, true, true, false }, Effects(own));
        Assert.Equal(Effects(own), Effects(living));
        // Reviving the ghost restores its original group and flags. The round must see exactly one
        // voice effect update.
        ghost.isPlayerDead = false;
        Frames(.1f);
        Assert.Same(group, dead.outputAudioMixerGroup);
        Assert.Equal(new[] { true, false, true, true, true, false }, Effects(dead));
        Assert.Equal(1, round.voiceEffectUpdates);
    }

    [Fact]
    public void QuitRestoresVolumesAndVoicesDestroysUiAndSaves()
    {
        AudioSource radio = Source("Radio", volume: .8f), dead = Voice("Dead", out PlayerControllerB ghost);
        Voice("Local", out PlayerControllerB local);
        Make("StartOfRound").AddComponent<StartOfRound>().allPlayerScripts = new[] { local, ghost };
        Make("GameNetworkManager").AddComponent<GameNetworkManager>().localPlayerController = local;
        local.isPlayerDead = ghost.isPlayerDead = true;
        MenuManager menu = Make("MenuManager").AddComponent<MenuManager>();
        menu.menuButtons = Make("MenuButtons");
        Level("Music").Value = .5f;
        Frames(1);
        Assert.Equal(.4f, radio.volume);
        // Deleting the config first proves that the saved text is written by the quit.
        File.Delete(ConfigFile);
        // No frames run after the quit, so the restore, UI removal and save must all happen during
        // the quit call itself.
        Application.Quit();
        Assert.Equal(.8f, radio.volume);
        Assert.NotNull(dead.outputAudioMixerGroup);
        Assert.DoesNotContain(All<Canvas>(), c => c.name == "SoundMixer.MusicButton");
        Assert.Contains("Music = 0.5", File.ReadAllText(ConfigFile));
    }
}
