/*
 * Frees memory and unloads unused assets, waits two seconds, then loads the scene whose index is
 * in the static levelToLoad.
 */
using UnityEngine;
using System.Collections;

public class Loader : MonoBehaviour {
	
	public static int levelToLoad = 0;
	
	void Start() {
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		Resources.UnloadUnusedAssets();
		StartCoroutine(DelayedLoad());
	}
	
	IEnumerator DelayedLoad() {
		yield return new WaitForSeconds(2);
		Application.LoadLevel(levelToLoad);
	}
}
