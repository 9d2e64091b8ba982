/*
 * A pickup with the same touch flow as the other drops. A Mothership touch raises Game's health by
 * one and refreshes the life counter through Score. It then spawns the effect, shakes the camera
 * and shows "+1UP" text.
 */
using UnityEngine;
using System.Collections.Generic;

public class LifeDrop : MonoBehaviour {
	private float scale;
	public GameObject collectEffect;
	

	public Color coinTextColor = Color.yellow;
	public int maxCoinValue = 50;
	public int coinValue = 10;
	public List<AudioClip> sounds = new List<AudioClip>();
	
	// Use this for initialization
	void Start () {
		scale = 0.15f;
		transform.localScale = transform.localScale * scale;
	}
	
	
	
	void OnTriggerEnter2D(Collider2D coll) {
		var ship = coll.transform.GetComponent<Mothership>();
		if(ship != null){
			SoundManager.get().PlayPitchyRandom(sounds);
			Game.get().health++;
			// The life counter text is rewritten only when UpdateHealth is called, so it comes
			// right after the increment.
			Score.get().UpdateHealth();
			GameObject go = Instantiate(collectEffect) as GameObject;
			go.transform.position = transform.position;
			go.transform.localScale = go.transform.localScale * scale * 2;
			Dump.me(go);
			Destroy(gameObject);
			CameraManager.get().Shake(0.3f);
			JumpTextManager.get().Spawn(transform.position,"+1UP",coinTextColor);
		}
		
	}
}
