/*
 * Inspector-editable pair of a balloon tab sprite and its shadow, exposed read-only.
 */
using UnityEngine;

namespace Game.UI
{
    [System.Serializable]
    public class TabSprites
    {
        [SerializeField] protected Sprite tab;
        [SerializeField] protected Sprite shadow;

        public Sprite Tab => tab;
        public Sprite Shadow => shadow;
    }
}
