/*
 * Keeps the player's Spine skin and held-item attachment in line with two event-condition
 * expressions. It re-evaluates them on Start and on every game-state change while enabled. It also
 * plays a short failure animation when an item use fails, holding the game in the Talk state for
 * that time.
 */
using System.Collections;
using UnityEngine;
using Spine.Unity;
using MimeDex.EventSystem;
using MimeDex.Extensions;

namespace Game.Player
{
	public class PlayerEventsHandler : MonoBehaviour, IRefreshable
	{
		[System.Serializable]
		public class SlotAttachment
		{
			[SpineSlot] public string Slot;
			[SpineAttachment] public string Attachment;
		}

		[Header("Skin")]
		public string[] Skins = new string[] { "Normal", "Pajamas" };
		[EventCondition]
		public string SkinConditionValue = "V[4]";

		[Header("Items In Hand")]
		[EventCondition]
		public string ItemInHandValue = "V[6]";
		public SlotAttachment[] ItemSlotAttachments;
		public string ItemAnimatorParameterName = "Items";

		[Header("Animation")]
		[AnimationList]
		public string ItemFailureAnimation = "Lucy_S_Boh";

		private SkeletonMecanim m_skeletonMecanim;
		private Animator m_animator;

		private void Awake()
		{
			m_skeletonMecanim = GetComponentInChildren<SkeletonMecanim>();
			m_animator = GetComponentInChildren<Animator>();
		}

		private void Start()
		{
			Refresh();
		}

		private void OnEnable()
		{
			GameStateHandler.StateChanged += StateChanged;
		}

		private void OnDisable()
		{
			GameStateHandler.StateChanged -= StateChanged;
		}

		private void StateChanged(GAMESTATES value, GAMESTATES oldValue)
		{
			Refresh();
		}

		public void OnItemUsedFailure()
		{
			StartCoroutine(ItemUsedFailureRoutine());
		}

		private IEnumerator ItemUsedFailureRoutine()
		{
			GetComponent<PlayerController>().agent.Stop();

			// The game stays in Talk for the whole failure clip and returns to Idle only after the
			// previous animation is restored.
			Global<GameStateHandler>.Instance.State = GAMESTATES.Talk;
			yield return new WaitForSeconds(0.1f);

			// Saves the current layer-0 state hash so the animator can go back to it after the 1 s
			// failure clip.
			int previousAnimation = m_animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
			m_animator.Play(ItemFailureAnimation);

			yield return new WaitForSeconds(1f);
			m_animator.Play(previousAnimation);

			Global<GameStateHandler>.Instance.State = GAMESTATES.Idle;
		}

		public void Refresh()
		{
			// The result is used directly as an index into Skins: with the defaults, 0 selects
			// "Normal" and 1 selects "Pajamas". It must be a valid index into the array.
			int eval = ConditionParser.Parse(SkinConditionValue).Evaluate();

			if (m_skeletonMecanim == null || m_skeletonMecanim.skeleton == null || m_skeletonMecanim.skeleton.Skin == null)
				return;

			string newSkin = Skins[eval];
			// The skin changes only when the name differs. SetSlotsToSetupPose then resets the
			// slots to the new skin's setup attachments.
			if (m_skeletonMecanim.skeleton.Skin.Name != newSkin)
			{
				m_skeletonMecanim.skeleton.SetSkin(newSkin);
				m_skeletonMecanim.skeleton.SetSlotsToSetupPose();
			}

			if (m_animator == null)
				return;

			int itemInHandEval = ConditionParser.Parse(ItemInHandValue).Evaluate();

			m_animator.SetBool(ItemAnimatorParameterName, itemInHandEval > 0);

			// Clears every listed slot first so that at most one item shows. A value n above 0
			// picks entry n-1 (2 picks ItemSlotAttachments[1]), and 0 leaves the hands empty.
			foreach (SlotAttachment item in ItemSlotAttachments)
				m_skeletonMecanim.skeleton.SetAttachment(item.Slot, null);

			if (itemInHandEval > 0)
				m_skeletonMecanim.skeleton.SetAttachment(ItemSlotAttachments[itemInHandEval - 1].Slot, ItemSlotAttachments[itemInHandEval - 1].Attachment);
		}
	}
}
