using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>Vectors and colours read from script texts.</summary>
public static class VectorExtensions
{
    /// <summary>The numbers of a text such as "1, 2.5" or "(1 2 3)"; missing ones are 0.</summary>
    static float[] Numbers(string text, int count)
    {
        var parts = text.Trim('(', ')', ' ').Split(new[] { ',', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries);
        return Enumerable.Range(0, count).Select(i => i < parts.Length ? float.Parse(parts[i], CultureInfo.InvariantCulture) : 0f).ToArray();
    }

    public static Vector2 AsVector2(this string text)
    {
        var n = Numbers(text, 2);
        return new Vector2(n[0], n[1]);
    }

    public static Vector3 AsVector3(this string text)
    {
        var n = Numbers(text, 3);
        return new Vector3(n[0], n[1], n[2]);
    }

    /// <summary>A colour from "#RRGGBB", "#RRGGBBAA" or "r, g, b[, a]" with parts from 0 to 1.</summary>
    public static Color AsColor(this string text)
    {
        text = text.Trim();
        if (text.StartsWith("#"))
        {
            var hex = text.Substring(1);
            Func<int, float> part = i => i * 2 < hex.Length ? int.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber) / 255f : 1f;
            return new Color(part(0), part(1), part(2), part(3));
        }
        var n = Numbers(text + (text.Count(c => c == ',') < 3 ? ",1" : ""), 4);
        return new Color(n[0], n[1], n[2], n[3]);
    }

    /// <summary>The vector written in the text.</summary>
    public static Vector2 FromString(this Vector2 vector, string text) => text.AsVector2();

    /// <summary>Left or Right by the sign of x; Undefined for a vertical vector.</summary>
    public static Directions ToDirection2(this Vector2 vector)
        => vector.x < 0 ? Directions.Left : vector.x > 0 ? Directions.Right : Directions.Undefined;
}
