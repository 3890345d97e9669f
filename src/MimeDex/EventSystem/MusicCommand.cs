/*
 * Changes music in a coroutine the command does not wait for. An optional fade_out fades the
 * current track over that many seconds, then the track bound to the node's text plays, crossfaded
 * when fade is present.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using MimeDex.Extensions;
using Game.Audio;
using UnityEngine;

namespace MimeDex.EventSystem
{
    using UnityEngine;

    public class MusicCommand: ICommand
    {
        public string Name => "music";

        public YieldInstruction Evaluate(XmlNode node, ICommandEvaluator evaluator, ITranslatable translatable)
        {
            evaluator.StartCoroutine(PlayMusic(node, evaluator));
            return null;
        }

        private IEnumerator PlayMusic(XmlNode node, ICommandEvaluator evaluator)
        {
            var fade = node.Attributes["fade"] != null;

            if (node.Attributes["fade_out"] != null)
            {
                var duration = node.Attributes["fade_out"].Value.ToFloat(false);
                GlobalBehaviour<AudioManager>.Instance.FadeOutMusic(duration);
                // Waiting for the fade's full duration makes the next track start only after the
                // fade-out ends.
                yield return new WaitForSeconds(duration);
            }

            // Empty text passes null to the audio manager instead of looking up a binding.
            MusicTrack music = node.InnerText.IsNullOrEmpty() ? null : evaluator.GetBinding<MusicTrack>(node.InnerText);

            if (fade)
            {
                GlobalBehaviour<AudioManager>.Instance.PlayMusicWithCrossfade(music);
            }
            else
            {
                GlobalBehaviour<AudioManager>.Instance.PlayMusic(music);
            }
        }
    }
}
