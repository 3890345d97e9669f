/*
 * Debug console that parses the input field's text as a condition expression and evaluates it. The
 * result is written in white; if parsing or evaluation throws, the exception message is written in
 * red instead.
 */
using UnityEngine;
using TMPro;
using static MimeDex.EventSystem.ConditionParser;
using Game.Utilities.StateX;
using UniRx;

namespace Game.UI.DebugWindow
{
	public class Evaluation : MonoBehaviour
	{
		public TMP_InputField InputField;

		public TextMeshProUGUI OutputField;

		public void Evaluate()
		{
			OutputField.text = string.Empty;

			try
			{
				Expression expression = MimeDex.EventSystem.ConditionParser.Parse(InputField.text, false);
				OutputField.color = Color.white;
				OutputField.text = "Output for `{0}`: {1}".FormatWith(InputField.text, expression.Evaluate());
			}
			catch (System.Exception exception)
			{
				OutputField.color = Color.red;
				OutputField.text = exception.Message;
			}
		}
	}
}
