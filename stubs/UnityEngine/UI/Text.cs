// Stand-in for Unity: UnityEngine.UI.Text (nothing is drawn; the text and its settings are kept).
using System;
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    /// <summary>
    /// No glyphs are laid out here, so the preferred size is measured as a fixed-pitch layout:
    /// half the font size per narrow character, the whole size per wide (CJK) one, one line
    /// height per line; rich text tags take no room.
    /// </summary>
    public class Text : MaskableGraphic, ILayoutElement
    {
        private static readonly Regex s_Tags = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>");

        [SerializeField] private Font m_Font;
        [SerializeField] private string m_Text = "";
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private float m_LineSpacing = 1f;
        [SerializeField] private bool m_BestFit;
        private float _preferredWidth;
        private float _preferredHeight;

        protected Text() { }

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public bool resizeTextForBestFit { get { return m_BestFit; } set { m_BestFit = value; } }

        public virtual void CalculateLayoutInputHorizontal()
        {
            float widest = 0;
            foreach (var line in Lines())
            {
                float w = 0;
                foreach (char ch in line) w += IsWide(ch) ? m_FontSize : m_FontSize * 0.5f;
                widest = Math.Max(widest, w);
            }
            _preferredWidth = widest;
        }

        public virtual void CalculateLayoutInputVertical()
        {
            int lines = m_Text.Length == 0 ? 0 : Lines().Length;
            _preferredHeight = lines == 0 ? 0 : m_FontSize + (lines - 1) * m_FontSize * m_LineSpacing;
        }

        public virtual float preferredWidth { get { CalculateLayoutInputHorizontal(); return _preferredWidth; } }
        public virtual float preferredHeight { get { CalculateLayoutInputVertical(); return _preferredHeight; } }

        private string[] Lines()
        {
            return s_Tags.Replace(m_Text, "").Split('\n');
        }

        private static bool IsWide(char ch)
        {
            return ch >= 0x1100 && (ch <= 0x115F || (ch >= 0x2E80 && ch <= 0xA4CF) || (ch >= 0xAC00 && ch <= 0xD7A3)
                || (ch >= 0xF900 && ch <= 0xFAFF) || (ch >= 0xFE30 && ch <= 0xFE4F) || (ch >= 0xFF00 && ch <= 0xFF60) || (ch >= 0xFFE0 && ch <= 0xFFE6));
        }
    }
}
