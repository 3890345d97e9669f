/*
 * Before the renderer draws, each of its shared materials that is a key in ReplacementDictionary
 * is swapped for the mapped material, and the others are left as they are.
 */
using System.Linq;
using Unity.CustomSerialization;
using UnityEngine;

namespace Game.Effects
{
    [System.Serializable]
    public class MaterialDictionary : SerializableDictionary<Material, Material> { }


    [RequireComponent(typeof(Renderer))]
    public class SwitchRendererMaterials : MonoBehaviour
    {
        [SerializeField] protected MaterialDictionary ReplacementDictionary;

        private Material[] cachedMaterials;
        private Renderer _renderer;

        void Awake()
        {
            _renderer = GetComponent<Renderer>();
        }

        void OnWillRenderObject()
        {
            if (!_renderer) return;
            if (_renderer.sharedMaterials.Length == 0) return;

            // Fill cache if needed
            if (cachedMaterials == null || cachedMaterials.Length != _renderer.sharedMaterials.Length)
            {
                // Rebuilt only when the number of materials changes. The array written back
                // already holds the replacements, so later passes reuse it without looking
                // anything up again.
                cachedMaterials = _renderer.sharedMaterials.Select(e => ReplacementDictionary.ContainsKey(e) ? ReplacementDictionary[e] : e).ToArray();
            }

            // Apply rendering cache
            _renderer.sharedMaterials = cachedMaterials;
        }
    }
}
