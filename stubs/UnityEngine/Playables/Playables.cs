// Stand-in for UnityEngine.Playables' graph types (engine, not rebuilt): a graph of playables, each with an optional script
// behaviour, its inputs and local time; PlayableDirector drives them frame by frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    /// <summary>Whether a director or playable is playing.</summary>
    public enum PlayState
    {
        Paused,
        Playing
    }

    /// <summary>What a director does when its time passes the end.</summary>
    public enum DirectorWrapMode
    {
        Hold,
        Loop,
        None
    }

    /// <summary>What a frame passes to the behaviours.</summary>
    public struct FrameData
    {
        /// <summary>
        /// This stub's FrameData carries only a delta time and a weight. Unity's also reports
        /// values such as the frame id, the evaluation type, the effective weight and speed, and
        /// whether the time looped or was held.
        /// </summary>
        internal FrameData(float deltaTime, float weight)
        {
            this.deltaTime = deltaTime;
            this.weight = weight;
        }

        public float deltaTime { get; }

        public float weight { get; }
    }

    internal sealed class PlayableNode
    {
        public GraphData graph;
        public PlayableBehaviour behaviour;
        public readonly List<Playable> inputs = new List<Playable>();
        public double time;
    }

    internal sealed class GraphData
    {
        public readonly List<PlayableNode> nodes = new List<PlayableNode>();
        public bool destroyed;
    }

    /// <summary>A node of a playable graph.</summary>
    public struct Playable
    {
        internal readonly PlayableNode node;

        internal Playable(PlayableNode node)
        {
            this.node = node;
        }

        public static Playable Null => default;

        public static Playable Create(PlayableGraph graph, int inputCount = 0) => graph.Add(null, inputCount);

        public bool IsValid() => node != null && !node.graph.destroyed;

        public int GetInputCount() => node?.inputs.Count ?? 0;

        public Playable GetInput(int inputIndex) => inputIndex >= 0 && inputIndex < GetInputCount() ? node.inputs[inputIndex] : Null;

        public double GetTime() => node?.time ?? 0;

        internal void SetTime(double value) => node.time = value;

        internal void Connect(int inputIndex, Playable input)
        {
            while (node.inputs.Count <= inputIndex)
            {
                node.inputs.Add(Null);
            }
            node.inputs[inputIndex] = input;
        }

        internal PlayableBehaviour Behaviour => node?.behaviour;
    }

    /// <summary>A playable whose work a script behaviour does.</summary>
    public struct ScriptPlayable<T> where T : PlayableBehaviour, new()
    {
        readonly PlayableNode node;

        ScriptPlayable(PlayableNode node)
        {
            this.node = node;
        }

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0) => new ScriptPlayable<T>(graph.Add(new T(), inputCount).node);

        public T GetBehaviour() => node?.behaviour as T;

        public static implicit operator Playable(ScriptPlayable<T> playable) => new Playable(playable.node);

        public static explicit operator ScriptPlayable<T>(Playable playable)
        {
            if (playable.node != null && !(playable.node.behaviour is T))
            {
                throw new InvalidCastException($"Can't cast the playable to ScriptPlayable<{typeof(T).Name}>.");
            }
            return new ScriptPlayable<T>(playable.node);
        }
    }

    /// <summary>A set of connected playables.</summary>
    public struct PlayableGraph
    {
        internal readonly GraphData data;

        internal PlayableGraph(GraphData data)
        {
            this.data = data;
        }

        public static PlayableGraph Create() => new PlayableGraph(new GraphData());

        /// <summary>
        /// The name is ignored in this stub, whereas Unity gives the created graph that name.
        /// </summary>
        public static PlayableGraph Create(string name) => Create();

        public bool IsValid() => data != null && !data.destroyed;

        /// <summary>Ends the graph: every behaviour gets OnPlayableDestroy.</summary>
        public void Destroy()
        {
            if (!IsValid())
            {
                return;
            }
            foreach (var node in data.nodes.ToArray())
            {
                node.behaviour?.OnPlayableDestroy(new Playable(node));
            }
            data.destroyed = true;
        }

        internal Playable Add(PlayableBehaviour behaviour, int inputCount)
        {
            var node = new PlayableNode { graph = data, behaviour = behaviour };
            var playable = new Playable(node);
            for (int i = 0; i < inputCount; i++)
            {
                node.inputs.Add(Playable.Null);
            }
            data.nodes.Add(node);
            behaviour?.OnPlayableCreate(playable);
            return playable;
        }

        internal IEnumerable<Playable> All()
        {
            foreach (var node in data.nodes.ToArray())
            {
                yield return new Playable(node);
            }
        }
    }

    /// <summary>Base of the scripts that playables run.</summary>
    public abstract class PlayableBehaviour
    {
        public virtual void OnGraphStart(Playable playable)
        {
        }

        public virtual void OnGraphStop(Playable playable)
        {
        }

        public virtual void OnPlayableCreate(Playable playable)
        {
        }

        public virtual void OnPlayableDestroy(Playable playable)
        {
        }

        public virtual void OnBehaviourPlay(Playable playable, FrameData info)
        {
        }

        public virtual void OnBehaviourPause(Playable playable, FrameData info)
        {
        }

        public virtual void PrepareFrame(Playable playable, FrameData info)
        {
        }

        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
        }
    }

    /// <summary>An asset that makes playables.</summary>
    public interface IPlayableAsset
    {
        double duration { get; }

        Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }

    /// <summary>Base of the assets that make playables.</summary>
    public abstract class PlayableAsset : ScriptableObject, IPlayableAsset
    {
        public virtual double duration => double.PositiveInfinity;

        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }
}
