using MimeDex.EventSystem;
using MimeDex.Extensions;
using UnityEngine;

namespace Game
{
    /// <summary>In mouse mode, a click on the map (not on the UI) walks the player there, or to the character clicked.</summary>
    [RequireComponent(typeof(PlayerController))]
    public partial class PlayerMouseController : MonoBehaviour
    {
        private PlayerController player;

        private void Awake()
        {
            player = GetComponent<PlayerController>();
        }

        private void Update()
        {
            if (IControl.Mode != IControl.Modes.Mouse || GameStateHandler.IsIdling || Global<PlayerState>.Instance.Locked)
            {
                return;
            }
            if (!IControl.GetPrimaryButtonDown() || EventSystemUtilities.IsOverUI)
            {
                return;
            }
            bool handled = false;
            ClickCharacter(ref handled);
            if (!handled)
            {
                player.SetDestination(IControl.cursorWorldPoint);
            }
        }

        partial void ClickCharacter(ref bool handled);
    }
}
