/*
 * Sound effect commands: the footstep toggles are 0 and 1, FadeOut is 100 and FadeIn is 101.
 */
using MimeDex.EventSystem;
using UnityEngine;
using UnityEngine.Audio;

namespace MimeDex.EventSystem
{
    public enum SFXControls
    {
        FootstepsOff,
        FootstepsOn,
        FadeOut = 100,
        FadeIn
    }
}
