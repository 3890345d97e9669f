// Stand-in for Unity's Post-processing Stack v2 (outside code, not rebuilt): volumes and effect settings keep their values; nothing is drawn.
using System;
using UnityEngine;

namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>When an effect runs in the stack.</summary>
    public enum PostProcessEvent
    {
        BeforeTransparent = 0,
        BeforeStack = 1,
        AfterStack = 2
    }

    /// <summary>Names the renderer and place of an effect settings class.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class PostProcessAttribute : Attribute
    {
        public readonly Type renderer;
        public readonly PostProcessEvent eventType;
        public readonly string menuItem;

        public PostProcessAttribute(Type renderer, PostProcessEvent eventType, string menuItem)
        {
            this.renderer = renderer;
            this.eventType = eventType;
            this.menuItem = menuItem;
        }
    }

    /// <summary>An effect parameter and whether it overrides the default.</summary>
    [Serializable]
    public class ParameterOverride<T>
    {
        public T value;
    }

    /// <summary>A float effect parameter.</summary>
    [Serializable]
    public sealed class FloatParameter : ParameterOverride<float>
    {
    }

    /// <summary>An int effect parameter.</summary>
    [Serializable]
    public sealed class IntParameter : ParameterOverride<int>
    {
    }

    /// <summary>Base of an effect's settings.</summary>
    [Serializable]
    public class PostProcessEffectSettings : ScriptableObject
    {
    }

    /// <summary>A volume that blends its profile in by weight.</summary>
    public class PostProcessVolume : MonoBehaviour
    {
        public float weight = 1f;
    }
}
