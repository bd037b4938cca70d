/*
 * Builds a full-screen menu screen from the player singleton and the gameplay manager. It shows
 * the avatar button, the name, level, bounty and medkit texts, the XP, energy, money and credits
 * bars, two weapon slots with a swap button, and a bottom menu bar. Update polls that state on
 * each call: it refreshes the bars, rewrites the weapon names and medkit text only when they
 * change, and drives tutorial blinking and locking. OnCommand routes button events: it opens modal
 * windows, forwards tunnel commands to the main menu screen, swaps weapons or starts closing.
 * Dispose releases the background surface created in the constructor.
 */
using System;
using com.zenmetor.shared;
using DorreVan;

public class DRADARIA_NetworkWindow : CBaseScreen {

    public DRADARIA_NetworkWindow() : base(false, true, true, false, true) {
        // UpdateMedkitsCount, called from CreateInfoWindow during construction, compares the
        // player's count against this cached value.
        m_medkitsCount = 0;
        m_playerInShop = false;
        
        SetTitleText(Window.ResString("IDS_TAB_NAME_NETWORK"));
        
        m_infoLayout = new Window(false);
        
        // The surface is loaded by id here and released by the same id in ReleaseResources, which
        // Dispose calls.
        m_bgImage = App.SurfaceManager().CreateSurface("IDB_MENU_HONEYCOMD_UP", true);
        
        SetSize((short)WindowApp.Width(), (short)WindowApp.Height());
        
        // The content container gets three rows in column 0: this top row (35% high), the weapon
        // row (40%) and the menu bar row (30%).
        Window pTopWnd = new Window(false);
        pTopWnd.SetPercentHeight((short)35, 0, 0);
        GetContentContainter().AddToFront(pTopWnd, 0, 0);
        
        // The top row is split 25% avatar, 25% info and 50% bars, so its three cells fill the full
        // width.
        Window pLeftWnd = new Window(false);
        pLeftWnd.SetLayoutType(Window.ELayoutType.LT_CELL);
        pLeftWnd.SetPercentWidth((short)25, 0, 0);
        pLeftWnd.SetPercentHeight(100, 0, 0);
        pLeftWnd.AddToFront(CreateAvatarWindow());
        pTopWnd.AddToFront(pLeftWnd, 0, 0);
        
        Window pMidWnd = new Window(false);
        pMidWnd.SetPercentWidth((short)25, 0, 0);
        pMidWnd.SetLayoutType(Window.ELayoutType.LT_CELL);
        pMidWnd.SetCellPos(1, 0, 1, 1);
        Window pInfo = CreateInfoWindow();
        pInfo.SetPercentHeight(100, 0, 0);
        pInfo.SetPercentWidth(100, 0, 0);
        pInfo.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        pInfo.SetAlign((int)(Window.EAlign.LEFT | Window.EAlign.BOTTOM));
        pMidWnd.AddToFront(pInfo);
        pTopWnd.AddToFront(pMidWnd);
        
        Window pRightWnd = new Window(false);
        pRightWnd.SetPercentWidth((short)50, 0, 0);
        pRightWnd.SetLayoutType(Window.ELayoutType.LT_CELL);
        pRightWnd.SetCellPos(2, 0, 1, 1);
        pRightWnd.AddToFront(CreateBarsWindow());
        pTopWnd.AddToFront(pRightWnd);
        
        Window pMidTopWnd = new Window(false);
        pMidTopWnd.SetOutsetSpacing(0, 0, 15, 0);
        pMidTopWnd.SetPercentHeight(40, 0, 0);
        
        // The weapon row uses cells 0, 1 and 2 for slot 1 (35% wide), the swap button (10%) and
        // slot 2 (35%).
        Window pMidTopLeftWnd = new Window(false);
        pMidTopLeftWnd.SetPercentWidth(35, 0, 0);
        // Slot 1 raises ITEMS1 and slot 2 raises ITEMS. OnCommand maps these to item screens for
        // slot 0 and slot 1 respectively.
        Window pWeaponSlot1Wnd = CreateWeaponWindow(0, "IDS_MENU_WEAPON_SLOT1", (uint)DRADARIA_MainMenuBar.EMainMenuBarEvent.MMB_EVENT_PRESSED_ITEMS1);
        pWeaponSlot1Wnd.SetWidthByContent(0, 0);
        pWeaponSlot1Wnd.SetHeightByContent(0, 0);
        pWeaponSlot1Wnd.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        pWeaponSlot1Wnd.SetAlign((int)(Window.EAlign.VCENTER | Window.EAlign.TOP));
        pMidTopLeftWnd.AddToFront(pWeaponSlot1Wnd);
        pMidTopWnd.AddToFront(pMidTopLeftWnd, 0, 0);
        
        Window pMidTopMidWnd = new Window(false);
        pMidTopMidWnd.SetPercentWidth(10, 0, 0);
        // This empty window fills cell (0,0), whose height is set to 25% on the next lines, so the
        // swap button in cell (0,1) sits below it.
        Window pReserved1Wnd = new Window(false);
        pMidTopMidWnd.AddToFront(pReserved1Wnd, 0, 0);
        pMidTopMidWnd.FindCell(0, 0).SetPercentHeight(25, 0, 0);
        // The cast holds because CreateSwapWeaponsWindow builds and returns a CImageButton.
        CImageButton pSwapWpBtn = (CImageButton) CreateSwapWeaponsWindow((uint)CBaseScreen.EBSEvent.BS_BUTTON_WEAPON_SWAP_PRESSED);
        pSwapWpBtn.setDebugBorders(true);
        pMidTopMidWnd.AddToFront(pSwapWpBtn, 0, 1);
        pMidTopWnd.AddToFront(pMidTopMidWnd, 1, 0);

        Window pMidTopRightWnd = new Window(false);
        pMidTopRightWnd.SetPercentWidth(35, 0, 0);
        Window pWeaponSlot2Wnd = CreateWeaponWindow(1, "IDS_MENU_WEAPON_SLOT2", (uint)DRADARIA_MainMenuBar.EMainMenuBarEvent.MMB_EVENT_PRESSED_ITEMS);
        pWeaponSlot2Wnd.SetWidthByContent(0, 0);
        pWeaponSlot2Wnd.SetHeightByContent(0, 0);
        pWeaponSlot2Wnd.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        pWeaponSlot2Wnd.SetAlign((int)(Window.EAlign.HCENTER | Window.EAlign.TOP));
        pMidTopRightWnd.AddToFront(pWeaponSlot2Wnd);
        pMidTopWnd.AddToFront(pMidTopRightWnd, 2, 0);
        
        GetContentContainter().AddToFront(pMidTopWnd, 0, 1);
        
        // m_infoLayout is added to the screen itself rather than to the content container, and it
        // is the window that AnimateShow slides in.
        AddToFront(m_infoLayout);

        Window pBotWnd = CreateMenuBar();
        GetContentContainter().AddToFront(pBotWnd, 0, 2);
        GetContentContainter().FindCell(0, 2).SetPercentHeight(30, 0, 0);

        SetTitleText(Window.ResString("IDS_TAB_NAME_NETWORK"));
    }

    /// <summary>
    /// Both coordinates are truncated to short, so values outside its range wrap: for example, x =
    /// 40000 is stored as -25536.
    /// </summary>
    public void SetPos(int x, int y) {
        m_left = (short)x;
        m_top = (short)y;
    }

    public override void Shutdown() {
    }

    public override void Paint(ref ICGraphics2d g) {
        base.Paint(ref g);
    }

    public override void OnPointerEvent(ref Event e) {
    }

    /// <summary>
    /// Lays the four bars out in a 2x2 grid, each barWidth wide. For example, with App.Scale() of 2
    /// the width is 90 * 2 = 180. Row 0 (XP, energy) puts the screen-adapted 25 spacing in the
    /// first outset argument, and row 1 (money, credits) puts it in the third. Only the energy bar
    /// gets a maximum here. Update sets the XP bar's fill through SetSpecialPercents and refreshes
    /// all four values on each call.
    /// </summary>
    private Window CreateBarsWindow() {
        Window pWnd = new Window(false);
        int barWidth = PROGRESS_BAR_WIDTH * App.Scale();

        m_pXPBar = new DRADARIA_ProgressBar(3, barWidth, -1);
        m_pXPBar.SetDescImage("IDB_HUD_ICON_EXP");
        m_pXPBar.SetDisplayMode(1);
        m_pXPBar.SetOutsetSpacing((int)new SScreenAdaptingConstant(25, 25, -1), 0, 0, 0);
        pWnd.AddToFront(m_pXPBar, 0, 0);

        m_pEnergyBar = new DRADARIA_ProgressBar(0, barWidth, -1);
        m_pEnergyBar.SetMaxValue(((DRADARIA_Player)DRADARIA_Player.GetInstance()).GetMaxEnergy());
        m_pEnergyBar.SetCurrValue(((DRADARIA_Player)DRADARIA_Player.GetInstance()).GetEnergy());
        m_pEnergyBar.SetDescImage("IDB_HUD_ICON_ENERGY");
        m_pEnergyBar.SetOutsetSpacing((int)new SScreenAdaptingConstant(25, 25, -1), 0, 0, 0);
        pWnd.AddToFront(m_pEnergyBar, 1, 0);

        m_pMoneyBar = new DRADARIA_ProgressBar(0, barWidth, -1);
        m_pMoneyBar.SetDisplayMode(5);
        m_pMoneyBar.SetTextAlign(TextAlign.TEXT_ALIGN_RIGHT);
        m_pMoneyBar.SetCurrValue(((DRADARIA_Player)DRADARIA_Player.GetInstance()).GetMoney());
        m_pMoneyBar.SetDescImage("IDB_HUD_ICON_MONEY");
        m_pMoneyBar.SetOutsetSpacing(0, 0, (int)new SScreenAdaptingConstant(25, 25, -1), 0);
        pWnd.AddToFront(m_pMoneyBar, 0, 1);
        
        m_pCreditsBar = new DRADARIA_ProgressBar(0, barWidth, -1);
        m_pCreditsBar.SetDisplayMode(5);
        m_pCreditsBar.SetTextAlign(TextAlign.TEXT_ALIGN_RIGHT);
        m_pCreditsBar.SetCurrValue(((DRADARIA_Player)DRADARIA_Player.GetInstance()).GetCredits());
        m_pCreditsBar.SetDescImage("IDB_HUD_ICON_CREDITS");
        m_pCreditsBar.SetOutsetSpacing(0, 0, (int)new SScreenAdaptingConstant(25, 25, -1), 0);
        pWnd.AddToFront(m_pCreditsBar, 1, 1);

        return pWnd;
    }

    /// <summary>
    /// The button image is resolved through the resource manager from the current avatar's image
    /// id. OnGetFocus repeats that lookup, so an avatar changed in another window shows once this
    /// screen regains focus.
    /// </summary>
    private Window CreateAvatarWindow() {
        Window wnd = new Window(false);
        wnd.SetHeightByContent(0, 0);
        wnd.SetPercentWidth(100, 0, 0);
        wnd.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        wnd.SetAlign((int)(Window.EAlign.LEFT | Window.EAlign.BOTTOM));
        
        m_avatarButton = new DRADARIA_MenuButton();
        m_avatarButton.setImage(App.RM().getResourceID(((DRADARIA_Player)DRADARIA_Player.GetInstance()).GetAvatar().GetImageId()));
        m_avatarButton.setPressedImage("IDB_FRAME_SELECTED");
        m_avatarButton.SetBlinkingImage("IDB_FRAME_SELECTED");
        m_avatarButton.setCommand((uint)DRADARIA_MenuButton.EMBEvent.MB_EVENT_AVATAR_PRESSED, null, null, null);
        wnd.AddToFront(m_avatarButton);
        
        return wnd;
    }

    /// <summary>
    /// Stacks four texts in rows 0 to 3: name, level, successful bounties and medkits. The level
    /// line is the uppercased level resource string, a space and the level number.
    /// </summary>
    private Window CreateInfoWindow() {
        Window wnd = new Window(false);
        wnd.SetPercentHeight(50, 0, 0);
        
        TextWindow playerName = new TextWindow(((DRADARIA_Player)DRADARIA_Player.GetInstance()).GetName(), CFontMgr.GetInstance().GetFont(eGameFont.FONT_STATUS_17_GREY));
        playerName.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        playerName.SetAlign((int)(Window.EAlign.HCENTER | Window.EAlign.TOP));
        wnd.AddToFront(playerName, 0, 0);
        
        TextWindow playerLvl = new TextWindow(string.Format(Window.ResString("IDS_DIALOG_LEVEL").ToUpper() + " {0}", ((DRADARIA_Player)DRADARIA_Player.GetInstance()).GetLvl()), CFontMgr.GetInstance().GetFont(eGameFont.FONT_STATUS_17_GREY));
        playerLvl.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        playerLvl.SetAlign((int)Window.EAlign.HCENTER);
        wnd.AddToFront(playerLvl, 0, 1);

        TextWindow playerBounty = new TextWindow(XString.Format(Window.ResString("IDS_MENU_FRIEND_BOUNTIES"), ((DRADARIA_Player)DRADARIA_Player.GetInstance()).GetGameStats().GetSuccessBounties()), CFontMgr.GetInstance().GetFont(eGameFont.FONT_STATUS_17_RED));
        playerBounty.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        playerBounty.SetAlign((int)(Window.EAlign.HCENTER | Window.EAlign.RIGHT));
        wnd.AddToFront(playerBounty, 0, 2);

        // This text starts empty. It must exist before UpdateMedkitsCount runs, because that
        // method writes into it.
        m_medictsText = new TextWindow();
        m_medictsText.SetFont(CFontMgr.GetInstance().GetFont(eGameFont.FONT_STATUS_17_RED));
        m_medictsText.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        m_medictsText.SetAlign((int)(Window.EAlign.HCENTER | Window.EAlign.RIGHT));
        wnd.AddToFront(m_medictsText, 0, 3);

        UpdateMedkitsCount();

        return wnd;
    }

    /// <summary>
    /// Puts the slot label in row 0 and the weapon button in row 1, with the weapon name as a child
    /// of the button. Slot 0 reads Weapon01 and any other id reads Weapon02. The weapon is
    /// dereferenced without a check, so the gameplay manager must return one. Only slots 0 and 1
    /// store the button, name window and weapon that UpdateWeaponNames and Update later use.
    /// </summary>
    private Window CreateWeaponWindow(int slotId, string textId, uint command) {
        Window wnd = new Window(false);

        TextWindow text = new TextWindow(Window.ResString(textId), CFontMgr.GetInstance().GetFont(eGameFont.FONT_NAMES_28_WHITE));
        text.SetAlign((int)(Window.EAlign.LEFT | Window.EAlign.BOTTOM));
        wnd.AddToFront(text, 0, 0);

        DRADARIA_WeaponButton wpButton = new DRADARIA_WeaponButton(DRADARIA_WeaponButton.BUTTON_TYPE_WEAPON, slotId, true, false, 0);
        wpButton.setCommand(command, null, null, null);
        wpButton.ShowName();
        wnd.AddToFront(wpButton, 0, 1);

        CDH_Weapon curWeapon = null;
        if (slotId == 0) {
            curWeapon = App.DGH().GetGamePlayManager().GetWeapon01();
        }
        else {
            curWeapon = App.DGH().GetGamePlayManager().GetWeapon02();
        }
        TextWindow wpName = new TextWindow(curWeapon.getName(), CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        wpName.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        wpName.SetAlign((int)(Window.EAlign.LEFT | Window.EAlign.TOP));
        wpButton.AddToFront(wpName);

        if (slotId == 0) {
            m_pWeaponSlot1 = wpButton;
            m_pWeapon1NameWindow = wpName;
            m_pLastSlot1Weapon = curWeapon;
        }
        else if (slotId == 1) {
            m_pWeaponSlot2 = wpButton;
            m_pWeapon2NameWindow = wpName;
            m_pLastSlot2Weapon = curWeapon;
        }

        return wnd;
    }

    private Window CreateSwapWeaponsWindow(uint command) {
        CImageButton btn = new CImageButton();
        btn.AddImage("IDB_HUD_WEAPON_SWITCH_BUTTON", 0, 0);
        btn.setCommand(command, null, null, null);
        return btn;
    }

    /// <summary>
    /// Copies the static button descriptions into a temporary vector, hands it to the menu bar,
    /// then releases the vector with SAFE_DELETE_VECTOR. MENU_BUTTON_COUNT must not exceed the two
    /// entries in BUTTON_DESCRIPTION.
    /// </summary>
    private Window CreateMenuBar() {
        Window wnd = new Window(false);
        wnd.SetPercentHeight(100, 0, 0);

        DRADARIA_MainMenuBar menuBar = new DRADARIA_MainMenuBar(-1, -1, -1, -1);
        menuBar.SetPercentHeight(100, 0, 0);
        menuBar.SetPercentWidth(100, 0, 0);
        menuBar.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        menuBar.SetAlign((int)Window.EAlign.RIGHT);

        CVector<MenuButtonDesc> buttonsDescriptions = new CVector<MenuButtonDesc>();
        for (int i = 0; i < MENU_BUTTON_COUNT; i++) {
            MenuButtonDesc desc = new MenuButtonDesc();
            desc.imageId = BUTTON_DESCRIPTION[i].imageId;
            desc.eventId = BUTTON_DESCRIPTION[i].eventId;
            desc.buttonStringId = BUTTON_DESCRIPTION[i].buttonStringId;
            buttonsDescriptions.AddElement(desc);
        }

        menuBar.SetButtons(buttonsDescriptions);
        DGHelper.SAFE_DELETE_VECTOR(ref buttonsDescriptions);

        wnd.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        wnd.SetAlign((int)Window.EAlign.RIGHT);
        wnd.AddToFront(menuBar);

        return wnd;
    }

    /// <summary>
    /// Both ids are read before either slot is written, so the second assignment still has the old
    /// first weapon's id. The slot name texts catch up on the next Update through
    /// UpdateWeaponNames.
    /// </summary>
    private void SwapWeapons() {
        int WPId1 = App.DGH().GetGamePlayManager().GetWeapon01().getId();
        int WPId2 = App.DGH().GetGamePlayManager().GetWeapon02().getId();
        App.DGH().GetGamePlayManager().SetWeapon01(WPId2);
        App.DGH().GetGamePlayManager().SetWeapon02(WPId1);
    }

    /// <summary>
    /// Rewrites the text only when the count changes. For example, with a cached 3 and a player
    /// count of 2, the text becomes the uppercased medkits string plus " 2", and the cache becomes
    /// 2.
    /// </summary>
    private void UpdateMedkitsCount() {
        int medkitsCount = ((DRADARIA_Player)DRADARIA_Player.GetInstance()).GetMedkitsCount();
        if (m_medkitsCount != medkitsCount) {
            m_medictsText.SetText(string.Format(Window.ResString("IDS_MENU_MEDKITS").ToUpper() + " {0}", ((DRADARIA_Player)DRADARIA_Player.GetInstance()).GetMedkitsCount()));
            m_medkitsCount = medkitsCount;
        }
    }

    /// <summary>
    /// Compares each slot's current weapon object with the one last shown and rewrites only the
    /// name text that changed. After a swap, both texts are rewritten on the next call.
    /// </summary>
    private void UpdateWeaponNames() {
        CDH_Weapon curSlot1Weapon = App.DGH().GetGamePlayManager().GetWeapon01();
        if (curSlot1Weapon != m_pLastSlot1Weapon) {
            m_pWeapon1NameWindow.SetText(curSlot1Weapon.getName(), CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
            m_pLastSlot1Weapon = curSlot1Weapon;
        }

        CDH_Weapon curSlot2Weapon = App.DGH().GetGamePlayManager().GetWeapon02();
        if (curSlot2Weapon != m_pLastSlot2Weapon) {
            m_pWeapon2NameWindow.SetText(curSlot2Weapon.getName(), CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
            m_pLastSlot2Weapon = curSlot2Weapon;
        }
    }

    /// <summary>
    /// Releases the surface by the same id the constructor used to create it.
    /// </summary>
    protected virtual void ReleaseResources() {
        App.SurfaceManager().ReleaseSurface("IDB_MENU_HONEYCOMD_UP");
    }

    /// <summary>
    /// m_playerInShop is set when the shop opens from OnCommand. When focus comes back, the
    /// safehouse entry is logged once and the flag is cleared. While the tutorial is running, focus
    /// immediately triggers a back command to the main menu screen.
    /// </summary>
    public override void OnGetFocus() {
        m_avatarButton.setImage(App.RM().getResourceID(((DRADARIA_Player)DRADARIA_Player.GetInstance()).GetAvatar().GetImageId()));
        m_avatarButton.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        m_avatarButton.SetAlign((int)(Window.EAlign.LEFT | Window.EAlign.RIGHT));
        if (m_playerInShop) {
            m_playerInShop = false;
            CGameAnalytics.logSafehouseEnter();
        }

        if (App.TutorialManager().IsPlayerInTutorial()) {
            WindowApp.HandleTunnelCommand((uint)CMainMenuScreen.eMainMenuScreenCommand.MM_cmdBack, null, null, null);
        }
    }

    /// <summary>
    /// Runs the change-detecting text refreshes first, then tutorial highlighting, then the bar
    /// values. While the weapon-choice highlight is active, slot 2 blinks and slot 1 is locked, and
    /// both are undone once it ends.
    /// </summary>
    public override void Update() {
        UpdateWeaponNames();
        UpdateMedkitsCount();

        if (App.TutorialManager().IsPlayerInTutorial()) {
            if (App.TutorialManager().IsNetworkCloseBlink()) {
                m_pBackButton.SetBlinking(true);
            }
            else {
                m_pBackButton.SetBlinking(false);
            }

            if (App.TutorialManager().IsWeaponChoicePressBlink()) {
                m_pWeaponSlot2.SetBlinking(true);
                m_pWeaponSlot1.SetLocked(true);
            }
            else {
                m_pWeaponSlot2.SetBlinking(false);
                m_pWeaponSlot1.SetLocked(false);
            }

            if (App.TutorialManager().IsAvatarChoicePressBlink()) {
                m_avatarButton.SetBlinking(true);
            }
            else {
                m_avatarButton.SetBlinking(false);
            }
        }

        int xp = ((DRADARIA_Player)DRADARIA_Player.GetInstance()).GetXp();
        int nextLvlXp = ((DRADARIA_Player)DRADARIA_Player.GetInstance()).GetXpForNextLvl();
        int curLvlXp = ((DRADARIA_Player)DRADARIA_Player.GetInstance()).GetXpForCurrentLvl();
        // The fill is the progress within the current level. For example, xp 150, current-level xp
        // 100 and next-level xp 200 give (50 * 100) / 100 = 50. Integer division truncates. When
        // the next-level value is not positive or not above the current one, the bar shows 100.
        if (nextLvlXp > 0 && nextLvlXp > curLvlXp) {
            m_pXPBar.SetCurrValue(xp);
            m_pXPBar.SetSpecialPercents((xp - curLvlXp) * 100 / (nextLvlXp - curLvlXp));
        }
        else {
            m_pXPBar.SetCurrValue(xp);
            m_pXPBar.SetSpecialPercents(100);
        }
        
        m_pEnergyBar.SetCurrValue(((DRADARIA_Player)DRADARIA_Player.GetInstance()).GetEnergy());
        m_pEnergyBar.SetMaxValue(((DRADARIA_Player)DRADARIA_Player.GetInstance()).GetMaxEnergy());
        m_pMoneyBar.SetCurrValue(((DRADARIA_Player)DRADARIA_Player.GetInstance()).GetMoney());
        m_pCreditsBar.SetCurrValue(((DRADARIA_Player)DRADARIA_Player.GetInstance()).GetCredits());
    }

    /// <summary>
    /// Every handled branch except the weapon swap clears the event. Several branches also send a
    /// tunnel command so the main menu screen can react, for example by focusing the new overlay or
    /// advancing the tutorial.
    /// </summary>
    public override void OnCommand(ref Event e) {
        uint eventId = e.m_cmd;
        if (eventId == (uint)DRADARIA_MainMenuBar.EMainMenuBarEvent.MMB_EVENT_PRESSED_FACTIONS) {
            CFactionsWindow wFaction = new CFactionsWindow();
            App.GameLayer().AddModal(wFaction);
            WindowApp.HandleTunnelCommand((uint)CMainMenuScreen.eMainMenuScreenCommand.MM_cmdFocusOverlay, null, null, null);
            e.Clear();
        }
        else if (eventId == (uint)DRADARIA_MainMenuBar.EMainMenuBarEvent.MMB_EVENT_PRESSED_FRIENDS) {
            CFriendsWindow friendsWindow = new CFriendsWindow();
            App.GameLayer().AddModal(friendsWindow);
            WindowApp.HandleTunnelCommand((uint)CMainMenuScreen.eMainMenuScreenCommand.MM_cmdFocusOverlay, null, null, null);
            e.Clear();
        }
        else if (eventId == (uint)DRADARIA_MainMenuBar.EMainMenuBarEvent.MMB_EVENT_PRESSED_SHOP) {
            // While the tutorial blocks the menu bar, pressing the shop stops the tutorial and
            // returns without opening the shop.
            if (App.TutorialManager().IsMenuBarBlocked()) {
                WindowApp.HandleTunnelCommand((uint)CMainMenuScreen.eMainMenuScreenCommand.MM_cmdStopTut, null, null, null);
                e.Clear();
                return;
            }
            CRegularShop regularShop = new CRegularShop();
            CGameAnalytics.logStoreEnter(CGameAnalytics.EShopEnterFrom.FROM_SAFEHOUSE);
            App.GameLayer().AddModal(regularShop);
            // Read by OnGetFocus, which logs the safehouse entry again once the shop closes and
            // focus returns.
            m_playerInShop = true;
            // The first uint parameter of the event chooses which shop tab opens.
            regularShop.SetTab((CShopWindow.ETab)e.ParamsUint(0));
            WindowApp.HandleTunnelCommand((uint)CMainMenuScreen.eMainMenuScreenCommand.MM_cmdFocusOverlay, null, null, null);
            e.Clear();
        }
        else if (eventId == (uint)DRADARIA_MainMenuBar.EMainMenuBarEvent.MMB_EVENT_PRESSED_LEADERBOARD) {
            // Unlike the other branches, this opens the modal through the screen's own AddModal
            // rather than the game layer.
            AddModal(new LeaderboardWindow());
            e.Clear();
        }
        else if (eventId == (uint)EBSEvent.BS_BUTTON_WEAPON_SWAP_PRESSED) {
            SwapWeapons();
        }
        else if (eventId == (uint)DRADARIA_MainMenuBar.EMainMenuBarEvent.MMB_EVENT_PRESSED_ITEMS1) {
            CMainItemScreen itemAssignMenu = new CMainItemScreen(0, 0);
            App.GameLayer().AddModal(itemAssignMenu);
            e.Clear();
        }
        else if (eventId == (uint)DRADARIA_MainMenuBar.EMainMenuBarEvent.MMB_EVENT_PRESSED_ITEMS) {
            CMainItemScreen itemAssignMenu = new CMainItemScreen(0, 1);
            App.GameLayer().AddModal(itemAssignMenu);
            WindowApp.HandleTunnelCommand((uint)CMainMenuScreen.eMainMenuScreenCommand.MM_cmdWeaponChoicePressed, null, null, null);
            WindowApp.HandleTunnelCommand(GlobalCommands.CMD_HOME_PRESS_WEAPON, null, null, null);
            e.Clear();
        }
        else if (eventId == (uint)EBSEvent.BS_BUTTON_BACK_PRESSED || eventId == (uint)EBSEvent.BS_KEY_BACK_PRESSED) {
            // The network-back command is sent before the tutorial check, so the main menu screen
            // is told even when closing is refused.
            WindowApp.HandleTunnelCommand((uint)CMainMenuScreen.eMainMenuScreenCommand.MM_cmdNetworkBack, null, null, null);
            if (!App.TutorialManager().CanCloseNetwork()) {
                e.Clear();
                return;
            }
            // Tutorial state 11 marks the end of equipment assignment, so the completion event is
            // logged before closing.
            if (((DRADARIA_Player)DRADARIA_Player.GetInstance()).GetTutorialState() == 11) {
                CGameAnalytics.logTutorialEvents(CGameAnalytics.ETutorialEvent.TUTORIAL_EVENT_COMPLETE_EQUIPMENT_ASSIGNMENT);
            }
            StartClosing();
            e.Clear();
            e.Clear();
        }
        else if (eventId == (uint)DRADARIA_MainMenuBar.EMainMenuBarEvent.MMB_EVENT_PRESSED_AVATARS) {
            if (App.TutorialManager().IsMenuBarBlocked()) {
                WindowApp.HandleTunnelCommand((uint)CMainMenuScreen.eMainMenuScreenCommand.MM_cmdStopTut, null, null, null);
                e.Clear();
                return;
            }
            CAchievementsWindow achievementsWindow = new CAchievementsWindow();
            App.GameLayer().AddModal(achievementsWindow);
            e.Clear();
        }
        else if (eventId == (uint)DRADARIA_MainMenuBar.EMainMenuBarEvent.MMB_EVENT_PRESSED_PROFILE) {
            if (App.TutorialManager().IsMenuBarBlocked()) {
                WindowApp.HandleTunnelCommand((uint)CMainMenuScreen.eMainMenuScreenCommand.MM_cmdStopTut, null, null, null);
                e.Clear();
                return;
            }
            CCareerWindow careerWindow = new CCareerWindow();
            App.GameLayer().AddModal(careerWindow);
            e.Clear();
        }
        else if (eventId == (uint)DRADARIA_MenuButton.EMBEvent.MB_EVENT_AVATAR_PRESSED) {
            CChangeAvatarWindow changeAvatarWindow = new CChangeAvatarWindow();
            App.GameLayer().AddModal(changeAvatarWindow);
            WindowApp.HandleTunnelCommand((uint)CMainMenuScreen.eMainMenuScreenCommand.MM_cmdAvatarChoicePressed, null, null, null);
            e.Clear();
        }
        else if (eventId == (uint)CMainMenuScreen.eMainMenuScreenCommand.MM_cmdAvatar) {
            e.Clear();
        }
    }

    /// <summary>
    /// Only a kill interrupt from the child state pops it; any other interrupt is ignored.
    /// </summary>
    public override void OnStateInterrupt(int id, Window pState) {
        int interrupt = pState.GetInterrupt();
        if (interrupt == (int)Window.EWindowInterrupt.WINDOW_INT_KILL) {
            PopState();
            return;
        }
        else  {
            return;
        }
    }

    public override void OnClosed() {
    }

    /// <summary>
    /// Logs the safehouse entry once on initialisation. Later returns from the shop are logged in
    /// OnGetFocus.
    /// </summary>
    public override void Init() {
        CGameAnalytics.logSafehouseEnter();
    }

    public override void Dispose() {
        ReleaseResources();
        base.Dispose();
    }

    public int GetX() {
        return m_left;
    }
    public int GetY() {
        return m_top;
    }
    public int GetWidth() {
        return m_width;
    }
    public int GetHeigth() {
        return m_height;
    }

    /// <summary>
    /// Slides m_infoLayout from one layout width off the left edge to its own left position. The
    /// move takes 0.5 s with an out-cubic curve and starts after an equal 0.5 s delay.
    /// </summary>
    private void AnimateShow() {
        float animTime = 0.5f;
        EasyParams easyTreeInfoLayout = new EasyParams(this, EasyLib.EMethod.OUT_CUBIC);
        easyTreeInfoLayout.SetMoving((float)(-m_infoLayout.Width()), (float)m_infoLayout.Top(), (float)m_infoLayout.Left(), (float)m_infoLayout.Top());
        easyTreeInfoLayout.SetFullTime(animTime);
        easyTreeInfoLayout.SetDelayTime(animTime);
        m_infoLayout.StartEasy(ref easyTreeInfoLayout, FLAG_OPENING);
    }

    /// <summary>
    /// Fades the whole screen from opacity 0 to 1 over 0.5 s with in-cubic easing.
    /// </summary>
    public override void OnStartupEasy() {
        EasyParams easyMainMenu = new EasyParams(this, EasyLib.EMethod.IN_CUBIC, EasyLib.EMethod.IN_CUBIC);
        easyMainMenu.SetFullTime(0.5f);
        easyMainMenu.SetOpacity(0, 1);
        this.StartEasy(ref easyMainMenu, FLAG_OPENING);
    }

    /// <summary>
    /// Defines the two bottom-bar buttons. Shop raises the shop event, and Career raises the
    /// profile event, which OnCommand answers with the career window.
    /// </summary>
    private static MenuButtonDesc[] BUTTON_DESCRIPTION = new MenuButtonDesc[] { new MenuButtonDesc("IDB_BUTTON_SHOP", (uint)DRADARIA_MainMenuBar.EMainMenuBarEvent.MMB_EVENT_PRESSED_SHOP, "IDS_BUTTON_SHOP"), new MenuButtonDesc("IDB_BUTTON_CAREER", (uint)DRADARIA_MainMenuBar.EMainMenuBarEvent.MMB_EVENT_PRESSED_PROFILE, "IDS_BUTTON_CAREER") };
    private static int MENU_BUTTON_COUNT = 2;

    private com.zenmetor.shared.ICRenderSurface m_bgImage;

    private DRADARIA_MenuButton m_avatarButton;
    private DRADARIA_ProgressBar m_pXPBar;
    private DRADARIA_ProgressBar m_pEnergyBar;
    private DRADARIA_WeaponButton m_pWeaponSlot1;
    private DRADARIA_WeaponButton m_pWeaponSlot2;
    private DRADARIA_WeaponButton m_pGearSlot1;
    private DRADARIA_WeaponButton m_pGearSlot2;

    private TextWindow m_pWeapon1NameWindow;
    private TextWindow m_pWeapon2NameWindow;
    private CDH_Weapon m_pLastSlot1Weapon;
    private CDH_Weapon m_pLastSlot2Weapon;
    private bool m_playerInShop;
    private DRADARIA_PlayerInfoPanel m_pPlayerInfoPanel;
    private Window m_mainMenuLayout;
    private Window m_infoLayout;
    private int m_medkitsCount;

    private TextWindow m_medictsText;

    public static SScreenAdaptingConstant WEAPON_SLOTS_X = new SScreenAdaptingConstant(280, 550, 550);
    public static SScreenAdaptingConstant CONTENT_OFFSET_Y = new SScreenAdaptingConstant(41, 41, -1);
    /// <summary>
    /// Multiplied by App.Scale() in CreateBarsWindow to get each bar's width.
    /// </summary>
    public const int PROGRESS_BAR_WIDTH = 90;
}
