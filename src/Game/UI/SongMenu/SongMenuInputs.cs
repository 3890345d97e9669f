/*
 * Forwards player input to the SongMenuService. Open first checks the OpenSongMenu ability, Close
 * asks the service to close, and releasing Cancel steps back one menu level each time it happens.
 */
using UnityEngine;
using Game.Abilities;
using Game.Utilities.StateX;

namespace Game.UI.SongMenu
{
    public class SongMenuInputs : MonoBehaviour
    {
        readonly SongMenuService service = StateManager.Put<SongMenuService>();

        public void Close()
        {
            service.CloseMenu();
        }

    	public void Open()
        {
            if (!Guard.Can(GameAbilities.OpenSongMenu))
            {
                return;
            }
            service.OpenMenu();
        }

        void Update()
        {
            if (IControl.Actions.Cancel.WasReleased)
            {
                service.Back();
            }
        }
    }
}
