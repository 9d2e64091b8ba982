/*
 * Flash sprite that takes a random size, then fades out and shrinks over a short time before
 * destroying itself.
 */
using UnityEngine;

public class Flash : MonoBehaviour {

	public float minSize;
	public float maxSize;

	public float vanishSpeed=20;

	float hide;

	SpriteRenderer sr;
	Vector3 baseSize;

	// Use this for initialization
	void Start () {
		float s=Random.Range(minSize,maxSize);

		transform.localScale=transform.localScale*s;

		sr=GetComponent<SpriteRenderer>();

		// Read after the random scaling, so the shrink works relative to the randomised size.
		baseSize=transform.localScale;
	}
	
	// Update is called once per frame

	void Update () {
		// With the default vanishSpeed of 20, hide passes 1 after about 0.05 seconds.
		hide+=Time.deltaTime*vanishSpeed;

		if(hide>1){
			Destroy(gameObject);
		}else{
			float f=Ease.oExponential(hide, 1, -1, 1);

			sr.color=new Color(sr.color.r,sr.color.g,sr.color.b,f);

			float s=Ease.oCubic(hide, 0.7f, 0.3f, 1);
			transform.localScale=baseSize*s;	
		}
	}
}
