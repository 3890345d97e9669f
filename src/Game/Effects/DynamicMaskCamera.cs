/*
 * Renders this camera into an off-screen texture the size of the screen times quality, and
 * rebuilds that texture whenever that scaled size changes, in edit mode too. Other effects read
 * RenderTexture through the singleton Instance, and Texture is a readable copy target of the same
 * size. Start must assign the camera before Update can compare sizes.
 */
using MimeDex.Extensions;
using UnityEngine;

namespace Game.Effects
{
    [ExecuteAlways]
    [RequireComponent(typeof(Camera))]
    public class DynamicMaskCamera : Singleton<DynamicMaskCamera>
    {
        /// <summary>
        /// Multiplier on screen size: a 1920x1080 screen at 0.5 gives 960x540, with fractions
        /// truncated by the int casts.
        /// </summary>
        [SerializeField] protected float quality = 1f;

        private Camera camera;

        public RenderTexture RenderTexture => camera.targetTexture;
        /// <summary>A readable texture of the mask's size, which DynamicMaskDebug copies the mask into.</summary>
        public Texture2D Texture { get; private set; }

        public Vector2Int ScreenSize => new Vector2Int(
            (int)(Screen.width * quality), 
            (int)(Screen.height * quality)
        );

        private void Start()
        {
            camera = GetComponent<Camera>();

            UpdateRenderTexture();
        }

        private void UpdateRenderTexture()
        {
            if(camera.targetTexture != null)
                camera.targetTexture.Release();
                
            // The old texture is released just above, so its GPU memory is given back before the
            // reference is replaced. The new texture has a 24-bit depth buffer.
            camera.targetTexture = new RenderTexture(ScreenSize.x, ScreenSize.y, 24);
            camera.targetTexture.hideFlags = HideFlags.DontSave;
            // Created at the same size so a full-size ReadPixels copy fits.
            Texture = new Texture2D(ScreenSize.x, ScreenSize.y);
        }

        private void Update()
        {
            // If screen is resized (or on editor user changed the aspect)
            if (camera.targetTexture.width != ScreenSize.x || camera.targetTexture.height != ScreenSize.y)
            {
                UpdateRenderTexture();
            }
        }
    }
}
