/*
 * Adjusts voice chat loudness with a postfix on Dissonance's playback audio filter callback, which
 * passes each sample buffer and voiceOutputGain to PcmGain.Apply. If the type or method can't be
 * found, InstallVoiceGain throws.
 */
using System;
using System.Runtime.CompilerServices;
using HarmonyLib;
using UnityEngine;

namespace LethalSoundMixer;

public sealed partial class Mixer
{
 /// <summary>
 /// It is volatile because OnAudioFilterRead runs on Unity's audio thread, while UpdateAudio writes
 /// this value on the main thread.
 /// </summary>
 private static volatile float voiceOutputGain=1f;

 private void InstallVoiceGain()
 {
  Type type=AccessTools.TypeByName("Dissonance.Audio.Playback.SamplePlaybackComponent");
  System.Reflection.MethodInfo target=type==null?null:AccessTools.Method(type,"OnAudioFilterRead");
  if(target==null) throw new MissingMethodException("Dissonance playback callback not found");
  patches.Patch(target,postfix:new HarmonyMethod(typeof(Mixer),
   nameof(ScaleVoiceOutput)));
 }

 private static void ScaleVoiceOutput(float[] data)
 {
  PcmGain.Apply(data,voiceOutputGain);
 }
}
