namespace ZENVELOR.CommonForms
{
    partial class AboutFrm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutFrm));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label_VersionInfo = new System.Windows.Forms.Label();
            this.label_Copyright = new System.Windows.Forms.Label();
            this.radioButton_LicenseKey = new System.Windows.Forms.RadioButton();
            this.radioButton_Dongle = new System.Windows.Forms.RadioButton();
            this.groupBox_LicenseKey = new System.Windows.Forms.GroupBox();
            this.button_ManageLicense = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.groupBox_LicenseKey.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::ZENVELOR.Properties.Resources.SELLARIOLogo;
            this.pictureBox1.Location = new System.Drawing.Point(13, 13);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(137, 64);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // label_VersionInfo
            // 
            this.label_VersionInfo.AutoSize = true;
            this.label_VersionInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_VersionInfo.Location = new System.Drawing.Point(174, 13);
            this.label_VersionInfo.Name = "label_VersionInfo";
            this.label_VersionInfo.Size = new System.Drawing.Size(71, 15);
            this.label_VersionInfo.TabIndex = 1;
            this.label_VersionInfo.Text = "Version Info";
            // 
            // label_Copyright
            // 
            this.label_Copyright.AutoSize = true;
            this.label_Copyright.Location = new System.Drawing.Point(10, 256);
            this.label_Copyright.Name = "label_Copyright";
            this.label_Copyright.Size = new System.Drawing.Size(51, 13);
            this.label_Copyright.TabIndex = 2;
            this.label_Copyright.Text = "Copyright";
            // 
            // radioButton_LicenseKey
            // 
            this.radioButton_LicenseKey.AutoSize = true;
            this.radioButton_LicenseKey.Checked = true;
            this.radioButton_LicenseKey.Location = new System.Drawing.Point(15, 20);
            this.radioButton_LicenseKey.Name = "radioButton_LicenseKey";
            this.radioButton_LicenseKey.Size = new System.Drawing.Size(83, 17);
            this.radioButton_LicenseKey.TabIndex = 6;
            this.radioButton_LicenseKey.TabStop = true;
            this.radioButton_LicenseKey.Text = "License Key";
            this.radioButton_LicenseKey.UseVisualStyleBackColor = true;
            this.radioButton_LicenseKey.CheckedChanged += new System.EventHandler(this.radioButton_LicenseKey_CheckedChanged);
            // 
            // radioButton_Dongle
            // 
            this.radioButton_Dongle.AutoSize = true;
            this.radioButton_Dongle.Location = new System.Drawing.Point(104, 20);
            this.radioButton_Dongle.Name = "radioButton_Dongle";
            this.radioButton_Dongle.Size = new System.Drawing.Size(59, 17);
            this.radioButton_Dongle.TabIndex = 7;
            this.radioButton_Dongle.Text = "Dongle";
            this.radioButton_Dongle.UseVisualStyleBackColor = true;
            this.radioButton_Dongle.Visible = false;
            this.radioButton_Dongle.CheckedChanged += new System.EventHandler(this.radioButton_Dongle_CheckedChanged);
            // 
            // groupBox_LicenseKey
            // 
            this.groupBox_LicenseKey.Controls.Add(this.radioButton_Dongle);
            this.groupBox_LicenseKey.Controls.Add(this.button_ManageLicense);
            this.groupBox_LicenseKey.Controls.Add(this.radioButton_LicenseKey);
            this.groupBox_LicenseKey.Location = new System.Drawing.Point(8, 123);
            this.groupBox_LicenseKey.Name = "groupBox_LicenseKey";
            this.groupBox_LicenseKey.Size = new System.Drawing.Size(396, 105);
            this.groupBox_LicenseKey.TabIndex = 8;
            this.groupBox_LicenseKey.TabStop = false;
            this.groupBox_LicenseKey.Text = "License";
            // 
            // button_ManageLicense
            // 
            this.button_ManageLicense.Location = new System.Drawing.Point(15, 62);
            this.button_ManageLicense.Name = "button_ManageLicense";
            this.button_ManageLicense.Size = new System.Drawing.Size(108, 23);
            this.button_ManageLicense.TabIndex = 0;
            this.button_ManageLicense.Text = "Manage License";
            this.button_ManageLicense.UseVisualStyleBackColor = true;
            this.button_ManageLicense.Click += new System.EventHandler(this.button_ManageLicense_Click);
            // 
            // AboutFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(416, 278);
            this.Controls.Add(this.label_Copyright);
            this.Controls.Add(this.label_VersionInfo);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.groupBox_LicenseKey);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutFrm";
            this.Text = "About";
            this.Load += new System.EventHandler(this.AboutFrm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.groupBox_LicenseKey.ResumeLayout(false);
            this.groupBox_LicenseKey.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label_VersionInfo;
        private System.Windows.Forms.Label label_Copyright;
        private System.Windows.Forms.RadioButton radioButton_LicenseKey;
        private System.Windows.Forms.RadioButton radioButton_Dongle;
        private System.Windows.Forms.GroupBox groupBox_LicenseKey;
        private System.Windows.Forms.Button button_ManageLicense;
    }
}
