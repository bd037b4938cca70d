/*
 * Builds a screen whose title strip carries a row of tab buttons. Tabs are queued with addTab, and
 * Init then places a spacer and each queued button in successive title-window columns, followed by
 * a trailing spacer. Paint draws the title bar and border images across the top. It then draws a
 * cap-and-tile frame behind each tab using the button's laid-out Left() and Width(), so the frames
 * follow wherever Init's layout put the buttons.
 */
using System.Collections.Generic;

using com.zenmetor.shared;

/**
 * A screen with tab buttons drawn in its title bar.
 * 
 */
public class CDH_TabScreen : CDH_BaseScreen
{
    /// <summary>
    /// Read by Init and Paint; a tab added after Init is never placed in the title window.
    /// </summary>
    private List<CDH_TabButtonWidget> m_tabCaptions = new List<CDH_TabButtonWidget>();

    private ImageRes m_imgTabLeft = new ImageRes();
    private ImageRes m_imgTabRight = new ImageRes();
    private ImageRes m_imgTabTop = new ImageRes();

    public CDH_TabScreen()
    {
        m_imgTabLeft.Create("SUR_DLG_TAB_LEFT");
        m_imgTabRight.Create("SUR_DLG_TAB_RIGHT");
        m_imgTabTop.Create("SUR_DLG_TAB_TOP");
    }// end CDH_TabScreen()

    /**
     * Update our width to take up our parents width.  Now include the tabs in the title strip.
     */
    public override void Init()
    {
        base.Init();
        // The spacer in column 1 is as wide as the left tab cap, and tab buttons start at column
        // 2.
        m_titleWindow.AddToFront(new CDH_SpacerWidget(ImageWidth(m_imgTabLeft), 10), 1, 0);

        for (int i = 0; i < m_tabCaptions.Count; i++)
        {
            m_titleWindow.AddToFront(m_tabCaptions[i], 2 + i, 0);
        } //end for each caption

        // The first argument is the column just after the last tab, for example 5 with three tabs.
        CDH_SpacerWidget sw = new CDH_SpacerWidget(m_tabCaptions.Count + 2, 0, 100, 100);
        m_titleWindow.AddToFront(sw);
    }//end Init()
    
    public void addTab(XString caption, int id)
    {
        CDH_TabButtonWidget tab = new CDH_TabButtonWidget();
        tab.setCaption(caption);
        tab.setWindowID(id);
        m_tabCaptions.Add(tab);
    }//end addTab()

    public void addTab(string captionId, int id)
    {
        addTab(ResString(captionId), id);
    }//end addTab() 
   
    
  
    /**
     * Override from window to draw the title bar and the tabs
     */
    public override void Paint(ref ICGraphics2d g)
    {
        // determine the width of all the tabs
        CFont font = CFontMgr.GetInstance().GetFont(eGameFont.FONT_HEAD);
        int tabWidths = 0;
        for (int i = 0; i < m_tabCaptions.Count; i++)
        {
            int width = font.MeasureTextWidth((string)m_tabCaptions[i].getCaption());
            tabWidths += width + ImageWidth(m_imgTitleRight);
        }
        tabWidths += ImageHeight(m_imgCornerLeftTop);
        
        // draw the top bar
        int paintX = 0;
        int topBarHeight = ImageHeight(m_imgTitleLeft);
        DrawImage(ref g, m_imgTitleLeft, paintX, 0, 9, 0);
        paintX = ImageWidth(m_imgTitleLeft);
        DrawTileImageHoriz(ref g, m_imgTitleTop, paintX, 0, m_titleWidth);
        paintX += m_titleWidth;
        DrawImage(ref g, m_imgTitleRight, paintX, 0, 9, 0);
        paintX += ImageWidth(m_imgTitleRight);
        // Tiles the border so the right corner ends flush with the right edge. For example, Width
        // 480, paintX 200 and a 16-pixel corner give 264.
        int borderTopWidth = Width() - paintX - ImageWidth(m_imgCornerRightTop);
        // Subtracting the border height from the title height aligns the border with the bottom of
        // the title bar.
        DrawTileImageHoriz(ref g, m_imgBorderTop, paintX, topBarHeight - ImageHeight(m_imgBorderTop), borderTopWidth);
        paintX += borderTopWidth;
        DrawImage(ref g, m_imgCornerRightTop, paintX, topBarHeight - ImageHeight(m_imgBorderTop), 9, 0);
        paintX += ImageWidth(m_imgCornerRightTop);

        // draw the tab buttons
        if (m_tabCaptions.Count > 0)
        {
            for (int i = 0; i < m_tabCaptions.Count; i++)
            {
                CDH_TabButtonWidget button = m_tabCaptions[i];
                int width = font.MeasureTextWidth((string)m_tabCaptions[i].getCaption());
                // Captions that measure zero width get no frame.
                if (width != 0)
                {
                    int pyPosition = button.Left() + ImageWidth(m_imgTabRight);
                    int pyHeight = 4;
                    // The tiled middle fills what is left of the button. For example, a 100-wide
                    // button with 8-pixel caps gives 84, so the frame spans the full button width,
                    // starting at Left() plus the right cap's width.
                    int tabWidth = button.Width() - ImageWidth(m_imgTabLeft) - ImageWidth(m_imgTabRight);

                    DrawImage(ref g, m_imgTabLeft, pyPosition, pyHeight, 9, 0);
                    pyPosition += ImageWidth(m_imgTabLeft);
                    DrawTileImageHoriz(ref g, m_imgTabTop, pyPosition, pyHeight, tabWidth);
                    pyPosition += tabWidth;
                    DrawImage(ref g, m_imgTabRight, pyPosition, pyHeight, 9, 0);
                }
            }
        }
    }
}
