/*
 * Animates two flame transforms and a smoke particle system for a thruster. A power level from 0
 * to 1.3, chosen through the four setters, scales the flame height and the smoke lifetime and
 * size, and turns the smoke off near zero.
 */
using UnityEngine;

public class Thruster:MonoBehaviour {
	Vector3 s1;
	Vector3 s2;

	public Transform fire1;
	public Transform fire2;

	public GameObject smokePrefab;
	GameObject smoke;

	public ParticleSystem smokeSystem;

	float normalLifetime;
	float normalSize;
	float baseEmission;

	float power=1;

	public void NoPower(){
		power=0;
	}

	public void LowPower(){
		power=0.7f;
	}

	public void HighPower(){
		power=1;
	}

	public void ExtremePower(){
		power=1.3f;
	}

	// Use this for initialization
	void Start () {
		s1=fire1.transform.localScale;
		s2=fire2.transform.localScale;

		// The smoke is a child of this object at its origin, so it follows the thruster; emission
		// stays off until the first Update decides it.
		smoke=(GameObject)Instantiate(smokePrefab);
		smoke.transform.parent=transform;
		smoke.transform.localPosition=Vector3.zero;

		smokeSystem=smoke.GetComponent<ParticleSystem>();
		smokeSystem.enableEmission=false;

		// Baselines taken once, so each Update scales from the prefab values instead of
		// compounding.
		normalLifetime=smokeSystem.startLifetime;
		normalSize=smokeSystem.startSize;
		baseEmission=smokeSystem.emissionRate;
	}
	
	// Update is called once per frame
	void Update () {
		// Each frame moves the scale halfway toward a randomly jittered target, which smooths the
		// flicker; with power 0 the flame height halves every frame toward zero.
		fire1.localScale=0.5f*fire1.localScale+0.5f*new Vector3(s1.x*Random.Range(0.9f,1.1f),s1.y*Random.Range(0.7f, 1.3f)*power,s1.z);
		fire2.localScale=0.5f*fire2.localScale+0.5f*new Vector3(s2.x*Random.Range(0.9f,1.1f),s2.y*Random.Range(0.7f, 1.3f)*power,s2.z);


		smokeSystem.startLifetime=normalLifetime*power;
		smokeSystem.startSize=normalSize*power;

		// Of the four setters, only NoPower brings power below this threshold.
		if(power<0.1f){
			smokeSystem.emissionRate=0;
			smokeSystem.enableEmission=false;
		}else{
			smokeSystem.emissionRate=baseEmission;
			smokeSystem.enableEmission=true;
		}
	}
}
