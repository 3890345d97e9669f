/*
 * Handles the "narrator" tag: it translates the tag's text, builds NarratorOptions from the tag's
 * attributes and runs the narrator message as a coroutine that the script waits on.
 */
using System.Xml;
using UnityEngine;
using MimeDex.Extensions;
using Game.UI;
using Game;
using static VectorExtensions;
using static CoreExtensions;

namespace MimeDex.EventSystem
{
	public class NarratorCommand : ICommand
	{
		public string Name => "narrator";

	    public YieldInstruction Evaluate(XmlNode node, ICommandEvaluator evaluator, ITranslatable translatable)
	    {
	        NarratorOptions options = new NarratorOptions
	        {
	            autoclose = MessageFacade.WAIT_FOR_KEYS
	        };
	        string translation = translatable.Translation(node.InnerText);
	        // Missing attributes fall back to white text, the options' default background and left
	        // alignment. Lettering is on whenever its attribute exists, whatever its value.
	        options.color = (node.Attributes["color"] != null) ? node.Attributes["color"].Value.AsColor() : Color.white;
	        options.backgroundColor = (node.Attributes["backgroundColor"] != null) ? node.Attributes["backgroundColor"].Value.AsColor() : options.backgroundColor;
	        options.lettering = node.Attributes["lettering"] != null;
			options.align = (node.Attributes["align"] != null) ? (TMPro.TextAlignmentOptions)node.Attributes["align"].Value.ToInteger(false) : TMPro.TextAlignmentOptions.Left;
	        // Without an "autoclose" attribute the message keeps WAIT_FOR_KEYS.
	        if (node.Attributes["autoclose"] != null)
	        {
	            options.autoclose = node.Attributes["autoclose"].Value.ToFloat(false);
	        }
	        return evaluator.StartCoroutine(Singleton<MessageFacade>.Instance.SetNarrator(translation, options));
	    }
	}
}
