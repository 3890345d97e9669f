/*
 * Filters each rendered camera image through the assigned material, or copies it unchanged when
 * none is set, in play mode and in the editor.
 */
using UnityEngine;

namespace Game.Effects.PostProcessing
{
    [ExecuteInEditMode]
    public class CameraRenderTexture : MonoBehaviour
    {
        [SerializeField] protected Material Material;
        /// <summary>
        /// A Pass of -1 has Graphics.Blit draw every pass of the material.
        /// </summary>
        [SerializeField] protected int Pass = -1;

        public Material CurrentMaterial => Material;
        
        public void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            if(CurrentMaterial)
                Graphics.Blit(source, destination, CurrentMaterial, Pass);
            else
            {
                Graphics.Blit(source, destination);
            }
        }
    }
}
