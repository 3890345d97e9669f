/*
 * Contract for anything that exposes a single AudioClip through its Sample property.
 */
using UnityEngine;

public interface ISampledSound
{
    AudioClip Sample { get; }
}
