using System;

/// <summary>Names the Resources prefab a GlobalBehaviour is made from; without a name, the class name.</summary>
[AttributeUsage(AttributeTargets.Class)]
public class PrefabAttribute : Attribute
{
    public string Name { get; }

    public PrefabAttribute(string name = null)
    {
        Name = name;
    }
}
