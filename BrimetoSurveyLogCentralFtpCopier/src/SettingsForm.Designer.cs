namespace Brimeto.Survey.LogCentral.FtpCopier {
    partial class SettingsForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.bannerPicture = new System.Windows.Forms.PictureBox();
            this.versionLabel = new System.Windows.Forms.Label();
            this.internalUserPanel = new System.Windows.Forms.Panel();
            this.userNameLabel = new System.Windows.Forms.Label();
            this.userNameField = new System.Windows.Forms.TextBox();
            this.locationLabel = new System.Windows.Forms.Label();
            this.locationField = new System.Windows.Forms.TextBox();
            this.customerInfoForm = new Brimeto.Survey.LogCentral.FtpCopier.CustomerInfoForm();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.internalUserPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // bannerPicture
            // 
            this.bannerPicture.Image = global::Brimeto.Survey.LogCentral.FtpCopier.Properties.Resources.BrimetoInstallerBanner;
            this.bannerPicture.Location = new System.Drawing.Point(0, 0);
            this.bannerPicture.Name = "bannerPicture";
            this.bannerPicture.Size = new System.Drawing.Size(400, 60);
            this.bannerPicture.TabStop = false;
            // 
            // versionLabel
            // 
            this.versionLabel.Location = new System.Drawing.Point(12, 66);
            this.versionLabel.Name = "versionLabel";
            this.versionLabel.Size = new System.Drawing.Size(376, 17);
            // 
            // internalUserPanel
            // 
            this.internalUserPanel.Controls.Add(this.userNameLabel);
            this.internalUserPanel.Controls.Add(this.userNameField);
            this.internalUserPanel.Controls.Add(this.locationLabel);
            this.internalUserPanel.Controls.Add(this.locationField);
            this.internalUserPanel.Location = new System.Drawing.Point(12, 88);
            this.internalUserPanel.Name = "internalUserPanel";
            this.internalUserPanel.Size = new System.Drawing.Size(376, 130);
            this.internalUserPanel.TabIndex = 0;
            // 
            // userNameLabel
            // 
            this.userNameLabel.Location = new System.Drawing.Point(3, 6);
            this.userNameLabel.Name = "userNameLabel";
            this.userNameLabel.Size = new System.Drawing.Size(100, 17);
            this.userNameLabel.Text = "User name";
            // 
            // userNameField
            // 
            this.userNameField.Location = new System.Drawing.Point(110, 3);
            this.userNameField.Name = "userNameField";
            this.userNameField.Size = new System.Drawing.Size(240, 20);
            this.userNameField.TabIndex = 1;
            // 
            // locationLabel
            // 
            this.locationLabel.Location = new System.Drawing.Point(3, 32);
            this.locationLabel.Name = "locationLabel";
            this.locationLabel.Size = new System.Drawing.Size(100, 17);
            this.locationLabel.Text = "Location";
            // 
            // locationField
            // 
            this.locationField.Location = new System.Drawing.Point(110, 29);
            this.locationField.Name = "locationField";
            this.locationField.Size = new System.Drawing.Size(240, 20);
            this.locationField.TabIndex = 2;
            // 
            // customerInfoForm
            // 
            this.customerInfoForm.Location = new System.Drawing.Point(12, 88);
            this.customerInfoForm.Name = "customerInfoForm";
            this.customerInfoForm.TabIndex = 1;
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(232, 226);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(313, 226);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // SettingsForm
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(400, 261);
            this.Controls.Add(this.bannerPicture);
            this.Controls.Add(this.versionLabel);
            this.Controls.Add(this.internalUserPanel);
            this.Controls.Add(this.customerInfoForm);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FTPCopier Settings";
            this.internalUserPanel.ResumeLayout(false);
            this.internalUserPanel.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.PictureBox bannerPicture;
        private System.Windows.Forms.Label versionLabel;
        private System.Windows.Forms.Panel internalUserPanel;
        private System.Windows.Forms.Label userNameLabel;
        private System.Windows.Forms.TextBox userNameField;
        private System.Windows.Forms.Label locationLabel;
        private System.Windows.Forms.TextBox locationField;
        private Brimeto.Survey.LogCentral.FtpCopier.CustomerInfoForm customerInfoForm;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
