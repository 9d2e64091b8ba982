/*
 * Lays out one text object per string from a prefab and scrolls the list with the mouse pointer.
 * Start stacks the copies 6 local units apart under this transform and links each copy's Clicker
 * back here, while Update logs hovers and moves the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class TExtjes : MonoBehaviour {
	public GameObject textdinen;
	public List<string> textjes; 
	// Use this for initialization
	void Start () {
		int i = 0;
		foreach(string s in textjes){
			GameObject deze = (GameObject)Instantiate (textdinen);
			deze.GetComponent<TextMesh>().text = s;
			deze.transform.parent = transform;
			deze.transform.localPosition = Vector3.down * i * 6f;
			deze.transform.localScale = new Vector3(.4f, .4f, .4f);
			deze.GetComponent<Clicker>().link = this;
			i++;
		}
	}
	
	// Update is called once per frame
	void Update () {
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit[] hits = Physics.RaycastAll(ray);
		foreach(RaycastHit hit in hits){
			if(hit.transform.gameObject.GetComponent<Clicker>()!=null)
			     Debug.Log("CUSTOM HOVER");
		}
		// The ray's point 100 units out drives scrolling: below y -20 the list moves down, above
		// 20 it moves up, at 10 units per second.
		Vector3 last = ray.GetPoint(100);
		if(last.y < -20){
			transform.position = transform.position - Vector3.up * 10 * Time.deltaTime;
		}
		if(last.y > 20){
			transform.position = transform.position + Vector3.up * 10 * Time.deltaTime;
		}
	}

	public void hover(Clicker c){
		Debug.Log ("clicker");
	}
}
