/*
 * A collectible coin that grows with its value. When a Mothership collider enters its trigger, it
 * plays a random sound, spawns a scaled effect, shakes the camera, adds its value through Score
 * and floats the multiplied points as text.
 */
using UnityEngine;
using System.Collections.Generic;

public class Coin : MonoBehaviour {
	private float scale;
	public GameObject collectEffect;
	

	public Color coinTextColor = Color.cyan;
	public int maxCoinValue = 50;
	public int coinValue = 10;
	public List<AudioClip> sounds = new List<AudioClip>();
	
	// Use this for initialization
	void Start () {
		// The float cast keeps the fraction: value 10 of max 50 gives 0.6 + 0.2 = 0.8, while value
		// 50 gives 1.6.
		scale = 0.6f + (float)coinValue/maxCoinValue;
		transform.localScale = transform.localScale * scale;
	}
	
	
	
	void OnTriggerEnter2D(Collider2D coll) {
		var ship = coll.transform.GetComponent<Mothership>();
		if(ship != null){
			SoundManager.get().PlayPitchyRandom(sounds);
			GameObject go = Instantiate(collectEffect) as GameObject;
			go.transform.position = transform.position;
			go.transform.localScale = go.transform.localScale * scale * 2;
			Dump.me(go);
			Destroy(gameObject);
			CameraManager.get().Shake(0.3f);
			// AddPoints returns the value after the multiplier, so the floating text shows what
			// was really scored.
			int points = Score.get().AddPoints(coinValue);
			JumpTextManager.get().Spawn(transform.position,points+"",coinTextColor);
		}
		
	}
}
