/*
 * Answers each IControl query from the BDDRunner global at the moment it is asked. Only mouse
 * button 0 is ever reported, and any action counts as pressed while the runner holds a key.
 */
using MimeDex.Extensions;
using Game.Interaction;
using UnityEngine;

namespace Game.Actors
{
    /// <summary>IControl's input taken from what BDDRunner's script sets: its buttons, its mouse and its key.</summary>
    public class BDDPlayer : BDDIControlAdapter
    {
        static BDDRunner Runner => Global<BDDRunner>.Instance;

        public override Vector3 MousePosition => Runner.MousePosition;

        public override bool GetMouseButton(int button) => button == 0 && Runner.Mouse;

        public override bool GetMouseButtonDown(int button) => button == 0 && Runner.MouseDown;

        public override bool GetMouseButtonUp(int button) => button == 0 && Runner.MouseUp;

        public override bool GetButton(string name) => Runner.GetButton(name);

        public override bool GetButtonDown(string name) => Runner.GetButtonDown(name);

        public override bool GetButtonUp(string name) => Runner.GetButtonUp(name);

        /// <summary>
        /// Any key that is not null counts, whichever it is.
        /// </summary>
        public override bool GetAnyActionDown() => Runner.KeyPressed != null;
    }
}
