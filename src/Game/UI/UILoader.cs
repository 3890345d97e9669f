/*
 * Builds a persistent root object named UI holding a Messages prefab instance, but only if no root
 * called UI exists yet. Only in that case does Awake also initialise the audio manager and enable
 * the cursor helper. Static helpers find the root by path and destroy it, either at once or
 * deferred.
 */
using MimeDex.Extensions;
using Game.Audio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI {
	public class UILoader : MonoBehaviour {
		private const string UI_CONTAINER_QUERY = "/UI";
		private const string UI_CONTAINER_NAME = "UI";

		public GameObject Messages;
		public GameObject Debugger;
		
		public static bool IsReady => UIContainer != null;

		/// <summary>
		/// Looked up by path on every access, so the result reflects the current scene.
		/// </summary>
		public static GameObject UIContainer => GameObject.Find(UI_CONTAINER_QUERY);

		public static void DestroyAllImmediate() {
			DestroyImmediate(UIContainer);
		}

		public static void DestroyAll() {
			Destroy(GameObject.Find("MessageSystem"));
			Destroy(UIContainer);
		}

		private void Awake() {
			if (GameObject.Find(UI_CONTAINER_QUERY) == null) {
				InstantiateObjects();
				GlobalBehaviour<AudioManager>.Instance.Init();
				GlobalBehaviour<CursorHelper>.Instance.enabled = true;
			}
		}

		private void InstantiateObjects() {
			GameObject container = new GameObject(UI_CONTAINER_NAME);
			CreateGameObject(Messages, container.transform);
			DontDestroyOnLoad(container);
		}

		private GameObject CreateGameObject(GameObject prefab, Transform parent) {
			GameObject clone = Instantiate(prefab);
			// Instantiate adds a "(Clone)" suffix, and cutting the name at the first '(' restores
			// the prefab's name.
			clone.name = clone.name.Substring(0, clone.name.IndexOf("(", System.StringComparison.Ordinal));
			clone.transform.parent = parent;
			return clone;
		}
	}
}
