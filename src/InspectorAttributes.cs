using System;
using UnityEngine;

// Inspector hints on serialized fields. The editor draws and checks them; at run time they only describe the field.

/// <summary>The field must be set; the message may name it with $name$.</summary>
public class RequiredAttribute : PropertyAttribute
{
    public readonly string Message;

    public RequiredAttribute(string message = null)
    {
        Message = message;
    }
}

/// <summary>A point edited by dragging it in the scene view, relative to the given reference.</summary>
public class DraggablePoint : PropertyAttribute
{
    /// <summary>What the point is relative to.</summary>
    public enum Refs
    {
        None,
        Transform,
        WorldSpace,
        World = WorldSpace,
        LocalToScene,
        A,
        C,
        D
    }

    public readonly Refs RelativeTo;

    public DraggablePoint(Refs relativeTo = Refs.Transform)
    {
        RelativeTo = relativeTo;
    }
}

/// <summary>The object assigned must have these components.</summary>
public class HavingComponentsAttribute : PropertyAttribute
{
    public readonly Type[] Types;

    public HavingComponentsAttribute(params Type[] types)
    {
        Types = types;
    }
}

/// <summary>Shown only while another field has the given value.</summary>
public class ShowConditionalAttribute : PropertyAttribute
{
    public readonly string Field;
    public readonly object Value;

    public ShowConditionalAttribute(string field, object value)
    {
        Field = field;
        Value = value;
    }
}

/// <summary>A bit mask picked from named flags.</summary>
public class MaskListAttribute : PropertyAttribute
{
    public readonly string[] Names;

    public MaskListAttribute(params string[] names)
    {
        Names = names;
    }
}

/// <summary>A value picked from the list a method of the component returns.</summary>
public class ComputedListPopupAttribute : PropertyAttribute
{
    public readonly string Method;

    public ComputedListPopupAttribute(string method)
    {
        Method = method;
    }
}

/// <summary>A scene name picked from the build's scenes.</summary>
public class SceneListAttribute : PropertyAttribute
{
}

/// <summary>An animation name picked from the object's animator.</summary>
public class AnimationListAttribute : PropertyAttribute
{
}

/// <summary>A parameter name picked from the object's animator.</summary>
public class AnimatorParameterAttribute : PropertyAttribute
{
}

/// <summary>A sorting layer name picked from the project's layers.</summary>
public class SortingLayerNameAttribute : PropertyAttribute
{
}

/// <summary>Shown but not editable.</summary>
public class ReadonlyAttribute : PropertyAttribute
{
}
