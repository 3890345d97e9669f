/*
 * Resets the cursor when a reset attribute exists, then shows it if a visible attribute exists and
 * hides it otherwise.
 */
using System.Xml;
using MimeDex.Extensions;
using Game.Audio;
using Game.UI;
using UnityEngine;

namespace MimeDex.EventSystem
{
    using UnityEngine;

    public class CursorCommand: ICommand
    {
        public string Name => "cursor";

        public YieldInstruction Evaluate(XmlNode node, ICommandEvaluator evaluator, ITranslatable translatable)
        {

            if (node.Attributes["reset"] != null)
            {
                Extensions.GlobalBehaviour<Game.UI.CursorHelper>.Instance.Reset();
            }
            
            // Only the attribute's presence counts, so visible="false" still shows the cursor.
            if (node.Attributes["visible"] != null)
            {
                Extensions.GlobalBehaviour<Game.UI.CursorHelper>.Instance.Show();
            }
            else
            {
                Extensions.GlobalBehaviour<Game.UI.CursorHelper>.Instance.Hide();
            }

            return null;
        }
    }
}
