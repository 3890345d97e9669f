/*
 * Invokes one of two inspector events depending on whether the named GameOptions switch is on. It
 * rechecks in Awake, on enable, and after each game state change while enabled.
 */
using MimeDex.EventSystem;
using UnityEngine;
using UnityEngine.Events;

namespace Game.UI
{
	public class GameOptionsDispatcher : MonoBehaviour, IRefreshable
	{
		[SerializeField] protected string option;
		[SerializeField] protected UnityEvent onActive;
		[SerializeField] protected UnityEvent onInactive;

		void Awake()
		{
			Refresh();
		}
		private void OnEnable()
		{
			GameStateHandler.StateChanged += OnState;
			Refresh();
		}
		private void OnDisable()
		{
			GameStateHandler.StateChanged -= OnState;
		}
		private void OnState(GAMESTATES value, GAMESTATES oldValue)
		{
			Refresh();
		}
		public void Refresh()
		{
			// The option string must be a key in GameOptions.Options, otherwise this throws.
			if (GameOptions.Options[option])
			{
				onActive.Invoke();
			}
			else
			{
				onInactive.Invoke();
			}
		}
	}
}
