// Stand-in for the ActiveSync RAPI library (OpenNETCF.Desktop.Communication) and the handheld
// device it talks to. The device is the folder named by the environment variable RAPI_DEVICE;
// device paths such as \Brimeto Data\sub\a.log map into that folder. Without it no device is
// present. Only the members that the copier calls are here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace OpenNETCF.Desktop.Communication
{
    public delegate void ActiveHandler();
    public delegate void RAPIConnectedHandler();

    public class RAPIException : Exception
    {
        public RAPIException(string message, Exception inner = null) : base(message, inner) { }
    }

    public class ActiveSync
    {
        // Raised by ActiveSync when a device arrives; the stand-in device is there from the start.
        public event ActiveHandler Active;
    }

    public class FileInformation
    {
        public string FileName { get; set; }
        public long FileSize { get; set; }
        public DateTime LastWriteTime { get; set; }
        // 0x10 marks a folder.
        public int FileAttributes { get; set; }
    }

    public class FileList : List<FileInformation> { }

    public class RAPI
    {
        private readonly string _deviceRoot = Environment.GetEnvironmentVariable("RAPI_DEVICE");

        public ActiveSync ActiveSync { get; } = new ActiveSync();
        public event RAPIConnectedHandler RAPIConnected;
        public bool Connected { get; private set; }

        public bool DevicePresent
        {
            get { return !String.IsNullOrEmpty(_deviceRoot) && Directory.Exists(_deviceRoot); }
        }

        public void Connect(bool waitForConnect, int timeoutSeconds)
        {
            if (!DevicePresent)
            {
                throw new RAPIException("No device connected");
            }
            Connected = true;
            RAPIConnected?.Invoke();
        }

        public FileList EnumFiles(string fileName)
        {
            string folder = DevicePath(fileName.Substring(0, fileName.LastIndexOf('\\') + 1));
            if (!Directory.Exists(folder))
            {
                return null;
            }
            FileList files = new FileList();
            foreach (string entry in Directory.GetFileSystemEntries(folder, Path.GetFileName(DevicePath(fileName))))
            {
                bool isFolder = Directory.Exists(entry);
                DateTime written = File.GetLastWriteTime(entry);
                files.Add(new FileInformation
                {
                    FileName = Path.GetFileName(entry),
                    FileSize = isFolder ? 0 : new FileInfo(entry).Length,
                    // a device's storage keeps whole seconds
                    LastWriteTime = written.AddTicks(-(written.Ticks % TimeSpan.TicksPerSecond)),
                    FileAttributes = isFolder ? 0x10 : 0x20
                });
            }
            return files;
        }

        public void CopyFileFromDevice(string localFile, string remoteFile, bool overwrite, bool ignored)
        {
            try
            {
                File.Copy(DevicePath(remoteFile), localFile, overwrite);
            }
            catch (Exception e)
            {
                throw new RAPIException("Copy from device failed: " + remoteFile, e);
            }
        }

        // Answers from the text file named after the function in the device folder's root, as
        // UTF-16 followed by the 2-byte terminator.
        public void Invoke(string dllPath, string functionName, byte[] inputData, out byte[] outputData)
        {
            string answerFile = DevicePath(functionName);
            if (!DevicePresent || !File.Exists(answerFile))
            {
                throw new RAPIException("Invoke failed: " + dllPath + " " + functionName);
            }
            outputData = Encoding.Unicode.GetBytes(File.ReadAllText(answerFile).Trim() + "\0");
        }

        private string DevicePath(string path)
        {
            return Path.Combine(_deviceRoot ?? "", path.TrimStart('\\').Replace('\\', Path.DirectorySeparatorChar));
        }
    }
}
