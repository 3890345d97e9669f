/*
 * Keeps one render texture for each listed camera, at the main camera's pixel size, and points
 * each camera at its texture every frame. A texture is rebuilt when it is missing or its size no
 * longer matches, and OnRenderTextureReady then announces the index and the new texture to
 * subscribers. Get returns the current texture for an index.
 */
using System;
using MimeDex.Extensions;
using UnityEngine;
using UnityEngine.Rendering;

namespace Game.Effects
{
    public class RenderTextureProvider : Singleton<RenderTextureProvider>
    {
        /// <summary>
        /// Starts as an empty handler, so it can be invoked with no null check even when nothing
        /// has subscribed.
        /// </summary>
        public static Action<int, RenderTexture> OnRenderTextureReady = (index, renderTexture) =>
        {
        };

        [SerializeField] protected Camera[] cameras;

        RenderTexture[] renderTextures;

        void Start()
        {
            // Runs an Update during Start so the textures are created there.
            Update();
        }

        void OnEnable()
        {
            // The array slots start null, so the next Update creates every texture.
            renderTextures = new RenderTexture[cameras.Length];
        }


        void OnDisable()
        {
            for (var i = 0; i < renderTextures.Length; i++)
            {
                renderTextures[i]?.Release();
                renderTextures[i] = null;
            }
        }

        public RenderTexture Get(int index)
        {
            // Returns null while the array does not exist; an index outside the cameras range
            // throws.
            return renderTextures?[index];
        }

        void Update()
        {
            var mainCamera = Camera.main;

            for (var i = 0; i < cameras.Length; i++)
            {
                var camera = cameras[i];
                var renderTexture = renderTextures[i];

                if (renderTexture == null ||
                    renderTexture.width != mainCamera.pixelWidth ||
                    renderTexture.height != mainCamera.pixelHeight)
                {
                    renderTexture?.Release();

                    // Default colour format, no depth buffer. If the main camera goes from
                    // 1920x1080 to 1280x720, each texture is released and rebuilt at 1280x720.
                    var textureDescriptor = new RenderTextureDescriptor(mainCamera.pixelWidth, mainCamera.pixelHeight, RenderTextureFormat.Default, 0);
                    textureDescriptor.dimension = TextureDimension.Tex2D;
                    renderTextures[i] = new RenderTexture(textureDescriptor);
                    
                    OnRenderTextureReady(i, renderTextures[i]);
                }

                // Assigned every frame for each camera, whether or not its texture changed.
                camera.targetTexture = renderTextures[i];
            }
        }
    }
}
