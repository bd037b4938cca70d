/*
 * A single shared instance, made on the first GetInstance call, caches fonts in an array indexed
 * by font id. GetFont loads a font only on its first request and returns the cached one after
 * that. Every load goes through one ContentManager, which is created at the first load.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using XnaColor = Microsoft.Xna.Framework.Color;

namespace com.zenmetor.shared
{
    /// <summary>
    /// Holds one CFont per eGameFont, loaded on first use from the SpriteFont content
    /// "res/fonts/&lt;eGameFont name&gt;" (e.g. Content/res/fonts/FONT_HEAD.xnb). A font's colour is
    /// the colour its name ends with (FONT_ITEMS_22_RED is red), white when it names none.
    /// </summary>
    public class CFontMgr
    {
        private static CFontMgr m_instance;

        private ContentManager m_content;
        /// <summary>
        /// One slot per id below FONT_LAST; a larger or negative id throws
        /// IndexOutOfRangeException.
        /// </summary>
        private CFont[] m_fonts = new CFont[(int)eGameFont.FONT_LAST];

        public static CFontMgr GetInstance()
        {
            if (m_instance == null)
                m_instance = new CFontMgr();
            return m_instance;
        }

        public CFont GetFont(eGameFont id)
        {
            if (m_fonts[(int)id] == null)
            {
                // Made from the applet's services at the first load and reused by every later
                // load.
                if (m_content == null)
                    m_content = new ContentManager(CApplet.GetInstance().Services, "Content");
                string name = id.ToString();
                m_fonts[(int)id] = new CFont(m_content.Load<SpriteFont>("res/fonts/" + name), ColorOf(name));
            }
            return m_fonts[(int)id];
        }

        public CFont GetFont(int id)
        {
            // The int is cast to eGameFont without a check, so the same id range applies.
            return GetFont((eGameFont)id);
        }

        private static XnaColor ColorOf(string name)
        {
            // DARK_GRAY must be tested before GRAY, since a name ending "DARK_GRAY" also ends with
            // "GRAY" and would otherwise get plain Gray.
            if (name.EndsWith("DARK_GRAY")) return XnaColor.DimGray;
            if (name.EndsWith("GRAY") || name.EndsWith("GREY")) return XnaColor.Gray;
            if (name.EndsWith("BLACK")) return XnaColor.Black;
            if (name.EndsWith("RED")) return XnaColor.Red;
            if (name.EndsWith("GREEN")) return XnaColor.LimeGreen;
            if (name.EndsWith("BLUE")) return XnaColor.DodgerBlue;
            if (name.EndsWith("YELLOW")) return XnaColor.Yellow;
            if (name.EndsWith("PINK")) return XnaColor.HotPink;
            return XnaColor.White;
        }
    }
}
