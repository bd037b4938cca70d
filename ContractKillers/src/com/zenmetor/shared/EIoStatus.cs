namespace com.zenmetor.shared
{
    /// <summary>
    /// State of a CHttpTransport: idle, a request in flight, or its answer ready to read.
    /// </summary>
    public enum EIoStatus
    {
        IO_STATUS_IDLE = 0,
        IO_STATUS_BUSY = 1,
        IO_STATUS_DONE = 2,
    }
}
