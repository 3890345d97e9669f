using DG.Tweening;
using UnityEngine;

namespace Game.Audio
{
    /// <summary>
    /// A sound started by the SFXPlayer; Source is null once it has gone back to the pool.
    /// </summary>
    public class SFX
    {
        public AudioClip Clip;
        public AudioSource Source;

        public void FadeTo(float volume, float time)
        {
            if (Source != null) Source.DOFade(volume, time);
        }

        public void Stop()
        {
            if (Source != null) Source.Stop();
        }
    }
}
