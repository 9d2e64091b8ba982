using UnityEngine;

public class ClickDetector : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Unity calls this when the mouse is released over the same collider it was pressed on, so the
	/// object needs a collider.
	/// </summary>
	void OnMouseUpAsButton(){
		Debug.Log ("Yay, somebody clicked the text!");
	}
}
