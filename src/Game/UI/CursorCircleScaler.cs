/*
 * Sets the UIParticle's scale each frame from the main camera's field of view, using the first
 * ranges entry whose key is within 5 degrees and 14.7 when none is.
 */
using Coffee.UIExtensions;
using UnityEngine;

namespace Game.UI
{
    [RequireComponent(typeof(UIParticle))]
    public class CursorCircleScaler : MonoBehaviour
    {
        [SerializeField] protected Game.UI.FloatFloatDictionary ranges = new Game.UI.FloatFloatDictionary() {
            { 60, 14.7f },
            { 94, 25f },
            { 44, 10f }
        };

        private UIParticle uiParticle;

        void Start()
        {
            uiParticle = GetComponent<UIParticle>();
        }

        void Update()
        {
            var camera = Camera.main;
            foreach (var range in ranges) {
                // Example: FOV 92 matches 94 and gives 25; FOV 50 is 6 from 44 and 10 from 60, so
                // it falls through to 14.7.
                if (Mathf.Abs(camera.fieldOfView - range.Key) < 5) {
                    uiParticle.scale = range.Value;
                    return;
                }
            }

            uiParticle.scale = 14.7f;
        }
    }
}
