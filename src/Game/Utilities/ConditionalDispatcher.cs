/*
 * Takes a value of one type, finds the first ConditionalEvent of that type whose evaluation
 * accepts it, and dispatches only that one; nothing happens when none matches.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Game.Utilities
{
	public class ConditionalDispatcher : MonoBehaviour
	{
		[SerializeField] protected ConditionalEvent[] conditions;

		public void SetInteger(int value)
		{
			// Array order sets priority: with two Integer entries that both accept 5, only the
			// earlier one dispatches. The other three setters follow the same pattern.
			var conditional = conditions.Where(e => e.Type == ConditionalTypes.Integer).FirstOrDefault(e => e.EvaluateInteger(value));
			if(conditional != null)
			{
				conditional.Dispatch();
			}
		}
		public void SetBoolean(bool value)
		{
			var conditional = conditions.Where(e => e.Type == ConditionalTypes.Boolean).FirstOrDefault(e => e.EvaluateBoolean(value));
			if (conditional != null)
			{
				conditional.Dispatch();
			}
		}
		public void SetFloat(float value)
		{
			var conditional = conditions.Where(e => e.Type == ConditionalTypes.Float).FirstOrDefault(e => e.EvaluateFloat(value));
			if (conditional != null)
			{
				conditional.Dispatch();
			}
		}
		public void SetString(string value)
		{
			var conditional = conditions.Where(e => e.Type == ConditionalTypes.String).FirstOrDefault(e => e.EvaluateString(value));
			if (conditional != null)
			{
				conditional.Dispatch();
			}
		}
	}
	
}
