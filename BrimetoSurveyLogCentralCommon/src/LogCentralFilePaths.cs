/*
 * Computes the folder layout for one user type under a root folder and tracks the log file being
 * handled. Create appends the user-type name, so D:\Logs with Customers gives D:\Logs\Customers\,
 * and rejects a second instance for the same resulting root in the process. Setting Logfile
 * derives the info path, names and date; archive, year, month and archived-file paths then depend
 * on that date and on ApplicationFolderName, so both must be set first. NewLogs and Duds sit under
 * the user-type root, Archive and Duplicates under the application folder.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Brimeto.Survey.LogCentral.Common
{
    public class LogCentralFilePaths
    {
        public string       rootFolder { get;  private set; }
        public string       sourceLogFilePath { get;  private set; }
        public string       sourceInfoFilePath { get;  private set; }
        public string       logFileName { get; private set; }
        public string       infoFileName { get; private set; }
        public DateTime     date { get; private set; }
        public enum UserType
        {
            Unknown = 0,
            Internal,
            Customers
        }
        
        public UserType     userType { get; private set; }

        private static readonly string newFolderName   = "NewLogs";
        private static readonly string archiveFolderName   = "Archive";
        private static readonly string dudsFolderName  = "Duds";
        private static readonly string duplicatesFolderName = "Duplicates";

        /// <summary>
        /// Shared by all instances for the life of the process; entries are never removed, so each
        /// root can be registered only once.
        /// </summary>
        private static List<string> _rootFolderCollection = new List<string>();

        #region private members

        private string      _applicationFolderName = string.Empty;
        private string      _connectionString = string.Empty;

        /// <summary>
        /// Private so that instances come only from Create, which registers the root.
        /// </summary>
        private LogCentralFilePaths()
        {
            userType = UserType.Unknown;
        }
        #endregion


        #region static methods

        public static LogCentralFilePaths Create(string rootFolder, UserType userType)
        {
            LogCentralFilePaths foldersCollection=null;

            // end rootFolder with "\" if isn't already there
            if(!rootFolder.EndsWith("\\"))
            {
                rootFolder+="\\";
            }

            foldersCollection=new LogCentralFilePaths();
            foldersCollection.rootFolder=rootFolder;

            foldersCollection.rootFolder += userType.ToString() + "\\";
            foldersCollection.userType = userType;
    
            // An exact, case-sensitive string match, so D:\Logs and d:\logs count as different
            // roots.
            if (_rootFolderCollection.Contains(foldersCollection.rootFolder))
            {
                throw new ApplicationException("LogCentralFilePaths: Root folder already in collection.");
            }
            _rootFolderCollection.Add(foldersCollection.rootFolder);

            return foldersCollection;
        }
        #endregion

        #region public properties
        public string ConnectionString
        {
            get
            {
                if (string.IsNullOrEmpty(_connectionString))
                {
                    // we need application name to build connection string
                    if (string.IsNullOrEmpty(ApplicationFolderName))
                    {
                        throw new InvalidOperationException("Building connection string failed. ApplicationName not defined.");
                    }
                    // The catalog is the application folder name followed by the user type, so
                    // Survey with Internal gives SurveyInternal, on the local default server with
                    // Windows authentication. The value is cached until ApplicationFolderName
                    // changes.
                    _connectionString = "Data Source=.;Initial Catalog=" + ApplicationFolderName + userType.ToString() + ";Integrated Security=True";

                }
                return _connectionString;
            }
        }

        public string Logfile
        {
            set
            {
                sourceLogFilePath = value;
                sourceInfoFilePath = InfoFile.CreateInfoFileName(sourceLogFilePath);
                logFileName = Path.GetFileName(sourceLogFilePath);
                infoFileName = Path.GetFileName(sourceInfoFilePath);
                // A name without the serial_date_ pattern leaves date at MinValue, which HasDate
                // reports as false.
                date = InfoFile.DateFromFileName(sourceLogFilePath);
            }
        }

        public bool HasDate
        {
            get
            {
                return date != DateTime.MinValue;
            }
        }
        public string NewFolderPath
        {
            get
            {
                // Not under the application folder, so it does not depend on
                // ApplicationFolderName.
                return rootFolder+newFolderName+"\\";
            }
        }

        public string ApplicationFolderName
        {
            get
            {
                return _applicationFolderName;
            }
            set
            {
                // Clearing the cache makes the next ConnectionString read rebuild it with the new
                // name.
                if (value != _applicationFolderName)
                {
                    _applicationFolderName = value;
                    _connectionString = string.Empty;
                }
            }
        }

        public string ArchiveFolderPath
        {
            get
            {
                return rootFolder + ApplicationFolderName + "\\" + archiveFolderName + "\\";
            }
        }
        public string YearFolderPath
        {
            get
            {
                return ArchiveFolderPath + date.Year.ToString("0000") + "\\";
            }
        }
        public string MonthFolderPath
        {
            get
            {
                // Year is padded to four digits and month to two, so month 3 gives folder 03.
                return YearFolderPath + date.Month.ToString("00") + "\\";
            }
        }

        public string ArchivedFilePath
        {
            get
            {
                return MonthFolderPath + logFileName; 
            }
        }

        public string ArchivedInfoFilePath
        {
            get
            {
                return MonthFolderPath + infoFileName;
            }
        }

        public string DudsFolderPath
        {
            get
            {
                return rootFolder + dudsFolderName + "\\";
            }
        }

        public string DuplicatesFolderPath
        {
            get
            {
                return rootFolder + ApplicationFolderName + "\\" + duplicatesFolderName + "\\";
            }
        }
        #endregion

        #region methods

        public void CreateArchiveFoldersHierarchy()
        {
            // Depends on date, so Logfile must be set first; otherwise the MinValue date gives
            // folders 0001\01.
            if (!Directory.Exists(ArchiveFolderPath))
            {
                Directory.CreateDirectory(ArchiveFolderPath);
            }
            if (!Directory.Exists(YearFolderPath))
            {
                Directory.CreateDirectory(YearFolderPath);
            }
            if (!Directory.Exists(MonthFolderPath))
            {
                Directory.CreateDirectory(MonthFolderPath);
            }
        }
        public void CreateDudFolder()
        {
            if (!Directory.Exists(DudsFolderPath))
            {
                Directory.CreateDirectory(DudsFolderPath);
            }
        }

        public void CreateDuplicatesFolder()
        {
            if (!Directory.Exists(DuplicatesFolderPath))
            {
                Directory.CreateDirectory(DuplicatesFolderPath);
            }
        }
        #endregion
    }
}
