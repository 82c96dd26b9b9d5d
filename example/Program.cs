// The host's part: lays out a small main menu as the game would, loads the plug-in as BepInEx does, runs
// a few seconds of frames, shows the settings, prints each source's volume and quits.
using LethalSoundMixer;
using UnityEngine;
using UnityEngine.UI;

GameObject menu = new("MenuManager"), buttons = new("MenuButtons");
buttons.transform.SetParent(menu.transform);
MenuManager manager = menu.AddComponent<MenuManager>();
manager.menuButtons = buttons;
// The same AudioClip object goes into menuMusic and MenuAudio.clip below, because the plug-in
// treats MenuAudio as menu music only while its clip is that very object; with any other clip its
// own volume comes back.
manager.menuMusic = new AudioClip { name = "MenuTheme" };
manager.MenuAudio = Source("MenuAudio", menu.transform, .8f);
manager.MenuAudio.clip = manager.menuMusic;
GameObject ship = new("HangarShip");
Source("ShipHum", ship.transform, .5f);
Source("Footsteps", ship.transform, .7f);
Source("Terminal", ship.transform, .6f).gameObject.AddComponent<Terminal>();
Source("Boombox", ship.transform, 1f).gameObject.AddComponent<GrabbableObject>();
// Rain and Crickets get a null parent, so they stay at the scene root rather than under the ship.
Source("Rain", null, .4f);
Source("Crickets", null, .3f);

GameObject canvas = new("Canvas", typeof(RectTransform), typeof(Canvas)), page = new("SettingsPanel", typeof(RectTransform));
page.transform.SetParent(canvas.transform);
// The option carries a RectTransform, a SettingsOption and a Slider on one GameObject; its
// sizeDelta below is 200 by 30 with zero anchors, so its rect is exactly 200 by 30 whatever the
// parent's size.
GameObject master = new("MasterVolume", typeof(RectTransform), typeof(SettingsOption), typeof(Slider));
master.transform.SetParent(page.transform);
((RectTransform)master.transform).sizeDelta = new Vector2(200f, 30f);
new GameObject("Label", typeof(RectTransform), typeof(TMPro.TextMeshProUGUI)).transform.SetParent(master.transform);
new GameObject("IngamePlayerSettings").AddComponent<IngamePlayerSettings>();

// The plug-in is added only after the scene is laid out; in this engine its Awake and OnEnable run
// inside AddComponent, so they already see the menu, the sources and the settings page.
new GameObject("BepInEx_Manager").AddComponent<Plugin>();
// 180 frames of 1/60 s give three seconds of unscaled time.
for (int frame = 0; frame < 180; frame++) Engine.Frame(1f / 60f);
master.GetComponent<SettingsOption>().SetValueToMatchSettings();
Engine.Frame(1f / 60f);
// FindObjectsInactive.Include also lists sources on inactive GameObjects; each volume is printed
// with up to three decimals.
foreach (AudioSource source in Object.FindObjectsByType<AudioSource>(FindObjectsInactive.Include, FindObjectsSortMode.None))
    System.Console.WriteLine($"{source.name}: {source.volume:0.###}");
Application.Quit();

static AudioSource Source(string name, Transform parent, float volume)
{
    GameObject o = new(name);
    o.transform.SetParent(parent);
    AudioSource source = o.AddComponent<AudioSource>();
    source.volume = volume;
    return source;
}
