/*
 * Timeline track that accepts VideoScriptPlayableAsset clips. It builds a
 * VideoSchedulerPlayableBehaviour mixer wired to the bound object's PlayableDirector and to this
 * track's clips.
 */
using System;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace UnityEngine.Timeline
{
    [Serializable]
    [TrackClipType(typeof(VideoScriptPlayableAsset))]
    [TrackColor(0.008f, 0.698f, 0.655f)]
    public class VideoScriptPlayableTrack : TrackAsset
    {
        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            // GetComponent yields null when go has no PlayableDirector, yet the scheduler reads
            // the director's time every frame.
            var director = go.GetComponent<PlayableDirector>();

            // Creates inputCount inputs, which the scheduler indexes in the same order as GetClips
            // returns the clips.
            var playable = ScriptPlayable<VideoSchedulerPlayableBehaviour>.Create(graph, inputCount);
            VideoSchedulerPlayableBehaviour scheduler = playable.GetBehaviour();
            if (scheduler != null)
            {
                scheduler.director = director;
                scheduler.clips = GetClips();
            }
            return playable;
        }
    }
}
