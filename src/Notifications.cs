/*
 * Queues messages from anywhere through a static list and shows them one at a time. Update takes
 * the oldest one, and the coroutine applies its translated text and icon. The panel then slides to
 * the origin, waits three seconds and slides to y 101 before the next message starts. Panel and
 * text widths follow the text's preferred width every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MimeDex.EventSystem;

[RequireComponent(typeof(TranslationManager))]
public class Notifications : MonoBehaviour, ITranslatable
{
    public class Message {
		public Message(int icon, string text) {
			_icon = icon;
			_text = text;
		}

		private int _icon;
		private string _text;
		
		public int Icon { get { return _icon; } }
		public string Text { get { return _text; } }
	}

	private Message currentNotification;

	/// <summary>
	/// Static, so Send needs no instance and messages wait here until a component picks them up.
	/// </summary>
	static List<Message> notificationList = new List<Message>();

	RectTransform background;
	RectTransform textRect;

	Text textComponent;
	Image imageComponent;

	public AchievementsBuilder.IconNames[] Icons;

	Vector3 position;

	void Start() {

		background = GetComponent<RectTransform>();
		// Child order matters: the first child holds the text's RectTransform and the second holds
		// the icon Image.
		textRect = transform.GetChild(0).GetComponent<RectTransform>();
		textComponent = GetComponentInChildren<Text>();
		imageComponent = transform.GetChild(1).GetComponent<Image>();
	}


	private void Update()
	{
		if (currentNotification == null && notificationList.Count > 0){
			currentNotification = notificationList[0];
			notificationList.RemoveAt(0);
			StartCoroutine(ShowNotification());
		}
		// The width is the preferred width plus 140 units of padding, so text 200 wide gives 340.
		Vector2 newSize = new Vector2(textComponent.preferredWidth + 40+100, background.sizeDelta.y);
		textRect.sizeDelta = newSize;
		background.sizeDelta = newSize;
	}

	IEnumerator ShowNotification() {
		textComponent.text = this.Translation(currentNotification.Text);
		imageComponent.sprite = Icons[currentNotification.Icon].sprite;
		yield return StartCoroutine(MoveTo(Vector2.zero, 1.0f));
		yield return new WaitForSeconds(3.0f);
		yield return StartCoroutine(MoveTo(new Vector2(0, 101), 1.0f));
		currentNotification = null;
    }
    
    IEnumerator MoveTo(Vector2 position, float time) {
		float timing = 0f;
		while(timing < time) {
			// Lerps from the current position each frame, so the motion eases out and closes a
			// growing fraction of the remaining gap.
			background.anchoredPosition = Vector2.Lerp(background.anchoredPosition, position, timing/time);
			timing += Time.deltaTime;
			yield return 0;
		}
	}

    public static void Send(Message message) {
	    notificationList.Add(message);
    }
}
