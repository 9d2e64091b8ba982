using UnityEngine;

/// <summary>
/// Lifts its object up from where it was spawned and lets it settle back a little. It sits next
/// to JumpText on the jump-text prefab, and its duration is set the same way as JumpText's
/// lifetime, so the jump lasts as long as the text.
/// </summary>
public class Jumper : MonoBehaviour {

    public float minDuration = 1;
    public float maxDuration = 2;

    /// <summary>
    /// How far up the object rises, in world units.
    /// </summary>
    public float height = 1;

    /// <summary>
    /// The part of the duration spent rising; the rest is spent settling back.
    /// </summary>
    public float risePart = 0.4f;

    /// <summary>
    /// The part of height given back while settling: with 0.25 and height 1 the object ends 0.75
    /// above its start.
    /// </summary>
    public float settleBack = 0.25f;

    Vector3 startPosition;
    float duration;
    float time;

    public void ScaleDuration(float f) {
        minDuration = f;
        maxDuration = f;
    }

    // Use this for initialization
    void Start() {
        // After ScaleDuration, min equals max, so the duration is fixed. It must be set before
        // Start runs, as must the spawn position.
        duration = Random.Range(minDuration, maxDuration);
        startPosition = transform.position;
        time = 0;
    }

    // Update is called once per frame
    void Update() {
        float riseTime = duration * risePart;
        float y;
        // Each branch only divides by a duration that its own condition shows is above zero.
        if (time < riseTime) {
            y = Ease.oCubic(time, 0, height, riseTime);
        } else if (time < duration) {
            y = Ease.iCubic(time - riseTime, height, -height * settleBack, duration - riseTime);
        } else {
            y = height - height * settleBack;
        }
        transform.position = startPosition + Vector3.up * y;

        time += Time.deltaTime;
    }
}
