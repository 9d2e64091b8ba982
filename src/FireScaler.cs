/*
 * Each frame, scales the object from its Start scale by a factor between 1 and 1.3, with a
 * slightly jittered phase.
 */
using UnityEngine;

public class FireScaler : MonoBehaviour {
    private Vector3 baseScale;

    void Start() {
        baseScale = transform.localScale;
    }
    
    void Update() {
        transform.localScale = V.timesY(baseScale, 1.0f + 0.3f*Mathf.Abs(Mathf.Sin(Time.realtimeSinceStartup * 5 + Random.Range(0.0f, 0.1f))));
    }
    
}
