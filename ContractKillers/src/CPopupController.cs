/*
 * Turns game commands into short animated popups and shows them one at a time per screen position.
 * Each popup is an AnimatedWindow holding a label or achievement content. SetupStyle gives it
 * start and close animations, SetupPosition anchors it to the screen, and AddPopupInQueue either
 * inserts it into that position's queue or tears it down when the queue is over its size limit. On
 * each call, Update takes the oldest waiting window of each position whose interval has passed
 * since its last popup, and adds it to the game layer. The enemy count popup is tracked, so that
 * while it waits, new counts rewrite its text instead of queueing another popup.
 */
using com.zenmetor.shared;

public class CPopupController : WindowTransparent
{
	/// <summary>
	/// Per-position delay and queue limit, indexed by EPosition and sized by POSITIONS_COUNT, so
	/// any new position must be declared before POSITIONS_COUNT.
	/// </summary>
	private static int[] POPUP_TIME_INTERVAL_MS = new int[(int)EPosition.POSITIONS_COUNT];
	private static int[] POPUP_STACK_MAX_SIZE = new int[(int)EPosition.POSITIONS_COUNT];

	private enum EPosition
	{
		POSITION_RIGHT_TOP,
		POSITION_IN_GAME,
		POSITION_IN_GAME_MEDKIT,
        POSITION_IN_GAME_CENTER,
        POSITION_ACHIEVEMENT,
		POSITIONS_COUNT
	};

	private enum EAnimationStyle
	{
		STYLE_MELTING_MESSAGE,
		STYLE_POPUP_MESSAGE,
		STYLE_FLASH_AND_FLY_AWAY,
        STYLE_ACHIEVEMENT
	}

    /// <summary>
    /// Enemy count popup that is still waiting in its queue. Update clears this field when the
    /// window is shown, so the next count change creates a new popup.
    /// </summary>
    private Window m_enemyLeftWindow;

	/// <summary>
	/// Popups are inserted at index 0 and taken from the end, so each queue is first in, first out.
	/// </summary>
	private CVector<Window>[] m_popupQueue = new CVector<Window>[(int)EPosition.POSITIONS_COUNT];
	/// <summary>
	/// Uptime in milliseconds when each position last showed a popup. Starting at 0 means the first
	/// popup waits until uptime passes the interval.
	/// </summary>
	private int[] m_lastPopupTime = new int[(int)EPosition.POSITIONS_COUNT];

	public CPopupController()
	{
		m_enemyLeftWindow = null;
		for (int i = 0; i < (int)EPosition.POSITIONS_COUNT; i++)
		{	
			m_lastPopupTime[i] = 0;
			m_popupQueue[i] = new CVector<Window>();
			m_popupQueue[i].EnsureCapacity(POPUP_STACK_MAX_SIZE[i]);
		}
		SetFlag(ZENMETORFlags.ZENMETOR_WINDOW_DONT_HANDLE_INPUT, false);
	}

	public override void Dispose()
	{
		for (int j = 0; j < (int)EPosition.POSITIONS_COUNT; j++)
		{	
			for (int i = 0; i < m_popupQueue[j].Size(); i++)
			{
				// Queued windows have not been added to the game layer yet, so they are torn down
				// here with the same close sequence that AddPopupInQueue uses for dropped popups.
				m_popupQueue[j][i].CloseChilds();
				m_popupQueue[j][i].HandleUpdate(true);
				m_popupQueue[j][i].HandleUpdate(true);
				m_popupQueue[j][i].Close();
			}
			m_popupQueue[j].RemoveAllElements();
		}
		
		base.Dispose();
	}

	private AnimatedWindow AddPopup(string resId, int count, EPosition position, EAnimationStyle style, eGameFont fontIdx = eGameFont.FONT_STAT_NUMBERS)
	{
		string text = "";
		// Only positive counts get a "+", so 25 shows "+25", 0 shows "0" and -5 shows "-5".
		if (count > 0)
		{
			text = "+";
		}
		text += count;
		return AddPopup(resId, (XString)text, position, style, fontIdx);
	}

	private AnimatedWindow AddPopup(string resId, XString str, EPosition position, EAnimationStyle style, eGameFont fontIdx = eGameFont.FONT_STAT_NUMBERS)
	{
		AnimatedWindow win = new AnimatedWindow(AnimatedWindow.EMode.MODE_START_AND_CLOSE);
		LabelWithIcon label = new LabelWithIcon(resId, str, false, CFontMgr.GetInstance().GetFont(fontIdx), 0);
		win.AddToFront(label);
		SetupStyle(win, style);
		SetupPosition(win, position);
		AddPopupInQueue(win, position);
		return win;
	}

	private void AddPopupInQueue(Window win, EPosition position)
	{
		// The test is greater-than, so with a limit of 3 a window is still queued while three
		// wait, and is dropped only when four already wait.
		if (m_popupQueue[(int)position].Size() > POPUP_STACK_MAX_SIZE[(int)position])
		{
			// The dropped window is closed at once and never reaches the game layer.
			win.CloseChilds();
			win.HandleUpdate(true);
			win.HandleUpdate(true);
			win.Close();
		}
		else
		{
            m_popupQueue[(int)position].InsertElementAt(win, 0);
		}
	}

	private void SetupStyle(AnimatedWindow win, EAnimationStyle style)
	{
		// Every style sets its movement offsets as multiples of App.Scale(); the achievement style
		// alone uses OUT_BACK easing for its start.
		switch (style)
		{
			case EAnimationStyle.STYLE_MELTING_MESSAGE:
				win.SetCloseEasy(0, (-50 * App.Scale()), 1.5f, 1f, 0f, 1.5f, EasyLib.EMethod.LINEAR);
				break;
			case EAnimationStyle.STYLE_POPUP_MESSAGE:
				win.SetStartEasy(0, (int)(20 * App.Scale()), 0.5f, 0f, 1f, 0f, EasyLib.EMethod.LINEAR);
				win.SetCloseEasy(0, (int)(-40 * App.Scale()), 0.5f, 1f, 0f, 0.5f, EasyLib.EMethod.LINEAR);
				break;
			case EAnimationStyle.STYLE_FLASH_AND_FLY_AWAY:
				win.SetStartEasy(0, 0, 0.55f, 0f, 0.7f, 0f, EasyLib.EMethod.LINEAR);
				win.SetCloseEasy(0, (int)((-70) * App.Scale()), 0.3f, 0.7f, 0f, 0.05f, EasyLib.EMethod.LINEAR);
				break;
			case EAnimationStyle.STYLE_ACHIEVEMENT:				
				win.SetStartEasy(0, (int)(70 * App.Scale()), 0.5f, 0f, 1f, 0f, EasyLib.EMethod.OUT_BACK);
				win.SetCloseEasy(0, 0, 2f, 1f, 0f, 4f, EasyLib.EMethod.LINEAR);
				break;
			default:
				GlobalFunctions.ASSERT(false, "unknown popup style");
				break;
		}
	}

	private void SetupPosition(AnimatedWindow win, EPosition position)
	{
		// Every position uses aligned layout; only the alignment flags and the outset spacing
		// differ.
		switch (position)
		{
			case EPosition.POSITION_RIGHT_TOP:
				win.SetLayoutType(Window.ELayoutType.LT_ALIGN);
				win.SetAlign(Window.ALIGN_TOP | Window.ALIGN_RIGHT);
				win.SetOutsetSpacing((int)new SScreenAdaptingConstant(45, 90, -1),
					(int)new SScreenAdaptingConstant(20, 40, -1), 0, 0);
				break;
			case EPosition.POSITION_IN_GAME:
				win.SetLayoutType(Window.ELayoutType.LT_ALIGN);
				win.SetAlign(Window.ALIGN_TOP | Window.ALIGN_LEFT);
				win.SetOutsetSpacing((int)new SScreenAdaptingConstant(20, 40, -1),
					(int)new SScreenAdaptingConstant(20, 40, -1), 0, 0);
				break;
			case EPosition.POSITION_IN_GAME_MEDKIT:
				win.SetLayoutType(Window.ELayoutType.LT_ALIGN);
				win.SetAlign(Window.ALIGN_RIGHT | Window.ALIGN_BOTTOM);
				win.SetOutsetSpacing(0, 0,
					(int)new SScreenAdaptingConstant(50, 100, -1), (int)new SScreenAdaptingConstant(60, 120, -1));
				break;
			case EPosition.POSITION_IN_GAME_CENTER:
				win.SetLayoutType(Window.ELayoutType.LT_ALIGN);
                win.SetAlign(Window.ALIGN_BOTTOM | Window.ALIGN_CENTER_HORIZONTAL);
				win.SetOutsetSpacing(0, 0, (int)new SScreenAdaptingConstant(20, 40, -1), 0);
				break;
			case EPosition.POSITION_ACHIEVEMENT:
				win.SetLayoutType(Window.ELayoutType.LT_ALIGN);                
				win.SetAlign(Window.ALIGN_BOTTOM | Window.ALIGN_RIGHT);
                win.SetOutsetSpacing(0, 0, (int)new SScreenAdaptingConstant(-35, -70, -1), 0);
				break;
			default:
				GlobalFunctions.ASSERT(false, "unknown popup position");
				break;
		}
	}

	public override void OnCommand(ref Event e)
	{
		switch (e.m_cmd)
		{
			case Commands.ZENMETOR_CMD_HEADSHOT: 
				{
					AddPopup(null, (XString)Window.ResString("IDS_POPUP_HEADSHOT"), EPosition.POSITION_IN_GAME_CENTER, EAnimationStyle.STYLE_FLASH_AND_FLY_AWAY, eGameFont.FONT_NAMES_28_WHITE);
					e.Clear();
				}
				break;
			case Commands.ZENMETOR_CMD_LEVEL_UP:
				{
					AddPopup(null, (XString)Window.ResString("IDS_POPUP_LEVELUP"), EPosition.POSITION_IN_GAME_CENTER, EAnimationStyle.STYLE_FLASH_AND_FLY_AWAY, eGameFont.FONT_NAMES_28_WHITE);
					e.Clear();
				}
				break;
			case Commands.ZENMETOR_CMD_MULTIPLIER_FOR_XP: // Should be send only from DRADARIA_WorldObject::AddStat
				{
					XString str = XString.Format(Window.ResString("IDS_POPUP_XP_MULTIPLIER"), e.m_params[0]);
					AddPopup(null, str, EPosition.POSITION_IN_GAME, EAnimationStyle.STYLE_MELTING_MESSAGE, eGameFont.FONT_ITEMS_22_WHITE);
					e.Clear();
				}
				break;
			case Commands.ZENMETOR_CMD_UPDATE_ENEMY_COUNT: // Should be send only from CMissionManager::UpdateEnemyCount
				{
					// Picks the singular text for exactly one enemy, the plural for more, and the
					// clear text for zero or fewer.
					int count = (int)e.ParamsUint(0);
					XString str = new XString();
					if (count > 0)
					{
						if (1 == count)
						{
							str = XString.Format(Window.ResString("IDS_POPUP_ENEMY_LEFT"), count);
						}
						else
						{
							str = XString.Format(Window.ResString("IDS_POPUP_ENEMIES_LEFT"), count);
						}
					}
					else
					{
                        str = (XString) Window.ResString("IDS_POPUP_CLEAR");
					}

					// Rewriting the waiting popup keeps a burst of count changes from queueing
					// several popups.
					if (m_enemyLeftWindow != null && m_enemyLeftWindow.FrontChild() != null)
					{
						LabelWithIcon icon = (LabelWithIcon)m_enemyLeftWindow.FrontChild();
						icon.SetTextWithSameFont(ref str);
					}
					else
					{
						m_enemyLeftWindow = AddPopup(null, str, EPosition.POSITION_IN_GAME, EAnimationStyle.STYLE_MELTING_MESSAGE, eGameFont.FONT_ITEMS_22_WHITE);
					}

					e.Clear();
				}
				break;
			case Commands.ZENMETOR_CMD_MEDKIT_PICKED: // Should be send only from CGPS_HauntingGame::MedkitPickedUpTutorialCallback
				{
					// The parameter is divided by 1000 using integer division, so 25000 shows
					// "+25" and 999 shows "0".
					AddPopup("IDB_HUD_ICON_HEALTH", (int)(e.ParamsUint(0) / 1000), EPosition.POSITION_IN_GAME_MEDKIT, EAnimationStyle.STYLE_POPUP_MESSAGE, eGameFont.FONT_STAT_NUMBERS);
					e.Clear();
				}
				break;
			case Commands.ZENMETOR_CMD_BOSS_ESCAPE:
				{
					AddPopup(null, (XString)Window.ResString("IDS_POPUP_BOSS_ESCAPING"), EPosition.POSITION_IN_GAME, EAnimationStyle.STYLE_MELTING_MESSAGE, eGameFont.FONT_ITEMS_22_WHITE);
					e.Clear();
				}
				break;
			case Commands.ZENMETOR_CMD_BOSS_ARRIVED:
				{
					AddPopup(null, (XString)Window.ResString("IDS_POPUP_BOSS_ARRIVED"), EPosition.POSITION_IN_GAME, EAnimationStyle.STYLE_MELTING_MESSAGE, eGameFont.FONT_ITEMS_22_WHITE);
					e.Clear();
				}
				break;
			// These events are cleared without showing any popup.
			case GlobalEventIds.EventId_CashMoneyChanged:
			case GlobalEventIds.EventId_UnitReceivedDamage:
				{
					e.Clear();
				}
				break;
			default:
				break;
		}
	}

	public override void Update()
	{
		for (int i = 0; i < (int)EPosition.POSITIONS_COUNT; i++)
		{
			if (m_popupQueue[i].Size() > 0)
			{
				uint currentTime = ICStdUtil.GetUpTimeMS();
				// In C#, the uint and int operands here are both widened to long before the
				// subtraction.
				if (currentTime - m_lastPopupTime[i] > POPUP_TIME_INTERVAL_MS[i])
				{
					Window win = m_popupQueue[i].LastElement();
					// Removing the last element takes the oldest popup, since new ones go in at
					// index 0.
					m_popupQueue[i].RemoveElementAt(m_popupQueue[i].Size() - 1);
					if (win == m_enemyLeftWindow)
					{
						m_enemyLeftWindow = null;
					}
					App.GameLayer().AddToFront(win);
					// Only one popup per position leaves per interval; the others wait for later
					// Update calls.
					m_lastPopupTime[(int)i] = (int)currentTime;
				}
			}
		}
	}

    public void AddChallengePopup(CChallenge pChallenge)
    {
        AnimatedWindow win = new AnimatedWindow(AnimatedWindow.EMode.MODE_START_AND_CLOSE);
        AchievementReceivedWindow content = new AchievementReceivedWindow(10, 10, (XString)"screenName", (XString)"description", (XString)"completedDescription", (XString)"IDB_HUD_ICON_CREDITS");
        win.AddToFront(content);
        SetupStyle(win, EAnimationStyle.STYLE_ACHIEVEMENT);
        SetupPosition(win, EPosition.POSITION_ACHIEVEMENT);
        AddPopupInQueue(win, EPosition.POSITION_ACHIEVEMENT);
    }

    public void AddAchievementPopup(DorreVan.CAchievement achievement)
    {
        // Follows the same style, position and queue path as the text popups, but with an
        // achievement window filled from the achievement's progress, texts and image.
        AnimatedWindow win = new AnimatedWindow(AnimatedWindow.EMode.MODE_START_AND_CLOSE);
        AchievementReceivedWindow content = new AchievementReceivedWindow(achievement.currentProgress, achievement.totalProgress, (XString)achievement.screenName, (XString)achievement.description, (XString)achievement.completedDescription, (XString)achievement.imageResourceId);
        win.AddToFront(content);
        SetupStyle(win, EAnimationStyle.STYLE_ACHIEVEMENT);
        SetupPosition(win, EPosition.POSITION_ACHIEVEMENT);
        AddPopupInQueue(win, EPosition.POSITION_ACHIEVEMENT);    
    }

    public void AddTrickShotPopup(ref XString caption, ref XString message)
    {
        //  Trick shot should be displayed with a little bit different layout like name in red. I made it just for my convinience
        XString text = caption + " " + message;
        // The caption and the message are joined with a space into one label.
        AddPopup(null, text, EPosition.POSITION_IN_GAME_CENTER, EAnimationStyle.STYLE_FLASH_AND_FLY_AWAY, eGameFont.FONT_NAMES_28_WHITE);
    }
}
