using UnityEngine;

/// <summary>
/// Lifts its object one unit up from where it was spawned. It sits next to JumpText on the
/// jump-text prefab, and its duration is set the same way as JumpText's lifetime, so the jump
/// lasts as long as the text.
/// </summary>
public class Jumper : MonoBehaviour {

	public float minDuration = 1;
	public float maxDuration = 2;

	Vector3 startPosition;
	float duration;
	float time;

	public void ScaleDuration(float f){
		minDuration=f;
		maxDuration=f;
	}

	// Use this for initialization
	void Start () {
		// After ScaleDuration, min equals max, so the duration is fixed. It must be set before
		// Start runs, as must the spawn position.
		duration=Random.Range(minDuration,maxDuration);
		startPosition=transform.position;
	}

	// Update is called once per frame
	void Update () {
		transform.position=startPosition+Vector3.up*Ease.oCubic(Mathf.Min(time,duration),0,1,duration);

		time+=Time.deltaTime;
	}
}
