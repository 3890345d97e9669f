/*
 * Holds a coroutine that scans every XMLInterpreter in the scene and logs once for the first one
 * closer than one world unit, then stops.
 */
using System.Collections;
using UnityEngine;

namespace Game.Gameplay
{
    public class MotherForestInteraction : MonoBehaviour
    {
        private IEnumerator SearchNearForestInteractions()
        {
            foreach (var i in XMLInterpreter.FindObjectsOfType<XMLInterpreter>())
            {
                // A squared distance below 1 means a distance below 1 unit, with no square root
                // needed.
                if ((i.transform.position - this.transform.position).sqrMagnitude < 1)
                {
                    Debug.Log("CANDIDATE!");
                    yield break;
                }
            }
            yield return 0;
        }
    }
}
