/*
 * A player-driven paddle. Each frame it follows the mouse along x, squashes by its horizontal
 * speed and latches key and click presses. Each physics step turns input into ship commands: nitro
 * with both buttons, a pull with the left button, otherwise straight flight, each drawing on
 * Cursor energy. Holding the down arrow slows time, and releasing it eases time back to normal.
 * CurrentSpeed is read by the ship's dummy body when the two touch.
 */
using UnityEngine;

public class Mothership : MonoBehaviour {

	private Vector3 avgPreviousPosition;
	public SpaceShip ship;
	public Cursor cursor;
	
	public float reverseEnergyCost = 0.9f;
	

	public Vector3 CurrentSpeed { get; private set; }

	public float maxSpeed = 10f;
	public float friction = 0.4f;
	
	
	private Vector3 originalScale;
	// Presses seen by Update, held for the next physics step, which may come in a later frame.
	private bool killPressed, pullPressed;
	
	// Use this for initialization
	void Start () {
		avgPreviousPosition = transform.position;
		originalScale = transform.localScale;
	}
	
	// Update is called once per frame
	void Update () {
		
		// Moving 4 units from the average with maxSpeed 10 gives 0.4, so x grows by a factor of
		// 1.2 and y shrinks to 0.6. The 0.8 cap keeps y at least 0.2 of its original size.
		float nowSpeed = Mathf.Min(0.8f, Mathf.Min(1,Mathf.Abs(avgPreviousPosition.x-transform.position.x)/maxSpeed));
		CurrentSpeed = (transform.position - avgPreviousPosition)/Time.deltaTime;
		transform.localScale = new Vector3(originalScale.x*(1+nowSpeed*0.5f),originalScale.y*(1-nowSpeed),originalScale.z);
		
		
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		// The point 100 units along the mouse ray supplies only x; y and z stay where they are.
		Vector3 hit = ray.GetPoint(100);
		Vector3 pos = transform.position;
		transform.position = new Vector3(hit.x,pos.y,pos.z);
		
		killPressed |= Input.GetKeyDown(KeyCode.Space);
		pullPressed |= Input.GetMouseButtonDown(0);
	}
	
	
	void FixedUpdate(){
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		Vector3 hit = ray.GetPoint(100);
		
		// The puller falls back to not pulling at the start of each step, and only the pull branch
		// turns it on again.
		cursor.puller.NotPulling();
		
		if(killPressed){
			Game.get().health = 0;
			Game.get().KillPlayer();
		}
		
		if(Input.GetKeyDown(KeyCode.Return)){
		}
		
		if(Input.GetKey(KeyCode.UpArrow)){
		}
		
		
		if(Input.GetKey(KeyCode.DownArrow)){
			Time.timeScale = Mathf.Max(0.05f,Time.timeScale * 0.9f);
		}else{
			// Each step closes a quarter of the gap to normal speed, so a scale of 0.2 becomes 0.4
			// and then 0.55.
			Time.timeScale = Time.timeScale * 0.75f + 0.25f;
		}
		
		if(Input.GetMouseButton(0) && Input.GetMouseButton(1)){
			if(cursor.energy.Available() ){
				cursor.energy.Use();
				ship.GoNitro();
			}else{
				ship.GoStraight();
			}
		}else if(Input.GetMouseButton(0)){
			if(cursor.energy.Available()){
				cursor.energy.Use();
				cursor.puller.Pulling();
				// Reversing is tried only on the first step after a press and only with more
				// than reverseEnergyCost in stock.
				if(pullPressed && cursor.energy.Current > reverseEnergyCost && ship.TryReversing(hit)){
					cursor.energy.Consume(reverseEnergyCost);
				}
				ship.Pull(hit);
			}else{
				ship.GoStraight();
			}
		}else{
			ship.GoStraight();
		}
		





		// The average halves its gap each step, so Update measures speed and squash against a
		// lagging position.
		avgPreviousPosition = avgPreviousPosition * 0.5f + transform.position * 0.5f;
		killPressed = false;
		pullPressed = false;

		
	}
}
