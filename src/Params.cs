using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>A bag of named values handed along with events, dialogues, sounds and teleports.</summary>
public class Params : Dictionary<string, object>
{
    /// <summary>A reading of a missing key gives null.</summary>
    public new object this[string key]
    {
        get => Get(key);
        set => base[key] = value;
    }

    /// <summary>Builds a bag from alternating keys and values.</summary>
    public static Params Put(params object[] keyValues)
    {
        var result = new Params();
        for (int i = 0; keyValues != null && i + 1 < keyValues.Length; i += 2)
        {
            result[keyValues[i].ToString()] = keyValues[i + 1];
        }
        return result;
    }

    /// <summary>Fills in the keys the bag lacks (a new bag for null) from alternating keys and values.</summary>
    public static Params Default(Params p, params object[] defaults)
    {
        p = p ?? new Params();
        for (int i = 0; i + 1 < defaults.Length; i += 2)
        {
            if (!p.ContainsKey(defaults[i].ToString()))
            {
                p[defaults[i].ToString()] = defaults[i + 1];
            }
        }
        return p;
    }

    public new void Add(string key, object value) => base[key] = value;

    public bool Has(string key) => ContainsKey(key);

    public object Get(string key) => TryGetValue(key, out var value) ? value : null;

    /// <summary>The value as T: default when missing; numbers, strings and enums are converted.</summary>
    public T Get<T>(string key)
    {
        var value = Get(key);
        if (value == null)
        {
            return default;
        }
        if (value is T typed)
        {
            return typed;
        }
        var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        if (type.IsEnum)
        {
            return (T)(value is string s ? Enum.Parse(type, s, true) : Enum.ToObject(type, value));
        }
        if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
        {
            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
        return (T)value;
    }
}
