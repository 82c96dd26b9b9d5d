/*
 * Applies each group's target volume to classified sources through VolumeTracker objects, which
 * are kept per altered source, and restores their volumes when asked.
 */
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace LethalSoundMixer;

public sealed partial class Mixer
{
 private void ApplySourceLevels()
 {
  expiredVolumes.Clear();
  foreach(KeyValuePair<AudioSource,VolumeTracker> pair in volumes)
   if(pair.Key==null) expiredVolumes.Add(pair.Key);
  foreach(AudioSource source in expiredVolumes) volumes.Remove(source);
  foreach(KeyValuePair<AudioSource,SourceInfo> pair in sourceInfo)
  {
   AudioSource source=pair.Key;
   if(source==null) continue;
   // Voice sources always aim for 1, because the voice gain is applied to the audio samples
   // instead.
   float target=pair.Value.Category==0?1f:SourceLevel(source,pair.Value.Category);
   if(!volumes.TryGetValue(source,out VolumeTracker tracker))
   {
    // A tracker is only created when a level needs changing, so sources at a target of 1 are left
    // untouched.
    if(target==1f) continue;
    tracker=new VolumeTracker(source.volume);
    volumes[source]=tracker;
   }
   float applied=tracker.Apply(source.volume,target);
   // The volume is written only when it differs from the current value.
   if(source.volume!=applied) source.volume=applied;
  }
 }

 private void RestoreSourceLevels(bool resetVoice=true)
 {
  // UpdateAudio passes false, so the voice sample gain keeps its setting while only the group
  // volumes are undone.
  if(resetVoice) voiceOutputGain=1f;
  foreach(KeyValuePair<AudioSource,VolumeTracker> pair in volumes)
   if(pair.Key!=null) pair.Key.volume=pair.Value.Restore(pair.Key.volume);
  volumes.Clear();
 }
}
