/*
 * Game rules are checked directly on a bare GameManager, Timer and GameSettings built on new
 * GameObjects after Game.Start(host: false). Manager gives each test a GameManager with ten target
 * times, so level 0 has a 60 s target and the last index is 9. The tests check that settings
 * persist between instances, that saved results only improve, that a mode unlock lands in its own
 * slot, and where the timer's star boundaries fall.
 */
using UnityEngine;
using Xunit;

public class RuleTests
{
    /// <summary>
    /// Targets come in pairs rising by 10 s from 60 to 100, one per level index.
    /// </summary>
    static GameManager Manager()
    {
        Game.Start(host: false);
        GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.targetTimes = new float[] { 60, 60, 70, 70, 80, 80, 90, 90, 100, 100 };
        return manager;
    }

    [Fact]
    public void SettingsStartFromDefaultsAndReadBackWhatWasChanged()
    {
        Game.Start(host: false);
        GameSettings settings = new GameSettings();
        settings.Init();
        Assert.True(settings.buttonSteering && settings.rightHanded && settings.crashProtectionFirst);
        Assert.False(settings.wheelSteering || settings.tiltSteering || settings.muteFX || settings.muteMusic);
        Assert.Equal(5, settings.sensitivity);

        // Changes on one instance must show in a new one after Init, so each setter saves its
        // value; turning tilt on also turns button steering off.
        settings.tiltSteering = true;
        settings.rightHanded = false;
        settings.sensitivity = 8;
        GameSettings next = new GameSettings();
        next.Init();
        Assert.True(next.tiltSteering);
        Assert.False(next.buttonSteering || next.rightHanded);
        Assert.Equal(8, next.sensitivity);
    }

    [Fact]
    public void WonLevelUnlocksTheNextAndKeepsTheBestResults()
    {
        GameManager manager = Manager();
        Timer timer = new GameObject("Timer").AddComponent<Timer>();
        timer.score = 2;
        timer.guiTime = 40f;
        // Two stars at 40 s on level 0 score 1920 and unlock only level 1.
        manager.SaveWonLevel(timer);
        Assert.Equal(1, manager.levelsUnlocked[0][1]);
        Assert.Equal(0, manager.levelsUnlocked[0][2]);
        Assert.Equal(new[] { 2, 1920, 40 }, new[] { manager.levelStars[0][0], manager.levelScores[0][0], (int)manager.levelTimes[0][0] });

        // Fewer stars and a lower score never replace the saved ones; a faster time does.
        timer.score = 1;
        // One star at 30 s: stars and score stay at 2 and 1920 while the time falls to 30.
        timer.guiTime = 30f;
        manager.SaveWonLevel(timer);
        Assert.Equal(new[] { 2, 1920, 30 }, new[] { manager.levelStars[0][0], manager.levelScores[0][0], (int)manager.levelTimes[0][0] });
        // Three stars at 50 s raise stars to 3 and score to 2850, but the slower time leaves 30;
        // both new values are also written to PlayerPrefs.
        timer.score = 3;
        timer.guiTime = 50f;
        manager.SaveWonLevel(timer);
        Assert.Equal(new[] { 3, 2850, 30 }, new[] { manager.levelStars[0][0], manager.levelScores[0][0], (int)manager.levelTimes[0][0] });
        Assert.Equal(new[] { 3, 2850 }, new[] { PlayerPrefsX.GetIntArray("LevelStarsCar0", 0, 10)[0], PlayerPrefsX.GetIntArray("LevelScoresCar0", 0, 10)[0] });

        // The last level has no next one to unlock.
        manager.currentLevel = 9;
        // Saving level 9 still records its stars, taken from the timer's score of 3.
        manager.SaveWonLevel(timer);
        Assert.Equal(3, manager.levelStars[0][9]);
    }

    [Fact]
    public void ModesUnlockInTheirOwnSlotsAndNormalIsAlwaysOpen()
    {
        GameManager manager = Manager();
        Assert.True(manager.IsModeUnlocked(GameManager.GameModes.normal));
        // Only the middle of the three unlock flags is set by unlocking kids.
        manager.UnlockMode(GameManager.GameModes.kids);
        Assert.Equal(new[] { false, true, false }, manager.modesUnlocked);
        Assert.True(manager.IsModeUnlocked(GameManager.GameModes.kids));
        Assert.False(manager.IsModeUnlocked(GameManager.GameModes.baby) || manager.IsModeUnlocked(GameManager.GameModes.fun));
    }

    [Fact]
    public void TimerDropsStarsAtTheTargetPlusTheModesBonus()
    {
        GameManager manager = Manager();
        // With the fun bonus on a 60 s target, the table's boundaries are 90 s for the third star,
        // 135 s for the second and 180 s for the last.
        manager.selectedMode = GameManager.GameModes.fun;
        Timer timer = new GameObject("Timer").AddComponent<Timer>();
        timer.timerMesh = new GameObject("label").AddComponent<UILabel>();
        // The label and star sprites are attached by hand because the checks below read their text
        // and enabled state.
        timer.star1 = new GameObject("star1").AddComponent<UISprite>();
        timer.star2 = new GameObject("star2").AddComponent<UISprite>();
        timer.star3 = new GameObject("star3").AddComponent<UISprite>();
        timer.Reset();
        Engine.Frame(0f);

        float[] times = { 89.9f, 90f, 134.9f, 135f, 180f };
        int[] scores = { 3, 2, 2, 1, 0 };
        for (int i = 0; i < times.Length; i++)
        {
            timer.guiTime = times[i];
            Engine.Frame(0f);
            Assert.Equal(scores[i], timer.score);
            // Stars light from the first up, so a score of n enables exactly the first n sprites.
            Assert.Equal(new[] { scores[i] > 0, scores[i] > 1, scores[i] > 2 }, new[] { timer.star1.enabled, timer.star2.enabled, timer.star3.enabled });
        }
        // The label shows the last time set, 180 s.
        Assert.Equal("03:00 SEC", timer.timerMesh.text);
        // Reset brings the score back to a full three stars.
        timer.Reset();
        Assert.Equal(3, timer.score);
    }
}
