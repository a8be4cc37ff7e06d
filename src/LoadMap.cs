/*
 * Spawns the map prefab at the position and rotation stored in the prefab itself.
 */
using UnityEngine;

public class LoadMap : MonoBehaviour {
	public GameObject mapPrefab;
	
	void Awake () {
		Instantiate(mapPrefab, mapPrefab.transform.position, mapPrefab.transform.rotation);
	}
}
