/*
 * Turns a condition or assignment text into a tree of closures once, then runs those closures
 * against the live DatabaseOptions entries each time Evaluate is called. Parse hands the text to a
 * Reader, whose methods follow the precedence ladder Assignment, Or, And, Comparison, Additive,
 * Term, Unary, Primary and Reference, each consuming text at a shared position and returning a
 * Func<int>. Parse stores results in a static cache keyed by the exact text. Errors surface at
 * parse time for syntax and names, and at evaluation time only for arithmetic such as division by
 * zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MimeDex.EventSystem
{
    /// <summary>
    /// Reads the condition and assignment texts of scripts and inspector fields: numbers, X[id] and X[#name#] values of the
    /// DatabaseOptions letters (V variables, S switches, I items, C collectibles, ...), the names CurrentItem, CurrentSong and
    /// CurrentDay, = (assigns when evaluated), == != &lt; &gt; &lt;= &gt;=, &amp;&amp; and, || or, !, + - * / %, parentheses and
    /// ;-separated statements. Comparisons and logic give 1 or 0. A blank text gives 0; a malformed one throws FormatException.
    /// </summary>
    public static class ConditionParser
    {
        /// <summary>A parsed text; Evaluate runs it against the current game state and gives its value.</summary>
        public class Expression
        {
            /// <summary>
            /// The closure reads game state on every call, so a cached Expression still gives
            /// current values rather than those seen when it was parsed.
            /// </summary>
            readonly Func<int> run;

            internal Expression(Func<int> run)
            {
                this.run = run;
            }

            /// <summary>
            /// Each call reruns every statement, so an assignment inside the text takes effect
            /// again on every evaluation.
            /// </summary>
            public int Evaluate() => run();
        }

        /// <summary>
        /// These names read and write entries of the "V" letter at fixed ids, so "CurrentItem==3"
        /// compares V[ItemId] with 3 and needs no brackets.
        /// </summary>
        static readonly Dictionary<string, int> NamedVariables = new Dictionary<string, int>
        {
            { "CurrentItem", StateVariables.ItemId },
            { "CurrentSong", StateVariables.SongId },
            { "CurrentDay", StateVariables.DayId }
        };

        /// <summary>
        /// Keyed by the exact text, so "V[1]==1" and "V[1] == 1" are parsed and stored separately;
        /// nothing shown removes entries.
        /// </summary>
        static readonly Dictionary<string, Expression> Parsed = new Dictionary<string, Expression>();

        /// <summary>Parses a text. With cache, the result is kept for the next call with the same text (callers pass false for
        /// texts built on the fly and for expressions they keep themselves).</summary>
        public static Expression Parse(string text, bool cache = true)
        {
            // A null text is handled like a blank one, which All turns into a closure returning 0.
            text = text ?? "";
            if (cache && Parsed.TryGetValue(text, out var found))
            {
                return found;
            }
            // A malformed text throws before the cache is written, so it throws again on every
            // later call.
            var expression = new Expression(new Reader(text).All());
            if (cache)
            {
                Parsed[text] = expression;
            }
            return expression;
        }

        /// <summary>Parses and evaluates a condition: true when its value is above 0.</summary>
        public static bool ParseExpression(string text, bool cache = true) => Parse(text, cache).Evaluate() > 0;

        /// <summary>Parses an assignment such as "V[24]=1"; it takes effect on Evaluate.</summary>
        public static Expression ParseAssignment(string text) => Parse(text, false);

        /// <summary>A value that can be assigned.</summary>
        class Target
        {
            public Func<int> Get;
            public Action<int> Set;
        }

        /// <summary>Recursive descent over the text, building the evaluation as closures.</summary>
        class Reader
        {
            readonly string text;
            int pos;

            public Reader(string text)
            {
                this.text = text;
            }

            public Func<int> All()
            {
                // Starting from a closure returning 0 gives a blank text the value 0; each
                // statement wraps the previous one, so "V[1]=2; V[1]+1" first stores 2 and then
                // returns 3.
                Func<int> result = () => 0;
                while (!AtEnd)
                {
                    var before = result;
                    var next = Assignment();
                    result = () =>
                    {
                        before();
                        return next();
                    };
                    // Statements must be separated by ';'; a trailing ';' is accepted because the
                    // loop then stops at the end.
                    if (!Match(";") && !AtEnd)
                    {
                        throw Error("unexpected '" + text[pos] + "'");
                    }
                }
                return result;
            }

            bool AtEnd
            {
                get
                {
                    // Skipping spaces here means trailing whitespace counts as the end of the
                    // text.
                    SkipSpaces();
                    return pos >= text.Length;
                }
            }

            void SkipSpaces()
            {
                while (pos < text.Length && char.IsWhiteSpace(text[pos]))
                {
                    pos++;
                }
            }

            bool Peek(string token)
            {
                SkipSpaces();
                return string.CompareOrdinal(text, pos, token, 0, token.Length) == 0;
            }

            bool Match(string token)
            {
                if (!Peek(token))
                {
                    return false;
                }
                pos += token.Length;
                return true;
            }

            /// <summary>
            /// The whole identifier must equal the word, so "order" is not read as "or" and the
            /// position is restored.
            /// </summary>
            bool MatchWord(string word)
            {
                int start = pos;
                if (Identifier() == word)
                {
                    return true;
                }
                pos = start;
                return false;
            }

            FormatException Error(string message) => new FormatException($"Condition '{text}': {message} at {pos}");

            Func<int> Assignment()
            {
                int start = pos;
                var target = Reference();
                // The reference is parsed first and the position rewound when no single '='
                // follows, so "V[1]==2" is reparsed as a comparison through Or.
                if (target != null && Peek("=") && !Peek("=="))
                {
                    pos++;
                    // Recursing makes assignment right-associative: "V[1]=V[2]=5" sets V[2] to 5,
                    // then V[1] to 5.
                    var value = Assignment();
                    return () =>
                    {
                        int v = value();
                        target.Set(v);
                        // The assigned value is also the result, so "(V[1]=3)+1" gives 4.
                        return v;
                    };
                }
                pos = start;
                return Or();
            }

            Func<int> Or()
            {
                var left = And();
                while (Match("||") || MatchWord("or"))
                {
                    var a = left;
                    var b = And();
                    // Any value above 0 counts as true; the right side is not run when the left is
                    // true, so an assignment there is skipped.
                    left = () => a() > 0 || b() > 0 ? 1 : 0;
                }
                return left;
            }

            Func<int> And()
            {
                var left = Comparison();
                while (Match("&&") || MatchWord("and"))
                {
                    var a = left;
                    var b = Comparison();
                    // The right side is not run when the left is 0 or negative.
                    left = () => a() > 0 && b() > 0 ? 1 : 0;
                }
                return left;
            }

            Func<int> Comparison()
            {
                var left = Additive();
                while (true)
                {
                    // The two-character operators are tried first so "<=" is not read as "<"
                    // followed by "="; comparisons chain from the left, so "1<2<3" is (1<2)<3,
                    // that is 1<3, giving 1.
                    var op = new[] { "==", "!=", "<=", ">=", "<", ">" }.FirstOrDefault(Match);
                    if (op == null)
                    {
                        return left;
                    }
                    var a = left;
                    var b = Additive();
                    switch (op)
                    {
                        case "==": left = () => a() == b() ? 1 : 0; break;
                        case "!=": left = () => a() != b() ? 1 : 0; break;
                        case "<=": left = () => a() <= b() ? 1 : 0; break;
                        case ">=": left = () => a() >= b() ? 1 : 0; break;
                        case "<": left = () => a() < b() ? 1 : 0; break;
                        default: left = () => a() > b() ? 1 : 0; break;
                    }
                }
            }

            Func<int> Additive()
            {
                var left = Term();
                while (true)
                {
                    var a = left;
                    if (Match("+"))
                    {
                        var b = Term();
                        // Left-associative: "10-3-2" builds (10-3)-2 and gives 5.
                        left = () => a() + b();
                    }
                    else if (Match("-"))
                    {
                        var b = Term();
                        left = () => a() - b();
                    }
                    else
                    {
                        return left;
                    }
                }
            }

            Func<int> Term()
            {
                var left = Unary();
                while (true)
                {
                    var a = left;
                    if (Match("*"))
                    {
                        var b = Unary();
                        left = () => a() * b();
                    }
                    else if (Match("/"))
                    {
                        var b = Unary();
                        // Integer division truncates toward zero (7/2 gives 3, -7/2 gives -3); a
                        // zero divisor throws DivideByZeroException only when evaluated.
                        left = () => a() / b();
                    }
                    else if (Match("%"))
                    {
                        var b = Unary();
                        left = () => a() % b();
                    }
                    else
                    {
                        return left;
                    }
                }
            }

            Func<int> Unary()
            {
                // '!' is told apart from "!="; "!0" and "!-1" give 1, "!5" gives 0.
                if (Peek("!") && !Peek("!="))
                {
                    pos++;
                    var operand = Unary();
                    return () => operand() > 0 ? 0 : 1;
                }
                // A leading minus negates the operand, so "-3" gives -3; a minus between operands
                // is consumed earlier by Additive.
                if (Match("-"))
                {
                    var operand = Unary();
                    return () => -operand();
                }
                return Primary();
            }

            Func<int> Primary()
            {
                SkipSpaces();
                if (pos < text.Length && char.IsDigit(text[pos]))
                {
                    int start = pos;
                    while (pos < text.Length && char.IsDigit(text[pos]))
                    {
                        pos++;
                    }
                    // Only unsigned digits are read here; a number beyond the int range makes
                    // int.Parse throw OverflowException while parsing.
                    int number = int.Parse(text.Substring(start, pos - start));
                    return () => number;
                }
                if (Match("("))
                {
                    // A parenthesis holds a full Assignment, so assignments may appear inside
                    // parentheses.
                    var inner = Assignment();
                    if (!Match(")"))
                    {
                        throw Error("missing ')'");
                    }
                    return inner;
                }
                var target = Reference();
                if (target == null)
                {
                    throw Error(AtEnd ? "missing value" : "unexpected '" + text[pos] + "'");
                }
                return target.Get;
            }

            string Identifier()
            {
                SkipSpaces();
                int start = pos;
                // An identifier starts with a letter or '_' and may contain digits after that, so
                // "V2" is one name while "2V" reads the number 2 and then fails at 'V'.
                while (pos < text.Length && (char.IsLetter(text[pos]) || text[pos] == '_' || (pos > start && char.IsDigit(text[pos]))))
                {
                    pos++;
                }
                return text.Substring(start, pos - start);
            }

            /// <summary>X[index], X[#name#] or a named variable; null (position unchanged) when the text holds none here.</summary>
            Target Reference()
            {
                int start = pos;
                var name = Identifier();
                // The logic words are refused as names, so "and" in operand position leads Primary
                // to throw "unexpected 'a'".
                if (name.Length == 0 || name == "and" || name == "or")
                {
                    pos = start;
                    return null;
                }
                if (NamedVariables.TryGetValue(name, out int variable))
                {
                    var variables = DatabaseOptions.Entries["V"];
                    return new Target { Get = () => variables.GetValue(variable), Set = v => variables.SetValue(variable, v) };
                }
                // A name that is neither a named variable nor followed by '[' is rejected, for
                // example "foo" or "V 1".
                if (!Match("["))
                {
                    throw Error("unknown name '" + name + "'");
                }
                if (!DatabaseOptions.Entries.TryGetValue(name, out var entry))
                {
                    throw Error("unknown letter '" + name + "'");
                }
                Func<int> key;
                if (Match("#"))
                {
                    // The #name# form is looked up once while parsing and its key kept as a
                    // constant; the name must match exactly, and a letter without a database fails
                    // with "no ... named".
                    int end = text.IndexOf('#', pos);
                    if (end < 0)
                    {
                        throw Error("missing '#'");
                    }
                    var literalName = text.Substring(pos, end - pos);
                    var literal = entry.GetDatabase?.Invoke().FirstOrDefault(l => l.Name == literalName);
                    if (literal == null)
                    {
                        throw Error("no " + entry.Name + " named '" + literalName + "'");
                    }
                    pos = end + 1;
                    int id = literal.Key;
                    key = () => id;
                }
                else
                {
                    // Any expression may serve as the index, and it is reevaluated on each read or
                    // write, so "V[V[1]]" first reads V[1] and uses that value as the index.
                    key = Assignment();
                }
                if (!Match("]"))
                {
                    throw Error("missing ']'");
                }
                return new Target { Get = () => entry.GetValue(key()), Set = v => entry.SetValue(key(), v) };
            }
        }
    }
}
