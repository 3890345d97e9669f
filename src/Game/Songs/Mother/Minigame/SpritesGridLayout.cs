/*
 * Arranges a transform's children as a grid of equal cells, with ItemsPerRow per row or per
 * column. It runs in edit mode as well as play and can apply a displacement per row and per
 * column. Step is a small serialisable pair of grid position and direction. Alignment runs on
 * Awake, on every LateUpdate with RefreshTypes.Always, when the child count changes with OnChange,
 * and whenever something sends an Align message.
 */
using UnityEngine;

namespace Game.Songs.Mother.Minigame
{
    [System.Serializable]
    public struct Step
    {
        public Vector2Int Position;
        public Game.Utilities.Directions4 Direction;

        public Step(Vector2Int position, Utilities.Directions4 direction)
        {
            Position = position;
            Direction = direction;
        }

        public override string ToString()
        {
            return "[{0} | {1}]".FormatWith(Position, Direction);
        }
    }

    [ExecuteAlways]
    public class SpritesGridLayout : MonoBehaviour
    {
        [SerializeField]
        protected Vector2 CellSize = new Vector2(1, 1);

        [Range(1, 50)]
        [SerializeField]
        protected int ItemsPerRow = 3;

        [SerializeField]
        protected Vector2 Anchor = new Vector2(.5f, .5f);

        [SerializeField]
        protected Paddings Padding;

        [SerializeField]
        protected Placements Placement;

        [SerializeField]
        protected Displacements Displacement = new Displacements();

        [SerializeField]
        protected Vector2 Offset;
        public Paddings CellsPadding { get { return Padding; } set { Padding = value; } }
        /// <summary>
        /// How often group should be updated
        /// </summary>
        [SerializeField]
        protected RefreshTypes RefreshType;

        /// <summary>
        /// Starts at 0, so with OnChange the first LateUpdate aligns again once children exist,
        /// even though Awake has already aligned them.
        /// </summary>
        private int childCount;

        private void Awake() { Align(); }

        private void LateUpdate()
        {
            // automatically update grid if it is required
            if (RefreshType == RefreshTypes.Always)
            {
                Align();
            }
            else if (RefreshType == RefreshTypes.OnChange)
            {
                if (childCount != transform.childCount)
                {
                    childCount = transform.childCount;
                    Align();
                }
            }
        }

        /// <summary>
        /// Places every child in a grid centred on this transform; row count rounds up,
        /// so 7 children at 3 per row give 3 rows of height.
        /// </summary>
        private void Align()
        {
            var itemWidth = CellSize.x + Padding.Horizontal;
            var itemHeight = CellSize.y + Padding.Vertical;
            var width = Padding.Horizontal;
            var height = Padding.Vertical;

            if (Placement == Placements.Horizontal)
            {
                width += itemWidth * ItemsPerRow;
                // A partial last row counts as a row: ItemsPerRow 3 with 3 children gives 1 row,
                // with 4 children 2.
                height += itemHeight * (ItemsPerRow < transform.childCount ? (transform.childCount + ItemsPerRow - 1) / ItemsPerRow : 1);
            }
            else
            {
                // With Vertical placement, ItemsPerRow is the count per column, so the
                // partial-column rounding applies to the width instead.
                width += itemWidth * (ItemsPerRow < transform.childCount ? (transform.childCount + ItemsPerRow - 1) / ItemsPerRow : 1);
                height += itemHeight * ItemsPerRow;
            }

            for (int i = 0; i < transform.childCount; i++)
            {
                // Example with 3 per row: child 4 gets x 1, y 1 in either placement, while child 5
                // is (2, 1) with Horizontal placement and (1, 2) with Vertical.
                int x = (Placement == Placements.Horizontal) ? i % ItemsPerRow : i / ItemsPerRow;   // 0, 1, 2 ... Grid.Width - 1
                int y = (Placement == Placements.Vertical) ? i % ItemsPerRow : i / ItemsPerRow;     // 0, 1, 2 ... Grid.Height - 1

                // The horizontal shift alternates with the row index's DivMod by 2 and the
                // vertical shift with the column index's, which gives staggered layouts.
                var displacement = new Vector3((y.DivMod(2) == 0) ? Displacement.EvenRow.x : Displacement.OddRow.x, (x.DivMod(2) == 0) ? Displacement.EvenRow.y : Displacement.OddRow.y);
                // Example with 1 by 1 cells, no padding, anchor 0.5, no offset, 3 per row and 6
                // children: width is 3 and height 2, so child 0 lands at (-1, 0.5) and child 4 at
                // (0, -0.5).
                transform.GetChild(i).transform.localPosition =
                    displacement +
                    new Vector3(Padding.Left + itemWidth * x - width * 0.5f + itemWidth * Anchor.x + Offset.x,
                               -Padding.Top - itemHeight * y + height * 0.5f - itemHeight * Anchor.y + Offset.y);
            }
        }
    }
}
