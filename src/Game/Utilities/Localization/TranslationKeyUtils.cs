/*
 * Parses, formats and allocates localization keys of the form
 * C<day>/Q<quest>/S<scene>/T<text>-<offset>-<type>-<map>-<object>[-<speaker>]. The numeric parts
 * are held in the range-checked wrappers I00, I000 and I0000, so every constructor or setter given
 * an out-of-range value throws ArgumentException. FromString and ToString convert between the
 * string and the struct. Next, Prev and the PickNext/PickPrevious helpers take a list of existing
 * key strings, keep those with the same day/quest/scene prefix and sort them, then use
 * GetCandidateBetween to find a free text/offset position between neighbours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Utilities;
using JetBrains.Annotations;
using Debug = UnityEngine.Debug;

namespace Game.Utilities.Localization
{
    /// <summary>
    /// Thrown by GetCandidateBetween when the lower key sorts after the upper key.
    /// </summary>
    public class OrderException : Exception
    {
        public OrderException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Thrown when two keys differ in day or quest, or are identical, so no key can be placed
    /// between them.
    /// </summary>
    public class UnresolvableConflict : Exception
    {
        public UnresolvableConflict(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Thrown when no free position remains, for example between the adjacent offsets 10 and 11.
    /// </summary>
    public class OutOfRange : Exception
    {
        public OutOfRange(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Holds an int in 0..99. The constructor stores the value and then validates it, so bad input
    /// throws ArgumentException. A default-initialized struct skips the check and holds 0.
    /// </summary>
    public struct I00
    {
        public I00(int value)
        {
            this.value = value;
            if (value < 0 || value > 99) throw new ArgumentException($"Invalid `value` 0 <= {value} <= 99");
        }

        public static implicit operator int(I00 d)
        {
            return d.value;
        }

        /// <summary>
        /// This conversion is explicit because it can throw; the TranslationKey setters use it to
        /// enforce the range.
        /// </summary>
        public static explicit operator I00(int b)
        {
            return new I00(b);
        }
        public int value { get; private set; }
        public override string ToString() => $"{value}";
    }

    /// <summary>
    /// Follows the same pattern as I00 for the range 0..999, used for quest and text IDs.
    /// </summary>
    public struct I000
    {
        public I000(int value)
        {
            this.value = value;
            if (value < 0 || value > 999) throw new ArgumentException($"Invalid `value` 0 <= {value} <= 999");
        }

        public static implicit operator int(I000 d)
        {
            return d.value;
        }

        public static explicit operator I000(int b)
        {
            return new I000(b);
        }
        public int value { get; private set; }
        public override string ToString() => $"{value}";
    }

    /// <summary>
    /// Follows the same pattern for the range 0..9999, used for offsets. GetCandidateBetween and
    /// Prev use 10000 as the exclusive upper bound of this range.
    /// </summary>
    public struct I0000
    {
        public I0000(int value)
        {
            this.value = value;
            if (value < 0 || value > 9999) throw new ArgumentException($"`value` out of range 0 <= {value} <= 9999");
        }

        public static implicit operator int(I0000 d)
        {
            return d.value;
        }

        public static explicit operator I0000(int b)
        {
            return new I0000(b);
        }
        public int value { get; private set; }
        public override string ToString() => $"{value}";
    }

    
    /// <summary>
    ///     Provides access to individual localization entry and all its metadata.
    /// </summary>
    [PublicAPI]
    public struct TranslationKey
    {
        private I00 _dayID;
        private I000 _questID;
        private I00 _sceneID;
        private I000 _textID;
        private I0000 _offset;

        /// <summary>
        /// Each internal setter goes through the range-checked cast, so object initializers such as
        /// the one in FromString throw ArgumentException on out-of-range values.
        /// </summary>
        public int DayID
        {
            get => _dayID;
            internal set => _dayID = (I00)value;
        }

        public int QuestID
        {
            get => _questID;
            internal set => _questID = (I000)value;
        }

        public int SceneID
        {
            get => _sceneID;
            internal set => _sceneID = (I00)value;
        }

        public int TextID
        {
            get => _textID;
            internal set => _textID = (I000)value;
        }

        public int Offset
        {
            get => _offset;
            internal set => _offset = (I0000)value;
        }



        /// <summary>
        ///     Identification of map/scene where key is used.
        /// </summary>
        [NotNull]
        public string MapName;

        /// <summary>
        ///     Name of game object to which this key belongs.
        /// </summary>
        [NotNull]
        public string ObjectName;

        /// <summary>
        ///     Short name of speaker, if present in dialogue.
        /// </summary>
        [CanBeNull]
        public string Speaker;

        /// <summary>
        ///     Type of dialogue this key belongs to.
        /// </summary>
        public TranslationTypes Type;

        /// <summary>
        ///     Creates new TranslationKey.
        /// </summary>
        /// <param name="dayID">ID of day. 0 means don't care.</param>
        /// <param name="questID">Quest ID inside day.</param>
        /// <param name="sceneID">Scene inside quest.</param>
        /// <param name="textID">Text line inside scene.</param>
        /// <param name="offset">Offset inside scene.</param>
        /// <param name="mapName">Name of map. If used where it's not relevant use "_game_scene_" by default.</param>
        /// <param name="objectName">Name of game object connected to this key group.</param>
        /// <param name="speaker">Shorten name of speaker. For example if key refers to instance of Kobayashi character:monster_parasyte_school_headmaster_i00</param>
        public TranslationKey(int dayID, int questID, int sceneID, int textID, int offset, TranslationTypes type, string mapName,
            string objectName, string speaker = null)
        {
            // Each cast validates its range; for example, a questID of 1000 throws
            // ArgumentException.
            _dayID = (I00) dayID;
            _questID = (I000) questID;
            _sceneID = (I00) sceneID;
            _textID = (I000) textID;
            _offset = (I0000) offset;
            Type = type;
            MapName = mapName;
            ObjectName = objectName;
            Speaker = speaker;
        }

        /// <summary>
        /// Next, Prev and GetCandidateBetween start from a copy made here and then override single
        /// fields.
        /// </summary>
        public TranslationKey(TranslationKey other)
        {
            _dayID = (I00) other.DayID;
            _questID = (I000) other.QuestID;
            _sceneID = (I00) other.SceneID;
            _textID = (I000) other.TextID;
            _offset = (I0000) other.Offset;
            MapName = other.MapName;
            ObjectName = other.ObjectName;
            Speaker = other.Speaker;
            Type = other.Type;
        }

        /// <summary>
        /// This is a cheap substring filter only. FromString does the full validation and can still
        /// throw for strings accepted here.
        /// </summary>
        public static bool Matches(string key)
        {
            return key.Contains("/Q") && key.Contains("/S");
        }

        public static TranslationKey FromString(string value)
        {
            // The pattern is anchored at both ends. Day is digits or "XX", Type is one of the five
            // codes, and the trailing speaker part is optional. For example,
            // "C01/Q002/S03/T004-0005-DIA-town-npc-bob" gives day 1, quest 2, scene 3, text 4,
            // offset 5 and Dialogue.
            var match = new System.Text.RegularExpressions.Regex(
                    @"\AC(?<Day>\d+|XX)\/Q(?<Quest>\d+)\/S(?<Scene>\d+)\/T(?<Text>\d+)-(?<Offset>\d+)-(?<Type>DIA|BOX|TUT|NAR|CHO)-(?<MapName>[a-zA-Z0-9_]+)-(?<ObjectName>[a-zA-Z0-9_]+)(-(?<Speaker>[a-zA-Z0-9_]+))?\z")
                .Match(value);
            if (!match.Success) throw new ArgumentException("Argument \"value\" not matching regexp: {0}".FormatWith(value));
            // "XX" is stored as day 0, matching EncodePrefix, which writes "XX" for any day <= 0.
            var dayID = match.Groups["Day"].Value;   
            return new TranslationKey
            {
                DayID = dayID == "XX" ?  0 :  dayID.ToInteger(),
                QuestID = match.Groups["Quest"].Value.ToInteger(),
                SceneID = match.Groups["Scene"].Value.ToInteger(),
                TextID = match.Groups["Text"].Value.ToInteger(),
                Offset = match.Groups["Offset"].Value.ToInteger(),
                MapName = match.Groups["MapName"].Value,
                ObjectName = match.Groups["ObjectName"].Value,
                Speaker = match.Groups["Speaker"]?.Value?.Presence(),
                Type = match.Groups["Type"].Value.ToTranslationType(),
            };
        }

        /// <summary>
        /// Fixed-width zero padding (day 2, quest 3, scene 2 digits) keeps the numeric parts the
        /// same length, so the string sorting in Next, Prev and PickNext follows numeric order. For
        /// example, EncodePrefix(0, 5, 1) gives "CXX/Q005/S01".
        /// </summary>
        public static string EncodePrefix(int dayID, int questID, int sceneID) => "C{0}/Q{1}/S{2}".FormatWith(dayID <= 0 ? "XX" : dayID.ToString("D2"), questID.ToString("D3"), sceneID.ToString("D2"));

        /// <summary>
        /// The speaker is written only for Dialogue keys, so other types lose Speaker on a trip
        /// through ToString and FromString.
        /// </summary>
        private string Metadata
        {
            get
            {
                switch (Type)
                {
                    case TranslationTypes.Dialogue:
                        if (string.IsNullOrEmpty(Speaker)) return "{0}-{1}".FormatWith(MapName, ObjectName);
                        return "{0}-{1}-{2}".FormatWith(MapName, ObjectName, Speaker);
                    default:
                        return "{0}-{1}".FormatWith(MapName, ObjectName);
                }
            }
        }

        /// <summary>
        /// The prefix covers day, quest and scene only; Next, Prev and PickNext use it to select
        /// the keys of the same scene.
        /// </summary>
        public string Prefix => EncodePrefix(DayID, QuestID, SceneID);

        /// <inheritdoc />
        public override string ToString() => "{0}/T{1}-{2}-{3}-{4}".FormatWith(Prefix, TextID.ToString("D3"), Offset.ToString("D4"), Type.Serialize(), Metadata);

        /// <summary>
        ///     Check if `key` belongs to same script (ids of day and quest identical).
        /// </summary>
        /// <param name="key">Key to check.</param>
        public bool IsPotentialConflicting(TranslationKey key) => DayID == key.DayID && QuestID == key.QuestID;

        /// <summary>
        ///     Check if the text is conflicting, that means that some text had changed in newer version.
        /// </summary>
        /// <param name="key">Key to check.</param>
        public bool IsConflicting(TranslationKey key) => IsPotentialConflicting(key) && TextID == key.TextID;
        
        /// <summary>
        ///     Check if two keys are identical.
        /// </summary>
        /// <param name="key">Key to check.</param>
        public bool IsFullyConflicting(TranslationKey key) => IsConflicting(key) && Offset == key.Offset;

        /// <summary>
        ///     Creates new key at position between two existing keys.
        /// </summary>
        /// <param name="key">Key </param>
        /// <returns>Candidate key</returns>
        public TranslationKey GetCandidateBetween(TranslationKey key)
        {
            // Here this key is the lower bound and key the upper bound. The checks run in order:
            // different day or quest, identical text and offset, then reversed text order. Only
            // after all three pass is a position chosen.
            if (!IsPotentialConflicting(key)) throw new UnresolvableConflict("The two keys have nothing in common");
            if (IsFullyConflicting(key)) throw new UnresolvableConflict("The two keys are identical, no candidate available");
            if (key.TextID < TextID) throw new OrderException("{0} > {1}".FormatWith(ToString(), key.ToString()));
            // On the same text line the offset gap is halved. Offsets 10 and 20 give 15, while 10
            // and 11 give 10, which equals a bound and throws OutOfRange. The result copies key,
            // so it takes key's scene and metadata.
            if (TextID == key.TextID)
            {
                if (Offset >= key.Offset) throw new OrderException("{0} > {1}".FormatWith(ToString(), key.ToString()));
                var midpoint = (Offset + key.Offset) / 2;
                if (midpoint == Offset || midpoint == key.Offset)
                    throw new OutOfRange("Could not found value between {0} and {1}.".FormatWith(ToString(), key.ToString()));
                return new TranslationKey(key) { Offset = midpoint };
            }

            // On adjacent text lines the new key stays on this line, splitting the space between
            // this offset and 10000. For example, offset 0 gives 5000, while offset 9999 gives
            // 9999 and throws OutOfRange.
            if (key.TextID - TextID == 1)
            {
                var midpoint = (Offset + 10000) / 2;
                if (midpoint == Offset)
                    throw new OutOfRange("Could not found value between {0} and {1}.".FormatWith(ToString(), key.ToString()));
                return new TranslationKey(this) { Offset = midpoint };
            }

            // With a gap of two or more text lines, the first free line is taken at offset 0. For
            // example, T004 and T007 give T005-0000, copied from key.
            return new TranslationKey(key)
            {
                TextID = TextID + 1,
                Offset = 0
            };
        }

        public TranslationKey Next(IEnumerable<string> availableKeys)
        {
            // A lambda inside a struct cannot capture this, so the struct is copied into a local
            // first.
            var o = this;
            var matchingKeys = availableKeys.Where(k => k.StartsWith(o.Prefix)).OrderBy(e => e).ToArray();
            // The lookup is by exact string, so this key must format exactly like one entry,
            // including Speaker for Dialogue keys.
            var idx = Array.IndexOf(matchingKeys, ToString());
            if (idx == -1) throw new Exception("{0} is not registered in availableKeys.".FormatWith(ToString()));
            // For the last key in the scene, the new key moves to the next text line and keeps the
            // offset. A TextID of 999 makes the setter throw ArgumentException.
            if (idx + 1 >= matchingKeys.Length)
            {
                return new TranslationKey(this) { TextID = TextID + 1 };
            }

            // Otherwise the new key is placed between this key and its successor.
            return GetCandidateBetween(FromString(matchingKeys[idx + 1]));
        }

        public TranslationKey Prev(IEnumerable<string> availableKeys)
        {
            var o = this;
            // The list is sorted descending, so idx + 1 is the key just before this one.
            var matchingKeys = availableKeys.Where(k => k.StartsWith(o.Prefix)).OrderByDescending(e => e).ToArray();
            var idx = Array.IndexOf(matchingKeys, ToString());
            if (idx == -1) throw new Exception("{0} is not registered in availableKeys.".FormatWith(ToString()));
            if (idx + 1 >= matchingKeys.Length)
            {
                var key = new TranslationKey(this);
                if (key.TextID == 0)
                {
                    if(Offset == 0) throw new OutOfRange("Could not found previous value of {0}.".FormatWith(ToString()));
                    key.Offset = Offset / 2;
                }
                else
                {
                    key.TextID -= 1;
                    if (key.TextID == 0)
                    {
                        key.Offset = (10000 - Offset) / 2;
                    }
                }
                return key;
            }

            // The predecessor is the lower bound, so GetCandidateBetween is called on it with this
            // key as the upper bound.
            return FromString(matchingKeys[idx + 1]).GetCandidateBetween(this);
        }

        public static TranslationKey PickNext(IEnumerable<string> availableKeys, int dayID, int questID, int sceneID, TranslationTypes type,
            string map, string obj, string speaker = null)
        {
            var prefix = EncodePrefix(dayID, questID, sceneID);
            var lastKey = availableKeys.Where(k => k.StartsWith(prefix)).OrderByDescending(e => e)
                .FirstOrDefault();

            if (lastKey == null) return new TranslationKey(dayID, questID, sceneID, 1, 0, type, map, obj, speaker);
            // The new key continues after the last one: its text line goes up by one, the last
            // key's offset is kept, and only type and metadata are replaced. FromString throws if
            // that last string does not parse.
            var key = FromString(lastKey);
            key.TextID++;
            key.Type = type;
            key.MapName = map;
            key.ObjectName = obj;
            key.Speaker = speaker;
            return key;
        }

        /// <summary>
        /// Next places the key right after context, which fixes day, quest, scene, text and offset;
        /// only type and metadata are overwritten here.
        /// </summary>
        public static TranslationKey PickNext(IEnumerable<string> availableKeys, TranslationKey context, TranslationTypes type,
            string map, string obj, string speaker = null)
        {
            var key = context.Next(availableKeys);
            key.Type = type;
            key.MapName = map;
            key.ObjectName = obj;
            key.Speaker = speaker;
            return key;
        }

        /// <summary>
        /// Works like the context overload of PickNext, but uses Prev to place the key before
        /// context.
        /// </summary>
        public static TranslationKey PickPrevious(IEnumerable<string> availableKeys, TranslationKey context, TranslationTypes type,
            string map, string obj, string speaker = null)
        {
            var key = context.Prev(availableKeys);
            key.Type = type;
            key.MapName = map;
            key.ObjectName = obj;
            key.Speaker = speaker;
            return key;
        }
    }
}
