// Stand-in for InControl's InputManager and InputDevice (an input device library, not rebuilt): devices are attached by the
// host or a test with AttachDevice; all of it is forgotten when the engine is reset.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace InControl
{
    /// <summary>The attached devices and the active one.</summary>
    public static class InputManager
    {
        static readonly List<InputDevice> devices = new List<InputDevice>();
        static InputDevice active;
        static GameObject marker;
        static int generation;
        static int lastFrame;

        public static event Action<InputDevice> OnDeviceAttached;

        public static event Action<InputDevice> OnActiveDeviceChanged;

        /// <summary>Set up on first use.</summary>
        public static bool IsSetup => Generation > 0;

        public static ReadOnlyCollection<InputDevice> Devices
        {
            get
            {
                Check();
                return devices.AsReadOnly();
            }
        }

        public static InputDevice ActiveDevice
        {
            get
            {
                Check();
                return active ?? InputDevice.Null;
            }
        }

        /// <summary>Counts the engine resets seen (a reset destroys the marker object or restarts the frame count).</summary>
        internal static int Generation
        {
            get
            {
                Check();
                return generation;
            }
        }

        /// <summary>Attaches a device; the first one attached becomes the active one.</summary>
        public static void AttachDevice(InputDevice device)
        {
            Check();
            if (devices.Contains(device))
            {
                return;
            }
            devices.Add(device);
            device.IsAttached = true;
            OnDeviceAttached?.Invoke(device);
            if (active == null)
            {
                SetActiveDevice(device);
            }
        }

        internal static void SetActiveDevice(InputDevice device)
        {
            if (device != null && device != active)
            {
                active = device;
                OnActiveDeviceChanged?.Invoke(device);
            }
        }

        static void Check()
        {
            if (marker == null || Time.frameCount < lastFrame)
            {
                marker = new GameObject("InControl");
                Object.DontDestroyOnLoad(marker);
                generation++;
                devices.ForEach(d => d.IsAttached = false);
                devices.Clear();
                active = null;
            }
            lastFrame = Time.frameCount;
        }
    }

    /// <summary>An input device (a controller); its controls are made on first use.</summary>
    public class InputDevice
    {
        public static readonly InputDevice Null = new InputDevice("None");

        readonly Dictionary<InputControlType, InputControl> controls = new Dictionary<InputControlType, InputControl>();

        public InputDevice(string name)
        {
            Name = name;
            LeftStick = Stick(InputControlType.LeftStickLeft);
            RightStick = Stick(InputControlType.RightStickLeft);
            DPad = Stick(InputControlType.DPadLeft);
        }

        public string Name { get; protected set; }

        public bool IsAttached { get; internal set; }

        public TwoAxisInputControl LeftStick { get; }

        public TwoAxisInputControl RightStick { get; }

        public TwoAxisInputControl DPad { get; }

        public InputControl Action1 => GetControl(InputControlType.Action1);

        public InputControl Action2 => GetControl(InputControlType.Action2);

        public InputControl Action3 => GetControl(InputControlType.Action3);

        public InputControl RightBumper => GetControl(InputControlType.RightBumper);

        public InputControl RightTrigger => GetControl(InputControlType.RightTrigger);

        public bool AnyButtonWasPressed => controls.Values.Any(c => c.IsButton && c.WasPressed);

        /// <summary>
        /// This stub makes and keeps a new control for any type not yet asked for, so every control
        /// type can be set and read on every device; InControl's GetControl gives InputControl.Null
        /// for a control the device has not added.
        /// </summary>
        public InputControl GetControl(InputControlType type)
        {
            if (!controls.TryGetValue(type, out var control))
            {
                control = controls[type] = new InputControl(this, type);
            }
            return control;
        }

        TwoAxisInputControl Stick(InputControlType left)
            => new TwoAxisInputControl(GetControl(left), GetControl(left + 1), GetControl(left - 1), GetControl(left - 2));
    }
}
