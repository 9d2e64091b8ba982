using UnityEngine;

/// <summary>
/// Easing curves in the (t, b, c, d) form: t is the time so far, b the begin value, c the total
/// change and d the duration. Each returns b at t = 0 and b + c at t = d. The i forms start slow,
/// the o forms end slow and the io forms do both.
/// </summary>
static class Ease {

    public static float iCubic(float t, float b, float c, float d) {
        t /= d;
        return c * t * t * t + b;
    }

    public static float oCubic(float t, float b, float c, float d) {
        t = t / d - 1;
        return c * (t * t * t + 1) + b;
    }

    /// <summary>
    /// Cubic in for the first half, cubic out for the second; at t = d/2 it is halfway, b + c/2.
    /// </summary>
    public static float ioCubic(float t, float b, float c, float d) {
        t /= d / 2;
        if (t < 1) {
            return c / 2 * t * t * t + b;
        }
        t -= 2;
        return c / 2 * (t * t * t + 2) + b;
    }

    /// <summary>
    /// The Vector3 forms ease every component with the same curve, so the result lies on the
    /// straight line from b to b + c.
    /// </summary>
    public static Vector3 iCubic(float t, Vector3 b, Vector3 c, float d) {
        return b + c * iCubic(t, 0f, 1f, d);
    }

    public static Vector3 oCubic(float t, Vector3 b, Vector3 c, float d) {
        return b + c * oCubic(t, 0f, 1f, d);
    }

    public static float oQuartic(float t, float b, float c, float d) {
        t = t / d - 1;
        return -c * (t * t * t * t - 1) + b;
    }

    /// <summary>
    /// The exponential curves only approach their ends (2^-10 short), so t at or before 0 gives
    /// exactly b and t at or past d gives exactly b + c. This also keeps them from overshooting
    /// when a caller's time runs a frame past d.
    /// </summary>
    public static float iExponential(float t, float b, float c, float d) {
        if (t <= 0) {
            return b;
        }
        if (t >= d) {
            return b + c;
        }
        return c * Mathf.Pow(2, 10 * (t / d - 1)) + b;
    }

    public static float oExponential(float t, float b, float c, float d) {
        if (t <= 0) {
            return b;
        }
        if (t >= d) {
            return b + c;
        }
        return c * (1 - Mathf.Pow(2, -10 * t / d)) + b;
    }

    public static float ioExponential(float t, float b, float c, float d) {
        if (t <= 0) {
            return b;
        }
        if (t >= d) {
            return b + c;
        }
        t /= d / 2;
        if (t < 1) {
            return c / 2 * Mathf.Pow(2, 10 * (t - 1)) + b;
        }
        return c / 2 * (2 - Mathf.Pow(2, -10 * (t - 1))) + b;
    }

    /// <summary>
    /// The circular curves are quarter circles. Outside 0..d the root would be of a negative
    /// number, so it is held at zero rather than returning NaN.
    /// </summary>
    public static float iCircular(float t, float b, float c, float d) {
        t /= d;
        return -c * (Mathf.Sqrt(Mathf.Max(0f, 1 - t * t)) - 1) + b;
    }

    public static float oCircular(float t, float b, float c, float d) {
        t = t / d - 1;
        return c * Mathf.Sqrt(Mathf.Max(0f, 1 - t * t)) + b;
    }
}
