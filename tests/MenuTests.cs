/*
 * Drives the menu scene through Game.Run's text commands and checks which panels are up, saved
 * progress, settings and the store's answers. Every test goes through Game.Start, which resets the
 * engine. Tests that seed PlayerPrefs first clear them and then pass keepProgress, so the seeded
 * arrays survive the start. A later Start with keepProgress acts as a relaunch, showing what was
 * written to PlayerPrefs and read back.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void StartLoadsProgressPlaysMusicSlidesInChooseRideAndTurnsTheCars()
    {
        PlayerPrefs.DeleteAll();
        // Car 0 has levels 1 to 3 unlocked, so index 2 in levelsUnlocked[0] is level 3 and must
        // read 1 after loading.
        PlayerPrefsX.SetIntArray("LevelsUnlockedCar0", new[] { 1, 1, 1, 0, 0, 0, 0, 0, 0, 0 });
        PlayerPrefsX.SetBool("MuteFX", true);
        StringWriter log = Game.Start(keepProgress: true);
        Assert.Equal(1, GameManager.instance.levelsUnlocked[0][2]);
        Assert.True(GameManager.instance.settings.muteFX);
        AudioSource music = GameManager.instance.GetComponent<AudioSource>();
        Assert.True(music.isPlaying && music.loop && !music.mute);
        Assert.Equal("panelChooseRide", Game.Panels());
        Transform content = GUIController.instance.panelChooseRide.transform.FindChild("Content");
        // Just after the start the Content panel is still partway along its slide. One second
        // later its x must have reached exactly 0.
        Assert.InRange(content.localPosition.x, 1f, 1279f);
        Game.Run("wait 1");
        Assert.Equal(0f, content.localPosition.x);
        Assert.InRange(GameObject.Find("car0").transform.localRotation.eulerAngles.y, 95f, 105f);
        Assert.Contains("Ad: MainMenu", log.ToString());
    }

    [Fact]
    public void MenuButtonsSwitchPanelsAndReturnToTheLastMenu()
    {
        Game.Start();
        string[] steps =
        {
            "EnterChooseMode", "panelLevels", "BackFromLevels", "panelChooseRide", "EnterSteerSetting", "panelSteerSetting",
            "EnterShop", "panelShop", "LeaveShop", "panelChooseRide", "EnterSettings", "panelSettings", "LeaveSettings", "panelChooseRide",
        };
        // steps holds pairs: a GUIController method to tap at an even index, then the panel names
        // expected after it at the next index.
        for (int i = 0; i < steps.Length; i += 2)
        {
            Game.Run("tap GUIController." + steps[i]);
            Assert.Equal(steps[i + 1], Game.Panels());
        }

        // While the car unlock panel is up, Shop and Settings are ignored.
        GUIController.instance.panelVideoUnlockCars.SetActive(true);
        Game.Run("tap GUIController.EnterShop", "tap GUIController.EnterSettings");
        Assert.Equal("panelChooseRide panelVideoUnlockCars", Game.Panels());
    }

    [Fact]
    public void LevelsPanelShowsEachLevelsLockScoreAndStarsForTheSelectedCar()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefsX.SetIntArray("LevelsUnlockedCar1", new[] { 1, 1, 0, 0, 0, 0, 0, 0, 0, 0 });
        PlayerPrefsX.SetIntArray("LevelStarsCar1", new[] { 3, 1, 0, 0, 0, 0, 0, 0, 0, 0 });
        PlayerPrefsX.SetIntArray("LevelScoresCar1", new[] { 2880, 900, 0, 0, 0, 0, 0, 0, 0, 0 });
        Game.Start(keepProgress: true);
        Game.Run("set GameManager.selectedCar 1", "tap GUIController.EnterChooseMode");

        // Car 1's seeded arrays unlock levels 1 and 2, so only level 3 shows its lock. Level 2 has
        // one star, so only its first star sprite is enabled.
        Assert.Equal(new[] { false, false, true }, new[] { 1, 2, 3 }.Select(level => Game.LevelButton(level, "Lock").gameObject.activeSelf));
        Assert.Equal("2880 900", Game.LevelButton(1, "Label - score").GetComponent<UILabel>().text + " " + Game.LevelButton(2, "Label - score").GetComponent<UILabel>().text);
        Assert.Equal(new[] { true, false, false }, Game.LevelButton(2, "Stars").Cast<Transform>().Select(star => star.GetComponent<UISprite>().enabled));
    }

    [Fact]
    public void LockedLevelIsOfferedThroughTheStoreWhichAnswersUnpaid()
    {
        StringWriter log = Game.Start();
        // Start wiped progress here, so Level02 is locked. After half a second the scene is still
        // menu, because the store reports the purchase as not paid.
        Game.Run("tap GUIController.EnterChooseMode", "select Level02", "tap GUIController.SelectLevel", "wait 0.5");
        Assert.Equal("menu", Application.loadedLevelName);
        Assert.Contains("Store: unlockLevel not paid", log.ToString());
        // rewardValue 1 for Level02 matches index 1, which levelsUnlocked uses for level 2 in the
        // check below.
        Assert.Equal(1, GUIController.instance.rewardValue);
        Assert.True(Game.LevelButton(2, "Lock").gameObject.activeSelf);
        Assert.Equal(0, GameManager.instance.levelsUnlocked[0][1]);
    }

    [Fact]
    public void LockedNextLevelIsOfferedThroughTheStore()
    {
        StringWriter log = Game.Play();
        // Losing level 1 and tapping NextLevel with level 2 still locked keeps level01 loaded and
        // sets up a LEVEL reward for index 1.
        Game.Run("tap GameManager.GameOver false", "wait 2.1", "tap GUIController.NextLevel", "wait 0.5");
        Assert.Equal("level01", Application.loadedLevelName);
        Assert.Contains("Store: unlockLevel not paid", log.ToString());
        Assert.Equal(GUIController.RewardType.LEVEL, GUIController.instance.currentRewardType);
        Assert.Equal(1, GUIController.instance.rewardValue);
    }

    [Fact]
    public void UnlocksAreKeptFromOneStartToTheNext()
    {
        Game.Start();
        // UnlockLevel 3 writes index 3 for the selected car only. Car 1's entry stays 0.
        Game.Run("tap GameManager.UnlockLevel 3", "tap GameManager.UnlockMode fun");
        Assert.Equal(1, GameManager.instance.levelsUnlocked[0][3]);
        Assert.Equal(0, GameManager.instance.levelsUnlocked[1][3]);
        Game.Start(keepProgress: true);
        Assert.Equal(1, GameManager.instance.levelsUnlocked[0][3]);
        Assert.True(GameManager.instance.IsModeUnlocked(GameManager.GameModes.fun));

        // A car unlocked stays unlocked, and its lock is taken away in the menu.
        Game.Run("tap GameManager.UnlockAstronaut 1");
        Game.Start(keepProgress: true);
        // Three astronaut entries: entry 0 reads true without an unlock call, entry 1 from
        // UnlockAstronaut, and entry 2 stays false.
        Assert.Equal(new[] { true, true, false }, GameManager.instance.unlockedAstronauts);
        Game.Run("tap GUIController.SetUnlockCar 1");
        Assert.True(GameObject.Find("lock1") == null && GameObject.Find("lock2") != null);

        Game.Run("tap GameManager.UnlockAllLevels", "tap GameManager.UnlockAllAstronauts");
        Game.Start(keepProgress: true);
        Assert.All(GameManager.instance.levelsUnlocked, car => Assert.All(car, level => Assert.Equal(1, level)));
        Assert.All(GameManager.instance.unlockedAstronauts, Assert.True);
    }

    [Fact]
    public void SettingsAreKeptAndTheMusicToggleAndSensitivityButtonsChangeThem()
    {
        Game.Start();
        // The assertions rely on the presses reaching the limits. Six ups end on a saved 10, and
        // ten downs end on 1.
        for (int press = 0; press < 6; press++)
        {
            Game.Run("tap GUIController.SensitivityUp");
        }
        Assert.Equal(10, PlayerPrefs.GetInt("Sensitivity"));
        for (int press = 0; press < 10; press++)
        {
            Game.Run("tap GUIController.SensitivityDown");
        }
        Assert.Equal(1, GameManager.instance.settings.sensitivity);
        // muteMusic is written straight to the field. After MusicToggle the AudioSource is muted,
        // and the setting still reads muted after a relaunch.
        GameManager.instance.settings.muteMusic = true;
        Game.Run("tap GameManager.MusicToggle");
        Assert.True(GameManager.instance.GetComponent<AudioSource>().mute);
        Game.Start(keepProgress: true);
        Assert.True(GameManager.instance.settings.muteMusic);
        Assert.True(GameManager.instance.GetComponent<AudioSource>().mute);
    }

    [Fact]
    public void RestorePurchasesRestoresNothingKeyRWipesSavedProgressAndRemoveAdsStoresWhatIsSet()
    {
        StringWriter log = Game.Start();
        Game.Run("tap GUIController.RestorePruchases", "tap GameManager.UnlockLevel 2");
        Assert.Contains("Store: no purchases to restore", log.ToString());
        Assert.True(PlayerPrefs.HasKey("LevelsUnlockedCar0"));
        // After R and a short wait the saved key is gone, yet the in-memory array still holds the
        // unlock of level 3 made before.
        Game.Run("key R", "wait 0.03");
        Assert.False(PlayerPrefs.HasKey("LevelsUnlockedCar0"));
        Assert.Equal(1, GameManager.instance.levelsUnlocked[0][2]);

        GameManager.instance.removeAds = true;
        GameManager.instance.removeAds = false;
        // GetBool is given true as its default, so this passes only if "RemoveAds" was stored as
        // false by the second assignment.
        Assert.False(GameManager.instance.removeAds || PlayerPrefsX.GetBool("RemoveAds", true));
    }
}
