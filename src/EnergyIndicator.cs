/*
 * Repeats a pulse whose scale is an eased value times maxScale and whose alpha is one minus that
 * value. Pause lets a running pulse finish but keeps a new one from starting.
 */
using UnityEngine;

public class EnergyIndicator : MonoBehaviour {
	
	public float duration = 0.4f ;
	public float maxScale = 4;
	
	float time;
	SpriteRenderer sr;
	
	bool pause;
		
	// Use this for initialization
	void Start () {
		time = 0f;
		sr = gameObject.renderer as SpriteRenderer;
	}
	
	// Update is called once per frame
	void Update () {
		if ( time >= 0 && time < duration ) {
			var f = Ease.oQuartic ( time, 1f, -1f, duration ) ;
			
			transform.localScale = Vector3.one * f * maxScale;
			
			var col = sr.color;
			col.a = 1-f;
			
			sr.color = col;
			
			time += Time.deltaTime;
		}
		else {
			transform.localScale = Vector3.zero ;
			
			// While paused, time stays at duration or beyond, so the indicator stays at zero scale
			// until Resume.
			if ( !pause ) {
				time = 0;
			}
		}
	}
	
	// stops the indicator from restarting
	
	public void Pause () {
		pause = true;
	}
	
	public void Resume () {
		pause = false;
	}
	
}
