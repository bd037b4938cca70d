/*
 * Shows the game's achievements as a scrolling list of icon-and-text rows drawn over a background
 * image. The constructor builds a scissored container, subscribes to
 * XNAConnect.AchievementsChanged, fills the list once from the achievement manager's local data
 * and then requests achievements asynchronously. Each AchievementsChanged event calls
 * PopulateContentLayer again, which closes the IconTextArea kept in m_list and adds a fresh one to
 * m_contentLayer. OnClosed detaches the handler so a closed window stops rebuilding its list.
 */
using System.Collections.Generic;

using com.zenmetor.shared;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using Microsoft.Xna.Framework.GamerServices;
using GameAchievements = Microsoft.Xna.Framework.GamerServices.Achievement;

using DorreVan;

public class CAchievementsWindow : CBaseScreen
{
    // Constants
    public static SScreenAdaptingConstant VERT_SCROLL_WIDTH = new SScreenAdaptingConstant(3, 6, -1);
    public static SScreenAdaptingConstant VERT_SCROLL_PADDING_X = new SScreenAdaptingConstant(10, 20, -1);
    public static SScreenAdaptingConstant ITEM_SPACING_Y = new SScreenAdaptingConstant(5, 10, -1);
    public static SScreenAdaptingConstant PROGRESS_BAR_WIDTH = new SScreenAdaptingConstant(300, 600, -1);
    public static SScreenAdaptingConstant RATING_SPACING_Y = new SScreenAdaptingConstant(5, 10, -1);
    /// <summary>
    /// Cast to int for the constructor's bottom inset, giving 10 or 20 depending on which of the
    /// two screen sizes is in use.
    /// </summary>
    public static SScreenAdaptingConstant BOTTOM_PADDING = new SScreenAdaptingConstant(10, 20, -1);
    public static SScreenAdaptingConstant STAT_ITEM_INSET_VERT = new SScreenAdaptingConstant(4, 8, -1);
    public static SScreenAdaptingConstant STAT_ITEM_INSET_HORIZ = new SScreenAdaptingConstant(5, 10, -1);

    private Window m_scrollWindow;
    private Window m_contentLayer;
    /// <summary>
    /// The area currently on screen; PopulateContentLayer closes it before creating its
    /// replacement, so refills never stack lists.
    /// </summary>
    private IconTextArea m_list;


    public CAchievementsWindow()
        : base(false, true, true, false, true)
    {
        SetTitleText(Window.ResString("IDS_TITLE_ACHIEVEMENTS"));
        // The top inset reserves the title bar's height.
        SetInsetSpacing(m_titleBarHeight, 0, (int)BOTTOM_PADDING, 0);

        CFont entryFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_NAMES_29_WHITE);

        // Scissored menu
        ImageWindow background = new ImageWindow();
        background.SetImageById("IDB_AWARDS_BG");
        AddToFront(background);

        m_scrollWindow = new Window(false);
        m_scrollWindow.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        m_scrollWindow.SetAlign(Window.EAlign.ALIGN_V_CENTER | Window.EAlign.ALIGN_H_CENTER);
        m_scrollWindow.SetPercentHeight(100, 0, 0);
        m_scrollWindow.SetWidthByContent(0, 0);

        // Rows go into the container returned here (m_contentLayer), not into m_scrollWindow
        // directly.
        Window scissor = ServiceWindows.createTD(m_scrollWindow, ServiceWindows.CONTENT_BY_BOTH);
        AddToFront(scissor, 0, 0);
        // Limits the clipped, scrollable region to 92% of the window height.
        scissor.SetPercentHeight(92, 0, 0);

        m_contentLayer = scissor;

        // Removing before adding keeps this instance's handler attached only once. Delegates
        // compare by target and method, so other window instances keep their own subscriptions.
        XNAConnect.AchievementsChanged -= new XNAConnect.AchievementsChangedEvent(XNAConnect_AchievementsChanged);
        XNAConnect.AchievementsChanged += new XNAConnect.AchievementsChangedEvent(XNAConnect_AchievementsChanged);
        // The list is filled now from the local progress, and again when AchievementsChanged fires.
        PopulateContentLayer();
        // Runs after the subscription and the first fill, so a change event raised by this request
        // finds the handler attached and an existing list to replace.
        XNAConnect.GetAchievementsAsync();
    }

    void XNAConnect_AchievementsChanged()
    {
        PopulateContentLayer();
    }

    public override void OnClosed()
    {
        // Must match the constructor's subscription; without it the event keeps referencing this
        // closed window and still calls PopulateContentLayer on it.
        XNAConnect.AchievementsChanged -= new XNAConnect.AchievementsChangedEvent(XNAConnect_AchievementsChanged);
    }

    protected void PopulateContentLayer()
    {
        CFont entryFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_NAMES_28_WHITE);

        List<IconTextLine> achievementsList = new List<IconTextLine>();

        int row = 0;
        int col = 0;
        // Rows follow the order of GetAchievementTypes.
        for (int i = 0; i < App.AchievementManager().GetAchievementTypes().Size(); i++)
        {
            string currentType = App.AchievementManager().GetAchievementTypes()[i];
            // Used without a null check below, so every type name from GetAchievementTypes must
            // resolve to an achievement.
            CAchievement currentAchievement = App.AchievementManager().GetAchievementByName(currentType);

            IconTextLine line = new IconTextLine();

            line.Icon = App.SurfaceManager().CreateSurface(currentAchievement.imageResourceId, true);
            line.Name = currentAchievement.screenName;

            if (!currentAchievement.IsEarned())
            {
                // Unearned entries are dimmed: alpha 0.7 × 255 = 178.5, and the byte cast
                // truncates it to 178.
                float opacity = 0.7f;

                line.Description = currentAchievement.description;
                uint col2 = com.zenmetor.shared.Color.A8R8G8B8_t.Grey;
                // col2 is a uint copy of Grey, so SetAlpha, taking it by ref, changes only this
                // local value.
                com.zenmetor.shared.Color.A8R8G8B8_t.SetAlpha(ref col2, (byte)(opacity * 255.0f));
                line.TextColor = col2;
                // The same 0.7 is applied twice: as the text color's alpha and as the line's own
                // Opacity.
                line.Opacity = opacity;
 
            }
            else
            {
                // Earned entries show the completed text at full opacity.
                line.Description = currentAchievement.completedDescription;
                line.TextColor = com.zenmetor.shared.Color.A8R8G8B8_t.White;
                line.Opacity = 1.0f;
            }
            achievementsList.Add(line);
        }

        // A refill replaces the list shown before.
        if (m_list != null) m_list.Close();
        // The chained assignment records the new area in m_list so the next refill can close it.
        IconTextArea iconsWithText = m_list = new IconTextArea(entryFont);
        iconsWithText.SetIconsAndText(achievementsList);
        iconsWithText.SetPercentWidth(100, 0, 0);
        iconsWithText.SetPercentHeight(100, 0, 0);
        iconsWithText.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        iconsWithText.SetAlign(Window.EAlign.ALIGN_TOP);
        iconsWithText.SetOutsetSpacing(0, 0, (int)ITEM_SPACING_Y, 0);
        // row and col are fresh locals on each call, so every refill places its area at cell (0,
        // 0), the cell the closed area held.
        m_contentLayer.AddToFront(iconsWithText, row, col++);
    }
}
