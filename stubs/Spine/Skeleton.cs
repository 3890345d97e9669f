// Stand-in for the Spine runtime's skeleton model (outside code, not rebuilt): no skeleton file is read, so bones, slots, skins, attachments and constraints are made on demand by name.
using System;
using System.Collections.Generic;

namespace Spine
{
    /// <summary>The shared data of a skeleton: its animations and skins by name.</summary>
    public class SkeletonData
    {
        public List<Animation> Animations { get; } = new List<Animation>();

        public List<Skin> Skins { get; } = new List<Skin>();

        public Animation FindAnimation(string animationName) => Animations.Find(a => a.Name == animationName);

        public Skin FindSkin(string skinName)
        {
            if (string.IsNullOrEmpty(skinName))
            {
                return null;
            }
            var skin = Skins.Find(s => s.Name == skinName);
            if (skin == null)
            {
                skin = new Skin(skinName);
                Skins.Add(skin);
            }
            return skin;
        }

        /// <summary>The stand-in's way to give an animation a length (no skeleton file is read): adds the animation if missing.</summary>
        public Animation SetAnimationDuration(string animationName, float duration)
        {
            var animation = FindAnimation(animationName);
            if (animation == null)
            {
                animation = new Animation(animationName, duration);
                Animations.Add(animation);
            }
            animation.Duration = duration;
            return animation;
        }
    }

    /// <summary>A named animation and its length in seconds.</summary>
    public class Animation
    {
        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; }

        public float Duration { get; set; }
    }

    /// <summary>A named set of attachments.</summary>
    public class Skin
    {
        public Skin(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>An image or mesh that a slot can show.</summary>
    public class Attachment
    {
        public Attachment(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>A bone: local position and the world position computed from it (bones sit at the skeleton's origin).</summary>
    public class Bone
    {
        public float X { get; set; }

        public float Y { get; set; }

        public float WorldX { get; private set; }

        public float WorldY { get; private set; }

        public void UpdateWorldTransform()
        {
            WorldX = X;
            WorldY = Y;
        }
    }

    /// <summary>A slot and the attachment it shows.</summary>
    public class Slot
    {
        public Attachment Attachment { get; set; }
    }

    /// <summary>An IK constraint and its mix.</summary>
    public class IkConstraint
    {
        public float Mix { get; set; } = 1;
    }

    /// <summary>A path constraint: position along the path and its mixes.</summary>
    public class PathConstraint
    {
        public float Position { get; set; }

        public float TranslateMix { get; set; } = 1;

        public float RotateMix { get; set; } = 1;
    }

    /// <summary>A skeleton's pose: colour, skin, and its parts by name.</summary>
    public class Skeleton
    {
        readonly Dictionary<string, Bone> bones = new Dictionary<string, Bone>();
        readonly Dictionary<string, Slot> slots = new Dictionary<string, Slot>();
        readonly Dictionary<string, IkConstraint> ikConstraints = new Dictionary<string, IkConstraint>();
        readonly Dictionary<string, PathConstraint> pathConstraints = new Dictionary<string, PathConstraint>();

        public Skeleton(SkeletonData data)
        {
            Data = data ?? throw new ArgumentNullException(nameof(data));
        }

        public SkeletonData Data { get; }

        public float R { get; set; } = 1;

        public float G { get; set; } = 1;

        public float B { get; set; } = 1;

        public float A { get; set; } = 1;

        public Skin Skin { get; private set; }

        public IEnumerable<PathConstraint> PathConstraints => pathConstraints.Values;

        static T Find<T>(Dictionary<string, T> parts, string name) where T : new()
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            if (name.Length == 0)
            {
                return default;
            }
            if (!parts.TryGetValue(name, out var part))
            {
                part = new T();
                parts[name] = part;
            }
            return part;
        }

        public Bone FindBone(string boneName) => Find(bones, boneName);

        public Slot FindSlot(string slotName) => Find(slots, slotName);

        public IkConstraint FindIkConstraint(string constraintName) => Find(ikConstraints, constraintName);

        public PathConstraint FindPathConstraint(string constraintName) => Find(pathConstraints, constraintName);

        public void SetSkin(string skinName)
        {
            Skin = Data.FindSkin(skinName) ?? throw new ArgumentException("Skin not found: " + skinName, nameof(skinName));
        }

        /// <summary>Empties every slot (the made-on-demand slots have no setup attachment).</summary>
        public void SetSlotsToSetupPose()
        {
            foreach (var slot in slots.Values)
            {
                slot.Attachment = null;
            }
        }

        public void SetAttachment(string slotName, string attachmentName)
        {
            var slot = FindSlot(slotName) ?? throw new ArgumentException("Slot not found: " + slotName, nameof(slotName));
            slot.Attachment = attachmentName == null ? null : new Attachment(attachmentName);
        }

        public void UpdateWorldTransform()
        {
            foreach (var bone in bones.Values)
            {
                bone.UpdateWorldTransform();
            }
        }
    }
}
