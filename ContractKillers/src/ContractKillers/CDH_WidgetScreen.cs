/*
 * Lays out a themed screen as three stacked slots (top, center and bottom), each sized to its
 * content. setLayoutWidget puts a widget into a slot, either directly or as modal. setCaptionText
 * stores the caption and sets the title width that the frame paints, measured from the caption in
 * FONT_HEAD. Init then builds the caption and optional subtitle into the top slot. Subclasses set
 * the caption and subtitle before Init and fill the center and bottom slots themselves.
 */
using ContractKillers;
using Microsoft.Xna.Framework.Graphics;
using com.zenmetor.shared;
using DorreVan;

namespace ContractKillers
{
    public class CDH_WidgetScreen : CDH_ThemeWindow
    {
        /// <summary>
        /// The three slots sit in column 0, at rows 0, 1 and 2 of this window's grid.
        /// </summary>
        private Window m_windowTop;
        private Window m_windowCenter;
        private Window m_windowBottom;

        protected Window m_titleWindow;

        private XString m_captionText;
        private XString m_subtitleText;

        public void setCloseButton(bool bCloseBtn) { this.m_withCloseButton = bCloseBtn; }

        public enum eLayoutPosition
        {
            LAYOUT_TOP,
            LAYOUT_CENTER,
            LAYOUT_BOTTOM
        }

        public CDH_WidgetScreen()
        {
            m_windowTop = new Window(false);
            m_windowCenter = new Window(false);
            m_windowBottom = new Window(false);

            m_windowTop.SetCellPos(0, 0, 1, 1);
            m_windowCenter.SetCellPos(0, 1, 1, 1);
            m_windowBottom.SetCellPos(0, 2, 1, 1);

            m_windowTop.SetWidthByContent(0, 0);
            m_windowTop.SetHeightByContent(0, 0);

            m_windowCenter.SetWidthByContent(0, 0);
            m_windowCenter.SetHeightByContent(0, 0);

            m_windowBottom.SetWidthByContent(0, 0);
            m_windowBottom.SetHeightByContent(0, 0);

            AddToFront(m_windowTop);
            AddToFront(m_windowCenter);
            AddToFront(m_windowBottom);

            SetWidthByContent(0, 0);
            SetHeightByContent(0, 0);

            // Overrides the true that CDH_ThemeWindow's init set, so screens start without a close
            // button until setCaptionText or setCloseButton turns it on.
            m_withCloseButton = false;
        }

        /// <summary>
        /// These two wrappers take the window by ref and forward it to the inherited methods.
        /// </summary>
        public void AddModal(ref Window w)
        {
            base.AddModal(w);
        }

        public void AddToFront(ref Window w)
        {
            AddToFront(w);
        }

        /// <summary>
        /// Every widget added to a slot gets cell (0,0), so several widgets in one slot share that
        /// cell.
        /// </summary>
        public void setLayoutWidget(Window widget, eLayoutPosition layoutPos)
        {
            switch (layoutPos)
            {
                case eLayoutPosition.LAYOUT_TOP:
                    m_windowTop.AddToFront(widget);
                    widget.SetCellPos(0, 0, 1, 1);
                    break;
                case eLayoutPosition.LAYOUT_CENTER:
                    m_windowCenter.AddToFront(widget);
                    widget.SetCellPos(0, 0, 1, 1);
                    break;
                case eLayoutPosition.LAYOUT_BOTTOM:
                    m_windowBottom.AddToFront(widget);
                    widget.SetCellPos(0, 0, 1, 1);
                    break;
            }
        }

        /// <summary>
        /// Works like the two-argument form, except that bModal adds the widget with AddModal
        /// instead of AddToFront.
        /// </summary>
        public void setLayoutWidget(Window widget, eLayoutPosition layoutPos, bool bModal)
        {
            switch (layoutPos)
            {
                case eLayoutPosition.LAYOUT_TOP:
                    if (!bModal)
                        m_windowTop.AddToFront(widget);
                    else
                        m_windowTop.AddModal(widget);
                    widget.SetCellPos(0, 0, 1, 1);
                    break;
                case eLayoutPosition.LAYOUT_CENTER:
                    if (!bModal)
                        m_windowCenter.AddToFront(widget);
                    else
                        m_windowCenter.AddModal(widget);
                    widget.SetCellPos(0, 0, 1, 1);
                    break;
                case eLayoutPosition.LAYOUT_BOTTOM:
                    if (!bModal)
                        m_windowBottom.AddToFront(widget);
                    else
                        m_windowBottom.AddModal(widget);
                    widget.SetCellPos(0, 0, 1, 1);
                    break;
            }
        }

        public void setCaptionText(string captionID, bool withCloseButton = false)
        {
            setCaptionText(CUtility.GetString(captionID), withCloseButton);
        }

        /// <summary>
        /// Also sets the close-button flag each time. An empty caption gives a title width of 0,
        /// which, with no close button, makes Paint draw the plain frame.
        /// </summary>
        public void setCaptionText(XString caption, bool withCloseButton)
        {
            m_captionText = caption;
	        m_withCloseButton = withCloseButton;
	        if(m_captionText.IsEmpty())
	        {
		        setTitleWidth(0);
	        }
	        else
	        {
		        // The title tab is as wide as the caption rendered in FONT_HEAD, the same font
		        // Init uses for the caption text.
		        int textWidth = CFontMgr.GetInstance().GetFont(eGameFont.FONT_HEAD).MeasureTextWidth(m_captionText);
		        setTitleWidth(textWidth);
	        }
        }

        public void setSubtitleText(string subtitleID)
        {
            setSubtitleText(CUtility.GetString(subtitleID));
        }

        public void setSubtitleText(XString subtitle)
        {
            m_subtitleText = subtitle;
        }

        /// <summary>
        /// Builds the title from the caption and subtitle stored by the setters. The caption goes
        /// into m_titleWindow at row 0, and the subtitle goes below it at row 1 of titleContainer,
        /// both in FONT_HEAD.
        /// </summary>
        public override void Init()
        {
            base.Init();

	        Window titleContainer = new Window(false);
	        titleContainer.SetAlign(ICGraphics2dConstants.POS_TOP | ICGraphics2dConstants.POS_LEFT);
	        titleContainer.SetPercentWidth(100, 0, 0);
	        titleContainer.SetHeightByContent(0, 0);

	        m_titleWindow = new Window(false);
	        m_titleWindow.SetCellPos(0, 0, 1, 1);
	        m_titleWindow.SetPercentWidth(100, 0, 0);
	        m_titleWindow.SetHeightByContent(0, 0);
	        titleContainer.AddToFront(m_titleWindow);

	        if(!m_captionText.IsEmpty())
	        {
		        TextWindow tw = new TextWindow(m_captionText, CFontMgr.GetInstance().GetFont(eGameFont.FONT_HEAD));
		        tw.SetAlign(ICGraphics2dConstants.POS_VCENTER | ICGraphics2dConstants.POS_LEFT);
		        tw.SetWidthByContent(0, 0);
		        tw.SetHeightByContent(0, 0);
                m_titleWindow.AddToFront(tw, 0, 0);
	        }

	        if(!m_subtitleText.IsEmpty())
	        {
		        TextWindow tw = new TextWindow(m_subtitleText, CFontMgr.GetInstance().GetFont(eGameFont.FONT_HEAD));
		        tw.SetAlign(ICGraphics2dConstants.POS_VCENTER | ICGraphics2dConstants.POS_LEFT);
		        tw.SetPercentWidth(100, 0, 0);
		        tw.SetHeightByContent(0, 0);
		        tw.SetCellPos(0, 1, 1, 1);
                titleContainer.AddToFront(tw);
	        }

	        titleContainer.SetPercentWidth(100, 0, 0);
            titleContainer.SetHeightByContent(0, 0);
	        setLayoutWidget(titleContainer, eLayoutPosition.LAYOUT_TOP);
        }

        /// <summary>
        /// Returns a line image sized to the gold or silver image itself, with outset spacing of
        /// gap_y and 0 around it.
        /// </summary>
        public Window createLine(bool gold, int gap_y)
        {
	        ImageRes img = new ImageRes(gold ? "SUR_LINE_GOLD" : "SUR_LINE_SILVER");
	        ImageWindow line = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, img);
	        line.SetDesiredWidth(ImageWidth(img));
	        line.SetDesiredHeight(ImageHeight(img));
	        line.SetOutsetSpacing(gap_y, 0);

	        return line;
        }
    }
}
