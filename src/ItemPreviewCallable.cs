/*
 * Gives the event system a callable coroutine that logs the item-preview event name, dispatches it
 * with the given condition string, then yields once.
 */
using System.Collections;
using UnityEngine;

public class ItemPreviewCallable : MonoBehaviour, IEventCallable
{
	[EventCallable]
	IEnumerator ShowItemPreview(string condition)
	{
		Debug.Log(GameEventBus.EventNames.ProcessItemPreview);
		GameEventBus.DispatchEvent(GameEventBus.EventNames.ProcessItemPreview, Params.Put("condition", condition));
		yield return 0;
	}
}
