using UnityEngine;

public class SoundFinished : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// This needs an AudioSource. If it isn't playing on the first frame, the object is removed
		// at once.
		if(!audio.isPlaying){
			Destroy (gameObject);
		}
	}
}
