/*
 * Lets a game event open the card board and wait for its result. SetupMemory shows the cursor, the
 * board and a balloon anchored to the scene object named by the event, then holds the event until
 * running is cleared. OnCompleted and OnCancelled write 1 or 0 into ResultVariable and then hide
 * everything.
 */
using System.Collections;
using MimeDex.EventSystem;
using Game.UI;
using UnityEngine;

namespace Game.Songs.Children
{
    public class Controller : MonoBehaviour, IEventCallable
    {
        [SerializeField] protected CardBoard CardBoardComponent;
        [SerializeField] protected SceneController SceneControllerComponent;
        [SerializeField] protected GameObject BalloonComponent;
        /// <summary>
        /// Becomes the left side of the parsed assignment, as in "V[24]=1".
        /// </summary>
        [SerializeField] protected string ResultVariable = "V[24]";

        bool running;

        [EventCallable] IEnumerator SetupMemory(string eventName)
        {
            running = true;
            CursorHelper.Instance.Show();
            var target = GameObject.Find(eventName);
            CardBoardComponent.gameObject.SetActive(true);
            CardBoardComponent.SetupBoard();
            BalloonComponent.SetActive(true);
            BalloonComponent.GetComponent<AnchorUIToWorld>().SetSubject(target, default(Vector2));
            // Keeps the calling event suspended until HideUI clears running.
            yield return new WaitWhile(() => running);
        }

        public void OnCompleted()
        {
            MimeDex.EventSystem.ConditionParser.ParseAssignment($"{ResultVariable}=1").Evaluate();
            Debug.Log("OnCompleted");
            HideUI();
        }

        public void OnCancelled()
        {
            MimeDex.EventSystem.ConditionParser.ParseAssignment($"{ResultVariable}=0").Evaluate();
            Debug.Log("OnCancelled");
            HideUI();
        }

        private void HideUI()
        {
            CardBoardComponent.Cleanup();
            SceneControllerComponent.Clear();
            CardBoardComponent.gameObject.SetActive(false);
            BalloonComponent.SetActive(false);
            // Cleared last, so the waiting event resumes only after the board and balloon are
            // hidden.
            running = false;
        }

    }
}
