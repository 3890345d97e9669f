using System;
using UniRx;

using Game.Utilities.StateX;
using UnityEngine;

namespace Game.Fantablitz
{
    public class FantaService : BaseService
    {
        public ReactiveProperty<Statuses> Status { get; } = new ReactiveProperty<Statuses>();
        public ReactiveCollection<Card> RandomCards { get; private set; }
        public ReactiveProperty<Card> CurrentCard { get; private set; } = new ReactiveProperty<Card>();


        public void Init(Card[] Cards)
        {
            // Cards are shuffled once; each draw takes from the front, so the order is fixed until
            // the next Init.
            RandomCards = new ReactiveCollection<Card>(Cards.Shuffle());
            CurrentCard = new ReactiveProperty<Card>();
            CurrentCard.AddTo(this).NotifyUpdateTo(this);
            RandomCards.AddTo(this).NotifyUpdateTo(this);
            Status.Value = Statuses.Playing;
            // Init always draws, so an empty Cards array ends the game at once.
            this.DrawCard();
        }
        public override void Dispose()
        {
            base.Dispose();

            RandomCards = null;
            CurrentCard = null;
        }

        public void DrawCard()
        {
            // The game ends when the shuffled deck is empty; the drawn card is removed so it never
            // repeats.
            if (RandomCards.Count == 0)
            {
                Status.Value = Statuses.Ended;
                return;
            }
            CurrentCard.Value = RandomCards[0];
            RandomCards.RemoveAt(0);

        }

        /// <summary>
        /// Matches when colour and item both agree or both differ; agreeing on just one of them is
        /// a miss.
        /// </summary>
        public bool MatchObject(Object obj)
        {
            return (obj.Color == CurrentCard.Value.Color && obj.Item == CurrentCard.Value.Item) || (obj.Color != CurrentCard.Value.Color && obj.Item != CurrentCard.Value.Item); 
        }
    }
}
