/*
 * Each phase records the frame it last ran in and returns at once if called again in that frame.
 * Exceptions go to Report instead of escaping into the game's update loop.
 */
using UnityEngine;
namespace LethalSoundMixer;
public sealed partial class Mixer
{
 internal void TickOnce(){if(updateFrame==Time.frameCount)return;updateFrame=Time.frameCount;try{UpdateCore();}catch(System.Exception error){Report(error);}}
 internal void LateOnce(){if(lateFrame==Time.frameCount)return;lateFrame=Time.frameCount;try{LateCore();}catch(System.Exception error){Report(error);}}
}
