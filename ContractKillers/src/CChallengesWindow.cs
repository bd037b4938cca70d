/*
 * Shows the player's active challenges below a countdown row, inside one content window that can
 * be closed and rebuilt as a unit. The constructor first asks the challenge manager to settle
 * challenges whose time has run out, then builds the UI. Each challenge gets a CChallengeWindow,
 * kept in m_challengeWindows in the manager's order. Selecting a row, either through the
 * CMD_CHALLENGE_SELECTED command or automatically for the first row on each build, animates it to
 * 60 percent height and every other row to 40. Force-completing a challenge saves the manager and
 * rebuilds the whole UI.
 */
using System.Linq;
using com.zenmetor.shared;

public class CChallengesWindow:Window
{
    /// <summary>
    /// Holds the rows from the latest build only; it is cleared at the start of
    /// CreateChallengesList, so a rebuild does not keep rows from a closed content window.
    /// </summary>
    private CVector<CChallengeWindow> m_challengeWindows = new CVector<CChallengeWindow>();
    
    private int m_challengeToInviteId = -1;
    
    /// <summary>
    /// Sole child holding the timer and the list; DeleteUI closes it and sets it to null before
    /// CreateUI makes a new one.
    /// </summary>
    private Window m_pContent = null;

    /// <summary>
    /// OnCommand expects the first event parameter for this command to be the pressed
    /// CChallengeWindow.
    /// </summary>
    private const uint CMD_CHALLENGE_SELECTED = 870327211;

    public CChallengesWindow()
        :base(false)
    {
        CChallengeManager manager = App.ChallengeManager();

        // Runs before CreateUI, so both the list and the finish time come from the settled state.
        manager.CheckChallengesFinishByTime();

        CreateUI();
    }

    private void CreateUI()
    {
        m_pContent = new Window(false);
        Window timerWindow = CreateTimer();
        // AddToFront takes column then row here: the timer goes to column 0, row 0 and the list to
        // column 0, row 1.
        m_pContent.AddToFront(timerWindow, 0, 0);
        timerWindow.SetPercentHeight(10, 0, 0);
        
        Window challengesWindow = CreateChallengesList();
        m_pContent.AddToFront(challengesWindow, 0, 1);        

        AddToFront(m_pContent);
    }

    private void DeleteUI()
    {
        m_pContent.Close();
        m_pContent = null;
    }

    private Window CreateChallengesList()
    {
        Window window = new Window(false);

        m_challengeWindows.RemoveAllElements();

        CVector<CChallenge> playerChallenges = App.ChallengeManager().GetActiveChallenges();

        for (int i = 0;i < playerChallenges.Size(); ++i)
        {
            CChallenge challenge = playerChallenges.ElementAt(i);

            CChallengeWindow challengeWindow = new CChallengeWindow(challenge);
            // Every row starts at 60 percent, so the selection below keeps the first row at 60 and
            // animates the others from 60 down to 40.
            challengeWindow.SetPercentHeight(60, 0, 0);
            window.AddToFront(challengeWindow, 0, i);

            m_challengeWindows.AddElement(challengeWindow);
        }
        // With no active challenges, nothing is selected and the list window stays empty.
        if(m_challengeWindows.Size()>0)
            HandleChallengeWindowPressed(m_challengeWindows.ElementAt(0));

        return window;
    }

    private Window CreateTimer()
    {
        Window timerRow = new Window(false);

        timerRow.SetInsetSpacing((int)new SScreenAdaptingConstant(5, 10, -1), 0, 0, 0);

        Window timerWnd = new Window(false);

        TextWindow label = new TextWindow();

        label.SetText(ResString("IDS_CHALLENGE_TIME_REMAINING"),
                      CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));

        timerWnd.AddToFront(label, 0, 0);
        
        label.SetPercentWidth(50, 0, 0);

        // The countdown is fed the manager's finish time, cast to uint.
        CChallengeTimerWindow timerTxt =
            new CChallengeTimerWindow((uint)App.ChallengeManager().GetChallengesFinishTime(),
            CFontMgr.GetInstance().GetFont(eGameFont.FONT_STAT_NUMBERS));

        timerTxt.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        timerTxt.SetAlign(Window.EJust.JUST_CENTER);

        Window timeLeftBarWnd = new Window(false);
        timeLeftBarWnd.AddToFront(timerTxt);
        
        Window timeBar = new Window(false);

        // The bar is three cells in row 0: a single left cap in column 0, a horizontally tiled
        // middle in column 1 and a single right cap in column 2.
        ImageWindow leftImageWnd = new ImageWindow();
        leftImageWnd.SetFillType(ImageWindow.EFillType.FT_SINGLE);
        leftImageWnd.SetImageById("IDB_HUD_PROGRESSBAR_LEFT");
        timeBar.AddToFront(leftImageWnd, 0, 0);

        ImageWindow imageWnd = new ImageWindow();
        imageWnd.SetFillType(ImageWindow.EFillType.FT_HORIZ);
        imageWnd.SetImageById("IDB_HUD_PROGRESSBAR");
        timeBar.AddToFront(imageWnd, 1, 0);

        ImageWindow rightImageWnd = new ImageWindow();
        rightImageWnd.SetFillType(ImageWindow.EFillType.FT_SINGLE);
        rightImageWnd.SetImageById("IDB_HUD_PROGRESSBAR_RIGHT");
        timeBar.AddToFront(rightImageWnd, 2, 0);

        // Added without a cell position, so the countdown text is layered over the three bar
        // images.
        timeBar.AddToFront(timeLeftBarWnd);

        timeBar.setDebugBorders(true);
        timerWnd.AddToFront(timeBar,1,0);
        
        timeBar.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        timeBar.SetAlign(Window.EJust.JUST_BOTTOM);
        timeBar.SetHeightByContent(0, 0);
        timeBar.SetPercentWidth(50, 0, 0);

        timerRow.AddToFront(timerWnd);

        timerWnd.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        timerWnd.SetAlign(Window.EJust.JUST_CENTER);
        timerWnd.SetPercentWidth(45, 0, 0);
        timerWnd.SetPercentHeight(100, 0, 0);
        timerWnd.setDebugBorders(true);
        
        return timerRow;
    }

    private void HandleForceChallengeCompletePressed(int challegeId)
    {
        CChallenge challenge = App.ChallengeManager().GetChallengeById(challegeId);

        // CHECK yields false when the id is unknown, and the method then returns without saving or
        // rebuilding.
        if (!GlobalFunctions.CHECK(challenge != null, "Can't find challenge to complete"))
        {
            return;
        }

        challenge.ForceCompleteChallenge();

        // Saved before the rebuild, so the new list is read from the saved, completed state.
        App.ChallengeManager().Save();

        DeleteUI();
        
        CreateUI();
    }

    private void HandleChallengeWindowPressed(CChallengeWindow pSelectedWnd)
    {
        for (int i = 0; i < m_challengeWindows.Size(); ++i)
        {
            CChallengeWindow challengeWnd = m_challengeWindows.ElementAt(i);
            if (challengeWnd != pSelectedWnd)
            {
                // Each unselected row animates from its current height to 40 over 300. Selecting
                // the row that is already selected still starts a 60-to-60 animation on it.
                challengeWnd.StartHeightAnim((int)challengeWnd.GetPercentHeight(), 40, 300);
            }
        }

        pSelectedWnd.StartHeightAnim((int)pSelectedWnd.GetPercentHeight(), 60, 300);
    }

    public override void OnCommand(ref Event e)
    {
        switch (e.m_cmd)
        {
            case CMD_CHALLENGE_SELECTED:
                {
                    // An explicit cast, so a first parameter that is not a CChallengeWindow throws
                    // InvalidCastException.
                    CChallengeWindow challengeWindow = (CChallengeWindow)e.m_params[0];
                    HandleChallengeWindowPressed(challengeWindow);
                }
                break;
        }
    }
}
