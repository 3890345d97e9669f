/*
 * Handles the "music_control" tag by applying one action to the current music player. The tag's
 * text is a number cast to MusicControls, and the "value" and "time" attributes default to 1.
 * Fades wait for their duration, so the script pauses until they finish.
 */
using System.Collections;
using System.Xml;

using UnityEngine;
using MimeDex.Extensions;
using MimeDex.EventSystem;
using Game.Audio;

using static CoreExtensions;

namespace MimeDex.EventSystem
{
	public class MusicControlCommand : ICommand
	{
		public string Name => "music_control";

	    public YieldInstruction Evaluate(XmlNode node, ICommandEvaluator evaluator, ITranslatable translatable)
	    {
			return evaluator.StartCoroutine(RunCommand(node));
	    }

	    private IEnumerator RunCommand(XmlNode node)
	    {
			MusicControls command = (MusicControls) node.InnerText.ToFloat(true);
			// value is read for every command but only FadeTo uses it.
			float value = (node.Attributes["value"]?.Value ?? "1").ToFloat(true);
			float duration = (node.Attributes["time"]?.Value ?? "1").ToFloat(true);
			MusicPlayer currentPlayer = GlobalBehaviour<AudioManager>.Instance.CurrentPlayer;
			Debug.Log($"Doing {command} {value} {duration}");
			switch (command)
			{
				case MusicControls.Play:
					currentPlayer.UnPause();
					break;
				case MusicControls.Pause:
					currentPlayer.Pause();
					break;
				case MusicControls.Stop:
					currentPlayer.Stop();
					break;
				case MusicControls.Mute:
					currentPlayer.Mute();
					break;
				case MusicControls.FadeTo:
					currentPlayer.FadeTo(value, duration);
					yield return new WaitForSeconds(duration);
					break;
				case MusicControls.FadeIn:
					currentPlayer.FadeIn(duration);
					yield return new WaitForSeconds(duration);
					break;
				// An unknown number logs an error and the command ends at once.
				default:
					Debug.LogErrorFormat("Unhandled command {0}", command);
					break;
			}
	    }
	}
}
