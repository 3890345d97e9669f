/*
 * Once in Start, places the subject agent at this spawn point and walks it to the arrival point.
 * This happens only when the game state is TRANSITION, the condition holds, the subject is active,
 * and the teleport parameter spawnPoint equals this GameObject's name.
 */
using UnityEngine;
using MimeDex.EventSystem;
using System.Collections;
using MimeDex.Extensions;

namespace Game.Utilities
{
    public class BaltoSpawnPoint : MonoBehaviour
    {
        [SerializeField]
        [EventCondition()]
        protected string condition = "1";

        [SerializeField]
        protected PolyNavAgent subject;

        [SerializeField]
        [DraggablePoint(relativeTo: DraggablePoint.Refs.LocalToScene)]
        protected Vector2 SpawnPoint;

        [SerializeField]
        [DraggablePoint(relativeTo: DraggablePoint.Refs.LocalToScene)]
        protected Vector2 ArrivalPoint;

        void Start()
        {
            if (Global<GameStateHandler>.Instance.State != GAMESTATES.TRANSITION) return;

            if (!ConditionParser.ParseExpression(condition, true)) return;

            if (!subject.isActiveAndEnabled) return;

            if (TeleportManager.Param<string>("spawnPoint") == gameObject.name)
            {
                // Points are offsets from this transform: position (10, 5) with SpawnPoint (-2, 0)
                // puts the subject at (8, 5), and its z stays unchanged.
                Vector2 spawn = SpawnPoint + (Vector2)transform.position;
                subject.transform.position = new Vector3(spawn.x, spawn.y, subject.transform.position.z);
                StartCoroutine(AnimateArrival());
            }
        }

        private IEnumerator AnimateArrival()
        {
            Vector2 position = ArrivalPoint + (Vector2)transform.position;
            subject.GetComponent<CharacterMovementController>().OnUpdateDirection(position - (Vector2)subject.transform.position);
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            bool canGo = subject.SetDestination(position);

            // Waits until the path is used up, or not at all if SetDestination refused the point.
            while (canGo && subject.hasPath)
                yield return 0;
        }
    }
}
