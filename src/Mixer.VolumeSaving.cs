/*
 * ApplyGains pushes the save time half a second past the latest change. UpdateAudio calls
 * SaveLevels once that time passes, so a slider drag ends in a single write.
 */
namespace LethalSoundMixer;
public sealed partial class Mixer
{
 private void ApplyGains(){dirty=true;saveAt=UnityEngine.Time.unscaledTime+.5f;}
 private void SaveLevels(){Config.Save();dirty=false;if(masterDirty&&IngamePlayerSettings.Instance!=null){IngamePlayerSettings.Instance.SaveSettingsToPrefs();masterDirty=false;}}
}
