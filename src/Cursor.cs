/*
 * Eases this object toward a target built from the point 100 units along the camera ray under the
 * mouse, and shows or hides its energy and puller objects together.
 */
using UnityEngine;
using System.Runtime.CompilerServices ;

public class Cursor : MonoBehaviour {
	
	public Energy energy;
	public Puller puller;
	
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
		var v = transform.position ;
		var ray = Camera.main.ScreenPointToRay ( Input.mousePosition ) ;
		var tgt =  V.z ( ray.GetPoint ( 100 ), v.z );
		
		// Keeps 0.6 of the gap each frame, e.g. 10 units become 6, then 3.6, so the speed depends
		// on frame rate, not on time.
		transform.position = v * 0.6f + tgt * 0.4f ;
	}
	
	public void HideEnergy () {
		energy.gameObject.SetActive ( false ) ;
		puller.gameObject.SetActive ( false );
	}
	
	public void ShowEnergy () {
		energy.gameObject.SetActive ( true ) ;
		puller.gameObject.SetActive ( true ) ;
	}
}
