/*
 * A screen for picking the weapon held in one of two slots. The constructor shows the big image of
 * the slot's current weapon, fills a scrolling grid with one button per weapon, and adds a
 * WeaponPanel and a tiled background. Only type 0 touches weapons; any other type reads item id 0
 * and writes no slot. A button press sends EventId_ItemButtonPressed with the weapon id. OnCommand
 * hands it to SetCurrentItem, which updates the image, stores the weapon in the slot and tunnels
 * refresh commands, and then saves the player and challenge data.
 */
using Microsoft.Xna.Framework.Graphics;
using com.zenmetor.shared;
using DorreVan;

public class CChoiseItemScreen : CBaseScreen
{
    private static SScreenAdaptingConstant MARGIN_WEAPON_PANEL = new SScreenAdaptingConstant(2, 4, -1);
    private static SScreenAdaptingConstant SIZE_IMAGE = new SScreenAdaptingConstant(100, 200, -1);

    public CChoiseItemScreen(int type, int slot) : base(true, false, true, false, true)
    {
        m_type = type;
        m_slot = slot;

        SetTitleText(Window.ResString("IDS_MENU_CHANGE"));

        Window w = new Window(false);
        w.SetLayoutType(ELayoutType.LT_CELL);

        //create top_window
        AddToFront(CMainItemScreen.createWeaponImage(ref m_weaponImageWindow));
        // Relies on createWeaponImage having filled m_weaponImageWindow through its ref parameter
        // on the line above.
        SetImageItem(GetCurrentItemInSlotId());

        Window w4 = ServiceWindows.createTD(null, 0);
        w4.SetCellPos(0, 0, 1, 1);
        // (int)(60 * 1.0f) is 60.
        w4.SetPercentHeight((int)(60 * 1.0f), 0, 0);
        w.AddToFront(w4);

        w.AddToFront(CBaseScreen.createLineSplitter(0, 1));

        CreateChoiseScrolling(w);

        // Going through SetCurrentItem writes the current weapon back to its slot and sends the
        // refresh commands, not just the image update.
        if (m_type == 0)
        {
            if (m_slot == 0)
            {
                SetCurrentItem(App.DGH().GetGamePlayManager().GetWeapon01().getId());
            }
            else
            {
                SetCurrentItem(App.DGH().GetGamePlayManager().GetWeapon02().getId());
            }
        }

        GetContentContainter().AddToFront(w);

        m_backgroundImage.Create(BACKGROUND_ID);

        Window weaponPanel = new WeaponPanel(m_slot);

        AddToFront(weaponPanel);

        // Top outset is the title bar height plus 23 margins. For example, a margin of 2 and a
        // title bar of 40 give a top of 86 and a bottom of 2.
        weaponPanel.SetOutsetSpacing(GetTitleBarHeight() + 23 * (int)MARGIN_WEAPON_PANEL, 0, 0, (int)MARGIN_WEAPON_PANEL);
    }

    /// <summary>
    /// Buttons fill lines as wide as the screen. When line.Add rejects a button, the full line goes
    /// into the scroller and a new line starts with that button. The last line is added after the
    /// loop, so an empty line is added when no weapon qualifies.
    /// </summary>
    void CreateChoiseScrolling(Window parent)
    {
        CScrollWindow scrolling = new CScrollWindow(false);
        scrolling.SetLayoutType(Window.ELayoutType.LT_SIMPLE);

        CArrangedLine line = new CArrangedLine(Width(), 10);

        for (CDH_Weapon item = (CDH_Weapon)App.WeaponsManager().firstItem(); item != null; item = (CDH_Weapon)App.WeaponsManager().nextItem())
        {
            int id = item.getId();
            // Leaves out the weapon held by the other slot, so both slots cannot hold the same
            // weapon. Id 0 is left out as well.
            if (GetAnotherSlotItemId() == id)
            {
                continue;
            }

            if (id == 0)
            {
                continue;
            }

            CImageButton b = new CImageButton();
            b.AddImage("IDB_BUTTON_WEAPON", 0, 0);
            b.AddImage(item.getMenuImage(), 0, 0);
            b.setWindowID(id);

            // The weapon id travels as the command's first parameter and is read back in OnCommand
            // with ParamsUint(0).
            b.setCommand(GlobalEventIds.EventId_ItemButtonPressed, id, null, null);
            
            Window text = new DRADARIA_WeaponButton.Label(-1, item);
            text.SetAlign(10);
            b.AddToFront(text);

            if (!line.Add(b))
            {
                scrolling.Add(line);

                line = new CArrangedLine(Width(), 10);
                line.Add(b);
            }
        }
        
        scrolling.SetCellPos(0, 2, 1, 1);
        scrolling.Add(line);
        
        parent.AddToFront(scrolling);
    }

    void SetCurrentItem(int id)
    {
        SetImageItem(id);

        if (m_type == 0)
        {
            if (m_slot == 0)
            {
                App.DGH().GetGamePlayManager().SetWeapon01(id);
            }
            else
            {
                App.DGH().GetGamePlayManager().SetWeapon02(id);
            }
        }

        // These are sent after the slot is written, so a handler that reads the slot sees the new
        // id.
        WindowApp.HandleTunnelCommand(3345447829u, id, null, null);
        WindowApp.HandleTunnelCommand(2483799651u, null, null, null);
        WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_UpdateWeaponImage, null, null, null);
    }

    void SetImageItem(int id)
    {
        var it = App.WeaponsManager().getWeaponById(id).getBigImage();
        m_weaponImageWindow.SetImage(it);
    }

    /// <summary>
    /// For type 0, slot 0 maps to weapon 1 and any other slot value maps to weapon 2.
    /// </summary>
    int GetCurrentItemInSlotId()
    {
        if (m_type == 0)
        {
            if (m_slot == 0) return App.DGH().GetGamePlayManager().GetWeapon01().getId();
            return App.DGH().GetGamePlayManager().GetWeapon02().getId();
        }

        return 0;
    }
    
    /// <summary>
    /// Mirror of GetCurrentItemInSlotId: slot 1 gives weapon 1 and every other slot value gives
    /// weapon 2.
    /// </summary>
    int GetAnotherSlotItemId()
    {
        if (m_type == 0)
        {
            if (m_slot == 1) return App.DGH().GetGamePlayManager().GetWeapon01().getId();
            return App.DGH().GetGamePlayManager().GetWeapon02().getId();
        }

        return 0;
    }

    bool ItemAvailable(int i)
    {
        if (m_type == 0)
        {
            var it = App.WeaponsManager().getWeaponById(i);
            return it.isAvailable();
        }
        return false;
    }

    /// <summary>
    /// The background is tiled over the whole screen before the base paint, so the children draw
    /// over it.
    /// </summary>
    public override void Paint(ref com.zenmetor.shared.ICGraphics2d g)
    {
        DrawTileImageRect(ref g, m_backgroundImage.Surface, 0, 0, Width(), Height());
        base.Paint(ref g);
    }

    public override void OnCommand(ref Event e)
    {
        base.OnCommand(ref e);
        
        uint cmd = e.m_cmd;
        switch (cmd)
        {
            case GlobalEventIds.EventId_ItemButtonPressed:
                {
                    SetCurrentItem(e.ParamsUint(0));
                    // Saving after the slot write stores the new choice.
                    DRADARIA_Player.GetInstance().Save();
                    App.ChallengeManager().Save();
                }
                break;
        }
    }

    private ImageWindow m_weaponImageWindow;
    private TextWindow m_weaponNameWindow;
    int m_type;
    int m_slot;
    ImageRes m_backgroundImage = new ImageRes();
};
