// Stand-in for InControl's player actions (an input device library, not rebuilt): an action's state is set by the host or a
// test (SetValue/SetPressed, the stand-in's setters) or comes from the device controls it is bound to; key bindings
// are kept but do not read the keyboard.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace InControl
{
    /// <summary>A set of named actions; games derive their own set from it.</summary>
    public abstract class PlayerActionSet
    {
        readonly List<PlayerAction> actions = new List<PlayerAction>();

        public ReadOnlyCollection<PlayerAction> Actions => actions.AsReadOnly();

        /// <summary>A disabled set reads no input.</summary>
        public bool Enabled { get; set; } = true;

        /// <summary>The device the set listens to; null for the active device.</summary>
        public InputDevice Device { get; set; }

        public InputDevice ActiveDevice => Device ?? InputManager.ActiveDevice;

        internal void Add(PlayerAction action) => actions.Add(action);

        protected PlayerAction CreatePlayerAction(string name) => new PlayerAction(name, this);

        protected PlayerOneAxisAction CreateOneAxisPlayerAction(PlayerAction negativeAction, PlayerAction positiveAction)
            => new PlayerOneAxisAction(negativeAction, positiveAction);

        protected PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeXAction, PlayerAction positiveXAction, PlayerAction negativeYAction, PlayerAction positiveYAction)
            => new PlayerTwoAxisAction(negativeXAction, positiveXAction, negativeYAction, positiveYAction);
    }

    /// <summary>A named action with its bindings.</summary>
    public class PlayerAction : OneAxisInputControl
    {
        readonly List<BindingSource> defaults = new List<BindingSource>();
        readonly List<BindingSource> bindings = new List<BindingSource>();

        public PlayerAction(string name, PlayerActionSet owner)
        {
            Name = name;
            Owner = owner;
            owner.Add(this);
        }

        public string Name { get; }

        public PlayerActionSet Owner { get; }

        public void AddDefaultBinding(params Key[] keys) => AddDefaultBinding(new KeyBindingSource(keys));

        public void AddDefaultBinding(InputControlType control) => AddDefaultBinding(new DeviceBindingSource(control));

        public void AddDefaultBinding(BindingSource binding)
        {
            defaults.Add(binding);
            AddBinding(binding);
        }

        public bool AddBinding(BindingSource binding)
        {
            if (bindings.Contains(binding))
            {
                return false;
            }
            bindings.Add(binding);
            return true;
        }

        /// <summary>The value set on the action, or that of a bound control of the set's device when larger.</summary>
        internal override float ValueAt(int frame)
        {
            if (!Owner.Enabled)
            {
                return 0f;
            }
            float value = base.ValueAt(frame);
            var device = Owner.ActiveDevice;
            if (device.IsAttached)
            {
                foreach (var binding in bindings)
                {
                    if (binding is DeviceBindingSource d)
                    {
                        float v = device.GetControl(d.Control).ValueAt(frame);
                        value = Math.Abs(v) > Math.Abs(value) ? v : value;
                    }
                }
            }
            return value;
        }
    }

    /// <summary>An axis made of a negative and a positive action.</summary>
    public class PlayerOneAxisAction : OneAxisInputControl
    {
        readonly PlayerAction negative;
        readonly PlayerAction positive;

        internal PlayerOneAxisAction(PlayerAction negativeAction, PlayerAction positiveAction)
        {
            negative = negativeAction;
            positive = positiveAction;
        }

        internal override float ValueAt(int frame)
            => Mathf.Clamp(base.ValueAt(frame) + positive.ValueAt(frame) - negative.ValueAt(frame), -1f, 1f);
    }

    /// <summary>Two axes made of four actions.</summary>
    public class PlayerTwoAxisAction : TwoAxisInputControl
    {
        internal PlayerTwoAxisAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY)
            : base(negativeX, positiveX, negativeY, positiveY)
        {
        }
    }

    /// <summary>Something an action can be bound to.</summary>
    public abstract class BindingSource : IEquatable<BindingSource>
    {
        public abstract string Name { get; }

        public abstract BindingSourceType BindingSourceType { get; }

        public bool Equals(BindingSource other) => other != null && other.BindingSourceType == BindingSourceType && other.Name == Name;

        public override bool Equals(object obj) => Equals(obj as BindingSource);

        public override int GetHashCode() => Name.GetHashCode();
    }

    /// <summary>A key, or keys held together.</summary>
    public class KeyBindingSource : BindingSource
    {
        public KeyBindingSource(params Key[] keys)
        {
            Control = keys;
        }

        public Key[] Control { get; }

        public override string Name => string.Join(" ", Control);

        public override BindingSourceType BindingSourceType => BindingSourceType.KeyBindingSource;
    }

    /// <summary>A control of the device.</summary>
    public class DeviceBindingSource : BindingSource
    {
        public DeviceBindingSource(InputControlType control)
        {
            Control = control;
        }

        public InputControlType Control { get; }

        public override string Name => Control.ToString();

        public override BindingSourceType BindingSourceType => BindingSourceType.DeviceBindingSource;
    }
}
