/*
 * Draws the themed dialog frame from corner, edge, title and filler images. init loads the images,
 * records the top-left corner size and sets the inner spacing; Paint then uses m_titleWidth and
 * m_withCloseButton to choose the layout. With no title and no close button, the whole window is
 * one bordered, filled rectangle. Otherwise a band at the top holds a title tab on the left and a
 * close-button tab or corner on the right, with the top border tiled between them and the bordered
 * body drawn below. Subclasses set the title width to the caption's measured width.
 */
using ContractKillers;
using Microsoft.Xna.Framework.Graphics;
using com.zenmetor.shared;

namespace ContractKillers
{
    public class CDH_ThemeWindow : CDH_SoftkeysScreen
    {
        public const int THEME_BORDER_INSET = 6;

        protected ImageRes m_imgBorderLeft = new ImageRes();
        protected ImageRes m_imgBorderRight = new ImageRes();
        protected ImageRes m_imgBorderTop = new ImageRes();
        protected ImageRes m_imgBorderBottom = new ImageRes();

        protected ImageRes m_imgCornerLeftTop = new ImageRes();
        protected ImageRes m_imgCornerRightTop = new ImageRes();
        protected ImageRes m_imgCornerLeftBottom = new ImageRes();
        protected ImageRes m_imgCornerRightBottom = new ImageRes();

        protected ImageRes m_imgCornerTitleRightInner = new ImageRes();
        protected ImageRes m_imgFiller = new ImageRes();
        /// <summary>
        /// Width in pixels of the title tab's tiled middle; 0 means no title tab.
        /// </summary>
        protected int m_titleWidth;

        protected ImageRes m_imgTitleLeft = new ImageRes();
        protected ImageRes m_imgTitleRight = new ImageRes();
        protected ImageRes m_imgTitleTop = new ImageRes();

        protected ImageRes m_imgClose = new ImageRes();

        /// <summary>
        /// init sets this to true by default; CDH_WidgetScreen's constructor then sets it back to
        /// false.
        /// </summary>
        protected bool m_withCloseButton;

        private int m_borderImageWidth;
        private int m_borderImageHeight;

        public CDH_ThemeWindow()
        {
            init();
        }

        public int getBorderImageWidth()
        {
            return m_borderImageWidth;
        }

        public int getBorderImageHeight()
        {
            return m_borderImageHeight;
        }

        public void setTitleWidth(int titleWidth)
        {
            m_titleWidth = titleWidth;
        }

        public int getTitleWidth()
        {
            return m_titleWidth;
        }

        public void init(bool withCloseButton = true)
        {
	        m_imgBorderLeft.Create("SUR_DLG_SIDE_LEFT");
	        m_imgBorderRight.Create("SUR_DLG_SIDE_RIGHT");
	        m_imgBorderTop.Create("SUR_DLG_SIDE_TOP");
	        m_imgBorderBottom.Create("SUR_DLG_SIDE_BOTTOM");
	        m_imgCornerLeftTop.Create("SUR_DLG_CORNER_LEFT_TOP");
	        m_imgCornerRightTop.Create("SUR_DLG_CORNER_RIGHT_TOP");
	        m_imgCornerLeftBottom.Create("SUR_DLG_CORNER_LEFT_BOTTOM");
	        m_imgCornerRightBottom.Create("SUR_DLG_CORNER_RIGHT_BOTTOM");
	        m_imgCornerTitleRightInner.Create("SUR_DLG_CORNER_TITLE_INNER_RIGHT");
	        m_imgFiller.Create("SUR_DLG_FILLER");
	        m_imgTitleLeft.Create("SUR_DLG_TITLE_LEFT");
	        m_imgTitleRight.Create("SUR_DLG_TITLE_RIGHT");
	        m_imgTitleTop.Create("SUR_DLG_TITLE_TOP");
	        m_imgClose.Create("SUR_BUTTON_CLOSE");

	        GetImageSize(m_imgCornerLeftTop, out m_borderImageWidth, out m_borderImageHeight);

	        // Sets inner spacing of THEME_BORDER_INSET and the top-left corner's width, so
	        // children start inside the frame.
	        SetInsetSpacing(THEME_BORDER_INSET, ImageWidth(m_imgCornerLeftTop));
	        setTitleWidth(0);
	        m_withCloseButton = withCloseButton;
        }

        public override void Paint(ref ICGraphics2d g) {
	        if(m_titleWidth==0 && !m_withCloseButton)
	        {
		        DrawBorderFillRect(ref g, m_imgBorderLeft, m_imgCornerLeftTop, m_imgBorderTop, m_imgCornerRightTop, m_imgBorderRight, m_imgCornerRightBottom, m_imgBorderBottom, m_imgCornerLeftBottom, m_imgFiller, 0, 0, Width(), Height());
		        return;
	        }

	        int curX = 0;
	        // curY is the height of the title band; the top border and the body are placed
	        // relative to it.
	        int curY = ImageHeight(m_imgTitleLeft);

	        // The title tab is a left cap, a tiled middle m_titleWidth wide, and a right cap. For
	        // example, caps 10 wide with a title width of 80 end the tab at curX 100.
	        if(m_titleWidth!=0)
	        {
		        DrawImage(ref g, m_imgTitleLeft, 0, 0, ICGraphics2dConstants.POS_TOP | ICGraphics2dConstants.POS_LEFT, 0);
		        curX = ImageWidth(m_imgTitleLeft);

		        DrawTileImageHoriz(ref g, m_imgTitleTop, curX, 0, m_titleWidth);
		        curX += m_titleWidth;

		        DrawImage(ref g, m_imgTitleRight, curX, 0, ICGraphics2dConstants.POS_TOP | ICGraphics2dConstants.POS_LEFT, 0);
		        curX += ImageWidth(m_imgTitleRight);
	        }
	        else
	        {
		        DrawImage(ref g, m_imgCornerLeftTop, 0, curY, ICGraphics2dConstants.POS_BOTTOM | ICGraphics2dConstants.POS_LEFT, 0);
		        curX = ImageWidth(m_imgCornerLeftTop);
	        }

	        // Works leftward from the right edge. For example, Width 300 with a title-left image
	        // 10 wide and a close image 20 wide puts a cap at 290, the tiled middle at 270 and the
	        // right cap at 260.
	        int w = Width();
	        if(m_withCloseButton)
	        {
		        w -= ImageWidth(m_imgTitleLeft);
		        DrawImage(ref g, m_imgTitleLeft, w, 0, ICGraphics2dConstants.POS_TOP | ICGraphics2dConstants.POS_LEFT, 2);
		        w -= ImageWidth(m_imgClose);
		        DrawTileImageHoriz(ref g, m_imgTitleTop, w, 0, ImageWidth(m_imgClose));

		        w -= ImageWidth(m_imgTitleLeft);
		        DrawImage(ref g, m_imgTitleRight, w, 0, ICGraphics2dConstants.POS_TOP | ICGraphics2dConstants.POS_LEFT, 2);
	        }
	        else
	        {
		        w -= ImageWidth(m_imgCornerRightTop);
		        DrawImage(ref g, m_imgCornerRightTop, w, curY - ImageHeight(m_imgBorderTop), ICGraphics2dConstants.POS_TOP | ICGraphics2dConstants.POS_LEFT, 0);
	        }
	
	        // w becomes the length of top border left between the left and right pieces; in the
	        // examples above that is 260 - 100 = 160, tiled from x 100.
	        w -= curX;
	        DrawTileImageHoriz(ref g, m_imgBorderTop, curX, curY - ImageHeight(m_imgBorderTop), w);

	        // The body starts at curY. Its top corners and top edge are passed as null because the
	        // band above already drew them.
	        DrawBorderFillRect(ref g, m_imgBorderLeft, null, null, null, m_imgBorderRight, m_imgCornerRightBottom, m_imgBorderBottom, m_imgCornerLeftBottom, m_imgFiller, 0, curY, Width(), Height() - curY);
        }
    }
}
