namespace com.zenmetor.shared
{
    /// <summary>
    /// Settings of one transport request: the time the whole request may take and the time to
    /// connect, in milliseconds.
    /// </summary>
    public class SwpDeviceInfo
    {
        public uint timeoutMS;
        public uint connectTimeoutMS;

        public SwpDeviceInfo()
        {
        }
    }
}
