/*
 * Static helpers that build new Vector3 and Color values rather than changing their inputs:
 * componentwise scaling, replacing or negating one component, color conversion, random directions,
 * and quarter turns about the z axis. The random helpers draw each chosen axis independently and
 * normalize the sum, so results lie on the unit circle or sphere but are not evenly spread over
 * it.
 */
using UnityEngine;

class V {
    public static Vector3 v3(Vector2 v) {
        // Widening a Vector2 this way sets z to 0.
        return (Vector3) v;
    }
    /// <summary>
    /// Adds the same scalar to every component, so (1,2,3) with 0.5 gives (1.5,2.5,3.5).
    /// </summary>
    public static Vector3 add(Vector3 v, float val) {
        return new Vector3(v.x + val, v.y + val,  v.z + val) ;
    }
    public static Vector3 times(Vector3 v, float val) {
        return new Vector3(v.x* val, v.y* val,  v.z* val) ;
    }
    /// <summary>
    /// This is a componentwise product, not a dot or cross product: (1,2,3) with (2,2,0) gives
    /// (2,4,0).
    /// </summary>
    public static Vector3 times(Vector3 v1, Vector3 v2) {
        return new Vector3(v1.x* v2.x, v1.y* v2.y,  v1.z* v2.z) ;
    }
    public static Vector3 timesX(Vector3 v1, float v) {
        return new Vector3(v1.x* v, v1.y,  v1.z) ;
    }
    public static Vector3 timesY(Vector3 v1, float v) {
        return new Vector3(v1.x, v1.y* v,  v1.z) ;
    }
    public static Vector3 timesZ(Vector3 v1, float v) {
        return new Vector3(v1.x, v1.y,  v1.z* v) ;
    }
    public static Vector3 flipx(Vector3 v) {
        return new Vector3 (-v.x, v.y, v.z);
    }
    public static Vector3 flipy(Vector3 v) {
        return new Vector3 (v.x, -v.y, v.z);
    }
    public static Vector3 z(Vector3 v, float z) {
        return new Vector3 (v.x, v.y, z);
    }
    public static Vector3 x(Vector3 v, float x) {
        return new Vector3 (x, v.y, v.z);
    }
    public static Vector3 y(Vector3 v, float y) {
        return new Vector3 (v.x, y, v.z);
    }
    /// <summary>
    /// Maps x, y and z to red, green and blue, and the three-argument Color constructor sets alpha
    /// to 1.
    /// </summary>
    public static Color color(Vector3 v) {
        return new Color (v.x, v.y, v.z);
    }
    /// <summary>
    /// Alpha is dropped.
    /// </summary>
    public static Vector3 color(Color v) {
        return new Vector3 (v.r, v.g, v.b);
    }

    public static Vector3 RandomX() {
        return new Vector3 (UnityEngine.Random.Range (-1f, 1f), 0, 0);
    }

    public static Vector3 RandomY() {
        return new Vector3 (0, UnityEngine.Random.Range (-1f, 1f), 0);}

    public static Vector3 RandomZ() {
        return new Vector3 (0, 0, UnityEngine.Random.Range (-1f, 1f));
    }

    public static Vector3 RandomXY() {
        // Each axis is drawn from [-1, 1]. If every draw is zero, normalized returns the zero
        // vector instead of a unit one.
        return (RandomX () + RandomY ()).normalized;
    }

    public static Vector3 RandomXZ() {
        return (RandomX () + RandomZ ()).normalized;
    }

    public static Vector3 RandomYZ() {
        return (RandomY () + RandomZ ()).normalized;

    }
    public static Vector3 Random() {
        return (RandomX () + RandomY () + RandomZ ()).normalized;
    }


    /// <summary>
    /// Range(0, 1f) resolves to the float overload, so values lie in [0, 1] with both ends
    /// included.
    /// </summary>
    public static Vector3 RandomX01() {
        return new Vector3 (UnityEngine.Random.Range (0, 1f), 0, 0);
    }

    public static Vector3 RandomY01() {
        return new Vector3 (0, UnityEngine.Random.Range (0, 1f), 0);}

    public static Vector3 RandomZ01() {
        return new Vector3 (0, 0, UnityEngine.Random.Range (0, 1f));
    }

    /// <summary>
    /// Because every component is non-negative, results stay in the positive quadrant or octant.
    /// </summary>
    public static Vector3 RandomXY01() {
        return (RandomX01 () + RandomY01 ()).normalized;
    }

    public static Vector3 RandomXZ01() {
        return (RandomX01 () + RandomZ01 ()).normalized;
    }

    public static Vector3 RandomYZ01() {
        return (RandomY01 () + RandomZ01 ()).normalized;

    }
    public static Vector3 Random01() {
        return (RandomX01 () + RandomY01 () + RandomZ01 ()).normalized;
    }



    /// <summary>
    /// Turns 90 degrees counterclockwise in the xy plane and keeps z, so (1,0,5) becomes (0,1,5).
    /// </summary>
    public static Vector3 left(Vector3 v) {
        return new Vector3  (-v.y, v.x, v.z) ;
    }

    /// <summary>
    /// Normalizing includes z, so a nonzero z shrinks the xy part: (1,0,1) becomes (0,1,1)/√2.
    /// </summary>
    public static Vector3 left1(Vector3 v) {
        return new Vector3  (-v.y, v.x, v.z).normalized ;
    }

    /// <summary>
    /// Clockwise quarter turn in the xy plane, so (1,0,5) becomes (0,-1,5).
    /// </summary>
    public static Vector3 right(Vector3 v) {
        return new Vector3  (v.y, -v.x, v.z) ;
    }

    public static Vector3 right1(Vector3 v) {
        return new Vector3  (v.y, -v.x, v.z).normalized ;
    }

}
