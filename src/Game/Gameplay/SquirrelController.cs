/*
 * Places the squirrel once in Awake at the last configured position whose condition holds, but
 * only when the IsPositionStoreActive condition is nonzero. The chosen entry also sets the facing
 * direction through CharacterMovementController.Flip and plays its animation if it is playable. If
 * no entry's condition holds, the object keeps its scene placement.
 */
using UnityEngine;

using MimeDex.EventSystem;
using System.Linq;

namespace Game.Gameplay
{
    public class SquirrelController : MonoBehaviour, IPositionStore
    {
        [SerializeField, EventCondition(EvaluationTypes.Predefined)]
        protected string IsPositionStoreActive;

        [System.Serializable]
        public class SquirrelPosition
        {
            [SerializeField, EventCondition(EvaluationTypes.Predefined)]
            protected string condition;

            [SerializeField, DraggablePoint(DraggablePoint.Refs.Transform)]
            protected Vector3 position;

            [SerializeField]
            protected Directions direction;

            [SerializeField]
            protected AnimationRef animation;

            /// <summary>
            /// Parses the condition on every read and requires a result above 0, so negative
            /// results count as false here, unlike IsRunning, which accepts any nonzero result.
            /// </summary>
            public bool IsValid => ConditionParser.Parse(condition).Evaluate() > 0;

            public Vector3 Position => position;

            public Directions Direction => direction;

            public AnimationRef Animation => animation;
        }

        [SerializeField, Header("ConditionalPositions")]
        protected SquirrelPosition[] positions;
        private ConditionParser.Expression runIfBinding;

        public bool IsRunning => runIfBinding.Evaluate() != 0;

        private void Awake()
        {
            runIfBinding = ConditionParser.Parse(IsPositionStoreActive);
            if (IsRunning)
            {
                // Later entries win: if entries 1 and 3 are both valid, entry 3 is used.
                var position = positions.LastOrDefault(e => e.IsValid);
                if (position == null) return;
                transform.position = position.Position;
                CharacterMovementController.Flip(this, position.Direction);
                if (position.Animation.IsPlayable)
                {
                    position.Animation.Play();
                }
            }
        }
    }
}
