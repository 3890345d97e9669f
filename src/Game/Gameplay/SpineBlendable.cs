/*
 * Exposes the alpha of a Spine SkeletonMecanim's skeleton as IAlphaBlendable.Alpha, and fulfils
 * IComponent by forwarding gameObject and StartCoroutine to this MonoBehaviour.
 */
using System.Collections;
using Spine.Unity;
using UnityEngine;

namespace Game.Gameplay
{
    [RequireComponent(typeof(SkeletonMecanim))]
    public class SpineBlendable : MonoBehaviour, IAlphaBlendable, IComponent
    {
        private SkeletonMecanim mecanim;
        private void Awake()
        {
            mecanim = GetComponent<SkeletonMecanim>();
        }

        public float Alpha
        {
            // Alpha reads and writes the skeleton's A value on the component cached in Awake.
            get => mecanim.Skeleton.A;
            set => mecanim.Skeleton.A = value;
        }

        GameObject IComponent.gameObject => gameObject;

        Coroutine IComponent.StartCoroutine(IEnumerator enumerator) => StartCoroutine(enumerator);
    }

}
