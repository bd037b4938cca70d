/*
 * Builds the shop's pop-up windows on the platform's window framework. CIntroduceItemWindow shows
 * one item with its big image and a formatted text. On its command it opens the regular shop on
 * tab 1, puts a weapon info modal on top, and closes itself. CBloodWindow loads the shop frame
 * images, builds a three-by-three frame background, a title strip and a content window below the
 * top frame, and fades itself in; SetTitle sizes the centre strip that its paint helpers use.
 * CEquipWeaponWindow builds on that frame to let the player put a given weapon in slot 1 or 2,
 * applying each choice at once and restoring the starting pair on back.
 */
using com.zenmetor.shared;
public class CIntroduceItemWindow : CTextDialog
{
    /// <summary>
    /// Opaque command ids matched in OnCommand; CMD_NONE fills the dialog's unused button slots.
    /// </summary>
    private const uint CMD_BUY  = 4266477638u;
    private const uint CMD_BACK = 2535475076u;
    private const uint CMD_NONE = uint.MaxValue;

    /// <summary>
    /// Builds a centred body covering 80% of the width and 50% of the height, with a background
    /// image, the item's big image in cell (0,0) and the intro text in cell (0,1), then sets one
    /// button. It runs from the constructor before m_pItem is stored, so it reads the item only
    /// through its parameter.
    /// </summary>
    private void CreateUI(CItem pItem)
    {
        Window pDialogWindow = new Window(false);
        pDialogWindow.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        //ALIGN_HCENTER | ALIGN_VCENTER
        pDialogWindow.SetAlign(36);
        pDialogWindow.setDebugBorders(true);

        pDialogWindow.SetPercentHeight(50, 0, 0);
        pDialogWindow.SetPercentWidth(80, 0, 0);
        AddToFront(pDialogWindow);

        ImageWindow pTopLayer = new ImageWindow();
        pTopLayer.setDebugBorders(true);
        pTopLayer.SetImageById("IDB_SHOP_BG_RED");
        pTopLayer.SetFillType(ImageWindow.EFillType.FT_SINGLE);
        pTopLayer.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        pTopLayer.SetAlign(12);

        pDialogWindow.AddToFront(pTopLayer);

        ImageWindow pItemImage = new ImageWindow();
        pItemImage.SetFillType(ImageWindow.EFillType.FT_SINGLE);
        pItemImage.SetImage(pItem.getBigImage());
        pItemImage.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        pItemImage.SetAlign(12);
        pItemImage.SetHeightByContent(0, 0);

        pDialogWindow.AddToFront(pItemImage, 0, 0);
        pItemImage.SetHeightByContent(0, 0);

        // The resource string is a format pattern whose {0} receives the item name; a pattern
        // using a higher placeholder index would make string.Format throw FormatException.
        TextWindow pInfoText = new TextWindow((XString)string.Format(ResString("IDS_ITEM_INTRODUCE_TEXT"), pItem.getName().ToChar()), CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        pInfoText.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        pInfoText.SetAlign(12);

        pDialogWindow.AddToFront(pInfoText, 0, 1);
        pInfoText.SetPercentWidth(30, 0, 0);
        pInfoText.SetPercentHeight(40, 0, 0);


        SetTitleText(pItem.getName());
        // Only the first button is used; it has the EQUIP look but issues CMD_BUY.
        SetButtons(EDialogButton.EQUIP, EDialogButton.BUTTON_NONE, EDialogButton.BUTTON_NONE);
        SetButtonsCommands(CMD_BUY, CMD_NONE, CMD_NONE);
        // Centres the positive button horizontally and lifts it off the bottom: with a 600-wide
        // dialog and a 200-wide button, x = 300 - 100 = 200. y is the dialog height minus the
        // button height minus the adapted offset, plus m_buttonYOffset. Uses the sizes known at
        // this point of construction.
        this.m_positiveButton.SetCorner(Width() / 2 - this.m_positiveButton.Width() / 2, 
                                        Height() - this.m_positiveButton.Height() - (int)BUTTON_OFFSET_DOWN +
                                        this.m_buttonYOffset);
    }

    /// <summary>
    /// Screen-adapted gap below the positive button, converted to int where used.
    /// </summary>
    public static SScreenAdaptingConstant BUTTON_OFFSET_DOWN = new SScreenAdaptingConstant(20, 40, -1);

    /// <summary>
    /// Item being introduced; HandleBuyPressed requires it to be a CDH_Weapon.
    /// </summary>
    private CItem m_pItem = null;
    /// <summary>
    /// Command sent through the window app when this dialog closes; 0 means none.
    /// </summary>
    private uint m_onCloseCommand = 0;
    /// <summary>
    /// Adds the regular shop singleton as a modal on the game layer, switches it to tab 1, stacks a
    /// CShopItemInfoWindow for the weapon on the shop itself, then closes this dialog. The shop is
    /// attached before SetTab and before its own modal is added, so the info window opens inside a
    /// shop already on screen.
    /// </summary>
    private void HandleBuyPressed()
    {
        CRegularShop pShop = CRegularShop.GetInstance();

        // CHECK gets the condition that the shop has no parent yet; when it reports failure the
        // shop is already attached, and the method returns with this dialog still open.
        if (!GlobalFunctions.CHECK((pShop.Parent() == null), "Can't show Shop, because it's already shown!"))
        {
            return;
        }

        App.GameLayer().AddModal(pShop);
        pShop.SetTab(1);

        // Explicit cast: an item that is not a CDH_Weapon throws InvalidCastException here, after
        // the shop has already been added.
        CDH_Weapon pWeapon = (CDH_Weapon)m_pItem;

        // Type, id and stats string all come from the weapon; the last argument is passed as
        // false.
        CShopItemInfoWindow pItemInfo = new CShopItemInfoWindow(App.WeaponsManager(),
                                                                (int)pWeapon.getType(),
                                                                pWeapon.getId(),
                                                                pWeapon.statsStr(),
                                                                false);

        pShop.AddModal(pItemInfo);
        Close();
    }

    /// <summary>
    /// The base dialog sees every command first; only CMD_BACK and CMD_BUY go on to
    /// HandleBuyPressed, and the event is then cleared so it travels no further.
    /// </summary>
    public override void OnCommand(ref Event e)
    {
        base.OnCommand(ref e);
        uint cmd = e.m_cmd;

        if (cmd != CMD_BACK && cmd != CMD_BUY)
        {
            return;
        }

        HandleBuyPressed();
        e.Clear();
    }

    /// <summary>
    /// Runs after the dialog closes, including the Close at the end of HandleBuyPressed, and
    /// forwards the stored command when it is non-zero.
    /// </summary>
    public override void OnClosed()
    {
        if (m_onCloseCommand != 0)
        {
            WindowApp.HandleTunnelCommand(m_onCloseCommand, null, null, null);
        }
    }

    /// <summary>
    /// The UI is built before the item is stored; m_pItem is read only later, on command.
    /// </summary>
    public CIntroduceItemWindow(CItem pItem)
    {
        CreateUI(pItem);
        m_pItem = pItem;
    }

    /// <summary>
    /// Must be called before the dialog closes to have effect; passing 0 disables the close
    /// command.
    /// </summary>
    public void SetOnCloseCommand(uint command) { m_onCloseCommand = command; }
}

/** ************************* CBLOODWINDOW ***************************** */
/**
 * CBloodWindow implements a frame window
 *
 */
public class CBloodWindow : Window
{
    /// <summary>
    /// TITLE_WIDTH is the minimum title width used by SetTitle and BORDER_OFFSET the inset used by
    /// the background painters; both convert to int at use.
    /// </summary>
    public static float         DLG_MOVE_TIME_SEC               = 0.7f;
    public static SScreenAdaptingConstant TITLE_WIDTH           = new SScreenAdaptingConstant(160,   320, -1);
    public static SScreenAdaptingConstant BORDER_OFFSET         = new SScreenAdaptingConstant(3,       6, -1);

    // Bg images
    private ImageRes            m_imgBg                         = new ImageRes();

    // Frame Images
    private ImageRes            m_frameDown                     = new ImageRes();
    private ImageRes            m_frameDownLeft                 = new ImageRes();
    private ImageRes            m_frameDownRight                = new ImageRes();
    private ImageRes            m_frameLeft                     = new ImageRes();
    private ImageRes            m_frameRight                    = new ImageRes();
    private ImageRes            m_frameTop                      = new ImageRes();
    private ImageRes            m_frameTopLeft                  = new ImageRes();
    private ImageRes            m_frameTopRight                 = new ImageRes();

    // Bg effect images
    private ImageRes            m_imgBgDownLeft                 = new ImageRes();
    private ImageRes            m_imgBgDownRight                = new ImageRes();
    private ImageRes            m_imgBgTopRight                 = new ImageRes();

    // Text params
    private XString             m_title                         = new XString();
    /// Dimensions
    private int                 m_contentY;
    /// <summary>
    /// m_contentY holds the top-left frame image height and marks where content starts;
    /// m_titleWidth stays 0 until SetTitle and feeds GetCenterWidth.
    /// </summary>
    private int                 m_titleWidth;

    /// <summary>
    /// Title font loaded once in the constructor, used both by the title TextWindow and for
    /// measuring in SetTitle.
    /// </summary>
    private com.zenmetor.shared.CFont m_pFont;

    // Frame windows
    private Window              m_contentWindow;
    private TextWindow          m_pTitleText;
    private Window              m_pBgWindow;

    /// <summary>
    /// Returns a plain window holding nine frame pieces in a three-by-three grid, first index
    /// column and second row. Corners are single images, top and bottom edges tile horizontally,
    /// side edges tile vertically and the centre tile fills the content cell. Each piece gets its
    /// own new ImageRes.
    /// </summary>
    private Window CreateBg()
    {
        Window pBg = new Window(false);

        ImageWindow pTopLeft = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, new ImageRes("SUR_SHOP_FRAME_TOP_LEFT"));
        pBg.AddToFront(pTopLeft, 0, 0);

        ImageWindow pTop = new ImageWindow(ImageWindow.EFillType.FT_HORIZ, new ImageRes("SUR_SHOP_FRAME_TOP"));
        pBg.AddToFront(pTop, 1, 0);

        ImageWindow pTopRight = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, new ImageRes("SUR_SHOP_FRAME_TOP_RIGHT"));
        pBg.AddToFront(pTopRight, 2, 0);

        ImageWindow pLeft = new ImageWindow(ImageWindow.EFillType.FT_VERT, new ImageRes("SUR_SHOP_FRAME_LEFT"));
        pBg.AddToFront(pLeft, 0, 1);

        ImageWindow pContent = new ImageWindow(ImageWindow.EFillType.FT_CONTENT, new ImageRes("SUR_SHOP_BG_TILE"));
        pBg.AddToFront(pContent, 1, 1);

        ImageWindow pRight = new ImageWindow(ImageWindow.EFillType.FT_VERT, new ImageRes("SUR_SHOP_FRAME_RIGHT"));
        pBg.AddToFront(pRight, 2, 1);

        ImageWindow pDownLeft = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, new ImageRes("SUR_SHOP_FRAME_DOWN_LEFT"));
        pBg.AddToFront(pDownLeft, 0, 2);

        ImageWindow pDown = new ImageWindow(ImageWindow.EFillType.FT_HORIZ, new ImageRes("SUR_SHOP_FRAME_DOWN"));
        pBg.AddToFront(pDown, 1, 2);

        ImageWindow pDownRight = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, new ImageRes("SUR_SHOP_FRAME_DOWN_RIGHT"));
        pBg.AddToFront(pDownRight, 2, 2);

        return pBg;
    }

    /// <summary>
    /// Draws the left part of the frame with direct graphics calls: background tile inset by
    /// BORDER_OFFSET, then top edge, left edge, corners and bottom edge. Edge lengths subtract the
    /// corner sizes so tiles stop where corners begin, and heights subtract m_contentY.
    /// </summary>
    protected void PaintLeft(ref ICGraphics2d g)
    {
        DrawTileImageRect(ref g, m_imgBg.Surface, (int)BORDER_OFFSET, 5,
                          GetLeftWidth(),
                          Height() - m_contentY - (int)BORDER_OFFSET);

        DrawTileImageHoriz(ref g, m_frameTop.Surface, ImageWidth(m_frameTopLeft), 0, GetLeftWidth() - ImageWidth(m_frameTopLeft));
        DrawTileImageVert(ref g, m_frameLeft.Surface, 0, ImageHeight(m_frameTop),
                          Height() - ImageHeight(m_frameTopLeft) - ImageHeight(m_frameDownLeft) - m_contentY);

        DrawImage(ref g, m_frameTopLeft, 0, 0, 0, 0);
        DrawImage(ref g, m_frameDownLeft, 0, Height() - ImageHeight(m_frameDownLeft) - m_contentY, 0, 0);
        DrawTileImageHoriz(ref g, m_frameDown, ImageWidth(m_frameDownLeft), Height() - ImageHeight(m_frameDown) - m_contentY, GetLeftWidth() - ImageWidth(m_frameDownLeft));
    }

    /// <summary>
    /// Shifts the origin by left plus centre width in fixed point, draws the right part of the
    /// frame relative to it, then shifts back by the same amount; the translate pair must stay
    /// balanced or later drawing is offset.
    /// </summary>
    protected void PaintRight(ref ICGraphics2d g)
    {
        g.Translate(CMathFixed.Int32ToFixed(GetLeftWidth() + GetCenterWidth()), 0);

        DrawTileImageRect(ref g, m_imgBg.Surface, 0, 5,
                          GetLeftWidth() - (int)BORDER_OFFSET,
                          Height() - (int)BORDER_OFFSET);

        DrawTileImageHoriz(ref g, m_frameTop, 0, 0, GetRightWidth() - ImageWidth(m_frameTopRight));
        DrawImage(ref g, m_frameTopRight, GetRightWidth(), 0, 2, 0);

        DrawTileImageVert(ref g, m_frameRight.Surface, GetRightWidth() - ImageWidth(m_frameRight),
                          ImageHeight(m_frameTopRight), Height() - ImageHeight(m_frameTopRight) - ImageHeight(m_frameDownRight) - m_contentY);

        DrawImage(ref g, m_frameDownRight, GetRightWidth() - ImageWidth(m_frameDownRight), Height() - m_contentY - ImageHeight(m_frameDownRight), 0, 0);
        DrawTileImageHoriz(ref g, m_frameDown, 0, Height() - m_contentY - ImageHeight(m_frameDown), GetRightWidth() - ImageWidth(m_frameDownRight));

        g.Translate(-CMathFixed.Int32ToFixed(GetLeftWidth() + GetCenterWidth()), 0);
    }

    /// <summary>
    /// Under an origin shifted by the left width, draws the centre background, top and bottom edges
    /// widened by a small adapted overlap, and the uppercase title centred at half the strip width
    /// and half the top frame height, then undoes the shift.
    /// </summary>
    protected void PaintCenter(ref ICGraphics2d g)
    {
        g.Translate(CMathFixed.Int32ToFixed(GetLeftWidth()), 0);

        DrawTileImageRect(ref g, m_imgBg.Surface, 0, 5, GetCenterWidth(), Height());
        SScreenAdaptingConstant offset = new SScreenAdaptingConstant(2,    4, -1);

        DrawTileImageHoriz(ref g, m_frameTop, ImageWidth(m_frameTopLeft) - (int)offset, 0, GetCenterWidth() + (int)offset * 2);
        DrawTileImageHoriz(ref g, m_frameDown, -(int)offset, Height() - ImageHeight(m_frameDown), GetCenterWidth());

        DrawFontText(ref g, m_pFont, (string)m_title, GetCenterWidth() / 2, ImageHeight(m_frameTopLeft) / 2, 36);
        g.Translate(-CMathFixed.Int32ToFixed(GetLeftWidth()), 0);
    }

    /// <summary>
    /// Places the three decoration images inset by BORDER_OFFSET at the bottom-left, bottom-right
    /// and top-right, the top one measured down from m_contentY.
    /// </summary>
    protected void PaintBgEffects(ref ICGraphics2d g)
    {
        DrawImage(ref g, m_imgBgDownLeft,
                         (int)BORDER_OFFSET, Height() - ImageHeight(m_imgBgDownLeft) - (int)BORDER_OFFSET, 0, 0);
        DrawImage(ref g, m_imgBgDownRight,
                         Width() - (int)BORDER_OFFSET, Height() - ImageHeight(m_imgBgDownRight) - (int)BORDER_OFFSET, 2, 0);
        DrawImage(ref g, m_imgBgTopRight,
                         Width() - (int)BORDER_OFFSET, m_contentY + (int)BORDER_OFFSET, 2, 0);
    }

    protected Window GetContentWindow() { return m_contentWindow; }
    protected int GetContentY() { return m_contentY; }
    /// <summary>
    /// The centre strip is the title width plus 160; left and right share the rest by integer
    /// division. Example: Width 800 and title width 320 give centre 480 and 160 per side; at Width
    /// 801 each side is still 160.
    /// </summary>
    protected int GetCenterWidth() { return m_titleWidth + 10 + 150; }
    protected int GetLeftWidth() { return (Width() - GetCenterWidth()) / 2; }
    protected int GetRightWidth() { return (Width() - GetCenterWidth()) / 2; }

    /// <summary>
    /// Fades the window from transparent to opaque over 0.7 seconds with an out-expo curve as it
    /// opens.
    /// </summary>
    public override void OnStartupEasy()
    {
        EasyParams easyParams = new EasyParams(this, EasyLib.EMethod.OUT_EXPO);
        easyParams.SetFullTime(0.7f);
        easyParams.SetOpacity(0f, 1f);
        StartEasy(ref easyParams, FLAG_OPENING);
    }

    /// <summary>
    /// All frame and decoration images are created before any size is read, since m_contentY needs
    /// the top-left frame height. Then the background, a title strip of 10% height and the content
    /// window starting at m_contentY are added.
    /// </summary>
    public CBloodWindow() : base(false)
    {
        m_titleWidth = 0;

        //Frame images
        m_frameTop.Create("SUR_SHOP_FRAME_TOP");
        m_frameTopLeft.Create("SUR_SHOP_FRAME_TOP_LEFT");
        m_frameTopRight.Create ("SUR_SHOP_FRAME_TOP_RIGHT");
        m_frameLeft.Create ("SUR_SHOP_FRAME_LEFT");
        m_frameDownLeft.Create ("SUR_SHOP_FRAME_DOWN_LEFT");
        m_frameDown.Create ("SUR_SHOP_FRAME_DOWN");
        m_frameRight.Create ("SUR_SHOP_FRAME_RIGHT");
        m_frameDownRight.Create ("SUR_SHOP_FRAME_DOWN_RIGHT");

        // Bg effects
        m_imgBgDownLeft.Create("SUR_SHOP_BG_DOWN_LEFT");
        m_imgBgDownRight.Create("SUR_SHOP_BG_DOWN_RIGHT");
        m_imgBgTopRight.Create("SUR_SHOP_BG_TOP_RIGHT");

        m_contentY = ImageHeight(m_frameTopLeft);

        m_pFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_NAMES_29_WHITE);

        m_imgBg.Create("SUR_SHOP_BG_TILE");

        // The background goes in first so the title strip and content window sit in front of it.
        m_pBgWindow = CreateBg();
        AddToFront(m_pBgWindow);

        // Title text
        Window pUpWindow = new Window(false);
        m_pTitleText = new TextWindow();
        m_pTitleText.SetFont(m_pFont);
        m_pTitleText.SetAlign(12);
        pUpWindow.AddToFront(m_pTitleText);
        AddToFront(pUpWindow, 0, 0);
        pUpWindow.SetPercentHeight(10, 0,0);

        // Content window
        m_contentWindow = new Window(false);
        m_contentWindow.SetLayoutType(Window.ELayoutType.LT_SIMPLE);
        // The content rect comes from Width() and Height() as they are at construction, under
        // simple layout.
        m_contentWindow.SetRect(Left(), GetContentY(), Width(), Height() - GetContentY(), false);
        AddToFront(m_contentWindow);
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    /// <summary>
    /// Uppercases the title and measures it with the title font plus 20 pixels times App.Scale(),
    /// keeping at least TITLE_WIDTH. Example: a 100-pixel title at scale 2 gives 140, raised to the
    /// minimum if that is larger. The result changes GetCenterWidth and with it every paint
    /// helper's split.
    /// </summary>
    public void SetTitle(XString title)
    {
        m_title = title.Upper();
        m_titleWidth = m_pFont.MeasureTextWidth(m_title.ToChar()) + 20 * App.Scale();
        m_titleWidth = MathLib.Max((int)TITLE_WIDTH, m_titleWidth);
        m_pTitleText.SetText((string)m_title);
    }

    /// <summary>
    /// Adds the three decoration images, each aligned to a corner, as a new layer inside
    /// m_pBgWindow. It needs m_pBgWindow from the constructor, so subclasses call it in their own
    /// constructors; each call adds another layer.
    /// </summary>
    protected void CreateBgEffects()
    {
        Window pBg = new Window(false);
        ImageWindow pDownLeft = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, m_imgBgDownLeft);
        pDownLeft.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        //ALIGN_BOTTOM | ALIGN_LEFT
        pDownLeft.SetAlign(17);
        pBg.AddToFront(pDownLeft);

        ImageWindow pDownRight = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, m_imgBgDownRight);
        pDownRight.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        //ALIGN_BOTTOM | ALIGN_RIGHT
        pDownRight.SetAlign(18);
        pBg.AddToFront(pDownRight);

        ImageWindow pUpRight = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, m_imgBgTopRight);
        pUpRight.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        //ALIGN_TOP | ALIGN_RIGHT
        pUpRight.SetAlign(10);
        pBg.AddToFront(pUpRight);

        m_pBgWindow.AddToFront(pBg);
    }
};

/** ************************* CEQUIPWEAPONWINDOW ***************************** */
/**
 * CEquipWeaponWindow implements window for selecting weapon to equip.
 */
public class CEquipWeaponWindow : CBloodWindow
{
    /// <summary>
    /// Opaque command ids; CMD_BACK has the same value as in CIntroduceItemWindow.
    /// </summary>
    private const uint CMD_SLOT_1     = 1968363318u;
    private const uint CMD_SLOT_2     = 1968297782u;
    private const uint CMD_EQUIP_BACK = 2164595508u;
    private const uint CMD_BACK       = 2535475076u;
    private const uint CMD_EQUIP_OK   = 3132754117u;

    /// <summary>
    /// Slot 1 and 2 weapon ids when the window opened, and the weapon being placed; slot commands
    /// mix these and back restores the first two.
    /// </summary>
    protected int m_initialPrimaryWeaponId;
    protected int m_initialSecondWeaponId;
    protected int m_equipedWeaponId;

    public override void Paint(ref ICGraphics2d g)
    {
        base.Paint(ref g);
    }

    /// <summary>
    /// Each slot command applies at once and starts from the initial pair, so picking slot 2 after
    /// slot 1 undoes slot 1. Example with initial 3 and 7 and weapon 5: slot 1 gives (5, 7), slot 2
    /// gives (3, 5), back gives (3, 7). Other commands are ignored and the base handler is not
    /// called.
    /// </summary>
    public override void OnCommand(ref Event e)
    {
        uint cmd = e.m_cmd;

        if (cmd == CMD_SLOT_1)
        {
            SetWeapons(m_equipedWeaponId, m_initialSecondWeaponId);
        }
        else if (cmd == CMD_SLOT_2)
        {
            SetWeapons(m_initialPrimaryWeaponId, m_equipedWeaponId);
        }
        else if (cmd == CMD_EQUIP_BACK || cmd == CMD_BACK)
        {
            SetWeapons(m_initialPrimaryWeaponId, m_initialSecondWeaponId);
            Close();
        }
        else if (cmd == CMD_EQUIP_OK)
        {
            // Closes and then saves the player, keeping whatever pair the last slot command set.
            Close();
            DRADARIA_Player.GetInstance().Save();
        }
    }

    public override void OnClosed()
    {
    }

    // Helper methods
    protected Window CreateSlotButton(int slotId, uint command)
    {
        Window buttonWindow = new Window(false);

        DRADARIA_WeaponButton btn = new DRADARIA_WeaponButton(0, slotId, true, false, 0);
        btn.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        btn.SetOutsetSpacing(0, -20);
        btn.SetFlag(FLAG_USE_DISPLAY_CLIP_AREA, true);
        btn.SetAlign(36); //ALIGN_HCENTER_VCENTER
        btn.setCommand(command, null, null, null);

        buttonWindow.AddToFront(btn);

        return buttonWindow;
    }

    /// <summary>
    /// Wraps a centred resource string in a plain window for the same cell placement.
    /// </summary>
    protected Window CreateTextWindow(string textId)
    {
        Window textWindow = new Window(false);

        TextWindow text = new TextWindow((XString)ResString(textId), CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        text.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        //ALIGN_HCENTER | ALIGN_VCENTER
        text.SetAlign(36);

        textWindow.AddToFront(text);

        return textWindow;
    }

    /// <summary>
    /// Writes both slots on the gameplay manager on every call, so each call sets the whole pair.
    /// </summary>
    protected void SetWeapons(int primaryId, int secondaryId)
    {
        App.DGH().GetGamePlayManager().SetWeapon01(primaryId);
        App.DGH().GetGamePlayManager().SetWeapon02(secondaryId);
    }

    /// <summary>
    /// The base constructor runs first, so m_pBgWindow exists for CreateBgEffects. Cells 0 to 4 of
    /// one column hold the prompt, slot 1 label, slot 1 button, slot 2 label and slot 2 button;
    /// back and OK go in the content window's bottom corners. The starting pair is read last.
    /// </summary>
    public CEquipWeaponWindow(int equipedWeaponId)
    {
        m_equipedWeaponId = equipedWeaponId;

        CreateBgEffects();
        SetTitle((XString)ResString("IDS_EQUIP"));

        Window pWindow = new Window(false);
        pWindow.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        pWindow.SetAlign(12);
        pWindow.SetPercentWidth(50, 0,0);
        pWindow.SetPercentHeight(80, 0,0);
        pWindow.SetWidthByContent(0, 400);

        GetContentWindow().AddToFront(pWindow);

        Window pText = CreateTextWindow("IDS_SELECT_SLOT");
        pText.SetPercentHeight(15, 0,0);
        pText.SetLayoutType(Window.ELayoutType.LT_CELL);
        pText.SetCellPos(0, 0, 1, 1);
        pText.SetWidthByContent(0, 370);

        pWindow.AddToFront(pText);

        Window pText1 = CreateTextWindow("IDS_MENU_WEAPON_SLOT1");
        pText1.SetPercentHeight(15, 0,0);
        pText1.SetLayoutType(Window.ELayoutType.LT_CELL);
        pText1.SetCellPos(0, 1, 1, 1);

        pWindow.AddToFront(pText1);

        Window pSlot1 = CreateSlotButton(0, CMD_SLOT_1);
        pSlot1.SetLayoutType(Window.ELayoutType.LT_CELL);
        pSlot1.SetCellPos(0, 2, 1, 1);

        pWindow.AddToFront(pSlot1);

        Window pText2 = CreateTextWindow("IDS_MENU_WEAPON_SLOT2");
        pText2.SetPercentHeight(15, 0,0);
        pText2.SetLayoutType(Window.ELayoutType.LT_CELL);
        pText2.SetCellPos(0, 3, 1, 1);

        pWindow.AddToFront(pText2);

        Window pSlot2 = CreateSlotButton(1, CMD_SLOT_2);
        pSlot2.SetLayoutType(Window.ELayoutType.LT_CELL);
        pSlot2.SetCellPos(0, 4, 1, 1);

        pWindow.AddToFront(pSlot2);

        CImageButton pBackButton = new CImageButton();
        pBackButton.AddImage("IDB_SHOP_BACK_BUTTON", 0, 0);
        pBackButton.SetText((XString)ResString("IDS_MENU_BACK"), 12, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE), 5 * App.Scale(), 0);
        pBackButton.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        //ALIGN_BOTTOM_LEFT
        pBackButton.SetAlign(17);
        pBackButton.setCommand(CMD_EQUIP_BACK, null, null, null);
        pBackButton.SetOutsetSpacing(0, 10 * App.Scale(), 2 * App.Scale(), 10 * App.Scale());

        GetContentWindow().AddToFront(pBackButton);

        // Shares the back button's image and differs only in text, corner alignment and command.
        CImageButton pOkButton = new CImageButton();
        pOkButton.AddImage("IDB_SHOP_BACK_BUTTON", 0, 0);
        pOkButton.SetText((XString)ResString("IDS_SK_OK"), 12, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE), 5 * App.Scale(), 0);
        pOkButton.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        //ALIGN_BOTTOM_RIGHT
        pOkButton.SetAlign(18);
        pOkButton.setCommand(CMD_EQUIP_OK, null, null, null);
        pOkButton.SetOutsetSpacing(0, 10 * App.Scale(), 2 * App.Scale(), 10 * App.Scale());

        GetContentWindow().AddToFront(pOkButton);

        // If either GetWeapon01 or GetWeapon02 returns null, getId throws NullReferenceException,
        // so both slots must hold a weapon when the window is created.
        m_initialPrimaryWeaponId = App.DGH().GetGamePlayManager().GetWeapon01().getId();
        m_initialSecondWeaponId = App.DGH().GetGamePlayManager().GetWeapon02().getId();
    }
}
