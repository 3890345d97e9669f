/*
 * Sets sorting for its own renderer or for all child renderers, in edit and play mode alike. Each
 * frame it reads the MultilevelSortingOrder singleton: LevelName picks the sorting layer, and
 * LevelName plus LayerName give a base order to which Offset is added. The renderer list is
 * collected only in OnEnable. The editor popups take their choices from the same singleton's name
 * lists.
 */
using UnityEngine;

namespace Game.Gameplay
{
    /// <summary>
    /// Running in edit mode lets the sorting be previewed in the editor without entering play mode.
    /// </summary>
    [ExecuteAlways]
    public class MultilevelSortingOrderOverride : MonoBehaviour
    {
        [ComputedListPopup(nameof(GetLevelNames))]
        [SerializeField] protected string LevelName;
        [ComputedListPopup(nameof(GetLayerNames))]
        [SerializeField] protected string LayerName;
        [SerializeField] protected int Offset;
        [SerializeField] protected bool ApplyOnChildren;

        private Renderer[] _renderers;
        void OnEnable()
        {
            // Renderers added after enabling are not picked up until the component is disabled and
            // enabled again.
            if (ApplyOnChildren)
            {
                _renderers = GetComponentsInChildren<Renderer>();
            }
            else
            {
                if (GetComponent<Renderer>())
                {
                    _renderers = new[] { GetComponent<Renderer>() };
                }
                else
                {
                    // An empty array lets Update loop harmlessly when the object has no renderer.
                    _renderers = new Renderer[] { };
                }
                
            }
           
        }

        // Update is called once per frame
        void Update()
        {
            // Renderers keep their current sorting until the singleton exists.
            if (MultilevelSortingOrder.Instance == null) return;
            foreach (var r in _renderers)
            {
                ApplySorting(r);
            }
        }

        private void ApplySorting(Renderer renderer)
        {
            renderer.sortingLayerName = MultilevelSortingOrder.Instance.GetLayerName(LevelName);
            // For example, a base value of 200 with Offset 5 gives sorting order 205.
            renderer.sortingOrder = MultilevelSortingOrder.Instance.GetSortingOrderValue(LevelName, LayerName) + Offset;
        }

        /// <summary>
        /// These supply the choices for the ComputedListPopup attributes on LevelName and
        /// LayerName.
        /// </summary>
        public string[] GetLevelNames() => MultilevelSortingOrder.Instance.LevelNames;
        public string[] GetLayerNames() => MultilevelSortingOrder.Instance.LayerNames;
    }
}
