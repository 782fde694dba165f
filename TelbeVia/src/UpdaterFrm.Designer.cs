namespace TelbeVia
{
    partial class UpdaterFrm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdaterFrm));
            this.dataGridView_DllDetails = new System.Windows.Forms.DataGridView();
            this.status = new System.Windows.Forms.DataGridViewImageColumn();
            this.DLLName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Version = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.buttonUpdate = new System.Windows.Forms.Button();
            this.lblAsstStat = new System.Windows.Forms.Label();
            this.cmb_ProductVersion = new System.Windows.Forms.ComboBox();
            this.lbl_companyName = new System.Windows.Forms.Label();
            this.txt_Company = new System.Windows.Forms.TextBox();
            this.cmb_Products = new System.Windows.Forms.ComboBox();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.button_OpenLogFile = new System.Windows.Forms.Button();
            this.button_WhatsNew = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_DllDetails)).BeginInit();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView_DllDetails
            // 
            this.dataGridView_DllDetails.AllowUserToAddRows = false;
            this.dataGridView_DllDetails.AllowUserToDeleteRows = false;
            this.dataGridView_DllDetails.AllowUserToResizeColumns = false;
            this.dataGridView_DllDetails.AllowUserToResizeRows = false;
            this.dataGridView_DllDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView_DllDetails.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView_DllDetails.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.status,
            this.DLLName,
            this.Version});
            this.dataGridView_DllDetails.Location = new System.Drawing.Point(11, 117);
            this.dataGridView_DllDetails.Name = "dataGridView_DllDetails";
            this.dataGridView_DllDetails.ReadOnly = true;
            this.dataGridView_DllDetails.RowHeadersVisible = false;
            this.dataGridView_DllDetails.Size = new System.Drawing.Size(294, 478);
            this.dataGridView_DllDetails.TabIndex = 4;
            // 
            // status
            // 
            this.status.HeaderText = "Status";
            this.status.Name = "status";
            this.status.ReadOnly = true;
            this.status.Width = 40;
            // 
            // DLLName
            // 
            this.DLLName.HeaderText = "DLL Name";
            this.DLLName.Name = "DLLName";
            this.DLLName.ReadOnly = true;
            this.DLLName.Width = 190;
            // 
            // Version
            // 
            this.Version.HeaderText = "Version";
            this.Version.Name = "Version";
            this.Version.ReadOnly = true;
            // 
            // buttonUpdate
            // 
            this.buttonUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonUpdate.Location = new System.Drawing.Point(228, 601);
            this.buttonUpdate.Name = "buttonUpdate";
            this.buttonUpdate.Size = new System.Drawing.Size(75, 23);
            this.buttonUpdate.TabIndex = 1;
            this.buttonUpdate.Text = "Update";
            this.buttonUpdate.UseVisualStyleBackColor = true;
            this.buttonUpdate.Click += new System.EventHandler(this.buttonUpdate_Click);
            // 
            // lblAsstStat
            // 
            this.lblAsstStat.AutoSize = true;
            this.lblAsstStat.Location = new System.Drawing.Point(233, 146);
            this.lblAsstStat.Name = "lblAsstStat";
            this.lblAsstStat.Size = new System.Drawing.Size(0, 13);
            this.lblAsstStat.TabIndex = 8;
            // 
            // cmb_ProductVersion
            // 
            this.cmb_ProductVersion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmb_ProductVersion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_ProductVersion.FormattingEnabled = true;
            this.cmb_ProductVersion.Location = new System.Drawing.Point(99, 87);
            this.cmb_ProductVersion.Name = "cmb_ProductVersion";
            this.cmb_ProductVersion.Size = new System.Drawing.Size(204, 21);
            this.cmb_ProductVersion.TabIndex = 2;
            this.cmb_ProductVersion.SelectedIndexChanged += new System.EventHandler(this.cmb_ProductVersion_SelectedIndexChanged);
            // 
            // lbl_companyName
            // 
            this.lbl_companyName.AutoSize = true;
            this.lbl_companyName.Location = new System.Drawing.Point(12, 30);
            this.lbl_companyName.Name = "lbl_companyName";
            this.lbl_companyName.Size = new System.Drawing.Size(81, 13);
            this.lbl_companyName.TabIndex = 11;
            this.lbl_companyName.Text = "Company code:";
            // 
            // txt_Company
            // 
            this.txt_Company.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_Company.Location = new System.Drawing.Point(99, 27);
            this.txt_Company.Name = "txt_Company";
            this.txt_Company.Size = new System.Drawing.Size(204, 20);
            this.txt_Company.TabIndex = 0;
            this.toolTip1.SetToolTip(this.txt_Company, "Leave empty for default installation");
            this.txt_Company.TextChanged += new System.EventHandler(this.txt_Company_TextChanged);
            // 
            // cmb_Products
            // 
            this.cmb_Products.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmb_Products.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_Products.FormattingEnabled = true;
            this.cmb_Products.Location = new System.Drawing.Point(99, 57);
            this.cmb_Products.Name = "cmb_Products";
            this.cmb_Products.Size = new System.Drawing.Size(204, 21);
            this.cmb_Products.TabIndex = 13;
            this.cmb_Products.SelectedIndexChanged += new System.EventHandler(this.cmb_Products_SelectedIndexChanged);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel,
            this.toolStripProgressBar});
            this.statusStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.statusStrip1.Location = new System.Drawing.Point(0, 630);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(315, 22);
            this.statusStrip1.TabIndex = 14;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel
            // 
            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            this.toolStripStatusLabel.Size = new System.Drawing.Size(0, 17);
            // 
            // toolStripProgressBar
            // 
            this.toolStripProgressBar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripProgressBar.AutoSize = false;
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            this.toolStripProgressBar.Size = new System.Drawing.Size(100, 16);
            // 
            // button_OpenLogFile
            // 
            this.button_OpenLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_OpenLogFile.Location = new System.Drawing.Point(91, 601);
            this.button_OpenLogFile.Name = "button_OpenLogFile";
            this.button_OpenLogFile.Size = new System.Drawing.Size(75, 23);
            this.button_OpenLogFile.TabIndex = 15;
            this.button_OpenLogFile.Text = "Open Log";
            this.button_OpenLogFile.UseVisualStyleBackColor = true;
            this.button_OpenLogFile.Visible = false;
            this.button_OpenLogFile.Click += new System.EventHandler(this.button_OpenLogFile_Click);
            // 
            // button_WhatsNew
            // 
            this.button_WhatsNew.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_WhatsNew.Location = new System.Drawing.Point(10, 601);
            this.button_WhatsNew.Name = "button_WhatsNew";
            this.button_WhatsNew.Size = new System.Drawing.Size(75, 23);
            this.button_WhatsNew.TabIndex = 16;
            this.button_WhatsNew.Text = "What's New";
            this.button_WhatsNew.UseVisualStyleBackColor = true;
            this.button_WhatsNew.Click += new System.EventHandler(this.button_WhatsNew_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 60);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(78, 13);
            this.label1.TabIndex = 17;
            this.label1.Text = "Product Name:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 90);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(85, 13);
            this.label2.TabIndex = 18;
            this.label2.Text = "Product Version:";
            // 
            // UpdaterFrm
            // 
            this.AcceptButton = this.buttonUpdate;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(315, 652);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.button_WhatsNew);
            this.Controls.Add(this.button_OpenLogFile);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.cmb_Products);
            this.Controls.Add(this.txt_Company);
            this.Controls.Add(this.lbl_companyName);
            this.Controls.Add(this.cmb_ProductVersion);
            this.Controls.Add(this.lblAsstStat);
            this.Controls.Add(this.buttonUpdate);
            this.Controls.Add(this.dataGridView_DllDetails);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "UpdaterFrm";
            this.Text = "SELLARIO Updater";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.UpdaterFrm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_DllDetails)).EndInit();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.DataGridView dataGridView_DllDetails;
        private System.Windows.Forms.Button buttonUpdate;
        private System.Windows.Forms.Label lblAsstStat;
        private System.Windows.Forms.ComboBox cmb_ProductVersion;
        private System.Windows.Forms.Label lbl_companyName;
        private System.Windows.Forms.TextBox txt_Company;
        private System.Windows.Forms.ComboBox cmb_Products;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;
        private System.Windows.Forms.Button button_OpenLogFile;
        private System.Windows.Forms.DataGridViewImageColumn status;
        private System.Windows.Forms.DataGridViewTextBoxColumn DLLName;
        private System.Windows.Forms.DataGridViewTextBoxColumn Version;
        private System.Windows.Forms.Button button_WhatsNew;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
