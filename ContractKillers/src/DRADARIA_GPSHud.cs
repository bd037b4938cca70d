/*
 * Builds and refreshes the player HUD: money, credits and energy bars, an animated XP bar and a
 * level badge, each fed from the DRADARIA_Player singleton. Init lays the widgets out from left to
 * right, and Update polls the player on every call and pushes the values into the bars. In lite
 * mode only the XP bar and the level badge exist; XP gains animate the bar, and the level text and
 * bar reset wait until the animation ends. Taps on the currency and energy bars open the shop
 * unless the player is in a tutorial.
 */
using com.zenmetor.shared;

public class DRADARIA_GPSHud : Window
{
    public DRADARIA_GPSHud(bool isLite)
        : base(false)
    {
        m_bIsLite = isLite;
        m_isXPBarAnimationStarted = false;
        m_newLevel = 0;
        // Seeds the level cache, so Update rewrites the badge text only when the level later
        // changes.
        m_lastPlayerLevel = DRADARIA_Player.GetInstance().GetLvl();
        m_rect.m_x = (m_rect.m_y = 0);
    }

    public void SetPos(int x, int y)
    {
        m_rect.m_x = x;
        m_rect.m_y = y;
    }

    public int GetX()
    {
        return m_rect.m_x;
    }

    public int GetY()
    {
        return m_rect.m_y;
    }

    public override void Init()
    {
        // Bars are laid out left to right; x is the running left edge of the next bar.
        int x = (int)HUD_OFFSET_X;
        // Lite mode skips the money, credits and energy bars, so x stays at HUD_OFFSET_X and the
        // XP bar is placed first.
        if (!m_bIsLite)
        {
            m_pMoneyBar = new DRADARIA_ProgressBar(0, (int)MONEY_WIDTH, -1);
            m_pMoneyBar.SetCorner(x, (int)HUD_OFFSET_Y);
            m_pMoneyBar.SetDisplayMode(5);
            m_pMoneyBar.SetTextAlign(TextAlign.TEXT_ALIGN_RIGHT);
            m_pMoneyBar.SetCurrValue(DRADARIA_Player.GetInstance().GetMoney());
            m_pMoneyBar.SetDescImage("IDB_HUD_ICON_MONEY");
            m_pMoneyBar.setCommand(GlobalEventIds.EventId_MoneyBarPressed, null, null, null);
            AddToFront(m_pMoneyBar);

            // HUD_SPACING_X is negative, so each bar starts slightly left of the previous bar's
            // right edge and the bars overlap.
            x += m_pMoneyBar.Width() + (int)HUD_SPACING_X;

            m_pCreditsBar = new DRADARIA_ProgressBar(0, (int)CREDITS_WIDTH, -1);
            m_pCreditsBar.SetCorner(x, (int)HUD_OFFSET_Y);
            m_pCreditsBar.SetDisplayMode(5);
            m_pCreditsBar.SetTextAlign(TextAlign.TEXT_ALIGN_RIGHT);
            m_pCreditsBar.SetCurrValue(DRADARIA_Player.GetInstance().GetCredits());
            m_pCreditsBar.SetDescImage("IDB_HUD_ICON_CREDITS");
            m_pCreditsBar.setCommand(GlobalEventIds.EventId_CreditsBarPressed, null, null, null);
            AddToFront(m_pCreditsBar);

            x += m_pCreditsBar.Width() + (int)HUD_SPACING_X;

            m_pEnergyBar = new CEnergyProgressBar(0, (int)ENERGY_WIDTH);
            m_pEnergyBar.SetCorner(x, (int)HUD_OFFSET_Y);
            m_pEnergyBar.SetDescImage("IDB_HUD_ICON_ENERGY");
            m_pEnergyBar.SetMaxValue(DRADARIA_Player.GetInstance().GetMaxEnergy());
            m_pEnergyBar.setCommand(GlobalEventIds.EventId_EnergyBarPressed, null, null, null);
            AddToFront(m_pEnergyBar);

            x += m_pEnergyBar.Width() + (int)HUD_SPACING_X;

            CImageButton moreGamesButton = new CImageButton();
            moreGamesButton.AddImage("IDB_GET_MORE_GAMES", 0, 0);
            moreGamesButton.SetLayoutType(Window.ELayoutType.LT_ALIGN);
            moreGamesButton.SetAlign(17);
            moreGamesButton.setCommand(GlobalEventIds.EventId_ShowPlayheaven, null, null, null);

            // The notification position comes from the button size: 95% of its width across, and
            // 87% of its height up from the screen bottom. On VGA, both values are halved with a
            // right shift.
            m_notificationX = (uint)(moreGamesButton.Width() * 0.95f);
            m_notificationY = (uint)(App.DGH().GetScreenHeight() - moreGamesButton.Height() * 0.87f);
            if (App.IsVGA())
            {
                m_notificationX = m_notificationX >> 1;
                m_notificationY = m_notificationY >> 1;
            }
        }

        // The bar starts with a 0 to SCANS_BAR_WIDTH range. UpdateXPBar below replaces the maximum
        // with the next-level XP when a valid threshold exists.
        m_pXPBar = new CAnimatedProgressBar(3, (int)XP_WIDTH, 4);
        m_pXPBar.SetDisplayMode(35);
        m_pXPBar.SetCurrValue(0);
        m_pXPBar.SetMaxValue(SCANS_BAR_WIDTH);
        m_pXPBar.SetCorner(x, (int)HUD_OFFSET_Y);
        if (m_bIsLite)
        {
            // Lite mode lifts the XP bar by a screen-adapted amount, replacing the corner set just
            // above.
            m_pXPBar.SetCorner(x, (int)HUD_OFFSET_Y - (int)new SScreenAdaptingConstant(3, 6));
        }
        m_pXPBar.SetDescImage("IDB_HUD_ICON_EXP");
        UpdateXPBar();
        AddToFront(m_pXPBar);
        m_pXPBar.SetFlags(FLAG_USE_DISPLAY_CLIP_AREA);

        x += m_pXPBar.Width();

        m_pLevelButton = new CImageButton();
        m_pLevelButton.AddImage("IDB_MAP_HUD_LEVEL_BG", 0, 0);
        // Centres the level badge vertically on the XP bar and horizontally on the bar's right
        // end, since x now points just past that bar.
        int levelTop = m_pXPBar.Top() + m_pXPBar.Height() / 2 - m_pLevelButton.Height() / 2;
        m_pLevelButton.SetLayoutType(Window.ELayoutType.LT_SIMPLE);
        m_pLevelButton.SetCorner(x - m_pLevelButton.Width() / 2, levelTop);
        m_pLevelButton.SetText(DRADARIA_Player.GetInstance().GetLvl().ToString(), 36, CFontMgr.GetInstance().GetFont(eGameFont.FONT_NAMES_28_WHITE), -3 * App.Scale(), 0);
        AddToFront(m_pLevelButton);
    }

    /// <summary>
    /// xp is the amount just gained, or -1 for a plain refresh. If the gain pushed the player past
    /// the current level's start (playerXp - xp below xpForCurrentLvl), the bar is filled to 100 so
    /// the animation reaches the end before wrapping to the new level.
    /// </summary>
    private void UpdateXPBar(int xp = -1)
    {
        if (m_pXPBar != null)
        {
            int playerXp = DRADARIA_Player.GetInstance().GetXp();
            int xpForNextLvl = DRADARIA_Player.GetInstance().GetXpForNextLvl();
            int xpForCurrentLvl = DRADARIA_Player.GetInstance().GetXpForCurrentLvl();
            if (xpForNextLvl > 0 && xpForNextLvl > xpForCurrentLvl)
            {
                m_pXPBar.SetCurrValue(playerXp);
                m_pXPBar.SetMaxValue(xpForNextLvl);
                // With the default xp of -1 the test becomes playerXp+1 < xpForCurrentLvl, which
                // is false once XP has reached the level start. With 210 XP after a gain of 30 at
                // a level start of 200, 180 < 200 fills the bar.
                if (playerXp - xp < xpForCurrentLvl)
                {
                    m_pXPBar.SetSpecialPercents(SCANS_BAR_WIDTH);
                }
                else
                {
                    // Progress within the current level: with a level start of 200, a next
                    // threshold of 300 and 250 XP, (250-200)*100/(300-200) gives 50.
                    m_pXPBar.SetSpecialPercents((playerXp - xpForCurrentLvl) * SCANS_BAR_WIDTH / (xpForNextLvl - xpForCurrentLvl));
                }
            }
            else
            {
                // When no next threshold lies above the current one, the bar switches to display
                // mode 1 and is shown full.
                m_pXPBar.SetDisplayMode(1);
                m_pXPBar.SetCurrValue(playerXp);
                m_pXPBar.SetSpecialPercents(SCANS_BAR_WIDTH);
            }
            if (m_bIsLite)
            {
                // In lite mode every refresh counts as starting an animation, so Update finishes
                // the level text once the bar stops.
                m_isXPBarAnimationStarted = true;
            }
        }
    }

    private void SetLevelOnBar(int level)
    {
        if (m_pLevelButton != null)
        {
            m_pLevelButton.UpdateText(new XString(level));
        }
    }

    public override void Update()
    {
        if (m_pMoneyBar != null)
        {
            m_pMoneyBar.SetCurrValue(DRADARIA_Player.GetInstance().GetMoney());
        }
        if (m_pCreditsBar != null)
        {
            m_pCreditsBar.SetCurrValue(DRADARIA_Player.GetInstance().GetCredits());
        }
        if (m_pEnergyBar != null)
        {
            m_pEnergyBar.SetValues(DRADARIA_Player.GetInstance().GetEnergy(), DRADARIA_Player.GetInstance().GetMaxEnergy(), (int)DRADARIA_Player.GetInstance().GetOneEnergyCooldownTimeLeft());
        }
        if (m_pLevelButton != null && m_lastPlayerLevel != DRADARIA_Player.GetInstance().GetLvl())
        {
            m_lastPlayerLevel = DRADARIA_Player.GetInstance().GetLvl();
            m_pLevelButton.UpdateText(m_lastPlayerLevel.ToString());
        }
        if (!m_bIsLite)
        {
            // Full mode redraws the XP bar from the player's current values on every Update and
            // does not track gains.
            UpdateXPBar();
        }
        else
        {
            // Runs once per finished animation. The flag is cleared, the badge shows the current
            // level, and a full bar is reset to 0 and recomputed unless the player is at the
            // maximum level.
            if (!m_pXPBar.IsAnimationRunning() && m_isXPBarAnimationStarted)
            {
                m_isXPBarAnimationStarted = false;
                SetLevelOnBar(DRADARIA_Player.GetInstance().GetLvl());
                if (m_pXPBar.GetSpecialPercents() >= 100.0 && !DRADARIA_Player.GetInstance().IsPlayerLevelMax())
                {
                    m_pXPBar.SetSpecialPercents(0);
                    UpdateXPBar();
                }
            }
            // XP is compared with the last seen value, and the difference is passed as the gain so
            // UpdateXPBar can tell a level crossing from progress within a level.
            if (m_lastPlayerXP != DRADARIA_Player.GetInstance().GetXp())
            {
                UpdateXPBar(DRADARIA_Player.GetInstance().GetXp() - m_lastPlayerXP);
                m_lastPlayerXP = DRADARIA_Player.GetInstance().GetXp();
            }
        }
    }

    protected virtual void OnStartClosing()
    {
        // Update checks these fields for null, so clearing them stops money and credits refreshes
        // while the energy, XP and level widgets keep updating.
        m_pMoneyBar = null;
        m_pCreditsBar = null;
    }

    public override void OnCommand(ref Event e)
    {
        CRegularShop energyShop;
        CRegularShop creditsShop;
        // Money and credits taps share one case and open the shop on its credits tab. During a
        // tutorial nothing opens. Otherwise, the GPS map tabs are hidden by a tunnel command
        // before the shared shop instance is shown as a game-layer modal.
        switch (e.m_cmd)
        {
            case GlobalEventIds.EventId_CreditsBarPressed:
            case GlobalEventIds.EventId_MoneyBarPressed:
                {
                    if (App.TutorialManager().IsPlayerInTutorial())
                    {
                        break;
                    }
                    WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_HideGPSMapTabs, null, null, null);
                    creditsShop = CRegularShop.GetInstance();
                    creditsShop.SetTab(CShopWindow.ETab.TAB_CREDITS);
                    App.GameLayer().AddModal(creditsShop);
                    break;
                }
            case GlobalEventIds.EventId_ShowAdColonyVideo:
                {
                    // The AdColony window is added as a modal of this HUD, not of the game layer
                    // that the shops use.
                    AddModal(new CAdColonyWindow(false));
                    break;
                }
            case GlobalEventIds.EventId_EnergyBarPressed:
                {
                    if (App.TutorialManager().IsPlayerInTutorial())
                    {
                        break;
                    }
                    WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_HideGPSMapTabs, null, null, null);
                    energyShop = CRegularShop.GetInstance();
                    energyShop.SetTab(CShopWindow.ETab.TAB_ENERGY);
                    App.GameLayer().AddModal(energyShop);
                    break;
                }
        }
    }

    public override void OnGetFocus()
    {
        if (!m_bIsLite)
        {
            // Only the full HUD sends this tunnel command on gaining focus.
            WindowApp.HandleTunnelCommand(1074164354u, null, null, null);
        }
    }

    public override void OnLostFocus()
    {
    }

    private CRectangle m_rect = default(CRectangle);

    public static SScreenAdaptingConstant HUD_OFFSET_X = new SScreenAdaptingConstant(10, 20);

    public static SScreenAdaptingConstant HUD_OFFSET_Y = new SScreenAdaptingConstant(10, 20);

    public static SScreenAdaptingConstant HUD_SPACING_X = new SScreenAdaptingConstant(-5, -10);

    public static SScreenAdaptingConstant MONEY_WIDTH = new SScreenAdaptingConstant(90, 150);

    public static SScreenAdaptingConstant CREDITS_WIDTH = new SScreenAdaptingConstant(75, 125);

    public static SScreenAdaptingConstant ENERGY_WIDTH = new SScreenAdaptingConstant(100, 166);

    public static SScreenAdaptingConstant XP_WIDTH = new SScreenAdaptingConstant(150, 250);

    private CEnergyProgressBar m_pEnergyBar;

    public const int SCANS_BAR_OFFSET_X = 220;

    public const int SCANS_BAR_OFFSET_Y = 5;

    /// <summary>
    /// Full-scale value of the XP bar: special percents run from 0 to this value, and Update treats
    /// 100 or more as a full bar.
    /// </summary>
    public const int SCANS_BAR_WIDTH = 100;

    private CAnimatedProgressBar m_pXPBar;

    public const int MONEY_BAR_OFFSET_X = 320;

    public const int MONEY_BAR_OFFSET_Y = 5;

    public const int MONEY_BAR_WIDTH = 200;

    public const int CREDITS_BAR_OFFSET_X = 520;

    public const int CREDITS_BAR_OFFSET_Y = 5;

    public const int CREDITS_BAR_WIDTH = 200;

    private DRADARIA_ProgressBar m_pCreditsBar;

    private DRADARIA_ProgressBar m_pMoneyBar;

    private CImageButton m_pLevelButton;

    private bool m_bIsLite;

    private bool m_isXPBarAnimationStarted;

    private int m_newLevel;

    private int m_lastPlayerLevel;

    private int m_lastPlayerXP;

    private uint m_notificationX;

    private uint m_notificationY;
}
