/*
 * Keeps the camera's view no wider than maxAspectRatio by narrowing and centering its viewport
 * rect, and recomputes only when the screen size differs from the cached one.
 */
using UnityEngine;

namespace Game.Utilities {

    [ RequireComponent ( typeof ( Camera ) ) ]
    public class CameraFixer : MonoBehaviour {

        [ SerializeField ]
        protected Vector2 maxAspectRatio = new Vector2 (16f, 9f);

        private Camera refCamera;

        private Vector2 screenSize;

        private void Awake () {
            
            refCamera = GetComponent<Camera> ();
            LimitAspectRatio ();
        }

        private void Update () {
            
            if ((screenSize.x != Screen.width) || (screenSize.y != Screen.height)) {
                
                LimitAspectRatio ();
            }
        }

        private void LimitAspectRatio () {

            screenSize = new Vector2 (Screen.width, Screen.height);

            float ratio = AspectRatioLimiter.GetRatio (maxAspectRatio.x / maxAspectRatio.y);

            if (ratio < 1f) {

                // On a 2560x1080 screen with a 16:9 limit, ratio is 0.75, giving x = 0.125 and
                // width 0.75 with a 0.125 bar on each side; narrower screens use the full rect.
                refCamera.rect = new Rect ((1f - ratio) * 0.5f, 0f, ratio, 1f);
            }
            else {

                refCamera.rect = new Rect (0f, 0f, 1f, 1f);
            }
        }
    }
}
