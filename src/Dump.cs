using UnityEngine;

public class Dump : MonoBehaviour {
	
	static Dump myself;
	
	public static Dump get(){
		return myself;
	}
	
	/// <summary>
	/// Reparents under the Dump object. It fails if called before Dump's Start has set myself.
	/// </summary>
	public static void me(Transform t){
		t.parent = myself.transform;
	}
	public static void me(GameObject go){
		go.transform.parent = myself.transform;
	}

	// Use this for initialization
	void Start () {
		myself = this;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
