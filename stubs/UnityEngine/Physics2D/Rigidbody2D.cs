// Stand-in for UnityEngine's Rigidbody2D and 2D joints (engine, not rebuilt): a body's position is its transform's; velocity,
// body type and the joints' settings are kept as state (no simulation runs).
namespace UnityEngine
{
    /// <summary>How a 2D body moves.</summary>
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    /// <summary>A 2D physics body; its colliders take part in trigger messages.</summary>
    public class Rigidbody2D : Component
    {
        [SerializeField] RigidbodyType2D m_BodyType;
        [SerializeField] bool m_Simulated = true;

        public RigidbodyType2D bodyType
        {
            get => m_BodyType;
            set => m_BodyType = value;
        }

        public bool simulated
        {
            get => m_Simulated;
            set => m_Simulated = value;
        }

        public Vector2 velocity { get; set; }

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }
    }

    /// <summary>Base of the 2D joints: the body it connects to.</summary>
    public abstract class Joint2D : Behaviour
    {
        [SerializeField] Rigidbody2D m_ConnectedRigidBody;

        public Rigidbody2D connectedBody
        {
            get => m_ConnectedRigidBody;
            set => m_ConnectedRigidBody = value;
        }
    }

    /// <summary>A joint with an anchor on the connected body.</summary>
    public abstract class AnchoredJoint2D : Joint2D
    {
        [SerializeField] Vector2 m_ConnectedAnchor;
        [SerializeField] bool m_AutoConfigureConnectedAnchor = true;

        public Vector2 connectedAnchor
        {
            get => m_ConnectedAnchor;
            set => m_ConnectedAnchor = value;
        }

        public bool autoConfigureConnectedAnchor
        {
            get => m_AutoConfigureConnectedAnchor;
            set => m_AutoConfigureConnectedAnchor = value;
        }
    }

    /// <summary>Keeps two bodies at a distance.</summary>
    public class DistanceJoint2D : AnchoredJoint2D
    {
        [SerializeField] float m_Distance = 1f;

        public float distance
        {
            get => m_Distance;
            set => m_Distance = value;
        }
    }

    /// <summary>Lets two bodies turn about a shared point.</summary>
    public class HingeJoint2D : AnchoredJoint2D
    {
    }
}
