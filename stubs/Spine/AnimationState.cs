// Stand-in for the Spine runtime's AnimationState (outside code, not rebuilt): tracks play animations for their lengths; a finished non-looping animation raises Complete and leaves its track empty.
using System;
using System.Collections.Generic;

namespace Spine
{
    /// <summary>A callback about one track entry.</summary>
    public delegate void TrackEntryDelegate(TrackEntry trackEntry);

    /// <summary>One animation playing, or queued, on a track.</summary>
    public class TrackEntry
    {
        public Animation Animation { get; internal set; }

        public int TrackIndex { get; internal set; }

        public bool Loop { get; set; }

        /// <summary>Seconds before it starts (queued: on the previous entry's time line).</summary>
        public float Delay { get; set; }

        public float TrackTime { get; set; }

        public float TimeScale { get; set; } = 1;

        public TrackEntry Next { get; internal set; }

        internal bool completed;

        public event TrackEntryDelegate Start, Complete, End;

        internal void Raise(int kind) => (kind == 0 ? Start : kind == 1 ? Complete : End)?.Invoke(this);
    }

    /// <summary>Plays animations on numbered tracks as time advances.</summary>
    public class AnimationState
    {
        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        /// <summary>
        /// This stub takes the SkeletonData and keeps it as Data. Spine's AnimationState takes an
        /// AnimationStateData instead, which also holds the mix durations used for crossfades
        /// between animations.
        /// </summary>
        public AnimationState(SkeletonData data)
        {
            Data = data;
        }

        public SkeletonData Data { get; }

        public float TimeScale { get; set; } = 1;

        public event TrackEntryDelegate Start, Complete, End;

        void Raise(TrackEntry entry, int kind)
        {
            entry.Raise(kind);
            (kind == 0 ? Start : kind == 1 ? Complete : End)?.Invoke(entry);
        }

        static TrackEntry NewEntry(int trackIndex, Animation animation, bool loop)
        {
            if (animation == null)
            {
                throw new ArgumentNullException(nameof(animation));
            }
            return new TrackEntry { Animation = animation, TrackIndex = trackIndex, Loop = loop };
        }

        public TrackEntry GetCurrent(int trackIndex) => trackIndex < tracks.Count ? tracks[trackIndex] : null;

        void SetCurrent(int trackIndex, TrackEntry entry)
        {
            while (tracks.Count <= trackIndex)
            {
                tracks.Add(null);
            }
            tracks[trackIndex] = entry;
            if (entry != null)
            {
                Raise(entry, 0);
            }
        }

        /// <summary>Queues after the track's last entry; a delay of zero or less starts it when that entry ends.</summary>
        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            var entry = NewEntry(trackIndex, animation, loop);
            var last = GetCurrent(trackIndex);
            if (last == null)
            {
                entry.Delay = delay;
                SetCurrent(trackIndex, entry);
                return entry;
            }
            while (last.Next != null)
            {
                last = last.Next;
            }
            last.Next = entry;
            if (delay <= 0)
            {
                float duration = last.Animation.Duration;
                // Spine also subtracts the mix duration between the previous animation and this
                // one from the delay, so the two overlap by the crossfade. This stub has no mixing
                // and never does that.
                delay += duration == 0 ? last.TrackTime : last.Loop ? duration * (1 + (int)(last.TrackTime / duration)) : Math.Max(duration, last.TrackTime);
            }
            entry.Delay = delay;
            return entry;
        }

        /// <summary>Advances every track by delta seconds (times the state's and each entry's time scale).</summary>
        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                var entry = tracks[i];
                if (entry == null)
                {
                    continue;
                }
                float step = delta * TimeScale * entry.TimeScale;
                if (entry.Delay > 0)
                {
                    entry.Delay -= step;
                    if (entry.Delay > 0)
                    {
                        continue;
                    }
                    step = -entry.Delay;
                    entry.Delay = 0;
                }
                float before = entry.TrackTime;
                entry.TrackTime += step;
                float duration = entry.Animation.Duration;
                if (entry.Loop ? duration <= 0 || (int)(entry.TrackTime / duration) > (int)(before / duration) : !entry.completed && entry.TrackTime >= duration)
                {
                    entry.completed = true;
                    Raise(entry, 1);
                }
                var next = entry.Next;
                if (tracks[i] != entry)
                {
                    continue;
                }
                if (next != null && entry.TrackTime >= next.Delay)
                {
                    next.TrackTime = entry.TrackTime - next.Delay;
                    next.Delay = 0;
                    tracks[i] = null;
                    Raise(entry, 2);
                    SetCurrent(i, next);
                }
                else if (next == null && !entry.Loop && entry.TrackTime >= duration)
                {
                    // Here a finished non-looping entry with nothing queued is cleared and gets
                    // End. In Spine, the entry stays current and holds its last pose until it is
                    // cleared or replaced.
                    tracks[i] = null;
                    Raise(entry, 2);
                }
            }
        }
    }
}
