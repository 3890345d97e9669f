/*
 * A "when" tag reached outside a choice only logs an error against the evaluator's object and
 * returns no yield instruction.
 */
using System.Xml;
using UnityEngine;
using MimeDex.Extensions;

namespace MimeDex.EventSystem
{
	public class WhenCommand : ICommand
	{
		public string Name => "when";

	    public YieldInstruction Evaluate(XmlNode node, ICommandEvaluator evaluator, ITranslatable translatable)
	    {
	        Debug.LogError("Can't use a `when` without a `choice`", evaluator.gameObject);
	        return null;
	    }
	}
}
