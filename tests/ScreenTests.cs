using System.IO;
using System.Linq;
using LethalSoundMixer;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public sealed class ScreenTests : PluginTest
{
    /// <summary>
    /// SingleOrDefault gives null when no button has the name and throws when two do, so a
    /// duplicated entry fails the test.
    /// </summary>
    static Button Find(Transform root, string name) => root.GetComponentsInChildren<Button>(true).SingleOrDefault(b => b.name == name);
    static string Text(Component button) => button.GetComponentInChildren<TextMeshProUGUI>(true).text;

    [Fact]
    public void MenuMusicButtonMutesTheMusicWhileMenuButtonsShow()
    {
        MenuManager menu = Make("MenuManager").AddComponent<MenuManager>();
        menu.isInitScene = true;
        menu.menuButtons = Make("MenuButtons");
        menu.MenuAudio = Source("MenuAudio", volume: .8f);
        menu.MenuAudio.clip = menu.menuMusic = new AudioClip();
        // While isInitScene is true no overlay may appear; it must appear within one frame after
        // the flag turns false.
        Frames(.1f);
        Assert.DoesNotContain(All<Canvas>(), c => c.name == "SoundMixer.MusicButton");
        menu.isInitScene = false;
        Frames(.1f);
        Canvas overlay = Assert.Single(All<Canvas>(), c => c.name == "SoundMixer.MusicButton");
        Button button = Assert.Single(overlay.GetComponentsInChildren<Button>(true));
        RectTransform rect = (RectTransform)button.transform;
        Assert.Equal((1f, 0f, 230f, 44f), (rect.anchorMin.x, rect.anchorMin.y, rect.sizeDelta.x, rect.sizeDelta.y));
        GameObject cross = button.GetComponentsInChildren<Transform>(true).Single(t => t.name == "Cross").gameObject;
        Assert.Equal(("МУЗЫКА: ВКЛ", false), (Text(button), cross.activeSelf));
        button.onClick.Invoke();
        Frames(.1f);
        Assert.Equal(("МУЗЫКА: ВЫКЛ", true, 0f), (Text(button), cross.activeSelf, menu.MenuAudio.volume));
        // With another clip playing, the mute no longer holds and after about a second the source
        // is back at its own 0.8, so muting applies only while menuMusic plays.
        menu.MenuAudio.clip = new AudioClip();
        Frames(1.1f);
        Assert.Equal(.8f, menu.MenuAudio.volume);
        menu.MenuAudio.clip = menu.menuMusic;
        // Hiding menuButtons hides the overlay within about a second; showing them again brings it
        // back within a frame, with the music still muted.
        menu.menuButtons.SetActive(false);
        Frames(1.1f);
        Assert.False(overlay.gameObject.activeSelf);
        menu.menuButtons.SetActive(true);
        Frames(.1f);
        Assert.Equal((true, 0f), (overlay.gameObject.activeSelf, menu.MenuAudio.volume));
        // Unmuting with the Music level at 0.5 gives 0.8 × 0.5 = 0.4, so the level scales the
        // source's own volume.
        Level("Music").Value = .5f;
        button.onClick.Invoke();
        Frames(.1f);
        Assert.Equal(("МУЗЫКА: ВКЛ", .4f), (Text(button), menu.MenuAudio.volume));
    }

    /// <summary>A settings canvas with its page, the master volume option and another option.</summary>
    static SettingsOption Settings(out GameObject page, out SettingsOption other)
    {
        Make("IngamePlayerSettings").AddComponent<IngamePlayerSettings>();
        page = Make("SettingsPage", Make("Canvas", null, typeof(RectTransform), typeof(Canvas)).transform, typeof(RectTransform));
        other = Make("LookSens", page.transform, typeof(RectTransform), typeof(SettingsOption), typeof(Slider)).GetComponent<SettingsOption>();
        other.optionType = SettingsOptionType.LookSens;
        SettingsOption master = Make("MasterVolume", page.transform, typeof(RectTransform), typeof(SettingsOption), typeof(Slider)).GetComponent<SettingsOption>();
        Make("Label", master.transform, typeof(RectTransform), typeof(TextMeshProUGUI));
        return master;
    }
    /// <summary>
    /// The open modal is the one MixerOwnedUI whose GameObject is active; Single fails if none or
    /// several are.
    /// </summary>
    static GameObject Modal() => All<MixerOwnedUI>().Single(m => m.gameObject.activeSelf).gameObject;

    [Fact]
    public void MixerScreenOpensSetsLevelsAndResets()
    {
        SettingsOption master = Settings(out GameObject page, out SettingsOption other);
        EventSystem events = Make("EventSystem").AddComponent<EventSystem>();
        // Voice is set above 1 before the screen opens, so its slider must read the stored level;
        // its range reaches 2.5 where Music's stops at 1.
        Level("Voice").Value = 2f;
        master.SetValueToMatchSettings();
        other.SetValueToMatchSettings();
        Find(page.transform, "[ МИКШЕР ЗВУКА ]").onClick.Invoke();
        Transform modal = Modal().transform;
        Slider[] sliders = modal.GetComponentsInChildren<Slider>();
        // The first three sliders give the row order, master volume, then voice chat, then music
        // and radio; each label is the first text under the slider's parent.
        Assert.Equal("Общая громкость Голосовой чат Музыка и радио", string.Join(" ", sliders.Take(3).Select(s => s.transform.parent.GetComponentInChildren<TextMeshProUGUI>().text)));
        Assert.Equal((12, 2f, 2.5f, 1f), (sliders.Length, sliders[1].value, sliders[1].maxValue, sliders[2].maxValue));
        Assert.Equal("НАЗАД", events.currentSelectedGameObject.name);
        // Moving the selection to an object outside the open modal is undone within one frame.
        events.SetSelectedGameObject(master.gameObject);
        Frames(.1f);
        Assert.Equal("НАЗАД", events.currentSelectedGameObject.name);
        sliders[2].value = .25f;
        // The master slider writes straight into unsavedSettings.masterVolume and
        // AudioListener.volume, and a group's value text shows its level as a percentage, 0.25 as
        // 25%.
        sliders[0].value = .3f;
        Assert.Equal((.25f, "25%", .3f, .3f), (Level("Music").Value, sliders[2].transform.parent.GetComponentsInChildren<TextMeshProUGUI>()[1].text, IngamePlayerSettings.Instance.unsavedSettings.masterVolume, AudioListener.volume));
        Button toggle = modal.GetComponentsInChildren<Button>().Single(b => b.name.StartsWith("Голос"));
        toggle.onClick.Invoke();
        Assert.Equal((false, "Голос мёртвых: обычный"), (Setting("Voice", "CleanDeadPlayers").Value, Text(toggle)));
        // Reset puts every group back to 1 and closes the modal, but the master volume stays at
        // 0.3.
        Find(modal, "СБРОС ГРУПП").onClick.Invoke();
        Assert.Equal((false, 1f, 1f, .3f), (modal.gameObject.activeSelf, Level("Music").Value, Level("Voice").Value, IngamePlayerSettings.Instance.settings.masterVolume));
        Find(page.transform, "[ МИКШЕР ЗВУКА ]").onClick.Invoke();
        // Hiding the settings page also closes a modal opened from it.
        page.SetActive(false);
        Assert.False(modal.gameObject.activeSelf);
    }

    [Fact]
    public void MixerScreenIsBuiltOnceRebuiltWhenDestroyedAndNotOnHiddenPages()
    {
        SettingsOption master = Settings(out GameObject page, out _);
        master.SetValueToMatchSettings();
        master.SetValueToMatchSettings();
        // Two calls build a single entry button; once it is destroyed, the next call builds it
        // again.
        Button entry = Assert.Single(page.GetComponentsInChildren<Button>(), b => b.name == "[ МИКШЕР ЗВУКА ]");
        Object.Destroy(entry.gameObject);
        master.SetValueToMatchSettings();
        Button rebuilt = Assert.Single(page.GetComponentsInChildren<Button>(), b => b.name == "[ МИКШЕР ЗВУКА ]");
        MixerMarker marker = master.GetComponent<MixerMarker>();
        // Destroying the marker's Panel makes the next call rebuild, after which Entry is a new
        // object rather than the button rebuilt before.
        Object.Destroy(marker.Panel);
        master.SetValueToMatchSettings();
        Assert.True(marker.Panel != null && marker.Entry != rebuilt.gameObject);

        SettingsOption hidden = Settings(out GameObject hiddenPage, out _);
        hiddenPage.SetActive(false);
        // On a page hidden before any call, six seconds of frames create no objects and leave no
        // MixerMarker.
        int objects = All<Transform>().Length;
        Frames(6.1f);
        Assert.Equal(objects, All<Transform>().Length);
        Assert.Null(hidden.GetComponent<MixerMarker>());
    }

    [Fact]
    public void ChangesAreSavedHalfASecondAfterTheLastAndPrefsOnlyForMaster()
    {
        SettingsOption master = Settings(out GameObject page, out _);
        Frames(1);
        master.SetValueToMatchSettings();
        Find(page.transform, "[ МИКШЕР ЗВУКА ]").onClick.Invoke();
        Slider[] sliders = Modal().GetComponentsInChildren<Slider>();
        // The file is deleted so that its reappearance shows a save took place.
        File.Delete(ConfigFile);
        sliders[2].value = .5f;
        // Changes come at 0 s and 0.3 s; at 0.6 s, 0.3 s after the last, nothing is written yet,
        // and by 0.9 s the file holds 0.25, so the half-second wait restarts with each change.
        Frames(.3f);
        sliders[2].value = .25f;
        Frames(.3f);
        Assert.False(File.Exists(ConfigFile));
        Frames(.3f);
        Assert.Contains("Music = 0.25", File.ReadAllText(ConfigFile));
        File.Delete(ConfigFile);
        // With nothing changed, a further second of frames writes nothing.
        Frames(1);
        Assert.False(File.Exists(ConfigFile));
        Assert.Null(IngamePlayerSettings.Instance.prefs);
        sliders[0].value = .3f;
        // No frame runs here: by the time НАЗАД has closed the screen, prefs holds the master
        // volume and the config file has been written again.
        Find(Modal().transform, "НАЗАД").onClick.Invoke();
        Assert.Equal(.3f, IngamePlayerSettings.Instance.prefs.masterVolume);
        Assert.True(File.Exists(ConfigFile));
    }
}
