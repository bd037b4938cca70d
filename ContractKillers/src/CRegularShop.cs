/*
 * Builds and runs the in-game shop: a tabbed window with bank, weapons, energy, ammo and other
 * tabs, each filled with item buttons or weapon descriptions. These are laid out in two-row
 * auto-arranged containers, and a new container is opened inside the tab's scroll window whenever
 * one fills up. The constructor builds every tab once; later commands rebuild a single tab by
 * flushing its scroll window and refilling it from the matching item managers. Two bitmask fields
 * hold the weapon and other-item filters; the filter buttons toggle them and read them back
 * through delegates. Item clicks open an info window for the item's manager or start an in-app
 * purchase, and a static field keeps the shared shop instance.
 */
using System;
using com.zenmetor.shared;

public class CRegularShop : CShopWindow
{
    // Commands of the shop's own buttons: the GlobalEventIds ids of the filter and AdColony buttons.
    public const uint SWITCH_WEAPON_FILTER = GlobalEventIds.EventId_WeaponFilterPressed, CADCOLONY_BUTTON = GlobalEventIds.EventId_ShowAdColonyVideo;
    /// <summary>
    /// Bottom outset of the medkit/armor/pills caption on the other tab. Like every
    /// SScreenAdaptingConstant here, it holds three values and is cast to int where it is used.
    /// </summary>
    public static SScreenAdaptingConstant OTHER_CAPTION_OUTSET_BOTTOM = new SScreenAdaptingConstant(10, 20, 60);
    /// <summary>
    /// Height of every auto-arranged item container and of each weapon description, so one
    /// container row layout fits both item buttons and weapon cards.
    /// </summary>
    public static SScreenAdaptingConstant ARRANGED_WINDOW_HEIGHT = new SScreenAdaptingConstant(200, 370, 550);

    /**
     * Enumeration of defines.
     */
    enum EOtherCategory	
    {
        /// <summary>
        /// Values are single bits (2, 4, 8), so the other-item filter can hold any mix of them; ALL
        /// is their union, 14. Zero means no filter is set, and CreateOthersPage then shows every
        /// category.
        /// </summary>
        OTHER_CATHEGORY_NONE = 0,
        OTHER_CATHEGORY_HEALTH = (1 << 1),
        OTHER_CATHEGORY_ARMOR = (1 << 2),
        OTHER_CATHEGORY_PILLS = (1 << 3),
        OTHER_CATHEGORY_ALL = (OTHER_CATHEGORY_HEALTH | OTHER_CATHEGORY_ARMOR | OTHER_CATHEGORY_PILLS)
    };

    public static float PERCENTS(int i, float p)
    {
        return i / 100 * p;
    }

    /// <summary>
    /// Bitmask of CItem.EWeaponCategoryBit values set by the weapon filter buttons. Zero means no
    /// filter, and CreateWeaponsPage then lists every weapon.
    /// </summary>
    private int m_weaponFilter;
    /// <summary>
    /// Bitmask of EOtherCategory bits for the other tab; zero shows pills, medicants and armor
    /// together.
    /// </summary>
    private int m_otherFilter;
    private Window m_waitWindow;
    private CScrollWindow m_currencyWindow;
    private CScrollWindow m_ammoWindow;
    private CScrollWindow m_weaponWindow;
    /// <summary>
    /// Scroll window of the other tab. CreateOtherTab must create it before CreateOthersPage runs,
    /// because that method adds its pages to this window.
    /// </summary>
    private CScrollWindow m_pOtherWindow;    
    private TextWindow m_medkitTextWin;

    /// <summary>
    /// Shared shop returned by GetInstance; Dispose sets it back to null so the next request builds
    /// a fresh shop.
    /// </summary>
    private static CRegularShop m_instance = null;
    
    /// <summary>
    /// Toggles one weapon category bit and rebuilds the weapons tab. Example: with the handgun bit
    /// set, pressing sniper sets both bits; pressing handgun again leaves only sniper; clearing the
    /// last bit returns the mask to 0, and the page then shows every weapon.
    /// </summary>
    public void SwitchWeaponFilter(int filter)
    {
        // Old pages are flushed first so the rebuilt page does not stack on top of the previous
        // listing.
        m_weaponWindow.FlushPages();
        if (IsWeaponFilterEnabled(filter))
        {
            ResetWeaponFilter(filter);
        }
        else
        {
            SetWeaponFilter(filter);
        }
        CreateWeaponsPage(m_weaponWindow, null, (uint)m_weaponFilter);
    }

    /// <summary>
    /// Fills container with one button per visible item of manager, packing buttons into
    /// arrangedWindow and opening a new container of the same width whenever Add reports it full.
    /// It returns the last container, so a caller can pass it to the next call and let another
    /// manager's items continue filling the same partly used container. With zero items it returns
    /// null and adds nothing to container, including a passed arrangedWindow.
    /// </summary>
    private CAutoArrangedWindow CreatePage(CScrollWindow container, CItemManager manager, CAutoArrangedWindow arrangedWindow = null, int count = -1)
    {
        if (manager.getItemsCount() == 0)
        {
            return null;
        }
        // A null arrangedWindow gets a default-width container, so the first call for a tab can
        // pass null.
        if (arrangedWindow == null)
        {
            arrangedWindow = CreateItemsContainer();
        }

        int index = 0;
        for (CItem item = manager.firstItem(); item != null; item = manager.nextItem())
        {
            // Hidden items are skipped before counting, so they never use up the count limit.
            if (item.isHidden())
            {
                continue;
            }

            // A positive count caps how many visible items are shown; the default of -1, or 0,
            // means no cap.
            if ((count > 0) && (index == count))
            {
                break;
            }

            if (index >= manager.getItemsCount())
            {
                break;
            }

            index++;

            // The shown price follows a precedence: points are replaced by credits when credits
            // are positive, and both by the IAP price when that is positive. Example: points 500,
            // credits 20, IAP 0 gives 20.
            int lvl = item.getUnlockLvl();
            int price = item.getPricePoints();

            if (item.getPriceCredits() > 0)
            {
                price = item.getPriceCredits();
            }

            if (item.getPriceIAP() > 0)
            {
                price = item.getPriceIAP();
            }

            XString name = item.getName();
            ICRenderSurface image = item.getShopImage();
            int padding = item.GetImgPadding();
            CShopItemButton button = null;
            // Weapons get the weapon button type; every other item type gets a generic button that
            // keeps its manager and numeric item type, which OnCommand later switches on.
            if (item.getType() == CItem.EItemTypes.TYPE_WEAPON)
            {
                button = new CShopButtonWeapon(name, lvl, price, item.getId(), image);
            }
            else
            {
                button = new CShopItemButton(manager, (int)item.getType(), name, lvl, price, item.getId(), image, padding);
            }
            // The button passes itself as the command parameter, so OnCommand can read its type,
            // id and lock state from e.m_params[0].
            button.setCommand(CShopItemButton.CLICK, button);

            // On a full container, the full one is added to the scroll window and the button goes
            // into a new container with the old width, so every page of one tab is equally wide.
            if (!arrangedWindow.Add(button))
            {
                int width = arrangedWindow.Width();

                container.Add(arrangedWindow);
                arrangedWindow = CreateItemsContainer(width);
                arrangedWindow.Add(button);
            }
        }
        // The last, possibly partly filled, container is added here as well, because the loop only
        // adds containers that overflowed.
        container.Add(arrangedWindow);
        return arrangedWindow;
    }

    /// <summary>
    /// Builds the weapon listing: a weapon description card for each weapon whose category passes
    /// filter, packed into two-row containers added to the scroll window. Called with null from the
    /// constructor and from SwitchWeaponFilter after a flush.
    /// </summary>
    private CAutoArrangedWindow CreateWeaponsPage(CScrollWindow container, CAutoArrangedWindow arrangedWindow, uint filter)
    {
        if (arrangedWindow == null)
        {
            arrangedWindow = new CAutoArrangedWindow(this.Width() - (int)new SScreenAdaptingConstant(90, 200, 180), (int)CRegularShop.ARRANGED_WINDOW_HEIGHT);
            arrangedWindow.SetMaxRows(2);
        }

        // An empty window half the container's width is placed first as a spacer, so the first
        // page starts with blank space before the first card.
        Window dummy = new Window(false);
        dummy.SetLayoutType(Window.ELayoutType.LT_SIMPLE);
        dummy.SetSize(arrangedWindow.Width() / 2, arrangedWindow.Height());
        arrangedWindow.Add(dummy);

        // Id of a weapon read from the game config; that weapon is listed only while it reports
        // itself available.
        int specialWeaponID = App.DGH().GetGameConfig().GetIntegerValueByToken("GAME_UPDATE_WEAPON_PRESENT_ID", true);

        for (CDH_Weapon weapon = (CDH_Weapon)App.WeaponsManager().firstItem(); weapon != null; weapon = (CDH_Weapon)App.WeaponsManager().nextItem())
        {
            // A weapon is listed when its category bits overlap the filter, when the filter is 0
            // (no filter), or when the filter is exactly 61. Example: filter = sniper bit shows
            // sniper weapons only; filter = sniper | shotgun shows both kinds.
            if (((weapon.GetCategory() & filter) != 0) 
                || 
                (filter == 0) 
                || 
                (filter == 61))
            {
                if (weapon.getId() != specialWeaponID || 
                    weapon.isAvailable() == true)
                {
                    Window window = CreateWeaponDescription(weapon);
                    window.SetPercentHeight(90, 0, 0);

                    // When the card does not fit, a new container is opened for it, built with its
                    // own width constant and limited to two rows like the first one.
                    if (!arrangedWindow.Add(window))
                    {
                        container.Add(arrangedWindow);
                        arrangedWindow = new CAutoArrangedWindow(this.Width() - (int)new SScreenAdaptingConstant(90, 180, 180), (int)CRegularShop.ARRANGED_WINDOW_HEIGHT);
                        arrangedWindow.SetMaxRows(2);
                        arrangedWindow.Add(window);
                    }
                }
            }        
        }
        container.Add(arrangedWindow);
        return arrangedWindow;
    }

    /// <summary>
    /// Fills the other tab: an AdColony reward button first, then pills, medicants and armor, in
    /// that order, each category included when its filter bit is set or when no filter is set. Each
    /// CreatePage call continues the container returned by the previous one.
    /// </summary>
    private void CreateOthersPage()
    {
        // This container is narrower than the default one from CreateItemsContainer(), leaving
        // room for the filter column beside the scroll window.
        CAutoArrangedWindow arrangedWindow = CreateItemsContainer(this.Width() - (int)new SScreenAdaptingConstant(175, 250, 250));

        arrangedWindow.Add(CreateCustomButton("IDB_SHOP_ICON_ADCOLONY", "IDB_SQUARE_SHOP_ICON_ACTIVE_GREEN", Window.ResString("IDS_AWARD_CREDITS").ToUpper(), CRegularShop.CADCOLONY_BUTTON));      

        if (IsOtherFilterEnabled((int)EOtherCategory.OTHER_CATHEGORY_PILLS) || m_otherFilter == 0)
        {
            // The AdColony button sits in this container, so it reaches the scroll window only
            // through a CreatePage call that adds the container.
            arrangedWindow = CreatePage(m_pOtherWindow, App.GoPillManager(), arrangedWindow, -1);
        }

        if (IsOtherFilterEnabled((int)EOtherCategory.OTHER_CATHEGORY_HEALTH) || m_otherFilter == 0)
        {
            arrangedWindow = CreatePage(m_pOtherWindow, App.MedicantManager(), arrangedWindow, -1);
        }

        if (IsOtherFilterEnabled((int)EOtherCategory.OTHER_CATHEGORY_ARMOR) || m_otherFilter == 0)
        {
            arrangedWindow = CreatePage(m_pOtherWindow, App.ArmorManager(), arrangedWindow, -1);
        }
    }

    /// <summary>
    /// Builds the other tab: a filter column holding three category buttons at rows 0 to 2, the
    /// scroll window beside it filled by CreateOthersPage, and a caption with the player's medkit,
    /// armor and pill counts.
    /// </summary>
    private void CreateOtherTab()
    {
        Window window = new Window(false);
        Window filterWindow = new Window(false);
        filterWindow.SetPercentWidth(20, 0, 0);
        filterWindow.SetPercentHeight(100, 0, 0);
        filterWindow.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        filterWindow.SetAlign(WindowAlignStyle.LAFlagVertical);

        // Each filter button asks IsOtherFilterEnabled through the delegate whether its bit is on,
        // and sends SWITCH_OTHER_FILTER with its category bit, which OnCommand toggles.
        CFilterButton button = new CFilterButton(Window.ResString("IDS_FILTER_HEALTH"), "IDB_SHOP_FILTER_HEALTH",
            new CFilterButton.IsFilderEnabled(this.IsOtherFilterEnabled));
        button.setCommand(CShop.SWITCH_OTHER_FILTER, (int)EOtherCategory.OTHER_CATHEGORY_HEALTH);
        filterWindow.AddToFront(button, 0, 0);

        button = new CFilterButton(Window.ResString("IDS_FILTER_ARMOR"), "IDB_SHOP_FILTER_ARMOR",
            new CFilterButton.IsFilderEnabled(this.IsOtherFilterEnabled));
        button.setCommand(CShop.SWITCH_OTHER_FILTER, (int)EOtherCategory.OTHER_CATHEGORY_ARMOR);
        filterWindow.AddToFront(button, 0, 1);

        button = new CFilterButton(Window.ResString("IDS_FILTER_PILLS"), "IDB_SHOP_FILTER_TABLETS", 
            new CFilterButton.IsFilderEnabled(this.IsOtherFilterEnabled));
        button.setCommand(CShop.SWITCH_OTHER_FILTER, (int)EOtherCategory.OTHER_CATHEGORY_PILLS);
        filterWindow.AddToFront(button, 0, 2);

        window.AddToFront(filterWindow, 0, 0);

        // The scroll window is created and placed before CreateOthersPage, which writes its pages
        // into m_pOtherWindow.
        m_pOtherWindow = new CScrollWindow(true);
        m_pOtherWindow.SetCorner(GetTabLeft(), GetTabTop());
        m_pOtherWindow.SetLayoutType(Window.ELayoutType.LT_SIMPLE);
        m_pOtherWindow.SetAlign(WindowAlignStyle.LAFlagBottom);
        window.AddToFront(m_pOtherWindow, 1, 0);
        // Runs a layout update after both columns are in place, before the pages are built.
        window.HandleUpdate(true);

        CreateOthersPage();

        CFont font = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE);
        // The caption window must exist before UpdateMedkitCaption, which sets its text; it is
        // then sized to that text and added to the front of the scroll window.
        m_medkitTextWin = new TextWindow(font);
        UpdateMedkitCaption();
        m_medkitTextWin.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        m_medkitTextWin.SetAlign(WindowAlignStyle.LAFlagCenter);
        m_medkitTextWin.SetOutsetSpacing(0, 0, (int)CRegularShop.OTHER_CAPTION_OUTSET_BOTTOM, 0);
        m_medkitTextWin.SetHeightByContent();
        m_medkitTextWin.SetWidthByContent();
        m_pOtherWindow.AddToFront(m_medkitTextWin);

        AddTab(Window.ResString("IDS_TAB_OTHER"), window, "SUR_TAB_MEDIC");
    }

    /// <summary>
    /// Default container width: the shop width minus a per-screen margin, used by the bank, energy
    /// and ammo tabs and by CreatePage when given null.
    /// </summary>
    private CAutoArrangedWindow CreateItemsContainer()
    {
        int otherWidth = (int)(this.Width() - (int)new SScreenAdaptingConstant(50, 100, 100));
        return CreateItemsContainer(otherWidth);
    }

    /// <summary>
    /// Containers hold at most two rows, aligned horizontally and vertically centred; when a row
    /// limit is hit, Add returns false and callers open a new container.
    /// </summary>
    private CAutoArrangedWindow CreateItemsContainer(int width)
    {
        CAutoArrangedWindow arrangedWindow = 
            new CAutoArrangedWindow(width, 
                (int)(CRegularShop.ARRANGED_WINDOW_HEIGHT));
        arrangedWindow.SetMaxRows(2);
        arrangedWindow.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        arrangedWindow.SetAlign(
            ((int)WindowAlignStyle.LAFlagHorizontal | 
             (int)WindowAlignStyle.LAFlagVerticalCenter));

        return arrangedWindow;
    }

    private Window CreateTapjoyWeaponButton()
    {
        CIAPCurrency currency = App.IAPCurrencyManager().getIAPCurrencyById(0);
        ICRenderSurface image = App.SurfaceManager().CreateSurface("IDB_SHOP_ICOM_TAPJOY_WEAPON", true);
        CShopItemButton button = new CShopItemButton(App.IAPCurrencyManager(), 
            (int)CItem.EItemTypes.TYPE_WEAPON_TAPJOY, currency.getName(), currency.getUnlockLvl(), 0, 0, image, 0);
        button.setCommand(CShopItemButton.CLICK, button);
        return button;
    }

    /// <summary>
    /// Builds one weapon card: the buy button in column 0 row 0 with the stats panel below it in
    /// row 1. The card is as wide as the button and as tall as ARRANGED_WINDOW_HEIGHT.
    /// </summary>
    private Window CreateWeaponDescription(CDH_Weapon weapon)
    {
        Window window = new Window(false);

        // Same price precedence as CreatePage: IAP price over credits over points, each used only
        // when positive.
        int price = weapon.getPricePoints();

        if (weapon.getPriceCredits() > 0)
        {
            price = weapon.getPriceCredits();
        }

        if (weapon.getPriceIAP() > 0)
        {
            price = weapon.getPriceIAP();
        }

        XString name = weapon.getName();
        ICRenderSurface image = weapon.getShopImage();
        CShopButtonWeapon button = new CShopButtonWeapon(name, weapon.getUnlockLvl(), price, weapon.getId(), image);
        // The button passes itself as its command parameter, so a click reaches OnCommand's
        // TYPE_WEAPON branch, which opens the weapon info window.
        button.setCommand(CShopItemButton.CLICK, button);
        window.AddToFront(button, 0, 0);

        Window stats = CreateWeaponStats(weapon, true);
        window.AddToFront(stats, 0, 1);
        window.SetSize(button.Width(), (int)CRegularShop.ARRANGED_WINDOW_HEIGHT);

        return window;
    }

    /// <summary>
    /// Rebuilds the bank tab: flushes old pages, refreshes the IAP currency manager, then lists IAP
    /// currencies followed by regular currencies in one continuing container. m_currencyWindow must
    /// already exist, since CreatePage adds to it without a null check.
    /// </summary>
    private void UpdateCurrenciesPage()
    {
        if (m_currencyWindow != null)
        {
            m_currencyWindow.FlushPages();
        }

        // The refresh runs before the listing so the pages are built from the manager's updated
        // items.
        App.IAPCurrencyManager().OnIapRefresh();
        CAutoArrangedWindow arrangedWindow = CreateItemsContainer();
        arrangedWindow = CreatePage(m_currencyWindow, App.IAPCurrencyManager(), arrangedWindow);
        CreatePage(m_currencyWindow, App.CurrencyManager(), arrangedWindow);
    }

    /// <summary>
    /// Rebuilds the ammo tab: flushes old pages, puts the AdColony reward button first, then lists
    /// single ammo and ammo packs in one continuing container. Also called when an ammo pack update
    /// event arrives.
    /// </summary>
    void UpdateAmmoPage()
    {
        if (m_ammoWindow != null)
        {
            m_ammoWindow.FlushPages();
        }

        CAutoArrangedWindow arrangedWindow = null;
        arrangedWindow = CreateItemsContainer();

        arrangedWindow.Add(CreateCustomButton("IDB_SHOP_ICON_ADCOLONY", "IDB_SQUARE_SHOP_ICON_ACTIVE_GREEN", Window.ResString("IDS_AWARD_CREDITS").ToUpper(), CRegularShop.CADCOLONY_BUTTON));      

        arrangedWindow = CreatePage(m_ammoWindow, App.AmmoManager(), arrangedWindow);
        CreatePage(m_ammoWindow, App.AmmoPackManager(), arrangedWindow);
    }

    /// <summary>
    /// Locks or unlocks the five shop tabs one by one, as the tutorial manager reports. Runs at
    /// construction and again on every TUTORIAL_CHANGED command.
    /// </summary>
    private void UpdateTabLock()
    {
        CTutorialManager tutorial = App.TutorialManager();
        SetTabLock((int)CShopWindow.ETab.TAB_AMMO, tutorial.IsTabLocked(CShopWindow.ETab.TAB_AMMO));
        SetTabLock((int)CShopWindow.ETab.TAB_CREDITS, tutorial.IsTabLocked(CShopWindow.ETab.TAB_CREDITS));
        SetTabLock((int)CShopWindow.ETab.TAB_ENERGY, tutorial.IsTabLocked(CShopWindow.ETab.TAB_ENERGY));
        SetTabLock((int)CShopWindow.ETab.TAB_MEDCITS, tutorial.IsTabLocked(CShopWindow.ETab.TAB_MEDCITS));
        SetTabLock((int)CShopWindow.ETab.TAB_WEAPONS, tutorial.IsTabLocked(CShopWindow.ETab.TAB_WEAPONS));
    }

    /// <summary>
    /// Writes three lines into the other tab's caption: medkit count, armor name with remaining
    /// hits (or a none text), and pill count.
    /// </summary>
    void UpdateMedkitCaption()
    {
        int medkits = DRADARIA_Player.GetInstance().GetMedkitsCount();
        int pills = DRADARIA_Player.GetInstance().GetPillsCount();
        XString armor = new XString();

        bool armorAvailable = DRADARIA_Player.GetInstance().IsArmorAvailable();
        if (armorAvailable)
        {
            int armorID = DRADARIA_Player.GetInstance().GetArmorID();

            CArmor armorObj = App.ArmorManager().GetArmor(armorID);
            // When the player's armor id is not found in the armor manager, the check fails and
            // the method returns without changing the caption text.
            if (!GlobalFunctions.CHECK(armorObj != null, "Can't find armor with such ID"))
            {
                return;
            }

            // The stored damage-proof count is divided by 1000 with integer division, so 3500
            // shows as 3 remaining hits and anything under 1000 shows 0.
            int currHitCount = DRADARIA_Player.GetInstance().GetArmorDamageProofCount() / 1000;
            armor = XString.Format("{0}, {1} {2}", armorObj.getName().ToChar(), Window.ResString("IDS_ARMOR_REMAINING_HIT"), currHitCount);
        }
        else
        {
            armor = Window.ResString("IDS_FILTER_NONE");
        }

        // The format keeps label and value pairs in order: medkits, armor, pills, one per line.
        XString caption = XString.Format("{0}: {1}\n{2}: {3}\n{4}: {5}",
            Window.ResString("IDS_MENU_MEDKITS"), medkits,
            Window.ResString("IDS_FILTER_ARMOR"), armor.ToChar(),
            Window.ResString("IDS_FILTER_PILLS"), pills);

        m_medkitTextWin.SetText(caption);
    }

    /// <summary>
    /// Builds a non-blinking AdColony-style button with a small per-screen offset that sends
    /// eventId when pressed. Both the ammo and other tabs use it with CADCOLONY_BUTTON, which
    /// OnCommand answers with an AdColony modal.
    /// </summary>
    private Window CreateCustomButton(string imgId, string activeImageId, XString text, ZENMETOR_COMMAND eventId)
    {
        const bool blinking = false;
        CAdColonyButton window = new CAdColonyButton(imgId, activeImageId, text, blinking, 
            (int)new SScreenAdaptingConstant(2, 5, 5), 0);

        window.SetCommand(eventId);

        return window;
    }

    private Window CreateBigCustomButton(string imgId, string activeImageId, XString text, ZENMETOR_COMMAND eventId)
    {
        const bool blinking = true;
        CAdColonyButton window = new CAdColonyButton(imgId, activeImageId, text, blinking, 
            (int)new SScreenAdaptingConstant(-17, -35, -1), 0);

        window.SetCommand(eventId);

        return window;
    }

    /// <summary>
    /// Filter helpers are plain bit operations: Set ORs bits in, Reset clears them with AND NOT,
    /// and IsEnabled is true when any requested bit is on. Example: mask 6, IsEnabled(2) is true,
    /// Reset(2) leaves 4.
    /// </summary>
    private void SetWeaponFilter(int filter)
    {
        m_weaponFilter |= filter;
    }

    private void ResetWeaponFilter(int filter)
    {
        m_weaponFilter &= ~filter;
    }

    private bool IsWeaponFilterEnabled(int filter)
    {
        return ((m_weaponFilter & filter) != 0);
    }

    private void SetOtherFilter(int filter)
    {
        m_otherFilter |= filter;
    }

    private void ResetOtherFilter(int filter)
    {
        m_otherFilter &= ~filter;
    }

    /// <summary>
    /// Also handed to the other tab's filter buttons as their delegate, so each button can show
    /// whether its category is active.
    /// </summary>
    private bool IsOtherFilterEnabled(int filter)
    {
        return ((m_otherFilter & filter) != 0);
    }

    /// <summary>
    /// Builds the whole shop in a fixed order: bank, weapons, energy, ammo and other tabs, then tab
    /// locks, then selects the weapons tab. Both filters start at 0, so every weapon and every
    /// other item is listed at first.
    /// </summary>
    public CRegularShop()
    {
        m_weaponFilter = 0;
        m_otherFilter = 0;
        m_adIsBeingShown = false;
        m_waitWindow = null;
        m_currencyWindow = null;

        // IAP info is requested with true before the bank tab is built, so UpdateCurrenciesPage
        // then lists currencies from the updated manager.
        SetTitleText(Window.ResString("IDS_TITLE_SHOP"));

        // currency tab
        App.IAPCurrencyManager().UpdateIAPInfo(true);
        // The bank scroll window is created and placed before UpdateCurrenciesPage, which adds
        // pages to it.
        m_currencyWindow = new CScrollWindow(true);
        m_currencyWindow.SetCorner(GetTabLeft(), GetTabTop());
        m_currencyWindow.SetLayoutType(Window.ELayoutType.LT_SIMPLE);
        UpdateCurrenciesPage();
        AddTab(Window.ResString("IDS_TAB_BANK"), m_currencyWindow, "SUR_TAB_MONEY");

        // weapon tab
        Window tabWindow = new Window(false);

        tabWindow.setDebugBorders(true);
        // Filter column for the weapon tab, 20% of the tab's width and sized to its content, with
        // buttons stacked vertically at rows 0 to 4.
        Window filterWindow = new Window(false);
        filterWindow.SetPercentWidth(20, 0, 0);
        filterWindow.SetPercentHeight(100, 0, 0);
        filterWindow.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        filterWindow.SetAlign(WindowAlignStyle.LAFlagVertical);
        filterWindow.SetHeightByContent();

        // Each weapon filter button sends SWITCH_WEAPON_FILTER with one weapon category bit and
        // asks IsWeaponFilterEnabled through the delegate whether that bit is on.
        CFilterButton filterButton = new CFilterButton(Window.ResString("IDS_FILTER_HANDGUN"), "IDB_SHOP_FILTER_HANDGUNS",
            new CFilterButton.IsFilderEnabled(this.IsWeaponFilterEnabled));
        filterButton.setCommand(CRegularShop.SWITCH_WEAPON_FILTER, (int)CItem.EWeaponCategoryBit.BIT_HANDGUN);
        filterWindow.AddToFront(filterButton, 0, 0);
        // The first button gets its own offset; the next four share a smaller negative one.
        filterButton.SetOutsetSpacing((int)new SScreenAdaptingConstant(0, 25, -1), 0, 0, 0);

        filterButton = new CFilterButton(Window.ResString("IDS_FILTER_SNIPER"), "IDB_SHOP_FILTER_SNIPER",
            new CFilterButton.IsFilderEnabled(this.IsWeaponFilterEnabled));
        filterButton.setCommand(CRegularShop.SWITCH_WEAPON_FILTER, (int)CItem.EWeaponCategoryBit.BIT_SNIPER);
        filterWindow.AddToFront(filterButton, 0, 1);
        filterButton.SetOutsetSpacing((int)new SScreenAdaptingConstant(-2, -6, -1), 0, 0, 0);


        filterButton = new CFilterButton(Window.ResString("IDS_FILTER_AUTOMATIC"), "IDB_SHOP_FILTER_AUTOMATIC",
            new CFilterButton.IsFilderEnabled(this.IsWeaponFilterEnabled));
        filterButton.setCommand(CRegularShop.SWITCH_WEAPON_FILTER, (int)CItem.EWeaponCategoryBit.BIT_ASSAULT);
        filterWindow.AddToFront(filterButton, 0, 2);
        filterButton.SetOutsetSpacing((int)new SScreenAdaptingConstant(-2, -6, -1), 0, 0, 0);

        filterButton = new CFilterButton(Window.ResString("IDS_FILTER_SHOTGUN"), "IDB_SHOP_FILTER_SHOTGUNS",
            new CFilterButton.IsFilderEnabled(this.IsWeaponFilterEnabled));
        filterButton.setCommand(CRegularShop.SWITCH_WEAPON_FILTER, (int)CItem.EWeaponCategoryBit.BIT_SHOTGUN);
        filterWindow.AddToFront(filterButton, 0, 3);
        filterButton.SetOutsetSpacing((int)new SScreenAdaptingConstant(-2, -6, -1), 0, 0, 0);

        filterButton = new CFilterButton(Window.ResString("IDS_FILTER_EXOTIC"), "IDB_SHOP_FILTER_EXOTIC",
            new CFilterButton.IsFilderEnabled(this.IsWeaponFilterEnabled));
        filterButton.setCommand(CRegularShop.SWITCH_WEAPON_FILTER, (int)CItem.EWeaponCategoryBit.BIT_SPECIAL);
        filterWindow.AddToFront(filterButton, 0, 4);
        filterButton.SetOutsetSpacing((int)new SScreenAdaptingConstant(-2, -6, -1), 0, 0, 0);


        tabWindow.AddToFront(filterWindow);

        m_weaponWindow = new CScrollWindow(true);
        tabWindow.setDebugBorders(true);
        tabWindow.AddToFront(m_weaponWindow);
        m_weaponWindow.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        m_weaponWindow.SetAlign(WindowAlignStyle.LAFlagVerticalBottom);
        // The width is a per-screen constant; the height is the space below the tab headers minus
        // a per-screen margin.
        m_weaponWindow.SetSize((int)new SScreenAdaptingConstant(390, 640, 840), (this.Height() - GetTabTop()) - (int)new SScreenAdaptingConstant(51, 78, -1));
        m_weaponWindow.HandleUpdate(false);

        // Filter 0 lists every weapon on first display.
        CreateWeaponsPage(m_weaponWindow, null, 0);
        AddTab(Window.ResString("IDS_TAB_WEAPONS"), tabWindow, "SUR_TAB_WEAPONS");

        // energy tab
        CScrollWindow energyWindow = new CScrollWindow(true);
        energyWindow.SetCorner(GetTabLeft(), GetTabTop());
        energyWindow.SetLayoutType(Window.ELayoutType.LT_SIMPLE);
        CAutoArrangedWindow arrangedWindow = null;
        // The energy tab is built once here from EnergyManager and has no update method; when the
        // manager is empty the tab's scroll window gets no pages.
        arrangedWindow = CreatePage(energyWindow, App.EnergyManager(), arrangedWindow);
        AddTab(Window.ResString("IDS_TAB_ENERGY"), energyWindow, "SUR_TAB_ENERGY");

        // ammo tab
        m_ammoWindow = new CScrollWindow(true);
        m_ammoWindow.SetCorner(GetTabLeft(), GetTabTop());
        m_ammoWindow.SetLayoutType(Window.ELayoutType.LT_SIMPLE);
        UpdateAmmoPage();
        AddTab(Window.ResString("IDS_TAB_AMMO"), m_ammoWindow, "SUR_TAB_AMMO");
      
        // other tab
        CreateOtherTab();

        // Tab locks are applied after every tab has been added, since SetTabLock addresses tabs by
        // ETab index.
        UpdateTabLock();
        SetTab((int)CShopWindow.ETab.TAB_WEAPONS);
    }

    /// <summary>
    /// Handles shop commands. Most cases end in a break and fall through to base.OnCommand. The
    /// blocked back command and a failed GoPill or armor lookup return early, so the base class
    /// does not get those events.
    /// </summary>
    public override void OnCommand(ref Event e)
    {
        switch (e.m_cmd)
        {
            // Opens the AdColony window as a modal over the shop.
            case CRegularShop.CADCOLONY_BUTTON:
                {
                    CAdColonyWindow window = new CAdColonyWindow(false);
                    this.AddModal(window);
                    break;
                }
            case CRegularShop.SWITCH_WEAPON_FILTER:
                {
                    SwitchWeaponFilter((int)e.ParamsUint(0));
                    break;
                }
            // Other-tab filter toggle: flushes the pages, flips the pressed category bit, then
            // rebuilds with CreateOthersPage, the same pattern SwitchWeaponFilter uses for
            // weapons.
            case CShop.SWITCH_OTHER_FILTER:
                {
                    m_pOtherWindow.FlushPages();
                    int filter = (int)e.ParamsUint(0);
                    if (IsOtherFilterEnabled(filter))
                    {
                        ResetOtherFilter(filter);
                    }
                    else
                    {
                        SetOtherFilter(filter);
                    }

                    this.CreateOthersPage();
                    break;
                }
            case CShop.TUTORIAL_CHANGED:
                {
                    UpdateTabLock();
                    break;
                }
            case Commands.CMD_BACK:
                {
                    // The exit analytics command is sent before the tutorial check, so it is sent
                    // even when closing is then blocked.
                    WindowApp.HandleTunnelCommand(CZenmetorMenuScreen.ANALYTICS_BUTTON_EXIT_SHOP, null);
                    // While the tutorial forbids closing, the event is cleared and the method
                    // returns before base.OnCommand, so the shop stays open.
                    if (App.TutorialManager().CanCloseShop() == false)
                    {
                        e.Clear();
                        return;
                    }

                    // Tutorial analytics on close: a state at or before the close-shop step logs
                    // the ammo purchase as complete; the state equal to the fifth level completed
                    // logs the weapon purchase.
                    if (DRADARIA_Player.GetInstance().GetTutorialState() <= CTutorialManager.mBeforeStartTutorialCloseShopID)
                    {
                        CGameAnalytics.logTutorialEvents(CGameAnalytics.ETutorialEvent.TUTORIAL_EVENT_COMPLETE_AMMO_PURCHASE);
                    }
                    else if (DRADARIA_Player.GetInstance().GetTutorialState() == CTutorialManager.mFifthLevelCompleted)
                    {
                        CGameAnalytics.logTutorialEvents(CGameAnalytics.ETutorialEvent.TUTORIAL_EVENT_COMPLETE_WEAPON_PURCHASE);
                    }
                    break;
                }
            case CFormInfo.EVENT_CHANGE_MEDKIT_CAPTION:
                {
                    UpdateMedkitCaption();
                    break;
                }
            case CUpdateWindow.EVENT_UPDATE_AMMO_PACK:
                {
                    UpdateAmmoPage();
                    break;
                }
            // Item click: the button sent itself as parameter 0. Locked buttons do nothing;
            // otherwise the button's item type picks the manager whose info window or purchase
            // flow is opened.
            case CShopItemButton.CLICK:
                {
                    CShopItemButton item = (CShopItemButton)e.m_params[0];
                    if (item.IsLocked())
                    {
                        break;
                    }

                    switch ((CItem.EItemTypes)item.GetType())
                    {
                        case CItem.EItemTypes.TYPE_WEAPON:
                            {
                                int id = item.GetId();
                                CShopItemInfoWindow itemWindow = new CShopItemInfoWindow(App.WeaponsManager(),
                                    item.GetType(), id, App.WeaponsManager().getWeaponById(id).statsStr(), false);
                                AddModal(itemWindow);
                                break;
                            }
                        case CItem.EItemTypes.TYPE_AMMO:
                            {
                                int id = item.GetId();
                                CAmmo ammo = App.AmmoManager().getAmmoById(id);
                                // Ammo stats text: the pack count line always, then a credits
                                // price line and a cash price line only for prices above zero,
                                // each ending in a newline.
                                XString stats = XString.Format(Window.ResString("IDS_SHOP_AMMO_STATS_COUNT"), ammo.getCountInPack()) + "\n";
                                if (ammo.getPriceCredits() > 0)
                                {
                                    stats += XString.Format(Window.ResString("IDS_SHOP_AMMO_STATS_PRICE_CREDITS"), ammo.getPriceCredits()) + "\n";
                                }
                                if (ammo.getPricePoints() > 0)
                                {
                                    stats += XString.Format(Window.ResString("IDS_SHOP_AMMO_STATS_PRICE_CASH"), ammo.getPricePoints()) + "\n";
                                }

                                CShopItemInfoWindow itemWindow = new CShopItemInfoWindow(App.AmmoManager(),
                                    item.GetType(), id, stats, false);
                                AddModal(itemWindow);
                                break;
                            }
                        case CItem.EItemTypes.TYPE_AMMO_PACK:
                            {
                                int id = item.GetId();
                                CAmmoPack ammoPack = App.AmmoPackManager().getAmmoPackById(id);
                                XString stats = XString.Format(Window.ResString("IDS_SHOP_AMMO_STATS_COUNT"), ammoPack.GetCountInPack()) + "\n";
                                if (ammoPack.getPriceCredits() > 0)
                                {
                                    stats += XString.Format(Window.ResString("IDS_SHOP_AMMO_STATS_PRICE_CREDITS"), ammoPack.getPriceCredits()) + "\n";
                                }
                                if (ammoPack.getPricePoints() > 0)
                                {
                                    stats += XString.Format(Window.ResString("IDS_SHOP_AMMO_STATS_PRICE_CASH"), ammoPack.getPricePoints()) + "\n";
                                }

                                CShopItemInfoWindow itemWindow = new CShopItemInfoWindow(App.AmmoPackManager(),
                                    item.GetType(), id, stats, false);
                                AddModal(itemWindow);
                                break;
                            }
                        case CItem.EItemTypes.TYPE_MEDICANT:
                            {
                                int id = item.GetId();
                                CShopItemInfoWindow itemWindow = new CShopItemInfoWindow(App.MedicantManager(),
                                    item.GetType(), id, new XString(), false);
                                AddModal(itemWindow);
                                break;
                            }
                        case CItem.EItemTypes.TYPE_GO_PILL:
                            {
                                int id = item.GetId();
                                // When the pill id is not found, the check fails and the method
                                // returns, skipping base.OnCommand.
                                if (!GlobalFunctions.CHECK(App.GoPillManager().GetPillById(id) != null, "Invald GOPill pointer"))
                                {
                                    return;
                                }

                                CShopItemInfoWindow itemWindow = new CShopItemInfoWindow(App.GoPillManager(),
                                    item.GetType(), id, App.GoPillManager().GetPillById(id).GetStatStr(), false);
                                AddModal(itemWindow);
                                break;
                            }
                        case CItem.EItemTypes.TYPE_ARMOR:
                            {
                                int id = item.GetId();
                                // Same guard for armor: a missing armor returns before the info
                                // window is built and before base.OnCommand.
                                if (!GlobalFunctions.CHECK(App.ArmorManager().GetArmorById(id) != null, "Invalid Armor pointer"))
                                {
                                    return;
                                }

                                CShopItemInfoWindow itemWindow = new CShopItemInfoWindow(App.ArmorManager(),
                                    item.GetType(), id, App.ArmorManager().GetArmorById(id).GetStatStr(), false);
                                AddModal(itemWindow);
                                break;
                            }
                        case CItem.EItemTypes.TYPE_ENERGY:
                            {
                                int id = item.GetId();
                                CShopItemInfoWindow itemWindow = new CShopItemInfoWindow(App.EnergyManager(),
                                    item.GetType(), id, new XString(), false);
                                AddModal(itemWindow);
                                break;
                            }
                        case CItem.EItemTypes.TYPE_CURRENCY:
                            {
                                int id = item.GetId();
                                CShopItemInfoWindow itemWindow = new CShopItemInfoWindow(App.CurrencyManager(),
                                    item.GetType(), id, new XString(), false);
                                AddModal(itemWindow);
                                break;
                            }
                        case CItem.EItemTypes.TYPE_IAPCURRENCY:
                            {
                                int id = item.GetId();
                                // IAP currency clicks: a currency type equal to tapjoy goes to
                                // TryOpenTapJoy; otherwise an available currency is bought
                                // directly, and an unavailable one triggers a forced IAP info
                                // update and a rebuild of the bank tab.
                                if (App.IAPCurrencyManager().getIAPCurrencyById(id).getCurrencyType() == "tapjoy")
                                {
                                    TryOpenTapJoy();
                                    break;
                                }
                                else
                                {
                                    if (App.IAPCurrencyManager().getIAPCurrencyById(id).isAvailable())
                                    {
                                        // The analytics name is the id padded to two digits, an
                                        // underscore and the currency name; id 3 gives a name
                                        // starting with 03_.
                                        XString itemName = XString.Format("{0}_{1}", id.ToString("00"), App.IAPCurrencyManager().getIAPCurrencyById(id).getName().ToChar());
                                        CGameAnalytics.logIAPBuyClicked(itemName);
                                        App.IAPCurrencyManager().BuyCurrency(id);
                                        break;
                                    }
                                    else
                                    {
                                        App.IAPCurrencyManager().UpdateIAPInfo(true);
                                        UpdateCurrenciesPage();
                                        break;
                                    }
                                }
                            }
                        case CItem.EItemTypes.TYPE_WEAPON_TAPJOY:
                            {
                                int id = item.GetId();
                                // Same tapjoy test as for IAP currencies; any other type opens an
                                // info window for the IAP currency manager and logs an item view
                                // under a fixed id.
                                if (App.IAPCurrencyManager().getIAPCurrencyById(id).getCurrencyType() == "tapjoy")
                                {
                                    TryOpenTapJoy();
                                    break;
                                }
                                else
                                {
                                    Window itemWindow = new CShopItemInfoWindow(App.IAPCurrencyManager(),
                                        item.GetType(), id, new XString(), false);
                                    var curId = new XString("00_tapjoy");
                                    CGameAnalytics.logItemViewed(curId, 0, CGameAnalytics.ECurrencyType.CASH);

                                    AddModal(itemWindow);
                                    break;
                                }
                            }
                    }
                    break;
                }
            // Currency updates rebuild the bank tab and clear the event before base.OnCommand
            // runs.
            case CUpdateWindow.EVENT_UPDATE_CURRENCIES:
                {
                    UpdateCurrenciesPage();
                    e.Clear();
                    break;
                }
            case CUpdateWindow.EVENT_UPDATE:
                {
                    // General update: when the IAP manager is not waiting to retry, it is asked
                    // for info with false; while it waits, the bank tab is rebuilt from the
                    // current data instead.
                    if (!App.IAPCurrencyManager().IsRetryWaiting())
                    {
                        App.IAPCurrencyManager().UpdateIAPInfo(false);
                    }
                    else
                    {
                        UpdateCurrenciesPage();
                    }

                    e.Clear();
                    break;
                }
            // A scrollbar relayout event informs the IAP manager that currency icons were
            // downloaded and rebuilds the bank tab so the pages are rebuilt.
            case CScrollWindow.EVENT_RELAYOUT_SCROLLBAR:
                {
                    App.IAPCurrencyManager().OnCurrencyIconDownloaded();
                    UpdateCurrenciesPage();
                    break;
                }
            case CShop.HIDE_WAIT_WINDOW:
                {
                    if (m_waitWindow != null)
                    {
                        m_waitWindow.Close();
                    }
                    break;
                }
            // Closes the wait window when one is set, then shows the tab info.
            case CShop.SHOW_TAB_INFO_WINDOW:
                {
                    if (m_waitWindow != null)
                    {
                        m_waitWindow.Close();
                    }
                    UpdateTabInfo();
                    break;
                }
            case CShop.IAP_ERROR:
                {
                    // The IAP error dialog is added as a modal to the game layer, not to the shop,
                    // and shows a single OK button.
                    CDialogWindow window = new CDialogWindow(true);
                    window.SetTitleText("IDS_SHOP_IAP_ERROR_TITLE");
                    window.SetMessageText(Window.ResString("IDS_SHOP_IAP_ERROR"), null);
                    window.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK,
                        CDialogWindow.EDialogButton.BUTTON_NONE,
                        CDialogWindow.EDialogButton.BUTTON_NONE);
                    App.GameLayer().AddModal(window);
                    if (m_waitWindow != null)
                    {
                        m_waitWindow.Close();
                    }
                    break;
                }
            default:
                {
                    break;
                }
        }

        base.OnCommand(ref e);
    }

    /// <summary>
    /// During the tutorial, once the tutorial manager asks for it, the back button is set blinking
    /// each frame; nothing in this method switches the blinking off.
    /// </summary>
    public override void Update()
    {
        if (App.TutorialManager().IsPlayerInTutorial())
        {
            if (App.TutorialManager().IsShopCloseBlink())
            {
                m_pBackButton.SetBlinking(true);
            }
        }

        base.Update();
    }

    /// <summary>
    /// Sends a tutorial analytics command when the shop opens while the player is in the tutorial.
    /// </summary>
    public override void Init()
    {
        if (App.TutorialManager().IsPlayerInTutorial())
        {
            WindowApp.HandleTunnelCommand(CZenmetorMenuScreen.ANALYTICS_BUTTON_BACK_OF_TABS, null);
        }
    }

    /// <summary>
    /// Clears the shared instance so GetInstance builds a new shop next time, and releases the
    /// tapjoy weapon surface by the same id CreateTapjoyWeaponButton creates it with.
    /// </summary>
    public override void Dispose()
    {
        m_instance = null;
        App.SurfaceManager().ReleaseSurface("IDB_SHOP_ICOM_TAPJOY_WEAPON");
        base.Dispose();
    }

    public void TryOpenTapJoy()
    {
    }

    /// <summary>
    /// Builds the five-row stats panel for a weapon: an icon with label in column 0 and a bar in
    /// column 1 for accuracy, range, damage, rate of fire and clip. The small version, used inside
    /// shop cards, takes 93% of the width instead of 80%.
    /// </summary>
    public static Window CreateWeaponStats(CDH_Weapon weapon, bool smallVersion = false)
    {
        Window window = new Window(false);

        Window statWindow = new Window(false);
        
        statWindow.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        statWindow.SetAlign(WindowAlignStyle.LAFlagHorizontalCenter);
        statWindow.SetPercentHeight(100, 0, 0);
        statWindow.SetPercentWidth(smallVersion ? 93 : 80 , 0, 0);

        AddIconDescription(statWindow, "SUR_ICON_DRIFT", Window.ResString("IDS_ACCURACY_NAME"), 0, 0);
        // Accuracy is inverted wander scaled to 100, plus 4. Example: wander 25 with a maximum
        // wander of 100 gives 100 - 25 + 4 = 79 on a bar out of 100.
        AddStatsBar(statWindow, 
            (int)((100.0f - (float)weapon.wanderAmount() / App.WeaponsManager().getMaxWander() * 100) + 4), 
            100, 1, 0);

        AddIconDescription(statWindow, "SUR_ICON_ACCURACY", Window.ResString("IDS_RANGE_NAME"), 0, 1);
        // Range, damage, rate of fire and clip bars each compare the weapon's value with the
        // manager's maximum for that stat.
        AddStatsBar(statWindow, (int)weapon.effectiveRange(), App.WeaponsManager().getMaxRange(), 1, 1);

        AddIconDescription(statWindow, "SUR_ICON_DAMAGE", Window.ResString("IDS_DAMAGE_NAME"), 0, 2);
        AddStatsBar(statWindow, weapon.damage(), App.WeaponsManager().getMaxDamage(), 1, 2);

        AddIconDescription(statWindow, "SUR_ICON_RATE_OF_FIRE", Window.ResString("IDS_RATE_NAME"), 0, 3);
        AddStatsBar(statWindow, weapon.getRPM(), App.WeaponsManager().getMaxRPM(), 1, 3);

        AddIconDescription(statWindow, "SUR_ICON_CLIP", Window.ResString("IDS_CLIP_NAME"), 0, 4);
        // A weapon with no active ammo still gets its clip bar, but marked infinite so the bar
        // shows the infinity sign instead of numbers.
        if (weapon.GetActiveAmmo() != null)
        {
            AddStatsBar(statWindow, weapon.numOfShots(), App.WeaponsManager().getMaxNumOfShots(), 1, 4);
        }
        else
        {
            AddStatsBar(statWindow, weapon.numOfShots(), App.WeaponsManager().getMaxNumOfShots(), 1, 4, true);
        }
        window.AddToFront(statWindow);
        return window;
    }

    /// <summary>
    /// Places a row label in parent at col,row: a full-size cell with the icon in its column 0,
    /// left and vertically centred, and the text in its column 1.
    /// </summary>
    public static void AddIconDescription(Window parent, string iconId, XString text, int col, int row)
    {
        Window iconDescriptionWindow = new Window(false);
        iconDescriptionWindow.SetPercentHeight(100, 0, 0);
        iconDescriptionWindow.SetPercentWidth(100, 0, 0);

        ImageRes imageRes = new ImageRes(iconId);
        ImageWindow imageWindow = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, imageRes);
        imageWindow.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        imageWindow.SetAlign(
            ((int)WindowAlignStyle.LAFlagHorizontal | 
             (int)WindowAlignStyle.LAFlagVerticalCenter));
        iconDescriptionWindow.AddToFront(imageWindow, 0, 0);

        TextWindow textWindow = new TextWindow(text, 
            CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        textWindow.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        textWindow.SetAlign(WindowAlignStyle.LAFlagLeftTop);
        iconDescriptionWindow.AddToFront(textWindow, 1, 0);

        parent.AddToFront(iconDescriptionWindow, col, row);
    }

    /// <summary>
    /// Adds a current/max progress bar at col,row taking 40% of the cell's width, with a left
    /// outset of 4 multiplied by the app scale. With isInfinite the bar's text is replaced by the
    /// infinity sign.
    /// </summary>
    public static void AddStatsBar(Window parent, int value, int maxValue, int col, int row, bool isInfinite = false)
    {
        DRADARIA_ProgressBar statBar = new DRADARIA_ProgressBar(3, DRADARIA_ProgressBar.BUTTON_HEIGHT);
        statBar.SetDisplayMode(DRADARIA_ProgressBar.CURR_SLASH_MAX);
        statBar.SetMaxValue(maxValue);
        statBar.SetCurrValue(value);
        statBar.SetPercentWidth(40, 0, 0);
        statBar.SetOutsetSpacing(4 * App.Scale(), 0, 0, 0);
        if (isInfinite)
        {
            statBar.SetText("∞");
        }
        parent.AddToFront(statBar, col, row);
    }


    /// <summary>
    /// The shop on screen, or a new one when none is shown (its callers add it only when it has no
    /// parent). CreateInstance always builds a new one.
    /// </summary>
    public static CRegularShop GetInstance()
    {
        // A new shop runs the whole constructor, rebuilding every tab and resetting both filters
        // to 0.
        if (m_instance == null || m_instance.Parent() == null)
            m_instance = new CRegularShop();
        return m_instance;
    }

    /// <summary>
    /// Always replaces the shared instance with a newly built shop, even while another one is on
    /// screen.
    /// </summary>
    public static CRegularShop CreateInstance()
    {
        m_instance = new CRegularShop();
        return m_instance;
    }
}
