/*
 * Runs one round of the card-matching game. Awake starts a coroutine that fills the shared service
 * with the inspector cards, polls until the status leaves Playing, then disposes the service and
 * frees it. Select draws the next card when a chosen object matches the current one.
 */
using System;
using System.Collections.Generic;

using Game.Utilities.StateX;
using UnityEngine;
using System.Collections;

namespace Game.Fantablitz
{
    public class Fantablitz : MonoBehaviour
    {
        [SerializeField] protected Card[] Cards;
        [SerializeField] protected Object[] Objects;

        /// <summary>
        /// The field initializer registers the service with StateManager when the component is
        /// constructed, before Awake runs.
        /// </summary>
        private readonly FantaService service = StateManager.Put<FantaService>();

        void Awake()
        {
            StartCoroutine(RunGame());
        }

        /// <summary>
        /// Polls once per frame until the status leaves Playing, then disposes and frees the service.
        /// </summary>
        public IEnumerator RunGame()
        {
            service.Init(Cards);
            while(service.Status.Value == Statuses.Playing)
            {
                yield return 0;
            }

            service.Dispose();
            StateManager.Free<FantaService>();
        }

        public void Select(Object obj)
        {
            // A match means the same color and item, or a different color and a different item.
            // Any other pick does nothing.
            if(service.MatchObject(obj))
            {
                Debug.Log("SUCCESS");
                service.DrawCard();
                
            }
        }
    }
}
