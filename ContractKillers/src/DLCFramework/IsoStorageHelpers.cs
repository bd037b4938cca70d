using System.Linq;
using System.IO.IsolatedStorage;
using System.IO;
namespace DLCFramework
{
    /// <summary>
    /// Encapsulates all the helper methods for working with isolated storage.
    /// </summary>
    public class IsoStorageHelpers
    {
        /// <summary>
        /// A single application store, obtained once in the static constructor and shared by every
        /// helper.
        /// </summary>
        public static IsolatedStorageFile IsoStore { get; private set; }

        /// <summary>
        /// Static constructor.
        /// </summary>
        static IsoStorageHelpers()
        {
            IsoStore = IsolatedStorageFile.GetUserStoreForApplication();
        }


        /// <summary>
        /// Ensures a directory exists in isolated storage.
        /// </summary>
        /// <param name="directory_path">Path to directory to ensure existance one.</param>
        public static void EnsureDirectoryExists(string directory_path)
        {
            // Creates the directory only when it is absent, so calling this repeatedly is
            // harmless.
            if (!IsoStore.DirectoryExists(directory_path))
            {
                IsoStore.CreateDirectory(directory_path);
            }
        }

        /// <summary>
        /// Safely delete a file from isolated storage.
        /// </summary>
        /// <param name="file_path">File path to delete.</param>
        public static void SafeDeleteFile(string file_path)
        {
            // A missing file is a no-op instead of an exception.
            if (IsoStore.FileExists(file_path))
            {
                IsoStore.DeleteFile(file_path);
            }
        }


        /// <summary>
        /// Post-order (LRN) directory (and files within) recursive delete
        /// of the passed in folder path.
        /// </summary>
        /// <param name="folder_path">
        /// Folder path to recursively delete.
        /// </param>
        public static void RecursiveDeleteFolder(string folder_path)
        {
            // Contents are deleted before the directory itself, because isolated storage will not
            // delete a non-empty directory. A missing folder does nothing.
            if (IsoStore.DirectoryExists(folder_path))
            {
                // Do the recursive LR calls
                string[] dirs = IsoStore.GetDirectoryNames(Path.Combine(folder_path, "*"));
                foreach (string dir in dirs)
                {
                    // Returned names carry no parent path, so each one is joined to folder_path.
                    RecursiveDeleteFolder(Path.Combine(folder_path, dir));
                }
                // Do the N call (delete "this")
                string[] files = IsoStore.GetFileNames(Path.Combine(folder_path, "*"));
                foreach (string file in files)
                {
                    IsoStore.DeleteFile(Path.Combine(folder_path, file));
                }
                IsoStore.DeleteDirectory(folder_path);
            }
        }

        /// <summary>
        /// Writes a string to isolated storage
        /// </summary>
        /// <param name="iso_filename">Filename to write out in isolated storage</param>
        /// <param name="content">Content to write to file in isolated storage</param>
        public static void WriteStringToIsoFile(string iso_filename, string content)
        {
            // FileMode.Create truncates an existing file. WriteLine adds a line terminator after
            // the content.
            using (IsolatedStorageFileStream isolatedStorageStream = IsoStore.OpenFile(iso_filename, FileMode.Create, FileAccess.ReadWrite))
            {
                using (var streamWriter = new StreamWriter(isolatedStorageStream))
                {
                    streamWriter.WriteLine(content);
                }
            }
        }
    }
}
