using Microsoft.Xna.Framework.Graphics;
using XnaColor = Microsoft.Xna.Framework.Color;

namespace com.zenmetor.shared
{
    /// <summary>
    /// A game font: an XNA SpriteFont drawn in one colour. Text ends at its first '\0', as the
    /// callers' C-style strings do.
    /// </summary>
    public class CFont
    {
        private SpriteFont m_font;
        private XnaColor m_color;

        public CFont(SpriteFont font, XnaColor color)
        {
            m_font = font;
            m_color = color;
        }

        public int GetFontHeight()
        {
            return m_font.LineSpacing;
        }

        public int MeasureTextWidth(string text)
        {
            return (int)System.Math.Ceiling(m_font.MeasureString(Cut(text, -1)).X);
        }

        /// <summary>
        /// Paints the first length characters (all for -1) with their top left at (x, y).
        /// </summary>
        public void PaintText(string text, int length, int x, int y)
        {
            ((CGraphics2d)ICGraphics2d.GetInstance()).DrawText(m_font, Cut(text, length), x, y, m_color);
        }

        private static string Cut(string text, int length)
        {
            // An empty XString gives null (XString()), which measures and paints as "".
            if (text == null)
                return "";
            if (length >= 0 && length < text.Length)
                text = text.Substring(0, length);
            int end = text.IndexOf('\0');
            return end < 0 ? text : text.Substring(0, end);
        }
    }
}
