/*
 * Accepts dev_box nodes and does nothing, returning null so evaluation goes on without waiting.
 */
using MimeDex.EventSystem;
using Game.UI.Dialog;
using System.Xml;
using UnityEngine;

namespace MimeDex.EventSystem
{
    public class DevBoxCommand : MimeDex.EventSystem.ICommand
    {
        public string Name => "dev_box";

        public YieldInstruction Evaluate(XmlNode node, ICommandEvaluator evaluator, ITranslatable translatable)
        {
            return null;
        }
    }
}
