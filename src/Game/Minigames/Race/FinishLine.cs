/*
 * Decides the race outcome from the first 2D trigger entry while the race is running. A collider
 * carrying an InputController sets the status to Win, and any other collider sets it to Lose; once
 * the status leaves Race, the Where filter ignores later entries.
 */
using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Game.Utilities.StateX;
using Game.Utilities;

namespace Game.Minigames.Race
{
    public class FinishLine : MonoBehaviour
    {
        readonly RaceService service = StateManager.Put<RaceService>();

        void Start()
        {
            this.OnTriggerEnter2DAsObservable()
                .Where(e => service.Status.Value == RaceStates.Race)
                .Subscribe(e =>
                {
                    if (e.GetComponent<InputController>() != null)
                    {
                        service.Status.Value = RaceStates.Win;
                    } else
                    {
                        service.Status.Value = RaceStates.Lose;
                    }
                })
            .AddTo(this);
        }
    }
}
