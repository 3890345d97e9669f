/*
 * Sets the game option named by the key attribute to true if an active attribute is present, and
 * to false otherwise. A missing key attribute throws.
 */
using System.Xml;
using MimeDex.Extensions;
using Game.Audio;
using Game;
using Game.Utilities;
using UnityEngine;

namespace MimeDex.EventSystem
{
    using UnityEngine;

    public class GameOptionsCommand : ICommand
    {
        public string Name => "game_options";

        public YieldInstruction Evaluate(XmlNode node, ICommandEvaluator evaluator, ITranslatable translatable)
        {
            GameOptions.Options[node.Attributes["key"].Value] = node.Attributes["active"] != null;

            return null;
        }
    }
}
