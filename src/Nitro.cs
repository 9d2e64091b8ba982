/*
 * A flame sprite whose scale jitters every frame. Its alpha fades in or out over 1/alphaSpeed
 * seconds when SpaceShip switches it with UsingNitro or NoNitro.
 */
using UnityEngine;

public class Nitro : MonoBehaviour {
	private SpriteRenderer sr;
	
	private Vector3 baseScale;
	
	public float alphaSpeed = 5;
	private bool nitroPreviously;
	private bool isNitro;
	private float alphaTime;
	// Use this for initialization
	void Start () {
		sr = renderer as SpriteRenderer;
		baseScale = transform.localScale;
	}
	
	// Update is called once per frame
	void Update () {
		
		// A state change restarts the fade. nitroPreviously is updated only while a fade runs,
		// which includes the frame where it restarts.
		if(isNitro != nitroPreviously){
			alphaTime = 0;
		}
		
		// Random factors of 0.8–1.3 and 0.9–1.1, plus a random ±1 sign, are drawn again every
		// frame.
		transform.localScale = V.timesY(V.times(baseScale,new Vector3(Random.Range(0.8f, 1.3f),Random.Range(0.9f, 1.1f),0)),
			Mathf.Sign(Random.Range(-1f, 1f)));
		
		if(alphaTime >= 1){
			return;
		}
		
		alphaTime += Time.deltaTime * alphaSpeed;
		alphaTime = Mathf.Clamp01(alphaTime);
		Color c = sr.color;
		c.a = Ease.ioExponential(isNitro ? alphaTime : 1-alphaTime, 0, 1, 1);
		sr.color = c;
		
		
		nitroPreviously = isNitro;
		
		
	}
	
	public void UsingNitro(){
		isNitro = true;
	}
	public void NoNitro(){
		isNitro = false;
	}
}
