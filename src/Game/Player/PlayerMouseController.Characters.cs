using System.Collections;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using UnityEngine;

namespace Game
{
    /// <summary>The clicks on characters: the player walks to the character's talk position, then its event starts.</summary>
    public partial class PlayerMouseController
    {
        /// <summary>A click on an interactive character is the player's; one holding an item or song it does not handle starts at once by itself.</summary>
        partial void ClickCharacter(ref bool handled)
        {
            var character = SelectedCharacter.current;
            if (character == null)
            {
                return;
            }
            handled = true;
            if (!character.HasItemNotHandled() && !character.HasSongNotHandled())
            {
                GoAndStartEvent(IControl.cursorWorldPoint, character);
            }
        }

        public void GoAndStartEvent(Vector3 point, CharacterInterface character)
        {
            StartCoroutine(GoAndStart(point, character));
        }

        /// <summary>The click of a replayed script: on the selected character, or else on the cursor's point.</summary>
        private IEnumerator StartClickMovement()
        {
            if (SelectedCharacter.current != null)
            {
                yield return GoAndStart(IControl.cursorWorldPoint, SelectedCharacter.current);
            }
            else
            {
                player.SetDestination(IControl.cursorWorldPoint);
            }
        }

        /// <summary>A locked player or a "distance" event starts where it is; a walk ended by another destination starts nothing.</summary>
        private IEnumerator GoAndStart(Vector3 point, CharacterInterface character)
        {
            if (!Global<PlayerState>.Instance.Locked && !character.HasFlag("distance"))
            {
                var talk = character.gameObject.GetComponentInChildren<TalkPositionInterface>();
                var walk = new PlayerController.Movement(talk != null ? talk.Destination : point);
                yield return StartCoroutine(player.RunMovement(walk));
                if (player.agent.hasPath)
                {
                    yield break;
                }
            }
            character.StartCoroutine(character.StartEvent());
        }
    }
}
