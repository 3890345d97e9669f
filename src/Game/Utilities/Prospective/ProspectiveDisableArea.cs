/*
 * A trigger zone that pauses CharacterProspective scaling for objects that enter it and resumes it
 * when they leave. With a positive SizeValue, it also sets a fixed scale on entry; the default of
 * -1 leaves whatever scale was last applied. Objects without a CharacterProspective are ignored.
 */
using UnityEngine;

namespace Game.Utilities.Prospective
{
    public class ProspectiveDisableArea : MonoBehaviour
    {
        [SerializeField] protected float SizeValue = -1f;

        void OnTriggerEnter2D(Collider2D other)
        {
            CharacterProspective prospective = other.GetComponent<CharacterProspective>();
            if (prospective == null) return;
            prospective.Paused = true;

            if (SizeValue > 0f)
            {
                // Uses the same choice of transform as CharacterProspective: Target if it is set,
                // otherwise the entering object's own transform.
                Transform item = prospective.Target != null ? prospective.Target : other.transform;

                Vector3 prevScale = item.localScale;
                // Example: BaseSize 1.5 and SizeValue 0.8 give a scale of 1.2, with the x sign
                // kept.
                float size = prospective.BaseSize * SizeValue;
                item.localScale = new Vector3(prevScale.x > 0 ? size : -size, size, 1);
            }
        }

        void OnTriggerExit2D(Collider2D other)
        {
            CharacterProspective prospective = other.GetComponent<CharacterProspective>();
            if (prospective == null) return;
            prospective.Paused = false;
        }
    }
}
