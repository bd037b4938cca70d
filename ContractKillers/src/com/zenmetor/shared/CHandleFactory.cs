namespace com.zenmetor.shared
{
    /// <summary>
    /// Makes the uint keys that name listeners and other handles from their names.
    /// </summary>
    public static class CHandleFactory
    {
        /// <summary>
        /// FNV-1a hash of the name's UTF-16 code units: the same name gives the same key in every run.
        /// </summary>
        public static uint CreateHashKey(string name)
        {
            uint hash = 2166136261u;
            for (int i = 0; i < name.Length; i++)
            {
                hash ^= name[i];
                hash *= 16777619u;
            }
            return hash;
        }
    }
}
