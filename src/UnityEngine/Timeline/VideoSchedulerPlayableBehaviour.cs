/*
 * Acts as the mixer behaviour for a video track. Every frame it walks the track's clips in order
 * alongside the playable's inputs. Using the director's time, it tells each clip's
 * VideoPlayableBehaviour either to stop or to prepare. VideoScriptPlayableTrack assigns director
 * and clips when it builds the mixer, and ProcessFrame does nothing while clips is null.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public sealed class VideoSchedulerPlayableBehaviour : PlayableBehaviour
    {
        IEnumerable<TimelineClip> m_Clips;

        PlayableDirector m_Director;

        internal PlayableDirector director { get { return m_Director; } set { m_Director = value; } }
        internal IEnumerable<TimelineClip> clips { get { return m_Clips; } set { m_Clips = value; } }

        public override void ProcessFrame(Playable playable, FrameData info, System.Object playerData)
        {
            if (m_Clips == null)
                return;

            // The counter i pairs the n-th clip with the n-th input, so clip order must match
            // input order.
            int i = 0;
            foreach (TimelineClip clip in m_Clips)
            {
                var inputPlayable = (ScriptPlayable<VideoPlayableBehaviour>)playable.GetInput(i);
                VideoPlayableBehaviour videoPlayableBehaviour = inputPlayable.GetBehaviour();
                if (videoPlayableBehaviour != null)
                {
                    // A negative preloadTime is treated as 0.
                    double preload = Math.Max(0, videoPlayableBehaviour.preloadTime);
                    // Outside the window from start minus preload to start plus duration, the
                    // video is stopped. For example, with start 10, duration 5 and preload 2: time
                    // 8 stops, time 9 prepares, and time 15 stops.
                    if (m_Director.time >= (clip.start + clip.duration) ||
                        m_Director.time <= (clip.start - preload))
                    {
                        videoPlayableBehaviour.StopVideo();
                    }
                    else if (m_Director.time > (clip.start - preload))
                    {
                        videoPlayableBehaviour.PrepareVideo();
                    }
                }
                ++i;
            }
        }
    }
}
