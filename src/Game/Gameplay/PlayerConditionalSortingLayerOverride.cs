/*
 * Each frame, applies to the Renderer the sorting layer and order of the first SortingLayers entry
 * whose condition evaluates to non-zero. Array order therefore sets priority. When no entry
 * matches, the renderer keeps whatever sorting it had last.
 */
using MimeDex.EventSystem;
using UnityEngine;

namespace Game.Gameplay
{

    [RequireComponent(typeof(Renderer))]
    public class PlayerConditionalSortingLayerOverride : MonoBehaviour
    {
        [System.Serializable]
        public class ConditionalSortingLayer
        {
            [EventCondition]
            public string Condition;
            [SortingLayerName]
            public string SortingLayerName;
            public int SortingOrder;

            /// <summary>
            /// Any non-zero result counts as a match, negatives included. The condition is parsed
            /// again on every check.
            /// </summary>
            public bool IsValid => ConditionParser.Parse(Condition).Evaluate() != 0;
        }

        [SerializeField] protected ConditionalSortingLayer[] SortingLayers;
        private Renderer _renderer;

        private void Start()
        {
            _renderer = GetComponent<Renderer>();
        }

        private void Update()
        {
            foreach (var layer in SortingLayers)
            {
                if (layer.IsValid)
                {
                    _renderer.sortingLayerName = layer.SortingLayerName;
                    _renderer.sortingOrder = layer.SortingOrder;
                    // Returning here stops at the first match, so later entries cannot override
                    // it.
                    return;
                }
            }
        }
    }
}
