/*
 * Reacts to item combination results. The success handler stops any running shake. The failure
 * handler restarts a DOTween shake on the CURSORS.BUTTON cursor layer and plays the failure sound.
 */
using System;
using DG.Tweening;
using MimeDex.Extensions;
using Game.Audio;
using Game.UI.Utils;
using UnityEngine;

namespace Game.UI
{
    [Obsolete]
    public class ItemsCombination : MonoBehaviour
    {
        [Header("Success")]
        [SerializeField] protected AudioClip successSound;

        [Header("Failure")]
        [SerializeField] protected AudioClip failureSound;
        [SerializeField] protected float duration = .3f;
        [SerializeField] protected int strength = 10;
        [SerializeField] protected int vibrato = 70;

        /// <summary>
        /// Kept so each new result first kills the previous shake instead of stacking them.
        /// </summary>
        private Tweener tween;

        private void HandleItemCombinationSuccess()
        {
            this.tween?.Kill();
        }

        private void HandleItemCombinationFailure()
        {
            this.tween?.Kill();

            var cursorImage = CursorHelper.Instance.GetCursorSprite(CURSORS.BUTTON);
            // A missing layer image skips the shake, but the sound still plays.
            if (cursorImage) { 
                // Arguments are duration, strength, vibrato, randomness 90, no snapping, and
                // fade-out enabled.
                this.tween = cursorImage.rectTransform.DOShakeAnchorPos(duration, strength, vibrato, 90, false, true);
            }

            AudioManager.Instance.PlaySound(failureSound);
        }
    }
}
