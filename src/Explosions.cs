using UnityEngine;

public class Explosions : MonoBehaviour {

	public GameObject explosionsPrefab;

	public int spawnCount=10;

	// Use this for initialization
	void Start () {
		// This consumes spawnCount, which is 0 afterwards; then the camera is flashed and shaken
		// once.
		while(spawnCount>0){
			Instantiate(explosionsPrefab, transform.position, Quaternion.identity);
			spawnCount--;
		}

		CameraManager.get().Flash(0.5f);
		CameraManager.get().Shake(100);
	}
	
	// Update is called once per frame
	void Update () {

	}
}
