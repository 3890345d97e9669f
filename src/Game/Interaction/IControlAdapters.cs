using System.Linq;
using UnityEngine;

namespace Game.Interaction
{
    /// <summary>IControl's input from the real devices: the mouse through Input, the named buttons through the joypad's actions.</summary>
    public class BaseIControlAdapter
    {
        public virtual Vector3 MousePosition => Input.mousePosition;

        public virtual bool GetMouseButton(int button) => Input.GetMouseButton(button);

        public virtual bool GetMouseButtonDown(int button) => Input.GetMouseButtonDown(button);

        public virtual bool GetMouseButtonUp(int button) => Input.GetMouseButtonUp(button);

        public virtual bool GetButton(string name) => IControl.Actions.GetAction(name)?.IsPressed == true;

        public virtual bool GetButtonDown(string name) => IControl.Actions.GetAction(name)?.WasPressed == true;

        public virtual bool GetButtonUp(string name) => IControl.Actions.GetAction(name)?.WasReleased == true;

        public virtual bool GetAnyActionDown() => IControl.Actions.Actions.Any(a => a.WasPressed);
    }

    /// <summary>Base of the adapters that play scripted or recorded input instead of the devices.</summary>
    public abstract class BDDIControlAdapter : BaseIControlAdapter
    {
    }
}
