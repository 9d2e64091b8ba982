/*
 * A marker that SpaceShip places at the predicted obstacle hit. It spins steadily and, each frame,
 * aims and stretches a laser sprite between itself and laserSource. Reposition moves it and fades
 * the marker and the laser's first child in with a cubic ease. The fade restarts whenever the
 * marker jumps farther than alphaDistanceTheshold in one call.
 */
using UnityEngine;

public class Target : MonoBehaviour {

	public GameObject target;
	public GameObject laser;
	public GameObject laserSource;
	
	
	private Vector3 previousPosition;
	
	public float rotationSpeed = 20;
	public float distanceScalar = 20;
	public float alphaDistanceTheshold = 5;
	public float alphaSpeed = 4;
	
	private float rotation;
	private float easeTime;
	
	// Use this for initialization
	void Start () {
		rotation = 0;
		previousPosition = transform.position;
		easeTime = 0;
	}
	
	// Update is called once per frame
	void Update () {
		rotation += rotationSpeed * Time.deltaTime;
		target.transform.eulerAngles = new Vector3(0,0,rotation);
		
		Vector3 dir = laserSource.transform.position-transform.position;
		// Quaternion.EulerAngles takes radians. dir runs from the marker to the source, so the
		// laser points toward the source.
		laser.transform.rotation = Quaternion.EulerAngles(new Vector3(0,0,Mathf.Atan2(dir.y,dir.x)));
		// Length is distance over distanceScalar, so 40 units with a scalar of 20 gives an x scale
		// of 2.
		laser.transform.localScale = new Vector3(dir.magnitude/distanceScalar,1,1);
	}
	
	public void Reposition(Vector3 pos){
		
		transform.position = pos;
		
		Vector3 diff = transform.position - previousPosition;
		
		// Small moves keep the fade's progress; a large jump resets it to 0 so the fade starts
		// over.
		easeTime = diff.magnitude > alphaDistanceTheshold ? 0 : easeTime;
		
		if(easeTime < 1){
			// With alphaSpeed 4, the fade completes after about 0.25 s worth of calls.
			easeTime += Time.deltaTime * alphaSpeed;
			float alpha = Ease.ioCubic(easeTime, 0, 1, 1);
			var sr = target.GetComponent<SpriteRenderer>();
			sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, alpha);
			sr = laser.transform.GetChild(0).GetComponent<SpriteRenderer>();
			sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, alpha);
		}
		
		previousPosition = transform.position;
		
		
	}
}
