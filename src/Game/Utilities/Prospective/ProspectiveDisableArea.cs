using UnityEngine;

namespace Game.Utilities.Prospective
{
    /// <summary>
    /// A trigger zone that freezes perspective scaling for characters inside it, and can optionally
    /// set a fixed size.
    /// </summary>
    public class ProspectiveDisableArea : MonoBehaviour
    {
        /// <summary>
        /// Only values above zero apply a fixed size. The default of -1 keeps the scale the
        /// character had on entering.
        /// </summary>
        [SerializeField] protected float SizeValue = -1f;

        void OnTriggerEnter2D(Collider2D other)
        {
            CharacterProspective last = other.GetComponent<CharacterProspective>();
            if (last == null) return;
            last.Paused = true;

            if (SizeValue > 0f)
            {
                // Scales the same transform that CharacterProspective would scale.
                Transform item = last.Target != null ? last.Target : other.transform;

                Vector3 prevScale = item.localScale;
                float size = last.BaseSize * SizeValue;
                item.localScale = new Vector3(prevScale.x > 0 ? size : -size, size, 1);
            }
        }

        void OnTriggerExit2D(Collider2D other)
        {
            CharacterProspective last = other.GetComponent<CharacterProspective>();
            if (last == null) return;
            // On exit, perspective scaling resumes on the next Update.
            last.Paused = false;
        }
    }
}
