// Stand-in for Unity Standard Assets' ImageEffectBase (outside code, not rebuilt): holds the effect's shader and the material made from it; nothing is drawn.
using System;
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    /// <summary>Base of a camera image effect drawn with one material.</summary>
    [RequireComponent(typeof(Camera))]
    public class ImageEffectBase : MonoBehaviour
    {
        public Shader shader;
        [NonSerialized] Material m_Material;

        protected Material material => m_Material ??= new Material(shader);

        protected virtual void OnDisable()
        {
            if (m_Material != null)
            {
                DestroyImmediate(m_Material);
                m_Material = null;
            }
        }
    }
}
