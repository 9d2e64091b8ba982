/*
 * A pickup drawn at a fixed scale of 0.15. When a Mothership touches it, it plays a random sound
 * and adds 0.4 to Energy. It then spawns an effect, shakes the camera, shows "Energy" text and
 * destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnergyDrop : MonoBehaviour {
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
			Energy.get().Add(0.4f);
			GameObject go = Instantiate(collectEffect) as GameObject;
			go.transform.position = transform.position;
			// The effect gets the prefab's scale times 0.15 times 2, which is 0.3.
			go.transform.localScale = go.transform.localScale * scale * 2;
			Dump.me(go);
			Destroy(gameObject);
			CameraManager.get().Shake(0.3f);
			JumpTextManager.get().Spawn(transform.position,"Energy",coinTextColor);
		}
		
	}
}
