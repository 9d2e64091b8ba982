/*
 * Shows a text string that fades out over a random lifetime and then destroys itself.
 */
using UnityEngine;

public class JumpText : MonoBehaviour {

	public string txt;

	public float minLifetime = 1;
	public float maxLifetime = 2;

	public Color txtColor=Color.white;

	TextMesh tm;
	float lifetime;

	float currentLifetime;

	/// <summary>
	/// Must run before Start, which draws the lifetime from these two bounds; setting both fixes
	/// the lifetime to exactly f seconds.
	/// </summary>
	public void ScaleDuration(float f){
		minLifetime=f;
		maxLifetime=f;
	}

	// Use this for initialization
	void Start () {	
		lifetime=Random.Range(minLifetime,maxLifetime);

		currentLifetime=lifetime;

		tm=GetComponent<TextMesh>();

		tm.text=txt;
		tm.color=txtColor;
	}
	
	// Update is called once per frame
	void Update () {
		float f=currentLifetime/lifetime;
		// f runs from 1 down to 0, and 1-(1-f)^5 keeps the text nearly opaque until the end: at f
		// = 0.5 alpha is still about 0.97.
		tm.color=new Color(tm.color.r, tm.color.g, tm.color.b, 1-Mathf.Pow(1-f,5));

		currentLifetime-=Time.deltaTime;

		if(currentLifetime<0){
			Destroy(gameObject);
		}
	}
}
