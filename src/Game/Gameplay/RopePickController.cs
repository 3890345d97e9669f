/*
 * Two event-callable coroutines attach this object's rope to a character. PlayerPick sets the tail
 * anchor to the player transform, and BaltoPick sets the head anchor to the balto transform; each
 * finishes after one frame. The RopeManager is fetched in Awake, so both need Awake to have run.
 */
using UnityEngine;
using MimeDex;
using MimeDex.EventSystem;
using System.Collections;
using System.Collections.Generic;
using Game.Utilities;
using Spine.Unity;
using Spine;
using Animation = Spine.Animation;
using Game;

namespace Game.Gameplay
{
    [RequireComponent(typeof(RopeManager))]
    public class RopePickController : MonoBehaviour, IEventCallable
    {
        [SerializeField]
        protected Transform player;
        [SerializeField]
        protected Transform balto;

        private RopeManager rope;

        private void Awake()
        {
            rope = GetComponent<RopeManager>();
        }

        [EventCallable(null)]
        IEnumerator PlayerPick()
        {
            rope.SetTailAnchor(player);
            yield return null;
        }

        [EventCallable(null)]
        IEnumerator BaltoPick()
        {
            rope.SetHeadAnchor(balto);
            yield return null;
        }
    }
}
