/*
 * UI and copy tests for the settings dialog and LocalCopier. Each form test sets
 * Settings.Default.UserType to pick internal or customer mode, shows the form, edits controls
 * found by name and presses the accept or cancel button, then checks what was saved to
 * Program.userInfoFilePath. The static constructor redirects the XDG config and data folders, so
 * everything the program saves goes under the temp path. The copier test points RAPI_DEVICE at a
 * temporary device folder.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Brimeto.Survey.LogCentral.Common;
using Brimeto.Survey.LogCentral.FtpCopier;
using Brimeto.Survey.LogCentral.FtpCopier.Properties;
using Xunit;

namespace Brimeto.Survey.LogCentral.Tests
{
    // LocalCopier writes to the shared Log
    [Collection("Log")]
    public class SettingsFormTests
    {
        /// <summary>
        /// Runs once, before the first test in the class, so Program.userInfoFilePath is computed
        /// only after the redirect.
        /// </summary>
        static SettingsFormTests()
        {
            // the program's repository folder lands in a temporary home, not the real one
            string home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, ".config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(home, ".local"));
        }

        private static SettingsForm ShowForm()
        {
            SettingsForm form = new SettingsForm();
            form.Show();
            // DoEvents lets pending show and layout messages run before the test reads the
            // controls.
            Application.DoEvents();
            return form;
        }

        private static T Field<T>(Form form, string name) where T : Control
        {
            // Find with true searches nested controls, reaching fields inside the panel and inside
            // the customer control; indexing [0] throws if no control has that name.
            return (T)form.Controls.Find(name, true)[0];
        }

        [Fact]
        public void InternalUser_EditsNameAndLocation()
        {
            Settings.Default.UserType = "BrimetoInternal";
            // Guards that the file written next lands in the temporary home and not the real one.
            Assert.StartsWith(Path.GetTempPath(), Program.userInfoFilePath);
            BrimetoUserInfo user = new BrimetoUserInfo();
            user.userName = "anna";
            user.location = "Oslo";
            user.ToPlainText(Program.userInfoFilePath);

            using (SettingsForm form = ShowForm())
            {
                Assert.Equal("anna", Field<TextBox>(form, "userNameField").Text);
                Assert.Equal("Oslo", Field<TextBox>(form, "locationField").Text);
                Field<TextBox>(form, "userNameField").Text = "bert";
                Field<TextBox>(form, "locationField").Text = "Bergen";
                ((Button)form.AcceptButton).PerformClick();
            }
            // Reading after the using block shows that the OK click saved the file before the form
            // was disposed.
            BrimetoUserInfo saved = BrimetoUserInfo.ReadInfo(Program.userInfoFilePath);
            Assert.Equal("bert", saved.userName);
            Assert.Equal("Bergen", saved.location);
        }

        [Fact]
        public void Customer_DetailsShowAgainAfterOk()
        {
            Settings.Default.UserType = "Customer";
            // Deleting the file makes the first form start empty, so the values the second form
            // shows can only come from the first OK.
            File.Delete(Program.userInfoFilePath);

            using (SettingsForm form = ShowForm())
            {
                Field<TextBox>(form, "companyNameField").Text = "Fjord AS";
                Field<TextBox>(form, "cityField").Text = "Bergen";
                Field<ComboBox>(form, "countryField").SelectedItem = CountryList.Instance.FromCode("NO");
                ((Button)form.AcceptButton).PerformClick();
            }
            using (SettingsForm form = ShowForm())
            {
                Assert.Equal("Fjord AS", Field<TextBox>(form, "companyNameField").Text);
                Assert.Equal("Bergen", Field<TextBox>(form, "cityField").Text);
                Assert.Equal("Norway", ((CountryInfo)Field<ComboBox>(form, "countryField").SelectedItem).Name);
                ((Button)form.CancelButton).PerformClick();
            }
        }

        [Fact]
        public void LocalCopier_SecondConnectionCopiesEachDeviceFileOnce()
        {
            string device = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            Directory.CreateDirectory(Path.Combine(device, "Brimeto Data"));
            File.WriteAllText(Path.Combine(device, "DllGetSerialNumber"), "SN5");
            File.WriteAllText(Path.Combine(device, "Brimeto Data", "a.log"), "device log");
            Environment.SetEnvironmentVariable("RAPI_DEVICE", device);
            Log.Open(Path.Combine(device, "copier.lclog"), false);

            LocalCopier copier = new LocalCopier();
            copier.Run();
            // the copy is uploaded and deleted, then the device connects again
            Assert.Single(LocalCopier.GetFilesOnPC()).Delete();
            // Connecting again raises RAPIConnected; afterwards exactly one copy must be on the
            // PC, not none and not two.
            copier.Rapi.Connect(true, 2);
            FileInfo copied = Assert.Single(LocalCopier.GetFilesOnPC());
            copied.Delete();
            Log.Close();
            Directory.Delete(device, true);
        }
    }
}
