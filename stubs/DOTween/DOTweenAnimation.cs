// Stand-in for DOTween Pro's DOTweenAnimation (outside code, not served): the inspector-built tween component, kept plain; it lists the live tweens of its object.
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>A tween set up in the inspector; here it only lists the live tweens whose target is it or its object.</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public List<Tween> GetTweens()
            => DOTweenComponent.Tweens.Where(t => t.active && (ReferenceEquals(t.target, this) || ReferenceEquals(t.target, gameObject) || ReferenceEquals(t.target, transform))).ToList();
    }
}
