// Stand-in for the game's classes, Unity Netcode and Dissonance's playback component (not served here,
// not rebuilt): the fields and methods the plug-in reads. The methods that Harmony patches are real
// methods that keep no inlining, so that a patch takes.
using System.Runtime.CompilerServices;
using GameNetcodeStuff;
using UnityEngine;

public enum SettingsOptionType { MasterVolume, LookSens }
public sealed class SettingsOption : MonoBehaviour
{
    public SettingsOptionType optionType;
    /// <summary>The game calls this when it shows its settings.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)] public void SetValueToMatchSettings() { }
}
public sealed class IngamePlayerSettings : MonoBehaviour
{
    public static IngamePlayerSettings Instance;
    public Settings settings = new(), unsavedSettings = new();
    /// <summary>What SaveSettingsToPrefs saved last.</summary>
    public Settings prefs;
    void Awake() => Instance = this;
    public void SaveSettingsToPrefs() => prefs = new Settings { masterVolume = settings.masterVolume };
    public sealed class Settings { public float masterVolume = 1f; }
}
public sealed class MenuManager : MonoBehaviour
{
    public AudioSource MenuAudio;
    public AudioClip menuMusic;
    public bool isInitScene;
    public GameObject menuButtons;
    [MethodImpl(MethodImplOptions.NoInlining)] void Update() { }
}
public sealed class HUDManager : MonoBehaviour { [MethodImpl(MethodImplOptions.NoInlining)] void Update() { } }
public sealed class StartOfRound : MonoBehaviour
{
    public static StartOfRound Instance;
    public PlayerControllerB[] allPlayerScripts = new PlayerControllerB[0];
    /// <summary>How many times the voice effects were recomputed.</summary>
    public int voiceEffectUpdates;
    void Awake() => Instance = this;
    public void UpdatePlayerVoiceEffects() => voiceEffectUpdates++;
}
public sealed class GameNetworkManager : MonoBehaviour
{
    public static GameNetworkManager Instance;
    public PlayerControllerB localPlayerController;
    void Awake() => Instance = this;
}
public sealed class OccludeAudio : MonoBehaviour { }
public sealed class Terminal : MonoBehaviour { }
public class EnemyAI : MonoBehaviour { }
public class GrabbableObject : MonoBehaviour { }
public sealed class VehicleController : MonoBehaviour { public AudioSource engineAudio1, engineAudio2, vehicleEngineAudio; }

namespace GameNetcodeStuff
{
    public sealed class PlayerControllerB : Unity.Netcode.NetworkBehaviour
    {
        public AudioSource currentVoiceChatAudioSource;
        public bool isPlayerDead;
        [MethodImpl(MethodImplOptions.NoInlining)] void Update() { }
        [MethodImpl(MethodImplOptions.NoInlining)] void LateUpdate() { }
    }
}

namespace Unity.Netcode { public class NetworkBehaviour : MonoBehaviour { public bool IsOwner { get; set; } } }

namespace Dissonance.Audio.Playback
{
    /// <summary>Plays a remote player's voice; here the samples pass through as given.</summary>
    public sealed class SamplePlaybackComponent : MonoBehaviour
    {
        [MethodImpl(MethodImplOptions.NoInlining)] public void OnAudioFilterRead(float[] data, int channels) { }
    }
}
