/*
 * Holds a single energy level between 0 and 1 that callers drain and refill, reachable through the
 * static get() once Awake has run. Draining pauses the indicator and restarts a quiet period. Once
 * gainDelay seconds pass without draining, Update refills the level. The object's scale follows
 * the level and pulses while the level is full.
 */
using UnityEngine;

public class Energy : MonoBehaviour {
	
	static Energy myself;
	
	public EnergyIndicator indicator;
	public Electricity electricity;
	
	public float minSize = 0.2f ;
	public float maxSize = 1f ;
	
	public float energy = 1f;
	
	void Awake () {
		myself = this;
	}
	
	public static Energy get () {
		return myself;
	}
	
	public float use = 0.5f;
	public float gain = 0.1f ;
	public float gainDelay = 2f;
	
	void Start () {
		// Scale runs from minSize to maxSize times the starting scale as energy goes from 0 to 1.
		innerScale = transform.localScale * minSize ;
		outerScale = transform.localScale * maxSize  - innerScale;
	}
	
	public float Current {
		get {
			return energy;
		}
	} 
	
	public bool Available () {
		return energy > 0;
	}
	
	public void Consume ( float amount ) {
		energy -= amount;
		energy = Mathf.Clamp01 ( energy);
		lastUsed = 0f;
		indicator.Pause();
	}
	
	public void Use () {
		// Drains use per second of repeated calls, so at 0.5 a full bar lasts 2 seconds.
		energy -= Time.deltaTime * use;
		energy = Mathf.Clamp01 ( energy);
		lastUsed = 0f;
		indicator.Pause ();
	}
	
	public void Add ( float amount ) {
		if ( energy < 1 ) {
			indicator.Resume();
		}
		energy += amount;
		energy = Mathf.Clamp01 ( energy ) ;
	}
	
	public void Recharge ( float amount ) {
		// revert to maximum over time
		if ( energy < 1 ) {
			indicator.Resume();
			// At gain 0.1 and amount 1, an empty bar refills in 10 seconds.
			energy += Time.deltaTime * gain * amount;
			energy = Mathf.Clamp01 ( energy) ;
		}
		else {
			indicator.Pause ();
		}		
	}
	
	Vector3 innerScale;
	Vector3 outerScale;
	float lastUsed = 0f;
	
	// Update is called once per frame
	void Update () {
	
		// Refilling waits until gainDelay seconds have passed since the last Use or Consume,
		// because both reset lastUsed.
		if ( lastUsed > gainDelay ) {
			Recharge ( 1 ) ;
		}
		else {
			lastUsed += Time.deltaTime ;
		}
		
		if ( energy > 0.99f ) {
			transform.localScale = innerScale + outerScale * energy + Vector3.one * 0.4f * Mathf.Sin ( Time.realtimeSinceStartup * 20 );
			electricity.Play () ;
		}
		else {
			transform.localScale = innerScale + outerScale * energy;
			electricity.Pause();
		}
	}
}
