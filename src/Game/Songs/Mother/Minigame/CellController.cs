/*
 * Makes each child cell of the board a selectable slot that shows while a joint is dragged and
 * removes a placed joint when clicked empty-handed.
 */
namespace Game.Songs.Mother.Minigame
{
	using System;
	using Game.Utilities.StateX;
	using UniRx;
	using UnityEngine;

	public class CellController : SelectableMonoBehaviour
	{
		[SerializeField] protected SpriteRenderer sprite;

		public int FullWidth => service.Grid.Width * 2 - 1;

		/// <summary>
		/// Rows are 2 * Width - 1 wide: with Width 4 a row holds 7 cells, so sibling index 9 gives
		/// X 2, Y 1.
		/// </summary>
		public int X => transform.GetSiblingIndex() % FullWidth;
		public int Y => transform.GetSiblingIndex() / FullWidth;

		public override bool IsSelectable => service.Grid.IsPlaceable(X, Y);

		private readonly CarillonService service = StateManager.Put<CarillonService>();

		void Awake()
		{
			sprite.enabled = false;
			this.service.DraggingGear.Subscribe(this.OnDragging).AddTo(this);
		}

		void OnDragging(IJointGear gear)
		{
			// Cells tagged "Disabled" never show their sprite.
			if (this.tag == "Disabled") return;
			sprite.enabled = gear != null;
		}

		public override void OnFocus() { }

		public override void OnBlur() { }

		public override void OnSelected()
		{
			if (this.service.DraggingGear.Value == null)
				this.service.RemovePlaced(this.X, this.Y);
		}
	}
}
