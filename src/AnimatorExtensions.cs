using System.Linq;
using UnityEngine;

/// <summary>Lookups on an animator's parameters.</summary>
public static class AnimatorExtensions
{
    /// <summary>The parameter with the name, or null.</summary>
    public static AnimatorControllerParameter GetParameter(this Animator animator, string name) => animator.parameters.FirstOrDefault(p => p.name == name);
}
