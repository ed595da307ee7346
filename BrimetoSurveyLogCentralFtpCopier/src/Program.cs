/*
 * Entry point for a single-instance tool that shows a settings window or, with -silent, copies
 * device logs locally and then runs the FTP copier. Main opens a log file in the shared repository
 * folder and parses the options. SetUserMode then decides whether the user is internal or a
 * customer. That choice, read back through internalUserMode, selects the user info file format and
 * the FTP server and folder. The static fields hold the parsed flags and paths under the
 * application data folder, and other classes such as LocalCopier read them.
 */
namespace Brimeto.Survey.LogCentral.FtpCopier
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Reflection;
	using System.Windows.Forms;

	using Common;
	using Properties;

	internal static class Program
	{
		public static Boolean silentMode = false;
		public static Boolean forceCustomerMode = false;
        public static Boolean ftpOnly = false;
		/// <summary>
		/// Shared repository folder. The static constructor creates it, and LocalCopier copies
		/// device logs into it.
		/// </summary>
		public static String localRepositoryFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
																							@"\Brimeto\Brimeto Solution Improvement Program";
		public static String userInfoFilePath = localRepositoryFolder + @"\" + Settings.Default.UserInfoFileName;
		public static String copierLogFilePath =localRepositoryFolder + @"\FTPCopier.lclog";

		static Program()
		{
			if (!Directory.Exists(localRepositoryFolder))
			{
				Directory.CreateDirectory(localRepositoryFolder);
			}
		}

		// -------------------------------------------------------------------------
		[STAThread]
		private static void Main(String[] args)
		{
			// A second launch returns at once, before settings or the log file are touched.
			if (AnotherInstanceIsRunning())
			{
				return;
			}

			// Upgrade carries user settings over from an earlier installed build before any of
			// them are read, once after each update; SetUserMode saves the cleared flag.
			if (Settings.Default.UpgradeRequired)
			{
				Settings.Default.Upgrade();
				Settings.Default.UpgradeRequired = false;
			}
			// If the log file cannot be opened, the program exits without doing anything else.
			if (!Log.Open(copierLogFilePath, true))
			{
				return;
			}

            try
            {
                Log.WriteLine("### TSIP FTPCopier v" + Assembly.GetExecutingAssembly().GetName().Version.ToString());
                Log.WriteLine("Command line options: " + String.Join(", ", args));

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                // Options must be parsed before SetUserMode runs, because -customer has to
                // override the domain check there.
                ParseCommandline(args);
                SetUserMode();
                if (silentMode)
                {
                    CopySilently();
                }
                else
                {
                    Log.WriteLine("Settings window shown");
                    Application.Run(new SettingsForm());
                }

                Log.WriteLine("Exited");
            }
            catch (Exception e)
            {
                Log.CrashDetails("Main exception handler", e);
            }
        }

		// -------------------------------------------------------------------------
		private static Boolean AnotherInstanceIsRunning()
		{
			String currentProcessName = Process.GetCurrentProcess().ProcessName;
			Process[] processesByName = Process.GetProcessesByName(currentProcessName);
			// The list includes this process, so more than one entry means another process with
			// the same name is running.
			if (processesByName.Length > 1)
			{
				return true;
			}
			return false;
		}

		// -------------------------------------------------------------------------
		private static void SetUserMode()
		{
			// If neither -customer nor a domain match applies, UserType keeps its previously saved
			// value.
			if (forceCustomerMode)
			{
				Settings.Default.UserType = "Customer";
			}
			else if (UserInfo.isInBrimetoDomain)
			{
				Settings.Default.UserType = "BrimetoInternal";
			}

			if (internalUserMode)
			{
				BrimetoUserInfo brimetoUserInfo = new BrimetoUserInfo();
				// A missing file, or one FromPlainText cannot read, is replaced with a new one. A
				// readable file is written back in place.
				if (!File.Exists(userInfoFilePath) || !brimetoUserInfo.FromPlainText(userInfoFilePath))
				{
					UserInfo.CreateUserInfoFile(userInfoFilePath, internalUserMode);
				}
				else
				{
					brimetoUserInfo.ToPlainText(userInfoFilePath);
				}
				Log.WriteLine("Brimeto internal user: " + Environment.UserName);
			}
			else
			{
				CustomerInfo customerInfo = new CustomerInfo();
				// As in the internal branch: a missing or unreadable file is recreated, one that
				// parses is read and written back.
				if (File.Exists(userInfoFilePath) && customerInfo.FromPlainText(userInfoFilePath))
				{
					customerInfo.ToPlainText(userInfoFilePath);
				}
				else
				{
					UserInfo.CreateUserInfoFile(userInfoFilePath, internalUserMode);
				}
				Log.WriteLine("Customer");
			}

			// Saves UserType together with the UpgradeRequired flag that Main cleared.
			Settings.Default.Save();
		}

		// -------------------------------------------------------------------------
		private static void ParseCommandline(String[] args)
		{
			if (args.Length == 0)
			{
				return;
			}

			foreach (String arg in args)
			{
				// Only arguments starting with '-' are considered. The rest of the argument is
				// lower-cased, so -Silent works, and unknown options are ignored.
				if (arg[0] == '-')
				{
					String parameter = arg.Remove(0, 1).ToLower();
					switch (parameter)
					{
						case "silent":
							silentMode = true;
							break;
						case "customer":
							forceCustomerMode = true;
							break;
					}
				}
			}
		}

		// ---------------------------------------------------------------------
		internal static void CopySilently()
		{
			if (internalUserMode)
			{
				BrimetoUserInfo brimetoUserInfo = new BrimetoUserInfo();
				brimetoUserInfo.FromPlainText(userInfoFilePath);
				// An internal user whose info is incomplete sees the settings form as a modal
				// dialog before any copying starts.
				if (!brimetoUserInfo.isComplete)
				{
					SettingsForm form = new SettingsForm();
					form.ShowDialog();
				}
			}
			// Run only starts the device connection. The FTP copier is created and run straight
			// after it.
			LocalCopier localDataCopier = new LocalCopier();
			localDataCopier.Run();
            FTPCopier serverDataCopier = new FTPCopier();
            serverDataCopier.Run();
		}

		// ---------------------------------------------------------------------
		public static String GetServerAddress()
		{
			String destination;
			String serverAddress;
			String destinationDir;
			
			// For example, server S and folder D give "S/D/". Only the folder part is written to
			// the log.
			if (internalUserMode)
			{
                serverAddress = Settings.Default.TestersFTPServer + "/";
				destinationDir = Settings.Default.TestersDestinationFolder + "/";
			}
			else
			{
                serverAddress = Settings.Default.CustomerFTPServer + "/";
				destinationDir = Settings.Default.CustomersDestinationFolder + "/";
			}
			destination = serverAddress + destinationDir;
			Log.WriteLine("Destination: " + destinationDir);
			return destination;
		}

		// -------------------------------------------------------------------------
		public static Boolean internalUserMode
		{
			// Computed on every read from the saved UserType, so it reflects whatever SetUserMode
			// last stored.
			get { return (Settings.Default.UserType == "BrimetoInternal"); }
		}

		// -------------------------------------------------------------------------
		public static DateTime RetrieveLinkerTimestamp()
		{
			// Reads the file of the assembly that called this method, which need not be this
			// assembly.
			String filePath = Assembly.GetCallingAssembly().Location;
			// Only the first 2048 bytes are read, so both offsets used below must fall inside that
			// buffer.
			Byte[] header = new Byte[2048];
			Stream fileStream = null;
			try
			{
				fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
				fileStream.Read(header, 0, header.Length);
			}
			finally
			{
				if (fileStream != null)
				{
					fileStream.Close();
				}
			}
			// The 32-bit value at offset 0x3C gives a position i. The 32-bit value 8 bytes past i
			// is taken as seconds since 1970.
			Int32 i = BitConverter.ToInt32(header, 0x3C);
			Int32 secondsSince1970 = BitConverter.ToInt32(header, i + 8);
			DateTime linkerTimestamp = new DateTime(1970, 1, 1, 0, 0, 0);
			linkerTimestamp = linkerTimestamp.AddSeconds(secondsSince1970);
			// Adds the local UTC offset for that moment, turning the value into local time.
			linkerTimestamp = linkerTimestamp.AddHours(TimeZone.CurrentTimeZone.GetUtcOffset(linkerTimestamp).TotalHours);
			return linkerTimestamp;
		}
	}
}
