/*
 * Shows the goal and a grate with one bar per grid button. SetupGrid stores the grid, shows its
 * BrokenGoal sprite and hides the bars beyond the grid's button count, and RepairGoal later swaps
 * in the Goal sprite. UpdateActiveButtons opens one bar per active button and plays the grate
 * sound when the count changes. PlayAndWait runs a named event sequence from Animations and logs
 * an error for unknown names.
 */
using System.Collections;
using MimeDex.Extensions;
using Game.Audio;
using Unity.CustomSerialization;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Songs.Children
{
    [System.Serializable]
    public class AnimationDictionary : SerializableDictionary<string, UnityEventSequence>
    {

    }
    
    public class GoalController : MonoBehaviour
    {
        [SerializeField] protected AnimationDictionary Animations;
        [SerializeField] protected Image GoalImage;
        
        [Header("Grate animation")]
        [SerializeField] protected Animator[] GrateBars;
        [SerializeField] protected AudioClip GrateSound;

        private YarnGrid yarnGrid;
        private int lastButtonsCount;
        private float lastSound;
        
        private void SetupGrid(YarnGrid grid)
        {
            yarnGrid = grid;
            GoalImage.sprite = yarnGrid.BrokenGoal;
            // If ButtonsCount is at least GrateBars.Length, no bar is hidden.
            for (int i = grid.ButtonsCount; i < GrateBars.Length; i++)
            {
                GrateBars[i].gameObject.SetActive(false);
            }
        }

        public void UpdateActiveButtons(int buttonsCount)
        {
            for (int i = 0; i < yarnGrid.ButtonsCount; i++)
            {
                // Bars open from the last index down: with 3 buttons and buttonsCount 1, i = 0
                // opens bar 2 while bars 1 and 0 stay closed.
                var barAnimationIndex = yarnGrid.ButtonsCount - i - 1;
                
                // The index runs from ButtonsCount - 1 down to 0, so this only fires when the grid
                // has more buttons than there are bars.
                if (barAnimationIndex < 0 || barAnimationIndex >= GrateBars.Length)
                {
                    Debug.LogErrorFormat("Grate overflow: 0 < {0} < {1}", barAnimationIndex, GrateBars.Length);
                    continue;
                }
                
                GrateBars[barAnimationIndex].SetBool("open", i < buttonsCount);
            }
            if (lastButtonsCount != buttonsCount)
            {
                // lastSound is updated on every change, even when the sound is skipped, so changes
                // less than one clip length apart keep the sound silent.
                if (Time.time - lastSound > GrateSound.length)
                {
                    AudioManager.Instance.PlaySound(GrateSound);
                }

                lastSound = Time.time;
                lastButtonsCount = buttonsCount;
            }
        }

        public void RepairGoal()
        {
            GoalImage.sprite = yarnGrid.Goal;
        }
        
        public IEnumerator PlayAndWait(string animationName)
        {
            if (!Animations.ContainsKey(animationName))
            {
                Debug.LogErrorFormat("No such animation {0}", animationName);
                yield break;
            }
            yield return StartCoroutine(Animations[animationName].Invoke());
        }
    }
}
