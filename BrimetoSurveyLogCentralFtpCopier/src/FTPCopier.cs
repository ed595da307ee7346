/*
 * Uploads local log files to an FTP server and removes each one once it has been sent. Run takes
 * the file list from LocalCopier, uploads every file to the server base address through
 * UploadFile, and after each successful upload also sends the user info file under that log's
 * name. Logs that fail to upload and are more than six months old are deleted instead. Finally the
 * copier's own log is uploaded once it grows large enough, which requires closing the Log first
 * and reopening it afterwards.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System;
using Brimeto.Survey.LogCentral.Common;
using Brimeto.Survey.LogCentral.FtpCopier.Properties;

namespace Brimeto.Survey.LogCentral.FtpCopier
{
    public class FTPCopier
    {
        /// <summary>
        /// Reused by every upload, so one instance must not run uploads concurrently.
        /// </summary>
        private readonly byte[] buffer;
        private int contentLength;
        private readonly int BufferLength = 2048;

        private List<FileInfo> _fileList;

        public FTPCopier()
        {
            buffer = new byte[BufferLength];
        }

        public void Run()
        {
            FileInfo info = new FileInfo(Program.userInfoFilePath);

            // sources are the log files on the PC
            _fileList = LocalCopier.GetFilesOnPC();
            Log.WriteLine("Log files to copy via FTP: ", _fileList.Count);

            // destination is the base directory at the server
            string destinationBaseUri = Program.GetServerAddress();

            string destinationFile;
            foreach (FileInfo file in _fileList)
            {
                // The file name is appended directly, so the base address must already end with a
                // path separator.
                destinationFile = destinationBaseUri + file.Name;
                if (UploadFile(file, destinationFile))
                {
                    Log.FileCopied(file.Name);
                    // The local log is deleted before the info upload, so a failed info upload
                    // never leaves the log behind.
                    file.Delete();
                    {
                        // The same info file is uploaded once per log, named after that log plus
                        // the info extension.
                        destinationFile = destinationBaseUri + file.Name + InfoFile.extension;
                        if (UploadFile(info, destinationFile))
                        {
                            Log.FileCopied(file.Name + InfoFile.extension);
                        }
                    }
                }
                else
                {
                    // Delete some old logfiles to avoid storage overflow
                    DateTime cutoffTime = DateTime.Now.AddMonths(-6);
                    // A file that fails to upload is kept for a retry until it is over six months
                    // old.
                    if (file.Exists && file.CreationTime < cutoffTime)
                    {
                        file.Delete();
                        Log.WriteLine("Deleted old log file: " + file.Name);
                    }
                }
            }

            CopyCopierLogfile(destinationBaseUri);
        }

        /// <summary>
        /// Returns true only when the file exists and all of its bytes are written without an
        /// exception; upload errors are logged and give false.
        /// </summary>
        private bool UploadFile(FileInfo fi, string uri)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(uri));
            request.KeepAlive = false;
            request.Method = "STOR";
            // Transfers in ASCII mode rather than binary.
            request.UseBinary = false;
            request.ContentLength = fi.Length;
            request.Proxy = null;
            // Credentials and SSL are set only outside internal user mode, using logon values
            // decrypted from settings.
            if (!Program.internalUserMode)
            {
                request.Credentials = new NetworkCredential(EncryptorDecryptor.Decrypt(Settings.Default.CustomerFTPServerLogon), EncryptorDecryptor.Decrypt(Settings.Default.CustomerFTPServerPwd));
                request.EnableSsl = true;
            }

            bool success = false;
            if (fi.Exists)
            {
                FileStream stream = fi.OpenRead();
                try
                {
                    using (Stream destStream = request.GetRequestStream())
                    {
                        // Copies in chunks of at most 2048 bytes until Read returns 0 at end of
                        // file.
                        contentLength = stream.Read(buffer, 0, BufferLength);

                        while (contentLength != 0)
                        {
                            destStream.Write(buffer, 0, contentLength);
                            contentLength = stream.Read(buffer, 0, BufferLength);
                        }
                        destStream.Close();
                        success = true;
                    }
                }
                catch (Exception e)
                {
                    Log.CrashDetails("Upload error", e);
                }
                finally
                {
                    stream.Close();
                }
                return success;
            }
            return false;
        }

        private void CopyCopierLogfile(string destinationBaseUri)
        {
            FileInfo fi = new FileInfo(Program.copierLogFilePath);
            if (fi.Exists && (fi.Length > 64000))  // copy logfile when it reaches 64 Kbytes
            {
                Log.WriteLine("Closing log file for upload");
                // The log is closed so its file is not held open during the upload and delete; it
                // is reopened whether or not the upload succeeds.
                Log.Close();
                // upload file
                string destinationFile = destinationBaseUri + fi.Name;
                if (UploadFile(fi, destinationFile))
                {
                    fi.Delete();
                }

                // start new log
                Log.Open(Program.copierLogFilePath, false);
                Log.WriteLine("Log recreated after upload");
            }

        }
    }
}
