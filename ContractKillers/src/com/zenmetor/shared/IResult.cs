namespace com.zenmetor.shared
{
    /// <summary>
    /// Interrupt values a dialog or menu ends with; parents test 1 for accepted and 2 for canceled.
    /// </summary>
    public static class IResult
    {
        public const int ACCEPTED = 1;
        public const int CANCELED = 2;
    }
}
