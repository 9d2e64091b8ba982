/*
 * The ship's physics body, which reacts to contacts. Obstacles get HandleHit at the first contact
 * point, and touching the mothership bends the velocity toward the mothership's motion at
 * unchanged speed. Stay and exit events go through the same handler. A transform just handled is
 * ignored until 0.1 s pass with no contact events at all.
 */
using UnityEngine;

public class SpaceShipDummy : MonoBehaviour {

	public SpaceShip spaceShip;

	private Transform previous;
	private float previousImmune;
	
	
	public GameObject hitParticlesPrefab;

	void OnCollisionStay2D(Collision2D coll) {
		OnCollisionEnter2D(coll);
	}
	
	void OnCollisionExit2D(Collision2D coll) {
		OnCollisionEnter2D(coll);
	}
	
	
	void OnCollisionEnter2D(Collision2D coll) {
		
		ObstacleProperties o = coll.transform.GetComponent<ObstacleProperties>();
		Mothership ms = coll.transform.GetComponent<Mothership>();
		
		
		if(coll.transform != previous){
			if(o != null){
				o.HandleHit(coll.contacts[0].point, this);
			}
			
			if(ms != null){
				float m = rigidbody2D.velocity.magnitude;
				// Velocity (0,10) against a mothership moving (20,0) with friction 0.4 becomes
				// (8,10), which is rescaled to about (6.2,7.8) at the same speed of 10.
				rigidbody2D.velocity = (rigidbody2D.velocity + (Vector2)ms.CurrentSpeed * ms.friction).normalized * m;
			}
		}
		
		previous = coll.transform;
		previousImmune = 0.1f;
		
		
		
		
	}
	
	// Update is called once per frame
	void Update () {
		previousImmune -= Time.deltaTime;
		if(previousImmune < 0){
 			previous = null;
		}
	}
	
	
	

}
