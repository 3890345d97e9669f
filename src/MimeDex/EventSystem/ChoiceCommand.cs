/*
 * Runs a choice menu as a coroutine. Each child whose if condition holds, or which has none,
 * becomes an option keyed by its translated id. The message facade then presents the options, and
 * the first child of the option marked true is evaluated.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using MimeDex.Extensions;
using Game.Audio;
using Game.UI;
using UnityEngine;

namespace MimeDex.EventSystem
{
    using UnityEngine;

    public class ChoiceCommand: ICommand
    {
        public string Name => "choice";

        public YieldInstruction Evaluate(XmlNode node, ICommandEvaluator evaluator, ITranslatable translatable)
        {
            return evaluator.StartCoroutine(InnerEvaluate(node, evaluator, translatable));
        }

        private IEnumerator InnerEvaluate(XmlNode node, ICommandEvaluator evaluator, ITranslatable translatable)
        {
            var dic = new Dictionary<string, bool>();
            var pageDic = new Dictionary<string, XmlNode>();

            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Attributes["if"] == null || ConditionParser.ParseExpression(child.Attributes["if"].InnerText))
                {
                    var choiceText = translatable.Translation(child.Attributes["id"].InnerText);
                    // Keys are translated texts, so two options with the same translation collapse
                    // into one, and the later child wins.
                    dic[choiceText] = false;
                    pageDic[choiceText] = child;
                }
            }

            Extensions.GlobalBehaviour<Game.UI.CursorHelper>.Instance.Reset();
            yield return evaluator.StartCoroutine(MessageFacade.Instance.SetChoice(dic));
            Extensions.GlobalBehaviour<Game.UI.CursorHelper>.Instance.Hide();

            // Only the first entry set to true during SetChoice is evaluated, and the loop then
            // stops. If no entry is true, the command ends without running anything.
            foreach (KeyValuePair<string, bool> choice in dic)
            {
                if (choice.Value)
                {
                    yield return evaluator.Evaluate(pageDic[choice.Key].FirstChild);
                    break;
                }
            }
        }
    }
}
