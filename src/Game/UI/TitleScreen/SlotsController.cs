/*
 * Forwards the title screen's CurrentState and IsAnimating props into its own PropsData and binds
 * that data to every slot, the back button and the joypad button. Slots and the back button are
 * visible only in the LoadSlot or NewGameSlot state. The joypad button also needs joypad mode,
 * which is recomputed every frame. OnReady copies the parent's state once, and the Watch handlers
 * then pass on each later change.
 */
using Game.Utilities.View;
using TMPro;
using UnityEngine;

namespace Game.UI.TitleScreen {
	public class SlotsController : ViewComponent, IComponentReadyReceiver {
		PropsData Data = new PropsData();

		[SerializeField]
		protected ViewComponentRef BackButton;
		[SerializeField]
		protected ViewComponentRef JoypadButton;
		[SerializeField]
		protected ViewComponentRef[] SlotsRefs;

		private MenuState CurrentStateProp => this.GetProp<MenuState>("CurrentState");
		void Awake() {
			// These defaults apply until the parent's props arrive: animating, and the Default
			// state in which nothing here is visible.
			Data.Set("IsAnimating", true);
			Data.Set("CurrentState", MenuState.Default);
			Data.SetComputed("IsJoypad", p => {
				return IControl.Mode == IControl.Modes.Joypad;
			}, PropsData.UpdateTypes.EveryFrame);

			foreach (var slotRef in SlotsRefs) {
				slotRef.Bind(Data, IsVisible);
			}

			BackButton.Bind(Data, IsVisible);
			JoypadButton.Bind(Data, IsJoypadVisible);
		}

		private bool IsVisible(PropsData props) {
			return props.Get<MenuState>("CurrentState").In(new System.Enum[] {
				MenuState.LoadSlot,
				MenuState.NewGameSlot
			});
		}

		private bool IsJoypadVisible(PropsData props) {
			// Reads IsJoypad from this controller's Data rather than the props argument.
			return (IsVisible(props) && Data.Get<bool>("IsJoypad"));
		}

		void OnDestroy() {
			foreach (var slotRef in SlotsRefs) {
				slotRef.Unbind(Data);
			}
			BackButton.Unbind(Data);
			JoypadButton.Unbind(Data);
		}

		public void OnReady() {
			Data.Set("CurrentState", CurrentStateProp);
		}

		[Watch("CurrentState")]
		private void OnCurrentStateChanged(MenuState newValue, MenuState oldValue) {
			Data.Set("CurrentState", newValue);
		}

		[Watch("IsAnimating")]
		private void OnIsAnimatingChanged(bool newValue, bool oldValue) {
			Data.Set("IsAnimating", newValue);
		}
	}
}
