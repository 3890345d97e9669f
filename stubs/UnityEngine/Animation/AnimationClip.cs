// Stand-in for UnityEngine's animation assets (engine, not rebuilt): a controller's clips, parameters and entry state, clips with a
// length, kept as plain data since no art is loaded (the host or a test fills them); UnityEngine.Animations' constraint.
namespace UnityEngine
{
    /// <summary>An animator controller: its clips; parameters and defaultState are the stand-in's (the editor's asset holds them).</summary>
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];

        public AnimatorControllerParameter[] parameters { get; set; } = new AnimatorControllerParameter[0];

        public string defaultState { get; set; }
    }

    /// <summary>An animation: its length in seconds.</summary>
    public class AnimationClip : Object
    {
        public float length { get; set; }

        public bool isLooping { get; set; }
    }
}

namespace UnityEngine.Animations
{
    /// <summary>Keeps an object at the weighted position of its sources (nothing moves here).</summary>
    public class PositionConstraint : Behaviour
    {
    }
}
