/*
 * Runs the race minigame as a single coroutine in a fixed order: tutorial, countdown, gameplay,
 * outcome, then teleport. Each phase is announced by writing the shared RaceService status or
 * countdown, which other components observe. The gameplay phase ends only when some other code
 * moves the status away from Race. OnDestroy frees the service.
 */
using System.Collections;
using Game.Utilities.StateX;
using UnityEngine;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Game.UI;

namespace Game.Minigames.Race
{
    public class RaceController : MonoBehaviour
    {
        private readonly RaceService service = StateManager.Put<RaceService>();

        [SerializeField] protected TutorialAsset tutorial;
        [SerializeField] protected GameObject Player;
        [SerializeField] protected GameObject Foe;
        [SerializeField, HavingComponents(typeof(IPlayableAnimator))] protected GameObject tutorialAnimator;
        [SerializeField, EventCondition(EvaluationTypes.Bounded)] protected string VictoryCondition;
        [SerializeField, EventCondition(EvaluationTypes.Bounded)] protected string LoseCondition;
        [SerializeField, SceneList] protected string teleportMap;
        [SerializeField] protected string teleportTarget;

        private void Start()
        {
            this.StartCoroutine(this.GameLoop());
        }

        private void OnDestroy()
        {
            // Releases the RaceService shared through StateManager.Put so it does not outlive this
            // scene.
            StateManager.Free<RaceService>();
        }

        private IEnumerator GameLoop()
        {
            GameStateHandler.Instance.State = GAMESTATES.CINEMATIC;
            // Waits one frame after entering the cinematic state before touching the cursor.
            yield return 0;

            CursorHelper.Instance.Reset();
            yield return this.StartCoroutine(this.RunTutorial());
            yield return new WaitForSeconds(1);

            this.service.Status.Value = RaceStates.Countdown;
            yield return this.StartCoroutine(this.RunCountdown());

            this.service.Status.Value = RaceStates.Race;
            yield return this.StartCoroutine(this.RunGameplay());

            yield return this.StartCoroutine(this.Outcome());
            GameStateHandler.Instance.State = GAMESTATES.PLAYER;
        }

        private IEnumerator RunGameplay()
        {
            BDDRunner.Instance.IsInteractible = true;

            // Polls once per frame; nothing here ever leaves Race, so the status must be changed
            // by other code.
            while (this.service.Status.Value == RaceStates.Race)
                yield return 0;

            BDDRunner.Instance.IsInteractible = false;
        }

        private IEnumerator Outcome()
        {
            CursorHelper.Instance.Hide();
            yield return new WaitForSeconds(2);

            // Evaluates only the condition that matches the final status; any other status
            // evaluates neither.
            if (this.service.Status.Value == RaceStates.Win)
                ConditionParser.Parse(this.VictoryCondition).Evaluate();

            if (this.service.Status.Value == RaceStates.Lose)
                ConditionParser.Parse(this.LoseCondition).Evaluate();

            // Holds the result on screen until the player presses a button, then fades the cover
            // in before teleporting.
            yield return this.StartCoroutine(IControl.WaitForInput());
            yield return this.StartCoroutine(Cover.Instance.FadeIn(1));
            var parameters = Params.Put("spawnPoint", this.teleportTarget);

            // Win or Lose teleports with the default game state; any other status passes MINIGAME
            // explicitly.
            if (this.service.Status.Value == RaceStates.Win || this.service.Status.Value == RaceStates.Lose)
                yield return TeleportManager.Teleport(this.teleportMap, parameters);
            else
                yield return TeleportManager.Teleport(this.teleportMap, parameters, GAMESTATES.MINIGAME);
        }

        private IEnumerator RunCountdown()
        {
            // Counts 3, 2, 1, 0 at one-second steps and returns at 0, so the race starts as "go"
            // appears.
            this.service.Countdown.Value = 3;
            yield return new WaitForSeconds(1);
            this.service.Countdown.Value = 2;
            yield return new WaitForSeconds(1);
            this.service.Countdown.Value = 1;
            yield return new WaitForSeconds(1);
            this.service.Countdown.Value = 0;
            // The value stays 0 for one more second and then becomes -1, which hides the countdown
            // without delaying the race.
            this.Invoke(() => this.service.Countdown.Value = -1, 1);
        }

        private IEnumerator RunTutorial()
        {
            // Only active steps run: each one plays the animation named by its payload and then
            // waits for the step to finish.
            foreach (var step in this.tutorial.Steps)
            {
                if (step.IsActive)
                {
                    this.tutorialAnimator.GetComponent<IPlayableAnimator>().Play(step.Payload);
                    yield return this.StartCoroutine(step.Run());
                }
            }
            // "Stop" is sent once, after all steps have run.
            this.tutorialAnimator.GetComponent<IPlayableAnimator>().Play("Stop");
        }
    }
}
