/*
 * On mouse hover, passes itself to link.hover and writes a debug log line.
 */
using UnityEngine;

public class Clicker : MonoBehaviour {

	public TExtjes link;

	void Start () {
		
	}

	void Update () {
		
	}

	void OnMouseOver(){
		link.hover(this);
		Debug.Log("yoyoyoy hovert");
	}
}
