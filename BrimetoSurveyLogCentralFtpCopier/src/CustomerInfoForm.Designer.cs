namespace Brimeto.Survey.LogCentral.FtpCopier {
    partial class CustomerInfoForm {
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomerInfoForm));
            this.countryField = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.cityField = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.companyNameField = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.countryListTopItem = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // countryField
            // 
            resources.ApplyResources(this.countryField, "countryField");
            this.countryField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.countryField.FormattingEnabled = true;
            this.countryField.Name = "countryField";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // cityField
            // 
            resources.ApplyResources(this.cityField, "cityField");
            this.cityField.Name = "cityField";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // companyNameField
            // 
            resources.ApplyResources(this.companyNameField, "companyNameField");
            this.companyNameField.Name = "companyNameField";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // countryListTopItem
            // 
            resources.ApplyResources(this.countryListTopItem, "countryListTopItem");
            this.countryListTopItem.Name = "countryListTopItem";
            // 
            // CustomerInfoForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.countryListTopItem);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.countryField);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cityField);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.companyNameField);
            this.Name = "CustomerForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private System.Windows.Forms.ComboBox countryField;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox cityField;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox companyNameField;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label countryListTopItem;
    }
}
