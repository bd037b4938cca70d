/*
 * Provides a menu bar window. MenuButtonDesc holds the image id, command id and caption string id
 * for one button, and SetButtons turns a list of these into buttons laid out in cells inside a new
 * container. The bar tiles a background image over m_rect and draws a border line along the
 * window's width. It absorbs pointer presses that land strictly inside m_rect. m_rect starts at
 * (0,0) and is changed only by SetPos, SetWidth and SetHeight.
 */
using com.zenmetor.shared;

public class MenuButtonDesc
{
    public string imageId;
    public uint eventId;
    public string buttonStringId;

    /// <summary>
    /// The default constructor leaves both string ids null and the command 0.
    /// </summary>
    public MenuButtonDesc()
    {
       imageId       = null;
       eventId       = 0;
       buttonStringId = null;
    }
    public MenuButtonDesc(string _imageId,
                          uint   _eventid,
                          string _buttonStringId)
    {
       imageId       = _imageId;
       eventId       = _eventid;
       buttonStringId = _buttonStringId;
    }
}


public class DRADARIA_MainMenuBar : Window
{
    /// <summary>
    /// Commands of the menu bar buttons: the button ids of GlobalEventIds. Nothing else uses the
    /// leaderboard value.
    /// </summary>
    public enum EMainMenuBarEvent : uint
    {
        MMB_EVENT_PRESSED_SHOP = GlobalEventIds.EventId_ShopButton,
        MMB_EVENT_PRESSED_FACTIONS = GlobalEventIds.EventId_FactionsButton,
        MMB_EVENT_PRESSED_FRIENDS = GlobalEventIds.EventId_FriendsButton,
        MMB_EVENT_PRESSED_AVATARS = GlobalEventIds.EventId_BadgesButton,
        MMB_EVENT_PRESSED_PROFILE = GlobalEventIds.EventId_CareerButton,
        MMB_EVENT_PRESSED_ITEMS1 = GlobalEventIds.EventId_WeaponSlot1,
        MMB_EVENT_PRESSED_ITEMS = GlobalEventIds.EventId_WeaponSlot2,
        MMB_EVENT_PRESSED_LEADERBOARD = 3965878866u,
    }

    CVector<DRADARIA_MenuButton> m_buttons = new CVector<DRADARIA_MenuButton>();

    // coordinates on parent image; (0,0) by default
    CRectangle m_rect = new CRectangle();

    ImageRes m_bgImage = new ImageRes();
    ImageRes m_bgImageLine = new ImageRes();

    public DRADARIA_MainMenuBar(int x, int y, int width, int height)
        : base( false )
    {
       m_bgImage     = new ImageRes("IDB_HUD_BACKGROUND");
       m_bgImageLine = new ImageRes("SUR_BG_BORDER_FLIP");
    }

    private void ShowShopMenu()
    {
        // do nothing;
    }

    public override void Paint(ref com.zenmetor.shared.ICGraphics2d g)
    {
        DrawTileImageRect(ref g, m_bgImage.Surface, m_rect.m_x, m_rect.m_y, m_rect.m_dx, m_rect.m_dy);
        // The border line starts at (0,0) and spans the window width, not m_rect.
        DrawTileImageHoriz(ref g, m_bgImageLine, 0, 0, Width());
    }

    public override void OnPointerEvent(ref Event e)
    {
        switch (e.m_type)
        {
        case Event.EType.POINTER_PRESSED:
            int x = e.ParamsUint(0);
            int y = e.ParamsUint(1);
            // The comparisons are strict, so presses on the edge pass through. For example, with x
            // = 0 and dx = 100, a press at x = 50 is absorbed, while presses at 0 and 100 are not.
            if (x > m_rect.m_x && x < m_rect.m_x + m_rect.m_dx && y > m_rect.m_y 
                && y < m_rect.m_y + m_rect.m_dy)
            {
                // absorb pointer event; protect from weapon touch
                e.Clear();
            }
            break;
        }
    }

    protected virtual void ReleaseResources()
    {
        App.SurfaceManager().ReleaseSurface("IDB_HUD_BACKGROUND");

        // release buttons
        m_buttons.RemoveAllElements();
    }

    public override void OnCommand(ref Event e)
    {
    }

    public override void Dispose()
    {
        // Resources are released before the base window is disposed.
        ReleaseResources();
        base.Dispose();
    }

    public int GetX() 
    { 
        return m_rect.m_x; 
    }
    public int GetY()
    {
        return m_rect.m_y; 
    }

    public void SetPos(int x, int y)
    {
        m_rect.m_x = x;
        m_rect.m_y = y;
    }

    public void SetWidth(int width)
    {
        m_rect.m_dx = width;
    }

    public void SetHeight(int height)
    {
        m_rect.m_dy = height;
    }

    public void SetButtons(CVector<MenuButtonDesc> vDesc)
    {
        Window pButtonContainer = new Window(false);
        pButtonContainer.SetPercentHeight(90, 0, 0);

        pButtonContainer.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        pButtonContainer.SetAlign(CDesignerEnum.Align.ALIGN_BOTTOM);

        // Index i becomes column i of row 0 in a 1×1 cell, so the buttons sit side by side in list
        // order.
        for (int i = 0; i < vDesc.Size(); i++)
        {
            MenuButtonDesc desc = vDesc.ElementAt(i);
            DRADARIA_MenuButton button = new DRADARIA_MenuButton();

            button.setImage(desc.imageId);
            button.setCommand(desc.eventId);
            button.SetCaption(desc.buttonStringId);

            button.SetLayoutType(Window.ELayoutType.LT_CELL);
            button.SetCellPos( i, 0, 1, 1);

            pButtonContainer.AddToFront(button);
            // Each button is also kept in m_buttons so that ReleaseResources can remove them.
            m_buttons.AddElement(button);
        }

        // Every call adds a new container holding that call's buttons.
        AddToFront(pButtonContainer);
    }
};
