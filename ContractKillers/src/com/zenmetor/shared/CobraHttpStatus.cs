namespace com.zenmetor.shared
{
    /// <summary>
    /// The transport states under the names the message queue compares with GetStatus; each has
    /// the value of its EIoStatus.
    /// </summary>
    public enum CobraHttpStatus
    {
        COBRAHTTP_STATUS_READY_WITH_RESPONSE = (int)EIoStatus.IO_STATUS_DONE,
    }
}
