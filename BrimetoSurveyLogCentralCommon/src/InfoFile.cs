/*
 * Reads and writes small line-based info files made of '#' comment lines and 'name: value' lines,
 * and derives a serial number, a timestamp and the matching info-file path from a log file's name.
 * Each instance works in one mode: Read keeps a reader that every lookup rewinds, so lookups may
 * run in any order; Write keeps a writer. Close flushes written lines and releases the file.
 */
using System;
using System.IO;

namespace Brimeto.Survey.LogCentral.Common
{
    public class InfoFile
    {
        public static readonly string extension = ".info";

        // service login info files 
        public static DateTime DateFromFileName(string filePath)
        {
            // Parses the text between the first two underscores of names shaped
            // SERIAL_yyyyMMdd-HHmmss_rest. With fewer than two underscores endPos is -1 and
            // MinValue is returned; a middle segment in another format makes ParseExact throw.
            string fileName = Path.GetFileName(filePath);
            int startPos = fileName.IndexOf('_') + 1; // bypass serial number
            int endPos = fileName.IndexOf('_', startPos);

            DateTime date = DateTime.MinValue;
            if (startPos >= 0 && endPos >= 0)
            {
                string dateStr=fileName.Substring(startPos, endPos - startPos);
                date = DateTime.ParseExact(dateStr, "yyyyMMdd-HHmmss", null);
            }
            return date;
        }

        // service login info files 
        public static string SerialNumberFromFileName(string filePath)
        {
            string serialNumber = string.Empty;
            string fileName = Path.GetFileName(filePath);
            int pos = fileName.IndexOf('_');
            if (pos >= 0)
            {
                serialNumber = fileName.Substring(0, pos);
            }
            return serialNumber;
        }

        public static string CreateInfoFileName(string filePath)
        {
            string fileName = Path.GetFileName(filePath);
            string dir = Path.GetDirectoryName(filePath);
            if (dir != "")
            {
                dir += "\\";
            }
            // Appends .info to the full name, so logs\a.log becomes logs\a.log.info; a bare file
            // name gets no folder prefix.
            string infoFilePath = dir + fileName + InfoFile.extension;
 
            return infoFilePath;
        }
       
        /// <summary>
        /// Read on a missing file creates no reader, so StringExists returns false and ReadElement
        /// null instead of throwing; Write creates or overwrites the file; ReadWrite opens nothing.
        /// </summary>
        public InfoFile(string filePath, FileAccess mode)
        {
            if (mode == FileAccess.Read)
            {
                if (File.Exists(filePath))
                {
                    _sr = new StreamReader(filePath);
                }
            }
            else if (mode == FileAccess.Write)
            {
                _sw = new StreamWriter(filePath);
            }
        }

        public bool StringExists(string s)
        {
            if (_sr == null)
            {
                return false;
            }
            // The discard is needed after rewinding, or text buffered during an earlier lookup
            // would be returned before the file's start.
            _sr.BaseStream.Seek(0, SeekOrigin.Begin);
            _sr.DiscardBufferedData();

            string line = _sr.ReadLine();
            while (line != null)
            {
                if (line.Contains(s))
                {
                    return true;
                }
                line = _sr.ReadLine();
            }
            return false;
        }

        public string ReadElement(string elementName)
        {
            if (_sr == null)
            {
                return null;
            }
            _sr.BaseStream.Seek(0, SeekOrigin.Begin);
            _sr.DiscardBufferedData();

            string value = "";
            string line;
            while((line = _sr.ReadLine())!=null)
            {
                // Skips comment lines and takes the first line containing the name anywhere,
                // splitting at the first ':' only so values may contain colons; returns "" when no
                // line matches or it has no colon.
                if (line != "" && line[0] != '#'
                 && line.Contains(elementName))
                {
                    string[] splitted = line.Split(new char[] { ':' }, 2);
                    if (splitted.Length != 2)
                    {
                        // something wrong...
                        break;
                    }
                    value = splitted[1].Trim();
                    break;
                }
            }
            return value;
        }

        public void WriteComment(string comment)
        {
            _sw.WriteLine("# " + comment);
        }

        public void WriteElement(string name, string value)
        {
            _sw.WriteLine(name + ": " + value);
        }

        public void Close()
        {
            if (_sw != null)
            {
                _sw.Close();
            }
            if (_sr != null)
            {
                _sr.Close();
            }
        }

        private StreamReader _sr;
        private StreamWriter _sw;
    }
}
