/*
 * Runs an action as an enumerator, in Unity coroutine style; Object here resolves to
 * UnityEngine.Object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Utilities
{
    public interface IAddressableCallable
    {
        IEnumerator Execute(IDictionary<string, Object> parameters = null);
    }
} 
