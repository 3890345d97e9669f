/*
 * Each frame, runs the sibling XMLInterpreter when the bound player action was pressed, but only
 * while the game isn't idling, the joypad state is FREE, and the interpreter is interactible and
 * not flagged "parallel".
 */
namespace Game.UI
{
	using UnityEngine;

	[RequireComponent(typeof(XMLInterpreter))]
	public class InterpreterActionBinding : MonoBehaviour
	{
		[SerializeField]
		protected GamePlayerActions binding;

		private XMLInterpreter interpreter;

		private void Start()
		{
			interpreter = GetComponent<XMLInterpreter>();
		}

		private bool CanReceiveEvents => this.interpreter.Interactible && !this.interpreter.HasFlag("parallel");

		private void Update()
		{
			if (GameStateHandler.IsIdling) return;
			if (Global<JoypadStateManager>.Instance.State != JoypadStates.FREE) return;
			if (!CanReceiveEvents) return;

			if (IControl.Actions.GetAction(this.binding).WasPressed)
			{
				this.interpreter.Run();
			}
		}
	}
}
