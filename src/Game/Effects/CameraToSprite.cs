/*
 * Shows what a camera renders on this object's SpriteRenderer. The camera draws into a
 * screen-sized RenderTexture, and its pixels are copied into a Texture2D that backs the sprite.
 * Where the platform supports asynchronous GPU readback, a coroutine started in Start does the
 * copying. Otherwise Update reads the pixels back every frame. Update also rebuilds the textures
 * and the sprite whenever the screen size changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace Game.Effects
{
	[RequireComponent(typeof(SpriteRenderer))]
	public class CameraToSprite : MonoBehaviour
	{
		[SerializeField]
		protected Camera Camera;

		private RenderTexture renderTexture;
		private Texture2D texture2d;
		private Sprite sprite;
		private SpriteRenderer spriteRenderer;
		private UnityEngine.Rendering.AsyncGPUReadbackRequest request;

		private void Start()
		{
			spriteRenderer = GetComponent<SpriteRenderer>();
			UpdateSprite();
			if (SystemInfo.supportsAsyncGPUReadback) {
				StartCoroutine(LoadTexture());
			}
		}

		/// <summary>
		/// On a rebuild the old render texture is released and the existing Texture2D is resized in
		/// place. The sprite is always created again, so the renderer and the camera are pointed at
		/// the new objects.
		/// </summary>
		private void UpdateSprite()
		{
			if (renderTexture != null) {
				renderTexture.Release();
				texture2d.Resize(Screen.width, Screen.height);
			} else {
				texture2d = new Texture2D(Screen.width, Screen.height);
			}
			renderTexture = new RenderTexture(Screen.width, Screen.height, 0, RenderTextureFormat.ARGB32);
			sprite = Sprite.Create(texture2d, new Rect(0, 0, Screen.width, Screen.height), Vector2.one * 0.5f, 100f);
			
			spriteRenderer.sprite = sprite;
			Camera.targetTexture = renderTexture;
			// The sprite is rect.height / 100 units tall, and the scale stretches it to 2 ×
			// orthographicSize. For example, a 1080-pixel screen with size 5 gives 10 / 10.8 ≈
			// 0.926.
			transform.localScale = Vector3.one * (2f * Camera.orthographicSize / (spriteRenderer.sprite.rect.height / spriteRenderer.sprite.pixelsPerUnit));
		}

		private IEnumerator LoadTexture()
		{
			while (true) {
				
				// One readback is in flight at a time. Its completion is polled at the end of each
				// frame, and then the whole buffer is copied into the sprite's texture.
				request = UnityEngine.Rendering.AsyncGPUReadback.Request(renderTexture);
				while (!request.done) {
					yield return new WaitForEndOfFrame();
				}					
				texture2d.SetPixels32(request.GetData<Color32>().ToArray());
				texture2d.Apply();

			}
		}

		private void Update()
		{
			// Start has already created renderTexture, so this size check always has a texture to
			// compare against.
			if (renderTexture.width != Screen.width || renderTexture.height != Screen.height) {
				UpdateSprite();
			}
			if (!SystemInfo.supportsAsyncGPUReadback) {
				// ReadPixels copies from the active RenderTexture, so it is set just for the copy
				// and cleared afterwards.
				RenderTexture.active = renderTexture;
				texture2d.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
				texture2d.Apply();
				RenderTexture.active = null;
			}
		}
	}
}
