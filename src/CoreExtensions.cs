using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>Small helpers on strings, numbers, collections and components used all over the game.</summary>
public static class CoreExtensions
{
    public static string FormatWith(this string format, params object[] args) => string.Format(CultureInfo.InvariantCulture, format, args);

    /// <summary>The number in the text (invariant culture). Strict throws FormatException on other text; otherwise it gives 0.</summary>
    public static float ToFloat(this string text, bool strict = true)
    {
        if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) || !strict)
        {
            return value;
        }
        throw new FormatException($"'{text}' is not a number");
    }

    /// <summary>The whole number in the text. Strict throws FormatException on other text; otherwise it gives 0.</summary>
    public static int ToInteger(this string text, bool strict = true)
    {
        if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) || !strict)
        {
            return value;
        }
        throw new FormatException($"'{text}' is not a whole number");
    }

    public static bool IsNullOrEmpty(this string text) => string.IsNullOrEmpty(text);

    public static bool IsBlank(this string text) => string.IsNullOrWhiteSpace(text);

    public static bool IsPresent(this string text) => !text.IsBlank();

    /// <summary>The text, or null when it is blank.</summary>
    public static string Presence(this string text) => text.IsBlank() ? null : text;

    /// <summary>The remainder of a / b wrapped into [0, b).</summary>
    public static int DivMod(this int a, int b) => ((a % b) + b) % b;

    /// <summary>The remainder of a / b wrapped into [0, b).</summary>
    public static float DivMod(this float a, float b) => ((a % b) + b) % b;

    /// <summary>Runs the action once the delay has passed on the component's frames.</summary>
    public static Coroutine Invoke(this MonoBehaviour behaviour, Action action, float delay) => behaviour.StartCoroutine(Delayed(action, delay));

    static IEnumerator Delayed(Action action, float delay)
    {
        yield return new WaitForSeconds(delay);
        action();
    }

    /// <summary>The items in random order.</summary>
    public static List<T> Shuffle<T>(this IEnumerable<T> items) => items.OrderBy(_ => UnityEngine.Random.value).ToList();

    /// <summary>A random item.</summary>
    public static T Sample<T>(this IList<T> items) => items[UnityEngine.Random.Range(0, items.Count)];

    public static bool In<T>(this T value, params T[] options) => options.Contains(value);

    /// <summary>Copies the serialized fields that other's own type declares (not the engine base's) onto this component of the same type.</summary>
    public static T GetCopyOf<T>(this Component component, T other) where T : Component
    {
        for (var type = other.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
        {
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if ((field.Attributes & (FieldAttributes.InitOnly | FieldAttributes.NotSerialized)) == 0)
                {
                    field.SetValue(component, field.GetValue(other));
                }
            }
        }
        return component as T;
    }

    /// <summary>Moves the left edge to the given distance from its anchor.</summary>
    public static void SetLeft(this RectTransform rect, float left) => rect.offsetMin = new Vector2(left, rect.offsetMin.y);

    /// <summary>Moves the right edge to the given distance inside its anchor.</summary>
    public static void SetRight(this RectTransform rect, float right) => rect.offsetMax = new Vector2(-right, rect.offsetMax.y);
}
