/*
 * Handles the "savegame" tag by running SaveSyncManager's SaveRoutine as a coroutine that the
 * script waits on.
 */
using System.Xml;
using static SaveSyncManager;

namespace MimeDex.EventSystem
{
	public class SaveGameCommand : ICommand
	{
		public string Name => "savegame";

	    public UnityEngine.YieldInstruction Evaluate(XmlNode node, ICommandEvaluator evaluator, ITranslatable translatable)
	    {
	        return evaluator.StartCoroutine(SaveRoutine());
	    }
	}
}
