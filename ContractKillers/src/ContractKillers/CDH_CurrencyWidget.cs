/*
 * Shows one player amount (credits, skill points or hunter points) as formatted text next to an
 * icon, in a large or small style. Each constructor stores the type and size and calls init. init
 * reads the current amount from the player data once, picks a format string, font and icon, and
 * builds the text and image windows. The amount is not read again later; setValue and setText
 * replace the number or the format and reformat at once through updateData.
 */
using com.zenmetor.shared;

namespace ContractKillers
{
    public class CDH_CurrencyWidget : Window
    {
        public enum eValueType
        {
            VT_CREDITS,
            VT_SKILL_POINTS,
            VT_HUNTER_POINTS
        }

        public enum eSize
        {
            VS_LARGE,
            VS_SMALL
        }

        eValueType m_valueType;
        eSize m_size;

        int m_value;

        ImageWindow m_imageWindow;

        TextWindow m_textWindow;

        com.zenmetor.shared.CFont m_font;

        XString m_text = new XString();

        public CDH_CurrencyWidget()
            : base(false)
        {
            m_valueType = eValueType.VT_CREDITS;
            m_size = eSize.VS_LARGE;
            init();
        }

        public CDH_CurrencyWidget(eValueType valueType): base(false)
        {
            m_valueType = valueType;
            m_size = eSize.VS_LARGE;
            init();
        }

        public CDH_CurrencyWidget(eValueType valueType, eSize size)
            : base(false)
        {
            m_valueType = valueType;
            m_size = size;
            init();
        }

        private void init()
        {
            // Large widgets use FONT_HEAD and small ones FONT_TEXT; the icon images follow the
            // same size choice.
            m_font = CFontMgr.GetInstance().GetFont((m_size == eSize.VS_LARGE ? eGameFont.FONT_HEAD : eGameFont.FONT_TEXT));
            ImageRes icon = new ImageRes();

            // A type not listed falls through the default label into the credits case, so the
            // widget shows credits for it.
            switch (m_valueType)
            {
                case eValueType.VT_SKILL_POINTS:
                    m_value = App.DGH().GetPlayerData().getSkillPoints();
                    m_text = new XString("Skill points: %d");
                    icon = new ImageRes(m_size == eSize.VS_LARGE ? "SUR_SKILL_POINTS" : "SUR_SKILL_POINTS_SMALL");
                    break;

                case eValueType.VT_HUNTER_POINTS:
                    m_value = App.DGH().GetPlayerData().getHunterPoints();
                    m_text = new XString("HP: %d");
                    icon = new ImageRes(m_size == eSize.VS_LARGE ? "SUR_HUNTER_POINTS" : "SUR_HUNTER_POINTS_SMALL");
                    break;

                default:
                case eValueType.VT_CREDITS:
                    m_value = App.DGH().GetPlayerData().getCredits();
                    m_text = new XString("Credits: %d");
                    icon = new ImageRes(m_size == eSize.VS_LARGE ? "SUR_CREDITS" : "SUR_CREDITS_SMALL");
                    break;
            }

            int row = 0;

            // The container sits at the vertical center and left of the widget. The text goes in
            // at grid position 0 and the icon at 1, because row is incremented after each use.
            Window wContainer = new Window(false);
            wContainer.SetWidthByContent(0, 0);
            wContainer.SetHeightByContent(0, 0);
            wContainer.SetAlign(ICGraphics2dConstants.POS_VCENTER | ICGraphics2dConstants.POS_LEFT);
            AddToFront(wContainer);

            m_textWindow = new TextWindow(); // amount
            m_textWindow.SetWidthByContent(0, 0);
            m_textWindow.SetAlign(ICGraphics2dConstants.POS_VCENTER | ICGraphics2dConstants.POS_LEFT);
            wContainer.AddToFront(m_textWindow, row++, 0);

            m_imageWindow = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, icon);
            wContainer.AddToFront(m_imageWindow, row++, 0);

            SetWidthByContent(0, 0);
            SetHeightByContent(0, 0);

            // Fills the text window right away, so the widget shows the amount as soon as it is
            // built.
            updateData();
        }

        public void setText(XString text)
        {
            m_text = text;
            updateData();
        }

        public void setValue(int value)
        {
            m_value = value;
            updateData();
        }

        /// <summary>
        /// XString.Format fills the %d in the format with the amount; for example "Credits: %d"
        /// with 250 shows "Credits: 250". This needs init to have created m_textWindow first.
        /// </summary>
        public void updateData()
        {
            m_textWindow.SetText(XString.Format(m_text, m_value), m_font);
        }
    }
}
