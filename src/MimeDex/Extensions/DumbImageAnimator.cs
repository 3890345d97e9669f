/*
 * Sets an Image's sprite from an IAnimable, asking it each frame for the frame at the time elapsed
 * since SetAnimable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MimeDex.Extensions
{
    public class DumbImageAnimator: MonoBehaviour
    {
        [SerializeField] protected Image ImageComponent;

        protected IAnimable animable;

        private float initialTime = 0;

        public void SetAnimable(IAnimable animable)
        {
            this.animable = animable;
            initialTime = Time.time;
            // Calling Update directly shows the time-zero frame at once.
            Update();
        }

        private void Update()
        {
            if (animable == null) return;
            
            ImageComponent.sprite = animable.GetFrame(Time.time - initialTime);
        }
    }
}
