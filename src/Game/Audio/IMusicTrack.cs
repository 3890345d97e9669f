/*
 * Describes a music track: its clip, its volume, and an optional loop window with start, end and
 * duration values.
 */
using UnityEngine;

namespace Game.Audio
{
    public interface IMusicTrack
    {
        AudioClip AudioFile { get; }
        float Volume { get; }
        bool HasLoop { get; }
        double LoopStart { get; }
        double LoopEnd { get; }
        double Duration { get; }
    }
}
