/*
 * Asset describing a joint gear: where it is placed, which directions it covers, a rotation
 * multiplier defaulting to 1 and the prefab spawned for it. FormerlySerializedAs lets data stored
 * under the names Placement, Directions, RotationMultiplier and Prefab load into these fields. The
 * prefab field is marked with HavingComponents for IJointGearController.
 */
using Game.Utilities;
using UnityEngine;
using UnityEngine.Serialization;

namespace Game.Songs.Mother.Minigame
{
    [CreateAssetMenu(menuName = "CoS/Mother Song/Joint Gear", fileName = "Gear")]
    public class JointGear : ScriptableObject, IJointGear
    {
        [SerializeField, FormerlySerializedAs("Placement")]
        protected GearPlacements m_placement;

        [SerializeField, FormerlySerializedAs("Directions")]
        protected DirectionMask m_directions;

        [SerializeField, FormerlySerializedAs("RotationMultiplier")]
        protected float m_rotationMultiplier = 1;

        [SerializeField, FormerlySerializedAs("Prefab"), HavingComponents(typeof(IJointGearController))]
        protected GameObject m_Prefab;

        public DirectionMask Directions => m_directions;

        public GearPlacements Placement => m_placement;

        public float RotationMultiplier => m_rotationMultiplier;

        public GameObject Prefab => m_Prefab;
    }
}
