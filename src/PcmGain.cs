using UnityEngine;
namespace LethalSoundMixer;
/// <summary>
/// Scales PCM samples, kept within -1..1. Gain 1 leaves them alone.
/// </summary>
internal static class PcmGain
{
 internal static void Apply(float[] data,float gain){if(gain==1f)return;for(int i=0;i<data.Length;i++)data[i]=Mathf.Clamp(data[i]*gain,-1f,1f);}
}
/// <summary>
/// Scales its object's audio by Gain.
/// </summary>
public sealed class SourceGain : MonoBehaviour
{
 public float Gain=1f;
 private void OnAudioFilterRead(float[] data,int channels)=>PcmGain.Apply(data,Gain);
}
