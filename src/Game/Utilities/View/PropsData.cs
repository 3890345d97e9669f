/*
 * An observable map from strings to objects used as view props, with support for computed entries.
 * A computed entry is a function of the map that is evaluated once when it is set and again on a
 * chosen trigger: every frame through PropsUpdater, on a game state change, or on any GameEventBus
 * event. Re-evaluation writes back only when the result differs. Each trigger source is subscribed
 * at most once per instance, on the first computed entry that uses it, and is unsubscribed in the
 * finalizer.
 */
using System;
using System.Collections.Generic;

namespace Game.Utilities.View
{
    public class PropsData : MimeDex.Extensions.ObservableDictionary<string, object>
    {
        public enum UpdateTypes
        {
            EveryFrame,
            GameState,
            GameEventBus
        }

        /// <summary>
        /// Each instance holds exactly one typed function, chosen by the constructor used, together
        /// with the trigger it is re-evaluated on.
        /// </summary>
        public class ComputedFunc
        {
            private readonly Func<PropsData, int> FuncInt;
            private readonly Func<PropsData, float> FuncFloat;
            private readonly Func<PropsData, bool> FuncBool;

            public UpdateTypes Type { get; private set; }

            public ComputedFunc(UpdateTypes type, Func<PropsData, int> func)
            {
                FuncInt = func;
                Type = type;
            }

            public ComputedFunc(UpdateTypes type, Func<PropsData, float> func)
            {
                FuncFloat = func;
                Type = type;
            }

            public ComputedFunc(UpdateTypes type, Func<PropsData, bool> func)
            {
                FuncBool = func;
                Type = type;
            }

            /// <summary>
            /// The functions are checked in the order bool, float, int, and only the one that is
            /// set runs. The old value comes from Get, so an absent key reads as false or 0.
            /// Example: a bool function returns true while false is stored, so true is written; if
            /// it returns false again, nothing is written.
            /// </summary>
            public void CheckDifference(PropsData data, string key)
            {
                if (FuncBool is object)
                {
                    bool oldValue = data.Get<bool>(key);
                    bool newValue = FuncBool(data);
                    if (!oldValue.Equals(newValue)) data[key] = newValue;
                }
                else if (FuncFloat is object)
                {
                    float oldValue = data.Get<float>(key);
                    float newValue = FuncFloat(data);
                    if (!oldValue.Equals(newValue)) data[key] = newValue;
                }
                else if (FuncInt is object)
                {
                    int oldValue = data.Get<int>(key);
                    int newValue = FuncInt(data);
                    if (!oldValue.Equals(newValue)) data[key] = newValue;
                }
            }
        }

        /// <summary>
        /// Maps each computed key to its function; setting the same key again replaces the entry.
        /// </summary>
        private readonly Dictionary<string, ComputedFunc> computed;
        /// <summary>
        /// These flags guard against subscribing the same handler twice and tell UnregisterEvents
        /// what to detach.
        /// </summary>
        private bool isRegisteredToUpdate = false;
        private bool isRegisteredToGameState = false;
        private bool isRegisteredToGameEventBus = false;

        public PropsData() : base(new Dictionary<string, object>())
        {
            computed = new Dictionary<string, ComputedFunc>();
        }

        ~PropsData()
        {
            UnregisterEvents();
        }

        private void RegisterUpdate(UpdateTypes updateType)
        {
            switch (updateType)
            {
                case UpdateTypes.EveryFrame:
                    if (!isRegisteredToUpdate)
                    {
                        isRegisteredToUpdate = true;
                        PropsUpdater.OnUpdate += Update;
                    }
                    break;
                case UpdateTypes.GameState:
                    if (!isRegisteredToGameState)
                    {
                        isRegisteredToGameState = true;
                        MimeDex.EventSystem.GameStateHandler.StateChanged += StateChanged;
                    }
                    break;
                case UpdateTypes.GameEventBus:
                    if (!isRegisteredToGameEventBus)
                    {
                        isRegisteredToGameEventBus = true;
                        GameEventBus.OnEvent += OnGameEvent;
                    }
                    break;
            }
        }

        private void UnregisterEvents()
        {
            if (isRegisteredToUpdate) PropsUpdater.OnUpdate -= Update;
            if (isRegisteredToGameState) MimeDex.EventSystem.GameStateHandler.StateChanged -= StateChanged;
            if (isRegisteredToGameEventBus) GameEventBus.OnEvent -= OnGameEvent;
        }

        public void Set<T>(string key, T value)
        {
            base[key] = value;
        }

        /// <summary>
        /// An absent key yields default(T). A present value is cast, so its stored type must match
        /// T: for example, an int stored and read as float throws InvalidCastException.
        /// </summary>
        public T Get<T>(string key)
        {
            if (!ContainsKey(key)) return default(T);
            return (T)base[key];
        }

        /// <summary>
        /// Evaluates the function immediately so the key has a value at once, then makes sure its
        /// trigger is subscribed. Example: with "a" = 2, SetComputed("b", p =&gt;
        /// p.Get&lt;int&gt;("a") + 1) stores 3 and rechecks it every frame.
        /// </summary>
        public void SetComputed(string key, Func<PropsData, int> func, UpdateTypes updateType = UpdateTypes.EveryFrame)
        {
            computed[key] = new ComputedFunc(updateType, func);
            base[key] = func(this);
            RegisterUpdate(updateType);
        }

        public void SetComputed(string key, Func<PropsData, bool> func, UpdateTypes updateType = UpdateTypes.EveryFrame)
        {
            computed[key] = new ComputedFunc(updateType, func);
            base[key] = func(this);
            RegisterUpdate(updateType);
        }

        public void SetComputed(string key, Func<PropsData, float> func, UpdateTypes updateType = UpdateTypes.EveryFrame)
        {
            computed[key] = new ComputedFunc(updateType, func);
            base[key] = func(this);
            RegisterUpdate(updateType);
        }

        #region Register events
        private void StateChanged(MimeDex.EventSystem.GAMESTATES value, MimeDex.EventSystem.GAMESTATES oldValue)
        {
            PerformUpdateCheck(UpdateTypes.GameState);
        }

        private void OnGameEvent(GameEventBus.EventNames eventName, Params data)
        {
            PerformUpdateCheck(UpdateTypes.GameEventBus);
        }

        private void Update()
        {
            PerformUpdateCheck(UpdateTypes.EveryFrame);
        }
        #endregion

        /// <summary>
        /// Rechecks every computed entry whose trigger matches. The writes go to the props and not
        /// to computed, so the loop stays valid.
        /// </summary>
        private void PerformUpdateCheck(UpdateTypes type)
        {
            foreach (var pair in computed)
            {
                if (pair.Value.Type == type) pair.Value.CheckDifference(this, pair.Key);
            }
        }
    }
}
