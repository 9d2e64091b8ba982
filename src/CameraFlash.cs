using UnityEngine;

/// <summary>
/// Fades a sprite's alpha from 1 to 0 over the scaled duration after Flash is called, then keeps it
/// at 0.
/// </summary>
public class CameraFlash : MonoBehaviour {

	//0 to duration
	float time;
	float duration;

	SpriteRenderer sr;

	public float durationScaler = 2;

	// Use this for initialization
	void Start () {
		sr = GetComponent<SpriteRenderer>();

		//Fix fade on screen
		Color color = sr.color; color.a = 0; sr.color = color;
	}
	// Update is called once per frame
	void Update () {
		if (time < duration) {
			time += Time.deltaTime;

			Color c = sr.color;
			c.a = Ease.oExponential(time, 1f, -1f, duration);
			
			sr.color = c;
		}
		else{
			Color c = sr.color;
			c.a = 0;
			sr.color = c;
		}
	}

	public void Flash(float duration){
		// For example, a duration of 0.5 with the default scaler of 2 gives a one-second fade.
		this.duration = duration * durationScaler;
		time = 0;
	}
}
