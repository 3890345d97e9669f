/*
 * Turns spotlight descriptions into the shader's per-spotlight vectors and maps scene objects to
 * spotlight coordinates. Both work relative to a screen area limited to 16:9.
 */
using DG.Tweening;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Game.Effects;
using Game.Utilities;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI {
	public static class TutorialUtils {
		public static Vector4[] CalculateSpotlightShaderParams(Spotlight[] positions, float scaler) {
			return positions.Select((pos) => {
				Vector2 size = pos.shape == SpotlightShape.Circle ?
					(new Vector2(0.5f, 0.5f) - pos.anchor) * pos.radius * 2 :
					new Vector2((0.5f - pos.anchor.x) * pos.size.x, (0.5f - pos.anchor.y) * pos.size.y);

				var limitedSize = AspectRatioLimiter.LimitSize(DefaultAspectRatios.ASPECT_RATIO_16_9);

				// x is stretched by the limited aspect ratio, for example by 16/9, then shifted by
				// the anchor. z starts at 2*scaler, and w is -1 for circles, which
				// RunRadiusTweener leaves alone when tweening without spotlights.
				return new Vector4(pos.Position.x * limitedSize.x / limitedSize.y + size.x, pos.Position.y + size.y, 2f * scaler, pos.shape == SpotlightShape.Circle ? -1f : 2f * scaler);

			}).ToArray();
		}

		public static Vector2 WorldToSpotlightPosition(GameObject gameObject) {
			Vector2 initialScreenPos = (Vector2) Camera.main.WorldToScreenPoint(gameObject.transform.position);
			// UI-layer objects are projected with their canvas camera when they have one.
			if (gameObject.layer == LayerMask.NameToLayer("UI")) {
				Camera camera = gameObject.GetComponentInParent<Canvas>()?.worldCamera;
				if (camera != null) {
					initialScreenPos = (Vector2) camera.WorldToScreenPoint(gameObject.transform.position);
				}
			}
			var limitedSize = AspectRatioLimiter.LimitSize(DefaultAspectRatios.ASPECT_RATIO_16_9);
			
			// Removes the side margins, divides by the limited size and recentres, so the screen
			// centre maps to 0 and the edges to ±0.5. For example, x 960 on a 1920 width gives
			// 960/1920 - 0.5 = 0.
			initialScreenPos.x -= (Screen.width - limitedSize.x) * 0.5f;
			initialScreenPos.x /= limitedSize.x;
			initialScreenPos.y /= limitedSize.y;
			initialScreenPos -= Vector2.one * 0.5f;

			return initialScreenPos;
		}
	}
}
