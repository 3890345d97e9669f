/*
 * Looks up the achievement whose name equals the node's text and unlocks it through the
 * achievements manager, or logs an error if none matches.
 */
namespace MimeDex.EventSystem
{
    using System.Linq;
    using System.Xml;
    using UnityEngine;
    using MimeDex.Extensions;
    using Game.Achievements;

    public class AchievementCommand : ICommand
    {
        public string Name => "achievement";

        public YieldInstruction Evaluate(XmlNode node, ICommandEvaluator evaluator, ITranslatable translatable)
        {
            // FirstOrDefault takes the first match, so if two achievements share a name the
            // earlier one is unlocked.
            var achievement = InventoryDatabase.Instance.Achievements.FirstOrDefault(e => e.Name == node.InnerText);

            if (achievement == null)
            {
                Debug.LogErrorFormat("No such achievement {0}", node.InnerText);
                return null;
            }

            Global<AchievementsManager>.Instance.Unlock(achievement);

            return null;
        }
    }
}
