/*
 * Keeps the last awakened instance as a static accessor for shaking and flashing. Each frame it
 * offsets the camera from its start position in a random direction by shake times baseStrength,
 * then decays shake.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour {
	
	static CameraManager myself;

	public CameraFlash flash;

	Vector3 basePosition;
	float shake;

	public float baseStrength;

	public static CameraManager get(){
		return myself;
	}
	
	void Awake(){
		myself = this;
	}

	// Use this for initialization
	void Start () {
		basePosition = transform.position;
		Screen.showCursor = false;
	}

	public void Shake(float strength = 1.0f){
		shake = strength;
	}

	public void Flash(float duration){
		flash.Flash(duration);
	}

	// Update is called once per frame
	void Update () {
		Vector3 offset = new Vector3(Random.Range(-1f,1f),Random.Range(-1f,1f),Random.Range(-1f,1f));
		offset = offset.normalized * shake * baseStrength;
		transform.position = basePosition + offset;

		// At 60 frames per second, shake loses a third each frame; frames of 0.05 s or longer zero
		// it.
		shake -= shake * Mathf.Min(1f, 20f * Time.deltaTime);
	}
}
