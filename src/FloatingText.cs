/*
 * Gives a text object a background frame: on its first Update it sets the text's sorting, spawns
 * the frame one sorting step behind it, and passes the frame a tinted material and offsets.
 */
using UnityEngine;

public class FloatingText : MonoBehaviour {

	public float cutOffSize=1;

	public float xOffset=1;
	public float yOffset=1;

	public GameObject textFrame;

	public Material material;

	public int sortingLayerID=4;//active layer
	public int sortingOrder=10;

	public Color color;

	bool done=false;

	TextFrame tf;

	// Use this for initialization

	void Start () {
		// Works on a copy, so setting its colour below leaves the shared material asset unchanged.
		material=(Material)Instantiate(material);
	}
	
	// Update is called once per frame
	void Update () {
		// Runs its setup only once.
		if(done){
			return;
		}

		done=true;

		renderer.sortingLayerID=sortingLayerID;
		renderer.sortingOrder=sortingOrder;
		
		if(textFrame!=null){
			GameObject frame=(GameObject)Instantiate(textFrame,transform.position, Quaternion.identity);
			frame.transform.localScale=Vector3.one;

			frame.renderer.sortingLayerID=sortingLayerID;
			frame.renderer.sortingOrder=sortingOrder-1;
			
			Dump.me(frame);

			// The frame adds the cut-off back when it builds its corners, so with the defaults of
			// 1 both offsets reach the frame as 0.
			xOffset-=cutOffSize;
			yOffset-=cutOffSize;

			material.color=color;
			
			tf=frame.GetComponent<TextFrame>();
			tf.textFloater=gameObject;
			tf.material=material;
			tf.cutOffSize=cutOffSize;
			tf.xOffset=xOffset;
			tf.yOffset=yOffset;
		}
	}
}
