/*
 * Holds the timed data that goes with a video clip as a Unity asset: sound effects, per-language
 * subtitle sets, per-language voice-over sets and a video volume. Each timed entry carries a
 * timestamp in seconds of video time. The controller sorts the entries by timestamp itself, so
 * their order in the asset does not matter. The two lookup methods pick the entry whose language
 * matches a code and otherwise fall back to the first entry, returning null only when the array is
 * empty.
 */
using System;
using System.Linq;
using UnityEngine;
using I2.Loc;
using Game.Utilities;
using Game.Utilities.Localization;

namespace Game.Video
{
	[CreateAssetMenu(fileName = "VideoConfiguration", menuName = "Video/Video Configuration")]
	public class AddressableVideoConfiguration : ScriptableObject
    {
		[SerializeField]
		protected SoundEffect[] soundEffects;

        /// <summary>
        /// Still serialized but hidden and marked obsolete; playback reads localizedSubtitles
        /// through GetLocalizedSubtitlesOrDefault instead.
        /// </summary>
        [HideInInspector, Obsolete]
        [SerializeField]
        protected Subtitle[] subtitles;
        
        [SerializeField]
        protected LocalizedSubtitle[] localizedSubtitles;

		[SerializeField]
		protected VoiceOver[] voiceOvers;

		/// <summary>
		/// The controller copies this onto the video's AudioSource volume when this asset is passed
		/// in as a parameter.
		/// </summary>
		[SerializeField, Range(0f, 1f)]
		protected float videoVolume = 1f;

		public SoundEffect[] SoundEffects => soundEffects;

        [Obsolete]
        public Subtitle[] Subtitles => subtitles;
		
		public VoiceOver[] VoiceOvers => voiceOvers;
		
		public float VideoVolume => videoVolume;

        public LocalizedSubtitle GetLocalizedSubtitlesOrDefault(string language)
        {
            if (localizedSubtitles.Length == 0)
            {
                return null;
            }

            // Example: with entries for "en" and "fr", a request for "de" finds no match and
            // returns the "en" entry because it comes first. A null language also falls back,
            // unless some entry's language is itself null.
            return localizedSubtitles.FirstOrDefault(e => e.Language == language) ?? localizedSubtitles[0];
        }

        public VoiceOver GetLocalizedVoiceOverOrDefault(string language)
        {
            if (VoiceOvers.Length == 0)
            {
                return null;
            }

            return VoiceOvers.FirstOrDefault(e => e.Language == language) ?? VoiceOvers[0];
        }

        [Serializable]
        public class Subtitle
        {
            [SerializeField]
            protected float timestamp;

            [SerializeField]
            protected float duration;

			[TermsEditor(termPrefix: "$Cutscene")]
            [SerializeField]
            protected LocalizedString text;

            public float Timestamp => timestamp;

            /// <summary>
            /// End time in seconds: a subtitle at 12 with a duration of 3 is cleared once video
            /// time reaches 15.
            /// </summary>
            public float TimestampEnd => timestamp + duration;

            public float Duration => duration;

            public LocalizedString Text => text;
        }

        [Serializable]
        public class LocalizedSubtitle
        {
            [SerializeField]
            protected string language;

            [SerializeField]
            protected Subtitle[] subtitles;

            public Subtitle[] Subtitles => subtitles;

            public string Language => language;
        }
		
		[Serializable]
		public class SoundEffect
		{
			[SerializeField]
			protected float timestamp;

			[SerializeField]
			protected AudioClip clip;

			public float Timestamp => timestamp;

			public AudioClip Clip => clip;
		}
		
		[Serializable]
		public class LocalizedAudio
		{
			[SerializeField]
			protected AudioClip clip;
			
			[SerializeField, Range(0f, 1f)]
			protected float volume = 1f;
			
			[SerializeField]
			protected float timestamp;

			public AudioClip Clip => clip;
			
			public float Volume => volume;
			
			public float Timestamp => timestamp;
		}
		
		[Serializable]
		public class VoiceOver
		{
			[SerializeField]
			protected string language;

			[SerializeField]
			protected LocalizedAudio[] localizedAudio;

			public LocalizedAudio[] LocalizedAudio => localizedAudio;

			public string Language => language;
		}
    }
}
