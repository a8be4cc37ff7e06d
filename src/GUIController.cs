/*
 * Drives the game's NGUI menu and in-game panels from one instance that survives scene loads. Most
 * screen changes call DisableAll, activate one panel and slide its Content child in from the
 * right. currentMenu records the panel that Shop and Settings go back to. Scene changes go through
 * Loader.levelToLoad and the "loading" scene: 0 from the main-menu and multiplayer exits, and
 * level index plus one for a mission. Level locks, scores and stars, crash protections and
 * unlocked cars are read from and written to GameManager. A rewarded video starts with
 * ShowVideoPanel setting currentRewardType and rewardValue, and RVAdCredited later applies that
 * reward through RewardVideos.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GUIController : SingletonBehaviour<GUIController>
{
    public UIRoot uiRoot;

    public GameObject loadingScreenSprite;
    public GameObject failSplash;

    public GameObject panelChooseRide;
    public GameObject panelChooseMode;
    public GameObject panelLevels;
    public GameObject panelSettings;
    public GameObject panelPause;
    public GameObject panelSummary;
	public GameObject panelSummaryFailed;
    public GameObject panelGame;
    public GameObject panelShop;
    public GameObject panelUnlockLevel;
    public GameObject panelAdNotAvailable;
    public GameObject panelContinue;
    public GameObject panelSteerSetting;
    public GameObject panelVideoUnlockCars;
    public GameObject panelVideoAddProtection;
    public GameObject panelVideoUnlockLevels;

    /// <summary>
    /// ShowVideoPanel sets this, and RewardVideos and CloseVideoPanels read it. rewardValue holds
    /// the level index, car index or protection count that the pending reward applies to.
    /// </summary>
    public RewardType currentRewardType;
    public int rewardValue;

    /// <summary>
    /// The panel that LeaveShop and LeaveSettings reactivate. It is set on entering choose-ride,
    /// levels, pause or a summary, but not on entering shop or settings, so leaving those returns
    /// to the screen that opened them.
    /// </summary>
    private GameObject currentMenu;

    [HideInInspector]
    public bool multiplayerGame = false;

    public UILabel smallLevel;
    public UILabel bigLevel;
    public UILabel summaryLevelNumber;
    public UILabel summaryBestTime;
    public UILabel summaryTime;
    public UILabel summaryTargetTime;
    public UILabel summaryScore;
    public UISprite[] summaryStars;
    public UILabel summaryFailedBestTime;
    public UILabel summaryFailedTargetTime;
    public UILabel summaryFailedLevelNumber;
    public UILabel protectionsFromGameModeLabel;
    public UILabel[] worldRanks;

    public Transform levelGrid;
    [HideInInspector]
    public Timer timer;

    /// <summary>
    /// Remembers whether the "ad not available" panel was opened from the protection offer, so
    /// CloseVideoNotAvailable knows which panel to reopen.
    /// </summary>
    private bool adForContinue;

    public GameObject progressBar;
    public UISprite progressBarValue;
    public UILabel parkingSpeedLabel;
    public UILabel parkingEngineWarning;
    public UILabel parkingAcc;

    public enum RewardType
    {
        CAR,
        PROTECTIONS,
        LEVEL
    }
	
    /// <summary>
    /// Holds references into one level button under levelGrid, gathered once in Start.
    /// </summary>
    class Level
    {
        public GameObject parent;
        public GameObject lockSprite;
        public UILabel score;
        public List<UISprite> stars = new List<UISprite>();
    }

    /// <summary>
    /// Sorted by object name, so position i lines up with index i of the per-car levelsUnlocked,
    /// levelScores and levelStars arrays.
    /// </summary>
    List<Level> levels = new List<Level>();

    static bool menuCreated = false;
    /// <summary>
    /// The static flag keeps the first controller alive across scene loads and registers it as the
    /// instance. Any copy that arrives with a later scene is destroyed at once, so its Start never
    /// runs.
    /// </summary>
    void Awake()
    {
        if (!menuCreated)
        {
            menuCreated = true;
            DontDestroyOnLoad(gameObject);
            _instance = this;
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {
        // Every panel starts hidden, and exactly one is then opened below, depending on whether
        // play is already under way.
        DisableAll();
        failSplash.SetActive(false);

        foreach (Transform i in levelGrid)
        {
            Level levelItem = new Level();
            levelItem.parent = i.gameObject;
            // Each level button keeps its score label, lock and star sprites under its second
            // child, found by these exact names.
            levelItem.score = i.GetChild(1).FindChild("Label - score").GetComponent<UILabel>();
            levelItem.lockSprite = i.GetChild(1).FindChild("Lock").gameObject;
            foreach (Transform j in i.GetChild(1).FindChild("Stars"))
            {
                levelItem.stars.Add(j.GetComponent<UISprite>());
            }

            // Star sprites are ordered by name, so that PrepareLevelSelection can light the first
            // N of them in order.
            levelItem.stars.Sort((x, y) => string.Compare(x.name, y.name));

            levels.Add(levelItem);
        }

        levels.Sort((x, y) => string.Compare(x.parent.name, y.parent.name));

        // When this controller is created inside a gameplay scene, it goes straight to the in-game
        // HUD instead of the menu.
        if (GameManager.instance.inGame)
        {
            panelGame.SetActive(true);
            DisableProgressBar();
            ShowLevel();
            timer = Timer.instance;
        }
        else
        {
            EnterChooseRide();
        }
    }

    void DisableAll()
    {
        panelChooseMode.SetActive(false);
        panelChooseRide.SetActive(false);
        panelLevels.SetActive(false);
        panelSettings.SetActive(false);
        panelPause.SetActive(false);
        panelSummary.SetActive(false);
		panelSummaryFailed.SetActive(false);
        panelGame.SetActive(false);
        panelShop.SetActive(false);
        panelUnlockLevel.SetActive(false);
        panelAdNotAvailable.SetActive(false);
        panelContinue.SetActive(false);
        panelSteerSetting.SetActive(false);
        panelVideoAddProtection.SetActive(false);
        panelVideoUnlockCars.SetActive(false);
    }

    /// <summary>
    /// Places the panel's Content child one screen width to the right, converted to UI units by
    /// pixelSizeAdjustment, and then lets the coroutine slide it back to the origin.
    /// </summary>
    void AnimateShow(GameObject panel)
    {
        Transform content = panel.transform.FindChild("Content");
        content.localPosition = new Vector3(Screen.width * uiRoot.pixelSizeAdjustment, 0f, 0f);
        StartCoroutine(AnimateShow(content));
    }

    IEnumerator AnimateShow(Transform panel)
    {
        float time = 0;
        Vector3 refVel = Vector3.zero;
        // The loop uses RealTime.deltaTime, so the slide still moves while Time.timeScale is 0, as
        // it is on the continue and failed-summary screens. It runs for about one second of real
        // time.
        while (time <= 1f)
        {
            panel.localPosition = Vector3.SmoothDamp(panel.localPosition, Vector3.zero, ref refVel, 0.15f, float.PositiveInfinity, RealTime.deltaTime);
            time += RealTime.deltaTime;
            yield return 0;
        }
        // SmoothDamp only approaches the target, so the final position is set exactly once the
        // time is up.
        panel.localPosition = Vector3.zero;
    }

    public void EnterChooseMode()
    {
        // The mode screen is skipped, and this goes directly to level selection.
        EnterLevels();
    }

    public void EnterChooseRide()
    {
        DisableAll();
        panelChooseRide.SetActive(true);
        AnimateShow(panelChooseRide);
        currentMenu = panelChooseRide;
        AdsManager.instance.ShowAd(AdsManager.AdPlacement.MainMenu);
    }

    public void EnterSteerSetting()
    {
        DisableAll();
        panelSteerSetting.SetActive(true);
        AnimateShow(panelSteerSetting);
    }

    public void EnterShop()
    {
        // While the unlock-cars video panel is open, this button does nothing.
        if (GUIController.instance.panelVideoUnlockCars.activeSelf)
        {
            return;
        }

        DisableAll();
        panelShop.SetActive(true);
        AnimateShow(panelShop);
    }

    public void LeaveShop()
    {
        // Only the shop panel is hidden before currentMenu is reactivated, unlike LeaveSettings,
        // which clears every panel first.
        panelShop.SetActive(false);
        currentMenu.SetActive(true);
        AnimateShow(currentMenu);
    }

    public void EnterSettings()
    {
        if (GUIController.instance.panelVideoUnlockCars.activeSelf)
        {
            return;
        }

        DisableAll();
        panelSettings.SetActive(true);
        AnimateShow(panelSettings);
    }

    public void LeaveSettings()
    {
        DisableAll();
        currentMenu.SetActive(true);
        AnimateShow(currentMenu);
    }

    public void EnterLevels()
    {
        DisableAll();
        PrepareLevelSelection();
        panelLevels.SetActive(true);
        currentMenu = panelLevels;
        AnimateShow(panelLevels);
        AdsManager.instance.ShowAd(AdsManager.AdPlacement.MainMenu);
    }

    /// <summary>
    /// Inside a game, returns to pause if play hasn't ended, otherwise to the win or fail summary.
    /// Outside a game, returns to ride selection and clears the multiplayer flag.
    /// </summary>
    public void BackFromLevels()
    {
        DisableAll();
        if (GameManager.instance.inGame)
        {
            if (!GameManager.instance.gameEnded)
            {
                currentMenu = panelPause;
                panelPause.SetActive(true);
                AnimateShow(panelPause);
            }
            else
            {
                if (GameManager.instance.win)
                {
                    currentMenu = panelSummary;
                    panelSummary.SetActive(true);
                    AnimateShow(panelSummary);
                }
                else
                {
                    currentMenu = panelSummaryFailed;
                    panelSummaryFailed.SetActive(true);
                    AnimateShow(panelSummaryFailed);
                }
            }
        }
        else
        {
            if (multiplayerGame)
            {
                EnterChooseRide();
                multiplayerGame = false;
            }
            else
            {
                EnterChooseRide();
            }
        }
    }

    public void SelectLevel()
    {
        // The level button that was just clicked is read from NGUI's selected object and looked up
        // by reference in levels.
        GameObject current = UICamera.selectedObject;
        int index = levels.IndexOf(levels.FirstOrDefault(i => i.parent == current));
        if (GameManager.instance.levelsUnlocked[GameManager.instance.selectedCar][index] == 1)
        {
            GameManager.instance.currentLevel = index;
            // Scene indices are offset by one from level indices, so level 0 loads scene 1.
            Loader.levelToLoad = index + 1;
            Instantiate(loadingScreenSprite, new Vector3(.5f, .5f, 0f), Quaternion.identity);
            // In a multiplayer game the loading screen is spawned, but no scene load is started
            // here.
            if (!multiplayerGame)
            {
                DisableAll();
                panelLevels.SetActive(false);
                Application.LoadLevel("loading");
            }
        }
        else
        {
            // A locked level opens the unlock offer for that index instead of loading.
            ShowUnlockLevel(index);
        }
    }

    /// <summary>
    /// Moves to the following level, or replays the current one on the last level. With levels = 10
    /// and currentLevel = 9, nextLevel stays 9 and scene 10 is loaded again.
    /// </summary>
    public void NextLevel()
    {
        int nextLevel = 0;
        if (GameManager.instance.currentLevel < GameManager.instance.levels - 1)
        {
            nextLevel = GameManager.instance.currentLevel + 1;
        }
        else
        {
            nextLevel = GameManager.instance.currentLevel;
        }

        if (GameManager.instance.levelsUnlocked[GameManager.instance.selectedCar][nextLevel] == 1)
        {
            GameManager.instance.currentLevel = nextLevel;
            Loader.levelToLoad = nextLevel + 1;
            DisableAll();
            Application.LoadLevel("loading");
        }
        else
        {
            ShowUnlockLevel(nextLevel);
        }
    }

    void ShowUnlockLevel(int level)
    {
        // The reward type is set first. The level index is stored afterwards so that RewardVideos
        // unlocks this level once the video is credited.
        ShowVideoPanel(RewardType.LEVEL);
        rewardValue = level;
    }

    public void CloseUnlockLevel()
    {
        panelUnlockLevel.SetActive(false);
        EnterLevels();
    }

    /// <summary>
    /// Refreshes every level button for the currently selected car. A locked level only gets its
    /// lock shown, and its score and stars keep whatever was last set.
    /// </summary>
    public void PrepareLevelSelection()
    {
        for (int i = 0; i < levels.Count; i++)
        {
            if (GameManager.instance.levelsUnlocked[GameManager.instance.selectedCar][i] == 1)
            {
                levels[i].lockSprite.SetActive(false);
                levels[i].score.text = GameManager.instance.levelScores[GameManager.instance.selectedCar][i].ToString();
                for (int j = 0; j < levels[i].stars.Count; j++)
                {
                    // A star is lit when its index is below the earned count. With 2 stars earned
                    // and three sprites, sprites 0 and 1 show and sprite 2 is hidden.
                    if (GameManager.instance.levelStars[GameManager.instance.selectedCar][i] > j)
                    {
                        levels[i].stars[j].enabled = true;
                    }
                    else
                    {
                        levels[i].stars[j].enabled = false;
                    }
                }
            }
            else
            {
                levels[i].lockSprite.SetActive(true);
            }
        }
    }

    public void Pause()
    {
        GameManager.instance.Pause();
        currentMenu = panelPause;
        // The HUD and the pause panel are swapped, and Resume swaps them back.
        panelGame.SetActive(false);
        panelPause.SetActive(true);
        AnimateShow(panelPause);
    }

    public void Resume()
    {
        GameManager.instance.Resume();
        panelPause.SetActive(false);
        panelGame.SetActive(true);
    }

    public void EndMultiplayerGame()
    {
        multiplayerGame = false;
        DisableAll();
        Loader.levelToLoad = 0;
        Application.LoadLevel("loading");
    }

    /// <summary>
    /// In a multiplayer game this button does nothing.
    /// </summary>
    public void LoadMainMenu()
    {
        if (!multiplayerGame)
        {
            DisableAll();
            Loader.levelToLoad = 0;
            Application.LoadLevel("loading");
        }
    }

    public void Retry()
    {
        // Restarting is blocked only during a multiplayer game in progress. Otherwise the current
        // level's scene (index plus one) is reloaded.
        if (GameManager.instance.inGame && multiplayerGame)
        {
            return;
        }
        DisableAll();
        Loader.levelToLoad = GameManager.instance.currentLevel + 1;
        Application.LoadLevel("loading");
    }

    public void GameOver(bool win)
    {
        DisableAll();
        // In a multiplayer game, every panel is cleared and no summary is shown.
        if (!multiplayerGame)
        {
            if (win)
            {
                panelSummary.SetActive(true);
                currentMenu = panelSummary;
                // The summary reads the stored per-car score and best time for this level, so
                // GameManager is expected to have saved them before calling this.
                summaryScore.text = GameManager.instance.levelScores[GameManager.instance.selectedCar][GameManager.instance.currentLevel].ToString();
                summaryBestTime.text = string.Format("{0:00}:{1:00}", (int)GameManager.instance.levelTimes[GameManager.instance.selectedCar][GameManager.instance.currentLevel] / 60, (int)GameManager.instance.levelTimes[GameManager.instance.selectedCar][GameManager.instance.currentLevel] % 60);
                // Times show whole minutes and whole seconds, as the Timer does: 119.6 s gives "01:59".
                summaryTime.text = string.Format("{0:00}:{1:00}", (int)Timer.instance.guiTime / 60, (int)Timer.instance.guiTime % 60);
                summaryTargetTime.text = string.Format("{0:00}:{1:00}", (int)GameManager.instance.targetTimes[GameManager.instance.currentLevel] / 60, (int)GameManager.instance.targetTimes[GameManager.instance.currentLevel] % 60);
                summaryLevelNumber.text = "MISSION " + (GameManager.instance.currentLevel + 1);
                // Each star shows when its index is below the earned count; with score 2 and three
                // sprites only the third is hidden.
                for (int i = 0; i < summaryStars.Length; i++)
                {
                    summaryStars[i].enabled = i < Timer.instance.score;
                }
                AnimateShow(panelSummary);
                AdsManager.instance.ShowAd(AdsManager.AdPlacement.GamePass);
            }
            else
            {
                // Time runs at normal speed again so the fail animation plays and the Invoke
                // below, which counts scaled time, can fire.
                Time.timeScale = 1f;
                failSplash.SetActive(true);
                failSplash.GetComponent<Animator>().Play("fail");
                // After 2 seconds, DelayedFailed replaces the splash with the failed summary.
                Invoke("DelayedFailed", 2f);
                AdsManager.instance.ShowAd(AdsManager.AdPlacement.GameOver);
            }
        }
    }

    void DelayedFailed()
    {
        failSplash.SetActive(false);
        // Time is frozen behind the failed summary, and AnimateShow still slides in because it
        // runs on real time.
        Time.timeScale = 0f;
        currentMenu = panelSummaryFailed;
        // A best time of 75.4 s is truncated to 75, giving 75 / 60 = 1 and 75 % 60 = 15, shown as
        // "01:15".
        summaryFailedBestTime.text = string.Format("{0:00}:{1:00}", (int)GameManager.instance.levelTimes[GameManager.instance.selectedCar][GameManager.instance.currentLevel] / 60, (int)GameManager.instance.levelTimes[GameManager.instance.selectedCar][GameManager.instance.currentLevel] % 60);
        summaryFailedTargetTime.text = string.Format("{0:00}:{1:00}", (int)GameManager.instance.targetTimes[GameManager.instance.currentLevel] / 60, (int)GameManager.instance.targetTimes[GameManager.instance.currentLevel] % 60);
        summaryFailedLevelNumber.text = "MISSION " + (GameManager.instance.currentLevel + 1);
        panelSummaryFailed.SetActive(true);
        AnimateShow(panelSummaryFailed);
    }

    void ShowLevel()
    {
		bigLevel.transform.parent.gameObject.SetActive(true);
        // Levels are numbered from one and padded to two digits, so currentLevel 2 shows "LEVEL
        // 03".
        smallLevel.text = "LEVEL " + (GameManager.instance.currentLevel + 1).ToString("00");
        bigLevel.text = "LEVEL " + (GameManager.instance.currentLevel + 1).ToString("00");
        // The large banner is shown for 2.4 seconds, while the small label stays.
        Invoke("DelayedLevelHide", 2.4f);
    }

    void DelayedLevelHide()
    {
        bigLevel.transform.parent.gameObject.SetActive(false);
    }

    void OnLevelWasLoaded(int level)
    {
        // Any scene other than "menu" and "loading" is treated as a gameplay level: the HUD is
        // shown and the timer reset. The "loading" scene itself changes nothing here.
        if (Application.loadedLevelName != "menu" && Application.loadedLevelName != "loading")
        {
            panelGame.SetActive(true);
            ShowLevel();
            timer = Timer.instance;
            timer.Reset();
            DisableProgressBar();
            failSplash.SetActive(false);
        }
        else if (Application.loadedLevelName == "menu")
        {
            EnterChooseRide();
        }
    }



    public void RestorePruchases()
    {
        ShopController.instance.RestorePurchases();
    }

    public void VideoNotAvailable(bool continueAd = false)
    {
        // The flag records where to return when this panel is closed. Both offer panels are hidden
        // underneath it.
        adForContinue = continueAd;
        panelAdNotAvailable.SetActive(true);
        AnimateShow(panelAdNotAvailable);
        panelVideoAddProtection.SetActive(false);
        panelUnlockLevel.SetActive(false);
    }

    public void CloseVideoNotAvailable()
    {
        panelAdNotAvailable.SetActive(false);
        if (adForContinue)
        {
            panelVideoAddProtection.SetActive(true);
            AnimateShow(panelVideoAddProtection);
        }
        else
        {
            panelUnlockLevel.SetActive(true);
            AnimateShow(panelUnlockLevel);
        }
        adForContinue = false;
    }

    public void ShowMoreGames()
    {
        if (GUIController.instance.panelVideoUnlockCars.activeSelf)
        {
            return;
        }
    }

    public void SharingReplay()
    {
    }

    public void ShowReplay()
    {
    }

    public void ShowContinue()
    {
        // Play is frozen and the car muted while the player decides. ResumeFromContinue undoes
        // both.
        Time.timeScale = 0f;
        CarMain.instance.currentCar.SoundOff();
        // The label reads "unlimited" for a count of -1 or a bought protection, and otherwise
        // shows the count.
        protectionsFromGameModeLabel.text = GameManager.instance.crashProtectionsFromMode == -1 || GameManager.instance.crashProtectionBought ? "unlimited" : GameManager.instance.crashProtectionsFromMode.ToString();
        

        panelGame.SetActive(false);

        // Baby mode or a bought protection resumes at once. A count of 0 offers a video for one
        // protection, and a positive count opens the continue panel. Any negative count, including
        // -1, reaches the last branch.
        if (GameManager.instance.selectedMode == GameManager.GameModes.baby || GameManager.instance.crashProtectionBought)
        {
            ResumeFromContinue();
        }
        else if (GameManager.instance.crashProtectionsFromMode == 0)
        {
            ShowVideoPanel(RewardType.PROTECTIONS);
        }
        else if (GameManager.instance.crashProtectionsFromMode > 0)
        {
            panelContinue.SetActive(true);
            AnimateShow(panelContinue);
        }
        else
        {
            panelVideoAddProtection.SetActive(true);
            AnimateShow(panelVideoAddProtection);
        }
    }

    public void CancelContinue()
    {
        GameManager.instance.GameOver(false, false);
    }

    public void UseContinue()
    {
        // Only a positive count is spent. It is decremented and saved before resuming, and with
        // none left the protection video offer is shown.
        if (GameManager.instance.selectedMode == GameManager.GameModes.baby || GameManager.instance.crashProtectionBought)
        {
            ResumeFromContinue();
        }
        else if (GameManager.instance.crashProtectionsFromMode > 0)
        {
            GameManager.instance.crashProtectionsFromMode--;
            // The key joins the fixed prefix with the enum name of the selected mode, so each mode
            // keeps its own saved count.
            PlayerPrefs.SetInt("ProtectionFromMode" + GameManager.instance.selectedMode, GameManager.instance.crashProtectionsFromMode);
            ResumeFromContinue();
        }
        else if (GameManager.instance.crashProtectionBought)
        {
            ResumeFromContinue();
        }
        else
        {
            ShowBuyProtections();
        }
    }

    void ShowBuyProtections()
    {
        ShowVideoPanel(RewardType.PROTECTIONS);
    }

    public void CloseBuyProtections()
    {
        // Declining the protection offer leads to the failed summary.
        panelVideoAddProtection.SetActive(false);
        panelSummaryFailed.SetActive(true);
        AnimateShow(panelSummaryFailed);
    }

    public void CloseBuyCars()
    {
        panelVideoUnlockCars.SetActive(false);
        panelChooseRide.SetActive(true);
        AnimateShow(panelChooseRide);
    }

    public void ShowAdForContinue()
    {
    }

    public void ResumeFromContinue()
    {
        // The car is stopped and revived in place before time resumes.
        CarMain.instance.currentCar.Stop();
        CarMain.instance.currentCar.SoundOn();
        CarMain.instance.currentCar.dead = false;

        // Resetting the throttle input keeps a held gas value from driving the car forward on
        // resume.
        TouchSteering.instance.gasValue = 0f;

        Time.timeScale = 1;

        panelContinue.SetActive(false);
        panelVideoAddProtection.SetActive(false);
        panelGame.SetActive(true);
    }

    public void SensitivityUp()
    {
        // Sensitivity stays within 1 to 10, so pressing up at 10 leaves it at 10, and
        // SensitivityDown stops at 1.
        GameManager.instance.settings.sensitivity = Mathf.Min(GameManager.instance.settings.sensitivity + 1, 10);
        UpdateSensitivityGrid();
    }

    public void SensitivityDown()
    {
        GameManager.instance.settings.sensitivity = Mathf.Max(GameManager.instance.settings.sensitivity - 1, 1);
        UpdateSensitivityGrid();
    }

    void UpdateSensitivityGrid()
    {
    }

    public void UpdateProgressBar(float level, float currentSpeed, bool engineOn)
    {
        progressBar.SetActive(true);
        // level is the fill fraction from 0 to 1. A value of 0.456 fills 45.6% of the bar and is
        // shown as "45%" because the percentage is truncated.
        progressBarValue.fillAmount = level;
        parkingAcc.text = ((int)(level * 100f)) + "%";
        parkingSpeedLabel.text = "Speed: " + currentSpeed.ToString("0.00") + " km/h ( max 5km/h )";
        if (engineOn)
        {
            // The engine warning stays visible for as long as the caller reports the engine as on.
            parkingEngineWarning.enabled = true;
        }
        else
        {
            parkingEngineWarning.enabled = false;
        }
    }

    public void DisableProgressBar()
    {
        progressBar.SetActive(false);
    }

    public void UpdateRank(int rank)
    {
        // Every rank label receives the same value.
        foreach (UILabel item in worldRanks)
        {
            item.text = rank.ToString();
        }
    }

    public void OpenLeaderboards()
    {
    }

    public void SelectMultiplayerGame()
    {
    }

    #region rewardedVideo

    // RewardedVideo Events

    void RVInitSuccess(Dictionary<string, object> dict)
    {
        Debug.Log("RVInitSuccess");
    }

    void RVInitFail(string description)
    {
        Debug.Log("RVInitFail " + description);
    }

    void RVNoMoreOffersEvent()
    {
        Debug.Log("RVNoMoreOffers");
    }

    /// <summary>
    /// The credit count is only logged. What the player gets depends on currentRewardType and
    /// rewardValue.
    /// </summary>
    void RVAdCredited(int credits)
    {
        Debug.Log("Rewarded the user with " + credits + " Credits");

        RewardVideos();
    }

    void RVDidClose()
    {
    }

    public void CloseVideoPanels()
    {
        panelVideoUnlockCars.SetActive(false);
        panelVideoAddProtection.SetActive(false);
        panelVideoUnlockLevels.SetActive(false);
        // Closing the protection offer with no protections left and none bought ends the game as
        // lost. Closing a level offer refreshes the level grid.
        if (currentRewardType == RewardType.PROTECTIONS && GameManager.instance.crashProtectionsFromMode == 0 && !GameManager.instance.crashProtectionBought)
        {
            CancelContinue();
        }
        if (currentRewardType == RewardType.LEVEL)
        {
            PrepareLevelSelection();
        }
    }

    public void PlayVideo()
    {
        StopCountClock();
        // Only CAR and PROTECTIONS start a video from here, and both pass this object to receive
        // the callbacks. LEVEL does nothing in this switch.
        switch (currentRewardType)
        {
            case RewardType.CAR:
                AdsManager.instance.ShowRewardedVideo(gameObject);
                break;
            case RewardType.PROTECTIONS:
                AdsManager.instance.ShowRewardedVideo(gameObject);
                break;
        }
    }

    public void ShowVideoPanel(RewardType type)
    {
        currentRewardType = type;
        switch (type)
        {
            case RewardType.CAR:
                ShopButtons carShopButton = new ShopButtons();
                carShopButton.product = PluginsConfiguration.ShopItems.unlockCar;
                carShopButton.PromtProduct();
                break;
            case RewardType.LEVEL:
                ShopButtons levelShopButton = new ShopButtons();
                levelShopButton.product = PluginsConfiguration.ShopItems.unlockLevel;
                levelShopButton.PromtProduct();
                break;
            case RewardType.PROTECTIONS:
                panelVideoAddProtection.SetActive(true);
                rewardValue = 1;
                break;
        }
    }

    public void SetUnlockCar(int carIndex)
    {
		GameObject carObject = GameObject.FindGameObjectWithTag("car" + carIndex);
		// The object tagged with the car index is kept active only while that car is still locked.
		bool unlocked = GameManager.instance.unlockedAstronauts[carIndex];
		if (carObject != null)
			{
				carObject.SetActive(!unlocked);
			}
    }

    void RewardVideos()
    {
        switch (currentRewardType)
        {
            case RewardType.LEVEL:
                // Unlocks the level index saved by ShowUnlockLevel, and then redraws the grid so
                // its lock disappears.
                GameManager.instance.UnlockLevel(rewardValue);
                panelVideoUnlockLevels.SetActive(false);
                PrepareLevelSelection();
                break;
            case RewardType.CAR:
                GameManager.instance.unlockedAstronauts[rewardValue] = true;
                // The whole unlocked array is saved again, and then the car's tagged object is
                // hidden.
                PlayerPrefsX.SetBoolArray("UnlockedAstronauts", GameManager.instance.unlockedAstronauts);
                panelVideoUnlockCars.SetActive(false);
				SetUnlockCar(rewardValue);
                
                break;
            case RewardType.PROTECTIONS:
                // Adds the reward to the count, for example 0 + 1 = 1. The count is saved, and the
                // continue panel is opened so the player can spend it.
                GameManager.instance.crashProtectionsFromMode += rewardValue;
                protectionsFromGameModeLabel.text =  GameManager.instance.crashProtectionsFromMode == -1 || GameManager.instance.crashProtectionBought ? "unlimited" : GameManager.instance.crashProtectionsFromMode.ToString();
                PlayerPrefs.SetInt("ProtectionFromMode" + GameManager.instance.selectedMode, GameManager.instance.crashProtectionsFromMode);
                panelVideoAddProtection.SetActive(false);
                panelContinue.SetActive(true);
                break;
        }
    }

    public void StopCountClock()
    {
        if (GUIController.instance.panelVideoAddProtection.activeSelf)
        {
            // Tells the object named "Clock" to stop counting, but only while the protection offer
            // is open.
            GameObject.Find("Clock").SendMessage("StopCount");
        }
    }

    #endregion
}
