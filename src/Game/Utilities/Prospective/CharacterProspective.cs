/*
 * Each frame, applies the MapProspective singleton's scale to Target, or to this object's own
 * transform when Target is unset. The component also runs in edit mode, where it applies the scale
 * only if Preview is on and a MapProspective exists; otherwise it resets its own scale to
 * BaseSize. Paused stops updates without resetting the scale.
 */
using MimeDex.Extensions;
using UnityEngine;

namespace Game.Utilities.Prospective
{
    [ExecuteInEditMode()]
    public class CharacterProspective : MonoBehaviour
    {
        public bool Paused { get; set; }
        public bool Preview;
        [Range(0f, 2f)] public float BaseSize = 1f;

        public Transform Target;

        void Start()
        {
            // In play mode without a MapProspective, the component removes itself, so Update never
            // reaches a missing instance.
            if (Application.isPlaying && (Singleton<MapProspective>.Instance == null))
            {
                Debug.LogWarning("No such MapProspective object", gameObject);
                Destroy(this);
            }
        }

        void Update()
        {
            if (Application.isPlaying || (Preview && (Singleton<MapProspective>.Instance != null)))
            {
                if (!Paused)
                {
                    if (Target != null)
                    {
                        Singleton<MapProspective>.Instance.Apply(Target, BaseSize);
                    }
                    else
                    {
                        Singleton<MapProspective>.Instance.Apply(transform, BaseSize);
                    }
                }
            }
            else
            {
                // This resets this object's own transform even when Target is set.
                transform.localScale = Vector3.one * BaseSize;
            }
        }
    }
}
