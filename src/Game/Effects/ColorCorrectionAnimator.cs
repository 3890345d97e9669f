/*
 * Holds named animations. Each one tweens a ColorCurvesManager's Factor from From to To over Time
 * with the chosen easing. AnimateColorCorrection runs one animation, chosen by name, as a
 * coroutine. Its EventCallable attribute points at GetAnimationList, which supplies the names that
 * can be picked.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.cortastudios.DynamicColorCorrection;
using DG.Tweening;
using UnityEngine;
namespace Game.Effects
{
	[System.Serializable]
	public class ColorCorrectionAnimation
	{
		public ColorCurvesManager Reference;
		public string Name;
		public float From;
		public float To = 1f;
		public float Time = 1f;
		public Ease Easing = Ease.Linear;
	}
	[RequireComponent(typeof(ColorCurvesManager))]
	public class ColorCorrectionAnimator : MonoBehaviour, IEventCallable
	{
		public ColorCorrectionAnimation[] Animations;
		public static string[] GetAnimationList(IEventCallable callable)
		{
			// The cast assumes the callable is this component type. The names are returned in
			// array order.
			return (callable as ColorCorrectionAnimator).Animations.Select(e => e.Name).ToArray();
		}

		[EventCallable(typeof(ColorCorrectionAnimator), nameof(GetAnimationList))]
		private IEnumerator AnimateColorCorrection(string animationName)
		{
			// If several entries share a name, the first one is used.
			var animation = Animations.FirstOrDefault(e => e.Name == animationName);
			if (animation == null) {
				Debug.LogErrorFormat(this, "Animation with name {0} does not exist", animationName);
				yield break;
			}
			var anim = animation.Reference;
			// Factor is set to From before the tween starts, so every run begins at the same value
			// whatever the last run left.
			anim.Factor = animation.From;
			yield return DOTween.To(() => anim.Factor, value => anim.Factor = value, animation.To, animation.Time)
				.SetEase(animation.Easing).WaitForCompletion();
		}
	}
}
