/*
 * Chooses whether an audio source routes to sound effects or to music.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Game.Utilities
{
    public enum AudioSourceOutputType
    {
        SFX,
        Music,
    }
}
