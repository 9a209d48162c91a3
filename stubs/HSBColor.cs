// Replacement for the HSBColor helper: a colour as hue, saturation and brightness, each 0 to 1.
// Brightness above 1 scales the colour past 1, for HDR emission.
using System;
using UnityEngine;

[Serializable]
public struct HSBColor
{
    public float h, s, b, a;

    public HSBColor(float h, float s, float b, float a = 1f)
    {
        this.h = h;
        this.s = s;
        this.b = b;
        this.a = a;
    }

    public static HSBColor FromColor(Color color)
    {
        float max = Math.Max(color.r, Math.Max(color.g, color.b));
        float min = Math.Min(color.r, Math.Min(color.g, color.b));
        float delta = max - min, hue = 0;
        if (delta > 0)
        {
            if (max == color.r) hue = (color.g - color.b) / delta;
            else if (max == color.g) hue = (color.b - color.r) / delta + 2;
            else hue = (color.r - color.g) / delta + 4;
            hue /= 6;
            if (hue < 0) hue += 1;
        }
        return new HSBColor(hue, max > 0 ? delta / max : 0, max, color.a);
    }

    public Color ToColor()
    {
        float hue = (h % 1 + 1) % 1 * 6, sat = Mathf.Clamp01(s);
        int sector = (int)Math.Floor(hue) % 6;
        float f = hue - (float)Math.Floor(hue);
        float p = b * (1 - sat), q = b * (1 - sat * f), t = b * (1 - sat * (1 - f));
        switch (sector)
        {
            case 0: return new Color(b, t, p, a);
            case 1: return new Color(q, b, p, a);
            case 2: return new Color(p, b, t, a);
            case 3: return new Color(p, q, b, a);
            case 4: return new Color(t, p, b, a);
            default: return new Color(b, p, q, a);
        }
    }
}
