using BepInEx;
namespace LethalSoundMixer;
/// <summary>
/// The class BepInEx loads; it starts the mixer.
/// </summary>
[BepInPlugin("local.lethal.soundmixer","LethalSoundMixer","1.0.0")]
public sealed class Plugin : BaseUnityPlugin
{
 private void Awake()=>Mixer.Start(Config,Logger);
}
