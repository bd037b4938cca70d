/*
 * Lets the player pick the weapon for one of two gear slots. The constructor builds a large
 * preview image, a name label, a stats panel and a scrolling list of weapon buttons, then shows
 * the weapon already in the slot. Pressing an owned weapon's button makes it m_currItemId and
 * redraws the preview and stats; pressing a locked one opens a shop info window. The slot is
 * written only by the back or tutorial-exit command, and that command is held while the tutorial
 * forbids closing.
 */
using System.Linq;
using com.zenmetor.shared;
using Microsoft.Xna.Framework;

public class CMainItemScreen : CBaseScreen
{
    // Commands. SetCurrentItem tunnels the same three as CChoiseItemScreen.SetCurrentItem, an item
    // button the same as CChoiseItemScreen's; assign is the base screen's two back commands, so
    // leaving the screen writes the pick. The ids with no counterpart are used only here.
    private const uint CMD_ITEM_TABLE_NAME = GlobalEventIds.EventId_UpdateWeaponCaption, CMD_UNBLINK_BUY = GlobalEventIds.EventId_UpdateWeaponBar;
    private const uint CMD_UPDATE_INFO = GlobalEventIds.EventId_UpdateWeaponImage, CMD_CHOOSE_ITEM_DETAILED = GlobalEventIds.EventId_ItemButtonPressed;
    private const uint CMD_CHOOSE_ITEM = GlobalEventIds.EventId_MainItemButtonPressed, CMD_ASSIGN_ITEM = Commands.CMD_BACK;
    private const uint CMD_SELECT_ITEMTYPE = 3882820344u, CMD_TUTORIAL_CHOOSE_BUTTON = Commands.CMD_PP_EXIT_BACK;
    private const uint CMD_PURCHASE_TUTORIAL_CLICKED = 776097049u, CMD_SWITCH_TO_CURRENT_PAGE = 3384046294u;

    private SScreenAdaptingConstant MARGIN_WEAPON_PANEL = new SScreenAdaptingConstant(2, 4);
    private SScreenAdaptingConstant MARGIN_UPGRADE_PANEL = new SScreenAdaptingConstant(7, 14);
    private SScreenAdaptingConstant MARGIN_MENU_BUTTON = new SScreenAdaptingConstant(15, 30);
    /// <summary>
    /// Height of each one-line palette row in the weapon list.
    /// </summary>
    private SScreenAdaptingConstant WEAPON_SELECT_HEIGHT = new SScreenAdaptingConstant(95, 205, 205);

    /// <summary>
    /// Values of the first parameter of CMD_SELECT_ITEMTYPE: 0 opens the change screen, 1 the
    /// upgrade screen.
    /// </summary>
    public enum ButtonType
    {
        BUTTON_CHANGE,
        BUTTON_UPGRADE
    }
    /// <summary>
    /// m_type is compared with TYPE_WEAPON; for any other type the slot lookups return 0 and no
    /// item counts as available.
    /// </summary>
    public enum GearType
    {
        TYPE_WEAPON,
        TYPE_GEAR
    }

    private ImageRes m_backgroundImage = new ImageRes();
    private ImageWindow m_weaponImageWindow;
    private TextWindow m_weaponNameWindow;
    
    /// <summary>
    /// Holds the weapon list; CMD_CHOOSE_ITEM closes it and adds a rebuilt one.
    /// </summary>
    Window content;

    /// <summary>
    /// A GearType stored as int.
    /// </summary>
    int m_type;
    /// <summary>
    /// 0 is the first weapon slot; any other value is treated as the second.
    /// </summary>
    int m_slot;
    /// <summary>
    /// Weapon shown on the screen; it reaches the slot only through SetCurrentItemToSlot when the
    /// screen is left.
    /// </summary>
    int m_currItemId;

    public CMainItemScreen(int type, int slot): base(false, false, true, false, true)
    {
        m_type = type;
        m_slot = slot;
        m_currItemId = GetCurrentItemInSlotId();

        SetTitleText(m_slot == 0 ? ResString("IDS_MENU_WEAPON_SLOT1") : ResString("IDS_MENU_WEAPON_SLOT2"));

        Window imageWindow;
        // The ref hands back the inner image window, which SetImageItem needs before it is first
        // called below.
        GetContentContainter().AddToFront(imageWindow = createWeaponImage(ref m_weaponImageWindow));
        // The negative outset of one title-bar height offsets the preview by that amount.
        imageWindow.SetOutsetSpacing(-GetTitleBarHeight(), 0, 0, 0);


        SetImageItem(GetCurrentItemInSlotId());

        m_backgroundImage.Create(BACKGROUND_ID);


        Window bottompanel = new Window(false);
        bottompanel.SetPercentHeight(85, 0, 0);
        bottompanel.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        bottompanel.SetAlign(8);

        ImageWindow img = new ImageWindow(ImageWindow.EFillType.FT_HORIZ, new ImageRes("SUR_BG_BORDER"));
        bottompanel.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        bottompanel.SetAlign(16);
        bottompanel.AddToFront(img);
        GetContentContainter().AddToFront(bottompanel);

        content = CreateChoiseScrolling();
        GetContentContainter().AddToFront(content);

        Window rightInformation = new Window(false);
        rightInformation.SetPercentHeight(55, 0, 0);
        rightInformation.SetPercentWidth(80, 0, 0);
        rightInformation.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        rightInformation.SetAlign(2);

        m_weaponNameWindow = new TextWindow("TEST", CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        m_weaponNameWindow.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        m_weaponNameWindow.SetAlign(12);
        rightInformation.AddToFront(m_weaponNameWindow);

        // legend must exist before SetCurrentItem below, which clears it and adds a fresh stats
        // panel.
        legend = new Window(false);
        legend.setDebugBorders(true);
        legend.SetPercentHeight(50, 0, 0);
        legend.SetPercentWidth(40, 0, 0);
        legend.SetOutsetSpacing((int)new SScreenAdaptingConstant(50, 50, 100), 0, 0, (int)new SScreenAdaptingConstant(5, 5, 10));
        GetContentContainter().AddToFront(legend);
               
        GetContentContainter().AddToFront(rightInformation);


        // These run after the name window and legend are created, because both write into them.
        SetNameItem(GetCurrentItemInSlotId());
        SetCurrentItem(GetCurrentItemInSlotId());
    }

    /// <summary>
    /// Static and free of screen state: it returns the framed container and passes the empty inner
    /// ImageWindow out through the ref, so the caller can set the weapon picture later.
    /// </summary>
    public static Window createWeaponImage(ref ImageWindow weaponImageWindow)
    {
        Window background = null;
        Window window = ServiceWindows.createTD(null, ServiceWindows.CONTENT_BY_BOTH);

        window.AddToFront(background = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, new ImageRes("SUR_SHOP_BACKGROUND")));
        background.SetAlign(12);

        window.AddToFront(weaponImageWindow = new ImageWindow());
        weaponImageWindow.SetAlign(36);
        window.SetAlign(10);

        return window;
    }

    /// <summary>
    /// Looks the weapon up by id and shows its big image; SetNameItem does the same for the
    /// upper-cased name.
    /// </summary>
    void SetImageItem(int id)
    {
        CDH_Weapon weapon = App.WeaponsManager().getWeaponById(id);   
        ICRenderSurface bigImage = weapon.getBigImage();
        m_weaponImageWindow.SetImage(bigImage);
    }

    void SetNameItem(int id)
    {
        CDH_Weapon weapon = App.WeaponsManager().getWeaponById(id);
        m_weaponNameWindow.SetText(weapon.getName().Upper());
    }


    /// <summary>
    /// For weapons, slot 0 reads Weapon01 and every other slot reads Weapon02; any non-weapon type
    /// returns 0.
    /// </summary>
    int GetCurrentItemInSlotId()
    {
        if(m_type == (int)GearType.TYPE_WEAPON)
        {
            if(m_slot == 0)
            {
                return App.DGH().GetGamePlayManager().GetWeapon01().getId();
            }
            else
            {
                return App.DGH().GetGamePlayManager().GetWeapon02().getId();
            }
        }

        return 0;
    }


    /// <summary>
    /// Rebuilds the list from current weapon data each time. Revert is applied while the vector
    /// holds only the available weapons; the unavailable ones are fetched into it afterwards, and
    /// then AddItems turns them into buttons.
    /// </summary>
    Window CreateChoiseScrolling()
    {
        Window window = new Window(false);
        CScrollWindow itemScrollWindow = new CScrollWindow(true);
        itemScrollWindow.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        itemScrollWindow.SetAlign(36);
        itemScrollWindow.SetPercentHeight(100);



        CVector<CDH_Weapon> items = new CVector<CDH_Weapon>();
        App.WeaponsManager().GetAvailableWeapons(ref items);
        items.Revert();
        App.WeaponsManager().GetUnavailableWeapons(ref items);
        AddItems(itemScrollWindow, ref items);

        window.SetPercentHeight(50);
        window.SetPercentWidth(100);
        window.AddToFront(itemScrollWindow);

        window.SetPercentHeight(50);
        window.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        window.SetAlign(16);
        
        window.setDebugBorders(true);


        return window;
    }

    private Window CreateLegend()
    {
        Window window = new Window(false);
        window.SetPercentHeight(100);
        window.SetPercentWidth(100);
             
        AddIconDescription(window, "SUR_ICON_DRIFT", ResString("IDS_ACCURACY_NAME"), 0, 0);
        AddIconDescription(window, "SUR_ICON_ACCURACY", ResString("IDS_RANGE_NAME"), 0, 1);
        AddIconDescription(window, "SUR_ICON_DAMAGE", ResString("IDS_DAMAGE_NAME"), 0, 2);
        AddIconDescription(window, "SUR_ICON_RATE_OF_FIRE", ResString("IDS_RATE_OF_FIRE_NAME"), 0, 3);

        return window;
    }

    Window legend;

    /// <summary>
    /// Lays out five rows, with icon and label in column 0 and a bar in column 1. Range, damage,
    /// rate and clip are shown against the manager's maxima; the clip bar shows the infinity sign
    /// when the weapon has no active ammo.
    /// </summary>
    private Window CreateWeaponStats(CDH_Weapon weapon)
    {
        Window window = new Window(false);
        Window items = new Window(false);
        items.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        items.SetAlign(33);
        items.SetPercentHeight(100);
        items.SetPercentWidth(80);
        items.CloseChilds();
        {
            AddIconDescription(items, "SUR_ICON_DRIFT", ResString("IDS_ACCURACY_NAME"), 0, 0);
            // Accuracy inverts wander against a fixed maximum of 100: wander 25 with a maximum
            // wander of 100 gives 104 - 25 = 79. The float cast keeps the division from
            // truncating.
            AddStatsBar(items, (int)(104 - (float)weapon.wanderAmount()/App.WeaponsManager().getMaxWander() * 100), 100, 1, 0, false);

            AddIconDescription(items, "SUR_ICON_ACCURACY", ResString("IDS_RANGE_NAME"), 0, 1);
            AddStatsBar(items, (int)weapon.effectiveRange(), App.WeaponsManager().getMaxRange(), 1, 1, false);

            AddIconDescription(items, "SUR_ICON_DAMAGE", ResString("IDS_DAMAGE_NAME"), 0, 2);
            AddStatsBar(items, weapon.damage(), App.WeaponsManager().getMaxDamage(), 1, 2, false);

            AddIconDescription(items, "SUR_ICON_RATE_OF_FIRE", ResString("IDS_RATE_NAME"), 0, 3);
            AddStatsBar(items, (int)weapon.getRPM(), App.WeaponsManager().getMaxRPM(), 1, 3, false);

            AddIconDescription(items, "SUR_ICON_CLIP", ResString("IDS_CLIP_NAME"), 0, 4);
            if (weapon.GetActiveAmmo() != null)
            {
                AddStatsBar(items, weapon.numOfShots(), App.WeaponsManager().getMaxNumOfShots(), 1, 4);
            }
            else
            {
                AddStatsBar(items, weapon.numOfShots(), App.WeaponsManager().getMaxNumOfShots(), 1, 4, true);
            }
        }
        window.AddToFront(items);

        return window;
    }

    /// <summary>
    /// Builds a bar scaled to value out of maxValue and places it in the parent's grid cell (col,
    /// row); isInfinite only replaces the bar's text.
    /// </summary>
    private void AddStatsBar(Window parent, int value, int maxValue, int col, int row, bool isInfinite = false)
    {
        DRADARIA_ProgressBar bar = new DRADARIA_ProgressBar(3, 100 * App.Scale(), -1);
        bar.SetDisplayMode(1);
        bar.SetMaxValue(maxValue);
        bar.SetCurrValue(value);
        bar.SetPercentWidth(80);
        bar.SetOutsetSpacing(4 * App.Scale(), 0, 0, 0);
        if (isInfinite)
        {
            bar.SetText("∞");
        }


        parent.AddToFront(bar, col, row);                
    }

    /// <summary>
    /// Mirror of GetCurrentItemInSlotId: for slot 0 it returns Weapon02's id and for slot 1
    /// Weapon01's, so AddItems can hide the weapon already held in the other slot.
    /// </summary>
    int GetAnotherSlotItemId()
    {
        if (m_type == (int)GearType.TYPE_WEAPON)
        {
            if (m_slot == 1)
            {
                return App.DGH().GetGamePlayManager().GetWeapon01().getId();
            }
            else
            {
                return App.DGH().GetGamePlayManager().GetWeapon02().getId();
            }
        }

        return 0;
    }

    /// <summary>
    /// Order matters: the stats are rebuilt into legend, then m_currItemId is stored before the
    /// three tunnel commands go out, so a CMD_UPDATE_INFO that reaches this screen reads the new
    /// id.
    /// </summary>
    private void SetCurrentItem(int id)
    {
        SetImageItem(id);
        
        {
          legend.CloseChilds();
          CDH_Weapon weapon = App.WeaponsManager().getWeaponById(id);
          Window stats = CreateWeaponStats(weapon);
          stats.setDebugBorders(true);
          stats.SetLayoutType(Window.ELayoutType.LT_ALIGN);
          stats.SetAlign(1);
          stats.SetPercentWidth(100);
          stats.SetPercentHeight(100);
          legend.AddToFront(stats);
        }

        
        m_currItemId = id;

        WindowApp.HandleTunnelCommand(CMD_ITEM_TABLE_NAME, id);
        WindowApp.HandleTunnelCommand(CMD_UNBLINK_BUY);
        WindowApp.HandleTunnelCommand(CMD_UPDATE_INFO);
    }

    /// <summary>
    /// Only weapon types can be available; for any other m_type, OnCommand treats every pressed
    /// item as one to buy.
    /// </summary>
    private bool ItemAvailable(int i)
    {
        if (m_type == (int)GearType.TYPE_WEAPON)
        {
            bool available = App.WeaponsManager().getWeaponById(i).isAvailable();
            return available;
        }

        return false;
    }

    /// <summary>
    /// Skips the weapon held by the other slot, so one weapon cannot be picked for both slots.
    /// Owned weapons get a weapon button with a name label, and the rest get a shop button with
    /// unlock level and point price; both kinds send CMD_CHOOSE_ITEM_DETAILED with the weapon id.
    /// </summary>
    private void AddItems(CScrollWindow scroll, ref CVector<CDH_Weapon> items)
    {
        CAutoArrangedWindow palette = new CAutoArrangedWindow(Width(), (int)WEAPON_SELECT_HEIGHT);
        palette.SetPercentHeight(100);
        palette.SetOneLineMode(true);

        for (int k = 0; k < items.Size(); k++)
        {            
            CDH_Weapon h = items.ElementAt(k);

            if (GetAnotherSlotItemId() == h.getId())
            {
                continue;
            }

            DRADARIA_Button button;

            if (h.isAvailable())
            {
                DRADARIA_WeaponButton b = new DRADARIA_WeaponButton(0, -1, true, false, h.getId());
                b.ShowName();
                b.SetLayoutType(Window.ELayoutType.LT_ALIGN);
                b.SetAlign(32);
                
                TextWindow name = new TextWindow(h.getName(), CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
                name.SetLayoutType(Window.ELayoutType.LT_ALIGN);
                name.SetAlign(20);

                b.AddToFront(name); 

                button = b;
            }
            else
            {
                CShopButtonWeapon b =
                    new CShopButtonWeapon(h.getName(), h.getUnlockLvl(), h.getPricePoints(), h.getId(), h.getShopImage());
                
                b.setDebugBorders(true);

                b.SetLayoutType(Window.ELayoutType.LT_ALIGN);
                b.SetAlign(32);
                
                button = b;
            }

            button.setDebugBorders(true);
            button.setWindowID(h.getId());
            button.setCommand(CMD_CHOOSE_ITEM_DETAILED, h.getId());

            // A false return from Add means the palette row has no room; the full row goes into
            // the scroll, and the button starts a new row of the same size.
            if(!palette.Add(button))
            {
                scroll.Add(palette);
                palette = new CAutoArrangedWindow(Width(), (int)WEAPON_SELECT_HEIGHT);
                palette.SetPercentHeight(100);
                palette.SetOneLineMode(true);


                palette.Add(button);
            }
            scroll.Add(palette);
        }
    }

    /// <summary>
    /// Opens the shop info window for the weapon as a modal, built from the weapons manager, the
    /// weapon item kind, the id and the weapon's stats string.
    /// </summary>
    private void ShowBuyWeaponWindow(int weaponId)
    {
        CDH_WeaponsManager manager = App.WeaponsManager();

        int levelUnlock = manager.getItemById(weaponId).getUnlockLvl();
        
        int priceInPoints = manager.getItemById(weaponId).getPricePoints();
        int priceInCredits = 0;
        if (manager.getItemById(weaponId).getPriceCredits() > 0)
        {
            priceInCredits = manager.getItemById(weaponId).getPriceCredits();
        }
        int priceInIAP = 0;
        if (manager.getItemById(weaponId).getPriceIAP() > 0)
        {
            priceInIAP = manager.getItemById(weaponId).getPriceIAP();
        }

        string itemName = manager.getItemById(weaponId).getName();
        ImageRes img = new ImageRes(manager.getItemById(weaponId).getShopImage());
        int id = weaponId;

        CDH_Weapon weapon = App.WeaponsManager().getWeaponById(id);
        
        CShopItemInfoWindow itemInfoWindow = new CShopItemInfoWindow(App.WeaponsManager(), (int)DRADARIA_Item.ITEM_WEAPON, id, weapon.statsStr(), true);
        AddModal(itemInfoWindow);
    }

    /// <summary>
    /// Slot 0 receives m_currItemId as Weapon01; every other slot receives it as Weapon02.
    /// </summary>
    private void SetCurrentItemToSlot()
    {
        if (m_slot == 0)
        {
            App.DGH().GetGamePlayManager().SetWeapon01(m_currItemId);
        }
        else
        {
            App.DGH().GetGamePlayManager().SetWeapon02(m_currItemId);
        }
    }

    private int GetCurrentItemId()
    {
        return m_currItemId;    
    }

    /// <summary>
    /// True only for a weapon not yet available whose unlock level the player has reached. Player
    /// level 7 with unlock level 5 gives true, level 4 gives false, and an available weapon always
    /// gives false.
    /// </summary>
    private bool CanPurchaseWeapon(int id)
    {
        CDH_Weapon weapon = App.WeaponsManager().getWeaponById(id);
        bool enoughLevel = DRADARIA_Player.GetInstance().GetLvl() >= weapon.getUnlockLvl();
        bool purchase = weapon.isAvailable() ? false : enoughLevel;
        return purchase;
    }

    /// <summary>
    /// Makes a two-cell row, with the icon in cell (0,0) and the text in cell (1,0), and puts it at
    /// (col, row) of parent.
    /// </summary>
    private void AddIconDescription(Window parent, string iconId, XString text, int col = 0, int row = 0)
    {
        Window window = new Window(false);
        window.SetPercentHeight(100);
        window.SetPercentWidth(100);
       
        ImageWindow icon = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, new ImageRes(iconId));
        icon.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        icon.SetAlign(36);
        window.AddToFront(icon, 0, 0);

        TextWindow txt = new TextWindow(text, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        txt.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        txt.SetAlign(33);
        window.AddToFront(txt, 1, 0);

        parent.AddToFront(window, col, row);
    }



    /// <summary>
    /// Tiles the background over the whole screen before base.Paint draws the child windows on top
    /// of it.
    /// </summary>
    public override void Paint(ref ICGraphics2d g)
    {
        DrawTileImageRect(ref g, m_backgroundImage.Surface, 0, 0, Width(), Height());
        base.Paint(ref g);
    }
    public override void OnCommand(ref Event e)
    {
        // Rebuilds the list so that availability and the other slot's exclusion are read again,
        // then selects the weapon named in the event.
        if (e.m_cmd == CMD_CHOOSE_ITEM)
        {
            content.Close();
            content = CreateChoiseScrolling();
            GetContentContainter().AddToFront(content);

            SetCurrentItem(e.ParamsUint(0));
        }
             
        // The base screen's back command and the tutorial exit both land here, and both end
        // handling without calling base.OnCommand.
        if (e.m_cmd == CMD_ASSIGN_ITEM || e.m_cmd == CMD_TUTORIAL_CHOOSE_BUTTON)
        {
            WindowApp.HandleTunnelCommand(CMD_PURCHASE_TUTORIAL_CLICKED);

            // While the tutorial forbids closing, this return leaves the slot unchanged and the
            // screen open.
            if (!App.TutorialManager().CanCloseWeaponChoice())
            {
                return;
            }

            SetCurrentItemToSlot();
            StartClosing();

            e.Clear();
            return;
        }
        else if (CMD_SELECT_ITEMTYPE == e.m_cmd)
        {                
            // Parameter 0 opens the change screen and 1 the upgrade screen, each as a modal on the
            // game layer; the event is cleared either way.
            if (e.ParamsUint(0) == (uint)ButtonType.BUTTON_CHANGE)
            {               
                App.GameLayer().AddModal(new CChoiseItemScreen(m_type, m_slot));
            }
            else if (e.ParamsUint(0) == 1)
            {

                App.GameLayer().AddModal(new CUpgradeItemScreen(m_type, m_slot));

                if (m_slot == 0)
                {
                    CDH_Weapon pGun = App.DGH().GetGamePlayManager().GetWeapon01();
                }
                else
                {
                    CDH_Weapon pLaser = App.DGH().GetGamePlayManager().GetWeapon02();
                } 
            }
            e.Clear();
        }       
        else if (e.m_cmd == CMD_UPDATE_INFO)
        {
            // Refreshes only the preview image and name from m_currItemId; the stats panel is left
            // as it is.
            SetImageItem(GetCurrentItemId());
            SetNameItem(GetCurrentItemId());
        }
        else if (e.m_cmd == CMD_CHOOSE_ITEM_DETAILED)
        {
            // Selecting an owned weapon saves player and challenge data at once, though the slot
            // itself is written only when the screen is left; a weapon not yet available opens the
            // buy window instead.
            if (ItemAvailable(e.ParamsUint(0)))
            {
                WindowApp.HandleTunnelCommand(CMD_SWITCH_TO_CURRENT_PAGE);
                SetCurrentItem(e.ParamsUint(0));
                DRADARIA_Player.GetInstance().Save();
                App.ChallengeManager().Save();
            }
            else
            {
                ShowBuyWeaponWindow(e.ParamsUint(0));
            }
        }
        base.OnCommand(ref e);
    }
    
    /// <summary>
    /// During the tutorial, the back button is set blinking whenever the tutorial manager asks for
    /// it.
    /// </summary>
    public override void Update()
    {
        if (App.TutorialManager().IsPlayerInTutorial() && App.TutorialManager().IsWeaponChoiceCloseBlink())
        {
            m_pBackButton.SetBlinking(true);
        }
        base.Update();
    }
};
