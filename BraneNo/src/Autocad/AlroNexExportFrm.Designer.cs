namespace BraneNo.Autocad
{
	partial class AlroNexExportFrm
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

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AlroNexExportFrm));
			this.checkedListBox_Groups = new System.Windows.Forms.CheckedListBox();
			this.button_ExportObj = new System.Windows.Forms.Button();
			this.button_OpenFolder = new System.Windows.Forms.Button();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.groupBox_Groups = new System.Windows.Forms.GroupBox();
			this.gBoxTALDETEC = new System.Windows.Forms.GroupBox();
			this.comboBox_WindowGroups = new System.Windows.Forms.ComboBox();
			this.checkedListBox_TALDETECResults = new System.Windows.Forms.CheckedListBox();
			this.textBox_ScenarioName = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.gBoxROL = new System.Windows.Forms.GroupBox();
			this.comboBox_ROLRoomGroups = new System.Windows.Forms.ComboBox();
			this.checkedListBox_ROLResults = new System.Windows.Forms.CheckedListBox();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
			this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
			this.gBoxInternal = new System.Windows.Forms.GroupBox();
			this.comboBox_InternalRoomGroups = new System.Windows.Forms.ComboBox();
			this.checkedListBox_InternalResults = new System.Windows.Forms.CheckedListBox();
			this.checkBox_UseAutocadLayerColors = new System.Windows.Forms.CheckBox();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.button_SelectMainScenario = new System.Windows.Forms.Button();
			this.label_MainScenarioFileName = new System.Windows.Forms.Label();
			this.groupBox_Groups.SuspendLayout();
			this.gBoxTALDETEC.SuspendLayout();
			this.gBoxROL.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.gBoxInternal.SuspendLayout();
			this.SuspendLayout();
			// 
			// checkedListBox_Groups
			// 
			this.checkedListBox_Groups.CheckOnClick = true;
			this.checkedListBox_Groups.FormattingEnabled = true;
			this.checkedListBox_Groups.Location = new System.Drawing.Point(17, 23);
			this.checkedListBox_Groups.Name = "checkedListBox_Groups";
			this.checkedListBox_Groups.Size = new System.Drawing.Size(118, 109);
			this.checkedListBox_Groups.TabIndex = 2;
			// 
			// button_ExportObj
			// 
			this.button_ExportObj.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_ExportObj.Location = new System.Drawing.Point(567, 269);
			this.button_ExportObj.Name = "button_ExportObj";
			this.button_ExportObj.Size = new System.Drawing.Size(75, 23);
			this.button_ExportObj.TabIndex = 3;
			this.button_ExportObj.Text = "Export";
			this.button_ExportObj.UseVisualStyleBackColor = true;
			this.button_ExportObj.Click += new System.EventHandler(this.button_ExportObj_Click);
			// 
			// button_OpenFolder
			// 
			this.button_OpenFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.button_OpenFolder.Location = new System.Drawing.Point(12, 269);
			this.button_OpenFolder.Name = "button_OpenFolder";
			this.button_OpenFolder.Size = new System.Drawing.Size(124, 23);
			this.button_OpenFolder.TabIndex = 4;
			this.button_OpenFolder.Text = "Open Export Folder";
			this.button_OpenFolder.UseVisualStyleBackColor = true;
			this.button_OpenFolder.Click += new System.EventHandler(this.button_OpenFolder_Click);
			// 
			// groupBox_Groups
			// 
			this.groupBox_Groups.Controls.Add(this.checkedListBox_Groups);
			this.groupBox_Groups.Location = new System.Drawing.Point(12, 23);
			this.groupBox_Groups.Name = "groupBox_Groups";
			this.groupBox_Groups.Size = new System.Drawing.Size(154, 151);
			this.groupBox_Groups.TabIndex = 5;
			this.groupBox_Groups.TabStop = false;
			this.groupBox_Groups.Text = "Groups";
			// 
			// gBoxTALDETEC
			// 
			this.gBoxTALDETEC.Controls.Add(this.comboBox_WindowGroups);
			this.gBoxTALDETEC.Controls.Add(this.checkedListBox_TALDETECResults);
			this.gBoxTALDETEC.Location = new System.Drawing.Point(172, 23);
			this.gBoxTALDETEC.Name = "gBoxTALDETEC";
			this.gBoxTALDETEC.Size = new System.Drawing.Size(154, 151);
			this.gBoxTALDETEC.TabIndex = 6;
			this.gBoxTALDETEC.TabStop = false;
			this.gBoxTALDETEC.Text = "TALDETEC Results";
			// 
			// comboBox_WindowGroups
			// 
			this.comboBox_WindowGroups.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_WindowGroups.FormattingEnabled = true;
			this.comboBox_WindowGroups.Location = new System.Drawing.Point(15, 111);
			this.comboBox_WindowGroups.Name = "comboBox_WindowGroups";
			this.comboBox_WindowGroups.Size = new System.Drawing.Size(121, 21);
			this.comboBox_WindowGroups.TabIndex = 4;
			// 
			// checkedListBox_TALDETECResults
			// 
			this.checkedListBox_TALDETECResults.CheckOnClick = true;
			this.checkedListBox_TALDETECResults.FormattingEnabled = true;
			this.checkedListBox_TALDETECResults.Location = new System.Drawing.Point(18, 23);
			this.checkedListBox_TALDETECResults.Name = "checkedListBox_TALDETECResults";
			this.checkedListBox_TALDETECResults.Size = new System.Drawing.Size(118, 79);
			this.checkedListBox_TALDETECResults.TabIndex = 3;
			// 
			// textBox_ScenarioName
			// 
			this.textBox_ScenarioName.Location = new System.Drawing.Point(140, 197);
			this.textBox_ScenarioName.Name = "textBox_ScenarioName";
			this.textBox_ScenarioName.Size = new System.Drawing.Size(242, 20);
			this.textBox_ScenarioName.TabIndex = 7;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(26, 197);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 13);
			this.label1.TabIndex = 8;
			this.label1.Text = "Scenario Name";
			// 
			// gBoxROL
			// 
			this.gBoxROL.Controls.Add(this.comboBox_ROLRoomGroups);
			this.gBoxROL.Controls.Add(this.checkedListBox_ROLResults);
			this.gBoxROL.Location = new System.Drawing.Point(332, 23);
			this.gBoxROL.Name = "gBoxROL";
			this.gBoxROL.Size = new System.Drawing.Size(154, 151);
			this.gBoxROL.TabIndex = 7;
			this.gBoxROL.TabStop = false;
			this.gBoxROL.Text = "ROL Results";
			// 
			// comboBox_ROLRoomGroups
			// 
			this.comboBox_ROLRoomGroups.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_ROLRoomGroups.FormattingEnabled = true;
			this.comboBox_ROLRoomGroups.Location = new System.Drawing.Point(15, 111);
			this.comboBox_ROLRoomGroups.Name = "comboBox_ROLRoomGroups";
			this.comboBox_ROLRoomGroups.Size = new System.Drawing.Size(121, 21);
			this.comboBox_ROLRoomGroups.TabIndex = 4;
			// 
			// checkedListBox_ROLResults
			// 
			this.checkedListBox_ROLResults.CheckOnClick = true;
			this.checkedListBox_ROLResults.FormattingEnabled = true;
			this.checkedListBox_ROLResults.Location = new System.Drawing.Point(18, 23);
			this.checkedListBox_ROLResults.Name = "checkedListBox_ROLResults";
			this.checkedListBox_ROLResults.Size = new System.Drawing.Size(118, 79);
			this.checkedListBox_ROLResults.TabIndex = 3;
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripStatusLabel1,
			this.toolStripProgressBar1});
			this.statusStrip1.Location = new System.Drawing.Point(0, 303);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(654, 22);
			this.statusStrip1.TabIndex = 9;
			this.statusStrip1.Text = "statusStrip1";
			// 
			// toolStripStatusLabel1
			// 
			this.toolStripStatusLabel1.AutoSize = false;
			this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
			this.toolStripStatusLabel1.Size = new System.Drawing.Size(537, 17);
			this.toolStripStatusLabel1.Spring = true;
			this.toolStripStatusLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// toolStripProgressBar1
			// 
			this.toolStripProgressBar1.Name = "toolStripProgressBar1";
			this.toolStripProgressBar1.Size = new System.Drawing.Size(100, 16);
			this.toolStripProgressBar1.Step = 1;
			// 
			// gBoxInternal
			// 
			this.gBoxInternal.Controls.Add(this.comboBox_InternalRoomGroups);
			this.gBoxInternal.Controls.Add(this.checkedListBox_InternalResults);
			this.gBoxInternal.Location = new System.Drawing.Point(492, 23);
			this.gBoxInternal.Name = "gBoxInternal";
			this.gBoxInternal.Size = new System.Drawing.Size(154, 151);
			this.gBoxInternal.TabIndex = 8;
			this.gBoxInternal.TabStop = false;
			this.gBoxInternal.Text = "Internal Results";
			// 
			// comboBox_InternalRoomGroups
			// 
			this.comboBox_InternalRoomGroups.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_InternalRoomGroups.FormattingEnabled = true;
			this.comboBox_InternalRoomGroups.Location = new System.Drawing.Point(15, 111);
			this.comboBox_InternalRoomGroups.Name = "comboBox_InternalRoomGroups";
			this.comboBox_InternalRoomGroups.Size = new System.Drawing.Size(121, 21);
			this.comboBox_InternalRoomGroups.TabIndex = 4;
			// 
			// checkedListBox_InternalResults
			// 
			this.checkedListBox_InternalResults.CheckOnClick = true;
			this.checkedListBox_InternalResults.FormattingEnabled = true;
			this.checkedListBox_InternalResults.Location = new System.Drawing.Point(18, 23);
			this.checkedListBox_InternalResults.Name = "checkedListBox_InternalResults";
			this.checkedListBox_InternalResults.Size = new System.Drawing.Size(118, 79);
			this.checkedListBox_InternalResults.TabIndex = 3;
			// 
			// checkBox_UseAutocadLayerColors
			// 
			this.checkBox_UseAutocadLayerColors.AutoSize = true;
			this.checkBox_UseAutocadLayerColors.Checked = true;
			this.checkBox_UseAutocadLayerColors.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBox_UseAutocadLayerColors.Location = new System.Drawing.Point(404, 199);
			this.checkBox_UseAutocadLayerColors.Name = "checkBox_UseAutocadLayerColors";
			this.checkBox_UseAutocadLayerColors.Size = new System.Drawing.Size(149, 17);
			this.checkBox_UseAutocadLayerColors.TabIndex = 10;
			this.checkBox_UseAutocadLayerColors.Text = "Use Autocad Layer Colors";
			this.toolTip1.SetToolTip(this.checkBox_UseAutocadLayerColors, "Tick to export with colors from Autocad layers.\r\nUntick to export with colors from SELLARIO Material table.");
			this.checkBox_UseAutocadLayerColors.UseVisualStyleBackColor = true;
			// 
			// button_SelectMainScenario
			// 
			this.button_SelectMainScenario.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.button_SelectMainScenario.Location = new System.Drawing.Point(12, 231);
			this.button_SelectMainScenario.Name = "button_SelectMainScenario";
			this.button_SelectMainScenario.Size = new System.Drawing.Size(124, 23);
			this.button_SelectMainScenario.TabIndex = 11;
			this.button_SelectMainScenario.Text = "Select Main Scenario";
			this.toolTip1.SetToolTip(this.button_SelectMainScenario, "Select the main scenario if two projects are loading in slightly different locations due to shift coordinate being different.");
			this.button_SelectMainScenario.UseVisualStyleBackColor = true;
			this.button_SelectMainScenario.Visible = false;
			this.button_SelectMainScenario.Click += new System.EventHandler(this.button_SelectMainScenario_Click);
			// 
			// label_MainScenarioFileName
			// 
			this.label_MainScenarioFileName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label_MainScenarioFileName.AutoSize = true;
			this.label_MainScenarioFileName.Location = new System.Drawing.Point(142, 236);
			this.label_MainScenarioFileName.Name = "label_MainScenarioFileName";
			this.label_MainScenarioFileName.Size = new System.Drawing.Size(0, 13);
			this.label_MainScenarioFileName.TabIndex = 12;
			this.label_MainScenarioFileName.Visible = false;
			// 
			// AlroNexExportFrm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(654, 325);
			this.Controls.Add(this.label_MainScenarioFileName);
			this.Controls.Add(this.button_SelectMainScenario);
			this.Controls.Add(this.checkBox_UseAutocadLayerColors);
			this.Controls.Add(this.gBoxInternal);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.gBoxROL);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBox_ScenarioName);
			this.Controls.Add(this.gBoxTALDETEC);
			this.Controls.Add(this.groupBox_Groups);
			this.Controls.Add(this.button_OpenFolder);
			this.Controls.Add(this.button_ExportObj);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "AlroNexExportFrm";
			this.Text = "SELLARIO AlroNex Export";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AlroNexExportFrm_FormClosing);
			this.Load += new System.EventHandler(this.AlroNexExportFrm_Load);
			this.Shown += new System.EventHandler(this.AlroNexExportFrm_Shown);
			this.groupBox_Groups.ResumeLayout(false);
			this.gBoxTALDETEC.ResumeLayout(false);
			this.gBoxROL.ResumeLayout(false);
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.gBoxInternal.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.CheckedListBox checkedListBox_Groups;
		private System.Windows.Forms.Button button_ExportObj;
		private System.Windows.Forms.Button button_OpenFolder;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
		private System.Windows.Forms.GroupBox groupBox_Groups;
		private System.Windows.Forms.GroupBox gBoxTALDETEC;
		private System.Windows.Forms.CheckedListBox checkedListBox_TALDETECResults;
		private System.Windows.Forms.ComboBox comboBox_WindowGroups;
		private System.Windows.Forms.TextBox textBox_ScenarioName;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox gBoxROL;
		private System.Windows.Forms.ComboBox comboBox_ROLRoomGroups;
		private System.Windows.Forms.CheckedListBox checkedListBox_ROLResults;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
		private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar1;
		private System.Windows.Forms.GroupBox gBoxInternal;
		private System.Windows.Forms.ComboBox comboBox_InternalRoomGroups;
		private System.Windows.Forms.CheckedListBox checkedListBox_InternalResults;
		private System.Windows.Forms.CheckBox checkBox_UseAutocadLayerColors;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Button button_SelectMainScenario;
		private System.Windows.Forms.Label label_MainScenarioFileName;
	}
}
