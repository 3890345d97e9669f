/*
 * Shows a dialog popup with translated text and, optionally, one inventory entry picked by the
 * node's attributes. If a tutorial attribute is present, the text is first turned into a
 * platform-specific key and then translated.
 */
namespace MimeDex.EventSystem
{
    using MimeDex.Extensions;
    using Game.UI.Dialog;
    using System;
    using System.Linq;
    using System.Xml;
    using UnityEngine;

    public class BoxCommand : ICommand
    {
        public string Name => "box";

        public YieldInstruction Evaluate(XmlNode node, ICommandEvaluator evaluator, ITranslatable translatable)
        {
            string translation;

            if (node.Attributes["tutorial"] != null)
            {
                var tutorial = TranslationManager.TranslationByPlatform(translatable.Translation(), node.InnerText);

                translation = translatable.Translation(tutorial);
            }
            else
            {
                translation = translatable.Translation(node.InnerText);
            }
            
            var item = node.Attributes["item"] != null ? InventoryDatabase.Instance.Items.FirstOrDefault(i => i.ID == node.Attributes["item"].Value.ToInteger(false)) : null;
            // Notes, collectibles and songs are indexed from one, so a value of 1 selects element
            // 0. Items are matched by ID instead.
            var note = node.Attributes["note"] != null ? InventoryDatabase.Instance.Notes[node.Attributes["note"].Value.ToInteger(false) - 1] : null;
            var collectible = node.Attributes["collectible"] != null ? InventoryDatabase.Instance.Collectibles[node.Attributes["collectible"].Value.ToInteger(false) - 1] : null;
            var song = node.Attributes["song"] != null ? InventoryDatabase.Instance.Songs[node.Attributes["song"].Value.ToInteger(false) - 1] : null;
            var keepImage = node.NextSibling != null ? node.NextSibling.Name.Equals("choice") : false;

            // The null-coalescing chain passes the first non-null of item, note, collectible and
            // song. If several attributes are set, only the earliest in that order is shown.
            return Singleton<DialogPopup>.Instance.Show(translation, (InventoryDatabase.ICollectible)item ?? note ?? collectible ?? song);
        }
    }
}
