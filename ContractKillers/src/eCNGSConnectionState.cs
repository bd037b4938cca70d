/// <summary>
/// Connection progress: idle (0), connecting, complete, failed or cancelled (4).
/// </summary>
public enum eCNGSConnectionState : int
{
    CNGS_CONNECTION_IDLE,
    CNGS_CONNECTION_CONNECTING,
    CNGS_CONNECTION_COMPLETE,
    CNGS_CONNECTION_FAIL,
    CNSG_CONNECTION_CANCEL
}
