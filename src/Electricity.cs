/*
 * Plays a sprite sequence backwards with random flicker, then waits a random delay and restarts at
 * a new random angle; Energy switches it on and off through Play and Pause.
 */
using UnityEngine;
using System.Collections.Generic ;

public class Electricity : MonoBehaviour {
	
	float time;
	SpriteRenderer sr;
	
	public float timePerFrame = 0.1f ;
	public float minDelay = 0.3f ;
	public float maxDelay = 1.0f ;
	
	public List<Sprite> sprites;
	
	float length;
	
	// Use this for initialization
	void Start () {
		time = 0 ;
		sr = (SpriteRenderer) renderer;
		
		// One pass lasts this long, e.g. 5 sprites at 0.1 s give 0.5 s.
		length = sprites.Count * timePerFrame;
	}
	
	bool paused = false ;
	
	// Update is called once per frame
	void Update () {
		
		if ( paused ) {
			return ;
		}
		
		time += Time.deltaTime;
		
		if (time > 0) {
			// Maps elapsed time to a frame index counted from the end. E.g. at 0.12 s of a 0.5 s
			// pass with 5 sprites the index is 1, so sprites[3] is shown.
			var f = Mathf.Clamp ( (int) Mathf.Min(sprites.Count * (time/length)), 0, sprites.Count - 1 );
			sr.sprite = sprites [ sprites.Count - 1 - f ];
			
			var col = sr.color ;
			// The integer Range excludes its upper bound, so alpha is either 0 or 1 on each frame.
			col.a = Random.Range (0, 2);
			sr.color = col;
		}
		
		if ( time > length ) {
			time = -Random.Range ( minDelay, maxDelay ) ;
			transform.eulerAngles = new Vector3(0,0,Random.Range( -90f, 45f ));
			sr.sprite = sprites[0];
		}
	}
	
	public void Play () {
		if ( !paused ) {
			return ;
		}
		
		paused = false;
		time = 0 ;
	}
	
	public void Pause () {
		if ( paused ) {
			return ;
		}
		paused = true ;
		time = 0 ;
		
		sr.sprite = sprites[0];
	}
	
}
