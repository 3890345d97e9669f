/*
 * Plays a scene sequence driven by a timeline. The current scene index is stored in a
 * condition-system variable, so every read and write goes through ConditionParser. Start resets
 * the index to 0. For each scene it plays the timeline until it passes that scene's Time, then
 * pauses it, enables BDDRunner interaction and waits for the index to change. Update advances the
 * index when Submit is pressed while the timeline is paused. Scene music alternates between two
 * MusicPlayers so tracks can crossfade. After the last scene it can fade the sound, then evaluates
 * EvaluateOnComplete, sets the ACTION state and loads TeleportTo.
 */
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Game.Audio;
using System.Collections;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;

namespace Game.Gameplay
{


    public class NightmareController : MonoBehaviour
    {
        [System.Serializable]
        public class Scene
        {
            public MusicTrack Track;
            public float Time;
            public float AudioDelay;
            public float CrossFade;
            public bool AudioPlayAfterPressing;
        }

        /// <summary>
        /// The variable expression that holds the scene index, read and written by CurrentIndex.
        /// </summary>
        public string Variable = "V[100]";

        public bool FadeOutSounds = false;
        [SceneList]
        public string TeleportTo;
        [EventCondition(EvaluationTypes.player)]
        public string EvaluateOnComplete = "CurrentDay=1";
        public PlayableDirector Timeline;

        public MusicPlayer MusicPlayer1;
        public MusicPlayer MusicPlayer2;

        public Scene[] Scenes;
        public int CurrentIndex
        {
            get => ConditionParser.Parse(Variable).Evaluate();
            // Writes by building an assignment; with the default Variable and a value of 3, it
            // evaluates "V[100]=3".
            set => ConditionParser.Parse("{0}={1}".FormatWith(Variable, value)).Evaluate();
        }

        /// <summary>
        /// Null once the index passes the last scene, which ends Start's loop.
        /// </summary>
        public Scene CurrentScene => CurrentIndex >= Scenes.Length ? null : Scenes[CurrentIndex];
        private int currentAudio;
        /// <summary>
        /// Primary and secondary always return different players. PlayAudio increments currentAudio
        /// after each track, so the next track's roles are worked out from the new count.
        /// </summary>
        public MusicPlayer PrimaryAudioPlayer => currentAudio.DivMod(2) != 0 ? MusicPlayer2 : MusicPlayer1;
        public MusicPlayer SecondaryAudioPlayer => currentAudio.DivMod(2) != 0 ? MusicPlayer1 : MusicPlayer2;

        public void OnNext()
        { 
            CurrentIndex++;
        }

        IEnumerator Start()
        {
            GlobalBehaviour<AudioManager>.Instance.StopMusic();
            yield return null;

            if (!GameStateHandler.IsIdling) Global<GameStateHandler>.Instance.State = GAMESTATES.IDLE;

            GlobalBehaviour<Game.UI.CursorHelper>.Instance.Show();
            // Resets the stored index so the sequence always begins at the first scene, whatever
            // the variable held before.
            CurrentIndex = 0;
            while (CurrentScene != null)
            {
                Debug.LogFormat("Inizio scena {0}", CurrentIndex);
                Timeline.Play();
                Global<BDDRunner>.Instance.IsInteractible = false;

                var scene = CurrentScene;
                if (!scene.AudioPlayAfterPressing) StartCoroutine(PlayAudio(CurrentScene));

                // Recorded so that the wait below can detect the change OnNext makes after a
                // Submit press.
                var lastIndex = CurrentIndex;
                // The wait also ends if the index moves past the last scene while the timeline is
                // playing.
                yield return new WaitUntil(() => CurrentScene == null || Timeline.time > CurrentScene.Time);

                Timeline.Pause();
                Global<BDDRunner>.Instance.IsInteractible = true;

                // On the last scene the loop exits without waiting for a press.
                if (CurrentIndex == Scenes.Length-1) break;
                // Update advances the index only while the timeline is paused, so presses during
                // playback are ignored.
                yield return new WaitUntil(() => lastIndex != CurrentIndex);

                // Deferred audio uses the scene just finished, not the one the new index points
                // to.
                if(scene.AudioPlayAfterPressing) StartCoroutine(PlayAudio(scene));


                // The log runs after the increment, so it shows the next scene's index.
                Debug.LogFormat("Fine scena {0}", CurrentIndex);
            }
            Global<BDDRunner>.Instance.IsInteractible = false;

            if (FadeOutSounds) 
            {
                GlobalBehaviour<AudioManager>.Instance.FadeOutSoundsChannel(2f);
                PrimaryAudioPlayer.FadeOut(2f, DG.Tweening.Ease.Linear);
                SecondaryAudioPlayer.FadeOut(2f, DG.Tweening.Ease.Linear);
                // Waits for the two-second sound fades before leaving the scene.
                yield return new WaitForSeconds(2f);
            }

            // Evaluated only for its effect; the default sets CurrentDay to 1.
            ConditionParser.Parse(EvaluateOnComplete).Evaluate();
            Global<GameStateHandler>.Instance.State = GAMESTATES.ACTION;
            SceneManager.LoadScene(TeleportTo);
        }

        private void Update()
        {
            // Presses count only in Playing input mode and only while the timeline is paused.
            if (IControl.Mode != IControl.Modes.Playing) return;
            if (Timeline.state != PlayState.Paused) return;

            if (IControl.Actions.Submit.WasPressed) OnNext();
        }
        
        private IEnumerator PlayAudio(Scene scene)
        {
            // A scene without a track leaves the music and currentAudio unchanged.
            if (scene.Track == null) yield break;
            yield return new WaitForSeconds(scene.AudioDelay);
            if (scene.CrossFade > 0f)
            {
                // Crossfade: the old track fades out while the new one starts muted and fades in
                // over the same duration.
                SecondaryAudioPlayer.FadeOut(scene.CrossFade);
                PrimaryAudioPlayer.Play(scene.Track);
                PrimaryAudioPlayer.Mute();
                PrimaryAudioPlayer.FadeIn(scene.CrossFade);
            }
            else
            {
                // With no crossfade the switch is immediate.
                SecondaryAudioPlayer.Stop();
                PrimaryAudioPlayer.Play(scene.Track);
            }

            // Incremented after the track starts, so the next call works out primary and secondary
            // again.
            currentAudio++;
        }
    }

}
