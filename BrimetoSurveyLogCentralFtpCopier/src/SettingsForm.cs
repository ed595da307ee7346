/*
 * Settings dialog that shows the program version and build time, then either the name-and-location
 * panel or the customer details control, depending on Program.internalUserMode. The constructor
 * fills the internal fields from the user info file when that file can be read. OK writes the
 * shown values back through the matching info type and closes with DialogResult.OK. Cancel closes
 * without saving anything.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

using Brimeto.Survey.LogCentral.Common;

namespace Brimeto.Survey.LogCentral.FtpCopier
{
    public partial class SettingsForm : Form
    {
        public SettingsForm()
        {
            InitializeComponent();

            versionLabel.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version
                              + ", built " + Program.RetrieveLinkerTimestamp();

            // Internal users give name and location; customers their company, city and country.
            internalUserPanel.Visible = Program.internalUserMode;
            // The customer control sits at the same spot as the internal panel, so these two flags
            // must stay opposite or the controls overlap.
            customerInfoForm.Visible = !Program.internalUserMode;
            if (Program.internalUserMode)
            {
                // ReadInfo gives null for a file it cannot read, such as a missing one, so the
                // fields then stay empty.
                BrimetoUserInfo brimetoUserInfo = BrimetoUserInfo.ReadInfo(Program.userInfoFilePath);
                if (null != brimetoUserInfo)
                {
                    userNameField.Text = brimetoUserInfo.userName;
                    locationField.Text = brimetoUserInfo.location;
                }
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            if (Program.internalUserMode)
            {
                BrimetoUserInfo brimetoUserInfo = new BrimetoUserInfo();
                brimetoUserInfo.userName = userNameField.Text;
                brimetoUserInfo.location = locationField.Text;
                brimetoUserInfo.ToPlainText(Program.userInfoFilePath);
            }
            else
            {
                customerInfoForm.SaveUserInfo();
            }
            // DialogResult is set before Close so that a caller using ShowDialog sees OK; the
            // Cancel handler does the same with Cancel.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
