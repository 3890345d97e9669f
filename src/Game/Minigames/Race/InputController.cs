/*
 * Invokes the inspector-assigned action event on each primary-button press, but only while the
 * shared race status is Race.
 */
using UnityEngine;
using UnityEngine.Events;
using Game.Utilities.StateX;

namespace Game.Minigames.Race
{
    public class InputController : MonoBehaviour
    {
        private readonly RaceService service = StateManager.Put<RaceService>();
        [SerializeField] protected UnityEvent actionEvent;

        private void Update()
        {
            if (this.service.Status.Value != RaceStates.Race)
                return;

            if (IControl.GetPrimaryButtonDown())
                this.actionEvent.Invoke();
        }
    }
}
