using UnityEngine;

public class RemoveAtOnce : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Destroys its own object the moment it starts.
		Destroy(gameObject);
	}
	
}
