/*
 * Asset holding the four colors used to tint the grid, with GetColor turning a placed gear status
 * into one of them. Collision, Traversed and Success map to their own colors. Any other status
 * falls back to the default color, which the controllers also use for unlit roads and empty goal
 * cells.
 */
using UnityEngine;

namespace Game.Songs.Mother.Minigame
{
    [CreateAssetMenu(menuName = "CoS/Mother Song/GridSettings", fileName = "GridSettings")]
    public class GridSettings : ScriptableObject
    {
        [SerializeField]
        protected Color collisionColor;

        [SerializeField]
        protected Color traversedColor;

        [SerializeField]
        protected Color successColor;

        [SerializeField]
        protected Color defaultColor;

        public Color CollisionColor => collisionColor;

        public Color TraversedColor => traversedColor;

        public Color SuccessColor => successColor;

        public Color DefaultColor => defaultColor;

        public Color GetColor(PlacedGridGearStatuses status)
        {
            switch (status)
            {
                case PlacedGridGearStatuses.Collision:
                    return CollisionColor;
                case PlacedGridGearStatuses.Traversed:
                    return TraversedColor;
                case PlacedGridGearStatuses.Success:
                    return SuccessColor;
                default:
                    return DefaultColor;
            }
        }
    }
}
