/*
 * Builds a framed pop-up window that shows either a pause menu or a settings menu inside the same
 * frame, and switches between them in response to button commands. The constructor builds the
 * title bar and a nine-piece frame, then picks the first menu from fromGameplay. Each menu builder
 * resizes and retitles this window, so m_titleWindow must exist before either builder runs. Every
 * menu swap reverses the old content's animation, builds a fresh container and fades it into
 * m_bottomWindow through ShowContent. The Done command copies the four radio group values into
 * App.Settings, saves them, and then handles a Back command.
 */
using System;

using com.zenmetor.shared;

public class CSettingsWindow : Window
{
    /// <summary>
    /// Records which menu is in the content area; the Back/Cancel handler reads it to decide
    /// whether to step back to the pause menu or to leave.
    /// </summary>
    private enum SettingsState
    {
        STATE_PAUSE,
        STATE_SETTINGS,
        STATE_CHEATS
    }

    /// <summary>
    /// Set only together with m_currMenu, to STATE_PAUSE or STATE_SETTINGS, whenever a menu is
    /// built.
    /// </summary>
    private SettingsState m_settingsState;

    /// <summary>
    /// These groups are assigned only by CreateSettingMenu through CreateRadioGroup's out
    /// parameter, so they hold values only after the settings menu has been built at least once.
    /// </summary>
    private CDH_RadioGroupWidget m_rgSound;
    private CDH_RadioGroupWidget m_rgMusic;
    private CDH_RadioGroupWidget m_rgFire;
    private CDH_RadioGroupWidget m_rgPush;
    private CDH_RadioGroupWidget m_rgAccelerometer;
    /// <summary>
    /// The menu container currently shown inside m_bottomWindow; it is replaced, not reused, on
    /// every menu switch.
    /// </summary>
    private Window m_currMenu;
    private Window m_bottomWindow;
    private TextWindow m_titleWindow;
    /// <summary>
    /// True when opened during play: the window starts on the pause menu and Back returns there
    /// from settings.
    /// </summary>
    private bool m_fromGameplay;
    /// <summary>
    /// Chooses between a return-to-GPS button and a quit button in the pause menu, and changes what
    /// Back does from the pause menu.
    /// </summary>
    private bool m_canReturnToGps;

    /// <summary>
    /// Builds the settings content and, as side effects, widens this window to 80 percent and
    /// retitles it; the caller must show the returned container and store the state.
    /// </summary>
    private Window CreateSettingMenu()
    {
        SetPercentWidth(80);
        m_titleWindow.SetText(ResString("IDS_SETTINGS"), CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        m_titleWindow.SetOutsetSpacing(10, 0, 0, 0);

        Window settingContainer = new Window(false);
        settingContainer.SetPercentWidth(90);
        settingContainer.SetHeightByContent();
        settingContainer.SetInsetSpacing((int)(20*App.Scale()));
        settingContainer.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        settingContainer.SetAlign(Window.EAlign.CENTER_VERT | Window.EAlign.CENTER_HORIZ);

        // Incremented once per row, so rows come out as sound 0, music 1, fire 2, push 3, help 4,
        // back/done 5.
        int numRows = 0;

        // sound
        Window rgcontainer = CreateRadioGroup(out m_rgSound, "IDS_MENU_SOUND", "IDS_ON", "IDS_OFF", !App.Settings().IsSoundEnabled());
        rgcontainer.SetAlign(Window.EAlign.RIGHT);
        rgcontainer.SetCellPos(0, numRows++, 1, 1);
        settingContainer.AddToFront(rgcontainer);

        // music
        Window rgcontainer2 = CreateRadioGroup(out m_rgMusic, "IDS_MENU_MUSIC", "IDS_ON", "IDS_OFF", !App.Settings().IsMusicEnabled());
        rgcontainer2.SetLayoutType(Window.ELayoutType.LT_CELL);
        rgcontainer2.SetCellPos(0, numRows++, 1, 1);
        settingContainer.AddToFront(rgcontainer2);

        // fire button
        Window rgcontainer3 = CreateRadioGroup(out m_rgFire, "IDS_MENU_FIRE_BUTTON", "IDS_ON", "IDS_OFF", !App.Settings().IsFireButtonEnabled());
        rgcontainer3.SetLayoutType(Window.ELayoutType.LT_CELL);
        rgcontainer3.SetCellPos(0, numRows++, 1, 1);
        settingContainer.AddToFront(rgcontainer3);

        // local push
        Window rgcontainer4 = CreateRadioGroup(out m_rgPush, "IDS_MENU_PUSHES", "IDS_ON", "IDS_OFF", !App.Settings().IsLocalPushEnabled());
        rgcontainer4.SetLayoutType(Window.ELayoutType.LT_CELL);
        rgcontainer4.SetCellPos(0, numRows++, 1, 1);
        settingContainer.AddToFront(rgcontainer4);

        // help button
        Window helpButtonContainer = new Window(false);
        helpButtonContainer.SetHeightByContent();
        helpButtonContainer.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        helpButtonContainer.SetCellPos(0, numRows++, 1, 1);
        CImageButton helpButton = new CImageButton();
        helpButton.SetText(ResString("IDS_MENU_HELP"), CImageButton.EImageAlignType.BEHIND, null, 0, 0);
        helpButton.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        helpButton.SetAlign(Window.EAlign.CENTER_VERT | Window.EAlign.CENTER_HORIZ);
        helpButton.setCommand(Commands.ShowHelp, null, null, null);
        helpButtonContainer.AddToFront(helpButton);
        settingContainer.AddToFront(helpButtonContainer);

        // back button
        Window backButtonContainer = new Window(false);
        backButtonContainer.SetHeightByContent();
        backButtonContainer.SetLayoutType(Window.ELayoutType.LT_CELL);
        backButtonContainer.SetOutsetSpacing(0, 0, 30, 0);
        backButtonContainer.SetCellPos(0, numRows++, 1, 1);
        CImageButton backButton = new CImageButton();
        backButton.SetText(ResString("IDS_MENU_BACK").ToUpper(), CImageButton.EImageAlignType.ABOVE, null, 0, 0);
        backButton.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        backButton.SetAlign(Window.EAlign.LEFT | Window.EAlign.BOTTOM);
        backButton.setCommand(Commands.Back, null, null, null);
        backButtonContainer.AddToFront(backButton);

        // done button
        CImageButton okButton = new CImageButton();
        okButton.SetText(ResString("IDS_BTN_DONE"), CImageButton.EImageAlignType.ABOVE, null, 0, 0);
        okButton.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        okButton.SetAlign(Window.EAlign.RIGHT | Window.EAlign.BOTTOM);
        okButton.setCommand(Commands.Done, null, null, null);
        backButtonContainer.AddToFront(okButton);
        settingContainer.AddToFront(backButtonContainer);

        return settingContainer;
    }

    /// <summary>
    /// Builds the pause content and narrows this window to 40 percent with a new title; rows
    /// alternate button and line splitter.
    /// </summary>
    private Window CreatePauseMenu()
    {
        SetPercentWidth(40);
        m_titleWindow.SetText(ResString("IDS_PAUSED").ToUpper(), CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));

        // Example trace: with a quit button and no objective, the rows are continue 0, splitter 1,
        // quit 2, splitter 3, settings 4; when the objective is shown, the settings button moves
        // to row 6.
        int numRows = 0;

        Window pauseContainer = new Window(false);
        pauseContainer.SetPercentWidth(90);
        pauseContainer.SetInsetSpacing((int)(20 * App.Scale()), 0);
        pauseContainer.SetHeightByContent();
        pauseContainer.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        pauseContainer.SetAlign(Window.EAlign.CENTER_VERT | Window.EAlign.CENTER_HORIZ);

        CImageButton cont = new CImageButton();
        cont.SetText(ResString("IDS_CONTINUE").ToUpper(), CImageButton.EImageAlignType.BEHIND, null, 0, 0);
        cont.SetCellPos(0, numRows++, 1, 1);
        cont.setCommand(Commands.ResumeGame, null, null, null);
		pauseContainer.AddToFront(cont);

        pauseContainer.AddToFront(CBaseScreen.createLineSplitter(0,numRows++));

        // Exactly one of return-to-GPS or quit appears, selected by the constructor flag.
        if (m_canReturnToGps)
        {
            CImageButton returnToGps = new CImageButton();
            returnToGps.SetText(ResString("IDS_MENU_RETURN_TO_GPS").ToUpper(), CImageButton.EImageAlignType.BEHIND, null, 0, 0);
            returnToGps.SetCellPos(0, numRows++, 1, 1);
            returnToGps.setCommand(Commands.ReturnToGps, null, null, null);
            pauseContainer.AddToFront(returnToGps);

            pauseContainer.AddToFront(CBaseScreen.createLineSplitter(0, numRows++));
        
        } else {
        
            CImageButton quitGame = new CImageButton();
            quitGame.SetText(ResString("IDS_MENU_PAUSE_QUIT").ToUpper(), CImageButton.EImageAlignType.BEHIND, null, 0, 0);
            quitGame.SetCellPos(0, numRows++, 1, 1);
            quitGame.setCommand(Commands.QuitGame, null, null, null);
            pauseContainer.AddToFront(quitGame);

            pauseContainer.AddToFront(CBaseScreen.createLineSplitter(0, numRows++));
        }

        // The objective entry needs both a gameplay origin and the tutorial manager's permission.
        if (m_fromGameplay && App.TutorialManager().IsShowObjective()) {
            CImageButton objectiveButton = new CImageButton();
            objectiveButton.SetText(ResString("IDS_MENU_OBJECTIVE").ToUpper(), CImageButton.EImageAlignType.BEHIND, null, 0, 0);
            objectiveButton.SetCellPos(0, numRows++, 1, 1);
            objectiveButton.setCommand(Commands.Objective, null, null, null);
            pauseContainer.AddToFront(objectiveButton);

            pauseContainer.AddToFront(CBaseScreen.createLineSplitter(0, numRows++));
        }

        CImageButton settingsButton = new CImageButton();
        settingsButton.SetText(ResString("IDS_MENU_SETTINGS").ToUpper(), CImageButton.EImageAlignType.BEHIND, null, 0, 0);
        settingsButton.SetCellPos(0, numRows++, 1, 1);
        settingsButton.setCommand(Commands.Settings, null, null, null);
        pauseContainer.AddToFront(settingsButton);

        return pauseContainer;
    }

    /// <summary>
    /// Attaches w to the framed content area and fades its opacity from 0 to 1 over a 2.5 full
    /// time, so m_bottomWindow must be set before this is called.
    /// </summary>
    private void ShowContent(Window w)
    {
        EasyParams easyParams = new EasyParams((Window)this, EasyLib.EMethod.IN_CUBIC, EasyLib.EMethod.IN_CUBIC);
        easyParams.SetFullTime(2.5f);
        easyParams.SetOpacity(0, 1);
        m_bottomWindow.AddToFront(w);
        w.StartEasy(ref easyParams, FLAG_OPENING);  
    }
    
    /// <summary>
    /// Builds one labelled two-button row, with left as button 0 and right as button 1, selects
    /// button 1 when activeValue is true, and hands the group back through radioGroup so the caller
    /// can read it on Done.
    /// </summary>
    private Window CreateRadioGroup(out CDH_RadioGroupWidget radioGroup, string groupText, string leftText, string rightText, bool activeValue)
    {
        Window cont = new Window(false);
        cont.SetPercentWidth(100);
        cont.SetHeightByContent();

        TextWindow soundText = new TextWindow(ResString(groupText), CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        soundText.SetOutsetSpacing(0, 0, (int)(10 * App.Scale()), 0);
        cont.AddToFront(soundText);

        // The group sits in cell column 1 beside the label and takes 75 percent of the row width.
        CDH_RadioGroupWidget rg = new CDH_RadioGroupWidget();
        rg.SetOutsetSpacing(0, 0, 0, 70);
        rg.SetPercentWidth(75);
        rg.SetCellPos(1, 0, 1, 1);

        CDH_RadioButtonWidget rb1 = new CDH_RadioButtonWidget();
        // Only the left button is initialized with true; SetValue below then sets the actual
        // selection.
        rb1.Init(true, ResString(leftText).ToUpper(), eGameFont.FONT_ITEMS_22_WHITE);
        rb1.SetCellPos(0, 0, 1, 1);
        rg.AddButton(rb1);

        CDH_RadioButtonWidget rb2 = new CDH_RadioButtonWidget();
        rb2.SetCellPos(1, 0, 1, 1);
        rb2.Init(false, ResString(rightText).ToUpper(), eGameFont.FONT_ITEMS_22_WHITE);
        rg.AddButton(rb2);
        
        rg.SetValue((activeValue) ? 1 : 0);
        
        cont.AddToFront(rg);

        // The out parameter is assigned only at the end, after the group is fully built.
        radioGroup = rg;

        return cont;
    }

    /// <summary>
    /// Builds a title bar in row 0 and a framed content area in row 1, then shows the first menu.
    /// </summary>
    public CSettingsWindow(bool fromGameplay, bool canReturnToGps)
        : base(false)
    {
        m_fromGameplay = fromGameplay;
        m_canReturnToGps = canReturnToGps;
        SetWidthByContent();
        SetHeightByContent();

        // upper title bar
        Window topContainer = new Window(false);
        topContainer.SetPercentWidth(100);
        topContainer.SetHeightByContent();
        topContainer.SetLayoutType(Window.ELayoutType.LT_CELL);
        topContainer.SetCellPos(0, 0, 1, 1);

        // The title frame is made of three images in cells 0 to 2, with the middle one tiled
        // horizontally.
        Window titleFrame = new Window(false);
        titleFrame.SetPercentWidth(50);
        titleFrame.SetHeightByContent();
        titleFrame.SetAlign(Window.EAlign.BOTTOM);
        titleFrame.SetAlign(Window.EAlign.BOTTOM | Window.EAlign.CENTER_HORIZ);

        ImageWindow leftTopCorner = new ImageWindow();
        leftTopCorner.SetFillType(ImageWindow.EFillType.FT_SINGLE);
        leftTopCorner.SetImage(new ImageRes("SUR_FRAME_PAUSE_LEFT_TOP"));
        leftTopCorner.SetLayoutType(Window.ELayoutType.LT_CELL);
        leftTopCorner.SetCellPos(0, 0, 1, 1);
        titleFrame.AddToFront(leftTopCorner);

        ImageWindow titleTop = new ImageWindow();
        titleTop.SetFillType(ImageWindow.EFillType.FT_HORIZ);
        titleTop.SetImage(new ImageRes("SUR_FRAME_PAUSE_TOP"));
        titleTop.SetLayoutType(Window.ELayoutType.LT_CELL);
        titleTop.SetCellPos(1, 0, 1, 1);
        titleFrame.AddToFront(titleTop);

        ImageWindow rightTopCorner = new ImageWindow();
        rightTopCorner.SetFillType(ImageWindow.EFillType.FT_SINGLE);
        rightTopCorner.SetImage(new ImageRes("SUR_FRAME_PAUSE_RIGHT_TOP"));
        rightTopCorner.SetLayoutType(Window.ELayoutType.LT_CELL);
        rightTopCorner.SetCellPos(2, 0, 1, 1);
        titleFrame.AddToFront(rightTopCorner);
        topContainer.AddToFront(titleFrame);

        // Created before either menu builder runs, because those builders call SetText on it.
        m_titleWindow = new TextWindow(ResString("IDS_MENU_SETTINGS").ToUpper(), CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        m_titleWindow.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        m_titleWindow.SetAlign(Window.EAlign.TOP | Window.EAlign.CENTER_HORIZ);
        topContainer.AddToFront(m_titleWindow);

        AddToFront(topContainer);

        // framed content area
        Window bottomContainer = new Window(false);
        bottomContainer.SetPercentWidth(100);
        bottomContainer.SetHeightByContent();
        bottomContainer.SetLayoutType(Window.ELayoutType.LT_CELL);
        bottomContainer.SetCellPos(0, 1, 1, 1);

        ImageWindow leftContent = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, new ImageRes("SUR_FRAME_PAUSE_LEFT_TOP"));
        leftContent.SetLayoutType(Window.ELayoutType.LT_CELL);
        leftContent.SetCellPos(0, 0, 1, 1);
        bottomContainer.AddToFront(leftContent);

        // The top edge image is wrapped in its own window so it can take 100 percent of that
        // window's width.
        Window topContent = new Window(false);
        topContent.SetLayoutType(Window.ELayoutType.LT_CELL);
        topContent.SetCellPos(1, 0, 1, 1);
        bottomContainer.AddToFront(topContent);

        ImageWindow topInner = new ImageWindow(ImageWindow.EFillType.FT_HORIZ, new ImageRes("SUR_FRAME_PAUSE_TOP"));
        topInner.SetPercentWidth(100);
        topInner.SetLayoutType(Window.ELayoutType.LT_CELL);
        topInner.SetCellPos(0, 0, 1, 1);
        topContent.AddToFront(topInner);

        ImageWindow rightContent = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, new ImageRes("SUR_FRAME_PAUSE_RIGHT_TOP"));
        rightContent.SetLayoutType(Window.ELayoutType.LT_CELL);
        rightContent.SetCellPos(2, 0, 1, 1);
        bottomContainer.AddToFront(rightContent);

        ImageWindow left = new ImageWindow(ImageWindow.EFillType.FT_VERT, new ImageRes("SUR_FRAME_PAUSE_LEFT"));
        left.SetLayoutType(Window.ELayoutType.LT_CELL);
        left.SetCellPos(0, 1, 1, 1);
        bottomContainer.AddToFront(left);

        ImageWindow bgPanel = new ImageWindow(ImageWindow.EFillType.FT_CONTENT, new ImageRes("SUR_FRAME_PAUSE_CENTER"));
        bgPanel.SetLayoutType(Window.ELayoutType.LT_CELL);
        bgPanel.SetCellPos(1, 1, 1, 1);
        bottomContainer.AddToFront(bgPanel);

        ImageWindow right = new ImageWindow(ImageWindow.EFillType.FT_VERT, new ImageRes("SUR_FRAME_PAUSE_RIGHT"));
        right.SetLayoutType(Window.ELayoutType.LT_CELL);
        right.SetCellPos(2, 1, 1, 1);
        bottomContainer.AddToFront(right);

        ImageWindow bottomLeftCorner = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, new ImageRes("SUR_FRAME_PAUSE_LEFT_DOWN"));
        bottomLeftCorner.SetLayoutType(Window.ELayoutType.LT_CELL);
        bottomLeftCorner.SetCellPos(0, 2, 1, 1);
        bottomContainer.AddToFront(bottomLeftCorner);

        ImageWindow bottom = new ImageWindow(ImageWindow.EFillType.FT_HORIZ, new ImageRes("SUR_FRAME_PAUSE_DOWN"));
        bottom.SetLayoutType(Window.ELayoutType.LT_CELL);
        bottom.SetCellPos(1, 2, 1, 1);
        bottomContainer.AddToFront(bottom);

        ImageWindow bottomRightCorner = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, new ImageRes("SUR_FRAME_PAUSE_RIGHT_DOWN"));
        bottomRightCorner.SetLayoutType(Window.ELayoutType.LT_CELL);
        bottomRightCorner.SetCellPos(2, 2, 1, 1);
        bottomContainer.AddToFront(bottomRightCorner);

        // Added after the grid pieces and placed by alignment at the bottom left instead of by
        // cell, with its spacing taken from screen-adapting constants.
        ImageWindow contentPanel = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, new ImageRes("SUR_FRAME_PAUSE_BG"));
        contentPanel.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        contentPanel.SetAlign(Window.EAlign.LEFT | Window.EAlign.BOTTOM);
        contentPanel.SetOutsetSpacing(0, 0, (int)new SScreenAdaptingConstant(10, 15, 15), (int)new SScreenAdaptingConstant(10, 15, 15));
        bottomContainer.AddToFront(contentPanel);

        // The initial menu and state must agree, because Back decides what to do from
        // m_settingsState.
        if (fromGameplay)
        {
            m_currMenu = CreatePauseMenu();
            m_settingsState = SettingsState.STATE_PAUSE;
        }
        else
        {
            m_currMenu = CreateSettingMenu();
            m_settingsState = SettingsState.STATE_SETTINGS;
        }
        // Assigned before ShowContent, which adds the menu to m_bottomWindow.
        m_bottomWindow = bottomContainer;
        ShowContent(m_currMenu);
        AddToFront(bottomContainer);
    }

    /// <summary>
    /// Fades the whole window in from opacity 0 to 1 over a 0.5 full time, separate from the 2.5
    /// content fade in ShowContent.
    /// </summary>
    public override void OnStartupEasy()
    {
        EasyParams easyParams = new EasyParams((Window)this, EasyLib.EMethod.IN_CUBIC, EasyLib.EMethod.IN_CUBIC);
        easyParams.SetFullTime(0.5f);
        easyParams.SetOpacity(0, 1);
        StartEasy(ref easyParams, FLAG_OPENING);
    }

    public override void OnEasyFinished()
    {
    }

    /// <summary>
    /// Tunnels PauseClosed to the application whenever the window closes, whichever command closed
    /// it.
    /// </summary>
    public override void OnClosed()
    {
        WindowApp.HandleTunnelCommand(Commands.PauseClosed, null, null, null);
    }

    public override void OnCommand(ref Event e)
    {
        switch (e.m_cmd)
        {
            // Saving is paused before the save data is reset, and only then is a game restart
            // tunnelled.
            case Commands.ResetProgress:
                App.SaveManager().PauseSaving();
                App.SaveManager().Reset();
                WindowApp.HandleTunnelCommand(Commands.RestartGame, null, null, null);
                e.Clear();
                break;

            // Three outcomes: a settings menu opened from gameplay steps back to a freshly built
            // pause menu; the pause menu with no return-to-GPS option asks for quit confirmation
            // and closes; any other case reverses the whole window's animation.
            case Commands.Back:
            case Commands.Cancel:
                {
                    if (m_fromGameplay && m_settingsState != SettingsState.STATE_PAUSE)
                    {
                        // change state to pausemenu
                        m_currMenu.ReverseEasy();
                        m_currMenu = CreatePauseMenu();
                        m_settingsState = SettingsState.STATE_PAUSE;
                        ShowContent(m_currMenu);
                        return;
                    }
                    else if (m_fromGameplay && !m_canReturnToGps)
                    {
                        App.DGH().getCSwerveGame().ShowQuitAppConfirmation();
                        Close();
                        return;
                    }
                    else
                    {
                        ReverseEasy();
                    }
                    break;
                }
            // Clears the event so the command is treated as handled here.
            case Commands.ResumeGame:
                ReverseEasy();                          // close window
                e.Clear();
                break;

            // Runs from the pause menu's settings button; the null check covers a missing current
            // menu before its animation is reversed.
            case Commands.Settings:                     // go into settings mode
                if (m_currMenu != null)
                {
                    m_currMenu.ReverseEasy();           // close old window
                }
                m_currMenu = CreateSettingMenu();       // create new stuff
                m_settingsState = SettingsState.STATE_SETTINGS;       // change state
                ShowContent(m_currMenu);
                break;

            case Commands.ReturnToGps:
                App.DGH().getCSwerveGame().ShowReturnToGpsConfirmation();
                Close();
                e.Clear();
                break;

            case Commands.QuitGame:
                App.DGH().getCSwerveGame().ShowQuitAppConfirmation();
                Close();
                e.Clear();
                break;

            // Closes after asking the game to show the objective, and the event is not cleared.
            case Commands.Objective:
                App.DGH().getCSwerveGame().ShowObjective();
                Close();
                break;

            // Valid only after CreateSettingMenu has filled the radio group fields; value 0 (the
            // left ON button) means enabled.
            case Commands.Done:                         // go back and save
                // write the settings
                App.Settings().SetMusicEnabled(m_rgMusic.GetValue() == 0);
                App.Settings().SetSoundEnabled(m_rgSound.GetValue() == 0);
                // Runs after music and sound are set, so the media update sees the new audio flags
                // before the remaining settings are written.
                App.Media().Update();                   //update to get changes in music and sound
                App.Settings().SetFireButtonEnabled(m_rgFire.GetValue() == 0);
                App.Settings().SetLocalPushEnabled(m_rgPush.GetValue() == 0);
                // Persists all four flags in one save after every setter has run.
                App.Settings().Save();

                // Handles a synthesized Back command directly, so Done gets the same navigation as
                // Back: from gameplay it returns to the pause menu, otherwise the window reverses.
                Event ev = new Event(Event.EType.NOTHING, Commands.Back);
                OnCommand(ref ev);
                break;

            // Opens help as a modal on the game layer while this window stays open underneath.
            case Commands.ShowHelp:
                CHelpScreen helpScreen = new CHelpScreen();
                App.GameLayer().AddModal(helpScreen);
                break;

            default:
                break;
        }
    }
}
