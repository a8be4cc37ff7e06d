/*
 * Stretches the splash image over the full screen and starts loading scene index 1 in the
 * background.
 */
using UnityEngine;

public class LoadingScreen : MonoBehaviour {
	public GUITexture splash;
	
	void Awake() {
		splash.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
	}
	
	void Start() {
		Application.LoadLevelAsync(1);
	}
	
}
