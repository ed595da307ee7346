/*
 * Copies .log files from a device reached through RAPI into the local repository folder, skipping
 * files that already have a local match. Run takes a snapshot of the local .log files and asks
 * RAPI to connect. The RAPIConnected event then drives CopyDeviceFiles. That method reads the
 * device serial number, walks the device source folder and copies each new file under a name built
 * from the serial, a timestamp and an index. The ActiveSync Active event calls Run again, so a
 * newly docked device takes the same path.
 */
namespace Brimeto.Survey.LogCentral.FtpCopier
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;

	using OpenNETCF.Desktop.Communication;

	using Common;
	using Properties;

	// -----------------------------------------------------------------------------
	public class LocalCopier
	{
		/// <summary>
		/// Device-side root folder read from settings. BuildFileList appends "*.*" and file names
		/// directly to it, so it needs a trailing backslash.
		/// </summary>
		private readonly String _sourceDir;
		/// <summary>
		/// Shared by all instances and by the static GetFilesOnPC, and set once in the static
		/// constructor from Program's repository path.
		/// </summary>
		public static readonly String _destinationDir;
		private RAPI _rapi = new RAPI();
		public RAPI Rapi{get { return _rapi; }}
		private readonly String _logFileExtension = ".log";
		/// <summary>
		/// Rebuilt on every CopyDeviceFiles call by the recursive walk in BuildFileList.
		/// </summary>
		private List<DeviceFile> _deviceLogFiles = new List<DeviceFile>();
		/// <summary>
		/// Snapshot of local .log files taken in Run, which FileAlreadyCopied checks against; files
		/// copied later in the same pass are not in it.
		/// </summary>
		private List<FileInfo> _desktopLogFiles = new List<FileInfo>();

		// ---------------------------------------------------------------------
		static LocalCopier()
		{
			_destinationDir = Program.localRepositoryFolder;
			if (!Directory.Exists(_destinationDir))
			{
				Directory.CreateDirectory(_destinationDir);
			}
		}

		// ---------------------------------------------------------------------
		public LocalCopier()
		{
			_sourceDir = Settings.Default.SourceDir;
			// Both handlers are attached here, before Run can be called, so a connection started
			// by Run or a later ActiveSync activation reaches CopyDeviceFiles.
			_rapi.ActiveSync.Active += new ActiveHandler(ActiveSync_Active);
			_rapi.RAPIConnected += new RAPIConnectedHandler(Rapi_RAPIConnected);
		}

		// ---------------------------------------------------------------------
		public void Run()
		{
			_desktopLogFiles = GetFilesOnPC();

			// Connect is requested only when a device is present and not yet connected. The
			// copying itself runs from the RAPIConnected handler, not from Run.
			if (!_rapi.Connected && _rapi.DevicePresent)
			{
				_rapi.Connect(true, 2);
			}
			else
			{
				Log.WriteLine("No device");
			}
		}

		// ---------------------------------------------------------------------
		private void ActiveSync_Active()
		{
			Run();
		}

		// ---------------------------------------------------------------------
		private void Rapi_RAPIConnected()
		{
			if (_rapi.DevicePresent)
			{
				CopyDeviceFiles();
			}
		}

		// ---------------------------------------------------------------------
		public static List<FileInfo> GetFilesOnPC()
		{
			List<FileInfo> filesOnPC = new List<FileInfo>();
			String[] logFiles = Directory.GetFiles(_destinationDir, "*.log");
			foreach (String logFile in logFiles)
			{
				filesOnPC.Add(new FileInfo(logFile));
			}
			return filesOnPC;
		}

		// ---------------------------------------------------------------------
		private void CopyDeviceFiles()
		{
			CreateDestinationFolder();

			String serialNumber;
			if (!GetSerialNumber(out serialNumber))
			{
				return;
			}

			// One timestamp is used for the whole pass, so the files differ only by the two-digit
			// index, as in serial_stamp_00.log, serial_stamp_01.log.
			String dateTime = DateTime.Now.ToString("yyyyMMdd-HHmmss");
			Int32 index = 0;

			_deviceLogFiles.Clear();
			BuildFileList(_sourceDir, true);
			Log.WriteLine("Files to copy from device: ", _deviceLogFiles.Count);
			foreach (DeviceFile logFile in _deviceLogFiles)
			{
				// Empty device files are skipped, as are files whose size and last write time both
				// match a local file.
				if (logFile.information.FileSize == 0 || FileAlreadyCopied(logFile.information))
				{
					Log.WriteLine("File already copied: " + logFile.fullPath);
					continue;
				}

				DateTime lastWriteTimeOnDevice = logFile.information.LastWriteTime;
				String fileNameOnPC = _destinationDir + @"\" + serialNumber + "_" + dateTime + "_" + index.ToString("00") + _logFileExtension;
				try
				{
					_rapi.CopyFileFromDevice(fileNameOnPC, logFile.fullPath, false, true);
					// Giving the local copy the device's write time lets FileAlreadyCopied
					// recognise the file on a later pass.
					File.SetLastWriteTime(fileNameOnPC, lastWriteTimeOnDevice);
					Log.FileCopied(fileNameOnPC);
				}
				catch (RAPIException e)
				{
					Log.CrashDetails("Local copy failed", e);
				}
				// The index also advances after a failed copy, so a failure leaves a gap in the
				// numbering and no number is reused.
				++index;
			}
		}

		// ---------------------------------------------------------------------
		private void BuildFileList(String directoryPath, Boolean searchSubDirectories)
		{
			// Each directory level is listed by appending a wildcard to its path. A null list ends
			// that branch without an error.
			FileList files = _rapi.EnumFiles(directoryPath + "*.*");
			if (files == null)
			{
				return;
			}

			foreach (FileInformation fi in files)
			{
				// Folders recurse only when searchSubDirectories is set.
				if (((Int32)fi.FileAttributes & (Int32)FileAttributes.Directory) != 0 && searchSubDirectories)
				{
					BuildFileList(directoryPath + fi.FileName + "\\", searchSubDirectories);
				}
				else if (Path.GetExtension(fi.FileName) == ".log")
				{
					_deviceLogFiles.Add(new DeviceFile(fi, directoryPath + fi.FileName));
				}
			}
		}

		// ---------------------------------------------------------------------
		private Boolean FileAlreadyCopied(FileInformation fileInfo)
		{
			foreach (FileInfo localFile in _desktopLogFiles)
			{
				// A local file counts as a copy when its length and last write time both match
				// exactly. Names are not compared.
				if (localFile.Length == fileInfo.FileSize && localFile.LastWriteTime == fileInfo.LastWriteTime)
				{
					return true;
				}
			}
			return false;
		}

		// ---------------------------------------------------------------------
		private void CreateDestinationFolder()
		{
			if (!Directory.Exists(_destinationDir))
			{
				Directory.CreateDirectory(_destinationDir);
			}
		}

		// ---------------------------------------------------------------------
		private Boolean GetSerialNumber(out String serialNumber)
		{
			Byte[] parameters = new Byte[0];
			try
			{
				Byte[] result;
				// Calls a function in a DLL on the device with no input bytes. Any exception,
				// including one raised while decoding, lands in the catch and stops the pass.
				_rapi.Invoke("survey.dll", "DllGetSerialNumber", parameters, out result);
				// Decodes the result as UTF-16 after dropping its last two bytes, which is one
				// UTF-16 code unit.
				serialNumber = Encoding.Unicode.GetString(result, 0, result.Length - 2);
				Log.WriteLine("Device: " + serialNumber);
				return true;
			}
			catch (Exception rapiEx)
			{
				serialNumber = "";
				Log.CrashDetails("GetSerialNumber failed", rapiEx);
				return false;
			}
		}
	}

	// -----------------------------------------------------------------------------
	public class DeviceFile
	{
		public FileInformation information { get; private set; }
		public String fullPath { get; private set; }

		public DeviceFile(FileInformation fi, String path)
		{
			this.information = fi;
			this.fullPath = path;
		}

		// -------------------------------------------------------------------------
		public override string ToString()
		{
			return fullPath;
		}
	}
}
