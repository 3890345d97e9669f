/*
 * Plays one video clip as an addressable step. When a configuration is passed under the key
 * "videoConfiguration", two coroutines run beside the video and fire sound effects, subtitles and
 * voice-overs as the video's time passes their timestamps. Execute prepares and starts the player,
 * then waits on WaitForVideoFinish, which starts the skip handler once playback runs. A skip sets
 * shouldSkip, which the skip loop polls; the loop then fades everything out and jumps the player
 * near the end. Execute clears Player.clip at the end, and that ends the cue loops, which run only
 * while a clip is set.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using TMPro;
using DG.Tweening;
using I2.Loc;
using MimeDex.Extensions;
using Game.UI;
using Game.Audio;
using Game.Utilities;

namespace Game.Video
{
    public class AddressableVideoController : MonoBehaviour, IAddressableCallable
    {
        [SerializeField]
        protected VideoClip Clip;

        [SerializeField]
        protected VideoPlayer Player;

        [SerializeField]
        protected TextMeshProUGUI Text;

        [SerializeField]
        protected Image SubtitlesBackground;

		[SerializeField]
		protected Button SkipButton;

		[SerializeField]
		protected Image BlackFade;

        /// <summary>
        /// The subtitle currently shown, or null when none is shown; it is kept across frames so
        /// its end time can be checked.
        /// </summary>
        private AddressableVideoConfiguration.Subtitle currentSubtitle;
		private Coroutine voiceOvers;
		private Coroutine subtitles;
		
		private bool shouldSkip;
		
		/// <summary>
		/// Handle of the most recently started voice-over sound, stopped when the video is skipped.
		/// </summary>
		private SFX currentVoiceOver;

        public IEnumerator Execute(IDictionary<string, Object> parameters = null)
        {
            Player.clip = Clip;
			
			shouldSkip = false;
			
            Player.Prepare();
			
            // Play is called only once the clip is prepared, and the mixer group is assigned just
            // before it.
            yield return new WaitUntil(() => Player.isPrepared);

            Player.GetComponent<AudioSource>().outputAudioMixerGroup = GlobalBehaviour<AudioManager>.Instance.CurrentPlayer.GetAudioMixer();

            Player.Play();
			
			// Without this parameter the video plays with no subtitles, sound effects or
			// voice-overs, at the AudioSource's existing volume.
			if(parameters != null && parameters.ContainsKey("videoConfiguration"))
			{
				var configuration = parameters["videoConfiguration"] as AddressableVideoConfiguration;

				Player.GetComponent<AudioSource>().volume = configuration.VideoVolume;

				subtitles = StartCoroutine(HandleSubtitlesAndSoundEffects(configuration));
				
				voiceOvers = StartCoroutine(HandleVoiceOvers(configuration));
			}
			
            yield return StartCoroutine(WaitForVideoFinish());
			
            Player.clip = null;
			
			voiceOvers = null;
			
			subtitles = null;
        }

        public void SkipVideo()
        {
            shouldSkip = true;
        }

        private IEnumerator HandleVideoSkipping()
        {
			if(SkipButton == null)
			{
				yield break;
			}
			
            SkipButton.onClick.RemoveAllListeners();

            // The skip button stays non-interactable until the first input of any kind, so that
            // first input only enables it.
            yield return new WaitUntil(() => IControl.GetAnyButtonDown());

			SkipButton.interactable = true;
			
            if (IControl.Mode == IControl.Modes.Keyboard)
            {
                GlobalBehaviour<CursorHelper>.Instance.Show();
            }

			SkipButton.onClick.AddListener(SkipVideo);

            while (true)
            {
                // Skipping is turned off within the last second of the clip; for a 30-second clip
                // this happens once time passes 29.
                if (Player.time > Player.clip.length - 1)
                {
					SkipButton.interactable = false;
                    break;
                }
                else if (shouldSkip)
                {
					PrepareStopPlayback();
					
					// Gives the half-second fades started in PrepareStopPlayback time to finish
					// before the jump.
					yield return new WaitForSeconds(0.6f);
					
                    // Jumping to 0.1 seconds before the end puts time past length minus one, which
                    // lets WaitForVideoFinish finish.
                    Player.time = Player.clip.length - 0.1f;
					
                    break;
                }

                yield return 0;
            }
        }
		
		private void PrepareStopPlayback()
		{
			if(voiceOvers != null)
			{
				StopCoroutine(voiceOvers);
			}
			
			if(voiceOvers != null)
			{
				StopCoroutine(subtitles);
			}
			
			if(IControl.Mode == IControl.Modes.Keyboard)
			{
				GlobalBehaviour<CursorHelper>.Instance.Hide();
			}
			
			SkipButton.interactable = false;
			
			// currentVoiceOver is set only by HandleVoiceOvers, so it is null until a voice-over starts.
			currentVoiceOver?.Stop();

			Player.GetTargetAudioSource(0)?.DOFade(0, 0.5f);

			GlobalBehaviour<AudioManager>.Instance.FadeOutSounds(0.5f);
			
			BlackFade.DOFade(1, 0.5f);
		}

		private IEnumerator HandleVoiceOvers(AddressableVideoConfiguration configuration)
		{
			string language = LocalizationManager.CurrentLanguageCode;
			
            var localizedVoiceOver = configuration.GetLocalizedVoiceOverOrDefault(language);

            if (localizedVoiceOver == null)
            {
                yield break;
            }
            
            // Copied and sorted by timestamp so the cues can be used in order with a single index.
            var voiceOvers = new List<AddressableVideoConfiguration.LocalizedAudio>(localizedVoiceOver.LocalizedAudio.OrderBy(s => s.Timestamp));

			int voiceOverIndex = 0;
			
			while(Player.clip != null && voiceOverIndex < voiceOvers.Count)
			{
				// Fires every cue whose time has passed this frame, so several cues due at once,
				// or cues passed over during a long frame, all play.
				while(voiceOverIndex < voiceOvers.Count && Player.time >= voiceOvers[voiceOverIndex].Timestamp)
				{
					currentVoiceOver = GlobalBehaviour<AudioManager>.Instance.PlaySound(voiceOvers[voiceOverIndex].Clip, Params.Put("volume", voiceOvers[voiceOverIndex].Volume));

					voiceOverIndex++;
				}
				
				yield return 0;
			}
		}

        private IEnumerator HandleSubtitlesAndSoundEffects(AddressableVideoConfiguration configuration)
        {
			string language = LocalizationManager.CurrentLanguageCode;
            
            var localizedSubtitle = configuration.GetLocalizedSubtitlesOrDefault(language);

            // With no subtitle sets the list is empty and only sound effects are handled.
            var subtitles = localizedSubtitle != null ? new List<AddressableVideoConfiguration.Subtitle>(localizedSubtitle.Subtitles.OrderBy(s => s.Timestamp)) : new List<AddressableVideoConfiguration.Subtitle>();

			var soundEffects = new List<AddressableVideoConfiguration.SoundEffect>(configuration.SoundEffects.OrderBy(s => s.Timestamp));

            while (Player.clip != null)
            {
				while(soundEffects.Count > 0 && Player.time >= soundEffects[0].Timestamp)
				{
					GlobalBehaviour<AudioManager>.Instance.PlaySound(soundEffects[0].Clip);
					
					soundEffects.RemoveAt(0);
				}

                // The background fades out only after the last subtitle ends; between subtitles it
                // stays visible.
                if (currentSubtitle != null && Player.time >= currentSubtitle.TimestampEnd)
                {
                    currentSubtitle = null;
                    Text.text = string.Empty;
					
					if(subtitles.Count == 0)
					{
						SubtitlesBackground?.DOFade(0, 0.5f);
					}
                }
				
                while (subtitles.Count > 0 && Player.time >= subtitles[0].Timestamp)
                {
					// When the saved "Subtitles" preference is 1, no subtitle is shown and the
					// queue is left as it is.
					if(PlayerPrefs.GetInt("Subtitles", 0) == 1)
					{
						break;
					}
					
					if(currentSubtitle == null)
					{
						SubtitlesBackground?.DOFade(1, 0.2f);
					}
					
                    currentSubtitle = subtitles[0];
                    
                    subtitles.RemoveAt(0);

                    Text.text = currentSubtitle.Text;
                }

                yield return 0;
            }
        }

        private IEnumerator WaitForVideoFinish()
        {
            yield return new WaitUntil(() => Player.isPlaying);

			var videoSkipping = StartCoroutine(HandleVideoSkipping());
			
            yield return new WaitWhile(() => Player.isPlaying);
			
            if (Player.isLooping)
            {
                yield return new WaitWhile(() => true);
            }
            else
            {
                // Waits until time reaches the last second, then sleeps for whatever remains; for
                // example, 0.4 seconds when 29.6 of 30 seconds have played.
                yield return new WaitWhile(() => Player.time < Player.clip.length - 1);
                var timeLeft = Player.clip.length - Player.time;
                if (timeLeft > 0)
                {
                    yield return new WaitForSeconds((float)timeLeft);
                }
            }
			
			StopCoroutine(videoSkipping);
        }
    }
}
