/*
 * Shows one attachment in one Spine slot while a condition holds and empties the slot otherwise.
 * It checks every frame or, with continuous refresh off, only when the game state changes to NONE.
 */
using MimeDex.EventSystem;
using UnityEngine;
using Spine.Unity;
using System;

[Serializable]
public class SlotAttachment
{
	[SpineSlot] [SerializeField] protected string slot;
	[SpineAttachment] [SerializeField] protected string attachment;
	public string Slot => slot;
	public string Attachment => attachment;
}

[RequireComponent(typeof(ISkeletonAnimation))]
public class SkeletonSlotEventCondition : MonoBehaviour, IRefreshable
{
	[SerializeField] protected bool continuousRefresh = true;
	[EventCondition] [SerializeField] protected string variableCondition;
	[SerializeField] protected SlotAttachment slotAttachment;

	ISkeletonAnimation skeletonMecanim;
	ConditionParser.Expression parsedCondition;

	void Awake()
	{
		skeletonMecanim = GetComponent<ISkeletonAnimation>();
		// The condition is parsed once here, so later edits to variableCondition are not seen;
		// unlike the skin component, nothing is applied in Awake.
		parsedCondition = ConditionParser.Parse(variableCondition, false);
	}
	private void OnEnable()
	{
		GameStateHandler.StateChanged += OnStateChanged;
	}
	private void OnDisable()
	{
		GameStateHandler.StateChanged -= OnStateChanged;
	}
	private void Update()
	{
		if (continuousRefresh)
			Refresh();
	}
	void OnStateChanged(GAMESTATES value, GAMESTATES oldValue)
	{
		if (!continuousRefresh && value == GAMESTATES.NONE)
			Refresh();
	}
	public void Refresh()
	{
		// A result above 0 sets the attachment; 0 or less passes null, which empties the slot.
		skeletonMecanim.Skeleton.SetAttachment(slotAttachment.Slot, parsedCondition.Evaluate() > 0 ? slotAttachment.Attachment : null);
	}
}
