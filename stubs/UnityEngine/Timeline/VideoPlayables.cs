// Stand-in for the Timeline "DefaultPlayables" sample's video clip parts (outside code, missing from src), written for src's video
// track: each clip gets its own VideoPlayer under the director's object, prepared, played, paused and stopped by the timeline.
using UnityEngine.Playables;
using UnityEngine.Video;

namespace UnityEngine.Timeline
{
    /// <summary>A timeline clip that plays a video clip.</summary>
    public class VideoScriptPlayableAsset : PlayableAsset
    {
        public VideoClip videoClip;

        /// <summary>Seconds before the clip's start at which its video starts preparing.</summary>
        public double preloadTime = 0.3;

        public override double duration => videoClip != null ? videoClip.length : base.duration;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<VideoPlayableBehaviour>.Create(graph);
            var behaviour = playable.GetBehaviour();
            behaviour.videoClip = videoClip;
            behaviour.preloadTime = preloadTime;
            var go = new GameObject(videoClip != null ? videoClip.name : "Video");
            if (owner != null)
            {
                go.transform.SetParent(owner.transform, false);
            }
            behaviour.videoPlayer = go.AddComponent<VideoPlayer>();
            behaviour.videoPlayer.playOnAwake = false;
            return playable;
        }
    }

    /// <summary>Plays one clip's video on its player while the timeline is inside the clip.</summary>
    public class VideoPlayableBehaviour : PlayableBehaviour
    {
        public VideoPlayer videoPlayer;
        public VideoClip videoClip;
        public double preloadTime;

        public void PrepareVideo()
        {
            if (videoPlayer == null)
            {
                return;
            }
            videoPlayer.clip = videoClip;
            videoPlayer.Prepare();
        }

        public void StopVideo()
        {
            if (videoPlayer != null)
            {
                videoPlayer.Stop();
            }
        }

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            PrepareVideo();
            if (videoPlayer != null)
            {
                videoPlayer.time = playable.GetTime();
                videoPlayer.Play();
            }
        }

        public override void OnBehaviourPause(Playable playable, FrameData info)
        {
            if (videoPlayer != null)
            {
                videoPlayer.Pause();
            }
        }

        public override void OnPlayableDestroy(Playable playable)
        {
            if (videoPlayer != null)
            {
                Object.Destroy(videoPlayer.gameObject);
            }
        }
    }
}
