/*
 * Mirrors a main sprite as a tinted shadow drawn directly behind it. Every LateUpdate, in edit
 * mode too through ExecuteAlways, it copies the sprite, sets its own sorting order one lower, and
 * applies colorCorrection.
 */
using UnityEngine;

namespace Game.Utilities {

    [ ExecuteAlways ]
    [ RequireComponent ( typeof ( SpriteRenderer ) ) ]
    public class SpriteShadow : MonoBehaviour {

        [ SerializeField ]
        protected SpriteRenderer mainSprite;

        [ SerializeField ]
        protected Color colorCorrection = Color.black;

        private SpriteRenderer currentSprite;

        private void Start () {

            currentSprite = GetComponent<SpriteRenderer> ();
        }

        private void LateUpdate () {

            currentSprite.sprite = mainSprite.sprite;
            currentSprite.sortingOrder = mainSprite.sortingOrder - 1;
            currentSprite.color = colorCorrection;
        }
    }
}
