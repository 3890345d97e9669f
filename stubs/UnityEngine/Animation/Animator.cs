// Stand-in for UnityEngine's Animator (engine, not rebuilt): parameters by name or hash, and a plain state per layer that Play starts
// and that runs for its clip's length (zero without art) at Time.deltaTime × speed; no transitions, triggers stay set until reset.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Animator
    {
        sealed class LayerState
        {
            public int hash;
            public float time;
        }

        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        static readonly Dictionary<int, int> fullToShort = new Dictionary<int, int>();
        [NonSerialized] Dictionary<int, double> values = new Dictionary<int, double>();
        [NonSerialized] Dictionary<int, AnimatorControllerParameter> created = new Dictionary<int, AnimatorControllerParameter>();
        [NonSerialized] Dictionary<int, LayerState> layers = new Dictionary<int, LayerState>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public float speed { get; set; } = 1f;

        public bool keepAnimatorControllerStateOnDisable { get; set; }

        /// <summary>A stable hash of a state or parameter name.</summary>
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name ?? "")
            {
                h = (h ^ c) * 16777619;
            }
            names[(int)h] = name;
            return (int)h;
        }

        #region Parameters

        public AnimatorControllerParameter[] parameters
            => (runtimeAnimatorController?.parameters ?? new AnimatorControllerParameter[0]).Concat(created.Values).ToArray();

        AnimatorControllerParameter Find(int hash)
            => created.TryGetValue(hash, out var p) ? p : runtimeAnimatorController?.parameters?.FirstOrDefault(x => x.nameHash == hash);

        void Set(int hash, AnimatorControllerParameterType type, double value)
        {
            // An unknown name is added here as a new parameter of the setter's type, unlike Unity,
            // which only logs a warning and leaves the controller without it.
            if (Find(hash) == null)
            {
                names.TryGetValue(hash, out var name);
                created[hash] = new AnimatorControllerParameter { name = name, type = type };
            }
            values[hash] = value;
        }

        double Get(int hash)
        {
            if (values.TryGetValue(hash, out var v))
            {
                return v;
            }
            var p = Find(hash);
            if (p == null)
            {
                return 0;
            }
            switch (p.type)
            {
                case AnimatorControllerParameterType.Float:
                    return p.defaultFloat;
                case AnimatorControllerParameterType.Int:
                    return p.defaultInt;
                case AnimatorControllerParameterType.Bool:
                    return p.defaultBool ? 1 : 0;
                default:
                    return 0;
            }
        }

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);

        public void SetFloat(int id, float value) => Set(id, AnimatorControllerParameterType.Float, value);

        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);

        public void SetInteger(int id, int value) => Set(id, AnimatorControllerParameterType.Int, value);

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);

        public void SetBool(int id, bool value) => Set(id, AnimatorControllerParameterType.Bool, value ? 1 : 0);

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));

        public void SetTrigger(int id) => Set(id, AnimatorControllerParameterType.Trigger, 1);

        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));

        public void ResetTrigger(int id) => Set(id, AnimatorControllerParameterType.Trigger, 0);

        public int GetInteger(string name) => GetInteger(StringToHash(name));

        public int GetInteger(int id) => (int)Get(id);

        public bool GetBool(string name) => GetBool(StringToHash(name));

        public bool GetBool(int id) => Get(id) != 0;

        #endregion

        #region States

        LayerState Layer(int layer)
        {
            // A layer of -1 or below goes to layer 0 in this stub, unlike Unity, where -1 makes
            // Play look for the first layer holding the state.
            layer = Math.Max(0, layer);
            if (!layers.TryGetValue(layer, out var state))
            {
                state = new LayerState();
                string entry = layer == 0 ? runtimeAnimatorController?.defaultState : null;
                state.hash = string.IsNullOrEmpty(entry) ? 0 : StringToHash(entry);
                layers[layer] = state;
            }
            return state;
        }

        AnimationClip Clip(int hash)
            => names.TryGetValue(hash, out var name) ? runtimeAnimatorController?.animationClips?.FirstOrDefault(c => c != null && c.name == name) : null;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
            => Play(StringToHash(stateName), layer, normalizedTime);

        /// <summary>Starts a state (by short or full path hash); a negative infinite time keeps a state already playing.</summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (fullToShort.TryGetValue(stateNameHash, out var shortHash))
            {
                stateNameHash = shortHash;
            }
            var state = Layer(layer);
            bool keep = float.IsNegativeInfinity(normalizedTime);
            if (state.hash == stateNameHash && keep)
            {
                return;
            }
            state.hash = stateNameHash;
            state.time = keep ? 0 : normalizedTime * (Clip(stateNameHash)?.length ?? 0);
        }

        /// <summary>
        /// The transition duration is ignored and the state starts at once as with Play, unlike
        /// Unity, which blends from the old state over that time.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
            => Play(stateName, layer, normalizedTimeOffset);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var state = Layer(layerIndex);
            var clip = Clip(state.hash);
            float length = clip?.length ?? 0;
            names.TryGetValue(state.hash, out var name);
            // Layers past the base are named "Layer N" here when the full path hash is built,
            // unlike Unity, which uses the layer's own name from the controller.
            int full = state.hash == 0 ? 0 : StringToHash((layerIndex == 0 ? "Base Layer." : "Layer " + layerIndex + ".") + name);
            fullToShort[full] = state.hash;
            return new AnimatorStateInfo(state.hash, full, length > 0 ? state.time / length : 1f, length, clip != null && clip.isLooping);
        }

        /// <summary>
        /// Always false in this stub, since states switch without transitions, unlike Unity, which
        /// reports true while a transition runs.
        /// </summary>
        public bool IsInTransition(int layerIndex) => false;

        /// <summary>Puts back the default state and the parameters' defaults.</summary>
        public void Rebind()
        {
            values.Clear();
            layers.Clear();
        }

        /// <summary>Advances the states by the given time (scaled by speed).</summary>
        public void Update(float deltaTime)
        {
            foreach (var state in layers.Values)
            {
                state.time += deltaTime * speed;
            }
        }

        internal override void EngineUpdate()
        {
            Layer(0);
            Update(Time.deltaTime);
        }

        internal override void OnEngineDisable()
        {
            if (!keepAnimatorControllerStateOnDisable)
            {
                Rebind();
            }
        }

        #endregion
    }

    /// <summary>The state an animator layer is in.</summary>
    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(int shortHash, int fullHash, float normalized, float clipLength, bool looping)
        {
            shortNameHash = shortHash;
            fullPathHash = fullHash;
            normalizedTime = normalized;
            length = clipLength;
            loop = looping;
        }

        public int shortNameHash { get; }

        public int fullPathHash { get; }

        public float normalizedTime { get; }

        public float length { get; }

        public bool loop { get; }

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == shortNameHash || hash == fullPathHash;
        }
    }

    /// <summary>The kinds of animator parameter.</summary>
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    /// <summary>A parameter an animator controller declares.</summary>
    public class AnimatorControllerParameter
    {
        public string name { get; set; }

        public int nameHash => Animator.StringToHash(name);

        public AnimatorControllerParameterType type { get; set; }

        public float defaultFloat { get; set; }

        public int defaultInt { get; set; }

        public bool defaultBool { get; set; }
    }
}
