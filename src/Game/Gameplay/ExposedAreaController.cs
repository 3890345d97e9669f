/*
 * Drives an "IsAppear" bool on a set of animators from where a tracked monster is relative to left
 * and right trigger zones. The zone handlers set or clear the shared isAppear flag based on the
 * monster's facing direction and its horizontal movement since the last frame. LateUpdate combines
 * that flag with a parsed condition, pushes the result to every animator, and records the monster
 * position used for the next frame's delta. Awake must run first so the condition is parsed and
 * the starting position is set.
 */
using MimeDex.EventSystem;
using UnityEngine;

namespace Game.Gameplay
{
    public class ExposedAreaController : MonoBehaviour
    {
        [SerializeField]
        protected CharacterMovementController monster;
        [SerializeField]
        protected Animator[] animators;
        [SerializeField, EventCondition(EvaluationTypes.Predefined)]
        protected string coughCondition;
        [SerializeField]
        protected string turningAnimation;

        [SerializeField]
        protected bool debug;


        private Vector3 oldMonsterPosition;
        private ConditionParser.Expression parsedCoughCondition;

        private bool isAppear;

        private void Awake()
        {
            oldMonsterPosition = monster.transform.position;
            parsedCoughCondition = ConditionParser.Parse(coughCondition);
        }

        private void LateUpdate()
        {
            // The areas appear only while the flag is set and the cough condition evaluates to
            // exactly 0; any nonzero result hides them.
            var appear = isAppear && parsedCoughCondition.Evaluate() == 0;
            foreach (var animator in animators)
            {
                animator.SetBool("IsAppear", appear);
            }
            // The position is stored after the animators are updated, so DeltaMovement in the next
            // frame's exit handlers covers one frame of movement.
            oldMonsterPosition = monster.transform.position;
        }


        public void OnCollisionMiddleEnter(Collider2D collider)
        {
        }

        public void OnCollisionMiddleExit(Collider2D collider)
        {
        }

        public void OnCollisionLeftStay(Collider2D collider)
        {
            if (monster.CurrentDirection == Directions.Left)
            {
                isAppear = true;
            }
        }

        public void OnCollisionLeftExit(Collider2D collider)
        {
            // Clears when leaving the left zone while still facing left, or when not moving left
            // this frame (delta 0 or positive). A monster facing right but moving −0.2 in x keeps
            // the flag.
            if (monster.CurrentDirection == Directions.Left || DeltaMovement >= 0)
            {
                isAppear = false;
            }
        }

        public void OnCollisionRightStay(Collider2D collider)
        {
            if (monster.CurrentDirection == Directions.Right)
            {
                isAppear = true;
            }
        }

        public void OnCollisionRightExit(Collider2D collider)
        {
            // Mirror of the left exit: clears when facing right, or when not moving right (delta 0
            // or negative).
            if (monster.CurrentDirection == Directions.Right || DeltaMovement <= 0)
            {
                isAppear = false;
            }
        }

        /// <summary>
        /// Positive means the monster moved right since the last LateUpdate; negative means it
        /// moved left.
        /// </summary>
        private float DeltaMovement => (monster.transform.position - oldMonsterPosition).x;
    }
}
