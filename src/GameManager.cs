/*
 * Keeps one persistent game object that holds the selected mode, car and level, and loads per-car
 * progress from PlayerPrefs in Awake. Each progress table is indexed first by car (0 to 2) and
 * then by level. Every change is written straight back under a key ending in the car number.
 * GameOver drives the end of a run: it stops steering and car sound, saves a win through
 * SaveWonLevel and hands the result to the GUI. Pause and Resume toggle the same steering, sound
 * and time scale. OnLevelWasLoaded resets the end-of-run flags and sets the crash protection count
 * and music volume for the new scene.
 */
using UnityEngine;

public class GameManager : SingletonBehaviour<GameManager> {
	private static bool objCreated = false;
	public enum GameModes { normal, fun, kids, baby }
	public GameModes selectedMode;
	public int selectedCar;
	public bool win;
	public int currentLevel;
	private int _levels = 10;
	public int levels { get { return _levels; } }
	
	/// <summary>
	/// Values are 1 for unlocked and 0 for locked, and Awake forces level 0 of each car to 1.
	/// </summary>
	public int[][] levelsUnlocked;
	public int[][] levelScores;
	public int[][] levelStars;
	/// <summary>
	/// A time of 0 means no time has been recorded yet, so SaveWonLevel accepts any time over it.
	/// </summary>
	public float[][] levelTimes;
	/// <summary>
	/// Index 0 is baby, 1 is kids and 2 is fun; normal has no slot because IsModeUnlocked always
	/// reports it as unlocked.
	/// </summary>
	public bool[] modesUnlocked;
	public float[] targetTimes;
	[HideInInspector]
	public bool everythingSet;
	private bool _removeAds;
	/// <summary>
	/// Setting either purchase flag saves it at once, while Awake reads the saved value into the
	/// backing field without writing it again.
	/// </summary>
	public bool removeAds { get { return _removeAds; } set { _removeAds = value; PlayerPrefsX.SetBool("RemoveAds", _removeAds); } }
	private bool _crashProtectionBought;
	public bool crashProtectionBought { get { return _crashProtectionBought; } set { _crashProtectionBought = value; PlayerPrefsX.SetBool("CrashProtectionBought", _crashProtectionBought); } }

	public void Pause() {
		TouchSteering.instance.enabled = false;
		CarMain.instance.currentCar.SoundOff();
		// A time scale of 0 stops scaled time and physics until Resume sets it back to 1.
		Time.timeScale = 0;
	}
	public bool inGame;
	public bool gameEnded;
	
	public void UnlockLevel(int level) {
		levelsUnlocked[selectedCar][level] = 1;
		PlayerPrefsX.SetIntArray("LevelsUnlockedCar"+selectedCar, levelsUnlocked[selectedCar]);
	}
	
	public void UnlockAllLevels() {
	    for (int i = 0; i < 3; i++) {
			for (int level = 0; level < 10; level++) {
				levelsUnlocked[i][level] = 1;
			}
			PlayerPrefsX.SetIntArray("LevelsUnlockedCar"+i, levelsUnlocked[i]);	
		}
	}
	
	public void SaveWonLevel(Timer timer) {
		// Unlocks the next level for the current car unless this was the last level or the next
		// one is already unlocked.
		if (currentLevel < levelsUnlocked[selectedCar].Length - 1 && levelsUnlocked[selectedCar][currentLevel+1] == 0) {
			levelsUnlocked[selectedCar][currentLevel+1] = 1;
			PlayerPrefsX.SetIntArray("LevelsUnlockedCar"+selectedCar, levelsUnlocked[selectedCar]);
		}
		if (levelStars[selectedCar][currentLevel] < timer.score) {
			levelStars[selectedCar][currentLevel] = timer.score;
			PlayerPrefsX.SetIntArray("LevelStarsCar"+selectedCar, levelStars[selectedCar]);
		}
		// The score is stars times (1000 minus seconds), so 3 stars in 42.5 s gives 3 × 957.5 =
		// 2872.5, stored truncated as 2872. Only a higher value replaces the record.
		if (levelScores[selectedCar][currentLevel] < timer.score*(1000f - timer.guiTime)) {
			levelScores[selectedCar][currentLevel] = (int)(timer.score*(1000 - timer.guiTime));
			PlayerPrefsX.SetIntArray("LevelScoresCar"+selectedCar, levelScores[selectedCar]);
		}
		// Keeps the fastest time, and also fills in the first time when none is stored.
		if (levelTimes[selectedCar][currentLevel] > timer.guiTime || levelTimes[selectedCar][currentLevel]==0) {
			levelTimes[selectedCar][currentLevel] = timer.guiTime;
			PlayerPrefsX.SetFloatArray("LevelTimesCar"+selectedCar, levelTimes[selectedCar]);
		}
	}
	
	private int TotalScore() {
		int score = 0;
		for (int i = 0; i < levelScores.Length; i++) {
			for (int j = 0; j < levelScores[i].Length; j++) {
				score+= levelScores[i][j];
			}
		}
		return score;
	}
	
	public void Resume() {
		TouchSteering.instance.enabled = true;
		CarMain.instance.currentCar.SoundOn();
		Time.timeScale = 1;
	}
	
    public void MusicToggle() {
        if (musicSource != null) {
            musicSource.mute = settings.muteMusic;
        }
    }
	
	public GameSettings settings;
    public AudioClip musicSound;
    public AudioClip winSound;
    private AudioSource musicSource;
    private AudioSource winSoundSource;
	
	public void GameOver(bool win, bool drown = false) {
		TouchSteering.instance.enabled = false;
		this.win = win;
		gameEnded = true;
		// On a win time stops at once, while on a loss time keeps running.
		if (win) {
			winSoundSource.Play();
			Time.timeScale = 0;
			SaveWonLevel(GUIController.instance.timer);
			AdsManager.instance.ShowAd(AdsManager.AdPlacement.GamePass);
		} else {
			CarMain.instance.MainCamera.GameOverCamera();
			// A drowning car is left free to move, and any other loss disables the car and freezes
			// its rigidbody in place.
			if (!drown) {
				CarMain.instance.currentCar.enabled = false;
				CarMain.instance.currentCar.rigidbody.constraints = RigidbodyConstraints.FreezeAll;
			}
			AdsManager.instance.ShowAd(AdsManager.AdPlacement.GameOver);
		}
		CarMain.instance.currentCar.SoundOff();
		GUIController.instance.GameOver(win);
	}
	
	void Awake () {
		// The static flag lets only the first instance initialise, and any later instance destroys
		// its own game object at once.
		if(!objCreated) {
			DontDestroyOnLoad(GameManager.instance);
			objCreated = true;
			_instance = this;
			// Keeps the screen from dimming or sleeping while the game runs.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			settings = new GameSettings();
			settings.Init();
			_removeAds = PlayerPrefsX.GetBool("RemoveAds", false);
			_crashProtectionBought = PlayerPrefsX.GetBool("CrashProtectionBought", false);
			modesUnlocked = PlayerPrefsX.GetBoolArray("ModesUnlocked", false, 3);
            levelsUnlocked = new int[3][];
            levelScores = new int[3][];
            levelTimes = new float[3][];
			levelStars = new int[3][];
			levelsUnlocked[0] = PlayerPrefsX.GetIntArray("LevelsUnlockedCar0", 0, levels);
			levelsUnlocked[1] = PlayerPrefsX.GetIntArray("LevelsUnlockedCar1", 0, levels);
			levelsUnlocked[2] = PlayerPrefsX.GetIntArray("LevelsUnlockedCar2", 0, levels);
			// Level 0 of every car is unlocked regardless of the saved data.
			levelsUnlocked[0][0] = 1; levelsUnlocked[1][0] = 1; levelsUnlocked[2][0] = 1;
			unlockedAstronauts = PlayerPrefsX.GetBoolArray("UnlockedAstronauts", false, 3);
			// The first astronaut is always unlocked; the others keep their saved flags.
			unlockedAstronauts[0] = true;
			levelScores[0] = PlayerPrefsX.GetIntArray("LevelScoresCar0", 0, levels);
			levelScores[1] = PlayerPrefsX.GetIntArray("LevelScoresCar1", 0, levels);
			levelScores[2] = PlayerPrefsX.GetIntArray("LevelScoresCar2", 0, levels);
			levelStars[0] = PlayerPrefsX.GetIntArray("LevelStarsCar0", 0, levels);
			levelStars[1] = PlayerPrefsX.GetIntArray("LevelStarsCar1", 0, levels);
			levelStars[2] = PlayerPrefsX.GetIntArray("LevelStarsCar2", 0, levels);
			levelTimes[0] = PlayerPrefsX.GetFloatArray("LevelTimesCar0", 0f, levels);
			levelTimes[1] = PlayerPrefsX.GetFloatArray("LevelTimesCar1", 0f, levels);
			levelTimes[2] = PlayerPrefsX.GetFloatArray("LevelTimesCar2", 0f, levels);
			// Scenes named menu and loading count as outside a game, and every other scene counts
			// as in game.
			if (Application.loadedLevelName == "menu" || Application.loadedLevelName == "loading") {
				inGame = false;
			}
			else {
				inGame = true;
			}
		    everythingSet = true;
		} else {
			DestroyImmediate(gameObject);
		}
	}
	
	void Start () {
        if (musicSound != null) {
            musicSource = gameObject.AddComponent<AudioSource>();
            musicSource.clip = musicSound;
            // Music starts muted or not according to settings, and MusicToggle later copies
            // settings.muteMusic onto this source again.
            musicSource.mute = settings.muteMusic;
            musicSource.loop = true;
            musicSource.volume = 0.18F;
            musicSource.Play();
        }
        if (winSound != null) {
            winSoundSource = gameObject.AddComponent<AudioSource>();
            // The win sound does not play on its own and is only started by GameOver when the run
            // is won.
            winSoundSource.playOnAwake = false;
            winSoundSource.clip = winSound;
            winSoundSource.mute = settings.muteFX;
        }
	}
	
	void Update () {
		if (Input.GetKeyDown(KeyCode.R)) {
			// Pressing R clears every saved PlayerPrefs key, but the arrays already loaded into
			// memory keep their values.
			PlayerPrefs.DeleteAll();
		}
	}
	
	public int crashProtectionsFromMode;
	public bool gameStarted;
	public bool[] unlockedAstronauts;
	
	public bool IsAstronautUnlocked(int index) {
		return unlockedAstronauts[index];
	}
	
	public void UnlockAstronaut(int index) {
		unlockedAstronauts[index] = true;
		PlayerPrefsX.SetBoolArray("UnlockedAstronauts", unlockedAstronauts);
	}
	
	public void UnlockAllAstronauts() {
		for (int i = 0; i < unlockedAstronauts.Length; i++) {
			UnlockAstronaut(i);
		}
	}
	
	public void UnlockMode(GameModes mode) {
		switch (mode) { 
			// Baby, kids and fun map to slots 0, 1 and 2. Normal changes nothing, but the array is
			// still saved.
			case GameModes.baby : modesUnlocked[0] = true; break;
			case GameModes.kids : modesUnlocked[1] = true; break;
			case GameModes.fun : modesUnlocked[2] = true; break;
		}
		PlayerPrefsX.SetBoolArray("ModesUnlocked", modesUnlocked);
	}
	
	public bool IsModeUnlocked(GameModes mode) {
		switch (mode) { 
			case GameModes.normal : return true; break;
			case GameModes.baby : return modesUnlocked[0]==true; break;
			case GameModes.kids : return modesUnlocked[1]==true; break;
			case GameModes.fun : return modesUnlocked[2]==true; break;
		}
		
		return false;
	}
	
	void OnLevelWasLoaded () {
		win = false;
		gameEnded = false;
		Time.timeScale = 1;
		// Each mode reads its saved count or falls back to a default: 15 for fun, 20 for kids and
		// 0 for normal. Baby always gets -1. The key holds the enum name, for example
		// ProtectionFromModefun.
		if (selectedMode == GameModes.fun) {
			crashProtectionsFromMode = PlayerPrefs.HasKey("ProtectionFromMode"+selectedMode)?PlayerPrefs.GetInt("ProtectionFromMode"+selectedMode):15;
		}
		if (selectedMode == GameModes.kids) {
			crashProtectionsFromMode = PlayerPrefs.HasKey("ProtectionFromMode"+selectedMode)?PlayerPrefs.GetInt("ProtectionFromMode"+selectedMode):20;
		}
		if (selectedMode == GameModes.baby) {
			crashProtectionsFromMode = -1;
		}
		if (selectedMode == GameModes.normal) {
			crashProtectionsFromMode = PlayerPrefs.HasKey("ProtectionFromMode"+selectedMode)?PlayerPrefs.GetInt("ProtectionFromMode"+selectedMode):0;
		}
		// Writes the count back so that a default becomes the saved value on later loads.
		PlayerPrefs.SetInt("ProtectionFromMode"+selectedMode, crashProtectionsFromMode);
		if (Application.loadedLevelName == "menu" || Application.loadedLevelName == "loading") {
			inGame = false;
			if (musicSource != null) {
			    // Music plays louder in menus (0.15) than in game scenes (0.075), and the 0.18 set
			    // in Start holds until the next scene loads.
			    musicSource.volume = 0.15F;
			}
		}
		else {
			inGame = true;
			if (musicSource != null) {
			    musicSource.volume = 0.075F;
			}
		}
	}
}
