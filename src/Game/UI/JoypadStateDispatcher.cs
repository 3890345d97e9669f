/*
 * Turns joypad state changes into inspector events: onFree for FREE, onOccupied for every other
 * state, each scheduled after a 0.001-second delay rather than called inside the state-change
 * handler.
 */
namespace Game.UI
{
	using UnityEngine;
	using UnityEngine.Events;

	public class JoypadStateDispatcher : MonoBehaviour
	{
		[SerializeField]
		protected UnityEvent onFree;
		[SerializeField]
		protected UnityEvent onOccupied;

		private void Start()
		{
			JoypadStateManager.StateChanged += this.OnStateChanged;
		}

		private void OnDestroy()
		{
			JoypadStateManager.StateChanged -= this.OnStateChanged;
		}

		private void OnStateChanged(JoypadStates value, JoypadStates oldValue)
		{
			if (value == JoypadStates.FREE) this.Invoke(() => this.onFree.Invoke(), .001f);
			else this.Invoke(() => this.onOccupied.Invoke(), .001f);
		}
	}
}
