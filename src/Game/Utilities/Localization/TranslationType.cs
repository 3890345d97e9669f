/*
 * Maps TranslationTypes to and from two text forms. The three-letter codes inside key strings go
 * through ToTranslationType(string) and Serialize. The XML element names go through
 * ToTranslationType(XmlNode) and ToCommand. Choice is "CHO" in keys and "when" in XML. Any
 * unlisted value throws NotImplementedException.
 */
using System;
using System.Xml;
using JetBrains.Annotations;
using static Game.Utilities.Localization.TranslationType;

namespace Game.Utilities.Localization
{
    [PublicAPI]
    public static class TranslationType
    {
        /// <summary>
        /// This is the inverse of Serialize and is used by TranslationKey.FromString. Matching is
        /// case-sensitive, so "dia" throws.
        /// </summary>
        public static TranslationTypes ToTranslationType([NotNull] this string type)
        {
            switch (type)
            {
                case "BOX": return TranslationTypes.Box;
                case "DIA": return TranslationTypes.Dialogue;
                case "NAR": return TranslationTypes.Narrator;
                case "CHO": return TranslationTypes.Choice;
                case "TUT": return TranslationTypes.Tutorial;
                default: throw new NotImplementedException("Unsupported type {0}".FormatWith(type));
            }
        }

        /// <summary>
        /// This is the inverse of ToCommand and switches on the node's Name. Name includes any
        /// namespace prefix, so "x:box" does not match and throws.
        /// </summary>
        public static TranslationTypes ToTranslationType([NotNull] this XmlNode type)
        {
            switch (type.Name)
            {
                case "box": return TranslationTypes.Box;
                case "dialogue": return TranslationTypes.Dialogue;
                case "narrator": return TranslationTypes.Narrator;
                case "when": return TranslationTypes.Choice;
                case "tutorial": return TranslationTypes.Tutorial;
                default: throw new NotImplementedException("Unsupported type {0}".FormatWith(type));
            }
        }

        [NotNull]
        public static string ToCommand(this TranslationTypes type)
        {
            switch (type)
            {
                case TranslationTypes.Box: return "box";
                case TranslationTypes.Dialogue: return "dialogue";
                case TranslationTypes.Narrator: return "narrator";
                case TranslationTypes.Choice: return "when";
                case TranslationTypes.Tutorial: return "tutorial";
                default: throw new NotImplementedException("Unsupported type {0}".FormatWith(type));
            }
        }

        /// <summary>
        /// Produces the code written by TranslationKey.ToString, which FromString's regex must
        /// accept. Adding a type means adding a case here, in ToTranslationType and in that regex.
        /// </summary>
        public static string Serialize(this TranslationTypes type)
        {
            switch (type)
            {
                case TranslationTypes.Box: return "BOX";
                case TranslationTypes.Dialogue: return "DIA";
                case TranslationTypes.Narrator: return "NAR";
                case TranslationTypes.Choice: return "CHO";
                case TranslationTypes.Tutorial: return "TUT";
                default: throw new NotImplementedException("Unsupported type {0}".FormatWith(type));
            }
        }
    }
}
