/// <summary>
/// Kind of the open sign-in dialog (App.m_CurrGServeDialogType holds the network's
/// eSocialNetworkType number, -1 for none).
/// </summary>
public static class CNGSDialog_Mango
{
    public enum DIALOG_TYPE
    {
        DLG_SN_XBOXLIVE_LOGIN = 6   // eSocialNetworkType.SOCIAL_NETWORK_XBOXLIVE
    }
}
