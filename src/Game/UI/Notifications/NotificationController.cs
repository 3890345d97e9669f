/*
 * Shows a fading pop-up when the player takes an item that has a note. TAKE_ITEM events are turned
 * into keys and queued, and a coroutine started in Awake shows them one at a time for as long as
 * the component lives.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Game.Utilities;
using TMPro;
using UnityEngine;

namespace Game.UI.Notifications
{
	public class NotificationController : MonoBehaviour, ITranslatable
	{
		#region Properties

		[SerializeField] protected CanvasGroup Group;
		[SerializeField] protected TextMeshProUGUI Text;
		[SerializeField] protected NotesDictionary Conditionals;
		[SerializeField] protected AudioInfo collectSound;

		private readonly Queue<string> queue = new Queue<string>(5);
		private Coroutine routine = null;

		#endregion

		#region Methods
		private void Awake()
		{
			GameStateHandler.StateChanged += OnStateChanged;
			GameEventBus.OnEvent += GameEventBus_OnEvent;
			routine = StartCoroutine(StartQueueLoop());
		}

		private void OnDestroy()
		{
			GameStateHandler.StateChanged -= OnStateChanged;
			GameEventBus.OnEvent -= GameEventBus_OnEvent;
		}

		private void OnStateChanged(GAMESTATES value, GAMESTATES oldValue) {
		}

		private void GameEventBus_OnEvent(GameEventBus.EventNames eventName, Params parameters)
		{
			if (eventName == GameEventBus.EventNames.TAKE_ITEM) {
				// For example, item ID 12 gives the key "S[12]". Items without an entry in
				// Conditionals produce no notification.
				string key = "S[{0}]".FormatWith(parameters["ID"]);
				if (Conditionals.ContainsKey(key))
				{
					queue.Enqueue(key);
					Debug.Log("Enqueued!");	
				}
			}
		}
		
		private IEnumerator StartQueueLoop() {
			while (true) {
				if (queue.Count > 0) {
					var key = queue.Dequeue();
					// Waiting on the nested coroutine keeps notifications from overlapping.
					yield return StartCoroutine(ShowNotification(key));
				} else {
					// Waits one frame before checking the queue again.
					yield return 0;
				}
			}
		}
		
		private IEnumerator ShowNotification(string key) {
			Text.text = Conditionals[key];
			collectSound.Play();
			// Each notice takes about five seconds: a 0.5 s fade in, a 3 s hold, a 0.5 s fade out
			// and a 1 s gap.
			yield return Group.DOFade(1, 0.5f).WaitForCompletion();
			yield return new WaitForSeconds(3f);
			yield return Group.DOFade(0, 0.5f).WaitForCompletion();
			yield return new WaitForSeconds(1f);
		}

		#endregion
	}
}
