using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>Lookups on an animator's parameters, and playing a state to its end.</summary>
public static class AnimatorExtensions
{
    /// <summary>The parameter with the name, or null.</summary>
    public static AnimatorControllerParameter GetParameter(this Animator animator, string name) => animator.parameters.FirstOrDefault(p => p.name == name);

    /// <summary>Plays the state from its start and waits until it has ended.</summary>
    public static IEnumerator PlayAndWait(this Animator animator, string stateName)
    {
        animator.Play(stateName, 0, 0f);
        return animator.WaitForEnd(stateName);
    }

    /// <summary>Waits while the base layer is in the state and has not reached its end.</summary>
    public static IEnumerator WaitForEnd(this Animator animator, string stateName)
    {
        for (var info = animator.GetCurrentAnimatorStateInfo(0); info.IsName(stateName) && info.normalizedTime < 1f; info = animator.GetCurrentAnimatorStateInfo(0))
        {
            yield return null;
        }
    }
}
