/*
 * Holds cards and their combos; GetCombo returns the first combo that matches the two cards in
 * either order, or the default when none does.
 */
using System.Linq;
using UnityEngine;

namespace Game.Songs.Children
{

    [CreateAssetMenu(fileName = "Memory", menuName = "CoS/Children Song/Memory")]
    public class Memory : ScriptableObject
    {
        public Card[] Cards;
        public Combo[] Combos;

        public Combo GetCombo(Card first, Card second)
        {
            return Combos.FirstOrDefault(e => (e.First == first && e.Second == second) || (e.First == second && e.Second == first));
        }

    }
}
