/*
 * Builds a button that stacks a friend's avatar and name in one column, plus the level and
 * contract count when they are not negative. Refresh rebuilds the content, and Update keeps the
 * name cropped to the button's current width.
 */
using com.zenmetor.shared;


/** CFriendBountyItemButton
    *  A button showing a friend's avatar, name, level and contract count
    */
public class CFriendBountyItemButton : DRADARIA_Button
{
    private int m_type;
    private int m_id;
    private TextWindow nameWindow;
    private XString croppedName = new XString();
    private XString fullName = new XString();

    public CFriendBountyItemButton(int id, ICRenderSurface avatarImage, XString name, int level, int contracts)
    {
        Refresh(id, avatarImage, name, level, contracts);
    }

    public int GetId()
    {
        return m_id;
    }

    public override void Update()
    {
        // Cropping works on a clone so that fullName keeps the whole text, and each Update can
        // crop again for a new Width.
        croppedName = fullName.Clone();
        DGHelper.CropString(ref croppedName, nameWindow.Font(), Width());
        nameWindow.SetText((string)croppedName);
    }

    public void Refresh(int id, ICRenderSurface avatarImage, XString name, int level, int contracts)
    {
        // Refresh is also the constructor's body, so it closes the existing children first and
        // rebuilds every row on each call.
        CloseChilds();
        m_id = id;
        setDebugBorders(true);
        SetWidthByContent(0, 0);
        SetHeightByContent(0, 0);

        ImageWindow avatar = new ImageWindow();
        avatar.SetImage(avatarImage);
        AddToFront(avatar, 0, 0);

        // The name window starts without text, so the name appears only after Update fills in the
        // cropped name.
        nameWindow = new TextWindow(CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        // A clone of the full name is kept; Update crops a fresh copy of it into croppedName.
        fullName = name.Clone();
        nameWindow.SetAlign(36);
        AddToFront(nameWindow, 0, 1);

        // A negative level or contract count leaves its row out; the remaining rows keep their
        // fixed cell numbers 2 and 3.
        if (level >= 0)
        {
            TextWindow levelWindow = new TextWindow((XString)string.Format("Level {0}", level), CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
            levelWindow.SetAlign(36);
            AddToFront(levelWindow, 0, 2);
        }

        if (contracts >= 0)
        {
            TextWindow contractsWindow = new TextWindow((XString)string.Format("Contracts {0}", contracts), CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
            contractsWindow.SetAlign(36);
            AddToFront(contractsWindow, 0, 3);
        }

        HandleUpdate(false);
        SetSize(0, 0);
    }

    public override void Paint(ref ICGraphics2d g)
    {
        base.Paint(ref g);
    }
}
