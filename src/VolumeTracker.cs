namespace LethalSoundMixer;
/// <summary>
/// Keeps a source's own volume while the mixer scales it. A volume other than the one last written
/// is the game's new volume.
/// </summary>
internal sealed class VolumeTracker
{
 private float game,written;
 internal VolumeTracker(float volume){game=written=volume;}
 internal float Apply(float current,float target){if(current!=written)game=current;return written=game*target;}
 /// <summary>
 /// The game's volume while the source still holds what was written, else the current volume.
 /// </summary>
 internal float Restore(float current)=>current==written?game:current;
}
