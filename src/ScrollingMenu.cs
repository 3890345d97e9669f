/*
 * Clamped menu index driven by the horizontal IControl axis and mirrored into the Animator's
 * MenuIndex parameter.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollingMenu : MonoBehaviour
{
	public int InitialValue;
	public int MinValue;
	public int MaxValue;

	private int currentValue;
	private Animator animator;

	private void Start()
	{
		animator = GetComponent<Animator>();
		SetIndex(InitialValue);
	}

	void Update()
	{
		if ((bool)EventSystem.current)
		{
			// UI navigation is paused while layer 0 is mid-transition.
			EventSystem.current.sendNavigationEvents = !animator.IsInTransition(0);
		}

		// A deflection past 0.5 steps once per frame while it is held.
		if (IControl.Actions.X.Value > 0.5)
		{
			IncreaseIndex();
		}
		else if (IControl.Actions.X.Value < -0.5)
		{
			DecreaseIndex();
		}
	}

	public void IncreaseIndex()
	{
		SetIndex(currentValue + 1);
	}

	public void DecreaseIndex()
	{
		SetIndex(currentValue - 1);
	}

	public void SetIndex(int indexValue)
	{
		// Out-of-range steps stick at MinValue or MaxValue.
		currentValue = Mathf.Clamp(indexValue, MinValue, MaxValue);
		animator.SetInteger("MenuIndex", currentValue);
	}
}
