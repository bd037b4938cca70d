using System;
using System.Net;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Threading;

using Microsoft.Phone.Marketplace;

namespace DLCFramework
{
	/// <summary>
	/// Thrown from the copy thread when store verification rejects the downloaded file; being a
	/// WebException, it reaches the same error path as network failures.
	/// </summary>
	public class DLCVerificationFailedException : System.Net.WebException { }

	/// <summary>
	/// One file download: a HEAD request for the size, then a GET streamed into isolated storage,
	/// then optional verification and unzipping, and finally an empty completion marker file.
	/// Events fire on network callback or threadpool threads.
	/// </summary>
	public class FileDownloadWorkItem
	{
		/// <summary>
		/// Items are created in one of the two NotStarted states, move through Started,
		/// QueuedForCopying, Copying, then optionally Verifying and Unzipping, and end in
		/// Completed, an error state or Aborted.
		/// </summary>
		public enum State
		{
			NotStartedWithoutUserPermission,
			NotStartedWithUserPermission,
			Started,
			QueuedForCopying,
			Copying,
			Verifying,
			Unzipping,
			Completed,
			ErroredGettingFilesize,
			ErroredDownloading,
			Aborted,
			COUNT,
			NotStarted = NotStartedWithoutUserPermission,	// still waiting for the user's permission
		}

		// This no-size data constant needs to have at least as many bits as 
		// the "serverFileSize" field.
		const long NoSizeData = (-1L);

		public List<Uri>	UriList;				// The first URI is used as the name, if a filename is to be deduced at all...
		public object		ClientData;				// A copy of this object is passed to all event callbacks
		public String	TargetIsoFilename;		// Name of file to store to/read from in isostore. Can be null.
		public String	TargetIsoFolder;		// Folder in ISO store to write to
		public bool TreatAsZipFile;
		public bool DoDLCVerification;

		public State			CurrentState;

		// Utility to access the full ISO path
		public string TargetIsoFullPath
		{
			get { return Path.Combine(TargetIsoFolder, TargetIsoFilename); }
		}

		// This is the URI after some optional decoration
		private string decoratedFullServerPath;

		/// <summary>
		/// Always the first entry of UriList, so the list must not be empty.
		/// </summary>
		public string FullServerPath
		{
			get { return UriList[0].AbsoluteUri; }
		}

		// Event callbacks
		public event System.Action VerifyStarted;
		public event System.Action UnzipStarted;
		public event System.Action DownloadCompleted;
		public event System.Action<Exception> DownloadErrored;	// Need to know the exception in some cases
		public event System.Action ProgressUpdated;

		// Download stuff
		private long serverFileSize;
		private long bytesReadSoFar;
		HttpWebRequest filesize_request;
		HttpWebRequest file_request;


		// CONSTRUCTION METHODS BELOW.
		public FileDownloadWorkItem(List<Uri> uri_list, object client_data, string target_iso_folder, string target_iso_filename, bool do_DLC_verification, bool treat_as_zip_file, bool download_requires_user_permission)
		{
			UriList = uri_list;
			ClientData = client_data;
			TargetIsoFolder = target_iso_folder;
			TargetIsoFilename = target_iso_filename;
			DoDLCVerification = do_DLC_verification;
			TreatAsZipFile = treat_as_zip_file;

			// The flag only picks the initial state here; nothing in this class reads it again.
			CurrentState = (download_requires_user_permission) ? State.NotStartedWithoutUserPermission : State.NotStartedWithUserPermission;
			// Captured once at construction; later changes to UriList do not affect the requested
			// address.
			decoratedFullServerPath = FullServerPath;

			serverFileSize = NoSizeData;
			bytesReadSoFar = 0;
		}

		// Convenience utility on whether or not the item is being processed.
		public bool IsInActiveDownloadState()
		{
			// A bit exhaustive but we can't enumerate the not-started or finished states.
			return CurrentState == State.Started
				|| CurrentState == State.QueuedForCopying
				|| CurrentState == State.Copying
				|| CurrentState == State.Verifying
				|| CurrentState == State.Unzipping;
		}

		/// <summary>
		/// Returns right away; the rest runs in async callbacks and on the threadpool.
		/// </summary>
		public void StartDownload()
		{
			CurrentState = State.Started;

			// Kick off first by getting the filesize.
			filesize_request = (HttpWebRequest)HttpWebRequest.Create(decoratedFullServerPath);
			filesize_request.Method = "HEAD";
			filesize_request.BeginGetResponse(FilesizeGetHeadersResponseCallback, filesize_request);
		}

		/// <summary>
		/// Sets Aborted even if a callback is mid-flight; a later callback can still overwrite the
		/// state.
		/// </summary>
		public void Abort()
		{
			if (filesize_request != null)
			{
				filesize_request.Abort();
				filesize_request = null;
			}
			if (file_request != null)
			{
				file_request.Abort();
				file_request = null;
			}

			CurrentState = State.Aborted;
		}

		/// <summary>
		/// Returns a 0..1 fraction, not a percent: 51200 of 102400 bytes gives 0.5. It stays 0
		/// until the HEAD response sets the size.
		/// </summary>
		public float PercentComplete
		{
			get { return (serverFileSize != NoSizeData) ? ((float)bytesReadSoFar / (float)serverFileSize) : 0.0f; }
		}

		// CONSTRUCTION METHODS ABOVE.
		// -------------------------
		// EVENT CALLBACK METHODS BELOW.

		private void FilesizeGetHeadersResponseCallback(System.IAsyncResult async_result)
		{
			try
			{
				HttpWebRequest request = (HttpWebRequest)async_result.AsyncState;
				HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(async_result);
				// A missing Content-Length header gives 0, so PercentComplete would divide by
				// zero.
				serverFileSize = Convert.ToInt64(response.Headers["Content-Length"]);

				// Close the response - we won't actually be reading the response, just getting things.
				response.Close();
			}
			catch (WebException wex)
			{
				CurrentState = State.ErroredGettingFilesize;

				if (DownloadErrored!=null) { DownloadErrored(wex);  }
				return;
			}

			// Switch to file-download state and get the file
			file_request = (HttpWebRequest)HttpWebRequest.Create(decoratedFullServerPath);
			// Turns off buffering of the whole body in memory so the threadpool loop can stream it
			// chunk by chunk.
			file_request.AllowReadStreamBuffering = false;
			file_request.BeginGetResponse(FileResponseCallback, file_request);
		}

		/// <summary>
		/// The response is not ended here; the IAsyncResult is handed on so EndGetResponse and the
		/// blocking reads run on a threadpool thread.
		/// </summary>
		private void FileResponseCallback(System.IAsyncResult result)
		{
			// Wait for a threadpool thread so that the request stream is actually read.
			CurrentState = State.QueuedForCopying;
			ThreadPool.QueueUserWorkItem(ThreadProc_CopyVerifyAndUnzip, result);
		}

		static System.Random rand = new System.Random();
		private void ThreadProc_CopyVerifyAndUnzip(object state)
		{
		  	// Threadpool callback. Starts reading, 100k at a time
			CurrentState = State.Copying;

			try
			{
				byte[] read_buffer = new byte[100 * 1024];

				IAsyncResult result = (IAsyncResult)state;
				HttpWebRequest request = (HttpWebRequest)result.AsyncState;
				HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(result);

				// All the below "use" statements force `Dispose` calls to be made.
				using (Stream response_stream = response.GetResponseStream())
				{
					// FileMode.Create truncates any earlier partial file, so every attempt starts
					// from byte 0.
					using (IsolatedStorageFileStream iso_store_file = IsoStorageHelpers.IsoStore.OpenFile(TargetIsoFullPath, FileMode.Create, FileAccess.Write))
					{
						while (true)
						{
							// Yields the thread on each chunk.
							Thread.Sleep(1);

							int read_in_this_iteration = response_stream.Read(read_buffer, 0, read_buffer.Length);

							if (read_in_this_iteration <= 0)
							{
								break;
							}

							iso_store_file.Write(read_buffer, 0, read_in_this_iteration);
							// Not reset between attempts, so a restarted item would report a total
							// above the size.
							bytesReadSoFar += read_in_this_iteration;

							if (ProgressUpdated != null)
							{
								ProgressUpdated();
							}
						}

						// Flush the stream...
						iso_store_file.Flush();
					}
				}

				// Only want to verify if we got everything.
				if (DoDLCVerification)
				{
					// Verification reopens the finished file from storage and is only reached
					// after the whole stream was read.
					CurrentState = State.Verifying;

					if (VerifyStarted != null)
					{
						VerifyStarted();
					}

					using (IsolatedStorageFileStream iso_store_file = IsoStorageHelpers.IsoStore.OpenFile(TargetIsoFullPath,FileMode.Open,FileAccess.Read))
					{
						if (!DownloadVerifier.Verify(UriList[0],iso_store_file))
						{
							// Goes to the exception handler below, which sets
							// ErroredDownloading and deletes the file.
							throw new DLCVerificationFailedException();
						}
					}
				}

				if (TreatAsZipFile)
				{
					// Now unzip
					CurrentState = State.Unzipping;

					if (UnzipStarted != null)
					{
						UnzipStarted();
					}

					FileDownloadManager.UnzipFile(TargetIsoFullPath);

					// Also, delete the .zip in question on successful unzip 
					IsoStorageHelpers.IsoStore.DeleteFile(TargetIsoFullPath);
				}

				// Close response, then (and only then) write the completion marker file.
				response.Close();
			}
			catch (Exception wex)
			{
				CurrentState = State.ErroredDownloading;

				if (DownloadErrored != null)
				{
					DownloadErrored(wex);
				}

				// Delete the partially downloaded file so that either we resume from this download or start
				// from the beginning depending on how the downloader chooses to handle this.
				if (IsoStorageHelpers.IsoStore.FileExists(TargetIsoFullPath))
				{
					IsoStorageHelpers.IsoStore.DeleteFile(TargetIsoFullPath);
				}

				return;
			}

			// The marker is written only after every step succeeded, so its existence signals a
			// complete download.
			using (IsolatedStorageFileStream completion_maker_file_stream = IsoStorageHelpers.IsoStore.CreateFile(FileDownloadManager.GetCompletionMarkerFilename(TargetIsoFullPath)))
			{
				// Nothing.... just an empty file
			}

			CurrentState = State.Completed;

			if (DownloadCompleted != null)
			{
				DownloadCompleted();
			}
		}


		// EVENT CALLBACK METHODS ABOVE.
		// ----------------------------

		public override string ToString()
		{
			// Prints PercentComplete, a 0..1 fraction, next to a percent sign.
			return string.Format("|{0} ({1}) -> {2} ({3}) - {4:0.##}% - {5}|",
				FullServerPath, serverFileSize, TargetIsoFullPath, bytesReadSoFar, PercentComplete, CurrentState);
		}
	}
}
