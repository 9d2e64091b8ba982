/*
 * Spawns jump text prefabs through a static instance; the overloads fill in the defaults of scale
 * 1, white and duration scale 1, and all of them lead to the five-argument Spawn.
 */
using UnityEngine;

public class JumpTextManager : MonoBehaviour {

	public GameObject jumpText;

	/// <summary>
	/// Set in Start, so get returns null until this component has started.
	/// </summary>
	static JumpTextManager myself;

	public static JumpTextManager get(){
		return myself;
	}

	// Use this for initialization
	void Start () {
		myself=this;
	}

	public void Spawn(Vector3 location, float scale, string text){
		Spawn (location,scale,text,Color.white,1);
	}

	public void Spawn(Vector3 location, float scale, string text, float durationScale){
		Spawn (location,scale,text,Color.white, durationScale);
	}

	public void Spawn(Vector3 location, string text, Color color, float durationScale){
		Spawn (location,1,text,color, durationScale);
	}

	public void Spawn(Vector3 location, string text, Color color){
		Spawn (location,1,text,color, 1);
	}

	/// <summary>
	/// The text, colour and duration are written right after Instantiate, before JumpText.Start
	/// reads them. The prefab must carry both JumpText and Jumper components. Scale multiplies the
	/// prefab's own scale.
	/// </summary>
	public void Spawn(Vector3 location, float scale, string text, Color color, float durationScale){
		GameObject r=(GameObject)Instantiate (jumpText);
		r.transform.position=location;
		r.transform.localScale=r.transform.localScale*scale;

		Dump.me(r);

		JumpText jt=r.GetComponent<JumpText>();
		
		jt.txt=text;
		jt.txtColor=color;

		jt.ScaleDuration(durationScale);

		Jumper j=r.GetComponent<Jumper>();

		j.ScaleDuration(durationScale);
	}
}
