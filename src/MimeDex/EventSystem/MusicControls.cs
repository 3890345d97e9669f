/*
 * Music control commands: Play to Mute take the values 0 to 3, and FadeTo, FadeIn and PitchTo take
 * 100 to 102.
 */
using MimeDex.EventSystem;
using UnityEngine;
using UnityEngine.Audio;

namespace MimeDex.EventSystem
{
    public enum MusicControls
    {
        Play,
        Pause,
        Stop,
        Mute,
        FadeTo = 100,
        FadeIn,
        PitchTo
    }
}
