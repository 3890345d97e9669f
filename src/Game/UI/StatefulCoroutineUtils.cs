/*
 * Waits until any one of several stateful coroutines reports completion, checking once per frame.
 * The extension overload starts that wait as a stateful coroutine on the given behaviour.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using MimeDex.Extensions;

namespace Game.UI
{
  public static class StatefulCoroutineUtils
  {
    public static IEnumerator WaitFirstComplete(params StatefulCoroutine[] routines)
    {
      while(!routines.Any(r => r.isComplete))
      {
        yield return 0;
      }
    }

    public static StatefulCoroutine WaitFirstComplete(this MonoBehaviour current, params StatefulCoroutine[] routines)
    {
      return current.StartStatefulCoroutine(WaitFirstComplete(routines));
    }

  }
}
