/*
 * One step of a scene sequence: layers to add, layer numbers to remove, display time, and
 * interaction flags.
 */
using UnityEngine;

namespace Game.Songs.Children
{
    [CreateAssetMenu(fileName = "Scene", menuName = "CoS/Children Song/Scene")]
    public class Scene : ScriptableObject
    {
        public bool IsTutorial;
        public bool HasInteraction;
        public float Time;
        public SceneLayer[] Additions;
        public int[] Removals;
    }
}
