/*
 * Stores one puzzle layout as an editor asset: grid size (5 by 5 by default), eye positions, and
 * walls with their energy. ActiveEyesGrid reads it through IEyesGrid.
 */
using UnityEngine;

namespace Game.Songs.Forest.Minigame
{
    [CreateAssetMenu(fileName = "EyesGrid", menuName = "CoS/Forest Song/EyesGrid")]
    public class EyesGrid : ScriptableObject, IEyesGrid
    {
        public int Width { get { return width; } }
        public int Height { get { return height; } }
        public Vector2Int[] Eyes { get { return eyes; } }
        public IWall[] Walls { get { return walls; } }

        [SerializeField]
        protected int width = 5, height = 5;
        [SerializeField]
        protected Vector2Int[] eyes;
        [SerializeField]
        protected Wall[] walls;
    }
}
