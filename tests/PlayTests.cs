/*
 * End-to-end scenarios start a game with Game.Play or Game.Start and drive it with Game.Run
 * command strings such as tap, touch, tilt, set, select and wait. They then check scene names,
 * open panels, HUD labels, camera pose, PlayerPrefs and the steering values on TouchSteering.
 * Several tests first clear PlayerPrefs and seed one value, so the run begins from just that
 * setting. Touch coordinates are pixels on a 1280 by 720 screen, as the scaling in the wheel test
 * shows. Vectors are compared as their ToString text, so differences below the printed precision
 * don't fail a check.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests
{
    /// <summary>
    /// GameObject.Find only returns active objects and gives null otherwise, so a null here means a
    /// HUD element is hidden or gone.
    /// </summary>
    static GameObject Find(string name)
    {
        return GameObject.Find(name);
    }

    [Fact]
    public void LevelLoadsThroughTheLoadingSceneShowsItsNumberSpawnsTheMapAndTimesWithTheModesBonus()
    {
        Game.Start();
        // Goes from the menu into fun mode and level 1; 1.9 s later the loading scene is still up,
        // and 0.2 s after that level01 has loaded.
        Game.Run("set GameManager.selectedMode fun", "tap GUIController.EnterChooseMode", "select Level01", "tap GUIController.SelectLevel", "wait 1.9");
        Assert.Equal("loading", Application.loadedLevelName);
        Game.Run("wait 0.2");
        Assert.Equal("level01", Application.loadedLevelName);
        Assert.Equal("LEVEL 01", GUIController.instance.bigLevel.text);
        Assert.True(Find("bigLevelBox") != null && Find("map(Clone)") != null);
        // 2.4 s after the load the level banner has gone and the clock reads 00:02, so it shows
        // whole seconds.
        Game.Run("wait 2.4");
        Assert.Null(Find("bigLevelBox"));
        Assert.Equal("00:02 SEC", Find("timerMesh").GetComponent<UILabel>().text);

        // Fun mode adds 30 s to the 60 s target: 80 s keeps three stars, 90 s drops one.
        Game.Run("set Timer.guiTime 80", "wait 0.03");
        Assert.Equal(3, Timer.instance.score);
        Game.Run("set Timer.guiTime 90", "wait 0.03");
        Assert.Equal(2, Timer.instance.score);
    }

    [Fact]
    public void ButtonsAndPedalsSteerGasBrakeAndShiftByTouch()
    {
        Game.Play();
        TouchSteering steering = TouchSteering.instance;
        Assert.True(Find("forward") != null && Find("reverse") == null);
        // Finger 0 at x 1152 (0.9 of the width) works the gas and finger 1 at x 320 (0.25) steers,
        // giving about 0.3 steer with the brake at zero.
        Game.Run("touch 0 1152 144 Began", "touch 1 320 144 Began", "wait 0.1");
        Assert.True(steering.gasValue > 0.3f && steering.breakValue == 0f);
        Assert.InRange(steering.steerValue, 0.29f, 0.31f);
        // Dragging the steering finger left to x 128 brings steering back to about zero.
        Game.Run("touch 1 128 144 Moved", "wait 0.1");
        Assert.InRange(steering.steerValue, -0.01f, 0.01f);

        // Lifting the steering finger and sliding the gas finger to x 960 pulls the handbrake.
        Game.Run("touch 1 128 144 Ended", "touch 0 960 144 Moved", "wait 0.03");
        Assert.True(steering.handbrake);
        // A new touch at x 768 changes gear, swapping the forward button for reverse.
        Game.Run("touch 0 768 144 Began", "wait 0.1");
        Assert.True(Find("reverse") != null && Find("forward") == null);
        // In reverse the same pedal spot at x 1152 reads as brake, and gas drops to zero.
        Game.Run("touch 0 1152 144 Moved", "wait 0.03");
        Assert.True(steering.breakValue > 0f && steering.gasValue == 0f);
    }

    [Fact]
    public void WheelTurnsWithAFingerDraggedRoundItAndReturnsWhenReleased()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefsX.SetBool("WheelSteering", true);
        Game.Play(keepProgress: true);
        // Wheel mode removes the turn buttons.
        Assert.Null(Find("turnLeft"));

        // A quarter turn anticlockwise round the wheel's centre at (0.2, 0.3) of the screen.
        for (int step = 0; step <= 9; step++)
        {
            // The wheel's centre is pixel (256, 216); step 0 touches (384, 216) and step 9, at 90
            // degrees, touches (256, 288), where the release touch later ends.
            float angle = step * 10f * Mathf.Deg2Rad;
            Game.Run(string.Format("touch 0 {0} {1} {2}", (0.2f + 0.1f * (float)System.Math.Cos(angle)) * 1280f, (0.3f + 0.1f * (float)System.Math.Sin(angle)) * 720f, step == 0 ? "Began" : "Moved"), "wait 0.03");
        }
        // An anticlockwise drag gives negative steering and rotates the wheel graphic.
        Assert.True(TouchSteering.instance.steerValue < -0.05f);
        Assert.NotEqual(0f, TouchSteering.instance.steeringWheel.localRotation.y);
        // One second after release, steering is back to exactly zero.
        Game.Run("touch 0 256 288 Ended", "wait 1");
        Assert.Equal(0f, TouchSteering.instance.steerValue);
    }

    [Fact]
    public void TiltSteersAndMovesTheBrakeAcross()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefsX.SetBool("TiltSteering", true);
        Game.Play(keepProgress: true);
        // Tilt mode shows neither turn buttons nor a wheel; ?? returns whichever of the two is
        // found.
        Assert.Null(Find("turnLeft") ?? Find("steeringWheel"));
        // A tilt of 0.5 gives full steer 1 and -0.1 gives about -0.4, which fits four times the
        // tilt capped at 1.
        Game.Run("tilt 0.5", "wait 1");
        Assert.Equal(1f, TouchSteering.instance.steerValue);
        Game.Run("tilt -0.1", "wait 1");
        Assert.InRange(TouchSteering.instance.steerValue, -0.41f, -0.39f);
        // A left-side touch at x 128 pulls the handbrake in tilt mode.
        Game.Run("touch 0 128 144 Began", "wait 0.03");
        Assert.True(TouchSteering.instance.handbrake);
    }

    [Fact]
    public void LeftHandedPlacementMirrorsTheHud()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefsX.SetBool("RightHanded", false);
        Game.Play(keepProgress: true);
        // The layout is mirrored: x 128 now gives gas and x 960 steers to the negative side.
        Game.Run("touch 0 128 144 Began", "touch 1 960 144 Began", "wait 0.03");
        Assert.True(TouchSteering.instance.gasValue > 0f);
        Assert.True(TouchSteering.instance.steerValue < 0f);
    }

    [Fact]
    public void CameraFollowsTurnsWhileHeldAndSwitchesViews()
    {
        Game.Play();
        Transform camera = Camera.main.transform;
        Assert.Equal(new Vector3(0f, 3f, -6f).ToString(), camera.position.ToString());
        // Holding turn-left for 1 s builds a camera angle of about 90 degrees, and after release
        // the camera settles close to it.
        Game.Run("tap TouchSteering.TurnCameraLeft true", "wait 1", "tap TouchSteering.TurnCameraLeft false", "wait 1");
        Assert.InRange(TouchSteering.instance.cameraRotation, 89f, 91f);
        Assert.InRange(camera.eulerAngles.y, 80f, 91f);
        Game.Run("tap TouchSteering.TurnCameraAuto", "wait 3");
        // LerpAngle with t = 1 returns the signed shortest angle from 0, so a yaw of 359 reads as
        // -1 and the auto view passes from either side of straight ahead.
        Assert.InRange(Mathf.LerpAngle(0f, camera.eulerAngles.y, 1f), -1f, 1f);

        Game.Run("tap TouchSteering.TopCamera", "wait 0.03");
        // The top view looks straight down.
        Assert.Equal("(0.00, -1.00, 0.00)", camera.forward.ToString());
        Game.Run("tap TouchSteering.CarFrontCamera", "wait 0.03");
        // The front view sits at (0, 1, 2) looking along +z.
        Assert.Equal("(0.00, 1.00, 2.00) (0.00, 0.00, 1.00)", camera.position + " " + camera.forward);

        // After a loss the camera stays where it is and keeps looking at the car.
        Game.Run("tap TouchSteering.TurnCameraAuto", "wait 3", "tap GameManager.GameOver false");
        Vector3 place = camera.position;
        // Moving the car 5 units along x checks that the camera turns toward it without moving.
        CarMain.instance.currentCar.transform.position = new Vector3(5f, 0f, 0f);
        Game.Run("wait 0.1");
        Assert.Equal(place.ToString(), camera.position.ToString());
        Assert.Equal((new Vector3(5f, 0f, 0f) - place).normalized.ToString(), camera.forward.ToString());
    }

    [Fact]
    public void PauseStopsTimeAndHidesTheControlsUntilResume()
    {
        Game.Play();
        Game.Run("tap GUIController.Pause", "wait 1");
        // guiTime is taken while paused, and it must have grown once Resume has run for 0.5 s.
        float time = Timer.instance.guiTime;
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("panelPause", Game.Panels());
        // The pause content has slid to x 0 within the 1 s wait, even though timeScale is 0.
        Assert.Equal(0f, GUIController.instance.panelPause.transform.FindChild("Content").localPosition.x);
        // Pausing also hides the gas pedal and mutes the car's audio, and Resume undoes both.
        Assert.True(Find("gasPedal") == null && CarMain.instance.currentCar.GetComponent<AudioSource>().mute);
        Game.Run("tap GUIController.Resume", "wait 0.5");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("panelGame", Game.Panels());
        Assert.True(Find("gasPedal") != null && !CarMain.instance.currentCar.GetComponent<AudioSource>().mute);
        Assert.True(Timer.instance.guiTime > time);
    }

    [Fact]
    public void WinSavesTheResultShowsTheSummaryAndGoesOn()
    {
        StringWriter log = Game.Play();
        // 119.6 s shows as 01:59 below, so shown times are cut to whole seconds and not rounded.
        Game.Run("set Timer.guiTime 119.6", "wait 0.03", "tap GameManager.GameOver true", "wait 1");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("panelSummary", Game.Panels());
        // Winning level 0 stores one star for car 0 and unlocks level 1 in the saved array.
        Assert.Equal(1, GameManager.instance.levelStars[0][0]);
        Assert.Equal(1, PlayerPrefsX.GetIntArray("LevelsUnlockedCar0", 0, 10)[1]);
        GUIController gui = GUIController.instance;
        Assert.Equal(GameManager.instance.levelScores[0][0].ToString(), gui.summaryScore.text);
        Assert.Equal("01:59 01:59 01:00", gui.summaryTime.text + " " + gui.summaryBestTime.text + " " + gui.summaryTargetTime.text);
        Assert.Equal(new[] { true, false, false }, gui.summaryStars.Select(s => s.enabled));
        // The log returned by Game.Play must record a request for the GamePass ad.
        Assert.Contains("Ad: GamePass", log.ToString());

        // A three-star retry shows all three stars again.
        Game.Run("tap GUIController.Retry", "wait 2.1");
        // Raising level 0's target to 150 s makes 75.4 s worth three stars, and the best time
        // drops to 01:15 because it beats 01:59.
        GameManager.instance.targetTimes[0] = 150f;
        Game.Run("set Timer.guiTime 75.4", "wait 0.03", "tap GameManager.GameOver true");
        Assert.Equal(new[] { true, true, true }, gui.summaryStars.Select(s => s.enabled));
        Assert.Equal("01:15 01:15 02:30", gui.summaryTime.text + " " + gui.summaryBestTime.text + " " + gui.summaryTargetTime.text);

        // Next level loads level02, and the main menu reopens on the ride choice panel.
        Game.Run("tap GUIController.NextLevel", "wait 2.1");
        Assert.Equal("level02", Application.loadedLevelName);
        Game.Run("tap GUIController.LoadMainMenu", "wait 2.1");
        Assert.Equal("menu", Application.loadedLevelName);
        Assert.Equal("panelChooseRide", Game.Panels());
    }

    [Fact]
    public void LossShowsTheFailSplashThenTheFailedSummary()
    {
        PlayerPrefs.DeleteAll();
        // Seeding a best time of 119.6 s for level 0 gives the failed summary its 01:59.
        PlayerPrefsX.SetFloatArray("LevelTimesCar0", new[] { 119.6f, 0, 0, 0, 0, 0, 0, 0, 0, 0 });
        StringWriter log = Game.Play(keepProgress: true);
        // 1.9 s after a loss the fail splash plays, the car is frozen and the GameOver ad is
        // logged; 0.2 s later the failed summary appears with time stopped.
        Game.Run("tap GameManager.GameOver false", "wait 1.9");
        Assert.Equal("fail", GUIController.instance.failSplash.GetComponent<Animator>().state);
        Assert.Equal("failSplash", Game.Panels());
        Assert.Equal(RigidbodyConstraints.FreezeAll, CarMain.instance.currentCar.rigidbody.constraints);
        Assert.Contains("Ad: GameOver", log.ToString());
        Game.Run("wait 0.2");
        Assert.Equal("panelSummaryFailed", Game.Panels());
        Assert.Equal(0f, Time.timeScale);
        GUIController gui = GUIController.instance;
        Assert.Equal("MISSION 1 01:59 01:00", gui.summaryFailedLevelNumber.text + " " + gui.summaryFailedBestTime.text + " " + gui.summaryFailedTargetTime.text);
    }

    [Fact]
    public void CrashContinueResumesAtOnceInBabyModeAndWhenBought()
    {
        // Baby mode has unlimited protections, so continuing skips the continue panel, revives the
        // car and zeroes its velocity.
        Game.Play(mode: GameManager.GameModes.baby);
        CarMain.instance.currentCar.dead = true;
        CarMain.instance.currentCar.rigidbody.velocity = Vector3.one;
        Game.Run("tap GUIController.ShowContinue");
        Assert.Equal("unlimited", GUIController.instance.protectionsFromGameModeLabel.text);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("panelGame", Game.Panels());
        Assert.False(CarMain.instance.currentCar.dead);
        Assert.Equal(Vector3.zero.ToString(), CarMain.instance.currentCar.rigidbody.velocity.ToString());

        Game.Play();
        // With no mode argument, a bought protection also resumes play straight away.
        Game.Run("set GameManager.crashProtectionBought true", "tap GUIController.ShowContinue");
        Assert.Equal("panelGame", Game.Panels());
    }

    [Fact]
    public void CrashContinueSpendsOneOfTheModesProtectionsSavedPerMode()
    {
        // Fun mode starts with 15 protections; spending one saves 14 under the fun key only, and
        // the kids key still returns the default 20 passed to GetInt.
        Game.Play(mode: GameManager.GameModes.fun);
        Game.Run("tap GUIController.ShowContinue");
        Assert.Equal("15", GUIController.instance.protectionsFromGameModeLabel.text);
        Assert.Equal("panelContinue", Game.Panels());
        Assert.Equal(0f, Time.timeScale);
        Game.Run("tap GUIController.UseContinue");
        Assert.Equal("panelGame", Game.Panels());
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(14, PlayerPrefs.GetInt("ProtectionFromModefun"));
        Assert.Equal(20, PlayerPrefs.GetInt("ProtectionFromModekids", 20));
    }

    [Fact]
    public void CrashWithNoProtectionLeftOffersAVideoThatCreditsOneAndClosingItEndsTheRun()
    {
        // The mode used with no argument has no protections, so the video offer comes first;
        // watching it credits one, and spending it stores 0.
        Game.Play();
        Game.Run("tap GUIController.ShowContinue");
        Assert.Equal("panelVideoAddProtection", Game.Panels());
        Game.Run("tap GUIController.PlayVideo");
        Assert.Equal("panelContinue", Game.Panels());
        Assert.Equal("1", GUIController.instance.protectionsFromGameModeLabel.text);
        Game.Run("tap GUIController.UseContinue");
        Assert.Equal("panelGame", Game.Panels());
        Assert.Equal(0, PlayerPrefs.GetInt("ProtectionFromModenormal", -1));

        // With none left, closing either the buy panel or the video panel ends the run in the
        // failed summary.
        Game.Run("tap GUIController.ShowContinue", "tap GUIController.CloseBuyProtections");
        Assert.Equal("panelSummaryFailed", Game.Panels());
        Game.Run("tap GUIController.ShowContinue", "tap GUIController.CloseVideoPanels", "wait 2.1");
        Assert.Equal("panelSummaryFailed", Game.Panels());
    }

    [Fact]
    public void ProgressBarAndWorldRankShowTheirValues()
    {
        Game.Play();
        GUIController gui = GUIController.instance;
        // 0.756 fills the bar to exactly 0.756 but the label shows 75%, so the percentage is
        // truncated, and 3.2 prints with two decimals.
        Game.Run("tap GUIController.UpdateProgressBar 0.756 3.2 true");
        Assert.True(gui.progressBar.activeSelf && gui.parkingEngineWarning.enabled);
        Assert.Equal(0.756f, gui.progressBarValue.fillAmount);
        Assert.Equal("75% Speed: 3.20 km/h ( max 5km/h )", gui.parkingAcc.text + " " + gui.parkingSpeedLabel.text);
        // The third argument switches the engine warning.
        Game.Run("tap GUIController.UpdateProgressBar 1 0 false");
        Assert.False(gui.parkingEngineWarning.enabled);
        Game.Run("tap GUIController.DisableProgressBar");
        Assert.False(gui.progressBar.activeSelf);
        // The rank goes to both world-rank labels.
        Game.Run("tap GUIController.UpdateRank 12");
        Assert.Equal(new[] { "12", "12" }, gui.worldRanks.Select(label => label.text));
    }
}
