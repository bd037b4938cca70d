namespace com.zenmetor.shared
{
    /// <summary>
    /// The framework's hash table: CHash_gServe's table with typed look-ups.
    /// </summary>
    public class CHash : CHash_gServe
    {
        public CHash() { }

        public CHash(int tableSize) : base(tableSize) { }

        /// <summary>
        /// Finds the newest entry with the key; data is set only when it is found and holds a T.
        /// </summary>
        public bool Find<T>(uint key, ref T data)
        {
            object o = null;
            if (base.Find(key, ref o) && o is T t)
            {
                data = t;
                return true;
            }
            return false;
        }

        public bool Find<T>(string name, ref T data)
        {
            return Find(Hash(name), ref data);
        }
    }

    /// <summary>
    /// out-style Find on CHash (C# cannot overload on ref against out). data is default when not found.
    /// </summary>
    public static class CHashExtensions
    {
        public static bool Find<T>(this CHash hash, uint key, out T data)
        {
            data = default(T);
            return hash.Find(key, ref data);
        }

        public static bool Find<T>(this CHash hash, string name, out T data)
        {
            data = default(T);
            return hash.Find(name, ref data);
        }
    }
}
