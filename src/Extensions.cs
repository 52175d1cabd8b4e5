using System;
using UnityEngine;

namespace GraphoGame.Utilities
{
    public static class GameObjectExtensions
    {
        public static T AddOrGetComponent<T>(this GameObject go) where T : Component
        {
            T component = go.GetComponent<T>();
            return component != null ? component : go.AddComponent<T>();
        }
    }
}

public static class StringExtensions
{
    public static bool EqualsIgnoreCase(this string a, string b)
    {
        return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }
}

public static class ColorExtensions
{
    public static void ToHSL(Color color, out float h, out float s, out float l)
    {
        float max = Mathf.Max(color.r, Mathf.Max(color.g, color.b));
        float min = Mathf.Min(color.r, Mathf.Min(color.g, color.b));
        float d = max - min;
        l = (max + min) / 2f;
        h = 0f;
        s = 0f;
        if (d > 0f)
        {
            s = l > 0.5f ? d / (2f - max - min) : d / (max + min);
            if (max == color.r)
                h = (color.g - color.b) / d + (color.g < color.b ? 6f : 0f);
            else if (max == color.g)
                h = (color.b - color.r) / d + 2f;
            else
                h = (color.r - color.g) / d + 4f;
            h /= 6f;
        }
    }

    public static Color HSLToColor(float h, float s, float l)
    {
        if (s == 0f)
            return new Color(l, l, l);
        float q = l < 0.5f ? l * (1f + s) : l + s - l * s;
        float p = 2f * l - q;
        return new Color(HueToRGB(p, q, h + 1f / 3f), HueToRGB(p, q, h), HueToRGB(p, q, h - 1f / 3f));
    }

    private static float HueToRGB(float p, float q, float t)
    {
        if (t < 0f) t += 1f;
        if (t > 1f) t -= 1f;
        if (t < 1f / 6f) return p + (q - p) * 6f * t;
        if (t < 1f / 2f) return q;
        if (t < 2f / 3f) return p + (q - p) * (2f / 3f - t) * 6f;
        return p;
    }
}
