using UnityEngine;

/// <summary>
/// A colour as hue, saturation, value and alpha, each in 0..1. The hue wraps around, so 1 is the
/// same red as 0. The instance methods change this colour and return it, so calls can be chained:
/// new HSVColor(c).S(1).V(0.7f).ToColor().
/// </summary>
class HSVColor {

    float h;
    float s;
    float v;
    float a;

    HSVColor(float h, float s, float v, float a) {
        this.h = WrapH(h);
        this.s = Mathf.Clamp01(s);
        this.v = Mathf.Clamp01(v);
        this.a = Mathf.Clamp01(a);
    }

    /// <summary>
    /// Greys, black and white have no hue of their own and get hue 0. Components above 1 are not
    /// kept: value is clamped to 1.
    /// </summary>
    public HSVColor(Color c) {
        float max = Mathf.Max(c.r, Mathf.Max(c.g, c.b));
        float min = Mathf.Min(c.r, Mathf.Min(c.g, c.b));
        float delta = max - min;

        float hue = 0;
        if (delta > 0) {
            if (max == c.r) {
                hue = (c.g - c.b) / delta;
            } else if (max == c.g) {
                hue = (c.b - c.r) / delta + 2;
            } else {
                hue = (c.r - c.g) / delta + 4;
            }
        }

        h = WrapH(hue / 6);
        s = max > 0 ? Mathf.Clamp01(delta / max) : 0;
        v = Mathf.Clamp01(max);
        a = Mathf.Clamp01(c.a);
    }

    public static HSVColor FromColor(Color c) {
        return new HSVColor(c);
    }

    public Color ToColor() {
        if (s <= 0) {
            return new Color(v, v, v, a);
        }
        // The hue circle is six sectors; in each one channel is at v, one at v(1-s) and the third
        // moves linearly between them.
        float sector = h * 6;
        int i = (int) Mathf.Floor(sector);
        float f = sector - i;
        float p = v * (1 - s);
        float q = v * (1 - s * f);
        float t = v * (1 - s * (1 - f));
        switch (i % 6) {
            case 0: return new Color(v, t, p, a);
            case 1: return new Color(q, v, p, a);
            case 2: return new Color(p, v, t, a);
            case 3: return new Color(p, q, v, a);
            case 4: return new Color(t, p, v, a);
            default: return new Color(v, p, q, a);
        }
    }

    public HSVColor S(float s) {
        this.s = Mathf.Clamp01(s);
        return this;
    }

    public HSVColor V(float v) {
        this.v = Mathf.Clamp01(v);
        return this;
    }

    public HSVColor A(float a) {
        this.a = Mathf.Clamp01(a);
        return this;
    }

    public HSVColor Sx(float x) {
        s = Mathf.Clamp01(s * x);
        return this;
    }

    public HSVColor Vx(float x) {
        v = Mathf.Clamp01(v * x);
        return this;
    }

    /// <summary>
    /// Turns the hue by a random amount between min and max; 0.5 gives the opposite hue.
    /// </summary>
    public HSVColor RotateRandomH(float min, float max) {
        h = WrapH(h + UnityEngine.Random.Range(min, max));
        return this;
    }

    /// <summary>
    /// A fully opaque colour of any hue at the given saturation and value.
    /// </summary>
    public static HSVColor RandomH(float s, float v) {
        return RandomH(0f, 1f, s, v);
    }

    public static HSVColor RandomH(float hMin, float hMax, float s, float v) {
        return new HSVColor(UnityEngine.Random.Range(hMin, hMax), s, v, 1f);
    }

    /// <summary>
    /// Moves hue, saturation and value each by a random amount of at most strength either way,
    /// and alpha too when mutateAlpha is set. The hue wraps; the others are clamped to 0..1.
    /// </summary>
    public static Color Mutate(Color c, float strength, bool mutateAlpha) {
        HSVColor hsv = new HSVColor(c);
        hsv.h = WrapH(hsv.h + UnityEngine.Random.Range(-strength, strength));
        hsv.s = Mathf.Clamp01(hsv.s + UnityEngine.Random.Range(-strength, strength));
        hsv.v = Mathf.Clamp01(hsv.v + UnityEngine.Random.Range(-strength, strength));
        if (mutateAlpha) {
            hsv.a = Mathf.Clamp01(hsv.a + UnityEngine.Random.Range(-strength, strength));
        }
        return hsv.ToColor();
    }

    /// <summary>
    /// Brings a hue into 0 (inclusive) to 1 (exclusive), so 1.2 becomes 0.2 and -0.1 becomes 0.9.
    /// </summary>
    static float WrapH(float h) {
        h -= Mathf.Floor(h);
        // A tiny negative hue can round up to exactly 1 after the subtraction.
        return h >= 1 ? 0 : h;
    }
}
