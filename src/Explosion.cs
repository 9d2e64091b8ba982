/*
 * Drives one fireball sprite: Start picks a random delay, lifetime, size, position offset and
 * slightly mutated colours, then Update grows, recolours and fades the sprite once the delay has
 * passed. The object destroys itself when its lifetime ends.
 */
using UnityEngine;

public class Explosion : MonoBehaviour {

	float time;//the time from the start until now. This can be negative, in which case
	//the fireball starts after a delay

	float lifetime;

	public Color startColor = Color.yellow;
	public Color midColor = Color.red;
	public Color endColor = Color.black;

	public float midColorPercent = 0.2f;

	public float mutateColorsStrength = 0.1f;

	public float minLifetime = 0.2f;
	public float maxLifetime = 0.3f;

	public float minDelayStart;
	public float maxDelayStart = 0.4f;

	public float maxSize = 1f;
	public float minSize = 0.1f;

	public Vector3 maxOffset= Vector3.up;

	float size;

	Vector3 basePosition;
	Vector3 baseScale;

	SpriteRenderer sr;

	// Use this for initialization
	void Start () {
		// Time starts negative, at minus the eased random delay minus minDelayStart, so Update
		// keeps the sprite invisible until time climbs above zero.
		time=0-Ease.iCircular(Random.Range(0f,1f), 0, maxDelayStart, 1f)-minDelayStart;
		lifetime=Random.Range(minLifetime,maxLifetime);

		size=Random.Range(minSize,maxSize);

		// Spins maxOffset by a random angle about the z axis, so the offset can point in any
		// direction in the 2D plane.
		Vector3 randomOffset=Quaternion.Euler(0,0,Random.Range(0f,360f))* maxOffset;
		basePosition=Ease.iCubic(Random.Range(0f, 1f), transform.position,
		                                  randomOffset,1f);

		// Captured once so that the per-frame scale is always derived from the prefab's own scale
		// and growth does not compound.
		baseScale=transform.localScale;

		transform.position=basePosition;

		// Each instance gets its own colour variation; a strength of zero or less keeps the
		// inspector colours.
		if(mutateColorsStrength>0){
			startColor=HSVColor.Mutate(startColor, mutateColorsStrength, false);
			midColor=HSVColor.Mutate(midColor, mutateColorsStrength, false);
			endColor=HSVColor.Mutate(endColor, mutateColorsStrength, false);
		}

		sr=GetComponent<SpriteRenderer>();
	}
	
	// Update is called once per frame
	void Update () {
		if(time>0){
			transform.localScale=V.times (baseScale,Ease.oCircular(time, 0, size, lifetime));
			
			float percentage=time/lifetime;
			
			Color c;
			
			// Two-stage gradient: with midColorPercent 0.2, percentage 0.1 gives halfway from
			// start to mid, and percentage 0.6 gives (0.6-0.2)/0.8 = 0.5, halfway from mid to end.
			if(percentage<midColorPercent){
				c=Color.Lerp(startColor, midColor,percentage/midColorPercent);
			} else {
				c=Color.Lerp (midColor, endColor,(percentage-midColorPercent)/(1-midColorPercent));
			}
			
			c.a=Ease.iExponential (time, 1,-1,lifetime);
			
			sr.color=c;
		}else{
			// Fully transparent while still in the start delay.
			sr.color=new Color(0,0,0,0);
		}
		
		
		
		if(time>lifetime){
			Destroy(gameObject);
		}
		
		// Advanced last, so the first frame is drawn with the initial time value.
		time+=Time.deltaTime;
	}
}
