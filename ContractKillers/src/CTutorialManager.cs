/// <summary>
/// Drives the tutorial as a numbered state kept on the player singleton. GetState reads that state,
/// and NextTutorialStep advances it by one, stepping over some states, then shows the new state's
/// greeting. OnCommand watches shop, map, home, network and weapon choice commands. It advances the
/// step only when a command matches the action the current state waits for, and shows reminders for
/// the rest. Query methods let other windows ask what to lock, hide, blink or allow in the current
/// state. Messages open as modal dialogs, and m_lastMessageId suppresses back-to-back repeats of
/// messages shown with once set.
/// </summary>
public class CTutorialManager : WindowTransparent
{
    #region Structures
    public class TutorialState
    {
        public int id;
    };

    #endregion

    #region Constants

    public static int TUTORIAL_MISSION_1_CAMERA_ID = 4; //house crown holding
    public static int TUTORIAL_MISSION_1_MISSION_ID = 1;
    public static string TUTORIAL_MISSION_1_HAUNT_VISIBLE = "monument_sq";

    public static string TUTORIAL_MISSION_2_HAUNT_VISIBLE = "old_town";
    public static int TUTORIAL_MISSION_2_CAMERA_ID_VISIBLE = 1; //monument  crown holding

    /// <summary>
    /// Weapon id the tutorial asks the player to buy; it is matched against the shop buy-click
    /// parameter and against the wid passed to the blink checks.
    /// </summary>
    public static int TUTORIAL_WEAPON_BUY_WID = 0; //mp5
    public static int TUTORIAL_MISSION_2 = 2;

    /// <summary>
    /// Only the instant informant with this id blinks during TSTATE_MAP_RANDOM_INFORMANTS, and
    /// IsTutorialInstantInformant tests against it.
    /// </summary>
    public static int TUTORIAL_INSTANT_INFORMANT_ID = 0;
    // Tutorial states at which closing the shop completes the ammo and the weapon purchase steps.
    public static int mBeforeStartTutorialCloseShopID = (int)ETutorialStateId.TSTATE_AMMO_SHOP_AMMO_BOUGHT;
    public static int mFifthLevelCompleted = (int)ETutorialStateId.TSTATE_WEAPON_SHOP_RIFLE_BOUGHT;
    #endregion

    #region Vars
    /// <summary>
    /// Message id last passed to ShowMessage; it is compared only for calls with once set, and
    /// CMD_TUTORIAL_SHOW_HINT clears it.
    /// </summary>
    private string m_lastMessageId;
    #endregion

    #region Show State messages
    /// <summary>
    /// Shows the message that greets a state right after NextTutorialStep enters it; states not
    /// listed here show nothing. It also runs when the network window opens in
    /// TSTATE_HOME_PRESS_AVATAR.
    /// </summary>
    public void ShowStateInitMessage()
    {
        ETutorialStateId state = (ETutorialStateId)GetState();
        switch (state)
        {
            case ETutorialStateId.TSTATE_WEAPON_CHOICE:
                ShowMessage("IDS_TUTORIAL_TITLE", "IDS_TUTORIAL_CHOOSE_RIFLE");
                break;
            case ETutorialStateId.TSTATE_AMMO_SHOP_AMMO_BOUGHT:
                ShowMessage("IDS_TUTORIAL_TITLE", "IDS_TUTORIAL_BUY_BULLETS_COMPLETE");
                break;
            case ETutorialStateId.TSTATE_MAP_FIRST_TIME:
                ShowMessage("IDS_TUTORIAL_TITLE", "IDS_TUTORIAL_CITY_MAP_FIRST_SEEN");
                break;
            case ETutorialStateId.TSTATE_MAP_GO_HOME:
                ShowMessage("IDS_TUTORIAL_TITLE", "IDS_TUTORIAL_GO_HOME");
                break;
            case ETutorialStateId.TSTATE_HOME_PRESS_AVATAR:
                ShowMessage("IDS_TUTORIAL_TITLE", "IDS_TUTORIAL_CUSTOMIZE_AVATAR");
                break;
        }
    }

    /// <summary>
    /// Shows the reminder for the current state and covers more states than ShowStateInitMessage.
    /// It answers the hint command and the shop, network and avatar actions that the current step
    /// does not accept.
    /// </summary>
    public void ShowStateBaseMessage()
    {
        ETutorialStateId state = (ETutorialStateId)GetState();
        switch (state)
        {
            case ETutorialStateId.TSTATE_WEAPON_CHOICE:
                ShowMessage("IDS_TUTORIAL_TITLE", "IDS_TUTORIAL_CHOOSE_RIFLE");
                break;
            case ETutorialStateId.TSTATE_AMMO_SHOP:
            case ETutorialStateId.TSTATE_MAP_MISSION_TAKEN:
            case ETutorialStateId.TSTATE_WEAPON_SHOP_RIFLE_BOUGHT:
            case ETutorialStateId.TSTATE_MAP_RANDOM_INFORMANTS:
                // These four states share one once-only reminder. Repeated triggers in a row
                // therefore open a single dialog until another message or a hint resets
                // m_lastMessageId.
                ShowMessage("IDS_TUTORIAL_TITLE", "IDS_TUTORIAL_GO_BACK_TO_MAP", true);
                break;
            case ETutorialStateId.TSTATE_AMMO_SHOP_AMMO_BOUGHT:
                ShowMessage("IDS_TUTORIAL_TITLE", "IDS_TUTORIAL_BUY_BULLETS_COMPLETE");
                break;
            case ETutorialStateId.TSTATE_MAP_FIRST_TIME:
                ShowMessage("IDS_TUTORIAL_TITLE", "IDS_TUTORIAL_CITY_MAP_FIRST_SEEN");
                break;
            case ETutorialStateId.TSTATE_WEAPON_SHOP:
                ShowMessage("IDS_TUTORIAL_TITLE", "IDS_TUTORIAL_BUY_NEW_WEAPON");
                break;
            case ETutorialStateId.TSTATE_MAP_GO_HOME:
                ShowMessage("IDS_TUTORIAL_TITLE", "IDS_TUTORIAL_GO_HOME");
                break;
            case ETutorialStateId.TSTATE_HOME_PRESS_AVATAR:
                ShowMessage("IDS_TUTORIAL_TITLE", "IDS_TUTORIAL_CUSTOMIZE_AVATAR");
                break;
            case ETutorialStateId.TSTATE_HOME_PRESS_WEAPON:
                ShowMessage("IDS_TUTORIAL_TITLE", "IDS_TUTORIAL_PRESS_ON_WEAPON", true);
                break;
        }
    }
    #endregion

    #region Common functions
    public bool IsPlayerInTutorial()
    {
        // Reads the player's state directly; this is the same value GetState returns.
        int tutorial_state = DRADARIA_Player.GetInstance().GetTutorialState();
        // Any state below TSTATE_FINISHED, including TSTATE_LAST_WORDS, counts as in tutorial.
        return tutorial_state < (int)ETutorialStateId.TSTATE_FINISHED;
    }
    public void NextTutorialStep()
    {
        int step = DRADARIA_Player.GetInstance().GetTutorialState();
        // Asking to advance past the end asserts and leaves the stored state unchanged.
        if (step == (int)ETutorialStateId.TSTATE_FINISHED)
        {
            GlobalFunctions.ASSERT(false, "We finished tutorial already");
            return;
        }
        // The skips below test the already incremented step. For example, from the state just
        // before TSTATE_WEAPON_SHOP, a player with two or more earned weapons lands one state past
        // it.
        step = step + 1;

        // The UI unblock and completion event fire only when the step lands exactly on
        // TSTATE_FINISHED.
        if (step == (int)ETutorialStateId.TSTATE_FINISHED)
        {
            WindowApp.HandleTunnelCommand(GlobalCommands.CMD_UNBLOCK_UI, null, null, null);
            CGameAnalytics.logTutorialEvents(CGameAnalytics.ETutorialEvent.TUTORIAL_EVENT_COMPLETE_TUTORIAL); //Flurry
        }

        //If we have more than one default weapon, we pass through TSTATE_WEAPON_SHOP
        if (step == (int)ETutorialStateId.TSTATE_WEAPON_SHOP &&
            DRADARIA_Player.GetInstance().GetGameStats().GetWeaponsEarned() >= 2)
        {
            //Skip this one
            ++step;
        }

        //We never show it
        if (step == (int)ETutorialStateId.TSTATE_HOME_PRESS_AVATAR)
        {
            ++step;
        }

        // The state is stored before the message, so ShowStateInitMessage and ShowMessage's choice
        // of image both read the new state.
        DRADARIA_Player.GetInstance().SetTutorialState(step);
        ShowStateInitMessage();

        // Sent after the state change, so listeners that query this manager see the new state.
        WindowApp.HandleTunnelCommand(GlobalCommands.CMD_TUTORIAL_UPDATE, null, null, null);
    }

    public bool IsAutoStartMission()
    {
        // Only TSTATE_START_FIRST_MISSION starts a mission by itself; IsShowObjective returns
        // false in exactly this state.
        if (GetState() == (int)ETutorialStateId.TSTATE_START_FIRST_MISSION)            
        {
            return true;
        }
        return false;
    }
    #endregion

    #region Shop Tutorial
    /// <summary>
    /// Returns whether a shop tab is locked. In TSTATE_AMMO_SHOP only the ammo tab is open, in
    /// TSTATE_WEAPON_SHOP only the weapons tab is open, and every tab is open in all other states.
    /// </summary>
    public bool IsTabLocked(CShopWindow.ETab tab)
    {
        ETutorialStateId state = (ETutorialStateId)GetState();
        switch (state)
        {
            case ETutorialStateId.TSTATE_AMMO_SHOP:
                if ((CShopWindow.ETab)tab == CShopWindow.ETab.TAB_AMMO) return false;
                return true;
            case ETutorialStateId.TSTATE_AMMO_SHOP_AMMO_BOUGHT:
            case ETutorialStateId.TSTATE_MAP_FIRST_TIME:
            case ETutorialStateId.TSTATE_MAP_MISSION_TAKEN:
                return false;
            case ETutorialStateId.TSTATE_WEAPON_SHOP:
                if ((CShopWindow.ETab)tab == CShopWindow.ETab.TAB_WEAPONS ) return false;
                return true;
        }

        return false;
    }
    public bool IsShowShop()
    {
        ETutorialStateId state = (ETutorialStateId)GetState();
        switch (state)
        {
            case ETutorialStateId.TSTATE_AMMO_SHOP:
            case ETutorialStateId.TSTATE_AMMO_SHOP_AMMO_BOUGHT:
            case ETutorialStateId.TSTATE_WEAPON_SHOP:
            case ETutorialStateId.TSTATE_WEAPON_SHOP_RIFLE_BOUGHT:
                return true;
        }
        return false;
    }
    /// <summary>
    /// States not listed here fall back to the weapons tab, the same tab the weapon shop states
    /// return.
    /// </summary>
    public CShopWindow.ETab GetCurrentShopTab()
    {
        ETutorialStateId state = (ETutorialStateId)GetState();
        switch (state)
        {
            case ETutorialStateId.TSTATE_AMMO_SHOP:
            case ETutorialStateId.TSTATE_AMMO_SHOP_AMMO_BOUGHT:
            case ETutorialStateId.TSTATE_MAP_FIRST_TIME:
            case ETutorialStateId.TSTATE_MAP_MISSION_TAKEN:
                return CShopWindow.ETab.TAB_AMMO;

            case ETutorialStateId.TSTATE_WEAPON_SHOP:
            case ETutorialStateId.TSTATE_WEAPON_SHOP_RIFLE_BOUGHT:
                return CShopWindow.ETab.TAB_WEAPONS;
        }
        return CShopWindow.ETab.TAB_WEAPONS;
    }

    /// <summary>
    /// The shop cannot be closed while a required purchase is still pending; OnCommand's close
    /// handler shows a message in those states instead of advancing.
    /// </summary>
    public bool CanCloseShop()
    {
        ETutorialStateId state = (ETutorialStateId)GetState();
        switch (state)
        {
            case ETutorialStateId.TSTATE_AMMO_SHOP:
            case ETutorialStateId.TSTATE_WEAPON_SHOP:
                return false;
        }
        return true;
    }
    #endregion

    #region Home Tutorial
    /// <summary>
    /// The home screen is shown during the avatar, weapon press and weapon choice steps, the same
    /// states in which CanCloseNetwork refuses.
    /// </summary>
    public bool IsShowHome()
    {
        ETutorialStateId state = (ETutorialStateId)GetState();
        switch (state)
        {
            case ETutorialStateId.TSTATE_HOME_PRESS_AVATAR:
            case ETutorialStateId.TSTATE_HOME_PRESS_WEAPON:
            case ETutorialStateId.TSTATE_WEAPON_CHOICE:
                return true;
        }
        return false;
    }
    #endregion

    #region Preview Popup

    /// <summary>
    /// The network window cannot be closed during the home and weapon choice steps.
    /// </summary>
    public bool CanCloseNetwork()
    {
        ETutorialStateId state = (ETutorialStateId)GetState();
        switch (state)
        {
            case ETutorialStateId.TSTATE_HOME_PRESS_AVATAR:
            case ETutorialStateId.TSTATE_HOME_PRESS_WEAPON:
            case ETutorialStateId.TSTATE_WEAPON_CHOICE:
                return false;
        }
        return true;
    }

    #endregion

    #region Weapon Choice Popup

    public bool CanCloseWeaponChoice()
    {
        ETutorialStateId state = (ETutorialStateId)GetState();
        if (state == ETutorialStateId.TSTATE_WEAPON_CHOICE)
        {
            return false;
        }
        return true;
    }

    public bool CanChooseWeapon()
    {
        int tutorial_state = GetState();
        // Relies on enum order: every state from TSTATE_HOME_PRESS_WEAPON onward, TSTATE_FINISHED
        // included, allows a choice.
        if (tutorial_state < (int)ETutorialStateId.TSTATE_HOME_PRESS_WEAPON)
        {
            return false;
        }
        return true;
    }

    #endregion

    #region Map Tutorial
    public bool IsMenuBarBlocked()
    {
        // Gives the same result as IsPlayerInTutorial, so the menu bar stays blocked until
        // TSTATE_FINISHED.
        if (IsPlayerInTutorial() == true)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Every haunt and every camera is visible in every state; the arguments are not read.
    /// </summary>
    public bool IsHauntVisible(ref XString hauntName)
    {
        return true;
    }
    public bool IsCameraVisible(int cameraId)
    {
        return true;
    }

    public bool IsHomeVisible()
    {
        int tutorial_state = GetState();
        // Home stays hidden in every state up to and including TSTATE_MAP_MISSION_TAKEN, in enum
        // order.
        if ( tutorial_state <= (int)ETutorialStateId.TSTATE_MAP_MISSION_TAKEN)
        {
            return false;
        }
        return true;
    }
    public bool IsInstantInformantVisible(int infId)
    {
        int tutorial_state = GetState();
        // Instant informants stay hidden in all states before TSTATE_MAP_RANDOM_INFORMANTS; infId
        // is not read.
        if (tutorial_state < (int)ETutorialStateId.TSTATE_MAP_RANDOM_INFORMANTS)
        {
            return false;
        }
        return true;
    }
    public bool IsMissionInformantVisible(int infId)
    {
        return true;
    }

    public bool IsShopCloseBlink()
    {
        ETutorialStateId state = (ETutorialStateId)GetState();
        // The close button blinks in exactly the two states in which OnCommand advances the
        // tutorial when the shop is closed.
        if ((state == ETutorialStateId.TSTATE_AMMO_SHOP_AMMO_BOUGHT) ||
            (state == ETutorialStateId.TSTATE_WEAPON_SHOP_RIFLE_BOUGHT))
        {
            return true;
        }
        return false;
    }

    public bool IsNetworkCloseBlink()
    {
        ETutorialStateId state = (ETutorialStateId)GetState();
        // This check and IsWeaponChoiceCloseBlink both blink during TSTATE_MAP_RANDOM_INFORMANTS,
        // the state in which CMD_CLOSE_NETWORK advances the step.
        if (state == ETutorialStateId.TSTATE_MAP_RANDOM_INFORMANTS)
        {
            return true;
        }
        return false;
    }

    public bool IsWeaponChoiceCloseBlink()
    {
        ETutorialStateId state = (ETutorialStateId)GetState();
        if (state == ETutorialStateId.TSTATE_MAP_RANDOM_INFORMANTS)
        {
            return true;
        }
        return false;
    }

    public bool IsWeaponChoicePressBlink()
    {
        ETutorialStateId state = (ETutorialStateId)GetState();
        switch (state)
        {
            case ETutorialStateId.TSTATE_HOME_PRESS_WEAPON:
            case ETutorialStateId.TSTATE_WEAPON_CHOICE:
                return true;
        }
        return false;
    }

    public bool IsAvatarChoiceCloseBlink()
    {
        ETutorialStateId state = (ETutorialStateId)GetState();
        if (state == ETutorialStateId.TSTATE_HOME_PRESS_WEAPON)
        {
            return true;
        }
        return false;
    }

    public bool IsAvatarChoicePressBlink()
    {
        ETutorialStateId state = (ETutorialStateId)GetState();
        if (state == ETutorialStateId.TSTATE_HOME_PRESS_AVATAR)
        {
            return true;
        }
        return false;
    }

    public bool IsMissionInformantBlink(int infId)//only 1 mission
    {
        int tutorial_state = GetState();
        // infId is not read, so every mission informant blinks during TSTATE_MAP_FIRST_TIME.
        if (tutorial_state == (int)ETutorialStateId.TSTATE_MAP_FIRST_TIME)
        {
            return true;
        }
        return false;
    }
    public bool IsInstantInformantBlink(int infId)
    {
        int tutorial_state = GetState();
        // Needs both the random-informants state and the tutorial informant id; every other
        // informant stays still.
        if (tutorial_state == (int)ETutorialStateId.TSTATE_MAP_RANDOM_INFORMANTS && infId == TUTORIAL_INSTANT_INFORMANT_ID)
        {
            return true;
        }
        return false;
    }
    public bool IsCameraBlink(int cameraId)
    {
        int tutorial_state = GetState();
        // cameraId is not read, so all cameras blink while the state is TSTATE_MAP_MISSION_TAKEN.
        if (tutorial_state == (int)ETutorialStateId.TSTATE_MAP_MISSION_TAKEN)
        {
            return true;
        }
        return false;
    }
    public bool IsMapShopBlink()
    {
        return false; //we dont use shop anymore
    }
    public bool IsMapNetworkBlink()
    {
        int tutorial_state = GetState();
        if (tutorial_state == (int)ETutorialStateId.TSTATE_MAP_GO_HOME)
        {
            return true;
        }
        return false;
    }

    public bool IsAmmoBlink(int ammoId)
    {
        int tutorial_state = GetState();
        // ammoId is not read, so every ammo item blinks in TSTATE_AMMO_SHOP.
        if (tutorial_state == (int)ETutorialStateId.TSTATE_AMMO_SHOP)
        {
            return true;
        }
        return false;
    }
    public bool IsWeaponBlink(int wid)//mp5
    {
        ETutorialStateId state = (ETutorialStateId)GetState();
        // Only the tutorial weapon blinks, and only in TSTATE_WEAPON_SHOP; IsWeaponButtonBlink
        // applies the same test in TSTATE_WEAPON_CHOICE.
        if ((state == ETutorialStateId.TSTATE_WEAPON_SHOP) && TUTORIAL_WEAPON_BUY_WID == wid)
        {
            return true;
        }
        return false;
    }

    public bool IsWeaponButtonBlink(int wid)
    {
        ETutorialStateId state = (ETutorialStateId)GetState();
        if ((state == ETutorialStateId.TSTATE_WEAPON_CHOICE) && TUTORIAL_WEAPON_BUY_WID == wid)
        {
            return true;
        }
        return false;
    }

    public bool IsShowObjective()
    {
        if (GetState() == (int)ETutorialStateId.TSTATE_START_FIRST_MISSION)
        {
            return false;
        }
        return true;
    }

    public bool IsTutorialInstantInformant(int infId)
    {
        if (infId == TUTORIAL_INSTANT_INFORMANT_ID)
        {
            return true;
        }
        return false;
    }

    public int GetState()
    {
        // Nothing is cached here: every query reads the player's stored state, so it reflects the
        // latest SetTutorialState.
        return DRADARIA_Player.GetInstance().GetTutorialState();
    }

    public CTutorialManager()
    {
    }

    #endregion

    #region Event Handling
    public override void OnCommand(ref Event e)
    {
        uint cmd = e.m_cmd;

        // Network-open shares the shop-close branch. After its own messages, it also runs the shop
        // checks below, which act only in the four shop states.
        if (cmd == GlobalCommands.CMD_SHOP_CLOSE_CLICK || cmd == GlobalCommands.CMD_NETWORK_OPENED)
        {
            if (cmd == GlobalCommands.CMD_NETWORK_OPENED)
            {
                if (GetState() == (int)ETutorialStateId.TSTATE_HOME_PRESS_AVATAR)
                {
                    ShowStateInitMessage();
                }
                else if (GetState() == (int)ETutorialStateId.TSTATE_HOME_PRESS_WEAPON)
                {
                    ShowStateBaseMessage();
                }
            }

            // Closing the shop after the purchase advances the tutorial. Closing it earlier shows
            // the blocked-element message or the reminder, matching CanCloseShop returning false.
            if (GetState() == (int)ETutorialStateId.TSTATE_AMMO_SHOP_AMMO_BOUGHT)
            {
                NextTutorialStep();
            }
            else if (GetState() == (int)ETutorialStateId.TSTATE_WEAPON_SHOP_RIFLE_BOUGHT)
            {
                NextTutorialStep();
            }
            else if (GetState() == (int)ETutorialStateId.TSTATE_AMMO_SHOP)
            {
                ShowMessage("IDS_TUTORIAL_TITLE", "IDS_TUTORIAL_BUY_BULLETS_BLOCKED_ELEMENT");
            }
            else if (GetState() == (int)ETutorialStateId.TSTATE_WEAPON_SHOP)
            {
                ShowStateBaseMessage();
            }
            e.Clear();
        }
        else if (cmd == GlobalCommands.CMD_SHOP_BUY_CLICK)
        {
            // Only buying the tutorial weapon in TSTATE_WEAPON_SHOP advances. Like the hint
            // branch, this branch never calls e.Clear.
            if ((GetState() == (int)ETutorialStateId.TSTATE_WEAPON_SHOP) && (e.ParamsUint(0) == TUTORIAL_WEAPON_BUY_WID))
            {
                NextTutorialStep();
                return;
            }
        }
        else if (cmd == GlobalCommands.CMD_SHOP_PREV_STATE)
        {
            if (GetState() == (int)ETutorialStateId.TSTATE_AMMO_SHOP)
            {
                ShowMessage("IDS_TUTORIAL_TITLE", "IDS_TUTORIAL_BUY_BULLETS_BLOCKED_ELEMENT");
            }
            else if (GetState() == (int)ETutorialStateId.TSTATE_WEAPON_SHOP)
            {
                ShowStateBaseMessage();
            }
            e.Clear();
        }
        else if (cmd == GlobalCommands.CMD_HOME_PRESS_WEAPON)
        {
            if (GetState() == (int)ETutorialStateId.TSTATE_HOME_PRESS_WEAPON)
            {
                NextTutorialStep();
            }
            e.Clear();
        }
        else if (cmd == GlobalCommands.CMD_WEAPON_PICK)
        {
            if (GetState() == (int)ETutorialStateId.TSTATE_WEAPON_CHOICE)
            {
                NextTutorialStep();
            }
            e.Clear();
        }

        else if (cmd == GlobalCommands.CMD_WEAPON_UPGRADE_CLICK)
        {
            // In TSTATE_AMMO_SHOP an upgrade click is what advances the step.
            if (GetState() == (int)ETutorialStateId.TSTATE_AMMO_SHOP)
            {
                NextTutorialStep();
            }
            e.Clear();
        }
        else if (cmd == GlobalCommands.CMD_MAP_INFORMANT_PICK)
        {
            if (GetState() == (int)ETutorialStateId.TSTATE_MAP_FIRST_TIME)
            {
                NextTutorialStep();
            }
            e.Clear();
        }
        else if (cmd == GlobalCommands.CMD_NET_INFORMANT_CLICK)
        {
            if (GetState() == (int)ETutorialStateId.TSTATE_MAP_GO_HOME)
            {
                NextTutorialStep();
            }
            e.Clear();
        }
        else if (cmd == GlobalCommands.CMD_UPDATE_MAP)
        {
            // NextTutorialStep steps over TSTATE_HOME_PRESS_AVATAR, so this branch acts only when
            // the stored state already holds that value.
            if (GetState() == (int)ETutorialStateId.TSTATE_HOME_PRESS_AVATAR)
            {
                NextTutorialStep();
            }
            e.Clear();
        }
        else if (cmd == GlobalCommands.CMD_ASSASSINATION_START)
        {
            // Starting an assassination advances the tutorial from either the first-mission state
            // or the mission-taken state.
            if (GetState() == (int)ETutorialStateId.TSTATE_START_FIRST_MISSION)
            {
                NextTutorialStep();
            }
            else if (GetState() == (int)ETutorialStateId.TSTATE_MAP_MISSION_TAKEN)
            {
                NextTutorialStep();
            }
            e.Clear();
        }
        else if (cmd == GlobalCommands.CMD_CLOSE_NETWORK)
        {
            if (GetState() == (int)ETutorialStateId.TSTATE_MAP_RANDOM_INFORMANTS)
            {
                NextTutorialStep();
            }
            e.Clear();
        }
        else if (cmd == GlobalCommands.CMD_WEAPON_CHOICE_OPENED)
        {
            if (GetState() == (int)ETutorialStateId.TSTATE_WEAPON_CHOICE)
            {
                ShowMessage("IDS_TUTORIAL_TITLE", "IDS_TUTORIAL_CHOOSE_RIFLE");
            }
            e.Clear();
        }
        else if (cmd == GlobalCommands.CMD_SHOP_OPENED)
        {
            if (GetState() == (int)ETutorialStateId.TSTATE_AMMO_SHOP)
            {
                ShowMessage("IDS_TUTORIAL_TITLE", "IDS_TUTORIAL_BUY_BULLETS");
            }
            else if (GetState() == (int)ETutorialStateId.TSTATE_WEAPON_SHOP)
            {
                ShowStateBaseMessage();
            }
            e.Clear();
        }
        else if (cmd == GlobalCommands.CMD_AVATAR_PICK)
        {
            if (GetState() == (int)ETutorialStateId.TSTATE_HOME_PRESS_WEAPON)
            {
                ShowStateBaseMessage();
            }
            e.Clear();
        }
        else if (cmd == GlobalCommands.CMD_MAP_SHOWN)
        {
            if (GetState() == (int)ETutorialStateId.TSTATE_MAP_RANDOM_INFORMANTS)
            {
                ShowMessage("IDS_TUTORIAL_TITLE", "IDS_TUTORIAL_MAP_RANDOM_INFORMANTS", true);
            }
            else if (GetState() == (int)ETutorialStateId.TSTATE_LAST_WORDS)
            {
                ShowMessage("IDS_TUTORIAL_TITLE", "IDS_TUTORIAL_FINISH", true);
                // Shows the finish text first, then steps to TSTATE_FINISHED, which unblocks the UI.
                NextTutorialStep();
            }
            e.Clear();
        }
        else if (cmd == GlobalCommands.CMD_TUTORIAL_SHOW_HINT)
        {
            // Clearing the last id lets once-only reminders show again when the player asks for a
            // hint.
            m_lastMessageId = null;
            ShowStateBaseMessage();
        }
    }

    public override void Update()
    {
        int state = GetState();
    }
    #endregion

    #region Helper
    /// <summary>
    /// Opens a modal dialog with the resolved title and message texts and a single OK button.
    /// </summary>
    private void ShowMessage(string titleId, string messageId, bool once = false)
    {
        // With once set, a message is skipped only when it equals the last one shown. For example,
        // GO_BACK_TO_MAP twice in a row opens one dialog, but any other message in between lets it
        // show again.
        if (once && m_lastMessageId == messageId)
        {
            return;
        }
        // This is updated even for calls without once, so any message resets the suppression.
        m_lastMessageId = messageId;
        string txt = Window.ResString(titleId);
        XString messageTxt = Window.ResString(messageId);

        CDialogWindow dialog = new CDialogWindow(true);
        // The tutorial image is added only in states before TSTATE_HOME_PRESS_AVATAR, in enum
        // order.
        if (GetState() < (int)ETutorialStateId.TSTATE_HOME_PRESS_AVATAR)
        {
            dialog.SetExtraImageFromImageID("IDB_DIALOG_TUTORIAL");
        }
        dialog.SetTitleText((new XString(txt)));
        dialog.SetMessageText(messageTxt, null);
        dialog.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE);
        // Each call adds a new modal; no earlier dialog is closed or checked here.
        App.GameLayer().AddModal(dialog);
    }
    #endregion
}
