using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text;
namespace DLCFramework
{
	/// <summary>
	/// Simple minimalistic .zip file extraction library
	/// Only handles files that are:
	/// - NOT having any archive comments
	/// - NOT encrypted
	/// - NOT stored in multi volumes format
	/// - NOT using signatures for verification.
	/// Also, this library is backed by Marketplace standard .NET library's deflate algo, which is NOT the gzip format.
	/// In other words, if you use winzip or other tools to generate the zip file, you should use gzip format and NOT use this library.
	/// Instead, you should use the marketplace Xna Content Pipeline Extensions package to generate the zip file on build.
	/// </summary>
	public class SimpleUnzip
	{
		protected const int sizeofZIPEndOfCentralDirRecord = 22;

		protected struct ZIPEndOfCentralDirRecord
		{
			public UInt32 sig;
			public UInt16 nDisks;
			public UInt16 iDiskWhereCentralDirStarts;
			public UInt16 nCentralRecordsOnThisDisk;
			public UInt16 nCentralRecords;
			public UInt32 nSizeCentralRecord;
			public UInt32 offsetCentralDirStart;
			public UInt16 nCommentLength;
		}
		
		protected struct ZIPCentralDirFileHeader
		{
			public UInt32 sig;
			public UInt16 versionMadeBy;
			public UInt16 versionNeededToExtract;
			public UInt16 generalPurposeBitFlag;
			public UInt16 compressionMethod;
			public UInt16 fileLastModTime;
			public UInt16 fileLastModDate;
			public UInt32 CRC32;
			public UInt32 nCompressedSize;
			public UInt32 nUncompressedSize;
			public UInt16 nFilenameLength;
			public UInt16 nExtraFieldLength;
			public UInt16 nFileCommentLength;
			public UInt16 iDiskNumberWhereFileStarts;
			public UInt16 internalFileAttr;
			public UInt32 externalFileAttr;
			public UInt32 relativeOffsetOfLocalFileHeader;
			public string filename;
			public string extraField;
			public string fileComment;
		}

		/// <summary>
		/// Reads the fixed 22-byte end-of-central-directory record from the current stream
		/// position; the comment bytes after it are never read.
		/// </summary>
		protected static ZIPEndOfCentralDirRecord ReadZIPEndOfCentralDirRecord(FileStream fs)
		{
			ZIPEndOfCentralDirRecord record = new ZIPEndOfCentralDirRecord();
			BinaryReader reader = new BinaryReader(fs);
			
			record.sig =  reader.ReadUInt32();
			record.nDisks = reader.ReadUInt16();
			record.iDiskWhereCentralDirStarts = reader.ReadUInt16();
			record.nCentralRecordsOnThisDisk = reader.ReadUInt16();
			
			record.nCentralRecords = reader.ReadUInt16();
			record.nSizeCentralRecord = reader.ReadUInt32();
			record.offsetCentralDirStart = reader.ReadUInt32();
			
			record.nCommentLength = reader.ReadUInt16();
			return record;
		}
		
		/// <summary>
		/// Reads one central directory header plus its filename, extra field and comment, leaving
		/// the stream at the next header.
		/// </summary>
		protected static ZIPCentralDirFileHeader ReadZIPCentralDirFileHeader(FileStream fs)
		{
			ZIPCentralDirFileHeader header = new ZIPCentralDirFileHeader();
			BinaryReader reader = new BinaryReader(fs);

			header.sig = reader.ReadUInt32();
			header.versionMadeBy = reader.ReadUInt16();
			header.versionNeededToExtract = reader.ReadUInt16();
			header.generalPurposeBitFlag = reader.ReadUInt16();
			header.compressionMethod = reader.ReadUInt16();

			header.fileLastModTime = reader.ReadUInt16();
			header.fileLastModDate = reader.ReadUInt16();
			header.CRC32 = reader.ReadUInt32();
			header.nCompressedSize = reader.ReadUInt32();
			header.nUncompressedSize = reader.ReadUInt32();

			header.nFilenameLength = reader.ReadUInt16();
			header.nExtraFieldLength = reader.ReadUInt16();
			header.nFileCommentLength = reader.ReadUInt16();
			header.iDiskNumberWhereFileStarts = reader.ReadUInt16();
			header.internalFileAttr = reader.ReadUInt16();
			header.externalFileAttr = reader.ReadUInt32();
			header.relativeOffsetOfLocalFileHeader = reader.ReadUInt32();
			byte[] filenameBytes = new byte[header.nFilenameLength];
			filenameBytes = reader.ReadBytes(filenameBytes.Length);
			header.filename = System.Text.Encoding.UTF8.GetString(filenameBytes, 0, filenameBytes.Length);
			
			// The extra field and comment are read here mainly to advance the stream past them;
			// their decoded text is not used during extraction.
			filenameBytes = new byte[header.nExtraFieldLength];
			filenameBytes = reader.ReadBytes(filenameBytes.Length);
			header.extraField = System.Text.Encoding.UTF8.GetString(filenameBytes, 0, filenameBytes.Length);
			
			filenameBytes = new byte[header.nFileCommentLength];
			filenameBytes = reader.ReadBytes(filenameBytes.Length);
			header.fileComment = System.Text.Encoding.UTF8.GetString(filenameBytes, 0, filenameBytes.Length);
			
			return header;
		}
		
		/// <summary>
		/// The ZIP File Format Specification, calls for every file to be preceded by a local file header(LFH),
		/// followed by the compressed data of the file. This function skips the LFH to make the file read pointer,
		/// located at the beginning of the compressed data.
		/// </summary>
		/// <param name="fs"></param>
		protected static void SkipZipLocalFileHeader(FileStream fs)
		{
			long localFileHeaderStart = fs.Position;
			BinaryReader reader = new BinaryReader(fs);

			// The local header's name length sits at byte 26 and the extra length at byte 28; the
			// fixed part of the header is 30 bytes.
			fs.Position = localFileHeaderStart + 26;
			ushort fileNameLength = reader.ReadUInt16();
			ushort extraFieldLength = reader.ReadUInt16();

			// Example: name length 10 and extra length 4 put the data 30 + 10 + 4 = 44 bytes past
			// the header start.
			fs.Position = localFileHeaderStart + 30 + fileNameLength + extraFieldLength;
		}

		/// <summary>
		/// Combines the extraction folder with an entry name, requiring the entry name to be relative
		/// and to stay inside the extraction folder.
		/// </summary>
		private static string GetEntryPath(string folderExtractTo, string entryName)
		{
			// Empty, rooted, drive-qualified or slash-led names are rejected so no entry can land
			// outside the extraction folder.
			if (entryName.Length == 0 || Path.IsPathRooted(entryName) || entryName.StartsWith("/") || entryName.StartsWith("\\") || entryName.IndexOf(':') >= 0)
				throw new Exception("Not a vaild simple .zip file: Entry names must be relative paths.");
			foreach (string segment in entryName.Split('/', '\\'))
			{
				// Any ".." segment under either separator is rejected for the same reason.
				if (segment.Trim() == "..")
					throw new Exception("Not a vaild simple .zip file: Entry names must be relative paths.");
			}
			return Path.Combine(folderExtractTo, entryName);
		}

		public static void Unzip(IsolatedStorageFile isoStore, string zipFilename, string folderExtractTo, Action<string, int, int> callbackProgress)
		{
			using (IsolatedStorageFileStream isoFS = new IsolatedStorageFileStream(zipFilename, FileMode.Open, isoStore))
			{
				// The end record is read from exactly 22 bytes before the end of the file, so any
				// archive comment shifts it and the signature check below fails.
				isoFS.Position = isoFS.Length - sizeofZIPEndOfCentralDirRecord;
				ZIPEndOfCentralDirRecord endOfCentralDirRecord = ReadZIPEndOfCentralDirRecord(isoFS);
				// A record count that differs from the count on this disk means a multi-volume
				// archive, which this reader cannot follow.
				if (endOfCentralDirRecord.sig != 0x06054b50 || endOfCentralDirRecord.nCentralRecords != endOfCentralDirRecord.nCentralRecordsOnThisDisk)
					throw new Exception("Not a vaild simple .zip file: Only .zip files with no comments and only one single volume is supported.");

				// All central headers are read before any entry is extracted, because extraction
				// moves the stream position to each local header.
				isoFS.Position = endOfCentralDirRecord.offsetCentralDirStart;
				ZIPCentralDirFileHeader[] headers = new ZIPCentralDirFileHeader[endOfCentralDirRecord.nCentralRecords];
				for (int i = 0; i < headers.Length; ++i)
				{
					headers[i] = ReadZIPCentralDirFileHeader(isoFS);
					if (headers[i].sig != 0x2014b50)
						throw new Exception("Not a vaild simple .zip file: Wrong central directory file header signature.");
				}
				
				for (int i = 0; i < headers.Length; ++i)
				{
					ZIPCentralDirFileHeader h = headers[i];
					string entryPath = GetEntryPath(folderExtractTo, h.filename);
					// A trailing slash marks a directory entry, which has no data; only its folder
					// is created.
					if (h.filename.EndsWith("/") || h.filename.EndsWith("\\"))
					{
						IsoStorageHelpers.EnsureDirectoryExists(Path.GetDirectoryName(entryPath));
					}
					else
					{
						// The local header is reached through the offset in the central header,
						// and its variable-length name and extra fields are skipped before data is
						// read.
						isoFS.Position = h.relativeOffsetOfLocalFileHeader;
						SkipZipLocalFileHeader(isoFS);
						// The buffer is sized from the central header's uncompressed size, so a
						// zero-length entry still produces an empty file.
						byte[] content = new byte[h.nUncompressedSize];
						switch (h.compressionMethod)
						{
							case 0: //Stored(no compression)
								isoFS.Read(content, 0, content.Length);
								break;
							case 8: //Deflate
								// The deflate stream reads straight from the archive stream,
								// starting at the current position just past the local header.
								Microsoft.Phone.Marketplace.Util.DeflateStream ds = new Microsoft.Phone.Marketplace.Util.DeflateStream(isoFS, Microsoft.Phone.Marketplace.Util.CompressionMode.Decompress);
								int nRead = 0, n;
								while (nRead < content.Length && (n = ds.Read(content, nRead, content.Length - nRead)) > 0)
									nRead += n;
								break;
							default:
								// Any method other than 0 or 8 aborts the whole extraction,
								// leaving earlier entries already written.
								throw new Exception("Only compression mode 0(stored) and 8(deflated) are supported");
						}
						IsoStorageHelpers.EnsureDirectoryExists(Path.GetDirectoryName(entryPath));
						IsolatedStorageFileStream fs = isoStore.CreateFile(entryPath);
						fs.Write(content, 0, content.Length);
						fs.Close();
					}

					// The callback gets the zero-based index, so the last call reports i = total -
					// 1, not total.
					if (callbackProgress != null)
						callbackProgress(entryPath, i, headers.Length);
				}
			}
		}
	}
}
