// Stand-in for TextMesh Pro's text components (outside code, not served): nothing is drawn; the text is laid out in a plain
// grid (fontSize x 0.5 wide per character, fontSize high per line) so textInfo, preferred sizes and links are real.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>Horizontal (low byte) and vertical (high bits) placement of the text, with TMP's values.</summary>
    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Top = 258,
        TopRight = 260,
        TopJustified = 264,
        Left = 513,
        Center = 514,
        Right = 516,
        Justified = 520,
        BottomLeft = 1025,
        Bottom = 1026,
        BottomRight = 1028,
        BottomJustified = 1032
    }

    /// <summary>What happens to text that does not fit its rect.</summary>
    public enum TextOverflowModes
    {
        Overflow = 0,
        Ellipsis = 1,
        Masking = 2,
        Truncate = 3,
        ScrollRect = 4,
        Page = 5,
        Linked = 6
    }

    /// <summary>One laid-out character: its quad's place in the mesh and its corners in local space.</summary>
    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public bool isVisible;
        public int vertexIndex;
        public int materialReferenceIndex;
        public int lineNumber;
        public Color32 color;
        public Vector3 bottomLeft;
        public Vector3 topRight;
    }

    /// <summary>One line of the layout.</summary>
    public struct TMP_LineInfo
    {
        public int characterCount;
        public int visibleCharacterCount;
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public float length;
        public float width;
    }

    /// <summary>A link tag's id and the characters it covers.</summary>
    public struct TMP_LinkInfo
    {
        internal string id;
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;

        public string GetLinkID() => id;
    }

    /// <summary>The vertex data of one material: four vertices per character.</summary>
    public struct TMP_MeshInfo
    {
        public Mesh mesh;
        public int vertexCount;
        public Vector3[] vertices;
        public Vector2[] uvs0;
        public Color32[] colors32;
    }

    /// <summary>The result of a layout: characters, lines, words, links and the mesh.</summary>
    public class TMP_TextInfo
    {
        public int characterCount;
        public int wordCount;
        public int linkCount;
        public int lineCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
        public TMP_LineInfo[] lineInfo = new TMP_LineInfo[0];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[1];

        /// <summary>A copy of each mesh info's vertex, uv and colour arrays.</summary>
        public TMP_MeshInfo[] CopyMeshInfoVertexData()
        {
            var copy = new TMP_MeshInfo[meshInfo.Length];
            for (int i = 0; i < meshInfo.Length; i++)
            {
                copy[i] = meshInfo[i];
                copy[i].vertices = (Vector3[])meshInfo[i].vertices?.Clone();
                copy[i].uvs0 = (Vector2[])meshInfo[i].uvs0?.Clone();
                copy[i].colors32 = (Color32[])meshInfo[i].colors32?.Clone();
            }
            return copy;
        }
    }

    /// <summary>Base of the text components: keeps the text and its settings and lays it out on ForceMeshUpdate.</summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        /// <summary>A character after the tags are stripped, with its advance and link.</summary>
        struct Glyph
        {
            public char c;
            public float width;
            public int link;
        }

        /// <summary>
        /// Only the tag names listed here are stripped; other TextMesh Pro tags such as sup, sub or
        /// lowercase stay in the text as plain characters, while TextMesh Pro parses them as tags.
        /// </summary>
        static readonly Regex Tag = new Regex(@"<(/?)(b|i|u|s|color|size|link|sprite|mspace|alpha|font|voffset|cspace|nobr|mark|align|style|line-height|indent|br)(=[^>]*)?\s*/?>",
            RegexOptions.IgnoreCase);

        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] protected bool m_enableWordWrapping = true;
        /// <summary>
        /// The overflow mode is only stored: layout never reads it, so text past the rect is never
        /// cut, masked or ended with an ellipsis, unlike TextMesh Pro, which applies the chosen
        /// mode.
        /// </summary>
        [SerializeField] protected TextOverflowModes m_overflowMode;
        [SerializeField] protected int m_maxVisibleCharacters = 99999;
        [SerializeField] protected Vector4 m_margin;
        [SerializeField] protected bool m_isRichText = true;
        [NonSerialized] TMP_TextInfo m_textInfo;
        [NonSerialized] Mesh m_mesh;
        [NonSerialized] bool m_changed = true;

        public virtual string text
        {
            get => m_text;
            set
            {
                m_text = value ?? "";
                SetVerticesDirty();
            }
        }

        public float alpha
        {
            get => color.a;
            set => color = new Color(color.r, color.g, color.b, value);
        }

        public float fontSize
        {
            get => m_fontSize;
            set => Change(ref m_fontSize, value);
        }

        public TextAlignmentOptions alignment
        {
            get => m_textAlignment;
            set => Change(ref m_textAlignment, value);
        }

        public TextOverflowModes overflowMode
        {
            get => m_overflowMode;
            set => Change(ref m_overflowMode, value);
        }

        public int maxVisibleCharacters
        {
            get => m_maxVisibleCharacters;
            set => Change(ref m_maxVisibleCharacters, value);
        }

        /// <summary>The layout, redone first when something changed since the last one.</summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                if (m_textInfo == null || m_changed)
                {
                    ForceMeshUpdate();
                }
                return m_textInfo;
            }
        }

        /// <summary>The width of the longest line without wrapping, plus the side margins.</summary>
        public float preferredWidth
        {
            get
            {
                var glyphs = Parse(out _);
                float max = 0, line = 0, shown = 0;
                foreach (var g in glyphs)
                {
                    if (g.c == '\n')
                    {
                        line = shown = 0;
                        continue;
                    }
                    line += g.width;
                    if (!char.IsWhiteSpace(g.c))
                    {
                        shown = line;
                    }
                    max = Mathf.Max(max, shown);
                }
                return max + m_margin.x + m_margin.z;
            }
        }

        /// <summary>The height of the lines when wrapped at the rect's width, plus the top and bottom margins.</summary>
        public float preferredHeight
        {
            get
            {
                var glyphs = Parse(out _);
                int lines = Layout(glyphs, WrapWidth(), new float[glyphs.Count], new int[glyphs.Count]);
                return lines * m_fontSize + m_margin.y + m_margin.w;
            }
        }

        public override void SetVerticesDirty()
        {
            m_changed = true;
            base.SetVerticesDirty();
        }

        void Change<T>(ref T field, T value)
        {
            field = value;
            SetVerticesDirty();
        }

        Rect Area
        {
            get
            {
                var r = rectTransform != null ? rectTransform.rect : new Rect();
                return new Rect(r.x + m_margin.x, r.y + m_margin.w, r.width - m_margin.x - m_margin.z, r.height - m_margin.y - m_margin.w);
            }
        }

        float WrapWidth() => m_enableWordWrapping && Area.width > 0 ? Area.width : float.PositiveInfinity;

        /// <summary>Strips the rich-text tags; mspace sets a fixed advance, link marks the characters of a link.</summary>
        List<Glyph> Parse(out List<string> links)
        {
            var glyphs = new List<Glyph>();
            links = new List<string>();
            float mono = 0;
            int link = -1;
            int at = 0;
            while (at < m_text.Length)
            {
                var m = m_isRichText ? Tag.Match(m_text, at) : Match.Empty;
                int end = m.Success ? m.Index : m_text.Length;
                for (; at < end; at++)
                {
                    glyphs.Add(new Glyph { c = m_text[at], width = mono > 0 ? mono : m_fontSize * 0.5f, link = link });
                }
                if (!m.Success)
                {
                    break;
                }
                at = m.Index + m.Length;
                string name = m.Groups[2].Value.ToLowerInvariant(), arg = m.Groups[3].Value.TrimStart('=').Trim('"');
                bool close = m.Groups[1].Length > 0;
                // Only br, mspace and link change the result; every other matched tag (color,
                // size, cspace, voffset and the rest) is dropped without changing widths,
                // positions or colours, unlike TextMesh Pro, which applies them to the glyphs.
                if (name == "br")
                {
                    glyphs.Add(new Glyph { c = '\n', link = link });
                }
                else if (name == "mspace")
                {
                    mono = close ? 0 : float.TryParse(arg.TrimEnd('e', 'm', 'p', 'x'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : 0;
                }
                else if (name == "link")
                {
                    link = close ? -1 : links.Count;
                    if (!close)
                    {
                        links.Add(arg);
                    }
                }
            }
            return glyphs;
        }

        /// <summary>Places each glyph on a line; a word that passes maxWidth moves to the next line. Returns the line count.</summary>
        static int Layout(List<Glyph> glyphs, float maxWidth, float[] xs, int[] lineOf)
        {
            int line = 0, lineStart = 0;
            float x = 0;
            for (int i = 0; i < glyphs.Count; i++)
            {
                var g = glyphs[i];
                if (g.c != '\n' && !char.IsWhiteSpace(g.c) && x > 0 && x + g.width > maxWidth)
                {
                    int brk = glyphs.FindLastIndex(i - 1, i - lineStart, o => char.IsWhiteSpace(o.c));
                    line++;
                    x = 0;
                    lineStart = brk >= 0 ? brk + 1 : i;
                    for (int j = lineStart; j < i; j++)
                    {
                        xs[j] = x;
                        lineOf[j] = line;
                        x += glyphs[j].width;
                    }
                }
                xs[i] = x;
                lineOf[i] = line;
                x += g.width;
                if (g.c == '\n')
                {
                    line++;
                    x = 0;
                    lineStart = i + 1;
                }
            }
            return glyphs.Count == 0 ? 0 : glyphs[glyphs.Count - 1].c == '\n' ? line : line + 1;
        }

        /// <summary>Lays the text out again and fills textInfo and its mesh data.</summary>
        public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            // Both arguments are ignored, so the layout is redone even on an inactive object;
            // TextMesh Pro skips inactive objects unless ignoreActiveState is true.
            m_changed = false;
            var info = m_textInfo ??= new TMP_TextInfo();
            var glyphs = Parse(out var links);
            int n = glyphs.Count;
            var xs = new float[n];
            var lineOf = new int[n];
            int lines = Layout(glyphs, WrapWidth(), xs, lineOf);
            var area = Area;

            info.characterCount = n;
            info.lineCount = lines;
            info.characterInfo = new TMP_CharacterInfo[n];
            info.lineInfo = new TMP_LineInfo[lines];
            info.wordCount = 0;
            for (int l = 0; l < lines; l++)
            {
                info.lineInfo[l] = new TMP_LineInfo { firstCharacterIndex = -1, lastCharacterIndex = -1, width = area.width };
            }
            float[] first = new float[lines], last = new float[lines];
            for (int i = 0; i < n; i++)
            {
                var g = glyphs[i];
                bool visible = !char.IsWhiteSpace(g.c) && !char.IsControl(g.c);
                if (char.IsLetterOrDigit(g.c) && (i == 0 || !char.IsLetterOrDigit(glyphs[i - 1].c)))
                {
                    info.wordCount++;
                }
                ref var li = ref info.lineInfo[lineOf[i]];
                if (li.characterCount++ == 0)
                {
                    li.firstCharacterIndex = i;
                }
                li.lastCharacterIndex = i;
                if (visible)
                {
                    if (li.visibleCharacterCount++ == 0)
                    {
                        first[lineOf[i]] = xs[i];
                    }
                    last[lineOf[i]] = xs[i] + g.width;
                }
            }
            for (int l = 0; l < lines; l++)
            {
                info.lineInfo[l].length = last[l] - first[l];
            }

            // A justified alignment has horizontal value 8, which falls to a factor of 0 here, so
            // its lines are placed flush left; TextMesh Pro spreads the words of such lines across
            // the width.
            int h = (int)m_textAlignment & 0xFF, v = (int)m_textAlignment >> 8;
            float hFactor = h == 2 ? 0.5f : h == 4 ? 1f : 0f;
            float vFactor = v == 2 ? 0.5f : v == 4 ? 1f : 0f;
            float top = area.yMax - (area.height - lines * m_fontSize) * vFactor;
            var mi = new TMP_MeshInfo
            {
                mesh = m_mesh ??= new Mesh(),
                vertexCount = n * 4,
                vertices = new Vector3[n * 4],
                uvs0 = new Vector2[n * 4],
                colors32 = new Color32[n * 4]
            };
            Color32 tint = color;
            for (int i = 0; i < n; i++)
            {
                var g = glyphs[i];
                bool visible = !char.IsWhiteSpace(g.c) && !char.IsControl(g.c);
                int line = lineOf[i];
                float left = area.xMin + xs[i] + (area.width - info.lineInfo[line].length) * hFactor;
                var bl = new Vector3(left, top - (line + 1) * m_fontSize);
                var tr = new Vector3(left + g.width, top - line * m_fontSize);
                var shown = tint;
                if (i >= m_maxVisibleCharacters)
                {
                    shown.a = 0;
                }
                info.characterInfo[i] = new TMP_CharacterInfo
                {
                    character = g.c,
                    index = i,
                    isVisible = visible,
                    vertexIndex = i * 4,
                    lineNumber = line,
                    color = tint,
                    bottomLeft = bl,
                    topRight = tr
                };
                int vi = i * 4;
                mi.vertices[vi] = bl;
                mi.vertices[vi + 1] = new Vector3(bl.x, tr.y);
                mi.vertices[vi + 2] = tr;
                mi.vertices[vi + 3] = new Vector3(tr.x, bl.y);
                // Every quad gets the full 0 to 1 UV square, unlike TextMesh Pro, which maps each
                // character's quad to its glyph's area in the font atlas.
                mi.uvs0[vi] = new Vector2(0, 0);
                mi.uvs0[vi + 1] = new Vector2(0, 1);
                mi.uvs0[vi + 2] = new Vector2(1, 1);
                mi.uvs0[vi + 3] = new Vector2(1, 0);
                for (int k = 0; k < 4; k++)
                {
                    mi.colors32[vi + k] = shown;
                }
            }
            info.meshInfo = new[] { mi };

            info.linkCount = links.Count;
            info.linkInfo = new TMP_LinkInfo[links.Count];
            for (int k = 0; k < links.Count; k++)
            {
                int from = glyphs.FindIndex(g => g.link == k);
                int count = from < 0 ? 0 : glyphs.FindLastIndex(g => g.link == k) - from + 1;
                info.linkInfo[k] = new TMP_LinkInfo { id = links[k], linkTextfirstCharacterIndex = from, linkTextLength = count };
            }
            UpdateVertexData();
        }

        /// <summary>Pushes textInfo's vertex data into the mesh.</summary>
        public virtual void UpdateVertexData()
        {
            var mi = m_textInfo.meshInfo[0];
            mi.mesh.vertices = mi.vertices;
            mi.mesh.uv = mi.uvs0;
            mi.mesh.colors32 = mi.colors32;
        }

        /// <summary>Takes a mesh edited by the caller (nothing is drawn).</summary>
        public virtual void UpdateGeometry(Mesh mesh, int index)
        {
        }

        public virtual void GraphicUpdateComplete()
        {
        }
    }

    /// <summary>A text in a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>A text in the world, drawn by a MeshRenderer.</summary>
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMeshPro : TMP_Text
    {
    }

    /// <summary>Hit tests against a text's laid-out characters.</summary>
    public static class TMP_TextUtilities
    {
        /// <summary>The index in textInfo.linkInfo of the link under the screen position, or -1.</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            Vector3 local;
            if (text is TextMeshProUGUI)
            {
                RectTransformUtility.ScreenPointToLocalPointInRectangle(text.rectTransform, position, camera, out var p);
                local = p;
            }
            else
            {
                local = text.transform.InverseTransformPoint(camera != null ? camera.ScreenToWorldPoint(position) : position);
            }
            var info = text.textInfo;
            for (int k = 0; k < info.linkCount; k++)
            {
                var link = info.linkInfo[k];
                for (int i = link.linkTextfirstCharacterIndex; i < link.linkTextfirstCharacterIndex + link.linkTextLength; i++)
                {
                    var c = info.characterInfo[i];
                    if (local.x >= c.bottomLeft.x && local.x <= c.topRight.x && local.y >= c.bottomLeft.y && local.y <= c.topRight.y)
                    {
                        return k;
                    }
                }
            }
            return -1;
        }
    }
}
