using UnityEngine;

namespace Game.Audio
{
    /// <summary>
    /// A music asset: its clip, volume and optional loop range, played by a MusicPlayer.
    /// </summary>
    public class MusicTrack : ScriptableObject, IMusicTrack
    {
        [SerializeField] protected AudioClip audioFile;
        [Range(0.0f, 1.0f)]
        [SerializeField] protected float volume = 1.0f;
        [SerializeField] protected bool hasLoop;
        [SerializeField] protected double loopStart;
        [SerializeField] protected double loopEnd;

        public AudioClip AudioFile => audioFile;
        public float Volume => volume;
        public bool HasLoop => hasLoop;
        public double LoopStart => loopStart;
        public double LoopEnd => loopEnd;
        public double Duration => audioFile != null ? audioFile.length : 0.0;
    }
}
