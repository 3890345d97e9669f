// Stand-in for UnityEngine's script attributes (engine, not rebuilt): inspector hints as plain attributes; SerializeField marks
// what Instantiate copies and RequireComponent what AddComponent adds first.
using System;

namespace UnityEngine
{
    /// <summary>Base of the attributes that change how a field is drawn in the inspector.</summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute
    {
    }

    /// <summary>Serializes a private field.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    /// <summary>Serializes a field by reference.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeReference : Attribute
    {
    }

    /// <summary>Components added with this one.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
        }
    }

    /// <summary>A header above fields in the inspector.</summary>
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    /// <summary>Space between fields in the inspector.</summary>
    public class SpaceAttribute : PropertyAttribute
    {
        public SpaceAttribute()
        {
        }
    }

    /// <summary>A tooltip for a field.</summary>
    public class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    /// <summary>A slider between two values.</summary>
    public class RangeAttribute : PropertyAttribute
    {
        public readonly float min;
        public readonly float max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }

    /// <summary>A multi-line text box.</summary>
    public class TextAreaAttribute : PropertyAttribute
    {
        public TextAreaAttribute()
        {
        }

        public TextAreaAttribute(int minLines, int maxLines)
        {
        }
    }

    /// <summary>Hides a field from the inspector.</summary>
    public class HideInInspector : Attribute
    {
    }

    /// <summary>Runs a script in edit mode too.</summary>
    public sealed class ExecuteAlways : Attribute
    {
    }

    /// <summary>Runs a script in edit mode too.</summary>
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    /// <summary>Places a script in the Add Component menu.</summary>
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    /// <summary>Places an asset type in the Create menu.</summary>
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }

        public string fileName { get; set; }
    }
}

namespace UnityEngine.Serialization
{
    /// <summary>The name a field was serialized under before.</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}
