/*
 * Plays the watch reaction when MonsterController's watch condition fires. It starts the
 * post-processing animation, lowers the music, and starts every sound at volume zero before fading
 * each one up. It then scrubs the watch-in animation to match how far the player agent has moved
 * along its route. After the watching and watch-out animations it fades the sounds out, returns to
 * the path's idle animation and fades the music back in.
 */
using UnityEngine;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Game.Audio;
using Cysharp.Threading.Tasks;
using System.Linq;

namespace Game.Gameplay
{
	public class MonsterWatchHandler : MonoBehaviour
	{
		[SerializeField, HavingComponents(typeof(IAnimatorWrapper))] protected GameObject animatorWrapper;
		[SerializeField] protected AnimationRef PostProcessingAnimation;

		[Header("Sound Effects")]
		[SerializeField] protected AudioClip[] Sounds;
		[SerializeField] protected float[] SoundsVolume;

		[Header("Animations")]
		[AnimationList, SerializeField] protected string WatchHearAnimation = "Monster_W_Watch_Hear";
		[AnimationList, SerializeField] protected string WatchInAnimation = "Monster_W_Watch_In";
		[AnimationList, SerializeField] protected string WatchingAnimation = "Monster_W_Watching";
		[AnimationList, SerializeField] protected string WatchOutAnimation = "Monster_W_Watch_Out";
		[AnimationList, SerializeField] protected string WatchIdleAnimation = "Monster_W_Idle";

		[SerializeField] protected float FadeInTime = 1f;
		[SerializeField] protected float FadeOutTime = 1f;

		[SerializeField, Range(0f, 1f)] protected float MusicVolume = 0.2f;
		[SerializeField] protected float MusicFadeInTime = 1f;
		[SerializeField] protected float MusicFadeOutTime = 1f;

		public IAnimatorWrapper Animator { get; private set; }

		private void Awake()
		{
			Animator = animatorWrapper.GetComponent<IAnimatorWrapper>();
		}

		public async UniTask Run(MonsterController.Path path)
		{
			PostProcessingAnimation.Play();

			GlobalBehaviour<AudioManager>.Instance.CurrentPlayer.FadeTo(MusicVolume, MusicFadeOutTime);
			SFX[] sfxs = Sounds.Select(sound =>
			{
				return GlobalBehaviour<AudioManager>.Instance.PlaySound(sound, Params.Put("volume", 0f));
			}).ToArray();

			// SoundsVolume is matched to Sounds by index, so it needs at least as many entries or
			// the lookup throws.
			for (int i = 0; i < sfxs.Length; i++)
			{
				var sfx = sfxs[i];
				sfx.FadeTo(SoundsVolume[i], FadeInTime);
			}

			Animator.Play(WatchHearAnimation);
			await UniTask.Yield();

			var playerAgent = Globals.Player.GetComponent<PolyNavAgent>();
			// Resumes once the player agent has a path or the game stops idling, and records the
			// distance at that moment as the full length of the move.
			await UniTask.WaitWhile(() => !playerAgent.hasPath && GameStateHandler.IsIdling);
			var fullDistance = playerAgent.remainingDistance;

			Animator.Play(WatchInAnimation, 0, 0);

			while (playerAgent.hasPath)
			{
				// Progress along the route sets the animation's normalized time, e.g. 4 of 10
				// units remaining gives 0.6. The loop also stops if a dialog starts.
				var ratio = 1 - playerAgent.remainingDistance / fullDistance;

				Animator.Play(WatchInAnimation, 0, ratio);
				await UniTask.Yield();
				if(GameStateHandler.Is(GAMESTATES.DIALOG_PLAYING))
				{
					break;
				}
			}
			// Snaps to the end in case the loop stopped early.
			Animator.Play(WatchInAnimation, 0, 1);
			await UniTask.Yield();

			await Animator.PlayAndWait(WatchingAnimation).ToUniTask(this);
			foreach (var sfx in sfxs)
			{
				sfx.FadeTo(0f, FadeOutTime);
			}
			// Waits for whichever takes longer: the watch-out animation or half the fade-out time,
			// e.g. 500 ms when FadeOutTime is 1.
			await UniTask.WhenAll(Animator.PlayAndWait(WatchOutAnimation).ToUniTask(this), UniTask.Delay((int)(FadeOutTime * 1000f * 0.5f)));
			Animator.Play(path.IdleAnimation);
			GlobalBehaviour<AudioManager>.Instance.CurrentPlayer.FadeIn(MusicFadeInTime);
		}
	}
}
