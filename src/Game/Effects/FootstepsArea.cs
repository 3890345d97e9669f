using UnityEngine;

namespace Game.Effects
{
    /// <summary>
    /// Zone visuals should be implemented separately with contact point particles system
    /// </summary>
    [RequireComponent(typeof(Collider2D))]
    public class FootstepsArea : MonoBehaviour
    {
        /// <summary>
        /// Empty handlers; the collider only marks the area.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D collision)
        {
        }

        private void OnTriggerExit2D(Collider2D collision)
        {
        }
    }
}
