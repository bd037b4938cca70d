using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using Microsoft.Xna.Framework;

namespace DLCFramework
{
    /// <summary>
    /// Microsoft XNA Framework component for downloading DLC files. This component should be included as a component on
    /// your top-level XNA Game class. Add the FileDownloadManager to the game as a component using code similar to:
    ///     this.Components.Add(new FileDownloadManager(this));
    ///     
    /// The following events are available on the FileDownloadManager instance (FileDownloadManager.Instance):
    /// 
    ///     event Action<FileDownloadWorkItem> FileDownloadStarted; - called when a file download begins
    /// 
    ///     event Action<FileDownloadWorkItem> FileVerifyStarted; - called when verification of a file begins
    /// 
    ///     event Action<FileDownloadWorkItem> FileUnzipStarted; - called when unzipping of a file begins
    /// 
    ///     event Action<FileDownloadWorkItem> FileDownloadProgressUpdated; - periodically called as the file is downloaded
    /// 
    ///     event Action<FileDownloadWorkItem> FileDownloadCompleted; - called when the file download is completed
    /// 
    ///     event Action<FileDownloadWorkItem, Exception> FileDownloadErrored; - called on an error
    /// 
    /// These events contain a work item parameter that identifies which file is being processed when the event is fired.
    /// 
    /// From a workflow perspective, you call this class's EnsureOneOfTheseUrisHasBeenDownloaded repeatedly. This will check the
    /// phone for the existence of the target file, and if it doesn't exist, it will queue a download. You'll
    /// then wait for any of the events listed above to be raised, giving you a chance to update a progress status in a UI.
    /// </summary>
    public class FileDownloadManager : Microsoft.Xna.Framework.GameComponent
    {
        /// <summary>
        /// Set by the latest constructor, so creating a second manager replaces the shared
        /// instance.
        /// </summary>
        public static FileDownloadManager Instance { get; private set; }
        public event Action<FileDownloadWorkItem> FileDownloadStarted;
        public event Action<FileDownloadWorkItem> FileVerifyStarted;
        public event Action<FileDownloadWorkItem> FileUnzipStarted;
        public event Action<FileDownloadWorkItem> FileDownloadCompleted;
        public event Action<FileDownloadWorkItem> FileDownloadProgressUpdated;
        public event Action<FileDownloadWorkItem, Exception> FileDownloadErrored;
        public bool DbgFailNextDownloadVerification = false;
        public Exception LastError = null;
        public static string GetCompletionMarkerFilename(string base_filename)
        {
            return base_filename + ".CompletionMarkerFile";
        }

        public List<FileDownloadWorkItem> DbgActiveDownloads
        {
            // Reads through Instance rather than this, so it reports the latest manager's list.
            get { return Instance.PendingDownloads.Where((fdwi) => fdwi.IsInActiveDownloadState()).ToList(); }
        }

        public List<FileDownloadWorkItem> PendingDownloads = new List<FileDownloadWorkItem>();

        public FileDownloadManager(Game game)
            : base(game)
        {
            FileDownloadManager.Instance = this;
        }


        /// <summary>
        /// Runs at most one download at a time; a queued item starts only once no other item is
        /// active.
        /// </summary>
        public override void  Update(GameTime gameTime)
        {
            // just return if there is a current in-progress download
            foreach (var fileDownload in this.PendingDownloads)
            {
                if (fileDownload.IsInActiveDownloadState())
                {
                    return;
                }
            }

            // no in-progress download, pickup the next pending one and initiate it
            foreach (var fileDownload in this.PendingDownloads)
            {
                // Items in NotStarted wait here until a later request without user permission
                // promotes them.
                if (fileDownload.CurrentState == FileDownloadWorkItem.State.NotStartedWithUserPermission)
                {
                    this.InitiateDownload(fileDownload);
                    break;
                }
            }
        }


        private void InitiateDownload(FileDownloadWorkItem fdwi)
        {
            // Work-item callbacks can fire off the game thread, so each one is marshalled to the
            // UI thread before touching events or PendingDownloads.
            fdwi.DownloadCompleted += () => Utility.PerformActionOnUIThread(() =>
            {
                if (this.FileDownloadCompleted != null)
                {
                    this.FileDownloadCompleted(fdwi);
                }
                this.PendingDownloads.Remove(fdwi);
            });

            fdwi.ProgressUpdated += () => Utility.PerformActionOnUIThread(() =>
            {
                if (this.FileDownloadProgressUpdated != null)
                {
                    this.FileDownloadProgressUpdated(fdwi);
                }
            });

            fdwi.VerifyStarted += () => Utility.PerformActionOnUIThread(() =>
            {
                if (this.FileVerifyStarted != null)
                {
                    this.FileVerifyStarted(fdwi);
                }
            });

            fdwi.UnzipStarted += () => Utility.PerformActionOnUIThread(() =>
            {
                if (this.FileUnzipStarted != null)
                {
                    this.FileUnzipStarted(fdwi);
                }
            });


            fdwi.DownloadErrored += (err) => Utility.PerformActionOnUIThread(() =>
            {
                // On failure with another mirror left, the failed address is dropped and the item
                // is queued again fresh, skipping user permission; the error event fires only when
                // the last mirror fails.
                if (fdwi.UriList.Count > 1)
                {
                    fdwi.UriList.RemoveAt(0);
                    this.PendingDownloads.Remove(fdwi);
                    this.EnsureOneOfTheseUrisHasBeenDownloaded(fdwi.UriList, fdwi.ClientData, fdwi.TargetIsoFolder, fdwi.TargetIsoFilename, fdwi.DoDLCVerification, fdwi.TreatAsZipFile, false);

                }
                else
                {
                    if (this.FileDownloadErrored != null)
                    {
                        // LastError is recorded only when a handler is subscribed.
                        this.LastError = err;
                        this.FileDownloadErrored(fdwi, err);
                    }
                    this.PendingDownloads.Remove(fdwi);
                }
            });

            // Handlers are attached before starting so no early callback is missed.
            fdwi.StartDownload();

            if (this.FileDownloadStarted != null)
            {
                this.FileDownloadStarted(fdwi);
            }

        }

        /// <summary>
        /// Given a list of URIs for the same (replicated) file content, ensure that isolated storage contains that file in some form (either zip
        /// or non-zip, up to the caller). If it doesn't, then queue a download from those sources.
        /// </summary>
        public void EnsureOneOfTheseUrisHasBeenDownloaded(IEnumerable<Uri> uris, object client_data, string target_isostore_folder, string target_isostore_filename, bool do_DLC_verification, bool treat_as_zip_file, bool download_requires_user_permission)
        {
            IsoStorageHelpers.EnsureDirectoryExists(target_isostore_folder);

            List<Uri> list_of_sources = new List<Uri>(uris);
            // Throws if uris is empty, since a first source is required.
            var dpi_source_file = list_of_sources[0];
            var target_iso_full_path = Path.Combine(target_isostore_folder, target_isostore_filename);

            // The marker file, not the target file, decides completion, so a partly written target
            // still triggers a download.
            if (!IsoStorageHelpers.IsoStore.FileExists(FileDownloadManager.GetCompletionMarkerFilename(target_iso_full_path)))
            {
                // If this is already in our pending download list, then don't do anything and let it complete
                var already_in_list = this.PendingDownloads.Where((pending_download) => target_iso_full_path == pending_download.TargetIsoFullPath).FirstOrDefault();
                if (already_in_list == null)
                {
                    FileDownloadWorkItem fdwi = new FileDownloadWorkItem(list_of_sources, client_data, target_isostore_folder, target_isostore_filename, do_DLC_verification, treat_as_zip_file, download_requires_user_permission);
                    this.PendingDownloads.Add(fdwi);
                }
                else if (download_requires_user_permission == false && already_in_list.CurrentState == FileDownloadWorkItem.State.NotStarted)
                {
                    // If the file is requested again without needing user permission while it is still queued, we move up the timetable
                    // to start the download early.
                    already_in_list.CurrentState = FileDownloadWorkItem.State.NotStartedWithUserPermission;
                }
            }
        }

        public void AbortInProgressDownloadsAndReset()
        {
            foreach (var fdwi in this.PendingDownloads)
            {
                fdwi.Abort();
            }
            // Clears the list after aborting, so late callbacks from aborted items find nothing to
            // remove.
            this.PendingDownloads.Clear();
        }

        public const string ZipExtension = ".zip";

        public static bool HasZipExtension(string file_path)
        {
            // Matching ignores case, so ".ZIP" counts as a zip.
            return String.Compare(Path.GetExtension(file_path), FileDownloadManager.ZipExtension, StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        public static void UnzipProgress(string filenameJustUnzipped, int indexJustUnzipped, int numTotal)
        {
        }

        public static void UnzipFile(string full_iso_path)
        {
            // Non-zip paths are silently left untouched.
            if(HasZipExtension(full_iso_path))
            {
                // Extracts into a folder named after the archive next to it, e.g. "dlc/pack.zip"
                // goes to "dlc/pack".
                var directory_extracted_to = Path.Combine(Path.GetDirectoryName(full_iso_path), Path.GetFileNameWithoutExtension(full_iso_path));
                SimpleUnzip.Unzip(IsoStorageHelpers.IsoStore, full_iso_path, directory_extracted_to, UnzipProgress);
            }
        }

        public static bool TracingEnabled = true;

    }
}
