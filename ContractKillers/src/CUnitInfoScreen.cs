/*
 * Shows a short popup about a tagged or killed unit and runs it through a small state machine.
 * Init builds the content and starts a 0.5-second fade in (OPENING). OnEasyFinished turns that
 * into VISIBLE and starts the timer. Update closes the popup after 1.5 seconds (CLOSING), and the
 * next OnEasyFinished reports the close to the game (INVISIBLE). While a tagged unit is visible,
 * HP changes animate the bar and restart the timer.
 */
using com.zenmetor.shared;

#region CUnitInfoScreen
public class CUnitInfoScreen : Window
{
	/// <summary>
	/// Converts meters to feet: 10 m times 3.28 gives 32.8, shown as 32 after the int cast.
	/// </summary>
	internal static readonly float METER_TO_FEET_COEF = 3.28f;

//	Members Data

    private enum EState
    {
        STATE_INVISIBLE,
        STATE_OPENING,
        STATE_VISIBLE,
        STATE_CLOSING,
        STATE_COUNT
    }

    /// <summary>
    /// Created only for a tagged unit within range, so Update checks it for null.
    /// </summary>
    CAnimatedProgressBar		pHPBar;		
    CUnit						m_pUnit;
    XString 					m_screenType = new XString();
    XString 					m_unitName = new XString();
    XString 					m_factionName = new XString();
    XString 					m_mindName = new XString();

    float						m_distance;
    float               		m_maxDistance;
    int                 		m_deltaHp;
    int                 		m_maxHp;
    int                 		m_currentHp;
    CSwerveGame         		m_pSwerveGame;
    uint                		m_startTime;
    EState              		m_state;
    bool                		m_bIsTagging;
    /// <summary>
    /// Set only for civilians; it selects the blue font for the mind label.
    /// </summary>
    bool                		m_bIsGoogGuy;
    bool                		m_bIsTargetting;

//	Constructor(s) / Destructor

    public CUnitInfoScreen(CSwerveGame pSwerveGame,
    					    CUnit pUnit,
					        float distance, 					//  in meters
					        float maxDistance,					//  in meters
                            bool isTagging,
					        int deltaHp = 0,
                            bool isTargetting = false) 
    : base(false)
    {
        m_startTime = 0;
        m_pSwerveGame = pSwerveGame;
        m_state = EState.STATE_INVISIBLE;
        m_bIsTagging = isTagging;
        m_distance = distance;
        m_maxDistance = maxDistance;
        m_maxHp = 0;
        m_currentHp = 0;
        m_bIsGoogGuy = false;
        // deltaHp shifts the starting HP shown: HP 80 with deltaHp 20 displays 100, and the first
        // visible Update sees the difference and animates the bar down to 80.
        m_deltaHp = deltaHp;
        m_pUnit = pUnit;
        // With a null unit the constructor stops here, before layout and texts are set.
        if (!GlobalFunctions.CHECK(pUnit != null, "Invalid unit pointer"))
            return;
        //User ui layout
        SetLayoutType(Window.ELayoutType.LT_SIMPLE);
        SScreenAdaptingConstant adaptedCnst = new SScreenAdaptingConstant(75, 120, -1);
        SetCorner(0, -(int)adaptedCnst);
        if (m_bIsTagging)
        {
            m_screenType = CUtility.GetString("IDS_GAME_PLAY_TAGGED");
        }
        else
        {
            m_screenType = CUtility.GetString("IDS_GAME_PLAY_KILLED");
        }

        m_unitName = pUnit.GetScreenName();
        m_factionName = "";
        // Civilians lose name and faction; other mind types not listed keep an empty mind name.
        switch (pUnit.GetMindType())
        {
            case EUnitMindType.UNIT_MIND_TYPE_COMBAT_BOSS:
                m_mindName = CUtility.GetString("IDS_GAME_PLAY_BOSS");
                break;
            case EUnitMindType.UNIT_MIND_TYPE_COMBAT_MINION:
                m_mindName = CUtility.GetString("IDS_GAME_PLAY_MINION");
                break;
            case EUnitMindType.UNIT_MIND_TYPE_CIVILIAN:
                m_mindName = CUtility.GetString("IDS_GAME_PLAY_CIVILIAN");
                m_factionName = "";
                m_unitName = "";
                m_bIsGoogGuy = true;
                break;
        }

        m_maxHp = pUnit.GetHPMax();
        m_currentHp = pUnit.GetHP() + m_deltaHp;
        m_bIsTargetting = isTargetting;
    }

//	Methods

    //  ICDisposable implementation
    public override void Dispose()
    {
        base.Dispose();
    }

    public CUnit GetUnit()
    {
        return m_pUnit;
    }

    public void FlushBeforeCloseTimer()
    {
        m_startTime = ICStdUtil.GetUpTimeMS();
    }
    
    public bool IsClosingState()
    {
        return m_state == EState.STATE_CLOSING;
    }

    void CreateContent()
    {
        //	Create inner window
        Window curWindow = new Window(false);
        curWindow.SetPercentWidth(40, 0, 0);
        curWindow.SetAlign(Window.EAlignment.ALIGN_CENTER);

        float durationInSeconds = 0.5f;
        EasyParams easyParams = new EasyParams(curWindow, EasyLib.EMethod.LINEAR);
        easyParams.SetFullTime(durationInSeconds);
        easyParams.SetOpacity(0.0f, 0.8f);
        // Stored in the inherited m_easyParams, which Init passes to StartEasy, so CreateContent
        // must run first.
        m_easyParams = easyParams;
		
        //Create content
        CFont pRedFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_RED);
        CFont pGreenFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_GREEN);
        CFont pBlueFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_BLUE);

        //  Don't show detailed info if is too far
        if (m_bIsTagging && m_distance > m_maxDistance)
        {
            XString unknown = CUtility.GetString("IDS_GAME_PLAY_UNKNOWN");
            TextWindow pTextWindow0 = new TextWindow(unknown, pGreenFont);
            pTextWindow0.SetAlign(Window.EAlignment.ALIGN_CENTER);
            curWindow.AddToFront(pTextWindow0, 0, 0);
            XString distanceLabel = CUtility.GetString("IDS_GAME_PLAY_DISTANCE");
            XString distanceAllert = CUtility.GetString("IDS_GAME_PLAY_DISTANCE_TOO_FAR");
            XString functionResult = XString.Format("{0} {1}", distanceLabel.ToChar(), distanceAllert.ToChar());
            TextWindow pDistanceWindow = new TextWindow(functionResult, pGreenFont);
            pDistanceWindow.SetAlign(Window.EAlignment.ALIGN_CENTER);
            curWindow.AddToFront(pDistanceWindow, 0, 1);
            curWindow.SetHeightByContent(0, 0);
            AddToFront(curWindow);
            return;
        }

        // Each item added takes the current value and increments it, so items get consecutive
        // indices.
        int lines = 0;

        //  Create KILLED\TAGGED info
        if (!m_bIsTagging)
        {
            TextWindow pTextWindow0 = new TextWindow(m_screenType.ToChar(), pGreenFont);
            pTextWindow0.SetAlign(Window.EAlignment.ALIGN_CENTER);
            curWindow.AddToFront(pTextWindow0, 0, lines++);
        }

        //  Create Recognition info
        CFont pNameFont = pGreenFont;
        TextWindow pTextWindow1 = new TextWindow(m_unitName, pNameFont);
        pTextWindow1.SetAlign(Window.EAlignment.ALIGN_CENTER);
        curWindow.AddToFront(pTextWindow1, 0, lines++);

        CFont pMindFont = pRedFont;
        if (m_bIsGoogGuy)
            pMindFont = pBlueFont;

        TextWindow pTextWindow4 = new TextWindow(m_mindName, pMindFont);
        pTextWindow4.SetAlign(Window.EAlignment.ALIGN_CENTER);
        curWindow.AddToFront(pTextWindow4, 0, lines++);

        //  Add all screen specific gui. Distance\Health bar
        if (m_bIsTagging)
        {
            //  Distance to player

            XString distanceLabel = CUtility.GetString("IDS_GAME_PLAY_DISTANCE");
            XString measure = CUtility.GetString("IDS_GAME_PLAY_MEASURE");
            XString unKnowDistance=CUtility.GetString("IDS_GAME_PLAY_DISTANCE_OUT_OF_RANGE");
            int distanceFeet = (int)(m_distance*METER_TO_FEET_COEF);
  
            XString functionResult;

            CDH_Weapon activeWeapon = App.DGH().GetGamePlayManager().GetActiveWeapon();
            
            if (!GlobalFunctions.CHECK(activeWeapon!=null,"Invalid weapon pointer"))
                return;
            
            // The comparison uses feet, so the weapon's effective range is treated as feet; beyond
            // it the out-of-range text replaces the number.
            if (m_distance*METER_TO_FEET_COEF>activeWeapon.effectiveRange())
            {
                functionResult = XString.Format("{0} : {1}", distanceLabel.ToChar(),unKnowDistance.ToChar());
            }
            else
            {
                functionResult = XString.Format("{0}: {1} {2}",distanceLabel.ToChar(), distanceFeet, measure.ToChar());
            }
          
            TextWindow pTextWindow2 = new TextWindow(functionResult, pGreenFont);
            curWindow.AddToFront(pTextWindow2, 0, lines++);

            //	Create hp bar
            int barSize = 100;
            // VGA and XGA screens double the bar to 200.
            if (App.IsVGA() || App.IsXGA())
                barSize *= 2;

            pHPBar = new CAnimatedProgressBar(barSize,
                                                "IDB_HUD_PROGRESSBAR_NPC_DARK_RED",
                                                "IDB_HUD_PROGRESSBAR_NPC_LEFT",
                                                "IDB_HUD_PROGRESSBAR_NPC_RIGHT",
                                                "IDB_HUD_PROGRESSBAR_NPC",
                                                "IDB_HUD_PROGRESSBAR_NPC_PINK");

            pHPBar.SetMaxValue(m_maxHp);
            pHPBar.SetCurrValue(m_currentHp);
            pHPBar.SetMaxValue(m_maxHp);
            pHPBar.ShowLabel(false);
            curWindow.AddToFront(pHPBar, 0, lines++);
        }
        else
        {//  Add exp gained info
            // Killed screens show the XP gained from the unit instead of the distance and HP bar.
            int gainedXP = m_pUnit.GetXPGainedFromUnit();
            XString functionResult = XString.Format("+{0}", gainedXP);

            LabelWithIcon pExpWindow = new LabelWithIcon("IDB_HUD_ICON_EXP", functionResult, true, pGreenFont, 0);
            
            Window pWindow = new Window(false);
            pExpWindow.SetAlign(Window.EAlignment.ALIGN_CENTER);
            pWindow.AddToFront(pExpWindow);
            pWindow.SetHeightByContent(0, 0);
            pWindow.SetWidthByContent(0, 0);
            pWindow.SetAlign(Window.EAlignment.ALIGN_CENTER);
            curWindow.AddToFront(pWindow, 0, lines++);
        }

        curWindow.SetWidthByContent(0, 0);
        curWindow.SetHeightByContent(0, 0);
        AddToFront(curWindow);
    }

	//	CWOGUI implementation

    public override void Init()
    {
        CreateContent();
        StartEasy(ref m_easyParams, Window.FLAG_OPENING);
        m_state = EState.STATE_OPENING;
    }

    /// <summary>
    /// Only the visible state is timed; opening and closing progress through OnEasyFinished.
    /// </summary>
    public override void Update()
    {
        if (EState.STATE_VISIBLE != m_state)
            return;

        uint nowTime = ICStdUtil.GetUpTimeMS();
        // Both times are unsigned, so the subtraction is done in uint arithmetic.
        uint deltaTime = nowTime - m_startTime;

        uint closingTime = 0;
        if (m_bIsTagging)
            closingTime = 1500;
        else
            closingTime = 1500;

        if (deltaTime > closingTime)
        {
            StartClosing();
            m_state = EState.STATE_CLOSING;
        }

        // A change in the unit's real HP restarts the close timer, so the popup stays while the
        // unit keeps taking damage.
        if (m_bIsTagging && pHPBar != null && m_currentHp != m_pUnit.GetHP())
        {
            FlushBeforeCloseTimer();
            m_currentHp = m_pUnit.GetHP();
            pHPBar.SetCurrValueWithAnimation(m_currentHp);
            pHPBar.SetMaxValue(m_pUnit.GetHPMax());

        }

        // Once the tagged unit is dead and the bar has stopped animating, the kill screen is
        // requested.
        if (m_bIsTagging && (pHPBar == null || !pHPBar.IsAnimationRunning()) && m_pUnit.IsDead())
        {
            App.DGH().getCSwerveGame().ShowUnitKillScreen(m_pUnit);
        }
    }

    // Window implementation

    public override void OnEasyFinished()
    {
        if (EState.STATE_OPENING == m_state)
        {
            m_startTime = ICStdUtil.GetUpTimeMS();
            m_state = EState.STATE_VISIBLE;
        }
        else if (EState.STATE_CLOSING == m_state)
        {
            m_pSwerveGame.OnUnitInfoScreenClosed();
            m_state = EState.STATE_INVISIBLE;
        }
    }
}
#endregion //CUnitInfoScreen
