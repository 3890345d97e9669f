/*
 * An ordered list of scenes for ScenesAnimator, plus the camera Z and anchor offset it applies
 * before the first scene.
 */
using UnityEngine;

namespace Game.Songs.Children
{
    [CreateAssetMenu(fileName = "SceneGroup", menuName = "CoS/Children Song/SceneGroup")]
    public class SceneGroup : ScriptableObject
    {
        public Scene[] Scenes;
        public float CameraZ = -5;
        public Vector2 Offset = new Vector2(165, 90);
    }
}
