/*
 * Handles the "quest" tag by evaluating only the tag's first child node through the evaluator,
 * inside a coroutine, so the script waits on that child's result.
 */
using System.Collections;
using System.Xml;
using UnityEngine;
using MimeDex.Extensions;

namespace MimeDex.EventSystem
{
	public class QuestCommand : ICommand
	{
		public string Name => "quest";

	    public YieldInstruction Evaluate(XmlNode node, ICommandEvaluator evaluator, ITranslatable translatable)
	    {
	        return evaluator.StartCoroutine(InnerEvaluate(node, evaluator, translatable));
	    }

	    IEnumerator InnerEvaluate(XmlNode node, ICommandEvaluator evaluator, ITranslatable translatable)
	    {
	        yield return evaluator.Evaluate(node.FirstChild);
	    }
	}
}
