/*
 * Shows a shop detail window for one item and drives buying or equipping it. The constructor lays
 * the window out by item type and ownership: a back button, a buy or equip button, description and
 * stats text, and either an ammo counter or a price label with weapon stats; it then logs an item
 * view. OnCommand runs the purchase: it can stop on an armor or full-energy warning, and otherwise
 * pays in credits when the item has a credit price and in points when it does not. It then tunnels
 * follow-up events and closes, except for ammo types, whose counter Update refreshes after a 200
 * ms pause.
 */
using System;
using com.zenmetor.shared;

public class CShopItemInfoWindow : CBloodWindow
{
    public static SScreenAdaptingConstant SPACING = new SScreenAdaptingConstant(10, 10);
    public static SScreenAdaptingConstant BORDER_OFFSET = new SScreenAdaptingConstant(3, 6);
    public static SScreenAdaptingConstant INFO_WINDOW_WIDTH = new SScreenAdaptingConstant(375, 750);
    public static SScreenAdaptingConstant INFO_WINDOW_HEIGHT = new SScreenAdaptingConstant(295, 460);
    public static SScreenAdaptingConstant INFO_WINDOW_OUTSET_Y = new SScreenAdaptingConstant(20, 10);

    ImageRes m_imgBgRed = new ImageRes();
    private ICRenderSurface m_weaponImage;
    private AnimatedWindow m_ammoLabel;
    private AnimatedWindow m_ammoPlusWin;
    /// <summary>
    /// Set after a successful ammo purchase. Once it is set, Update rebuilds the ammo label when
    /// 200 ms have passed since the last buy command.
    /// </summary>
    private bool m_ammoLabelNeedsUpdate;
    private XString m_description = new XString();
    private XString m_specificInfo = new XString();
    private ICRenderSurface m_itemImage;
    private CImageButton m_buyButton;
    private int m_itemId;
    private int m_type;
    private bool m_disableEquipWindow;
    private CItemManager m_manager;
    /// <summary>
    /// Ammo count shown by the previous UpdateAmmoLabel call, or -1 before the first call, so the
    /// initial build shows no "+N" label.
    /// </summary>
    private int m_lastAmmoCount;
    /// <summary>
    /// Uptime in milliseconds of the most recent buy command, recorded before any purchase check.
    /// </summary>
    private uint m_lastBuyTime;
    /// <summary>
    /// Time of the last warning dialog. A new low-money, full-energy or armor dialog appears only
    /// after App.GetTime has moved past this value, so repeated clicks within one time unit show a
    /// single dialog.
    /// </summary>
    private uint m_lastShowDialogTime;
    /// <summary>
    /// Once set, later buy commands skip the armor warning for type 11 items.
    /// </summary>
    private bool m_bWasBuyingConfirmed;

    private ImageWindow CreateImageWindow(String resId)
    {
        ImageWindow imageWinBg = new ImageWindow();

        imageWinBg.SetLayoutType(ELayoutType.LT_SIMPLE);
        imageWinBg.SetFillType(ImageWindow.EFillType.FT_SINGLE);
        imageWinBg.SetImage(new ImageRes(resId));
        return imageWinBg;
    }

    /// <summary>
    /// Maps an item type to the buy button's command. Only IAP currency items get
    /// EVENT_BUY_IAPCURRENCY; weapon, ammo and every other type share EVENT_BUY_OR_USE_WEAPON.
    /// </summary>
    private uint getEventId(int itemType)
    {
        uint eventId = 0;

        switch ((CItem.EItemTypes)itemType)
        {
            case CItem.EItemTypes.TYPE_WEAPON:
                {
                    eventId = EventIDs.EVENT_BUY_OR_USE_WEAPON;
                    break;
                }
            case CItem.EItemTypes.TYPE_AMMO:
                {
                    eventId = EventIDs.EVENT_BUY_OR_USE_WEAPON;
                    break;
                }
            case CItem.EItemTypes.TYPE_IAPCURRENCY:
                {
                    eventId = EventIDs.EVENT_BUY_IAPCURRENCY;
                    break;
                }
            default:
                {
                    eventId = EventIDs.EVENT_BUY_OR_USE_WEAPON;
                    break;
                }
        }
        
        return eventId;
    }

    /// <summary>
    /// m_type comes from the looked-up item, while the type argument only selects the buy button's
    /// command. getItemById must return an item for id, because the result is used immediately.
    /// Types 9 and 2 get the ammo counter. Type 0 gets the price label and weapon stats, and the
    /// item must then be a CDH_Weapon for the cast to succeed.
    /// </summary>
    public CShopItemInfoWindow(CItemManager manager, int type, int id, XString stats, bool disableEquipWeapon = false)
    {
        m_lastShowDialogTime = 0;

        m_bWasBuyingConfirmed = false;

        CreateBgEffects();
        m_itemId = id;
        m_manager = manager;
        m_type = (int)manager.getItemById(id).getType();

        m_disableEquipWindow = disableEquipWeapon;

        m_buyButton = null;
        m_ammoLabel = null;
        m_ammoPlusWin = null;
        m_ammoLabelNeedsUpdate = false;
        m_lastBuyTime = 0;
        m_lastAmmoCount = -1;

        setDebugBorders(true);
        SetLayoutType(ELayoutType.LT_SIMPLE);
        SetAlign(0);
        // Centers the window horizontally. For example, a 1024-wide screen and a width of 750 give
        // x = 512 - 375 = 137.
        SetRect(WindowApp.Width() / 2 - INFO_WINDOW_WIDTH / 2, INFO_WINDOW_OUTSET_Y, INFO_WINDOW_WIDTH, INFO_WINDOW_HEIGHT, true);
        m_imgBgRed.Create("SUR_SHOP_BG_RED");

        CItem item = manager.getItemById(id);
        m_weaponImage = item.getBigImage();
        XString title = item.getName();
        SetTitle(title);

        // configure info part
        Window imageWin = new Window(false);
        imageWin.SetAlign(12);
        ImageWindow imageWinBg = new ImageWindow();
        imageWinBg.SetLayoutType(ELayoutType.LT_ALIGN);
        imageWinBg.SetAlign(12);
        imageWinBg.SetFillType(ImageWindow.EFillType.FT_SINGLE);
        imageWinBg.SetImage(m_imgBgRed);
        imageWin.AddToFront(imageWinBg);
        ImageWindow imageWithHand = new ImageWindow();
        imageWithHand.SetLayoutType(ELayoutType.LT_ALIGN);
        imageWithHand.SetAlign(12);
        imageWithHand.SetFillType(ImageWindow.EFillType.FT_SINGLE);
        imageWithHand.SetImage(m_weaponImage);
        imageWin.AddToFront(imageWithHand);

        
        AddToFront(imageWin, 0, 1);

        SetInsetSpacing(0, 10 * App.Scale(), 2*App.Scale(), 10 * App.Scale());

        // configure back button

        CFont fontNumbers = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE);

        CImageButton backBtn = new CImageButton();
        backBtn.AddImage("IDB_SHOP_BACK_BUTTON", 0, 0);
        backBtn.SetText(ResString("IDS_MENU_BACK"), 12, fontNumbers, 5*App.Scale(), 0);
        backBtn.SetLayoutType(ELayoutType.LT_ALIGN);
        backBtn.SetAlign(ALIGN_LEFT_BOTTOM);
        backBtn.SetOutsetSpacing(0, 0, 0, new SScreenAdaptingConstant(12, 25));	// part of top sizers
        backBtn.setCommand(EventIDs.EVENT_BACK, null, null, null);

        AddToFront(backBtn);
        
        // _________________BUY BUTTON_______________________
        if (CanShowBuyButton())
        {
            m_buyButton = new CImageButton();
            m_buyButton.AddImage("IDB_SHOP_MONEY_BUTTON", 0, 0);
            
            XString buyButtonTxt = ResString("IDS_BTN_BUY");
            if (4 == m_type)
            {
                buyButtonTxt = ResString("IDS_BTN_BUY_USE");
            }

            m_buyButton.SetText(buyButtonTxt, 12, fontNumbers, 5*App.Scale(), 0);
            m_buyButton.SetLayoutType(ELayoutType.LT_ALIGN);
            m_buyButton.SetAlign(18);
            m_buyButton.setCommand(getEventId(type), null, null, null);
            m_buyButton.SetOutsetSpacing(0, new SScreenAdaptingConstant(12, 25), 0, 0);

            AddToFront(m_buyButton);
        }
        else if (CanShowEquipButton())
        {
            // Reached only when no buy button is shown, so a window never has both. If neither
            // button applies, only the back button is present.
            CImageButton equipButton = new CImageButton();
            equipButton.AddImage("IDB_SHOP_BACK_BUTTON", 0, 0);
            equipButton.SetText(ResString("IDS_EQUIP"), 12, fontNumbers, 5*App.Scale(), 0);
            equipButton.SetLayoutType(ELayoutType.LT_ALIGN);
            equipButton.SetAlign(18);
            equipButton.setCommand(EventIDs.EVENT_EQUIP, null, null, null);
            equipButton.SetOutsetSpacing(0, new SScreenAdaptingConstant(12, 25), 0, 0);

            AddToFront(equipButton);
        }

        // Stats text goes below the item image for every type except 0, which shows weapon stats
        // instead.
        if (m_type != 0)
        {
            Window textWin = CreateTextArea(stats, eGameFont.FONT_ITEMS_22_WHITE);
            textWin.SetPercentWidth(45, 0, 0);
            textWin.SetPercentHeight(80, 0, 0);
            textWin.SetAlign(9);
            textWin.SetOutsetSpacing(ImageHeight(m_weaponImage) + 30 * App.Scale(), 0, 0, 0);
            AddToFront(textWin);
        }

        XString description = item.getDescription();
        Window textWin2 = CreateTextArea(description, eGameFont.FONT_ITEMS_22_WHITE);
        textWin2.SetPercentWidth(55, 0, 0);
        textWin2.SetPercentHeight(70, 0, 0);
        textWin2.SetAlign(ALIGN_HCENTER);
        // Widened from 55 to 62 percent just below when the stats text is empty.
        textWin2.SetOutsetSpacing(ImageHeight(m_weaponImage) + 40 * App.Scale(), 0, 0, 0);

        // if stats window is not present
        if (stats.IsEmpty())
            textWin2.SetPercentWidth(62, 0, 0);

        AddToFront(textWin2);

        // configure ammo info
        if (9 == m_type || 2 == m_type)
        {
            // create window with an icon and the number of available ammo
            UpdateAmmoLabel();
        }	// configure weapon stats
        else if (m_type == 0)
        {
            // The price label appears only for type 0 items not yet owned, anchored in a
            // half-height holder.
            if (!item.isAvailable())
            {
                Window horAlignWin = new Window(false);

                Window priceHolder = new Window(false);

                Window priceWin = CreatePriceLabel();
                priceWin.SetHeightByContent(0, 0);
                priceWin.SetWidthByContent(0, 0);
                priceWin.SetLayoutType(ELayoutType.LT_ALIGN);
                priceWin.SetAlign(20);
                priceHolder.AddToFront(priceWin);

                horAlignWin.AddToFront(priceHolder, 1, 0);

                horAlignWin.SetPercentHeight(50, 0, 0);
                AddToFront(horAlignWin);
            }

            // show weapon stats
            CDH_Weapon weapon = (CDH_Weapon)manager.getItemById(id);
            Window weaponStats = CRegularShop.CreateWeaponStats(weapon, false);
            weaponStats.SetPercentWidth(50, 0, 0);
            weaponStats.SetPercentHeight(70, 0, 0);
            weaponStats.SetAlign(9);
            weaponStats.SetOutsetSpacing(ImageHeight(m_weaponImage) + 30 * App.Scale(), 0, 0, new SScreenAdaptingConstant(-12, -25));
            AddToFront(weaponStats);
        }
        App.SoundManager().PlaySound("IDM_MENU_WINDOW_OPEN_CLOSE");

        //Game analitics view item
        XString itemName = XString.Format("{0}_{1}", m_itemId.ToString("00"), m_manager.getItemById(m_itemId).getName().ToChar());

        // Logs one view event per currency with a positive price, so an item priced in both
        // currencies logs twice and a free item logs none. The name is the id padded to two digits
        // plus the item name; for example, 7 and "Pistol" give "07_Pistol".
        if (m_manager.getItemById(m_itemId).getPriceCredits() > 0)
        {
            CGameAnalytics.logItemViewed(itemName, m_manager.getItemById(m_itemId).getPriceCredits(), CGameAnalytics.ECurrencyType.CREDITS);
        }
        if (m_manager.getItemById(m_itemId).getPricePoints() > 0)
        {
            CGameAnalytics.logItemViewed(itemName, m_manager.getItemById(m_itemId).getPricePoints(), CGameAnalytics.ECurrencyType.CASH);
        }
    }

    /// <summary>
    /// Logs the click, then buys only if the player's credits cover the price. A purchase marks the
    /// item owned, deducts the price, logs a negative currency change, plays the purchase sound and
    /// tunnels EVENT_ITEM_WAS_PURCHASED with the item id. A balance equal to the price succeeds and
    /// leaves 0. A shortfall shows the low-money dialog and returns false with nothing changed.
    /// </summary>
    bool purchaseForCredits()
    {					
        XString itemName = XString.Format("{0}_{1}", m_itemId.ToString("00"), m_manager.getItemById(m_itemId).getName().ToChar());
        bool success = false;
        int priceCredits = m_manager.getItemById(m_itemId).getPriceCredits();

        CGameAnalytics.logBuyItemClicked(itemName, priceCredits, CGameAnalytics.ECurrencyType.CREDITS);

        if (DRADARIA_Player.GetInstance().GetCredits() >= priceCredits)
        {
            m_manager.getItemById(m_itemId).setAvailable(true);
            DRADARIA_Player.GetInstance().ReduceCredits(priceCredits);
            CGameAnalytics.logCurrencyChange(itemName, -priceCredits, CGameAnalytics.ECurrencyType.CREDITS);

            App.SoundManager().PlaySound("IDM_MENU_PURCHASE_COMPLETE");
            WindowApp.HandleTunnelCommand(EventIDs.EVENT_ITEM_WAS_PURCHASED, m_itemId, null, null);

            success = true;
            
            CGameAnalytics.logItemPurchased(itemName, priceCredits, CGameAnalytics.ECurrencyType.CREDITS);
        }
        else
        {
            ShowLowMoneyDialog();
        }

        return success;
    }
    /// <summary>
    /// Same flow as purchaseForCredits, but it checks and reduces the player's money by the points
    /// price, which is logged under the CASH currency type.
    /// </summary>
    bool purchaseForPoints()
    {				
        XString itemName = XString.Format("{0}_{1}", m_itemId.ToString("00"), m_manager.getItemById(m_itemId).getName().ToChar());
        bool success = false;
        int pricePoints = m_manager.getItemById(m_itemId).getPricePoints();

        CGameAnalytics.logBuyItemClicked(itemName, pricePoints, CGameAnalytics.ECurrencyType.CASH);

        if (DRADARIA_Player.GetInstance().GetMoney() >= pricePoints)
        {
            m_manager.getItemById(m_itemId).setAvailable(true);
            DRADARIA_Player.GetInstance().ReduceMoney(pricePoints);
            CGameAnalytics.logCurrencyChange(itemName, -pricePoints, CGameAnalytics.ECurrencyType.CASH);

            App.SoundManager().PlaySound("IDM_MENU_PURCHASE_COMPLETE");
            WindowApp.HandleTunnelCommand(EventIDs.EVENT_ITEM_WAS_PURCHASED, m_itemId, null, null);

            success = true;

            CGameAnalytics.logItemPurchased(itemName, pricePoints, CGameAnalytics.ECurrencyType.CASH);
        }
        else
        {
            ShowLowMoneyDialog();
        }

        return success;
    }

    /// <summary>
    /// True only outside the tutorial, for a weapon-type item the player owns that sits in neither
    /// equipped slot, and only when the constructor did not disable equipping.
    /// </summary>
    bool CanShowEquipButton()
    {
        if (App.TutorialManager().IsPlayerInTutorial())
        {
            return false;
        }

        bool isWeapon = (m_manager.getItemById(m_itemId).getType() == CItem.EItemTypes.TYPE_WEAPON);
        bool isAvailable = m_manager.getItemById(m_itemId).isAvailable();
        // True when neither weapon slot holds this item id.
        bool isAlreadyEquipped = (App.DGH().GetGamePlayManager().GetWeapon01().getId() != m_itemId
                    && !(App.DGH().GetGamePlayManager().GetWeapon02().getId() == m_itemId));

        return isWeapon && (isAvailable != false) && (isAlreadyEquipped != false) && !m_disableEquipWindow;
    }

    /// <summary>
    /// True only for items not yet owned whose unlock level the player has reached, so owned items
    /// never get a buy button.
    /// </summary>
    bool CanShowBuyButton()
    {
        bool isAvailable = m_manager.getItemById(m_itemId).isAvailable();
        bool isEnoughLevel = DRADARIA_Player.GetInstance().GetLvl() >= m_manager.getItemById(m_itemId).getUnlockLvl();

        if (!isAvailable)
        {
            return isEnoughLevel;
        }

        return false;
    }

    public override void OnCommand(ref Event e)
    {
        uint index = e.m_cmd;
        switch (index)
        {
            // Opens the equip window and closes this one, but only when equipping is allowed and
            // the player is outside the tutorial.
            case 1499075744:
                {
                    if (!App.TutorialManager().IsPlayerInTutorial()
                        && CanShowEquipButton())
                    {
                        ShowEquipWindow(m_itemId);
                        Close();
                    }
                    
                    break;
                }
            // Closes this window and shows the regular shop on the credits tab. The shop is added
            // to the game layer only when it has no parent, so it is never attached twice.
            case 2487474975:
            case GlobalEventIds.EventId_BUY_POINTS:
                {
                    CRegularShop shop = CRegularShop.GetInstance();
                    Close();
                    shop.SetTab(CShopWindow.ETab.TAB_CREDITS);
                    if (shop.Parent() == null)
                    {
                        App.GameLayer().AddToFront(shop);
                    }
                    break;
                }
            case GlobalEventIds.EventId_GET_CREDITS:
                {
                    Close();
                    break;
                }
            // Closes the window and clears the event so it is not passed on.
            case 1599225049:
                {
                    Close();
                    e.Clear();
                    break;
                }
            // Marks the purchase as confirmed and sends the buy command again through the tunnel.
            // When it reaches this window, the armor warning is skipped.
            case 2377349607:
                {
                    m_bWasBuyingConfirmed = true;
                    WindowApp.HandleTunnelCommand(EventIDs.EVENT_BUY_OR_USE_WEAPON, null, null, null);
                    break;
                }
            case 38985024:
                {
                    GlobalFunctions.ASSERT(false, "Old implementation");
                    break;
                }
            case EventIDs.EVENT_BUY_OR_USE_WEAPON:
                {
                    // Recorded before any check, so the 200 ms label delay in Update counts from
                    // every click, including failed ones.
                    m_lastBuyTime = ICStdUtil.GetUpTimeMS();

                    // A type 11 item, with armor already held and no prior confirmation, stops at
                    // a warning dialog and nothing is bought.
                    if (11 == m_type
                        && DRADARIA_Player.GetInstance().GetArmorDamageProofCount() > 0
                        && !m_bWasBuyingConfirmed)
                    {
                        ShowArmorDialog();
                        e.Clear();
                        break;
                    }

                    // A type 4 item at full energy shows a dialog and closes the window without
                    // buying.
                    if (4 == m_type
                        && (DRADARIA_Player.GetInstance().GetEnergy()) == DRADARIA_Player.GetInstance().GetMaxEnergy())
                    {
                        ShowFullEnergyDialog();
                        e.Clear();
                        Close();
                        break;
                    }

                    bool success = false;

                    // Credits win whenever a credit price is set, so an item priced in both
                    // currencies is never charged points.
                    if (m_manager.getItemById(m_itemId).getPriceCredits() > 0)
                    {
                        success = purchaseForCredits();
                    }
                    else
                    {
                        success = purchaseForPoints();
                    }

                    if (success)
                    {
                        if (2 == m_type ||
                            9 == m_type)
                        {
                            WindowApp.HandleTunnelCommand(EventIDs.EVENT_BUY_AMMO, null, null, null);
                        }
                        else if (m_type == 0)
                        {
                            // ADD AMMO TO THE WEAPON TOO.  WE HAVE TO, IN ORDER TO KEEP THE USER FROM FEELING CHEATED
                            DRADARIA_Player.GetInstance().IncAmmoByBulletsCount(App.WeaponsManager().getWeaponById(m_itemId).GetActiveAmmo(),
                                App.WeaponsManager().getWeaponById(m_itemId).numOfShots());
                            DRADARIA_Player.GetInstance().GetGameStats().AddWeaponsEarned(1);

                            WindowApp.HandleTunnelCommand(EventIDs.EVENT_WEAPON_IS_BOUGHT, m_itemId, null, null);
                            // The purchase has already marked the item owned, so
                            // CanShowEquipButton can now pass. ShowEquipWindow adds its window to
                            // Parent(), and it runs before the Close further down.
                            if (!App.TutorialManager().IsPlayerInTutorial()
                                && CanShowEquipButton())
                            {
                                ShowEquipWindow(m_itemId);
                            }
                            WindowApp.HandleTunnelCommand(EventIDs.EVENT_UPDATE_STATUS_WINDOW, null, null, null);
                        }
                        else
                        {
                            WindowApp.HandleTunnelCommand(EventIDs.EVENT_UPDATE_STATUS_WINDOW, null, null, null);
                        }

                        // Ammo types keep the window open for repeated buys and leave the label
                        // refresh to Update; in the tutorial the window closes anyway. Every other
                        // successful purchase closes it.
                        if (2 == m_type ||
                            9 == m_type)
                        {
                            // update ammo count
                            m_ammoLabelNeedsUpdate = true;

                            if (App.TutorialManager().IsPlayerInTutorial())
                            {
                                Close();
                            }
                        }
                        else
                        {
                            Close();
                        }
                    }

                    break;
                }
            // A touch outside the window closes it and consumes the event.
            case 2535475076 /*GE_INPUT_TOUCH_OUTSIDE*/:
                {
                    Close();
                    e.Clear();
                    break;
                }
        }
    }

    /// <summary>
    /// Opens CEquipWeaponWindow for m_itemId as a modal of this window's parent, at full height and
    /// 80 percent width.
    /// </summary>
    void ShowEquipWindow(int weaponId)
    {
        CEquipWeaponWindow eqW = new CEquipWeaponWindow(m_itemId);
        eqW.SetPercentHeight(100, 0, 0);
        eqW.SetPercentWidth(80, 0, 0);
        eqW.SetLayoutType(ELayoutType.LT_ALIGN);
        eqW.SetAlign(36);

        Parent().AddModal(eqW);
    }

    /// <summary>
    /// Offers BUY, which sends EVENT_CREDITS_BUTTON, and CANCEL, which sends EVENT_CLOSE. The
    /// dialog is throttled through m_lastShowDialogTime.
    /// </summary>
    void ShowLowMoneyDialog()
    {
        int currTime = (int)App.GetTime();
        if (0 < (currTime - m_lastShowDialogTime))
        {
            m_lastShowDialogTime = (uint)currTime;

            CDialogWindow lowMoneyDW = new CDialogWindow(true);
            lowMoneyDW.SetButtons(CDialogWindow.EDialogButton.BUY, CDialogWindow.EDialogButton.CANCEL,
                CDialogWindow.EDialogButton.BUTTON_NONE);
            lowMoneyDW.SetMessageText(ResString("IDS_MENU_LOW_MONEY_DIALOG"));
            lowMoneyDW.SetTitleText("IDS_DIALOG_TITLE_WARNING");
            lowMoneyDW.SetButtonsCommands(EventIDs.EVENT_CREDITS_BUTTON, EventIDs.EVENT_CLOSE, EventIDs.EVENT_NONE);
            App.GameLayer().AddModal(lowMoneyDW);
        }
    }

    /// <summary>
    /// Shows only an OK button and sets no command here.
    /// </summary>
    void ShowFullEnergyDialog()
    {
        int currTime = (int)App.GetTime();
        if (0 < (currTime - m_lastShowDialogTime))
        {
            m_lastShowDialogTime = (uint)currTime;

            CDialogWindow fullEnergyDW = new CDialogWindow(true);
            fullEnergyDW.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE,
                CDialogWindow.EDialogButton.BUTTON_NONE);
            fullEnergyDW.SetMessageText(ResString("IDS_MENU_FULL_ENERGY_DIALOG"));
            fullEnergyDW.SetTitleText("IDS_DIALOG_TITLE_WARNING");
            App.GameLayer().AddModal(fullEnergyDW);
        }
    }

    /// <summary>
    /// OK sends EVENT_BUY_WEAPON_CONFIRM and the second button sends EVENT_NONE. This dialog uses
    /// the same time throttle as the other dialogs.
    /// </summary>
    void ShowArmorDialog()
    {
        int currTime = (int)App.GetTime();
        if (0 < (currTime - m_lastShowDialogTime))
        {
            m_lastShowDialogTime = (uint)currTime;

            CTextDialog alreadyHaveArmorDW = new CTextDialog();
            alreadyHaveArmorDW.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.CANCEL,
                CDialogWindow.EDialogButton.BUTTON_NONE);
            alreadyHaveArmorDW.SetMessageText(ResString("IDS_DIALOG_HAVE_ALREADY_HAD_ARMOR"));
            alreadyHaveArmorDW.SetTitleText("IDS_DIALOG_TITLE_WARNING");
            alreadyHaveArmorDW.SetButtonsCommands(EventIDs.EVENT_BUY_WEAPON_CONFIRM, EventIDs.EVENT_NONE, EventIDs.EVENT_NONE);
            App.GameLayer().AddModal(alreadyHaveArmorDW);
        }
    }


    /// <summary>
    /// Empty override, so the base Paint is not called.
    /// </summary>
    public override void Paint(ref ICGraphics2d g)
    {
    }

    public override void OnClosed()
    {
        base.OnClosed();
        // Runs after the base close handling, so the credits label reflects any purchase made
        // here.
        WindowApp.HandleTunnelCommand(EventIDs.EVENT_REFRESH_CREDITS_LABEL, null, null, null);
    }

    /// <summary>
    /// Rebuilds the ammo counter from the current count: type 9 reads the ammo pack manager, other
    /// types read the player's ammo for the item's ammo id. Any previous label is closed first.
    /// When a previous count exists and no "+N" label is pending, a second label shows the gain,
    /// for example 20 then 30 gives "+10", animated through SetStartEasy. The count is then saved
    /// for the next comparison.
    /// </summary>
    void UpdateAmmoLabel()
    {
        m_ammoLabelNeedsUpdate = false;
        int ammoCount = 0;

        if (9 == m_type)
        {
            ammoCount = App.AmmoPackManager().getAmount(m_itemId);
        }
        else
        {
            ammoCount = DRADARIA_Player.GetInstance().GetAvailableAmmo(App.AmmoManager().getAmmoById(m_itemId));
        }

        if (m_ammoLabel != null)
        {
            m_ammoLabel.Close();
        }

        m_ammoLabel = new AnimatedWindow(AnimatedWindow.EMode.MODE_START_AND_WAIT);

        CFont fontNumbers = CFontMgr.GetInstance().GetFont(eGameFont.FONT_NAMES_28_WHITE);
        LabelWithIcon ammoWin = new LabelWithIcon("IDB_HUD_HANDGUN_BULLET_ICON", new XString(ammoCount), true, fontNumbers, 0);
        m_ammoLabel.AddToFront(ammoWin);

        m_ammoLabel.SetAlign(ALIGN_HCENTER);
        m_ammoLabel.SetOutsetSpacing(ImageHeight(m_weaponImage) / 2 + new SScreenAdaptingConstant(30, 60), new SScreenAdaptingConstant(50, 100), 0, 0);

        AddToFront(m_ammoLabel);

        if (m_ammoPlusWin == null && m_lastAmmoCount >= 0)
        {
            m_ammoPlusWin = new AnimatedWindow(AnimatedWindow.EMode.MODE_START_AND_WAIT);

            fontNumbers = CFontMgr.GetInstance().GetFont(eGameFont.FONT_NAMES_28_WHITE);
            LabelWithIcon plusWin = new LabelWithIcon("IDB_HUD_HANDGUN_BULLET_ICON", new XString("+") + new XString(ammoCount - m_lastAmmoCount), true, fontNumbers, 0);
            m_ammoPlusWin.AddToFront(plusWin);
            m_ammoPlusWin.SetAlign(ALIGN_HCENTER);
            m_ammoPlusWin.SetOutsetSpacing(ImageHeight(m_weaponImage) / 2 + new SScreenAdaptingConstant(30, 60), new SScreenAdaptingConstant(50, 100), 0, 0);
            m_ammoPlusWin.SetStartEasy(0, -35 * App.Scale(), 0.3f, 1.0f, 0.2f, 0.0f, EasyLib.EMethod.LINEAR);
            AddToFront(m_ammoPlusWin);
        }
        m_lastAmmoCount = ammoCount;
    }

    /// <summary>
    /// Removes the "+N" label once its animation reaches the waiting state. The deferred ammo
    /// refresh runs only after 200 ms without a buy command; for example, buys at 1000 and 1150 ms
    /// push the refresh to after 1350 ms.
    /// </summary>
    public override void Update()
    {
        if (m_ammoPlusWin != null)
        {
            if (m_ammoPlusWin.IsWaitingState())
            {
                m_ammoPlusWin.Close();
                m_ammoPlusWin = null;
            }
        }

        // HANDLE BUY WEAPON IN RAPID SUCCESSION SO THAT IT DOESN'T CAUSE A UPDATE TO THE LABEL EVERY TIME.
        if (ICStdUtil.GetUpTimeMS() - m_lastBuyTime > 200 && m_ammoLabelNeedsUpdate)
        {
            UpdateAmmoLabel();
        }
    }

    Window CreateTextArea(XString text, eGameFont fontid)
    {
        return CreateTextArea(text, (int)fontid);
    }

    /// <summary>
    /// Builds a two-cell grid: the text inside a scrolling container in cell (0,0), and a vertical
    /// scroller bound to that container in cell (1,0).
    /// </summary>
    Window CreateTextArea(XString text, int fontid)
    {
        Window scrollBarWin = new Window(false);

        ScrollingContainer textMask = new ScrollingContainer();
        textMask.SetPercentWidth(100, 0, 0);
        textMask.SetPercentHeight(100, 0, 0);
        textMask.SetCellPos(0, 0, 1, 1);
        textMask.SetOutsetSpacing(10, 10, 10, 10);
        TextWindow textWindow = new TextWindow(text, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        textWindow.SetPercentWidth(100, 0, 0);
        textWindow.SetLayoutType(ELayoutType.LT_SIMPLE);

        textMask.AddToFront(textWindow);
        scrollBarWin.AddToFront(textMask);
        ScrollingContainer.VertScroller verticalScroller = new ScrollingContainer.VertScroller(textMask);
        verticalScroller.SetCellPos(1, 0, 1, 1);
        verticalScroller.SetOutsetSpacing(3, 5, 3, 4);
        scrollBarWin.AddToFront(verticalScroller);

        return scrollBarWin;
    }

    /// <summary>
    /// Uses the credit price with the credits icon when it is positive, and otherwise the points
    /// price with the money icon, formatted by DGHelper.FormatMoneyString.
    /// </summary>
    Window CreatePriceLabel()
    {
        int price = 0;
        String imgName = null;
        CItem item = m_manager.getItemById(m_itemId);
        if (item.getPriceCredits() > 0)
        {
            price = item.getPriceCredits();
            imgName = "IDB_HUD_ICON_CREDITS";
        }
        else
        {
            price = item.getPricePoints();
            imgName = "IDB_HUD_ICON_MONEY";
        }
        XString moneyStr = DGHelper.FormatMoneyString(price);
        LabelWithIcon result = new LabelWithIcon(imgName, moneyStr, false, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE), 0);

        return result;
    }
};
