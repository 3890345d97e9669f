/*
 * Evaluates an event-system condition and writes its integer result into an Animator parameter.
 * With ContinuousRefresh this happens every Update; otherwise it happens once in Start and again
 * each time the game state changes to GAMEPLAY. Awake parses the condition and looks up the
 * parameter once, so both must be valid when the object wakes.
 */
using UnityEngine;
using MimeDex.EventSystem;
using ConditionParser = MimeDex.EventSystem.ConditionParser;

namespace Game.Utilities
{
    [RequireComponent(typeof(Animator))]
    public class AnimatorParameterEventCondition : MonoBehaviour, IRefreshable
    {
        [SerializeField]
        [AnimatorParameter()]
        protected string AnimatorParameter;

        [SerializeField]
        [EventCondition()]
        protected string VariableCondition;

        [SerializeField]
        protected bool ContinuousRefresh = true;

        private Animator animator;
        private ConditionParser.Expression parsedCondition;
        private AnimatorControllerParameter parameter;

        private void Awake()
        {
            animator = GetComponent<Animator>();
            parsedCondition = ConditionParser.Parse(VariableCondition, false);
            parameter = animator.GetParameter(AnimatorParameter);
        }

        private void Start()
        {
            if (ContinuousRefresh) return;

            Refresh();
        }

        private void OnEnable()
        {
            GameStateHandler.StateChanged += OnStateChanged;
        }

        private void OnDisable()
        {
            GameStateHandler.StateChanged -= OnStateChanged;
        }

        private void Update()
        {
            if (!ContinuousRefresh) return;

            Refresh();
        }

        private void OnStateChanged(GAMESTATES value, GAMESTATES oldValue)
        {
            // In continuous mode Update already refreshes every frame, so state changes are
            // ignored here.
            if (ContinuousRefresh) return;
            if (value != GAMESTATES.GAMEPLAY) return;

            Refresh();
        }

        public void Refresh()
        {
            // The result is converted per parameter type: for example 3 becomes 3.0 for a float,
            // and any non-zero value such as -1 becomes true for a bool.
            int value = parsedCondition.Evaluate();

            switch (parameter.type)
            {
                case AnimatorControllerParameterType.Int:
                    animator.SetInteger(AnimatorParameter, value);
                    break;

                case AnimatorControllerParameterType.Float:
                    animator.SetFloat(AnimatorParameter, value);
                    break;

                case AnimatorControllerParameterType.Bool:
                    animator.SetBool(AnimatorParameter, value != 0);
                    break;

                case AnimatorControllerParameterType.Trigger:
                    // A trigger cannot hold a value, so nothing is set and an error is logged.
                    Debug.LogErrorFormat(this, "Can't set parameter {0} to {1} since it's a trigger", AnimatorParameter, value);
                    break;
            }
        }
    }
}
