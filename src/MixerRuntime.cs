/*
 * Persistent component that forwards Unity's Update and LateUpdate to its mixer's once-per-frame
 * tick methods. It does nothing until Owner is set.
 */
using GameNetcodeStuff;
using HarmonyLib;
using Unity.Netcode;
using UnityEngine;

namespace LethalSoundMixer;

public sealed class MixerRuntime : MonoBehaviour
{
    public Mixer Owner;
    private void Update() { if (Owner != null) Owner.TickOnce(); }
    private void LateUpdate() { if (Owner != null) Owner.LateOnce(); }
}
