/*
 * Animates one end of a yarn teleport in the grid. Each teleport has two cells, and both
 * controllers react to events about either end of their shared YarnTeleport. When a teleport
 * activates, the cell that matches the event shows the warp effect. The other cell shows a thread
 * entering from the direction of the step that reached it. Later additions, failures and clears on
 * the service switch these animator parameters. Path directions come from the service's StepList.
 */
using UnityEngine;
using Game.Utilities.StateX;
using UniRx;
using UnityEngine.UI;

namespace Game.Songs.Children
{
    public class TeleportController : MonoBehaviour
    {
        [SerializeField] protected Image image = default;
        [SerializeField] protected Animator animator = default;
        [SerializeField] protected Animator threadAnimator = default;
        [SerializeField] protected Animator warpAnimator = default;

        readonly GridService service = StateManager.Put<GridService>();

        YarnTeleport teleport;
        GridStep position;
        bool isActive;

        /// <summary>
        /// Direction of the step that arrived at this cell on activation. It stays None on the warp
        /// end and after deactivation, and the OnAdd and OnFailure filters rely on that.
        /// </summary>
        MovementDirection fromDirection;

        internal void OnSetup(GridStep position)
        {
            this.position = position;
            // The cell at this position must hold a YarnTeleport; the as cast gives null for any
            // other content, and the next line reads from it.
            teleport = service.Grid[position.x, position.y] as YarnTeleport;
            image.sprite = teleport.Sprite;

            service.OnActivateTeleport
                .Where(IsCurrent)
                .Subscribe(OnActivate)
                .AddTo(this);

            service.OnCancelTeleport
                .Where(IsCurrent)
                .Subscribe(OnDeactivate)
                .AddTo(this);

            service.OnAdd
                .Where(e => isActive && fromDirection == MovementDirection.None)
                .Subscribe(OnUpdate)
                .AddTo(this);

            service.OnClear
                .Where(e => isActive)
                .Subscribe(OnClear)
                .AddTo(this);

            service.OnFailure
                .Where(e => isActive && fromDirection == MovementDirection.None)
                .Subscribe(OnFailure)
                .AddTo(this);
        }

        bool IsCurrent(GridStep step)
        {
            // True for either end of this controller's teleport, so the source and destination
            // controllers both receive the same events.
            return step.x == teleport.SourceX && step.y == teleport.SourceY ||
                step.x == teleport.DestinationX && step.y == teleport.DestinationY;
        }

        void OnActivate(GridStep destination)
        {
            isActive = true;
            animator.SetBool("Active", true);

            // The cell named by the event only shows the warp and keeps fromDirection as None,
            // which lets the following OnAdd or OnFailure redraw it.
            if (destination.x == position.x && destination.y == position.y)
            {
                warpAnimator.SetBool("Active", true);
                return;
            }

            fromDirection = GetFromDirection();

            threadAnimator.SetBool("Entering", true);
            threadAnimator.SetBool("Active", true);
            // The animator receives the direction's integer value halved with integer division.
            threadAnimator.SetInteger("Direction", (int)fromDirection / 2);
        }

        void OnDeactivate(GridStep step)
        {
            isActive = false;
            // Clearing fromDirection lets the next activation compute it again and reopens the
            // None filters.
            fromDirection = MovementDirection.None;

            animator.SetBool("Active", false);
            warpAnimator.SetBool("Active", false);
            threadAnimator.SetInteger("Direction", 0);
            threadAnimator.SetBool("Active", false);
            threadAnimator.SetBool("Entering", false);
        }

        void OnFailure(GridStep step)
        {
            // Only failures on a neighbouring cell matter, and only when the failed step moved
            // away from this cell in its own direction; the thread is then drawn pointing back.
            if ((step - position).ManhattanDistance != 1) return;

            var direction = position.GetDirection(step);
            if (direction != step.Direction) return;

            var reverseDirection = direction.Reverse();

            warpAnimator.SetBool("Active", false);
            threadAnimator.SetBool("Entering", false);
            threadAnimator.SetBool("Active", true);
            threadAnimator.SetInteger("Direction", (int)reverseDirection / 2);
        }

        void OnUpdate(GridStep step)
        {
            // Uses the direction to the step after this cell in StepList, reversed, as the
            // direction parameter.
            var toDirection = GetToDirection().Reverse();

            warpAnimator.SetBool("Active", false);
            threadAnimator.SetBool("Entering", false);
            threadAnimator.SetBool("Active", true);
            threadAnimator.SetInteger("Direction", (int)toDirection / 2);
        }

        void OnClear(Unit unit)
        {
            OnDeactivate(GridStep.NONE);
        }

        MovementDirection GetFromDirection()
        {
            // Only the first occurrence of this cell in StepList is used. If the preceding step is
            // not adjacent, such as the step before a teleport jump, or there is no previous step,
            // the result is None. For example, previous (2,3) and current (3,3) have a Manhattan
            // distance of 1, so previous.GetDirection(current) is used.
            var index = service.StepList.FindIndex(s => s.x == position.x && s.y == position.y);
            if (index == -1)
            {
                Debug.LogWarning("FIXME: Not found");
                return MovementDirection.None;
            }

            var current = service.StepList[index];
            var previous = index > 0 ? service.StepList[index - 1] : GridStep.NONE;

            if ((current - previous).ManhattanDistance == 1)
            {
                return previous.GetDirection(current);
            }

            return MovementDirection.None;
        }

        MovementDirection GetToDirection()
        {
            var index = service.StepList.FindIndex(s => s.x == position.x && s.y == position.y);
            if (index == -1)
            {
                Debug.LogWarning("FIXME: Not found");
                return MovementDirection.None;
            }

            var current = service.StepList[index];
            // Mirrors GetFromDirection but looks at the following step; the last step in the list
            // has no successor, so it gets GridStep.NONE and normally yields None.
            var next = index < service.StepList.Count - 1 ? service.StepList[index + 1] : GridStep.NONE;

            if ((current - next).ManhattanDistance == 1)
            {
                return current.GetDirection(next);
            }

            return MovementDirection.None;
        }
    }
}
