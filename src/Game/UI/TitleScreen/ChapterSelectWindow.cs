/*
 * Hosts a chapter picker whose caller passes a callback to Open and receives the chosen chapter
 * index through Confirm. Open and both closing paths each start an inspector-configured event
 * sequence as a coroutine. The callback is held only between Open and the first Confirm or Close.
 */
using MimeDex.Extensions;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.UI.TitleScreen
{
	[RequireComponent(typeof(CanvasGroup))]
	public class ChapterSelectWindow : MonoBehaviour
	{
		[SerializeField]
		protected UnityEventSequence OnOpen;
		[SerializeField]
		protected UnityEventSequence OnClose;

		private System.Action<int> onComplete;

		/// <summary>
		/// Stores the callback before the open sequence starts, so a Confirm fired during the
		/// opening animation still reaches it.
		/// </summary>
		public void Open(System.Action<int> action)
		{
			onComplete = action;
			StartCoroutine(OnOpen.Invoke());
		}

		public void Ready()
		{
			EventSystem.current.SetSelectedGameObject(null);
		}

		public void Confirm(int chapter)
		{
			// Clearing after the call means a repeated Confirm invokes nothing.
			onComplete?.Invoke(chapter);
			onComplete = null;
			StartCoroutine(OnClose.Invoke());
		}

		public void Close()
		{
			onComplete = null;
			StartCoroutine(OnClose.Invoke());
		}
	}
}
