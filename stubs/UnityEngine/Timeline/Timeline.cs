// Stand-in for UnityEngine.Timeline (package, not rebuilt): a timeline of tracks holding clips; its root playable gives each clip's
// behaviour OnBehaviourPlay when the director's time enters the clip, ProcessFrame while inside, OnBehaviourPause when it leaves.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    /// <summary>A clip on a track: its time span and the asset that makes its playable.</summary>
    [Serializable]
    public class TimelineClip
    {
        public double start { get; set; }

        public double duration { get; set; }

        public double end => start + duration;

        public Object asset { get; set; }

        public string displayName { get; set; }
    }

    /// <summary>A track of clips; its mixer playable takes one input per clip.</summary>
    public abstract class TrackAsset : PlayableAsset
    {
        [SerializeField] List<TimelineClip> clips = new List<TimelineClip>();

        public IEnumerable<TimelineClip> GetClips() => clips;

        /// <summary>Adds a clip of a new asset after the last clip (5 seconds long when the asset has no length).</summary>
        public TimelineClip CreateClip<T>() where T : ScriptableObject, IPlayableAsset
        {
            var asset = CreateInstance<T>();
            double length = asset.duration;
            var clip = new TimelineClip
            {
                asset = asset,
                displayName = typeof(T).Name,
                start = clips.Count > 0 ? clips.Max(c => c.end) : 0,
                duration = length > 0 && !double.IsInfinity(length) ? length : 5
            };
            clips.Add(clip);
            return clip;
        }

        public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount) => Playable.Create(graph, inputCount);

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) => Playable.Null;

        public override double duration => clips.Count > 0 ? clips.Max(c => c.end) : 0;
    }

    /// <summary>A timeline: tracks of clips played by a PlayableDirector.</summary>
    public class TimelineAsset : PlayableAsset
    {
        [SerializeField] List<TrackAsset> tracks = new List<TrackAsset>();

        public T CreateTrack<T>(string name = null) where T : TrackAsset
        {
            var track = CreateInstance<T>();
            track.name = name ?? typeof(T).Name;
            tracks.Add(track);
            return track;
        }

        public override double duration => tracks.Count > 0 ? tracks.Max(t => t.duration) : 0;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var root = ScriptPlayable<TimelinePlayable>.Create(graph);
            var timeline = root.GetBehaviour();
            timeline.director = owner != null ? owner.GetComponent<PlayableDirector>() : null;
            foreach (var track in tracks)
            {
                var clips = track.GetClips().ToArray();
                var mixer = track.CreateTrackMixer(graph, owner, clips.Length);
                for (int i = 0; i < clips.Length; i++)
                {
                    var input = (clips[i].asset as IPlayableAsset)?.CreatePlayable(graph, owner) ?? Playable.Null;
                    mixer.Connect(i, input.IsValid() ? input : Playable.Create(graph));
                }
                timeline.tracks.Add((track, mixer, clips, new bool[clips.Length]));
            }
            return root;
        }
    }

    /// <summary>The root behaviour of a timeline's graph: starts, runs and pauses the clips' behaviours by the director's time.</summary>
    internal sealed class TimelinePlayable : PlayableBehaviour
    {
        internal readonly List<(TrackAsset track, Playable mixer, TimelineClip[] clips, bool[] active)> tracks = new List<(TrackAsset, Playable, TimelineClip[], bool[])>();
        internal PlayableDirector director;
        bool playing;

        public override void OnBehaviourPlay(Playable playable, FrameData info) => playing = true;

        public override void OnBehaviourPause(Playable playable, FrameData info)
        {
            playing = false;
            foreach (var (_, mixer, clips, active) in tracks)
            {
                for (int i = 0; i < clips.Length; i++)
                {
                    if (active[i])
                    {
                        active[i] = false;
                        mixer.GetInput(i).Behaviour?.OnBehaviourPause(mixer.GetInput(i), info);
                    }
                }
            }
        }

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            double time = playable.GetTime();
            foreach (var (track, mixer, clips, active) in tracks)
            {
                object binding = director != null ? director.GetGenericBinding(track) : null;
                for (int i = 0; i < clips.Length; i++)
                {
                    var input = mixer.GetInput(i);
                    var behaviour = input.Behaviour;
                    bool inside = time >= clips[i].start && time < clips[i].end;
                    // The clip's local time is just the timeline time minus its start in this
                    // stub, unlike Timeline, which also applies the clip's time scale and clip-in
                    // offset; this stub's clips have neither.
                    input.SetTime(time - clips[i].start);
                    if (playing && inside != active[i])
                    {
                        active[i] = inside;
                        if (inside)
                        {
                            behaviour?.OnBehaviourPlay(input, info);
                        }
                        else
                        {
                            behaviour?.OnBehaviourPause(input, info);
                        }
                    }
                    if (inside)
                    {
                        behaviour?.PrepareFrame(input, info);
                        behaviour?.ProcessFrame(input, info, binding);
                    }
                }
                // This stub never sets the mixer's input weights, unlike Timeline, which sets each
                // clip input's weight as its clip becomes active or inactive.
                mixer.SetTime(time);
                mixer.Behaviour?.PrepareFrame(mixer, info);
                mixer.Behaviour?.ProcessFrame(mixer, info, binding);
            }
        }
    }

    /// <summary>The clip asset type a track holds.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TrackClipTypeAttribute : Attribute
    {
        public TrackClipTypeAttribute(Type clipClass)
        {
            inspectedType = clipClass;
        }

        public Type inspectedType { get; }
    }

    /// <summary>The colour a track shows in the editor.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TrackColorAttribute : Attribute
    {
        public TrackColorAttribute(float r, float g, float b)
        {
            color = new Color(r, g, b);
        }

        public Color color { get; }
    }
}
