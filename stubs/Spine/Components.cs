// Stand-in for spine-unity's components (outside code, not rebuilt): they build a skeleton on Awake and advance it on the frames; nothing is drawn.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    /// <summary>A callback run while a skeleton updates.</summary>
    public delegate void UpdateBonesDelegate(ISkeletonAnimation animated);

    /// <summary>A component that poses a skeleton each frame.</summary>
    public interface ISkeletonAnimation
    {
        event UpdateBonesDelegate UpdateLocal;

        Skeleton Skeleton { get; }
    }

    /// <summary>The skeleton data asset; its data starts empty (set animation lengths with SkeletonData.SetAnimationDuration).</summary>
    public class SkeletonDataAsset : ScriptableObject
    {
        [NonSerialized] SkeletonData data;

        public SkeletonData GetSkeletonData(bool quiet) => data ??= new SkeletonData();

        internal static Skeleton NewSkeleton(SkeletonDataAsset asset, string initialSkinName)
        {
            var skeleton = new Skeleton(asset != null ? asset.GetSkeletonData(true) : new SkeletonData());
            if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default")
            {
                skeleton.SetSkin(initialSkinName);
            }
            return skeleton;
        }
    }

    /// <summary>Holds a skeleton built from its data asset.</summary>
    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName = "default";
        [NonSerialized] public Skeleton skeleton;

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return skeleton;
            }
        }

        public virtual void Initialize(bool overwrite)
        {
            if (skeleton == null || overwrite)
            {
                skeleton = SkeletonDataAsset.NewSkeleton(skeletonDataAsset, initialSkinName);
            }
        }

        public virtual void Awake() => Initialize(false);

        /// <summary>A frame of a skeleton component: the state (if any) advances, the callbacks run, the bones are posed.</summary>
        internal static void Advance(ISkeletonAnimation animated, Skeleton skeleton, AnimationState state, float delta, UpdateBonesDelegate updateLocal)
        {
            if (skeleton == null)
            {
                return;
            }
            state?.Update(delta);
            updateLocal?.Invoke(animated);
            skeleton.UpdateWorldTransform();
        }
    }

    /// <summary>A skeleton posed by an Animator.</summary>
    [RequireComponent(typeof(Animator))]
    public class SkeletonMecanim : SkeletonRenderer, ISkeletonAnimation
    {
        public event UpdateBonesDelegate UpdateLocal;

        public void Update() => Advance(this, skeleton, null, 0f, UpdateLocal);
    }

    /// <summary>A skeleton played by an AnimationState.</summary>
    public class SkeletonAnimation : SkeletonRenderer, ISkeletonAnimation
    {
        public float timeScale = 1;
        [NonSerialized] AnimationState state;

        public event UpdateBonesDelegate UpdateLocal;

        public override void Initialize(bool overwrite)
        {
            base.Initialize(overwrite);
            if (state == null || overwrite)
            {
                state = new AnimationState(skeleton.Data);
            }
        }

        public virtual void Update() => SkeletonRenderer.Advance(this, skeleton, state, Time.deltaTime * timeScale, UpdateLocal);
    }

    /// <summary>A skeleton shown in a UI canvas, played by an AnimationState.</summary>
    public class SkeletonGraphic : MaskableGraphic, ISkeletonAnimation
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName = "default";
        public float timeScale = 1;
        [NonSerialized] Skeleton skeleton;
        [NonSerialized] AnimationState state;

        public event UpdateBonesDelegate UpdateLocal;

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return skeleton;
            }
        }

        public SkeletonData SkeletonData => skeleton?.Data;

        public AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return state;
            }
        }

        public void Initialize(bool overwrite)
        {
            if (skeleton == null || overwrite)
            {
                skeleton = SkeletonDataAsset.NewSkeleton(skeletonDataAsset, initialSkinName);
                state = new AnimationState(skeleton.Data);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            Initialize(false);
        }

        public virtual void Update() => SkeletonRenderer.Advance(this, skeleton, state, Time.deltaTime * timeScale, UpdateLocal);
    }

    /// <summary>Bone helpers between Spine and Unity space.</summary>
    public static class SkeletonExtensions
    {
        public static Vector3 GetWorldPosition(this Bone bone, Transform spineGameObjectTransform)
            => spineGameObjectTransform.TransformPoint(new Vector3(bone.WorldX, bone.WorldY));

        public static void SetLocalPosition(this Bone bone, Vector2 position)
        {
            bone.X = position.x;
            bone.Y = position.y;
        }
    }

    /// <summary>Base of the inspector pickers for Spine names.</summary>
    public abstract class SpineAttributeBase : PropertyAttribute
    {
    }

    /// <summary>Picks a bone name.</summary>
    public class SpineBone : SpineAttributeBase
    {
        public SpineBone(string startsWith = "", string dataField = "", bool includeNone = true, bool fallbackToTextField = false)
        {
        }
    }

    /// <summary>Picks a slot name.</summary>
    public class SpineSlot : SpineAttributeBase
    {
    }

    /// <summary>Picks an attachment name.</summary>
    public class SpineAttachment : SpineAttributeBase
    {
    }

    /// <summary>Picks a skin name.</summary>
    public class SpineSkin : SpineAttributeBase
    {
    }

    /// <summary>Picks an IK constraint name.</summary>
    public class SpineIkConstraint : SpineAttributeBase
    {
    }

    /// <summary>Picks a path constraint name.</summary>
    public class SpinePathConstraint : SpineAttributeBase
    {
    }
}
