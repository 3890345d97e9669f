/*
 * One animated layer: its layer number, its frame list and the seconds per frame.
 */
using MimeDex.Extensions;
using UnityEngine;

namespace Game.Songs.Children
{
    [CreateAssetMenu(fileName = "Layer", menuName = "CoS/Children Song/Layer")]
    public class SceneLayer : ScriptableObject, IAnimable
    {
        public int Layer;
        public float FrameInterval = 0.1f;
        public Sprite[] Frames;

        public Sprite GetFrame(float time)
        {
            if (Frames.Length == 0)
            {
                return null;
            }

            // With FrameInterval 0.1, a time of 0.35 gives tick 3, which DivMod maps onto the
            // frame count; an empty Frames array has already returned null.
            var tick = (int)(time / FrameInterval);
            return Frames[tick.DivMod(Frames.Length)];
        }
    }
}
