using System.Windows.Forms;

namespace LicenseChecker
{
    partial class SyraLor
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SyraLor));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label_Status = new System.Windows.Forms.Label();
            this.textBox_HID = new System.Windows.Forms.TextBox();
            this.textBox_Key = new System.Windows.Forms.TextBox();
            this.button_CopyHID = new System.Windows.Forms.Button();
            this.button_Activate = new System.Windows.Forms.Button();
            this.button_Deactivate = new System.Windows.Forms.Button();
            this.button_UpdateKey = new System.Windows.Forms.Button();
            this.button_Refresh = new System.Windows.Forms.Button();
            this.button_OpenLog = new System.Windows.Forms.Button();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.textBox_MachineName = new System.Windows.Forms.TextBox();
            this.label_MachineName = new System.Windows.Forms.Label();
            this.button_UpdateMachineName = new System.Windows.Forms.Button();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 43);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(67, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Hardware ID";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 74);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(65, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "License Key";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(8, 108);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(80, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "License Status:";
            // 
            // label_Status
            // 
            this.label_Status.AutoSize = true;
            this.label_Status.Location = new System.Drawing.Point(89, 108);
            this.label_Status.Name = "label_Status";
            this.label_Status.Size = new System.Drawing.Size(0, 13);
            this.label_Status.TabIndex = 3;
            // 
            // textBox_HID
            // 
            this.textBox_HID.Location = new System.Drawing.Point(92, 40);
            this.textBox_HID.Name = "textBox_HID";
            this.textBox_HID.ReadOnly = true;
            this.textBox_HID.Size = new System.Drawing.Size(261, 20);
            this.textBox_HID.TabIndex = 6;
            // 
            // textBox_Key
            // 
            this.textBox_Key.Location = new System.Drawing.Point(92, 71);
            this.textBox_Key.Name = "textBox_Key";
            this.textBox_Key.Size = new System.Drawing.Size(261, 20);
            this.textBox_Key.TabIndex = 7;
            // 
            // button_CopyHID
            // 
            this.button_CopyHID.Location = new System.Drawing.Point(359, 38);
            this.button_CopyHID.Name = "button_CopyHID";
            this.button_CopyHID.Size = new System.Drawing.Size(114, 23);
            this.button_CopyHID.TabIndex = 8;
            this.button_CopyHID.Text = "Copy Hardware ID";
            this.button_CopyHID.UseVisualStyleBackColor = true;
            this.button_CopyHID.Click += new System.EventHandler(this.button_CopyHID_Click);
            // 
            // button_Activate
            // 
            this.button_Activate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_Activate.Location = new System.Drawing.Point(9, 181);
            this.button_Activate.Name = "button_Activate";
            this.button_Activate.Size = new System.Drawing.Size(75, 30);
            this.button_Activate.TabIndex = 9;
            this.button_Activate.Text = "Activate";
            this.button_Activate.UseVisualStyleBackColor = true;
            this.button_Activate.Click += new System.EventHandler(this.button_Activate_Click);
            // 
            // button_Deactivate
            // 
            this.button_Deactivate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_Deactivate.Location = new System.Drawing.Point(99, 181);
            this.button_Deactivate.Name = "button_Deactivate";
            this.button_Deactivate.Size = new System.Drawing.Size(75, 30);
            this.button_Deactivate.TabIndex = 10;
            this.button_Deactivate.Text = "Deactivate";
            this.button_Deactivate.UseVisualStyleBackColor = true;
            this.button_Deactivate.Click += new System.EventHandler(this.button_Deactivate_Click);
            // 
            // button_UpdateKey
            // 
            this.button_UpdateKey.Location = new System.Drawing.Point(359, 71);
            this.button_UpdateKey.Name = "button_UpdateKey";
            this.button_UpdateKey.Size = new System.Drawing.Size(114, 23);
            this.button_UpdateKey.TabIndex = 11;
            this.button_UpdateKey.Text = "Update License Key";
            this.button_UpdateKey.UseVisualStyleBackColor = true;
            this.button_UpdateKey.Click += new System.EventHandler(this.button_UpdateKey_Click);
            // 
            // button_Refresh
            // 
            this.button_Refresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_Refresh.Location = new System.Drawing.Point(192, 181);
            this.button_Refresh.Name = "button_Refresh";
            this.button_Refresh.Size = new System.Drawing.Size(75, 30);
            this.button_Refresh.TabIndex = 13;
            this.button_Refresh.Text = "Refresh";
            this.button_Refresh.UseVisualStyleBackColor = true;
            this.button_Refresh.Click += new System.EventHandler(this.button_Refresh_Click);
            // 
            // button_OpenLog
            // 
            this.button_OpenLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_OpenLog.Location = new System.Drawing.Point(285, 181);
            this.button_OpenLog.Name = "button_OpenLog";
            this.button_OpenLog.Size = new System.Drawing.Size(75, 30);
            this.button_OpenLog.TabIndex = 14;
            this.button_OpenLog.Text = "Open Log";
            this.button_OpenLog.UseVisualStyleBackColor = true;
            this.button_OpenLog.Click += new System.EventHandler(this.button_OpenLog_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 225);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(483, 22);
            this.statusStrip1.TabIndex = 15;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(118, 17);
            this.toolStripStatusLabel1.Text = "toolStripStatusLabel1";
            // 
            // textBox_MachineName
            // 
            this.textBox_MachineName.Location = new System.Drawing.Point(92, 6);
            this.textBox_MachineName.Name = "textBox_MachineName";
            this.textBox_MachineName.Size = new System.Drawing.Size(261, 20);
            this.textBox_MachineName.TabIndex = 17;
            // 
            // label_MachineName
            // 
            this.label_MachineName.AutoSize = true;
            this.label_MachineName.Location = new System.Drawing.Point(8, 9);
            this.label_MachineName.Name = "label_MachineName";
            this.label_MachineName.Size = new System.Drawing.Size(79, 13);
            this.label_MachineName.TabIndex = 16;
            this.label_MachineName.Text = "Machine Name";
            // 
            // button_UpdateMachineName
            // 
            this.button_UpdateMachineName.Location = new System.Drawing.Point(359, 4);
            this.button_UpdateMachineName.Name = "button_UpdateMachineName";
            this.button_UpdateMachineName.Size = new System.Drawing.Size(114, 23);
            this.button_UpdateMachineName.TabIndex = 18;
            this.button_UpdateMachineName.Text = "Update Name";
            this.button_UpdateMachineName.UseVisualStyleBackColor = true;
            this.button_UpdateMachineName.Click += new System.EventHandler(this.button_UpdateMachineName_Click);
            // 
            // SyraLor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(483, 247);
            this.Controls.Add(this.button_UpdateMachineName);
            this.Controls.Add(this.textBox_MachineName);
            this.Controls.Add(this.label_MachineName);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.button_OpenLog);
            this.Controls.Add(this.button_Refresh);
            this.Controls.Add(this.button_UpdateKey);
            this.Controls.Add(this.button_Deactivate);
            this.Controls.Add(this.button_Activate);
            this.Controls.Add(this.button_CopyHID);
            this.Controls.Add(this.textBox_Key);
            this.Controls.Add(this.textBox_HID);
            this.Controls.Add(this.label_Status);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "SyraLor";
            this.Text = "Manage SELLARIO License";
            this.Load += new System.EventHandler(this.SyraLor_Load);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label_Status;
        private TextBox textBox_HID;
        private TextBox textBox_Key;
        private Button button_CopyHID;
        private Button button_Activate;
        private Button button_Deactivate;
        private Button button_UpdateKey;
        private Button button_Refresh;
        private Button button_OpenLog;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private TextBox textBox_MachineName;
        private Label label_MachineName;
        private Button button_UpdateMachineName;
    }
}
