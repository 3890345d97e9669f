/*
 * Shows a translated dialogue line through the message facade as a coroutine, from a bound speaker
 * or at an offset. The keep and autoclose defaults come first from the next sibling. The node's
 * own keep and autoclose attributes then override them, in that order.
 */
using MimeDex.Extensions;
using Game.UI;
using System.Xml;
using UnityEngine;


namespace MimeDex.EventSystem
{
    using UnityEngine;

    public class DialogueCommand: ICommand
    {

        public string Name => "dialogue";

        public YieldInstruction Evaluate(XmlNode node, ICommandEvaluator evaluator, ITranslatable translatable)
        {

            var options = Params.Put("keep", false, "autoclose", MessageFacade.WAIT_FOR_KEYS, "thinking", node.Attributes["thinking"] != null);

            var next = node.NextSibling;

            // A following choice or dialogue keeps the box open, and a following choice also sets
            // autoclose to 0. A next sibling carrying disabled is ignored here.
            if (next != null && next.Attributes["disabled"] == null)
            {
                options["keep"] = next.Name == "choice" || next.Name == "dialogue";
                options["autoclose"] = next.Name == "choice" ? 0f : options["autoclose"];
            }

            // keep sets autoclose to 0, but an autoclose attribute below still replaces it. For
            // example, keep together with autoclose="2" ends with keep true and autoclose 2.
            if (node.Attributes["keep"] != null)
            {
                options["keep"] = true;
                options["autoclose"] = 0f;
            }

            if (node.Attributes["autoclose"] != null)
            {
                options["autoclose"] = node.Attributes["autoclose"].Value.ToFloat(false);
            }

            GameObject speaker = null;

            if (node.Attributes["speaker"] != null)
            {
                speaker = evaluator.GetBinding<GameObject>(node.Attributes["speaker"].InnerText);
            }

            // The offset applies only while speaker is still null after the lookup.
            if (speaker == null && node.Attributes["offset"] != null)
            {
                options["offset"] = node.Attributes["offset"].Value.AsVector2();
            }

            var text = translatable.Translation(node.InnerText);

            return evaluator.StartCoroutine(MessageFacade.Instance.SetDialogue(speaker, text, options));
        }

        static void HandleMoodVoices(GameObject subject, MoodVoices voice)
        {

            if (subject == null)
            {
                Debug.LogWarning("Subject is null: No mood used, probably a bug.");
                return;
            }

            // If the subject has no handler, the player sprite's handler is used instead, with a
            // warning each time.
            var handler = subject?.GetComponent<MoodVoicesHandler>();

            if (handler == null)
            {
                Debug.LogWarning("Fallbacking to Lucy");
                handler = Globals.PlayerSprite?.GetComponent<MoodVoicesHandler>();
            }

            if (handler != null)
            {
                handler.Play(voice);
            }
            else
            {
                Debug.LogWarning(string.Format("Missing handler for MoodVoice {0} in {1}.", voice, subject?.name));
            }
        }
    }
}
