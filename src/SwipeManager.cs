/*
 * Holds touch gesture settings and left and right swipe events, and turns its own component off in
 * Start.
 */
using UnityEngine;
using UnityEngine.Events;

public class SwipeManager : MonoBehaviour
{
	public TouchGesture.GestureSettings GestureSetting;

	public UnityEvent OnSwipeLeft;
	public UnityEvent OnSwipeRight;

	private TouchGesture touch;

	private void Start()
	{
		enabled = false;
	}
}
