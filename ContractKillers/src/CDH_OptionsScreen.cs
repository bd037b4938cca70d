/// <summary>
/// Options menu with a confirmation step before game data is reset.
/// </summary>
public class CDH_OptionsScreen : Window
{
    /// <summary>
    /// STATE_DEFAULT shows the options list and STATE_ASK_FOR_RESET shows the confirmation.
    /// STATE_NONE is only ever passed with STATE_CHANGE_PREVIOUS, to step back.
    /// </summary>
    private enum eState
    {
        STATE_NONE,
        STATE_DEFAULT,
        STATE_ASK_FOR_RESET,
    };

    private bool savedSoundEnabled;
    private bool savedMusicEnabled;

    /// <summary>
    /// These are kept as fields because OnStateInterrupt reads their values when Done is pressed.
    /// They are set only in createOptionItemsScreen, so they stay null until the default state's
    /// window has been built.
    /// </summary>
    public CDH_RadioGroupWidget m_soundRG;
    public CDH_RadioGroupWidget m_musicRG;
    public CDH_RadioGroupWidget m_fireRG;

    public CDH_OptionsScreen()
        : base(false)
    {
        // Only the default state is added here. The confirmation state is added later by
        // ChangeState with STATE_CHANGE_ADD.
        AddNewState((int)eState.STATE_DEFAULT);
        App.SoundManager().PlaySound("IDM_MENU_WINDOW_OPEN_CLOSE", false, false);
    }

    public Window AddButtonItem(XString itemText, int row)
    {
        CDH_ButtonWidget button = new CDH_ButtonWidget(itemText, 5);
        // All rows share one command and are told apart by window ID, which equals their row
        // index.
        button.setCommand(GlobalEventIds.EventId_InputLeft);
        button.setWindowID(row);
        button.SetCellPos(0, row, 1, 1);
        button.setContainerAlign(1);
        return button;
    }

    /// <summary>
    /// This builds an off/on pair in column 1 of the given row. Off is cell 0 and on is cell 1
    /// inside the group, so a group value of 0 selects off and 1 selects on.
    /// </summary>
    public CDH_RadioGroupWidget AddSelectorItem(int row, int value = 0)
    {
        CDH_RadioGroupWidget group = new CDH_RadioGroupWidget();
        group.SetCellPos(1, row, 1, 1);

        CDH_RadioButtonWidget button = new CDH_RadioButtonWidget();
        button.Init(false, ResString("IDS_OPTION_OFF"), eGameFont.FONT_TEXT);
        button.SetCellPos(0, 0, 1, 1);
        group.AddButton(button);


        button = new CDH_RadioButtonWidget();
        button.Init(false, ResString("IDS_OPTION_ON"), eGameFont.FONT_TEXT);
        button.SetCellPos(1, 0, 1, 1);
        group.AddButton(button);

        // Callers only ever pass 0 or 1 here, taken from the current settings.
        group.SetValue(value);
        return group;
    }


    /// <summary>
    /// Column 0 holds five labels in rows 0 to 4, and column 1 holds selectors only for rows 2 to
    /// 4. Each call builds fresh selector fields, so Done reads the values from the window built
    /// most recently.
    /// </summary>
    public CDH_BaseScreen createOptionItemsScreen()
    {
        CDH_BaseScreen baseScreen = new CDH_BaseScreen();
        baseScreen.setCaptionText("IDS_MENU_OPTIONS", false);
        baseScreen.setButtons("IDS_BACK", "IDS_BTN_DONE");

        Window win = new Window(false);
        win.SetAlign(1);
        win.SetDesiredWidth(300);
        win.SetDesiredHeight(200);

        CFont font = CFontMgr.GetInstance().GetFont(eGameFont.FONT_YELLOW);
        // The post-increment gives rows 0, 1, 2, 3 and 4 in call order. Moving a call changes the
        // window ID that OnCommand checks, because row 1 must stay the reset button.
        int itemRow = 0;

        win.AddToFront(AddButtonItem(ResString("IDS_MENU_CHEAT"), itemRow++));
        win.AddToFront(AddButtonItem(ResString("IDS_MENU_RESET_DATA"), itemRow++));

        win.AddToFront(AddButtonItem(ResString("IDS_MENU_SOUND"), itemRow++));
        win.AddToFront(AddButtonItem(ResString("IDS_MENU_MUSIC"), itemRow++));
        win.AddToFront(AddButtonItem(ResString("IDS_MENU_FIRE_BUTTON"), itemRow++));


        // Selector rows must line up with the labels: 2 is sound, 3 is music, 4 is fire button. A
        // value of 1 means on and 0 means off.
        m_musicRG = AddSelectorItem(3, (App.Settings().IsMusicEnabled() ? 1 : 0));
        m_soundRG = AddSelectorItem(2, (App.Settings().IsSoundEnabled() ? 1 : 0));
        m_fireRG = AddSelectorItem(4, (App.Settings().IsFireButtonEnabled() ? 1 : 0));

        win.AddToFront(m_musicRG);
        win.AddToFront(m_soundRG);
        win.AddToFront(m_fireRG);

        baseScreen.setLayoutWidget(win, CDH_WidgetScreen.eLayoutPosition.LAYOUT_CENTER);
        return baseScreen;
    }

    public override void Init()
    {
        base.Init();
    }

    public override void OnCommand(ref Event e)
    {
        // The window ID is read for every command but is only used for EventId_InputLeft.
        int wID = e.ParamsUint(0);
        switch (e.m_cmd)
        {
            // These commands close the screen as if cancelled (interrupt 2).
            case 129075783:
            case 555763780:
                SetInterrupt(2);
                e.Clear();
                break;


            case GlobalEventIds.EventId_InputLeft:
                switch (wID)
                {
                    // Row 1 is the reset data button; other rows are not handled here.
                    case 1:
                        App.SoundManager().PlaySound("IDM_MENU_WINDOW_BUTTON", false, false);
                        // STATE_CHANGE_ADD places the confirmation above the options list, and
                        // STATE_CHANGE_PREVIOUS later returns to that list.
                        ChangeState((int)eState.STATE_ASK_FOR_RESET, eStateTransitionType.STATE_CHANGE_ADD);
                        e.Clear();
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// An id matching neither case leaves pOut null.
    /// </summary>
    public override void OnCreateState(out Window pOut, int id)
    {
        Window win = null;
        switch ((eState)id)
        {
            case eState.STATE_DEFAULT:
                {
                    // A new options window is built each time this state is created, so it always
                    // shows the current settings.
                    CDH_BaseScreen screen = createOptionItemsScreen();
                    win = screen;
                }
                break;

            case eState.STATE_ASK_FOR_RESET:
                {
                    CDH_TextScreen screen = new CDH_TextScreen();
                    screen.setText("IDS_DLG_TEXT_RESET_DATA");
                    // The second button raises interrupt 1 and the first raises interrupt 2, as
                    // with Back and Done above. So Yes gives 1 and No gives 2.
                    screen.setButtons("IDS_NO", "IDS_YES");
                    screen.setCloseButton(false);
                    win = screen;
                }
                break;
        }
        pOut = win;
    }

    public override void OnStateInterrupt(int id, Window pState)
    {
        switch ((eState)id)
        {
            case eState.STATE_DEFAULT:
                {
                    // Interrupt values other than 1 and 2 are ignored, and the screen stays open.
                    int interrupt = pState.GetInterrupt();

                    switch (interrupt)
                    {

                        // Interrupt 1 (Done) saves all three selectors; interrupt 2 (Back) closes
                        // without saving.
                        case 1:
                            // Any nonzero selector value counts as enabled.
                            App.Settings().SetSoundEnabled((m_soundRG.GetValue() == 0 ? false : true));
                            App.Settings().SetMusicEnabled((m_musicRG.GetValue() == 0 ? false : true));
                            App.Settings().SetFireButtonEnabled((m_fireRG.GetValue() == 0 ? false : true));
                            App.SoundManager().PlaySound("IDM_MENU_WINDOW_BUTTON", false, false);
                            SetInterrupt(1);
                            break;

                        case 2:
                            App.SoundManager().PlaySound("IDM_MENU_WINDOW_BUTTON", false, false);
                            SetInterrupt(2);
                            break;
                    }

                    break;
                }
            case eState.STATE_ASK_FOR_RESET:
                {
                    // The sound plays for every interrupt from the confirmation, even values that
                    // match neither case below.
                    App.SoundManager().PlaySound("IDM_MENU_WINDOW_BUTTON", false, false);
                    switch (pState.GetInterrupt())
                    {
                        // Yes resets the data, No goes back to the options list.
                        case 1:
                            reset();
                            break;

                        case 2:
                            ChangeState((int)eState.STATE_NONE, eStateTransitionType.STATE_CHANGE_PREVIOUS);
                            break;
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Resets gameplay data, then goes back to the previous state.
    /// </summary>
    public void reset()
    {
        App.DGH().GetGamePlayManager().Reset();
        ChangeState((int)eState.STATE_NONE, eStateTransitionType.STATE_CHANGE_PREVIOUS);

    }
}
