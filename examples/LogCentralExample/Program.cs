// Example: what the Common library makes of a received log file and the .info file beside it.
// usage: mono LogCentralExample.exe ROOT_FOLDER LOG_FILE
using System;
using System.IO;
using Brimeto.Survey.LogCentral.Common;

internal static class Program
{
    private static void Main(string[] args)
    {
        // Both arguments are required; with fewer, the array access throws
        // IndexOutOfRangeException before any folder or log is created.
        string root = args[0], logFile = args[1];
        Directory.CreateDirectory(root);
        // Passing true cuts an existing large log at open so only its tail is kept, as CommonTests
        // shows for a 251000-byte file reduced to its last 250000 bytes.
        Log.Open(Path.Combine(root, "Processing.lclog"), true);

        string infoFile = InfoFile.CreateInfoFileName(logFile);
        UserInfo userInfo = UserInfo.GetUserInfoInstance(infoFile);
        LogCentralFilePaths.UserType userType = LogCentralFilePaths.UserType.Unknown;
        // GetUserInfoInstance picks the class from the info file's header and gives null when
        // there is none. The type is set only when that class then parses the whole file, so a
        // null or unreadable file leaves it Unknown.
        if (userInfo is CustomerInfo customer && customer.FromPlainText(infoFile))
        {
            userType = LogCentralFilePaths.UserType.Customers;
            Console.WriteLine("Customer: " + customer.userEnteredCompanyName + ", " + customer.userEnteredCity + ", "
                + CountryList.Instance.FromCode(customer.userEnteredCountry.Code).Name);
        }
        else if (userInfo is BrimetoUserInfo user && user.FromPlainText(infoFile))
        {
            userType = LogCentralFilePaths.UserType.Internal;
            Console.WriteLine("Internal user: " + user.userName + ", " + user.location + (user.isComplete ? "" : " (incomplete)"));
        }
        Log.WriteLine("User type: " + userType);

        LogCentralFilePaths paths = LogCentralFilePaths.Create(root, userType);
        paths.Logfile = logFile;
        // ConnectionString throws InvalidOperationException until ApplicationFolderName is set, so
        // this must come before the printouts below.
        paths.ApplicationFolderName = "Survey";
        Console.WriteLine("Date: " + paths.date + ", serial: " + InfoFile.SerialNumberFromFileName(logFile)
            + ", ISO week: " + new DateExtended(paths.date).weekNumberOfYear);
        Console.WriteLine("Archive: " + paths.ArchivedFilePath + ".gz");
        Console.WriteLine("Connection string: " + paths.ConnectionString);

        paths.CreateArchiveFoldersHierarchy();
        // CompressFile writes the log's path plus .gz beside it and returns that path, which is
        // then moved into the month folder created on the line above.
        string compressed = Compressor.CompressFile(logFile);
        File.Move(compressed, paths.ArchivedFilePath + ".gz");
        Log.WriteLine("Archive: " + paths.ArchivedFilePath + ".gz");
        Log.WriteProcessingStarted(Path.GetFileName(logFile));
        Log.FilesArchived();
        Log.Close();
    }
}
