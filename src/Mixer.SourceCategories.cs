/*
 * Maps each AudioSource to a group index that matches the order of Keys: 0 Voice, 1 Music, up to
 * 10 Other. The checks run in a fixed priority. Menu music comes first, then player voice sources,
 * then flags from component types on the source and its ancestors, and last, keywords in a
 * lowercased string. That string joins the hierarchy path, the source name, the clip name and the
 * mixer group name.
 */
using System;
using UnityEngine;
namespace LethalSoundMixer;
public sealed partial class Mixer
{
 private int Category(AudioSource source)
 {
  if(IsMenuMusic(source))return 1;
  // A source currently used for any player's voice chat always counts as Voice, whatever else it
  // contains.
  if(StartOfRound.Instance!=null)foreach(GameNetcodeStuff.PlayerControllerB candidate in StartOfRound.Instance.allPlayerScripts)if(candidate!=null&&candidate.currentVoiceChatAudioSource==source)return 0;
  string path="";bool hangar=false,vehicle=false,enemy=false,terminal=false,dissonance=false;
  for(Transform current=source.transform;current!=null;current=current.parent)
  {
   path+="/"+current.name;
   foreach(MonoBehaviour behaviour in current.GetComponents<MonoBehaviour>())
   {
    if(behaviour==null)continue;
    string type=behaviour.GetType().FullName;
    // A component counts as Dissonance voice only if its full type name contains Dissonance in any
    // case and also contains Playback or Voice with exact case.
    dissonance|=type.IndexOf("Dissonance",StringComparison.OrdinalIgnoreCase)>=0&&
     (type.Contains("Playback")||type.Contains("Voice"));
    vehicle|=type=="VehicleController";terminal|=type=="Terminal";
    // The whole base-type chain is walked, so any subclass of a type named EnemyAI marks the
    // source as a monster.
    for(Type kind=behaviour.GetType();kind!=null;kind=kind.BaseType)enemy|= kind.Name=="EnemyAI";
   }
   hangar|=current.name.IndexOf("HangarShip",StringComparison.OrdinalIgnoreCase)>=0;
  }
  string text=path+" "+source.name+" "+(source.clip!=null?source.clip.name:"")+" "+(source.outputAudioMixerGroup!=null?source.outputAudioMixerGroup.name:"");text=text.ToLowerInvariant();
  if(dissonance||text.Contains("voicechat")||text.Contains("voiceplayer"))return 0;if(enemy)return 6;if(terminal)return 3;if(text.Contains("music")||text.Contains("boombox")||text.Contains("radio"))return 1;
  // Once a source is inside a vehicle, it returns here and never reaches the keyword checks below.
  // Its engine sources, or any text containing engine, give 4, and everything else gives 5.
  if(vehicle){VehicleController controller=source.GetComponentInParent<VehicleController>();if(controller!=null&&(source==controller.engineAudio1||source==controller.engineAudio2||source==controller.vehicleEngineAudio))return 4;return text.Contains("engine")?4:5;}
  // The order decides overlaps. Footsteps come before items, and items come before the ship, so a
  // shovel inside the hangar ship is classed as Items (9). Ambience comes last, and Other (10) is
  // the fallback.
  if(text.Contains("footstep")||text.Contains("footsteps"))return 8;if(text.Contains("terminal"))return 3;if(source.GetComponentInParent<GrabbableObject>()!=null||text.Contains("item")||text.Contains("shovel"))return 9;if(hangar||text.Contains("ship")||text.Contains("hangar"))return 2;if(text.Contains("ambien")||text.Contains("wind")||text.Contains("rain")||text.Contains("thunder")||text.Contains("weather"))return 7;return 10;
 }
}
