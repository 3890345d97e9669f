/*
 * Handles the "sfx_control" tag. Its text is a number cast to SFXControls, which either fades the
 * sound channel or turns footstep sounds on or off. Fades last "time" seconds, 1 by default, and
 * the script waits for them unless an "async" attribute is present.
 */
using System.Collections;
using System.Xml;

using UnityEngine;
using MimeDex.Extensions;

using static CoreExtensions;
using Game.Audio;
using Game.Effects;

namespace MimeDex.EventSystem
{
	public class SFXControlCommand : ICommand
	{
	    public string Name => "sfx_control";

	    public YieldInstruction Evaluate(XmlNode node, ICommandEvaluator evaluator, ITranslatable translatable)
	    {
	        return evaluator.StartCoroutine(RunCommand(node));
	    }

	    private IEnumerator RunCommand(XmlNode node)
	    {
	        SFXControls command = (SFXControls)node.InnerText.ToFloat(true);
	        float duration = (node.Attributes["time"]?.Value ?? "1").ToFloat(true);
	        bool async = node.Attributes["async"] != null;

	        switch (command)
	        {
	            case SFXControls.FadeOut:
	                GlobalBehaviour<AudioManager>.Instance.FadeOutSoundsChannel(duration);
	                // With async the fade goes on in the background while the script moves on.
	                yield return new WaitForSeconds(async ? 0 : duration);
	                break;

	            case SFXControls.FadeIn:
	                GlobalBehaviour<AudioManager>.Instance.FadeInSoundsChannel(duration);
	                yield return new WaitForSeconds(async ? 0 : duration);
	                break;

	            // Footstep muting is a static flag, so it holds until a FootstepsOn command sets
	            // it back.
	            case SFXControls.FootstepsOff:
	                FootstepsHandler.Muted = true;
	                break;

	            case SFXControls.FootstepsOn:
	                FootstepsHandler.Muted = false;
	                break;

	            default:
	                Debug.LogErrorFormat("Unhandled command {0}", command);
	                break;
	        }
	    }
	}
}
