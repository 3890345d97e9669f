using UnityEngine;

/// <summary>Layer tests on layer masks.</summary>
public static class LayerMaskExtensions
{
    /// <summary>Whether the mask includes the layer.</summary>
    public static bool Contains(this LayerMask mask, int layer) => (mask.value & (1 << layer)) != 0;
}
