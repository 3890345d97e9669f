/*
 * Contract that returns the Sprite frame to show for a given time value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MimeDex.Extensions
{
    public interface IAnimable
    {
        Sprite GetFrame(float time);
    }
}
