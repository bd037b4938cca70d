namespace com.zenmetor.shared
{
    /// <summary>
    /// Logical key codes. ACTION is the select key; a dialog preselects its item with this key
    /// (1, the first answer of a YesNoDialog).
    /// </summary>
    public enum Key
    {
        ACTION = 1,
    }
}
