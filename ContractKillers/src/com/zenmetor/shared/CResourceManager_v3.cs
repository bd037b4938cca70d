namespace com.zenmetor.shared
{
    /// <summary>
    /// The resource manager the game uses. Besides loading resources it answers where a file
    /// resource lives, so images, fonts and sounds can be loaded by path through a ContentManager.
    /// </summary>
    public class CResourceManager_v3 : CResourceManager
    {
        public CResourceManager_v3()
        {
        }

        /// <summary>
        /// Gives the path (relative to Content/) a "file" or "sound" entry names for the id, or
        /// null. Returns whether the id has one.
        /// </summary>
        public bool SearchDatabaseRegistryForStreamValue(string id, out string value)
        {
            Entry entry;
            if (m_entries.TryGetValue(id, out entry) && (entry.m_kind == "file" || entry.m_kind == "sound"))
            {
                value = entry.m_value;
                return true;
            }
            value = null;
            return false;
        }
    }
}
