/*
 * Handles the "sfx" tag. It looks up the AudioClip bound under the tag's text, plays it with
 * options parsed from the tag's attributes, and returns no yield instruction.
 */
using System.Xml;
using UnityEngine;
using MimeDex.Extensions;

using static CoreExtensions;
using Game.Audio;

namespace MimeDex.EventSystem
{
	public class SfxCommand : ICommand
	{
		public string Name => "sfx";

	    public YieldInstruction Evaluate(XmlNode node, ICommandEvaluator evaluator, ITranslatable translatable)
	    {
	        AudioClip clip = evaluator.GetBinding<AudioClip>(node.InnerText);
	        Params args = ParseParams(node);
	        // A name with no bound clip logs an error and plays nothing.
	        if (clip != null)
	        {
	            GlobalBehaviour<AudioManager>.Instance.PlaySound(clip, args);
	        }
	        else
	        {
	            Debug.LogErrorFormat("No such audio {0}", node.InnerText);
	        }
	        return null;
	    }

	    public static Params ParseParams(XmlNode node)
	    {
	        Params obj = Params.Put();
	        if (node.Attributes["volume"] != null)
	        {
	            obj.Add("volume", node.Attributes["volume"].Value.ToFloat(false));
	        }
	        if (node.Attributes["pitch"] != null)
	        {
	            obj.Add("pitch", node.Attributes["pitch"].Value.ToFloat(false));
	        }
	        // fade is still passed on as true after the error is logged.
	        if (node.Attributes["fade"] != null)
	        {
	            Debug.LogError("Invalid option fade, not supported");
	            obj.Add("fade", true);
	        }
	        if (node.Attributes["delay"] != null)
	        {
	            obj.Add("delay", node.Attributes["delay"].Value.ToFloat(false));
	        }
	        return obj;
	    }
	}
}
