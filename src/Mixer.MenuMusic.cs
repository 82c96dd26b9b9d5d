/*
 * Handles muting of the main-menu music. Each menu tick records the current menu and builds a
 * screen-corner toggle button the first time. It then refreshes the button's label and shows the
 * button only while the menu's buttons are visible. SourceLevel gives zero for the menu music
 * source while it is muted, and otherwise the configured group gain. The toggle marks gains dirty
 * so that saving happens later.
 */
using BepInEx.Configuration;
using UnityEngine;
using UnityEngine.UI;
namespace LethalSoundMixer;
public sealed partial class Mixer
{
 private ConfigEntry<bool> menuMusicMuted;private GameObject musicButtonRoot;private MenuManager musicMenu;
 /// <summary>
 /// The source must be the menu's audio source and must currently hold the menu music clip, so any
 /// other clip played through that source keeps its normal group gain.
 /// </summary>
 private bool IsMenuMusic(AudioSource source)=>musicMenu!=null&&source==musicMenu.MenuAudio&&source.clip==musicMenu.menuMusic;
 private float SourceLevel(AudioSource source,int category)=>menuMusicMuted.Value&&musicMenu!=null&&IsMenuMusic(source)?0f:gains[category].Value;
 internal bool MenuMuted=>menuMusicMuted!=null&&menuMusicMuted.Value;
 private void MenuMusicTick(MenuManager menu)
 {
  // The init scene's menu is ignored, so neither musicMenu nor the button is set up there.
  if(menu==null||menu.isInitScene)return;
  musicMenu=menu;
  if(musicButtonRoot==null)
  {
   musicButtonRoot=new GameObject("SoundMixer.MusicButton",typeof(RectTransform),typeof(Canvas),typeof(GraphicRaycaster));
   Canvas canvas=musicButtonRoot.GetComponent<Canvas>();canvas.renderMode=RenderMode.ScreenSpaceOverlay;canvas.sortingOrder=500;uiRoots.Add(musicButtonRoot);
   // The font is borrowed from any text inside the menu, with TextMeshPro's default font as the
   // fallback.
   TMPro.TMP_FontAsset font=menu.GetComponentInChildren<TMPro.TextMeshProUGUI>(true)?.font??TMPro.TMP_Settings.defaultFontAsset;
   Component button=Button("",musicButtonRoot.transform,font,()=>{menuMusicMuted.Value=!menuMusicMuted.Value;ApplyGains();});
   RectTransform rect=(RectTransform)button.transform;rect.anchorMax=rect.anchorMin=new Vector2(1f,0f);rect.pivot=new Vector2(1f,0f);rect.anchoredPosition=new Vector2(-24f,28f);rect.sizeDelta=new Vector2(230f,44f);
   button.gameObject.AddComponent<MusicButtonIcon>().Owner=this;
  }
  // The label is rewritten on every tick, so it follows the config value even when that value is
  // changed elsewhere.
  TMPro.TextMeshProUGUI label=musicButtonRoot.GetComponentInChildren<TMPro.TextMeshProUGUI>(true);label.text=menuMusicMuted.Value?"МУЗЫКА: ВЫКЛ":"МУЗЫКА: ВКЛ";label.rectTransform.offsetMin=new Vector2(48f,0f);label.fontSize=19f;
  // The button's visibility follows the menu's main button group on every tick.
  musicButtonRoot.SetActive(menu.menuButtons!=null&&menu.menuButtons.activeInHierarchy);
 }
}
