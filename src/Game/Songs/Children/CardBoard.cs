/*
 * Runs a card-combining game. The shuffled Memory cards form a hand list, and clicking one moves
 * it onto a board that holds two cards. When two cards are on the board, Memory is asked for a
 * combo. A match replaces them with the result card, or finishes the game when the hand is empty;
 * a miss sends both back to the hand. All state sits in one PropsData bound to both list views,
 * and its "active" flag blocks input while cards animate. SetupBoard must run before use, and
 * Cleanup undoes it.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using MimeDex.Extensions;
using Game.Utilities.View;
using UnityEngine;
using UnityEngine.Events;

namespace Game.Songs.Children
{
    [System.Serializable]
    public class ComboEvent : UnityEvent<Combo>
    {
    }

	public class CardBoard : MonoBehaviour
	{
		[SerializeField] protected ListViewComponentRef CardListRef;
		[SerializeField] protected ListViewComponentRef BoardCardsRef;

		public Memory Memory;

		public ComboEvent OnCombo;
		public UnityEvent OnComplete;


		/// <summary>
		/// Holds "cards", "board", "active" and "isBoard". Both list views are bound to it, so
		/// their items can watch "active" to enable or disable clicks.
		/// </summary>
		readonly PropsData Data = new PropsData();
		public ObservableList<PropsData> Cards => Data.Get<ObservableList<PropsData>>("cards");

		public ObservableList<PropsData> Board => Data.Get<ObservableList<PropsData>>("board");

		public void SetupBoard()
		{
			Data["cards"] = new ObservableList<PropsData>(Memory.Cards.Shuffle().Select(BuildCard));
			// The board starts empty with room for the two cards a combo needs.
			Data["board"] = new ObservableList<PropsData>(2);
			Data["active"] = true;
			Data["isBoard"] = true;
			CardListRef.Bind(Cards, Data, null);
			// Each SetupBoard adds these handlers again, so it has to be paired with Cleanup or
			// every click would be handled twice.
			CardListRef.OnEvent += CardListRef_OnEvent;
			BoardCardsRef.Bind(Board, Data, null);
			BoardCardsRef.OnEvent += BoardCardsRef_OnEvent;
		}

		public void Cleanup()
		{
			Cards.Clear();
			Board.Clear();
			CardListRef.Unbind(Cards);
			CardListRef.OnEvent -= CardListRef_OnEvent;
			BoardCardsRef.Unbind(Board);
			BoardCardsRef.OnEvent -= BoardCardsRef_OnEvent;
		}

		PropsData BuildCard(Card card)
		{
			return new PropsData
			{
				["data"] = card,
				["selected"] = false,
			};
		}

		void BoardCardsRef_OnEvent(int index, string key, object value)
		{
			switch (key)
			{
				case "click":
					// Board clicks are dropped while an animation or combo check is running. Hand
					// clicks are gated by the card views themselves.
					if (!Data.Get<bool>("active")) break;
					StartCoroutine(ReturnCardsFromBoard(index));
					break;
			}
		}

		void CardListRef_OnEvent(int index, string key, object value)
		{
			switch (key)
			{
				case "click":
					StartCoroutine(CardClickedRoutine(index));
					break;
				case "animated":
					break;
			}
		}

		IEnumerator ReturnCardsFromBoard(int index)
		{
			Data["active"] = false;
			Cards.Add(Board[index]);
			// The card's new view is appended last in the hand, and it is placed where the board
			// card was so its layout slide starts from there.
			CardListRef[CardListRef.Count - 1].transform.position = BoardCardsRef[index].transform.position;
			Board.RemoveAt(index);
			// Input is reopened only after a slide reports "animated".
			yield return StartCoroutine(WaitAnimation());
			Data["active"] = true;
		}

		IEnumerator CardClickedRoutine(int index)
		{
			Data["active"] = false;
			Board.Add(Cards[index]);
			BoardCardsRef[Board.Count - 1].transform.position = CardListRef[index].transform.position;
			Cards.RemoveAt(index);

			yield return StartCoroutine(WaitAnimation());
			Data["active"] = true;
			// A combo starts once the second card has landed on the board.
			if (Board.Count == 2) StartCoroutine(RunCombosRoutine());
		}

		IEnumerator RunCombosRoutine()
		{
			Data["active"] = false;
			// The two cards stay visible for a moment before the outcome is shown.
			yield return new WaitForSeconds(0.5f);
			var combo = Memory.GetCombo(Board[0]["data"] as Card, Board[1]["data"] as Card);
			if (combo != null)
            {
				// An empty hand means this was the last pair. The result is shown alone for one
				// second, then OnCombo fires, and OnComplete follows three seconds later.
				if (Cards.Count == 0)
                {
					Board.Clear();
					Board.Add(BuildCard(combo.Result));
					yield return new WaitForSeconds(1.0f);
					Board.Clear();
					OnCombo.Invoke(combo);
					yield return new WaitForSeconds(3.0f);
					OnComplete.Invoke();
				}else
                {
					Cards.Add(BuildCard(combo.Result));
					// The result card appears midway between the two board slots and slides into
					// the hand from there.
					CardListRef[Cards.Count - 1].transform.position = (BoardCardsRef[0].transform.position + BoardCardsRef[1].transform.position) * 0.5f;
					Board.Clear();
					yield return StartCoroutine(WaitAnimation());
					OnCombo.Invoke(combo);
				}
			}
			else
			{
				Cards.Add(Board[0]);
				Cards.Add(Board[1]);

				for (int i = 0; i < Board.Count; i++)
				{
					// After both cards are added to a hand of n cards, board card i sits at n-2+i.
					// Board card 0 maps to n-2 and board card 1 to n-1, so each view starts from
					// its own board slot.
					CardListRef[Cards.Count - 1- (Board.Count - 1- i)].transform.position = BoardCardsRef[i].transform.position;
				}
				Board.Clear();
				yield return StartCoroutine(WaitAnimation());
			}
			Data["active"] = true;
		}

		/// <summary>
		/// Finishes at the first "animated" event from an item in either list. A temporary handler
		/// is attached to both lists and detached once the wait ends.
		/// </summary>
		IEnumerator WaitAnimation()
		{
			var boardAnimated = false;

			void onEvent(int i, string key, object value) { boardAnimated |= key == "animated"; }

			BoardCardsRef.OnEvent += onEvent;
			CardListRef.OnEvent += onEvent;
			yield return new WaitUntil(() => boardAnimated == true);
			BoardCardsRef.OnEvent -= onEvent;
			CardListRef.OnEvent -= onEvent;
		}

	}
}
