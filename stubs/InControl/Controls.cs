// Stand-in for InControl's input controls (an input device library, not rebuilt): a control's value is set by the host or a
// test with SetValue/SetPressed (the stand-in's setters) and holds from the next frame on; WasPressed/WasReleased last one frame.
using UnityEngine;

namespace InControl
{
    /// <summary>A one-axis control: value, pressed state and their change since the last frame.</summary>
    public class OneAxisInputControl
    {
        const float FirstRepeatDelay = 0.8f;
        const float RepeatDelay = 0.1f;

        float previous;
        float current;
        int changeFrame;
        int generation;
        float pressTime;

        public float Value => ValueAt(Time.frameCount);

        public float LastValue => ValueAt(Time.frameCount - 1);

        public bool IsPressed => Value != 0f;

        public bool WasPressed => IsPressed && LastValue == 0f;

        public bool WasReleased => !IsPressed && LastValue != 0f;

        /// <summary>True on the frames where a held control repeats (after 0.8 s, then every 0.1 s).</summary>
        public bool WasRepeated
        {
            get
            {
                if (!IsPressed || WasPressed)
                {
                    return false;
                }
                float held = Time.unscaledTime - pressTime - FirstRepeatDelay;
                float before = held - Time.unscaledDeltaTime;
                return held >= 0f && (before < 0f || (int)(held / RepeatDelay) > (int)(before / RepeatDelay));
            }
        }

        /// <summary>The stand-in's setter: the control takes this value from the next frame on.</summary>
        public virtual void SetValue(float value)
        {
            Sync();
            int next = Time.frameCount + 1;
            if (changeFrame < next)
            {
                previous = current;
                changeFrame = next;
            }
            if (previous == 0f && value != 0f)
            {
                pressTime = Time.unscaledTime;
            }
            current = value;
        }

        /// <summary>The stand-in's setter: pressed (1) or released (0) from the next frame on.</summary>
        public void SetPressed(bool pressed) => SetValue(pressed ? 1f : 0f);

        internal virtual float ValueAt(int frame)
        {
            Sync();
            return frame >= changeFrame ? current : previous;
        }

        /// <summary>Forgets the state set before the engine was reset.</summary>
        void Sync()
        {
            int now = InputManager.Generation;
            if (generation != now)
            {
                generation = now;
                previous = current = 0f;
                changeFrame = 0;
            }
        }
    }

    /// <summary>A control of a device.</summary>
    public class InputControl : OneAxisInputControl
    {
        public InputControl(InputDevice device, InputControlType target)
        {
            Device = device;
            Target = target;
        }

        public InputDevice Device { get; }

        public InputControlType Target { get; }

        public bool IsButton => Target >= InputControlType.LeftStickButton;

        /// <summary>Pressing a control of an attached device makes that device the active one.</summary>
        public override void SetValue(float value)
        {
            base.SetValue(value);
            if (value != 0f && Device != null && Device.IsAttached)
            {
                InputManager.SetActiveDevice(Device);
            }
        }
    }

    /// <summary>A two-axis control made of four directions.</summary>
    public class TwoAxisInputControl
    {
        public TwoAxisInputControl(OneAxisInputControl left, OneAxisInputControl right, OneAxisInputControl down, OneAxisInputControl up)
        {
            Left = left;
            Right = right;
            Down = down;
            Up = up;
        }

        public OneAxisInputControl Left { get; }

        public OneAxisInputControl Right { get; }

        public OneAxisInputControl Down { get; }

        public OneAxisInputControl Up { get; }

        public float X => Right.Value - Left.Value;

        public float Y => Up.Value - Down.Value;

        public Vector2 Value => new Vector2(X, Y);

        public Vector2 LastValue => new Vector2(Right.LastValue - Left.LastValue, Up.LastValue - Down.LastValue);

        public bool IsPressed => Value != Vector2.zero;

        public bool WasPressed => IsPressed && LastValue == Vector2.zero;

        /// <summary>The stand-in's setter: sets the four directions from a vector, from the next frame on.</summary>
        public void SetValue(Vector2 value)
        {
            Left.SetValue(Mathf.Max(-value.x, 0f));
            Right.SetValue(Mathf.Max(value.x, 0f));
            Down.SetValue(Mathf.Max(-value.y, 0f));
            Up.SetValue(Mathf.Max(value.y, 0f));
        }
    }
}
