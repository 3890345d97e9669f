/*
 * Serializable UnityEvent with an int argument, so such callbacks can be wired up in the
 * inspector.
 */
using System;
using UnityEngine.Events;

namespace Game.UI
{
    [Serializable]
    public class IntUnityEvent : UnityEvent<int> {}
}
