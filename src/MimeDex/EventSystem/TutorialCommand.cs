/*
 * Handles the "tutorial" tag by showing a translated message with one spotlight through
 * TutorialManager, tied to the game event named by the "event" attribute. The size, position,
 * event and anchor attributes are required. A bound "target", or a scene object named by
 * "manualTarget", replaces the position with that object's spotlight position.
 */
using System.Xml;
using UnityEngine;
using MimeDex.Extensions;
using Game.UI;
using static GameEventBus;
using static VectorExtensions;
using static CoreExtensions;

namespace MimeDex.EventSystem
{
	public class TutorialCommand : ICommand
	{
		public string Name => "tutorial";

	    public YieldInstruction Evaluate(XmlNode node, ICommandEvaluator evaluator, ITranslatable translatable)
	    {
			float radius = node.Attributes["size"].Value.ToFloat(true);
			Vector2 position = node.Attributes["position"].Value.AsVector2();
			string eventName = node.Attributes["event"].Value;
			Vector2 anchor = node.Attributes["anchor"].Value.AsVector2();
	        if (node.Attributes["target"] != null)
	        {
	            position = TutorialUtils.WorldToSpotlightPosition(evaluator.GetBinding<GameObject>(node.Attributes["target"].Value));
	        }
	        else if (node.Attributes["manualTarget"] != null)
	        {
	            position = TutorialUtils.WorldToSpotlightPosition(GameObject.Find(node.Attributes["manualTarget"].Value));
	        }
	        // The event name must match an EventNames member exactly, since Enum.Parse is called
	        // without ignoring case and throws on no match.
	        EventNames evName = (EventNames)System.Enum.Parse(typeof(EventNames), eventName);
	        string translation = translatable.Translation(node.InnerText);
	        bool ignoreState = node.Attributes["ignoreState"] != null;
	        var spotlight = new Spotlight()
	        {
	            radius = radius,
	            position = position,
	            anchor = anchor
	        };
	        Params @params = Params.Put("ignoreState", ignoreState);
	        // With a size of 0 the text position is set to zero and the tab scale to 0.
	        if(radius == 0)
	        {
	            @params["textPosition"] = Vector2.zero;
	            @params.Add("tabScale", 0f);
	        }
	        var handle = evaluator.StartCoroutine(Singleton<TutorialManager>.Instance.ShowOnScreen(translation, new Spotlight[] { spotlight }, evName, @params));
	        // The script waits for the tutorial to finish only when no async attribute is present.
	        if (node.Attributes["async"] == null)
	        {
	            return handle;
	        }
	        return null;
	    }
	}
}
