using System.IO;
using System.IO.IsolatedStorage;

namespace com.zenmetor.shared
{
    /// <summary>
    /// Files of the application's isolated store (on Linux under $XDG_DATA_HOME). Paths are relative
    /// to the store: GetApplicationDataPath() is "", '\' counts as '/', and leading separators are
    /// dropped, so "/dir/file" and "dir\file" name the same file.
    /// </summary>
    public class ICFileMgr
    {
        private static ICFileMgr s_instance;

        private IsolatedStorageFile m_store = IsolatedStorageFile.GetUserStoreForApplication();

        public static ICFileMgr GetInstance()
        {
            if (s_instance == null)
                s_instance = new ICFileMgr();
            return s_instance;
        }

        internal static string StorePath(string path)
        {
            return path.Replace('\\', '/').TrimStart('/');
        }

        public string GetApplicationDataPath() { return ""; }

        public string GetPathSeparator() { return "/"; }

        /// <summary>
        /// True for an existing file or directory; the store's root always exists.
        /// </summary>
        public bool Exists(string path)
        {
            string p = StorePath(path);
            return p.Length == 0 || m_store.FileExists(p) || m_store.DirectoryExists(p);
        }

        public bool ExistsDir(string path)
        {
            string p = StorePath(path);
            return p.Length == 0 || m_store.DirectoryExists(p);
        }

        /// <summary>
        /// Makes the directory and any missing parents; true if it exists afterwards.
        /// </summary>
        public bool MkDir(string path)
        {
            string p = StorePath(path);
            if (p.Length == 0)
                return true;
            m_store.CreateDirectory(p);
            return m_store.DirectoryExists(p);
        }

        /// <summary>
        /// Deletes the directory with everything in it; false if there is no such directory.
        /// </summary>
        public bool RmDir(string path)
        {
            string p = StorePath(path);
            if (p.Length == 0 || !m_store.DirectoryExists(p))
                return false;
            foreach (string f in m_store.GetFileNames(p + "/*"))
                m_store.DeleteFile(p + "/" + f);
            foreach (string d in m_store.GetDirectoryNames(p + "/*"))
                RmDir(p + "/" + d);
            m_store.DeleteDirectory(p);
            return true;
        }

        /// <summary>
        /// Deletes the file; false if there is none.
        /// </summary>
        public bool Delete(string path)
        {
            string p = StorePath(path);
            if (!m_store.FileExists(p))
                return false;
            m_store.DeleteFile(p);
            return true;
        }

        /// <summary>
        /// Renames a file; the new name must be free.
        /// </summary>
        internal bool Move(string from, string to)
        {
            m_store.MoveFile(StorePath(from), StorePath(to));
            return true;
        }

        /// <summary>
        /// The file's size in bytes, 0 if there is no such file.
        /// </summary>
        public uint Size(string path)
        {
            string p = StorePath(path);
            if (!m_store.FileExists(p))
                return 0;
            using (Stream s = m_store.OpenFile(p, FileMode.Open, FileAccess.Read))
                return (uint)s.Length;
        }

        /// <summary>
        /// modeRead opens an existing file (null if there is none); modeWrite creates or empties it.
        /// </summary>
        public ICFile Open(string path, int mode)
        {
            string p = StorePath(path);
            if (mode == ICFile.modeWrite)
                return new ICFile(m_store.OpenFile(p, FileMode.Create, FileAccess.Write));
            if (!m_store.FileExists(p))
                return null;
            return new ICFile(m_store.OpenFile(p, FileMode.Open, FileAccess.Read));
        }

        public void Close(ICFile file)
        {
            if (file != null)
                file.Close();
        }
    }
}
