/*
 * Unit tests for the Common library: country list lookup and parsing, ISO week arithmetic, string
 * encryption round trips, gzip compression, .info file naming and reading, the size-capped
 * processing log, the folder and database layout of LogCentralFilePaths, and the plain-text and
 * XML forms of both user info kinds. Each test instance gets its own random folder under the temp
 * path, which Dispose removes, so names such as LogName can repeat across tests. The "Log"
 * collection makes xUnit run these tests one at a time alongside the other classes that use the
 * static Log.
 */
using System;
using System.IO;
using Brimeto.Survey.LogCentral.Common;
using Xunit;

namespace Brimeto.Survey.LogCentral.Tests
{
    [Collection("Log")]
    public class CommonTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each Fact, so every test starts with an empty folder of
        /// its own.
        /// </summary>
        private readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        /// <summary>
        /// The serial and the yyyyMMdd-HHmmss time are read back from this name in the InfoFile and
        /// path tests: serial SN123, time 12:00:00 on the first day of 2024.
        /// </summary>
        private const string LogName = "SN123_20240101-120000_00.log";

        public void Dispose() { Directory.Delete(_dir, true); }

        private string TempFile(string name) { return Path.Combine(_dir, name); }

        [Fact]
        public void CountryList_HoldsPlaceholderAndIsoCountries()
        {
            CountryList countries = CountryList.Instance;
            Assert.Equal("??", countries[0].Code);
            // Entry 0 is the "??" placeholder, so 250 entries mean 249 coded countries after it.
            Assert.Equal(250, countries.Count);
            Assert.Equal("Norway", countries.FromCode("NO").Name);
            Assert.Equal("NO", countries.FromName("Norway").Code);
            Assert.Equal("United States", CountryInfo.Parse("US").Name);
            // Parse accepts either a bare code or the "Name (CODE)" form and gives the same entry
            // for both.
            CountryInfo parsed = CountryInfo.Parse("United States (US)");
            Assert.Equal("US", parsed.Code);
            Assert.Equal("United States", parsed.Name);
            // An unknown code still gives an entry, with isDefined false, rather than null.
            Assert.False(countries.FromCode("QQ").isDefined);
        }

        [Fact]
        public void DateExtended_GivesIsoWeekAcrossYearEnds()
        {
            // Days run from Monday as 1 to Sunday as 7. That year's first ISO week starts on
            // Monday 1 January, so this Sunday is day 7 of week 1.
            DateExtended sunday = new DateExtended(new DateTime(2024, 1, 7));
            Assert.Equal(7, sunday.dayNumberOfWeek);
            Assert.Equal(1, sunday.monthNumberOfYear);
            Assert.Equal(7, sunday.dayNumberOfYear);
            Assert.Equal(1, sunday.weekNumberOfYear);
            // 1 January 2021 is a Friday, so its week belongs to the previous ISO year and is that
            // year's week 53.
            Assert.Equal(53, new DateExtended(new DateTime(2021, 1, 1)).weekNumberOfYear);
            // 30 December 2024 is a Monday whose week holds the following Thursday, so it is week
            // 1 of the next year, while 31 December 2023 is a Sunday that ends week 52.
            Assert.Equal(1, DateExtended.ISO_WeekNumber(2024, 12, 30));
            Assert.Equal(52, DateExtended.ISO_WeekNumber(2023, 12, 31));
        }

        [Fact]
        public void EncryptorDecryptor_RoundTrips()
        {
            // Only the round trip and a changed string are checked; the form of the encrypted text
            // is not pinned.
            string encrypted = EncryptorDecryptor.Encrypt("my own text");
            Assert.NotEqual("my own text", encrypted);
            Assert.Equal("my own text", EncryptorDecryptor.Decrypt(encrypted));
        }

        [Fact]
        public void Compressor_RoundTripsAndFailsCleanly()
        {
            string log = TempFile(LogName);
            File.WriteAllText(log, "line one\nline two\n");
            string gz = Compressor.CompressFile(log);
            Assert.Equal(log + ".gz", gz);
            // CompressFile keeps its source, so the original is deleted here to show the restored
            // text comes from the archive alone.
            File.Delete(log);
            Assert.Equal("line one\nline two\n", File.ReadAllText(Compressor.UncompressFile(gz)));

            string missing = TempFile("missing.log");
            // A missing input gives null and leaves no partial .gz behind; UncompressFile likewise
            // gives null for a missing archive.
            Assert.Null(Compressor.CompressFile(missing));
            Assert.False(File.Exists(missing + ".gz"));
            Assert.Null(Compressor.UncompressFile(missing + ".gz"));
        }

        [Fact]
        public void InfoFile_NamesAndElements()
        {
            string log = TempFile(LogName);
            // The date comes from the yyyyMMdd-HHmmss part of the name alone, and a name without
            // that part gives DateTime.MinValue rather than an exception.
            Assert.Equal(new DateTime(2024, 1, 1, 12, 0, 0), InfoFile.DateFromFileName(log));
            Assert.Equal("SN123", InfoFile.SerialNumberFromFileName("/data/" + LogName));
            Assert.Equal(DateTime.MinValue, InfoFile.DateFromFileName("/data/SN123.log"));

            // The info name is the full log path plus .info, so it always sits beside its log.
            string info = InfoFile.CreateInfoFileName(log);
            Assert.EndsWith(LogName + ".info", info);
            InfoFile writer = new InfoFile(info, FileAccess.Write);
            writer.WriteComment("Header");
            writer.WriteElement("City", "Bergen");
            writer.WriteElement("Time", "12:30");
            writer.Close();
            InfoFile reader = new InfoFile(info, FileAccess.Read);
            Assert.True(reader.StringExists("Header"));
            Assert.Equal("Bergen", reader.ReadElement("City"));
            Assert.Equal("12:30", reader.ReadElement("Time"));
            // An element absent from an existing file reads as an empty string, while a file that
            // does not exist gives null and StringExists false, so callers can tell the two cases
            // apart.
            Assert.Equal("", reader.ReadElement("Country"));
            reader.Close();

            InfoFile missing = new InfoFile(TempFile("none.info"), FileAccess.Read);
            Assert.Null(missing.ReadElement("City"));
            Assert.False(missing.StringExists("Header"));
        }

        [Fact]
        public void Log_CutsLargeLogAtOpenAndWritesLines()
        {
            string path = TempFile("processing.lclog");
            // 251000 bytes in all: 1000 a's followed by 250000 b's.
            File.WriteAllText(path, new string('a', 1000) + new string('b', 250000));
            // Opening with false leaves the oversized file whole, so it is still over 250000 bytes
            // after Close.
            Assert.True(Log.Open(path, false));
            Log.Close();
            Assert.True(new FileInfo(path).Length > 250000);

            // Opening with true cuts the file, now over the limit, so the a's at its start are
            // lost.
            Assert.True(Log.Open(path, true));
            Log.WriteLine("Started");
            // The second argument is appended to the text, giving "Files: 3".
            Log.WriteLine("Files: ", 3);
            Log.WriteProcessingStarted(LogName);
            Log.WriteParsingFinished(2);
            Log.WriteStoringFinished(2);
            Log.FilesArchived();
            Log.FilesMoved("Duds");
            Log.FileCopied("x.log");
            Log.CrashDetails("Failure", new InvalidOperationException("boom"));
            Log.Close();

            string text = File.ReadAllText(path);
            // the last 250000 bytes are kept: b's and the line that the first Open wrote
            Assert.StartsWith(new string('b', 249999) + Environment.NewLine + Environment.NewLine, text);
            // Each Log helper writes a fixed phrase; the check finds them anywhere in the text, so
            // their order and any timestamps are not pinned.
            foreach (string part in new[] { "Started", "Files: 3", "File: " + LogName, "2 parsed", "2 saved", "Archived", "Moved to Duds", "File copied: x.log", "Crash: Failure", "boom" })
            {
                Assert.Contains(part, text);
            }
        }

        [Fact]
        public void LogCentralFilePaths_LayoutAndFolders()
        {
            LogCentralFilePaths paths = LogCentralFilePaths.Create(_dir, LogCentralFilePaths.UserType.Internal);
            paths.Logfile = TempFile("SN123_20240315-101500_00.log");
            // The database catalog depends on the application folder name, so asking before it is
            // set throws.
            Assert.Throws<InvalidOperationException>(() => paths.ConnectionString);
            paths.ApplicationFolderName = "Survey";

            Assert.True(paths.HasDate);
            // Paths are joined with backslashes on every platform. The archive path adds the year
            // and month taken from the log name, here 2024\03 for a file from March.
            Assert.Equal(_dir + "\\Internal\\NewLogs\\", paths.NewFolderPath);
            Assert.Equal(_dir + "\\Internal\\Survey\\Archive\\2024\\03\\SN123_20240315-101500_00.log", paths.ArchivedFilePath);
            Assert.Equal(_dir + "\\Internal\\Duds\\", paths.DudsFolderPath);
            Assert.Equal(_dir + "\\Internal\\Survey\\Duplicates\\", paths.DuplicatesFolderPath);
            // The catalog name is the application folder name followed by the user type: "Survey"
            // plus "Internal".
            Assert.Equal("Data Source=.;Initial Catalog=SurveyInternal;Integrated Security=True", paths.ConnectionString);

            paths.CreateArchiveFoldersHierarchy();
            paths.CreateDudFolder();
            paths.CreateDuplicatesFolder();
            Assert.True(Directory.Exists(paths.MonthFolderPath));
            Assert.True(Directory.Exists(paths.DudsFolderPath));
            Assert.True(Directory.Exists(paths.DuplicatesFolderPath));

            // A second Internal instance for the same root throws ApplicationException, while a
            // Customers instance can still be created afterwards.
            Assert.Throws<ApplicationException>(() => LogCentralFilePaths.Create(_dir, LogCentralFilePaths.UserType.Internal));
            Assert.Equal(LogCentralFilePaths.UserType.Customers, LogCentralFilePaths.Create(_dir, LogCentralFilePaths.UserType.Customers).userType);
        }

        [Fact]
        public void CustomerInfo_RoundTripsPlainTextAndXml()
        {
            string text = TempFile("customer.txt");
            CustomerInfo customer = new CustomerInfo();
            customer.userEnteredCompanyName = "Fjord AS";
            customer.userEnteredCity = "Bergen";
            customer.userEnteredCountry = CountryList.Instance.FromCode("NO");
            customer.ToPlainText(text);
            // The header that ToPlainText writes is what lets GetUserInfoInstance choose
            // CustomerInfo.
            Assert.IsType<CustomerInfo>(UserInfo.GetUserInfoInstance(text));
            CustomerInfo read = CustomerInfo.ReadInfo(text);
            Assert.Equal("Fjord AS", read.userEnteredCompanyName);
            Assert.Equal("Bergen", read.userEnteredCity);
            // The plain text holds the country code only, which is read back as the full entry, so
            // Name is Norway again.
            Assert.Equal("Norway", read.userEnteredCountry.Name);

            // a customer that was never read from a file
            string xml = TempFile("customer.xml");
            customer.ToXml(xml);
            CustomerInfo fromXml = new CustomerInfo();
            Assert.True(fromXml.FromXml(xml));
            Assert.Equal("Fjord AS", fromXml.userEnteredCompanyName);
            Assert.Equal("Bergen", fromXml.userEnteredCity);
            Assert.Equal("NO", fromXml.userEnteredCountry.Code);

            // Hand-written XML that adds the lookup fields to the user-entered ones.
            File.WriteAllText(xml, "<LogCentralCustomer><UserEnteredCountry>SE</UserEnteredCountry><UserEnteredCity>Lund</UserEnteredCity>"
                + "<UserEnteredCompanyName>Ek AB</UserEnteredCompanyName><IP>10.1.2.3</IP><LookupCountry>DK</LookupCountry>"
                + "<LookupCity>Unknown(13)</LookupCity><LookupLatitude>55.7</LookupLatitude><LookupLongitude>12.6</LookupLongitude></LogCentralCustomer>");
            Assert.True(fromXml.FromXml(xml));
            Assert.Equal("Ek AB", fromXml.userEnteredCompanyName);
            Assert.Equal("Lund", fromXml.userEnteredCity);
            Assert.Equal("SE", fromXml.userEnteredCountry.Code);
            Assert.Equal("10.1.2.3", fromXml.ipAddress);
            Assert.Equal("Denmark", fromXml.lookupCountry.Name);
            // A LookupCity of "Unknown(13)" is read as the "??" placeholder.
            Assert.Equal("??", fromXml.lookupCity);
            Assert.Equal("12.6", fromXml.lookupLongitude);

            // Writing the XML-read object as plain text keeps the lookup fields, so both formats
            // carry the same data.
            fromXml.ToPlainText(text);
            CustomerInfo withLookup = CustomerInfo.ReadInfo(text);
            Assert.Equal("10.1.2.3", withLookup.ipAddress);
            Assert.Equal("DK", withLookup.lookupCountry.Code);
            Assert.Equal("55.7", withLookup.lookupLatitude);
            Assert.Equal("Ek AB", withLookup.userEnteredCompanyName);
        }

        [Fact]
        public void BrimetoUserInfo_RoundTripsAndKindsAreToldApart()
        {
            string text = TempFile("user.txt");
            // CreateUserInfoFile with true writes a file of the internal user kind that lacks
            // usable name and location, so isComplete reads false.
            Assert.IsType<BrimetoUserInfo>(UserInfo.CreateUserInfoFile(text, true));
            Assert.IsType<BrimetoUserInfo>(UserInfo.GetUserInfoInstance(text));
            Assert.False(BrimetoUserInfo.ReadInfo(text).isComplete);

            BrimetoUserInfo user = new BrimetoUserInfo();
            user.userName = "anna";
            user.location = "Oslo";
            // isComplete turns true once both name and location are set.
            Assert.True(user.isComplete);
            user.ToPlainText(text);
            BrimetoUserInfo read = BrimetoUserInfo.ReadInfo(text);
            Assert.Equal("anna", read.userName);
            Assert.Equal("Oslo", read.location);

            string xml = TempFile("user.xml");
            user.ToXml(xml);
            BrimetoUserInfo fromXml = new BrimetoUserInfo();
            Assert.True(fromXml.FromXml(xml));
            Assert.Equal("anna", fromXml.userName);
            Assert.Equal("Oslo", fromXml.location);
            // CustomerInfo.FromXml refuses XML of the internal user kind, so the two kinds cannot
            // be mistaken for each other.
            Assert.False(new CustomerInfo().FromXml(xml));

            UserInfo.CreateUserInfoFile(text, false);
            Assert.IsType<CustomerInfo>(UserInfo.GetUserInfoInstance(text));
            File.WriteAllText(text, "no header\n");
            // Without a recognised header GetUserInfoInstance returns null, and ReadInfo on a
            // missing file returns null as well.
            Assert.Null(UserInfo.GetUserInfoInstance(text));
            Assert.Null(BrimetoUserInfo.ReadInfo(TempFile("none.txt")));
        }
    }
}
