using UnityEngine;

namespace MimeDex.EventSystem
{
    /// <summary>
    /// The facing (left or right, by the sign of the x scale) and the run state of a character; while its PolyNavAgent walks,
    /// it faces the way it goes.
    /// </summary>
    public class CharacterMovementController : MonoBehaviour
    {
        [SerializeField] protected Directions direction = Directions.Right;

        private PolyNavAgent agent;

        public Directions CurrentDirection => direction;

        public bool IsRunning { get; set; }

        private void Awake()
        {
            agent = GetComponent<PolyNavAgent>();
        }

        private void Update()
        {
            if (agent != null && agent.hasPath)
            {
                OnUpdateDirection(agent.movingDirection);
            }
        }

        /// <summary>Faces the way of a movement; a vertical one keeps the facing.</summary>
        public void OnUpdateDirection(Vector2 movement)
        {
            var facing = movement.ToDirection2();
            if (facing != Directions.Undefined)
            {
                Flip(facing);
            }
        }

        public void Flip(Directions facing)
        {
            direction = facing;
            var scale = transform.localScale;
            scale.x = Mathf.Abs(scale.x) * (facing == Directions.Left ? -1 : 1);
            transform.localScale = scale;
        }

        public static void Flip(Component character, Directions facing) => character.GetComponent<CharacterMovementController>().Flip(facing);
    }
}
