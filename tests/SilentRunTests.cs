/*
 * End-to-end tests that run the built copier with -silent as a separate mono process and check
 * what lands in the upload folders, the repository folder and the copier log. CopierRun copies the
 * program beside a rewritten config, picks a free loopback port, can start a Python FTP server on
 * it with or without TLS, and gives each run its own HOME, so runs never see the real user's
 * files. Tests write the user info and device files first, then call Run. Run fails the test, with
 * the copier log as the message, when the exit code is not zero.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Brimeto.Survey.LogCentral.Tests
{
    /// <summary>
    /// One run of the built FTPCopier.exe as a process: its own copy of the program and its
    /// .exe.config pointing the servers at a free port on this machine, its own HOME, a device
    /// folder for the RAPI stand-in and, when asked for, the FTP server from stubs/.
    /// </summary>
    internal sealed class CopierRun : IDisposable
    {
        /// <summary>
        /// Root of everything the run touches; Dispose deletes it whole.
        /// </summary>
        public readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        public string Home { get { return Path.Combine(Dir, "home"); } }
        /// <summary>
        /// With HOME redirected, this is where the copier keeps UserInfo.txt, FTPCopier.lclog and
        /// the logs it copies.
        /// </summary>
        public string Repository { get { return Path.Combine(Home, ".config", "Brimeto", "Brimeto Solution Improvement Program"); } }
        public string Device { get { return Path.Combine(Dir, "device"); } }
        public string Served { get { return Path.Combine(Dir, "served"); } }
        /// <summary>
        /// Reads the file anew on each access, so it always reflects the latest run.
        /// </summary>
        public string CopierLog { get { return File.ReadAllText(Path.Combine(Repository, "FTPCopier.lclog")); } }
        private readonly int _port;
        private Process _server;

        public CopierRun()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            // Every dll except the xunit ones plus the exe is copied, so the process runs from Dir
            // with the rewritten config beside it.
            foreach (string file in Directory.GetFiles(bin, "*.dll").Where(f => !Path.GetFileName(f).StartsWith("xunit")).Concat(new[] { Path.Combine(bin, "FTPCopier.exe") }))
            {
                File.Copy(file, Path.Combine(Dir, Path.GetFileName(file)));
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Binding port 0 lets the system choose a free port; the listener is stopped at once
            // so the server can bind that same port.
            _port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string server = "ftp://localhost:" + _port;
            // Both server addresses in the shipped config are replaced, so internal and customer
            // uploads go to the same local server.
            File.WriteAllText(Path.Combine(Dir, "FTPCopier.exe.config"), File.ReadAllText(Path.Combine(bin, "FTPCopier.exe.config"))
                .Replace("ftp://internal-server.example", server).Replace("ftp://upload-server.example:990", server));
            Directory.CreateDirectory(Repository);
            // the upload folders that the servers hold
            Directory.CreateDirectory(Path.Combine(Served, "Internal", "NewLogs"));
            Directory.CreateDirectory(Path.Combine(Served, "CustomerLogs"));
        }

        public void StartServer(bool tls)
        {
            // The script gets the folder to serve and the port, plus the certificate path when TLS
            // is wanted.
            string args = "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ftpserver.py") + "\" \"" + Served + "\" " + _port;
            if (tls)
            {
                string cert = Path.Combine(Dir, "cert.pem");
                // Key and certificate go into one PEM file, issued for localhost.
                Execute("openssl", "req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN=localhost -addext subjectAltName=DNS:localhost -keyout \"" + cert + "\" -out \"" + cert + "\"");
                // cert-sync adds the certificate to Mono's per-user store; Execute points HOME at
                // the temporary home, so this is the store the copier process reads.
                Execute("cert-sync", "--user \"" + cert + "\"");
                args += " \"" + cert + "\"";
            }
            _server = Process.Start(new ProcessStartInfo("/usr/bin/python3", args) { UseShellExecute = false });
            // Polls up to 100 times at 100 ms intervals, about ten seconds, until a TCP connection
            // succeeds.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", _port).Close();
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new TimeoutException("FTP server did not start");
        }

        public void WriteUserInfo(string text)
        {
            File.WriteAllText(Path.Combine(Repository, "UserInfo.txt"), text);
        }

        public void WriteDeviceFile(string path, string content)
        {
            string full = Path.Combine(Device, path);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.WriteAllText(full, content);
        }

        /// <summary>Runs FTPCopier.exe with the given arguments, as an internal user when domain is set.</summary>
        public void Run(string arguments, string domain)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "FTPCopier.exe " + arguments) { UseShellExecute = false, WorkingDirectory = Dir };
            // Removing the inherited value first means a null domain never picks up the machine's
            // own.
            start.EnvironmentVariables.Remove("USERDNSDOMAIN");
            if (domain != null)
            {
                start.EnvironmentVariables["USERDNSDOMAIN"] = domain;
            }
            // The folder need not exist; without it the RAPI layer reports no device present.
            start.EnvironmentVariables["RAPI_DEVICE"] = Device;
            using (Process copier = Execute(start))
            {
                // The copier log is passed as the assertion message, so a failing run shows what
                // the copier recorded.
                Assert.True(copier.ExitCode == 0, CopierLog);
            }
        }

        private Process Execute(string file, string arguments)
        {
            return Execute(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
        }

        private Process Execute(ProcessStartInfo start)
        {
            // Every process, openssl and cert-sync included, gets the temporary HOME with the XDG
            // variables removed so their defaults follow it; MONO_IOMAP=all makes Mono accept
            // backslashes and mismatched case in paths.
            start.EnvironmentVariables["HOME"] = Home;
            start.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
            start.EnvironmentVariables.Remove("XDG_DATA_HOME");
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            Process process = Process.Start(start);
            if (start.RedirectStandardOutput)
            {
                // Both streams are read to the end before waiting, so the child is not left
                // blocked on a full pipe.
                process.StandardOutput.ReadToEnd();
                process.StandardError.ReadToEnd();
            }
            // A process still running after 60 seconds is killed and reported as a timeout naming
            // its command line.
            if (!process.WaitForExit(60000))
            {
                process.Kill();
                throw new TimeoutException(start.FileName + " " + start.Arguments);
            }
            return process;
        }

        public void Dispose()
        {
            // The server runs until killed; waiting for its exit lets the folder it serves be
            // deleted.
            if (_server != null && !_server.HasExited)
            {
                _server.Kill();
                _server.WaitForExit();
            }
            Directory.Delete(Dir, true);
        }
    }

    public class SilentRunTests
    {
        /// <summary>
        /// Exact user info files; uploads must carry them byte for byte as .info files and leave
        /// UserInfo.txt unchanged.
        /// </summary>
        private const string InternalUser = "# LogCentralBrimetoUser\nUserName: anna\nLocation: Oslo\n";
        private const string Customer = "# LogCentralCustomer\nUserEnteredCountry: NO\nUserEnteredCity: Bergen\nUserEnteredCompanyName: Fjord AS\n";

        [Fact]
        public void Internal_CopiesFromDeviceAndUploadsWithInfo()
        {
            using (CopierRun run = new CopierRun())
            {
                run.StartServer(false);
                run.WriteUserInfo(InternalUser);
                run.WriteDeviceFile("DllGetSerialNumber", "SN777\n");
                run.WriteDeviceFile("Brimeto Data/a.log", "hello");
                run.WriteDeviceFile("Brimeto Data/sub/b.log", "world!");
                // Of the four device files only the two non-empty .log files arrive: empty.log is
                // logged as already copied and notes.txt is left out.
                run.WriteDeviceFile("Brimeto Data/empty.log", "");
                run.WriteDeviceFile("Brimeto Data/notes.txt", "not a log");

                run.Run("-silent", "BRIMETOCORP.EXAMPLE");

                string folder = Path.Combine(run.Served, "Internal", "NewLogs");
                string[] logs = Directory.GetFiles(folder, "*.log").OrderBy(f => f).ToArray();
                Assert.Equal(2, logs.Length);
                // The serial read from the device prefixes each name, and the timestamp part is
                // only matched by pattern.
                Assert.Matches(@"^SN777_\d{8}-\d{6}_00\.log$", Path.GetFileName(logs[0]));
                Assert.Equal(new[] { "hello", "world!" }, logs.Select(File.ReadAllText).OrderBy(s => s));
                foreach (string log in logs)
                {
                    Assert.Equal(InternalUser, File.ReadAllText(log + ".info"));
                }
                // A successful upload leaves no .log copies behind in the repository.
                Assert.Empty(Directory.GetFiles(run.Repository, "*.log"));
                Assert.Contains("File already copied: \\Brimeto Data\\empty.log", run.CopierLog);
            }
        }

        [Fact]
        public void Customer_UploadsOverFtpsAndKeepsDetails()
        {
            using (CopierRun run = new CopierRun())
            {
                run.StartServer(true);
                run.WriteUserInfo(Customer);
                // A log already waiting in the repository is uploaded even though no device is
                // present.
                File.WriteAllText(Path.Combine(run.Repository, "SN1_20240101-120000_00.log"), "customer data");

                run.Run("-silent -customer", null);

                string folder = Path.Combine(run.Served, "CustomerLogs");
                Assert.Equal("customer data", File.ReadAllText(Path.Combine(folder, "SN1_20240101-120000_00.log")));
                Assert.Equal(Customer, File.ReadAllText(Path.Combine(folder, "SN1_20240101-120000_00.log.info")));
                // The user info file is left exactly as written.
                Assert.Equal(Customer, File.ReadAllText(Path.Combine(run.Repository, "UserInfo.txt")));
                Assert.Contains("No device", run.CopierLog);
            }
        }

        [Fact]
        public void FailedUpload_KeepsRecentFilesDropsOldOnesAndCopiesNothingTwice()
        {
            using (CopierRun run = new CopierRun())
            {
                // No server is started, so every upload in this test fails.
                run.WriteUserInfo(Customer);
                string recent = Path.Combine(run.Repository, "SN1_20240101-120000_00.log");
                string old = Path.Combine(run.Repository, "SN1_20230101-120000_00.log");
                File.WriteAllText(recent, "recent");
                File.WriteAllText(old, "old");
                // Backdated so that the copier treats it as old and deletes it after the failed
                // upload, while the recent file is kept for a later try.
                File.SetLastWriteTime(old, DateTime.Now.AddMonths(-7));
                // A copier log of 64001 bytes; after the failed uploads it must still start with
                // the x's.
                File.WriteAllText(Path.Combine(run.Repository, "FTPCopier.lclog"), new string('x', 64000) + "\n");
                run.WriteDeviceFile("DllGetSerialNumber", "SN9");
                run.WriteDeviceFile("Brimeto Data/a.log", "from device");

                // The second run must find the device file already copied, so only one SN9 copy
                // exists.
                run.Run("-silent -customer", null);
                run.Run("-silent -customer", null);

                Assert.True(File.Exists(recent));
                Assert.False(File.Exists(old));
                Assert.Contains("Deleted old log file: SN1_20230101-120000_00.log", run.CopierLog);
                Assert.Contains("Upload error", run.CopierLog);
                Assert.StartsWith(new string('x', 64000), run.CopierLog);
                Assert.Contains("Log recreated after upload", run.CopierLog);
                string[] copied = Directory.GetFiles(run.Repository, "SN9_*.log");
                Assert.Single(copied);
                Assert.Equal("from device", File.ReadAllText(copied[0]));
                Assert.Contains("File already copied: \\Brimeto Data\\a.log", run.CopierLog);

                // a device whose serial number cannot be read gives nothing
                File.Delete(Path.Combine(run.Device, "DllGetSerialNumber"));
                run.WriteDeviceFile("Brimeto Data/b.log", "new");
                run.Run("-silent -customer", null);
                // With no serial number nothing new is copied, so b.log never shows up and there
                // is still a single SN9 file.
                Assert.Contains("GetSerialNumber failed", run.CopierLog);
                Assert.Single(Directory.GetFiles(run.Repository, "SN9_*.log"));
            }
        }

        [Fact]
        public void LargeCopierLog_IsUploadedAndRestarted()
        {
            using (CopierRun run = new CopierRun())
            {
                run.StartServer(false);
                run.WriteUserInfo(InternalUser);
                // Seeds a copier log of 64001 bytes, which the run uploads and then restarts.
                File.WriteAllText(Path.Combine(run.Repository, "FTPCopier.lclog"), new string('x', 64000) + "\n");

                run.Run("-silent", "brimetocorp.example");

                string uploaded = File.ReadAllText(Path.Combine(run.Served, "Internal", "NewLogs", "FTPCopier.lclog"));
                Assert.StartsWith(new string('x', 64000), uploaded);
                Assert.Contains("Closing log file for upload", uploaded);
                // After the restart the local log holds only the few lines of this run.
                Assert.True(run.CopierLog.Length < 1000);
                Assert.Contains("Log recreated after upload", run.CopierLog);
            }
        }
    }
}
