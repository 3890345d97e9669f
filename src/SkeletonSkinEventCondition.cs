/*
 * Applies a Spine skin chosen from condition–skin pairs, every frame or, with continuous refresh
 * off, only when the game state changes to NONE, plus once in Awake.
 */
using MimeDex.EventSystem;
using Spine.Unity;
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class ConditionalSkin
{
	[SpineSkin] [SerializeField] protected string skin;
	[EventCondition] [SerializeField] protected string condition;
	public string Skin => skin;
	public string Condition => condition;
	/// <summary>
	/// A condition holds when its parsed expression evaluates above 0.
	/// </summary>
	public bool IsValid => ConditionParser.Parse(Condition, false).Evaluate() > 0;
}

[RequireComponent(typeof(ISkeletonAnimation))]
public class SkeletonSkinEventCondition : MonoBehaviour, IRefreshable
{
	[SerializeField] protected bool continuousRefresh = true;
	[SerializeField] protected ConditionalSkin[] conditionalSkins;

	ISkeletonAnimation skeletonMecanim;

	void Awake()
	{
		skeletonMecanim = GetComponent<ISkeletonAnimation>();
		Refresh();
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
		if (skeletonMecanim == null || skeletonMecanim.Skeleton == null)
			return;

		// Later entries win: if entries 0 and 2 both hold, entry 2's skin is used; with none
		// valid, the current skin stays.
		var skinDef = conditionalSkins.LastOrDefault(e => e.IsValid);
		if (skinDef == null)
			return;

		// Returning when the skin is already set keeps the slots from being reset to setup pose
		// every frame.
		if (skeletonMecanim.Skeleton.Skin?.Name == skinDef.Skin)
			return;

		skeletonMecanim.Skeleton.SetSkin(skinDef.Skin);
		skeletonMecanim.Skeleton.SetSlotsToSetupPose();
	}
}
