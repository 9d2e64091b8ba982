/*
 * Ship steering in which a physics dummy body carries the real motion. The visible sprite trails
 * it at a running average of the dummy's position and turns to face its heading. Speed blends from
 * startVelocity to endVelocity by ObstacleManager's completion, is reapplied every LateUpdate and
 * gets a boost from accumulated nitro. Mothership drives the ship through Pull, GoStraight and
 * GoNitro, and the ship stays parked above the mothership until the left mouse button is released.
 * Each frame, two linecasts from the ship's edges find the nearest obstacle ahead for the Target
 * marker, and the engine and nitro audio follow the nitro level and x position.
 */
using UnityEngine;

/// <summary>
/// Keeps only the latest Collision2D it received.
/// </summary>
public class HitProjector  : MonoBehaviour{
	public Collision2D lastCollision;
	void Start () {
	
	}
	
	void Update () {
	
	}
	void OnCollisionEnter2D(Collision2D coll) {
		lastCollision = coll;
	}
}

public class SpaceShip : MonoBehaviour {


	public GameObject mothership;
	
	public Vector3 avgDummy;
	public SpaceShipDummy dummy;
	public Nitro nitro;
	public GameObject spaceShip;
	public Vector2 startDirection;
	public Cursor cursor ;
	public Target target;
	

	
	
	
	
	public GameObject shipCabin;
	public Thruster thruster1;
	public Thruster thruster2;
	public float maxSpeed;
	
	public Vector3 CurrentSpeed { get; private set; }
	
	public float bulletSize;
	public float steerForce;
	public float nitroEngageSpeed;
	public float nitroSpeed;
	/// <summary>
	/// The nitro level runs from 0 to 1; GoNitro raises it and CoolDown lowers it, each at
	/// nitroEngageSpeed per second.
	/// </summary>
	private float currentNitro;
	
	public float startVelocity = 35;
	public float endVelocity = 70;
	public float worldSize = 110f;
	/// <summary>
	/// Velocity cached for this frame and used to scale the steering forces.
	/// </summary>
	private float nowVelocity = 70f;
	
	// Use this for initialization
	void Start () {
		startDirection = startDirection.normalized;
		dummy.rigidbody2D.velocity = startDirection * startVelocity;
		avgDummy = dummy.transform.position;
	
		// The ship starts parked.
		Attach();
	}
	
	
	private bool attached;
	
	public void Attach(){
		attached = true;
		// Sleeping the body and disabling its collider keep it still and out of collisions while
		// parked.
		dummy.rigidbody2D.Sleep();
		dummy.collider2D.enabled = false;
		thruster1.NoPower();
		thruster2.NoPower();
		cursor.HideEnergy();
		if(thruster1.smokeSystem != null){
			thruster1.smokeSystem.particleSystem.Clear();
		}
		
		if(thruster2.smokeSystem != null){
			thruster2.smokeSystem.particleSystem.Clear();
		}
	}
	public void Detach(){
		attached = false;
		dummy.rigidbody2D.WakeUp();
		
		
		dummy.collider2D.enabled = true;
		thruster1.NoPower();
		thruster2.NoPower();
		cursor.ShowEnergy();
		
		if(thruster1.smokeSystem != null){
			thruster1.smokeSystem.particleSystem.Clear();
		}
		
		if(thruster2.smokeSystem != null){
			thruster2.smokeSystem.particleSystem.Clear();
		}
	}
	
	public float Velocity { 
		get {
			float v = ObstacleManager.get().PercentComplete;
			
			// A linear blend: with 35 and 70 at 40% complete, 35×0.6 + 70×0.4 = 49.
			return startVelocity * (1 - v) + endVelocity * v;
		}
	}
		
	
	private void AttachProtocol(){
		if(attached){
			// Releasing the button detaches the ship, but the rest of this branch still runs this
			// frame, so the launch starts from the parked spot.
			if(Input.GetMouseButtonUp(0)){
				Detach();
			}
			// The parked dummy sits 4 units above the mothership, facing up at 90°. avgDummy snaps
			// there so no trailing lag is left at launch.
			dummy.transform.position = mothership.transform.position + Vector3.up*4;
			avgDummy = dummy.transform.position;
			spaceShip.transform.eulerAngles = new Vector3(0,0,90);
			spaceShip.transform.position = avgDummy;
			thruster1.NoPower();
			thruster2.NoPower();
			dummy.rigidbody2D.velocity = Velocity * startDirection;
			cursor.HideEnergy();
		}else {
			cursor.ShowEnergy();
		}
	}
	
	
	void LateUpdate () {
		
		AttachProtocol();
		
		nowVelocity = Velocity;
		
		//Set constant velocity
		dummy.rigidbody2D.velocity = dummy.rigidbody2D.velocity.normalized * nowVelocity;
		
		//Give a bit extra velocity when using Nitro
		dummy.rigidbody2D.velocity = dummy.rigidbody2D.velocity + dummy.rigidbody2D.velocity * nitroSpeed * currentNitro;
		
		//Move ship to centre of balls
		Vector3 actualDummy = avgDummy * 0.5f + dummy.transform.position * 0.5f;
		// actualDummy lies halfway between the old average and the dummy, so the sprite trails the
		// body. shipSpeed is the remaining half-gap over deltaTime and sets the heading.
		Vector3 shipSpeed = (dummy.transform.position - actualDummy)/Time.deltaTime;
		CurrentSpeed = shipSpeed;
		
		Vector3 norm = shipSpeed.normalized;
		
		Vector3 angle = new Vector3(0,0,Mathf.Atan2(norm.y,norm.x));
		
		
		
		if(!attached){
			// Quaternion.EulerAngles takes radians, so the Atan2 result is used without
			// conversion.
			spaceShip.transform.rotation = Quaternion.EulerAngles(angle);
			spaceShip.transform.position = avgDummy;
		
		}
		// From here on, forward is the sprite's actual facing, so a parked ship casts straight up.
		shipSpeed = spaceShip.transform.rotation * Vector3.right;
		
		
		Vector3 sideOffset = V.left1(shipSpeed) * bulletSize / 1.999f;
		
		Vector3 left = spaceShip.transform.position + sideOffset;
		Vector3 right = spaceShip.transform.position - sideOffset;
		
		
		
		// The two casts start sideOffset to either side of the ship's centre and reach 100 units
		// along its facing.
		RaycastHit2D[] leftHits = Physics2D.LinecastAll(left, left + shipSpeed * 100);
		RaycastHit2D[] rightHits = Physics2D.LinecastAll(right, right + shipSpeed * 100);
		
		
		avgDummy = actualDummy;
		
		// With no hit on either edge the method returns early, skipping the target and audio below.
		if(leftHits.Length == 0){
			return;
		}
		if(rightHits.Length == 0){
			return;
		}
		
		// LinecastAll lists hits nearest first. When the first hit is the dummy's own collider,
		// the next one is used.
		RaycastHit2D hit1 = leftHits.Length > 1 && leftHits[0].transform == dummy.transform ? leftHits[1] : leftHits[0];
		RaycastHit2D hit2 = rightHits.Length > 1 && rightHits[0].transform == dummy.transform ? rightHits[1] : rightHits[0];


		Debug.DrawLine(left, hit1.point, Color.red, 0.01f);
		Debug.DrawLine(right, hit2.point, Color.red, 0.01f);
		
		// The nearer edge hit wins, and the offset is undone so the marker lands in line with the
		// ship's centre.
		if(Vector3.Distance(hit2.point,right) < Vector3.Distance(hit1.point,left)){
			target.Reposition(V.v3(hit2.point)+sideOffset);
		}else{
			target.Reposition(V.v3(hit1.point)-sideOffset);
		}
		
		
		
		
		AudioSource ass = GetComponent<AudioSource>();
		
		// Nitro from 0 to 1 raises engine pitch from 1 to 1.2 and volume from 0.4 to 0.55. Pan is
		// x over worldSize clamped to ±1, so x 55 with size 110 pans 0.5 to the right.
		ass.pitch = 1+currentNitro*0.2f;
		ass.volume = currentNitro*(0.15f)+0.4f;
		ass.pan = Mathf.Clamp(avgDummy.x/(worldSize),-1,1);
		
		
		ass = nitro.GetComponent<AudioSource>();
		
		ass.volume = currentNitro*(0.8f);
		ass.pan = Mathf.Clamp(avgDummy.x/(worldSize),-1,1);
	}
	
	
	
	
	
	
	public void SteerLeft(){
		// The sideways force grows with the current speed, so turning stays proportional as the
		// ship speeds up.
		dummy.rigidbody2D.AddForce(V.left1(dummy.rigidbody2D.velocity) * nowVelocity * steerForce);
		thruster1.LowPower();
		thruster2.ExtremePower();
		CoolDown();
	}
	public void SteerRight(){
		dummy.rigidbody2D.AddForce(V.right1(dummy.rigidbody2D.velocity) * nowVelocity  * steerForce);
		thruster1.ExtremePower();
		thruster2.LowPower();
		CoolDown();
		
	}
	
	public bool TryReversing(Vector3 from){
		Vector2 dir = (from - dummy.transform.position).normalized;
		float dot = Vector2.Dot(dummy.rigidbody2D.velocity.normalized, dir);
		if(dot <-0.3f){
			Debug.Log("Reverse! Turned off the feature, so doesnt work. but it was detected :>");
			return false;
		}
		return false;
	}
	
	
	public void Pull(Vector3 from){
		if(attached){
			return;
		}
		
		Vector2 dir = (from - dummy.transform.position).normalized;
		// The pull force also scales with the current speed; the velocity is renormalized in the
		// next LateUpdate, so only the direction changes.
		dummy.rigidbody2D.AddForce(dir * nowVelocity  * steerForce);
		
		Vector3 cross = Vector3.Cross(dummy.rigidbody2D.velocity, dir);
		
		// The z sign of the cross product shows which side of the heading the pull point lies on.
		// A negative value means the right side and fires thruster1 hard.
		if(cross.z < 0){
			thruster1.ExtremePower();
			thruster2.LowPower();
		}else{
			thruster1.LowPower();
			thruster2.ExtremePower();
		}
		
		CoolDown();
	}
	
	
	
	public void GoStraight(){
		if(attached){
			return;
		}
		thruster1.HighPower();
		thruster2.HighPower();
		
		CoolDown();
	}
	
	/// <summary>
	/// Every steering command except GoNitro calls this, so nitro drains whenever it isn't held. A
	/// parked ship keeps its level unchanged.
	/// </summary>
	protected void CoolDown(){
		if(attached){
			return;
		}
		currentNitro = Mathf.Max(0, currentNitro - Time.deltaTime * nitroEngageSpeed);
		nitro.NoNitro();
	}
	
	public void GoNitro(){
		if(attached){
			return;
		}
		// At nitroEngageSpeed 2, 0.3 s of holding reaches 0.6; IsNitro needs more than 0.5 before
		// the flame shows.
		currentNitro = Mathf.Min(1, currentNitro + Time.deltaTime * nitroEngageSpeed);
		
		thruster1.ExtremePower();
		thruster2.ExtremePower();
		CameraManager.get().Shake(0.2f);
		if(IsNitro()){
			nitro.UsingNitro();
		}else{
			nitro.NoNitro();
		}
	}
	
	public bool IsNitro(){
		return currentNitro > 0.5f;
	}
}
