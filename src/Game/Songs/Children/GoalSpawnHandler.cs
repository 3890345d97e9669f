/*
 * Spawns the goal prefab through GridSpawner and forwards button counts and named animations to
 * its GoalController, so Spawn must run before the other methods. ScaleGoal shows a separate copy
 * of the goal sprite, grows it to 4x in 0.5 s and pulses it between 4 and 4.2 until the primary
 * button is pressed. It then grows the copy to 8x while fading it out over 1 s.
 */
using System.Collections;
using DG.Tweening;
using Game.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Songs.Children
{
    public class GoalSpawnHandler : MonoBehaviour
    {
        [SerializeField, HavingComponents(typeof(GoalController))] protected GameObject GoalPrefab;
        [SerializeField] protected Image ScalingGoalImage;

        GoalController goalController;
        
        public void Spawn(YarnGrid grid, Transform parent, Vector3 position)
        {
            var goal = GridSpawner.Spawn(GoalPrefab, grid, parent, position);
            goalController = goal.GetComponent<GoalController>();
            ScalingGoalImage.sprite = grid.Goal;
        }

        public void UpdateActiveButtons(int buttonsCount)
        {
            goalController.UpdateActiveButtons(buttonsCount);
        }

        public IEnumerator AnimateGoal(string animation)
        {
            yield return StartCoroutine(goalController.PlayAndWait(animation));
        }
            
        public IEnumerator ScaleGoal()
        {
            ScalingGoalImage.gameObject.SetActive(true);
            yield return ScalingGoalImage.rectTransform.DOScale(4f, 0.5f).SetEase(Ease.InOutQuad).WaitForCompletion();
            Tweener movement = ScalingGoalImage.rectTransform.DOScale(4.2f, 1f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
            yield return new WaitUntil(() => IControl.GetPrimaryButtonDown());
            // The endless pulse is killed first so it does not fight the final scale tween.
            movement.Kill();
            ScalingGoalImage.rectTransform.DOScale(8f, 1f);
            yield return ScalingGoalImage.DOFade(0, 1f).WaitForCompletion();
        }
    }
}
