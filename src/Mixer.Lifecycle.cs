/*
 * Drives the mixer's per-frame work from two kinds of hook. One is a runner object that persists
 * across scenes and carries a MixerRuntime component. The others are Harmony postfixes on the
 * Update methods of the menu, the HUD and the player controllers, and on the player controllers'
 * LateUpdate. TickOnce and LateOnce each run at most once per frame, so these overlapping hooks
 * never repeat the work within one frame.
 */
using HarmonyLib;
using UnityEngine;
namespace LethalSoundMixer;
public sealed partial class Mixer
{
 private void InstallRuntimeDriver()
 {
  // The runner survives scene loads, so its Update and LateUpdate keep ticking after the game
  // moves between the menu and a level.
  GameObject runner=new("LethalSoundMixer.Runtime");DontDestroyOnLoad(runner);runtime=runner.AddComponent<MixerRuntime>();runtime.Owner=this;
  patches.Patch(AccessTools.Method(typeof(MenuManager),"Update"),postfix:new HarmonyMethod(typeof(Mixer),nameof(MenuTick)));
  patches.Patch(AccessTools.Method(typeof(HUDManager),"Update"),postfix:new HarmonyMethod(typeof(Mixer),nameof(GameTick)));
  patches.Patch(AccessTools.Method(typeof(GameNetcodeStuff.PlayerControllerB),"Update"),postfix:new HarmonyMethod(typeof(Mixer),nameof(GameTick)));
  patches.Patch(AccessTools.Method(typeof(GameNetcodeStuff.PlayerControllerB),"LateUpdate"),postfix:new HarmonyMethod(typeof(Mixer),nameof(PlayerLate)));
 }
 /// <summary>
 /// In the menu, this postfix first records the menu for the music mute and then runs both the
 /// update and late phases.
 /// </summary>
 private static void MenuTick(MenuManager __instance){if(instance!=null){instance.MenuMusicTick(__instance);instance.TickOnce();instance.LateOnce();}}
 private static void GameTick(){if(instance!=null)instance.TickOnce();}
 /// <summary>
 /// Only the locally owned player's LateUpdate triggers the late phase; other players' controllers
 /// return without calling it.
 /// </summary>
 private static void PlayerLate(GameNetcodeStuff.PlayerControllerB __instance){if(__instance.IsOwner&&instance!=null)instance.LateOnce();}
}
