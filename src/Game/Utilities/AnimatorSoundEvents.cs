/*
 * Plays one of the configured clips by index through the assigned AudioSource; the two
 * parameterless methods call it with indexes 0 and 1, and an index outside clips throws.
 */
using UnityEngine;

namespace Game.Utilities {
    public class AnimatorSoundEvents : MonoBehaviour {
        [SerializeField]
        protected AudioInfo[] clips;

        [SerializeField]
        protected AudioSource audioSource;

        public void PlaySound(int number) {
            clips[number].Play (audioSource);
        }
        public void PlayFirstSound() {
            this.PlaySound(0);
        }

        public void PlaySecondSound()
        {
            this.PlaySound(1);
        }
    }
}
