/*
 * Sets the navigation agent's maximum speed every frame from the character's current facing
 * direction. The direction is looked up in an inspector-filled table, and a single default speed
 * is used when it has no entry. Both sibling components are fetched once in Start, so Update
 * depends on Start having run first.
 */
using UnityEngine;
using MimeDex.EventSystem;
using Unity.CustomSerialization;

namespace Game.Gameplay
{
    [System.Serializable]
    public class SpeedDirectionDictionary : SerializableDictionary<Directions, float>
    {
    }

    [RequireComponent(typeof(PolyNavAgent))]
    [RequireComponent(typeof(CharacterMovementController))]
    public class CharacterSpeedByDirection : MonoBehaviour
    {
        [SerializeField]
        protected float defaultSpeed;
        [SerializeField]
        protected SpeedDirectionDictionary speedByDirections;

        private PolyNavAgent polyNavAgent;
        private CharacterMovementController controller;

        private void Start()
        {
            polyNavAgent = GetComponent<PolyNavAgent>();
            controller = GetComponent<CharacterMovementController>();
        }

        private void Update()
        {
            float speed;
            // A direction missing from the table is not an error: if only Left and Right are
            // listed, Up uses defaultSpeed.
            if (!speedByDirections.TryGetValue(controller.CurrentDirection, out speed))
            {
                speed = defaultSpeed;
            }
            polyNavAgent.maxSpeed = speed;
        }
    }
}
