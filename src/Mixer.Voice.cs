/*
 * While the local player is dead and clean-dead-voice is on, this removes room effects from other
 * dead players' voices. It clears their mixer group, bypasses listener effects, and disables
 * occlusion, low-pass, high-pass, reverb and echo components. Each source's earlier state is saved
 * once in dryVoices. Every late tick rebuilds wantedVoices, and any saved source that is no longer
 * wanted or has been destroyed is restored and removed. The game's voice-effect update runs after
 * any such restore.
 */
using System.Collections.Generic;
using GameNetcodeStuff;
using UnityEngine;
using UnityEngine.Audio;
namespace LethalSoundMixer;
public sealed partial class Mixer
{
 private void LateCore()
 {
  // Source levels are applied before the voice handling, on every late tick.
  ApplySourceLevels();
  wantedVoices.Clear();
  PlayerControllerB local=GameNetworkManager.Instance==null?null:GameNetworkManager.Instance.localPlayerController;
  if(cleanDeadVoice!=null&&cleanDeadVoice.Value&&local!=null&&local.isPlayerDead&&StartOfRound.Instance!=null)
  {
   foreach(PlayerControllerB target in StartOfRound.Instance.allPlayerScripts)
   {
    if(target==null||target==local||!target.isPlayerDead||target.currentVoiceChatAudioSource==null)continue;
    AudioSource voice=target.currentVoiceChatAudioSource;wantedVoices.Add(voice);
    // The state is captured only the first time a source is seen. Later ticks would otherwise
    // record the already-stripped settings as the originals.
    if(!dryVoices.TryGetValue(voice,out VoiceState state))
    {
     state=new VoiceState{Group=voice.outputAudioMixerGroup,BypassListener=voice.bypassListenerEffects,
      Occlusion=voice.GetComponent<OccludeAudio>(),Low=voice.GetComponent<AudioLowPassFilter>(),
      High=voice.GetComponent<AudioHighPassFilter>(),Reverb=voice.GetComponent<AudioReverbFilter>(),
      Echo=voice.GetComponent<AudioEchoFilter>()};
     state.OcclusionEnabled=state.Occlusion!=null&&state.Occlusion.enabled;
     state.LowEnabled=state.Low!=null&&state.Low.enabled;state.HighEnabled=state.High!=null&&state.High.enabled;
     state.ReverbEnabled=state.Reverb!=null&&state.Reverb.enabled;state.EchoEnabled=state.Echo!=null&&state.Echo.enabled;
     dryVoices[voice]=state;
    }
    // This is reapplied on every tick while the source stays wanted, not only when the state is
    // captured.
    voice.outputAudioMixerGroup=null;voice.bypassListenerEffects=true;
    if(state.Occlusion!=null) state.Occlusion.enabled=false;if(state.Low!=null) state.Low.enabled=false;
    if(state.High!=null) state.High.enabled=false;if(state.Reverb!=null) state.Reverb.enabled=false;
    if(state.Echo!=null) state.Echo.enabled=false;
   }
  }
  removedVoices.Clear();
  foreach(KeyValuePair<AudioSource,VoiceState> pair in dryVoices)
   if(pair.Key==null||!wantedVoices.Contains(pair.Key))removedVoices.Add(pair.Key);
  // A destroyed source is not touched by RestoreVoice, but its entry is still removed.
  foreach(AudioSource voice in removedVoices){RestoreVoice(voice,dryVoices[voice]);dryVoices.Remove(voice);}
  // After any restore, the game recomputes voice effects for all players.
  if(removedVoices.Count>0&&StartOfRound.Instance!=null&&local!=null)StartOfRound.Instance.UpdatePlayerVoiceEffects();
 }
 private void RestoreVoice(AudioSource source,VoiceState state)
 {
  // The captured values are written back. Component references that were null at capture are
  // skipped.
  if(source==null)return;source.outputAudioMixerGroup=state.Group;source.bypassListenerEffects=state.BypassListener;
  if(state.Occlusion!=null)state.Occlusion.enabled=state.OcclusionEnabled;
  if(state.Low!=null)state.Low.enabled=state.LowEnabled;if(state.High!=null)state.High.enabled=state.HighEnabled;
  if(state.Reverb!=null)state.Reverb.enabled=state.ReverbEnabled;if(state.Echo!=null)state.Echo.enabled=state.EchoEnabled;
 }
 /// <summary>
 /// Restores every saved voice and empties the map; Shutdown uses it.
 /// </summary>
 private void RestoreVoices(){foreach(KeyValuePair<AudioSource,VoiceState> pair in dryVoices)RestoreVoice(pair.Key,pair.Value);dryVoices.Clear();}
}
