namespace com.zenmetor.shared
{
    /// <summary>
    /// Resource ids are keyed by the same hash as CStringToKey.
    /// </summary>
    public static class CBigFile
    {
        public static uint Hash(string id) { return CStringToKey.Call(id); }
    }
}
