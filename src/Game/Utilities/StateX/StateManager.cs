using System;
using System.Collections.Generic;

namespace Game.Utilities.StateX
{
    /// <summary>
    ///     Global singleton to manage application state, works as a warehouse for <see cref="BaseService">services</see>
    ///     Can be used to store a data structure that is critical to the app operation. 
    ///     Automatic disposals also can be tied to the data structure, which is covered under the <see cref="BaseService"/> class
    /// </summary>
    public static class StateManager
    {
        /// <summary>
        ///     Warehouse class that stores a data structure with a dictionary
        /// </summary>
        private static readonly Dictionary<Type, BaseService> Data = new Dictionary<Type, BaseService>();

        /// <summary>
        ///     Creates a data structure and puts it within a storage dictionary to be accessed later.
        ///     Available throughout the app, even outside of the initial setup
        ///     Resolves only once per whole app state, will return existing object later on if Put will be called again for some reason
        /// </summary>
        /// <typeparam name="T">Type of the service to retrieve</typeparam>
        /// <returns>A service for further manipulations</returns>
        public static T Put<T>() where T : BaseService
        {
            // Created on first request with a parameterless constructor and reused afterwards, one
            // instance per concrete type.
            if (!Data.ContainsKey(typeof(T)))
            {
                Data[typeof(T)] = Activator.CreateInstance<T>();
            }

            return Data[typeof(T)] as T;
        }

        /// <summary>
        ///     Frees up app state by destroying a service
        /// </summary>
        /// <typeparam name="T">Type of the service to free</typeparam>
        public static void Free<T>() where T : BaseService
        {
            // Freeing a type that is not stored does nothing.
            if (!Data.ContainsKey(typeof(T)))
            {
                return;
            }
            
            Data[typeof(T)].Dispose();
            Data.Remove(typeof(T));
        }

        /// <summary>
        ///     Clears all data from the store, essentially emptying it.
        /// 
        ///     Do NOT Use it for level transitions, instead freeing individual services you don't need, or not touching them at all.
        ///     Can be useful for complete wipe of a global game state after potential global application restart. You should do it when you are not preserved anything important.
        /// </summary>
        public static void Clear()
        {
            // Removes the services without disposing them; their subscriptions stay alive until
            // they are finalized.
            Data.Clear();
        }
    }
}
