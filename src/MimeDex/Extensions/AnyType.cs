using System;
using UnityEngine;

namespace MimeDex.Extensions
{
    /// <summary>
    /// The kinds of value an AnyType holds; the lower-case names are the same members under the
    /// other spelling some callers use.
    /// </summary>
    public enum SupportedTypes
    {
        None,
        String,
        Float,
        Int,
        Bool,
        Color,
        Vector,
        @float = Float,
        @int = Int,
        @bool = Bool
    }

    /// <summary>A value set in the inspector together with its kind.</summary>
    [Serializable]
    public class AnyType
    {
        public SupportedTypes Type;
        public string StringValue;
        public float FloatValue;
        public int IntValue;
        public bool BoolValue;
        public Color ColorValue;
        public Vector4 NumericValue;
    }

    /// <summary>An AnyType used for shader parameters (float, int, colour or vector).</summary>
    [Serializable]
    public class NumericType : AnyType
    {
    }
}
