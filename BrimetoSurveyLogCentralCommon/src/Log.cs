/*
 * Keeps one process-wide text log: Open sets the file, optionally trims it, and appends with
 * auto-flush; the other methods add timestamped lines or parts of a line. WriteProcessingStarted,
 * WriteParsingFinished and WriteStoringFinished write no line break and pad to fixed widths, so in
 * that order they build one column-aligned line that FilesArchived or FilesMoved ends. Writing
 * before a successful Open throws because _stream is still null; after Close, writes go to a null
 * stream.
 */
using System;
using System.IO;

namespace Brimeto.Survey.LogCentral.Common
{
    public static class Log
    {
        private static bool _truncateOnOpen = false;
        private static StreamWriter _stream;

        public static string processingLogfilePath { get; private set; }

#region static members

        public static bool Open(string filePath, bool truncate)
        {
            try
            {
                _truncateOnOpen= truncate;
                if (_truncateOnOpen)
                {
                    Truncate(filePath);
                }

                processingLogfilePath = filePath;

                // Appends to existing content; the empty line written next separates this run's
                // entries from earlier ones.
                _stream = new StreamWriter(processingLogfilePath, true);
                _stream.AutoFlush = true; // flush after each write; prevents loss of data in case of crash
                _stream.WriteLine();
                return true;
            }
            catch (Exception)
            {
                return false; 
            }
        }

        /// <summary>
        /// Keeps only the last 250000 bytes of a longer file, so a 300000-byte log loses its first
        /// 50000 bytes; smaller files are untouched. The whole file is read into memory first.
        /// </summary>
        public static void Truncate(string filePath)
        {
            FileInfo fi = new FileInfo(filePath);
            if (fi.Exists)
            {
                int maxLength = 250000;
                int fileLength = (int)fi.Length;
                if (fileLength > maxLength)
                {
                    FileStream fs = fi.OpenRead();
                    byte[] bytes = new byte[fileLength];
                    fs.Read(bytes, 0, fileLength);
                    fs.Close();

                    // write
                    fs = fi.OpenWrite();
                    fs.Write(bytes, fileLength - maxLength, maxLength);
                    fs.SetLength(maxLength);
                    fs.Close();
                }
            }
        }

        public static void WriteLine(string text)
        {
            // A null or empty text writes a bare line break without a timestamp, usable as a
            // separator.
            if (!String.IsNullOrEmpty(text))
            { 
                WriteTimeStamp();
            }
            _stream.WriteLine(text);        
        }

        public static void WriteLine(string text, int number)
        {
            WriteTimeStamp();
            _stream.WriteLine(text + number);
        }

        private static void WriteTimeStamp()
        {
            // Uses the current culture's default date and time format.
            _stream.Write(DateTime.Now.ToString() + ": ");
        }

        public static void WriteProcessingStarted(string fileName)
        {
            WriteTimeStamp();
            _stream.Write(("File: " + fileName).PadRight(44)); //length of remainder
        }

        public static void WriteParsingFinished(int sessions)
        {
            string addition = sessions + " parsed";
            _stream.Write(addition.PadRight(12));
        }

        public static void WriteStoringFinished(int sessions)
        {
            string addition = sessions + " saved";
            _stream.Write(addition.PadRight(12));    
        }

        public static void FilesArchived()
        {
            _stream.WriteLine("Archived");     
        }

        public static void FilesMoved(string location)
        {
            _stream.WriteLine(("Moved to " + location).PadRight(22));      
        }

        public static void CrashDetails(string message, Exception e)
        {
            _stream.WriteLine();
            WriteTimeStamp();
            _stream.WriteLine("Crash: " + message);
            _stream.WriteLine(e.ToString());
        }
        public static void FileCopied(string dest)
        {
            WriteTimeStamp();
            _stream.WriteLine("File copied: " + dest);
        }

        public static void Close()
        {
            _stream.Close();
            // lines written until the next Open, e.g. while the log is uploaded, are dropped
            _stream = new StreamWriter(Stream.Null);
        }
#endregion
    }
}
