/*
 * Steps of the login flow, each started through Excute and told of results through OnEvent. A step
 * moves the flow on only by calling NextStep on CNGSLoginFlow. Events that show a dialog or return
 * early leave the flow on that step. Some steps pass straight through, and one ends in a dialog
 * without advancing.
 */
using System;
using com.zenmetor.shared;

////////////////////////////////////////////////////

public class VersionCheckStep : CNGSLoginStep_CheckVersion
{
    /// <summary>
    /// An invalid version shows the forced update dialog and does not advance, and success
    /// advances. Any other event advances only when the Xbox Live identity is empty; otherwise the
    /// connection error dialog is shown.
    /// </summary>
    public override void OnEvent(eLoginFlowEvent e, string processString)
    {
        if (e == eLoginFlowEvent.LFW_VersionInvalid)
        {
            WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_GServeShowForcedUpdateDialog, null, null, null);
        }
        else if (e == eLoginFlowEvent.LFW_VersionSuccess)
        {
            CNGSLoginFlow.GetInstance().NextStep();
        }
        else
        {
            CNGSLocalUser lu = CNGS.GetInstance().GetLocalUser();
            // only need to check social network connectivity, since we are assuming game is 100% playable offline
            if (((CStrChar)lu.GetSocialNetworkIdentity((int)SocialNetworkType.SNT_XBOXLIVE)).GetLength() > 0)
            {
                App.GServeHandler().ShowSocialNetworkConnectionErrorDialog();                
            }
            else
            {
                // continue in offline mode
                CNGSLoginFlow.GetInstance().NextStep();
            }            
        }
    }
}

////////////////////////////////////////////////////

public class XboxLiveLoginStep : CNGSLoginStep_SocialNetwork
{
    public XboxLiveLoginStep() : base((int)SocialNetworkType.SNT_XBOXLIVE) {}

    //NOTE: Added override here because Mango is hitting the 'Excute' call too early for this step (Account confliced kicks back, but then Mango goes
    //into its Excute() because I believe its already 'Login()'ed.
    public override void Prepare()
    {
        // Marks Xbox Live as the current network, so the type check on Cancel and Success matches
        // this step.
        CNGSLoginFlow.GetInstance().SetCurrentSnType((int)SocialNetworkType.SNT_XBOXLIVE);
        Excute();
    }

    public override void OnEvent(eLoginFlowEvent e, String processString)
    {
        // reset Dialog tracking immediately!
        App.Instance().m_CurrGServeDialogType = -1;

        if (e == eLoginFlowEvent.LFW_NetworkConnectionError || e == eLoginFlowEvent.LFW_ServeConnectionError)
        {
            App.GServeHandler().ShowSocialNetworkConnectionErrorDialog();
            return;
        }
        // A session-invalid or primary-user-changed event returns without advancing, leaving the
        // flow on this step.
        if (e == eLoginFlowEvent.LFW_SessionInvalid)
        {
            return;
        }
        else if (e == eLoginFlowEvent.LFW_AccountConflict)
        {
            App.GServeHandler().ShowSocialNetworkAccountsConflictDialogs();
        }
        else if (e == eLoginFlowEvent.LFW_PrimaryUserChanged)
        {
            return;
        }
        else if (e == eLoginFlowEvent.LFW_Fail)
        {
            // The failed network is logged out before the error dialog is shown, and the flow does
            // not advance.
            CNGS.GetInstance().GetLocalUser().Logout(m_snType);
            App.GServeHandler().ShowSocialNetworkConnectionErrorDialog();
        }
        else if (e == eLoginFlowEvent.LFW_Cancel ||
                 e == eLoginFlowEvent.LFW_Success)
        {
            // Cancel advances just like Success, so declining the login does not block the flow;
            // both are ignored while another network is current.
            if (CNGSLoginFlow.GetInstance().GetCurrentSnType() == m_snType)
            {
                CNGSLoginFlow.GetInstance().NextStep();
            }
        }
    }

    public override void Excute()
    {
        // An already authenticated user skips the login.
        if (CNGS.GetInstance().GetLocalUser().isAuthenticated(m_snType))
        {
            CNGSLoginFlow.GetInstance().NextStep();
        }
        else
        {
            // Records the open dialog type; OnEvent clears it as soon as any event arrives.
            App.Instance().m_CurrGServeDialogType = (int)CNGSDialog_Mango.DIALOG_TYPE.DLG_SN_XBOXLIVE_LOGIN;
            CNGS.GetInstance().GetLocalUser().Login(m_snType); // This goes into the NGS callback "LFA_XBOXLIVE"
        }
    }
}

////////////////////////////////////////////////////

public class LoadFriendsListStep : CNGSLoginStep_LoadFriendsList
{
    public LoadFriendsListStep(int snType) : base(snType) {}
    public override void OnEvent(eLoginFlowEvent e, String processString)
    {
        // Connection errors show a dialog without advancing, and events other than these and
        // success are ignored.
        if (e == eLoginFlowEvent.LFW_NetworkConnectionError || e == eLoginFlowEvent.LFW_ServeConnectionError)
        {
            App.GServeHandler().ShowSocialNetworkConnectionErrorDialog();
        }
        else if (e == eLoginFlowEvent.LFW_Success)
        {
            // Account Linked If Imported Friends!
            if (this.m_snType == (int)SocialNetworkType.SNT_FACEBOOK)
            {
                CGameAnalytics.logGservFbImported();
            }
            else if (this.m_snType == (int)SocialNetworkType.SNT_GAMECENTER)
            {
                CGameAnalytics.logGservGcImported();
            }
            // Every success advances, whatever the network type.
            CNGSLoginFlow.GetInstance().NextStep();
        }
    }
}

////////////////////////////////////////////////////

public class LoadPrivateGameDataStep : CNGSLoginStep
{
    public override void Excute()
    {
        // There is nothing to load here, so the step advances at once.
        CNGSLoginFlow.GetInstance().NextStep();
    }

    public override void OnEvent(eLoginFlowEvent e, String processString) { }
}

////////////////////////////////////////////////////

public class LoadGameDataStep : CNGSLoginStep
{
    public override void Excute()
    {
        CVector<int> regCollections = new CVector<int>();
        CProfileManager profileManager = App.ProfileManager();
        // Collects the ids of every registered collection, so all of them are loaded in one call.
        profileManager.getAllRegisteredCollections(regCollections);

        //now load game data
        if (!profileManager.load(regCollections))
        {
            // need to switch straight to ready - nothing is coming back when isAvailable is false.
            App.Instance().m_gameLoaded = (int)CNGS_Mango.LOADING_ID.READY; // ready
            // When load returns false, the game is marked ready and the flow advances now; when it
            // returns true, the step waits for a success event.
            CNGSLoginFlow.GetInstance().NextStep();
        }
    }

    public override void OnEvent(eLoginFlowEvent e, String processString)
    {
        if (e == eLoginFlowEvent.LFW_Success)
        {
            CNGSLoginFlow.GetInstance().NextStep();
        }
        else if (e == eLoginFlowEvent.LFW_NetworkConnectionError || e == eLoginFlowEvent.LFW_ServeConnectionError)
        {
            // Any open login flow dialog is closed and cleared before the error dialog is shown,
            // and the step does not advance.
            if (App.Instance().m_CurrLoginFlowDialog != null)
            {
                App.Instance().m_CurrLoginFlowDialog.Close();
                App.Instance().m_CurrLoginFlowDialog = null;
            }

            App.GServeHandler().ShowSocialNetworkConnectionErrorDialog();
        }
    }
}

////////////////////////////////////////////////////

public class InitIncentiveOffersStep : CNGSLoginStep
{
    public override void Excute()
    {
        // If offers are not yet initialized, initialization is started, and OnEvent advances on
        // the next event.
        if (COfferManager.GetInstance().isInitialized())
        {
            CNGSLoginFlow.GetInstance().NextStep();
        }
        else
        {
            COfferManager.GetInstance().initializeZenmetorOffers();
        }
    }

    public override void OnEvent(eLoginFlowEvent e, String processString)
    {
        // Every event advances, failures included, so a failed offer setup still moves the flow
        // on.
        CNGSLoginFlow.GetInstance().NextStep();
    }
}

////////////////////////////////////////////////////

public class DeviceOnlineCheckStep : CNGSLoginStep
{
    public override void Excute()
    {
        // Advances at once without checking anything.
        CNGSLoginFlow.GetInstance().NextStep();
    }

    public override void OnEvent(eLoginFlowEvent e, string processString)
    {
    }
}

////////////////////////////////////////////////////

public class GameReloadStep : CNGSLoginStep
{
    /// <summary>
    /// Shows the primary user changed dialog, and this step never calls NextStep.
    /// </summary>
    public override void Excute()
    {
        // the game will need to reload since the local player has changed.
        App.GServeHandler().ShowSocialNetworkPrimaryUserChanged();
    }

    public override void OnEvent(eLoginFlowEvent e, string processString)
    {
    }
}

////////////////////////////////////////////////////

public class CheckOverrideDataStep : CNGSLoginStep
{
    public CheckOverrideDataStep()
    {
        this.m_class = CNGSLoginStep.ClassId_CNGSLoginStep_CheckOverrideData;
    }

    public override void Excute()
    {
        // Without a network the override check is skipped and the flow advances.
        if (!App.Instance().m_NetworkCheck.IsAvailable())
        {
            CNGSLoginFlow.GetInstance().NextStep();
            return;
        }
        App.OverrideManager().checkUpdates();
    }

    public override void OnEvent(eLoginFlowEvent @event, string processString)
    {
        // Both branches advance, so a failed override check does not stop login.
        if (@event == eLoginFlowEvent.LFW_Success)
        {
            CNGSLoginFlow.GetInstance().NextStep();
        }
        else
        {
            CNGSLoginFlow.GetInstance().NextStep();
        }
    }
}
