// Stand-in for UnityEngine.Playables' PlayableDirector (engine, not rebuilt): builds its asset's graph on Play, advances the time by
// Time.deltaTime each frame and runs the root playable's behaviour; wraps, holds or stops at the end.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    /// <summary>Plays a playable asset (such as a timeline) on its object.</summary>
    public class PlayableDirector : Behaviour
    {
        [NonSerialized] PlayableGraph graph;
        [NonSerialized] Playable root;
        [NonSerialized] PlayState playState;
        [NonSerialized] double position;
        [NonSerialized] Dictionary<Object, Object> bindings = new Dictionary<Object, Object>();

        public event Action<PlayableDirector> played;

        public event Action<PlayableDirector> paused;

        public event Action<PlayableDirector> stopped;

        public PlayableAsset playableAsset { get; set; }

        public bool playOnAwake { get; set; } = true;

        public DirectorWrapMode extrapolationMode { get; set; }

        public double time
        {
            get => position;
            set => position = value;
        }

        public double duration => playableAsset != null ? playableAsset.duration : 0;

        public PlayState state => playState;

        /// <summary>
        /// Nothing in this stub ever adds to the bindings, so this gives null for every key. Unity
        /// instead returns whatever object was bound to the key with SetGenericBinding.
        /// </summary>
        public Object GetGenericBinding(Object key) => key != null && bindings.TryGetValue(key, out var value) ? value : null;

        /// <summary>Starts, or resumes from the current time.</summary>
        public void Play()
        {
            if (playableAsset == null)
            {
                return;
            }
            Build();
            if (playState == PlayState.Playing)
            {
                return;
            }
            playState = PlayState.Playing;
            root.Behaviour?.OnBehaviourPlay(root, new FrameData(0, 1));
            played?.Invoke(this);
        }

        public void Pause()
        {
            if (playState != PlayState.Playing)
            {
                return;
            }
            playState = PlayState.Paused;
            root.Behaviour?.OnBehaviourPause(root, new FrameData(0, 1));
            paused?.Invoke(this);
        }

        /// <summary>Ends playback: the graph is destroyed and the time goes back to zero.</summary>
        public void Stop()
        {
            if (!graph.IsValid())
            {
                return;
            }
            if (playState == PlayState.Playing)
            {
                playState = PlayState.Paused;
                root.Behaviour?.OnBehaviourPause(root, new FrameData(0, 1));
            }
            foreach (var p in graph.All())
            {
                p.Behaviour?.OnGraphStop(p);
            }
            graph.Destroy();
            position = 0;
            stopped?.Invoke(this);
        }

        void Build()
        {
            if (graph.IsValid())
            {
                return;
            }
            graph = PlayableGraph.Create(name);
            root = playableAsset.CreatePlayable(graph, gameObject);
            foreach (var p in graph.All())
            {
                p.Behaviour?.OnGraphStart(p);
            }
        }

        void Tick(float deltaTime)
        {
            if (!root.IsValid())
            {
                return;
            }
            root.SetTime(position);
            var info = new FrameData(deltaTime, 1);
            // Only the root playable's behaviour gets PrepareFrame and ProcessFrame here, with
            // null player data. Unity's director also walks the root's inputs and evaluates every
            // connected playable.
            root.Behaviour?.PrepareFrame(root, info);
            root.Behaviour?.ProcessFrame(root, info, null);
        }

        internal override void EngineUpdate()
        {
            if (playState != PlayState.Playing)
            {
                return;
            }
            position += Time.deltaTime;
            double end = duration;
            if (position >= end)
            {
                if (extrapolationMode == DirectorWrapMode.Loop && end > 0)
                {
                    position %= end;
                }
                else
                {
                    position = end;
                    if (extrapolationMode == DirectorWrapMode.None)
                    {
                        Tick(Time.deltaTime);
                        Stop();
                        return;
                    }
                }
            }
            Tick(Time.deltaTime);
        }

        internal override void OnEngineEnable()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        internal override void OnEngineDisable() => Stop();
    }
}
