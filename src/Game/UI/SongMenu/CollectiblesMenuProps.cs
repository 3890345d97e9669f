/*
 * Property bags for the collectibles screen. CollectibleProps holds one database entry's ID and
 * Order, plus an IsCollected value computed from database "C". CollectiblesMenuProps holds the
 * menu-wide open flag and the selected collectible ID.
 */
using Game.Utilities.View;

namespace Game.UI.SongMenu
{
    public class CollectibleProps : PropsData
    {
        public int ID
        {
            get { return Get<int>("ID"); }
            protected set { Set<int>("ID", value); }
        }
        public int Order
        {
            get { return Get<int>("Order"); }
            protected set { Set<int>("Order", value); }
        }

        public bool IsCollected { get { return Get<bool>("IsCollected"); } }

        /// <summary>
        /// The literal must be an InventoryDatabase.Collectible, or the 'as' cast gives null and
        /// reading Order throws.
        /// </summary>
        public CollectibleProps(MimeDex.EventSystem.InventoryDatabase.ILiteral literal)
        {
            var entry = MimeDex.EventSystem.DatabaseOptions.Entries["C"];
            ID = literal.Key;
            Order = (literal as MimeDex.EventSystem.InventoryDatabase.Collectible).Order;
            // IsCollected is registered as computed with UpdateTypes.GameState rather than stored.
            SetComputed("IsCollected", ComputeIsCollected, UpdateTypes.GameState);
        }

        /// <summary>
        /// Only a stored value of exactly 1 counts as collected.
        /// </summary>
        bool ComputeIsCollected(PropsData p)
        {
            return MimeDex.EventSystem.DatabaseOptions.Entries["C"].GetValue(ID) == 1;
        }
    }

    public class CollectiblesMenuProps : PropsData
    {
        public int Selected
        {
            get { return Get<int>("Selected"); }
            set { Set<int>("Selected", value); }
        }
        public bool Open
        {
            get { return Get<bool>("Open"); }
            set { Set<bool>("Open", value); }
        }

        /// <summary>
        /// -1 means nothing is selected, matching the check in CollectiblesController.
        /// </summary>
        public CollectiblesMenuProps()
        {
            Open = false;
            Selected = -1;
        }

    }
}
