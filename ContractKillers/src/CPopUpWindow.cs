/*
 * A pop-up panel on a single achievement background image. A caption in a large white font sits
 * above a message in a smaller one, both inside a transparent container.
 */
using com.zenmetor.shared;

public class CPopUpWindow : ImageWindow
{
    public CPopUpWindow(XString caption, XString message)
        : base(ImageWindow.EFillType.FT_SINGLE, new ImageRes("SUR_ACHIEVEMENT_BG"))
    {
        int borderGap = (int)new SScreenAdaptingConstant(3, 16, -1);

        int pictureWidth = (int)new SScreenAdaptingConstant(14, 28, -1); // picture_width
        int pictureHeight = (int)new SScreenAdaptingConstant(80, 140, -1); // picture_height
        int pictureGap = (int)new SScreenAdaptingConstant(14, 28, -1); // picture_gap

        WindowTransparent container = new WindowTransparent();

        int captionRow = 0;
        // The four screen-adapting values, including the picture-named ones, serve only as the
        // container's insets; no picture is added here.
        container.SetInsetSpacing(borderGap, pictureGap, pictureHeight, pictureWidth);

        // create caption TextWindow
        TextWindow captionWindow = new TextWindow(caption, CFontMgr.GetInstance().GetFont(eGameFont.FONT_NAMES_28_WHITE));
        captionWindow.SetAlign(36);
        container.AddToFront(captionWindow, captionRow, 0);

        // create message TextWindow
        TextWindow messageWindow = new TextWindow(message, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        messageWindow.SetAlign(36);
        // Puts the message in the caption's column, one row below, stretched to full width.
        messageWindow.SetCellPos(captionRow, 1, 1, 1);
        messageWindow.SetPercentWidth(100);
        container.AddToFront(messageWindow);

        AddToFront(container);
    }
}
