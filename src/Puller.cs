/*
 * A beam sprite that spans from this object to the ship. Each LateUpdate it turns toward the ship
 * and sets its scale from distance over baseLength and from 1 + 3 × current energy. It also fades
 * its alpha when Mothership calls Pulling or NotPulling.
 */
using UnityEngine;

public class Puller : MonoBehaviour {

	public GameObject pullSprite;
	private SpriteRenderer sr;

	public Energy energy;		

	
	public Transform ship;
	
	public float baseLength = 6.930702f;
	
	public float alphaSpeed = 1; 
	private bool pullingPreviously;
	private bool isPulling;
	private float alphaTime;
	
	// Use this for initialization
	void Start () {
		sr = pullSprite.renderer as SpriteRenderer;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		
		Vector3 pos = ship.position - transform.position;
		
		Vector3 dir = pos.normalized;
		
		// Atan2 gives radians and 180/π turns them into degrees, so a ship straight above gives
		// 90.
		transform.eulerAngles = new Vector3(0,0,180/Mathf.PI*Mathf.Atan2(dir.y,dir.x));
		transform.localScale = V.y(V.x(Vector3.one, pos.magnitude/baseLength), 1 + energy.Current * 3);
		
		// Mothership sets NotPulling and then re-asserts Pulling on every physics step, so only
		// the state left by the last step counts here.
		if(isPulling != pullingPreviously){
			alphaTime = 0;
		}
		
		if(alphaTime >= 1){
			return;
		}
		
		alphaTime += Time.deltaTime * alphaSpeed;
		alphaTime = Mathf.Clamp01(alphaTime);
		Color c = sr.color;
		c.a = Ease.ioExponential(isPulling ? alphaTime : 1-alphaTime, 0, 1, 1);
		sr.color = c;
		
		
		pullingPreviously = isPulling;
		
		
	}
	
	public void Pulling(){
		isPulling = true;
	}
	public void NotPulling(){
		isPulling = false;
	}
}
