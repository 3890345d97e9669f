/*
 * Places a goal marker on the grid and recolors it whenever the shared CarillonService reports a
 * state change. Setup stores the goal, then places and rotates the transform from the goal step's
 * position and direction. After that, each StateChanged notification refreshes the lit sprite, the
 * Animator's South flag and the bridge and background colors. Hide stops those refreshes and turns
 * off the bridge's parent object.
 */
using Game.Utilities;
using Game.Utilities.StateX;
using UniRx;
using UnityEngine;

namespace Game.Songs.Mother.Minigame
{
    public class GoalController : MonoBehaviour
    {
        /// <summary>
        /// Every controller in this document obtains the service the same way, through
        /// StateManager.Put.
        /// </summary>
        private readonly CarillonService service = StateManager.Put<CarillonService>();

        [SerializeField] protected SpriteRenderer litSprite;

        [SerializeField] protected Animator animator;

        [Header("Colorized")]
        [SerializeField] protected SpriteRenderer bridge;

        [SerializeField] protected SpriteRenderer colorizedBackground;

        [SerializeField] protected GridSettings settings;

        private Goal goal;

        private bool disabled;

        private void Awake()
        {
            service.StateChanged.Subscribe(OnChange).AddTo(this);
        }

        private void OnChange(BaseService _s)
        {
            // Set by Hide; once true, later state changes leave the visuals as Hide left them.
            if (disabled)
            {
                return;
            }

            // goal is read without a null check, so Setup must run before the service first raises
            // StateChanged.
            var step = goal.Step;
            // Lit only when the service holds more than one step and that collection contains this
            // goal's step.
            var isLit = service.StepsCount > 1 && service.Contains(step);
            litSprite.gameObject.SetActive(isLit);
            animator.SetBool("South", isLit);

            // A null cell at the goal position falls back to the default color for both renderers.
            var arrival = service.Grid.At(goal.Step.Position.x, goal.Step.Position.y);
            if (arrival != null)
            {
                bridge.color = settings.GetColor(arrival.Status);
                colorizedBackground.color = bridge.color;
            }
            else
            {
                bridge.color = settings.DefaultColor;
                colorizedBackground.color = settings.DefaultColor;
            }
        }

        public void Hide()
        {
            disabled = true;
            animator.SetBool("South", false);
            bridge.transform.parent.gameObject.SetActive(false);
        }

        public void Setup(Goal goal)
        {
            this.goal = goal;
            SetGoalPosition(goal);
        }

        private void SetGoalPosition(Goal goal)
        {
            var step = goal.Step;
            // Grid position is scaled by two cells per step, then pushed along the direction by
            // Offset cells; e.g. Position (1, 2), CellSize 0.5, Offset 1 and a direction vector of
            // (1, 0) gives (1, 2) * 1 + (0.5, 0) = (1.5, 2).
            var offset = (Vector2)step.Position * 2 * service.CellSize + (Vector2)step.Direction.ToVector2() * goal.Offset * service.CellSize;
            // Y is negated so grid rows grow downward in local space; the example above lands at
            // (1.5, -2).
            transform.localPosition = new Vector2(offset.x, offset.y * -1);
            // Z rotation per direction: North 0, South 180, East -90 and West 90 degrees.
            switch (step.Direction)
            {
                case Utilities.Directions4.North:
                    transform.eulerAngles = new Vector3(0, 0, 0);
                    break;
                case Utilities.Directions4.South:
                    transform.eulerAngles = new Vector3(0, 0, 180);
                    break;
                case Utilities.Directions4.East:
                    transform.eulerAngles = new Vector3(0, 0, -90);
                    break;
                case Utilities.Directions4.West:
                    transform.eulerAngles = new Vector3(0, 0, 90);
                    break;
            }
        }
    }
}
