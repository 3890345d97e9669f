/*
 * Handles the "tween" tag by starting a DOTween tween on a bound GameObject. The tween can move,
 * scale, rotate or locally move the object, or fade the first fadeable component found on it. The
 * subject, type, time and ease attributes are required, and "value" carries the target. The script
 * waits for the tween to complete unless "async" is set.
 */
using System.Xml;
using UnityEngine;
using DG.Tweening;
using MimeDex.Extensions;
using static VectorExtensions;

namespace MimeDex.EventSystem
{
	public class TweenCommand : ICommand
	{
	    public static readonly string[] VALUES = new string[] { "move", "scale", "rotate", "fade", "local_move" };

		public string Name => "tween";

	    public YieldInstruction Evaluate(XmlNode node, ICommandEvaluator evaluator, ITranslatable translatable)
	    {
			Tweener tween;
			GameObject subject = evaluator.GetBinding<GameObject>(node.Attributes["subject"].Value);
			string type = node.Attributes["type"].Value;
			float time = node.Attributes["time"].Value.ToFloat(false);
			// ease is a number cast straight to DOTween's Ease enum.
			Ease easeType = (Ease) node.Attributes["ease"].Value.ToInteger(true);
			switch (type)
			{
				case "move":
					tween = subject.transform.DOMove(node.Attributes["value"].Value.AsVector3(), time);
					break;
				case "scale":
					tween = subject.transform.DOScale(node.Attributes["value"].Value.AsVector3(), time);
					break;
				case "rotate":
					tween = subject.transform.DORotate(node.Attributes["value"].Value.AsVector3(), time);
					break;
				case "fade":
					var alpha = node.Attributes["value"].Value.ToFloat(false);
					// Fade targets are tried in a fixed order: SpriteRenderer, then CanvasGroup,
					// then UI Image, then AudioSource, whose volume is what gets tweened.
					if (subject.GetComponent<SpriteRenderer>() != null)
					{
						tween = subject.GetComponent<SpriteRenderer>().DOFade(alpha, time);
					}
					else if (subject.GetComponent<CanvasGroup>() != null)
					{
						tween = subject.GetComponent<CanvasGroup>().DOFade(alpha, time);
					}
					else if (subject.GetComponent<UnityEngine.UI.Image>() != null)
					{
						tween = subject.GetComponent<UnityEngine.UI.Image>().DOFade(alpha, time);
					}
					else if (subject.GetComponent<AudioSource>() != null)
					{
						tween = subject.GetComponent<AudioSource>().DOFade(alpha, time);
					}
					else
					{
						Debug.Log($"No such thing to fade to {alpha}");
						return null;
					}
					break;
				case "local_move":
					tween = subject.transform.DOLocalMove(node.Attributes["value"].Value.AsVector3(), time);
					break;
				// An unknown type returns null without starting any tween.
				default:
					return null;
			}
			tween.SetEase(easeType);
			// With relative, the value is added to the current position, scale or rotation instead
			// of replacing it.
			if(node.Attributes["relative"] != null)
			{
				tween.SetRelative();
			}
			if(node.Attributes["async"] != null)
			{
				return null;
			}
			return tween.WaitForCompletion();
	    }
	}
}
