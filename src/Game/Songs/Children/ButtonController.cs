/*
 * Shows a button's sprite for its orientation and animates the thread segment that passes through
 * it. The activation and deactivation handlers do not animate directly. They hand FadeIn or
 * FadeOut coroutines to YarnThreadController.Instance, which decides when they run. FadeIn picks
 * the horizontal or vertical animator from the orientation of the step's direction, turns it to
 * face that direction, shows it and waits for its "FadeIn" clip. FadeOut waits for "FadeOut" and
 * then hides it, while OnThreadClear hides both animators at once without playing anything.
 */
using System.Collections;
using MimeDex.EventSystem;
using Unity.CustomSerialization;
using UnityEngine;
using UnityEngine.UI;
using MovementOrientation = Game.Songs.Children.ButtonOrientation;

namespace Game.Songs.Children
{
    [System.Serializable]
    public class ButtonImageDictionary : SerializableDictionary<ButtonOrientation, Sprite>
    {

    }
    
    public class ButtonController : MonoBehaviour
    {
        [SerializeField] protected Image ButtonImage;
        [SerializeField] protected ButtonImageDictionary Images;
        [SerializeField] protected AnimatorWrapper VerticalAnimator;
        [SerializeField] protected AnimatorWrapper HorizontalAnimator;
        
        private YarnGrid yarnGrid;
        private YarnButtonPosition yarnButtonPosition;
        
        private void SetupGrid(YarnGrid grid)
        {
            yarnGrid = grid;
        }
        
        private void SetupButton(YarnButtonPosition button)
        {
            yarnButtonPosition = button;
            ButtonImage.sprite = Images[yarnButtonPosition.Orientation];
        }

        private void SetupButton(YarnGrid grid)
        {
            yarnGrid = grid;
        }

        private void OnThreadActivated(GridStep step)
        {
            YarnThreadController.Instance.Add(FadeIn(step));
        }
        
        private void OnThreadDeactivated(GridStep step)
        {
            YarnThreadController.Instance.Add(FadeOut(step));
        }

        private void OnThreadClear()
        {
            HorizontalAnimator.gameObject.SetActive(false);
            VerticalAnimator.gameObject.SetActive(false);
        }
        
        private IEnumerator FadeIn(GridStep step)
        {
            var animator = step.Direction.GetOrientation() == MovementOrientation.Horizontal ? HorizontalAnimator : VerticalAnimator;
            var rt = animator.GetComponent<RectTransform>();
            // Scale is reset on every call because the Left case flips Y; without the reset, a
            // later Right, Up or Down step on the same animator would stay mirrored.
            rt.localScale = Vector3.one;
            switch (step.Direction)
            {
                case MovementDirection.Right:
                    rt.eulerAngles = new Vector3(0, 0, 0);
                    break;
                
                case MovementDirection.Left:
                    // Rotating 180 degrees alone would turn the art upside down; with Y flipped
                    // first, a point (x, y) goes to (x, -y) and then to (-x, y), so the net effect
                    // is a plain horizontal mirror.
                    rt.localScale = new Vector3(1,-1,1);
                    rt.eulerAngles = new Vector3(0, 0, 180);
                    break;
                
                case MovementDirection.Up:
                    rt.eulerAngles = new Vector3(0, 0, -90);
                    break;
                
                case MovementDirection.Down:
                    rt.eulerAngles = new Vector3(0, 0, 90);
                    break;
            }
            
            animator.gameObject.SetActive(true);
            // Waiting here keeps the queued coroutine running until the clip ends.
            yield return StartCoroutine(animator.PlayAndWait("FadeIn"));
        }

        private IEnumerator FadeOut(GridStep step)
        {
            var animator = step.Direction.GetOrientation() == MovementOrientation.Horizontal ? HorizontalAnimator : VerticalAnimator;
            yield return StartCoroutine(animator.PlayAndWait("FadeOut"));
            // Hidden only after the clip finishes, so the fade-out stays visible.
            animator.gameObject.SetActive(false);
        }
    }
}
