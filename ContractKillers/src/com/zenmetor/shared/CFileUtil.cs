using System.IO;

namespace com.zenmetor.shared
{
    /// <summary>
    /// Whole-file reads and writes in the application's store (see ICFileMgr for the paths). The
    /// calls answer false on any failure instead of throwing.
    /// </summary>
    public class CFileUtil
    {
        public static void GetApplicationDataPathForFile(out string path, string fileName)
        {
            ICFileMgr mgr = ICFileMgr.GetInstance();
            path = mgr.GetApplicationDataPath() + mgr.GetPathSeparator() + fileName;
        }

        private static string InSubDir(string fileName, string subDir)
        {
            return string.IsNullOrEmpty(subDir) ? fileName : subDir + ICFileMgr.GetInstance().GetPathSeparator() + fileName;
        }

        /// <summary>
        /// Reads the start of the file into data, at most size bytes; a shorter file leaves the rest
        /// of data as it was. False if there is no such file.
        /// </summary>
        public static bool ReadFile(string path, byte[] data, uint size)
        {
            try
            {
                ICFile file = ICFileMgr.GetInstance().Open(path, ICFile.modeRead);
                if (file == null)
                    return false;
                file.Read(data, size);
                ICFileMgr.GetInstance().Close(file);
                return true;
            }
            catch (System.Exception e) when (e is IOException || e is System.IO.IsolatedStorage.IsolatedStorageException)
            {
                return false;
            }
        }

        /// <summary>
        /// Replaces the file with the first size bytes of data. The directory must exist.
        /// </summary>
        public static bool WriteFile(string path, byte[] data, uint size)
        {
            try
            {
                ICFile file = ICFileMgr.GetInstance().Open(path, ICFile.modeWrite);
                file.Write(data, size);
                ICFileMgr.GetInstance().Close(file);
                return true;
            }
            catch (System.Exception e) when (e is IOException || e is System.IO.IsolatedStorage.IsolatedStorageException)
            {
                return false;
            }
        }

        public static bool ReadApplicationDataFile(string fileName, byte[] data, uint size)
        {
            return ReadFile(fileName, data, size);
        }

        public static bool WriteApplicationDataFile(string fileName, byte[] data, uint size)
        {
            return WriteFile(fileName, data, size);
        }

        /// <summary>
        /// Writes a temporary file first and puts it in place only when it is complete, so a
        /// failed write leaves the old file whole.
        /// </summary>
        public static bool SafeWriteApplicationDataFile(string fileName, byte[] data, uint size)
        {
            string tmp = fileName + ".tmp";
            if (!WriteFile(tmp, data, size))
                return false;
            ICFileMgr mgr = ICFileMgr.GetInstance();
            mgr.Delete(fileName);
            return mgr.Move(tmp, fileName);
        }

        /// <summary>
        /// subDir may be null: then the file is at the top of the store.
        /// </summary>
        public static bool ReadApplicationDataFile(string fileName, byte[] data, uint size, string subDir)
        {
            return ReadFile(InSubDir(fileName, subDir), data, size);
        }

        public static bool WriteApplicationDataFile(string fileName, byte[] data, uint size, string subDir)
        {
            return WriteFile(InSubDir(fileName, subDir), data, size);
        }

        /// <summary>
        /// 0 if there is no such file.
        /// </summary>
        public static uint GetFilesize(string subDir, string fileName)
        {
            return ICFileMgr.GetInstance().Size(InSubDir(fileName, subDir));
        }
    }
}
