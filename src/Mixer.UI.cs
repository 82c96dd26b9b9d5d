/*
 * Builds the mixer UI from the game's master volume option. The result is an entry button placed
 * over the original slider, and a hidden overlay modal. The modal holds a title, a dead-voice
 * toggle, back and reset buttons, and a scrolling list of sliders: master first, then one per
 * group. Rect, Label and Button are the factories used for every element. Opening the modal loads
 * the current values into the sliders without firing events. Slider changes write the config and
 * schedule a deferred save.
 */
using System;
using System.Collections.Generic;
using BepInEx.Configuration;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace LethalSoundMixer;
public sealed partial class Mixer
{
 /// <summary>
 /// Offsets are measured from the anchors, so anchors of zero to one with zero offsets make the
 /// rect fill its parent.
 /// </summary>
 private RectTransform Rect(string name,Transform parent,Vector2 min,Vector2 max,Vector2 low,Vector2 high){GameObject o=new(name,typeof(RectTransform));o.transform.SetParent(parent,false);RectTransform r=(RectTransform)o.transform;r.anchorMin=min;r.anchorMax=max;r.offsetMin=low;r.offsetMax=high;return r;}
 /// <summary>
 /// raycastTarget is off, so clicks pass through the label to the button underneath.
 /// </summary>
 private TMPro.TextMeshProUGUI Label(string text,Transform parent,TMPro.TMP_FontAsset font,float size){TMPro.TextMeshProUGUI l=Rect(text,parent,Vector2.zero,Vector2.one,Vector2.zero,Vector2.zero).gameObject.AddComponent<TMPro.TextMeshProUGUI>();l.font=font;l.text=text;l.fontSize=size;l.color=new Color(1f,.48f,.12f);l.enableWordWrapping=true;l.overflowMode=TMPro.TextOverflowModes.Truncate;l.raycastTarget=false;return l;}
 /// <summary>
 /// The button's label fills the button and is centered. The click listener wraps the given action.
 /// </summary>
 private Button Button(string text,Transform parent,TMPro.TMP_FontAsset font,Action clicked){RectTransform rect=Rect(text,parent,Vector2.zero,Vector2.one,Vector2.zero,Vector2.zero);Image i=rect.gameObject.AddComponent<Image>();i.color=new Color(.13f,.08f,.035f,.98f);Button b=rect.gameObject.AddComponent<Button>();b.targetGraphic=i;ColorBlock c=b.colors;c.highlightedColor=new Color(1f,.65f,.3f);b.colors=c;TMPro.TextMeshProUGUI l=Label(text,rect,font,19f);l.alignment=TMPro.TextAlignmentOptions.Center;b.onClick.AddListener(()=>clicked());return b;}
 private void BuildSettings(SettingsOption option)
 {
  // Options without a slider get no mixer UI.
  Slider originalSlider=option.GetComponentInChildren<Slider>(true);if(originalSlider==null)return;
  TMPro.TMP_FontAsset font=option.GetComponentInChildren<TMPro.TextMeshProUGUI>(true)?.font??TMPro.TMP_Settings.defaultFontAsset;
  Button button=Button("[ МИКШЕР ЗВУКА ]",originalSlider.transform.parent,font,()=>{});uiRoots.Add(button.gameObject);
  RectTransform buttonRect=(RectTransform)button.transform,sliderRect=(RectTransform)originalSlider.transform;
  buttonRect.anchorMin=sliderRect.anchorMin;buttonRect.anchorMax=sliderRect.anchorMax;buttonRect.pivot=sliderRect.pivot;
  buttonRect.anchoredPosition=sliderRect.anchoredPosition;buttonRect.sizeDelta=sliderRect.sizeDelta;
  // Copying the slider's rect can give a very short button, so any height under 36 is raised to
  // 42.
  if(buttonRect.rect.height<36f)buttonRect.sizeDelta=new Vector2(buttonRect.sizeDelta.x,42f);
  button.transform.SetAsLastSibling();
  // Without a parent canvas there is nowhere to put the modal, so the button just created is
  // destroyed and the build stops.
  Canvas canvas=option.GetComponentInParent<Canvas>();if(canvas==null){Destroy(button.gameObject);return;}
  // Dividing by the canvas scale keeps the text at about 20 screen pixels. For example, a scale
  // factor of 2 gives a font size of 10. The 0.1 floor keeps a zero scale from producing a
  // division by zero.
  canvas=canvas.rootCanvas;button.GetComponentInChildren<TMPro.TextMeshProUGUI>().fontSize=20f/Mathf.Max(.1f,canvas.scaleFactor);
  // The height is at least the original slider's height and at least 30 screen pixels after
  // scaling.
  buttonRect.sizeDelta=new Vector2(buttonRect.sizeDelta.x,Mathf.Max(sliderRect.rect.height,30f/Mathf.Max(.1f,canvas.scaleFactor)));

  RectTransform modal=Rect("SoundMixerModal",canvas.transform,Vector2.zero,Vector2.one,Vector2.zero,Vector2.zero);
  // EnsureSettings skips any option under a MixerOwnedUI, so nothing inside the modal can start
  // another build.
  modal.gameObject.AddComponent<MixerOwnedUI>();
  modal.gameObject.SetActive(false);uiRoots.Add(modal.gameObject);
  // Detaching makes the modal a root object. Its own Canvas then becomes a root canvas, so its
  // overlay mode and high sorting order take effect instead of following the game canvas's
  // settings.
  modal.SetParent(null,false);
  modal.localScale=Vector3.one;
  Canvas modalCanvas=modal.gameObject.AddComponent<Canvas>();
  modalCanvas.renderMode=RenderMode.ScreenSpaceOverlay;
  modalCanvas.sortingOrder=32760;
  modalCanvas.pixelPerfect=true;
  modal.gameObject.AddComponent<GraphicRaycaster>();
  modal.gameObject.AddComponent<Image>().color=new Color(0,0,0,.65f);
  MixerModalGuard guard=modal.gameObject.AddComponent<MixerModalGuard>();guard.Root=canvas.transform;
  // The panel is capped at 800 by 660, or at 90% of the screen width and 85% of its height. For
  // example, on a 1280x720 screen it is 800 wide and 612 tall.
  RectTransform panel=Rect("LCM_AudioSettings",modal,new Vector2(.5f,.5f),new Vector2(.5f,.5f),Vector2.zero,Vector2.zero);panel.sizeDelta=new Vector2(Mathf.Min(800f,Screen.width*.9f),Mathf.Min(660f,Screen.height*.85f));
  panel.localScale=Vector3.one;
  uiRoots.Add(panel.gameObject);panel.gameObject.AddComponent<Image>().color=new Color(.025f,.02f,.015f,.995f);
  TMPro.TextMeshProUGUI title=Label("ЗВУК / МИКШЕР",panel,font,22f);
  title.rectTransform.anchorMin=new Vector2(0,1);title.rectTransform.anchorMax=new Vector2(.48f,1f);title.rectTransform.offsetMin=new Vector2(24,-58);title.rectTransform.offsetMax=new Vector2(-24,-12);
  // The variable is declared before the button is assigned, so the click lambda can reach the
  // button it belongs to and update its label.
  Button voiceToggle=null;
  voiceToggle=Button("Голос мёртвых: "+(cleanDeadVoice.Value?"чистый":"обычный"),panel,font,()=>{cleanDeadVoice.Value=!cleanDeadVoice.Value;voiceToggle.GetComponentInChildren<TMPro.TextMeshProUGUI>().text="Голос мёртвых: "+(cleanDeadVoice.Value?"чистый":"обычный");ApplyGains();});
  RectTransform voiceRect=(RectTransform)voiceToggle.transform;
  voiceRect.anchorMin=new Vector2(.48f,1f);voiceRect.anchorMax=Vector2.one;voiceRect.offsetMin=new Vector2(0,-52);voiceRect.offsetMax=new Vector2(-20,-14);
  voiceToggle.GetComponentInChildren<TMPro.TextMeshProUGUI>(true).fontSize=17f;
  // The back button hides the modal and saves immediately, without waiting for the delayed save.
  Button close=Button("НАЗАД",panel,font,()=>{modal.gameObject.SetActive(false);SaveLevels();});RectTransform closeRect=(RectTransform)close.transform;closeRect.anchorMin=Vector2.zero;closeRect.anchorMax=new Vector2(.45f,0);closeRect.offsetMin=new Vector2(20,14);closeRect.offsetMax=new Vector2(0,56);
  // Reset sets every group gain back to 1 but leaves the master volume alone. Its save is deferred
  // through ApplyGains.
  RectTransform reset=(RectTransform)Button("СБРОС ГРУПП",panel,font,()=>{foreach(ConfigEntry<float> gain in gains)gain.Value=1f;ApplyGains();modal.gameObject.SetActive(false);}).transform;reset.anchorMin=new Vector2(.5f,0);reset.anchorMax=new Vector2(1,0);reset.offsetMin=new Vector2(0,14);reset.offsetMax=new Vector2(-20,56);
  RectTransform viewport=Rect("Viewport",panel,Vector2.zero,Vector2.one,new Vector2(20,72),new Vector2(-20,-66));viewport.gameObject.AddComponent<Image>().color=new Color(.08f,.055f,.025f);viewport.gameObject.AddComponent<RectMask2D>();
  ScrollRect scroll=viewport.gameObject.AddComponent<ScrollRect>();scroll.horizontal=false;scroll.movementType=ScrollRect.MovementType.Clamped;scroll.scrollSensitivity=32;scroll.viewport=viewport;
  // There is one row of 56 units per group plus one for master. With 11 keys, the content is 12 ×
  // 56 = 672 tall.
  RectTransform content=Rect("Content",viewport,new Vector2(0,1),Vector2.one,Vector2.zero,Vector2.zero);content.pivot=new Vector2(.5f,1f);content.sizeDelta=new Vector2(0, (Keys.Length+1)*56);scroll.content=content;
  List<Slider> sliders=new();List<TMPro.TextMeshProUGUI> values=new();
  // Row -1 is the master volume and rows 0–10 are the groups, so entry i in sliders and values
  // belongs to row i-1.
  for(int row=-1;row<Keys.Length;row++)
  {
   // Row r spans from -(r+2)*56 to -(r+1)*56 below the top. For example, the master row (-1) spans
   // 0 to -56.
   int group=row;RectTransform rowRect=Rect("Row",content,new Vector2(0,1),Vector2.one,new Vector2(16,-(row+2)*56),new Vector2(-16,-(row+1)*56));
   TMPro.TextMeshProUGUI name=Label(group<0?"Общая громкость":Labels[group],rowRect,font,20f);name.rectTransform.offsetMin=new Vector2(0,27);name.rectTransform.offsetMax=new Vector2(-75,-3);
   TMPro.TextMeshProUGUI value=Label("100%",rowRect,font,18f);value.alignment=TMPro.TextAlignmentOptions.TopRight;value.rectTransform.offsetMin=new Vector2(0,27);value.rectTransform.offsetMax=new Vector2(0,-3);
   // Cloning the game's slider copies its look. The copied SettingsOption and EventTrigger
   // components are destroyed, and onValueChanged is replaced, so the clone no longer drives the
   // game's own setting.
   Slider slider=UnityEngine.Object.Instantiate(originalSlider,rowRect);slider.name="GroupVolume";slider.transform.localScale=Vector3.one;
   foreach(SettingsOption copiedOption in slider.GetComponentsInChildren<SettingsOption>(true))UnityEngine.Object.DestroyImmediate(copiedOption);
   foreach(EventTrigger copiedEventTrigger in slider.GetComponentsInChildren<EventTrigger>(true))UnityEngine.Object.DestroyImmediate(copiedEventTrigger);
   // The Voice group (0) goes up to 2.5, matching its config range. Master and the other groups
   // stop at 1.
   slider.onValueChanged=new Slider.SliderEvent();slider.minValue=0;slider.maxValue=group==0?2.5f:1;slider.wholeNumbers=false;
   RectTransform sr=(RectTransform)slider.transform;sr.anchorMin=Vector2.zero;sr.anchorMax=Vector2.one;sr.offsetMin=new Vector2(8,6);sr.offsetMax=new Vector2(-8,-28);
   // Master writes to both the live and unsaved game settings and to AudioListener.volume, and
   // sets masterDirty so that SaveLevels stores the preferences. If there is no settings instance,
   // only the percentage label changes.
   slider.onValueChanged.AddListener(v=>{value.text=Mathf.RoundToInt(v*100)+"%";if(group<0){IngamePlayerSettings settings=IngamePlayerSettings.Instance;if(settings!=null){settings.settings.masterVolume=v;settings.unsavedSettings.masterVolume=v;AudioListener.volume=v;masterDirty=true;ApplyGains();}}else{gains[group].Value=v;ApplyGains();}});
   sliders.Add(slider);values.Add(value);
  }
  // Opening the modal fills slider 0 from the master volume, using AudioListener.volume when no
  // settings instance exists, and fills slider i from gains[i-1]. SetValueWithoutNotify keeps the
  // listeners from firing. The modal is then brought to the front, the back button gets focus, and
  // the list scrolls to the top.
  button.onClick.RemoveAllListeners();button.onClick.AddListener(()=>{for(int i=0;i<sliders.Count;i++){float v=i==0?(IngamePlayerSettings.Instance!=null?IngamePlayerSettings.Instance.settings.masterVolume:AudioListener.volume):gains[i-1].Value;sliders[i].SetValueWithoutNotify(v);values[i].text=Mathf.RoundToInt(v*100)+"%";}modal.SetAsLastSibling();modal.gameObject.SetActive(true);guard.Focus(close);scroll.verticalNormalizedPosition=1;});
  // The marker stores the entry button and the modal on the option. EnsureSettings returns early
  // while both exist, which stops duplicate builds.
  button.gameObject.AddComponent<CloseMixerOnDisable>().Panel=modal.gameObject;MixerMarker marker=option.GetComponent<MixerMarker>()??option.gameObject.AddComponent<MixerMarker>();marker.Entry=button.gameObject;marker.Panel=modal.gameObject;
  modal.gameObject.SetActive(false);
 }
}
