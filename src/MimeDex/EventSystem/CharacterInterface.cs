using System.Collections;
using UnityEngine;

namespace MimeDex.EventSystem
{
    /// <summary>Something on the map whose event the player can start: its active page's flags and conditions.</summary>
    public interface CharacterInterface
    {
        GameObject gameObject { get; }

        bool HasInteractiveActivation();

        bool AcceptsCondition(string condition);

        bool HasFlag(string flag);

        IEnumerator StartEvent();

        Coroutine StartCoroutine(IEnumerator routine);
    }

    /// <summary>Where the player stands to talk to a character.</summary>
    public interface TalkPositionInterface
    {
        Vector3 Destination { get; }
    }

    /// <summary>Where the joypad cursor rests over a character.</summary>
    public interface ICharacterIconHandler
    {
        Vector3 VirtualCursorPosition { get; }
    }

    /// <summary>The character under the cursor, that a click or a dropped item goes to.</summary>
    public static class SelectedCharacter
    {
        public static CharacterInterface current;
    }
}
