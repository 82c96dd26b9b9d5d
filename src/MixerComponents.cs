using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace LethalSoundMixer;
/// <summary>
/// Marks the mixer's own modal; EnsureSettings skips options under it.
/// </summary>
public sealed class MixerOwnedUI : MonoBehaviour{}
/// <summary>
/// On the master volume option: the entry button and the modal that BuildSettings made for it.
/// </summary>
public sealed class MixerMarker : MonoBehaviour{public GameObject Entry,Panel;}
/// <summary>
/// On the entry button: when it is disabled, as when its settings page is hidden or destroyed, the modal closes.
/// </summary>
public sealed class CloseMixerOnDisable : MonoBehaviour
{
 public GameObject Panel;
 private void OnDisable(){if(Panel!=null)Panel.SetActive(false);}
}
/// <summary>
/// On the modal: while it is open, a lost selection or one under Root (the game's settings canvas)
/// goes back to the focused button.
/// </summary>
public sealed class MixerModalGuard : MonoBehaviour
{
 public Transform Root;private GameObject focus;
 internal void Focus(Button button){focus=button.gameObject;if(EventSystem.current!=null)EventSystem.current.SetSelectedGameObject(focus);}
 private void Update()
 {
  EventSystem events=EventSystem.current;if(events==null||focus==null)return;
  GameObject selected=events.currentSelectedGameObject;
  if(selected==null||Root!=null&&selected.transform.IsChildOf(Root))events.SetSelectedGameObject(focus);
 }
}
/// <summary>
/// A speaker of plain Images in the 48 px left of the menu music button's label, crossed out while
/// Owner mutes the menu music.
/// </summary>
public sealed class MusicButtonIcon : MonoBehaviour
{
 public Mixer Owner;private GameObject cross;
 private void Awake()
 {
  Part("Body",transform,14,-5,22,5,0);Part("Cone",transform,22,-10,29,10,0);
  cross=new GameObject("Cross",typeof(RectTransform));cross.transform.SetParent(transform,false);
  Part("Line",cross.transform,8,-1.5f,36,1.5f,45);Part("Line",cross.transform,8,-1.5f,36,1.5f,-45);Update();
 }
 private void Update()=>cross.SetActive(Owner!=null&&Owner.MenuMuted);
 /// <summary>
 /// An Image anchored at the button's left middle, from x0,y0 to x1,y1, turned by angle degrees.
 /// </summary>
 private static void Part(string name,Transform parent,float x0,float y0,float x1,float y1,float angle)
 {
  GameObject o=new(name,typeof(RectTransform),typeof(Image));o.transform.SetParent(parent,false);
  RectTransform r=(RectTransform)o.transform;r.anchorMin=r.anchorMax=new Vector2(0f,.5f);r.offsetMin=new Vector2(x0,y0);r.offsetMax=new Vector2(x1,y1);
  r.localEulerAngles=new Vector3(0f,0f,angle);o.GetComponent<Image>().color=angle==0?new Color(1f,.48f,.12f):new Color(.9f,.15f,.1f);
 }
}
