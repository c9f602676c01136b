// Stand-in for TextMeshPro's TMPro.TMP_Text and its text info (headless): holds the text and lays it out in a simple fixed-width grid instead of drawing.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace TMPro
{
    public struct TMP_CharacterInfo
    {
        public char character;
        public Vector3 topLeft;
        public Vector3 topRight;
        public Vector3 bottomLeft;
        public Vector3 bottomRight;
    }

    public class TMP_TextInfo
    {
        public int lineCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
    }

    public class TMP_Text : MaskableGraphic, IShowable
    {
        private static readonly Regex RichTextTags = new Regex(@"<\/?[a-zA-Z#][^<>]*>");

        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected float m_fontSize = 36f;

        private TMP_TextInfo m_TextInfo;
        private bool m_LayoutDirty = true;

        public virtual string text
        {
            get { return m_text; }
            set
            {
                m_text = value ?? string.Empty;
                m_LayoutDirty = true;
            }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set
            {
                m_fontSize = value;
                m_LayoutDirty = true;
            }
        }

        // The layout of the last mesh update (updated on read when the text changed since).
        public TMP_TextInfo textInfo
        {
            get
            {
                if (m_TextInfo == null || m_LayoutDirty)
                    ForceMeshUpdate();
                return m_TextInfo;
            }
        }

        // Lays the visible characters (rich-text tags removed) out left to right from the rect's top-left corner,
        // each half the font size wide and one font size high, breaking lines at '\n' and where the rect is too narrow.
        public void ForceMeshUpdate()
        {
            string visible = RichTextTags.Replace(m_text ?? string.Empty, string.Empty);
            Rect area = rectTransform != null ? rectTransform.rect : new Rect(0f, 0f, 0f, 0f);
            float advance = m_fontSize * 0.5f;
            float lineHeight = m_fontSize;

            var characters = new List<TMP_CharacterInfo>(visible.Length);
            int line = 0;
            float x = area.xMin;
            for (int i = 0; i < visible.Length; i++)
            {
                char c = visible[i];
                if (c != '\n' && area.width > 0f && x > area.xMin && x + advance > area.xMax)
                {
                    line++;
                    x = area.xMin;
                }
                float top = area.yMax - line * lineHeight;
                var info = new TMP_CharacterInfo
                {
                    character = c,
                    topLeft = new Vector3(x, top, 0f),
                    topRight = new Vector3(x + advance, top, 0f),
                    bottomLeft = new Vector3(x, top - lineHeight, 0f),
                    bottomRight = new Vector3(x + advance, top - lineHeight, 0f),
                };
                characters.Add(info);
                if (c == '\n')
                {
                    line++;
                    x = area.xMin;
                }
                else
                {
                    x += advance;
                }
            }

            m_TextInfo = new TMP_TextInfo
            {
                lineCount = visible.Length == 0 ? 0 : line + 1,
                characterInfo = characters.ToArray(),
            };
            m_LayoutDirty = false;
        }

        public string Show()
        {
            return ShowText.OneLine(m_text);
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
