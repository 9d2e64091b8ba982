using UnityEngine;

public class RemoveTimer : MonoBehaviour {

	public float minLifetime = 10f;
	public float maxLifetime = 20f;
	float myLifetime;

	// Use this for initialization
	void Start () {
		// The lifetime is chosen once, uniformly between the min and max values, and the object is
		// destroyed when it runs out.
		myLifetime = Random.Range(minLifetime, maxLifetime);
	}
	
	// Update is called once per frame
	void Update () {
		myLifetime -= Time.deltaTime;
		if(myLifetime < 0 )
			Destroy(gameObject);
	}
}
