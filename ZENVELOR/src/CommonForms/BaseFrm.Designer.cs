namespace ZENVELOR.CommonForms
{
  public partial class BaseFrm
  {
    private System.ComponentModel.IContainer components;
    protected System.Windows.Forms.ToolStripMenuItem tsmItem_ToolsMain;
    protected System.Windows.Forms.MenuStrip menuStrip_Main;
    private System.Windows.Forms.ToolStripMenuItem tsmItem_About;
    private System.Windows.Forms.ToolStripMenuItem tsmItem_OpenKnowledgeBase;
    private System.Windows.Forms.Timer timer_LicenseChecker;
    private System.Windows.Forms.ToolStripMenuItem tsmItem_UpdateSoftware;
    private System.Windows.Forms.ToolStripMenuItem tsmItem_OpenLogFile;
    private System.Windows.Forms.ToolStripMenuItem tsmItem_OpenUpdater;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolTip toolTip1;
    private System.Windows.Forms.ToolStripMenuItem tsmItem_ManageLicense;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ToolStripMenuItem tsmItem_OpenSupport;
    protected System.Windows.Forms.StatusStrip statusStrip;
    private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
    protected System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;
    protected System.Windows.Forms.ToolStripMenuItem tsmItem_SettingsMain;
    private System.Windows.Forms.ToolStripMenuItem legendsToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem materialsToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem1;
    private System.Windows.Forms.ToolStripMenuItem tsmItem_OpenSettingsFolder;
    private System.Windows.Forms.ToolStripMenuItem tsmItem_OpenInstallFolder;
    protected System.Windows.Forms.ToolStripMenuItem tsmItem_OpenJobFolder;
    private System.Windows.Forms.ToolStripMenuItem resetSettingsToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem bothToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem projectSettingsToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem materialSettingsToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem projectSetupToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem saveAProjectCopyToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
    protected System.Windows.Forms.ToolStripMenuItem tsmItem_FoldersMain;
    private System.Windows.Forms.ToolStripMenuItem legendSettingsToolStripMenuItem;
    protected System.Windows.Forms.ToolStripMenuItem tsmItem_HelpMain;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }

      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.tsmItem_ToolsMain = new System.Windows.Forms.ToolStripMenuItem();
      this.saveAProjectCopyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.tsmItem_OpenLogFile = new System.Windows.Forms.ToolStripMenuItem();
      this.menuStrip_Main = new System.Windows.Forms.MenuStrip();
      this.tsmItem_SettingsMain = new System.Windows.Forms.ToolStripMenuItem();
      this.legendsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.materialsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.settingsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
      this.projectSetupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.resetSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.bothToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.legendSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.projectSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.materialSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.tsmItem_FoldersMain = new System.Windows.Forms.ToolStripMenuItem();
      this.tsmItem_OpenInstallFolder = new System.Windows.Forms.ToolStripMenuItem();
      this.tsmItem_OpenSettingsFolder = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
      this.tsmItem_OpenJobFolder = new System.Windows.Forms.ToolStripMenuItem();
      this.tsmItem_HelpMain = new System.Windows.Forms.ToolStripMenuItem();
      this.tsmItem_OpenKnowledgeBase = new System.Windows.Forms.ToolStripMenuItem();
      this.tsmItem_OpenSupport = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.tsmItem_About = new System.Windows.Forms.ToolStripMenuItem();
      this.tsmItem_ManageLicense = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.tsmItem_UpdateSoftware = new System.Windows.Forms.ToolStripMenuItem();
      this.tsmItem_OpenUpdater = new System.Windows.Forms.ToolStripMenuItem();
      this.timer_LicenseChecker = new System.Windows.Forms.Timer(this.components);
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.statusStrip = new System.Windows.Forms.StatusStrip();
      this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
      this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
      this.menuStrip_Main.SuspendLayout();
      this.statusStrip.SuspendLayout();
      this.SuspendLayout();
      //
      // tsmItem_ToolsMain
      //
      this.tsmItem_ToolsMain.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.saveAProjectCopyToolStripMenuItem,
        this.tsmItem_OpenLogFile});
      this.tsmItem_ToolsMain.Name = "tsmItem_ToolsMain";
      this.tsmItem_ToolsMain.Size = new System.Drawing.Size(46, 20);
      this.tsmItem_ToolsMain.Text = "Tools";
      //
      // saveAProjectCopyToolStripMenuItem
      //
      this.saveAProjectCopyToolStripMenuItem.Name = "saveAProjectCopyToolStripMenuItem";
      this.saveAProjectCopyToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
      this.saveAProjectCopyToolStripMenuItem.Text = "Save a Project Copy";
      this.saveAProjectCopyToolStripMenuItem.Click += new System.EventHandler(this.saveAProjectCopyToolStripMenuItem_Click);
      //
      // tsmItem_OpenLogFile
      //
      this.tsmItem_OpenLogFile.Name = "tsmItem_OpenLogFile";
      this.tsmItem_OpenLogFile.Size = new System.Drawing.Size(178, 22);
      this.tsmItem_OpenLogFile.Text = "Open Log File";
      this.tsmItem_OpenLogFile.Click += new System.EventHandler(this.tsmItem_OpenLogFile_Click);
      //
      // menuStrip_Main
      //
      this.menuStrip_Main.ImageScalingSize = new System.Drawing.Size(20, 20);
      this.menuStrip_Main.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.tsmItem_ToolsMain,
        this.tsmItem_SettingsMain,
        this.tsmItem_FoldersMain,
        this.tsmItem_HelpMain});
      this.menuStrip_Main.Location = new System.Drawing.Point(0, 0);
      this.menuStrip_Main.Name = "menuStrip_Main";
      this.menuStrip_Main.Size = new System.Drawing.Size(608, 24);
      this.menuStrip_Main.TabIndex = 0;
      this.menuStrip_Main.Text = "menuStrip1";
      //
      // tsmItem_SettingsMain
      //
      this.tsmItem_SettingsMain.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.legendsToolStripMenuItem,
        this.materialsToolStripMenuItem,
        this.settingsToolStripMenuItem1,
        this.toolStripSeparator4,
        this.projectSetupToolStripMenuItem,
        this.resetSettingsToolStripMenuItem});
      this.tsmItem_SettingsMain.Name = "tsmItem_SettingsMain";
      this.tsmItem_SettingsMain.Size = new System.Drawing.Size(61, 20);
      this.tsmItem_SettingsMain.Text = "Settings";
      //
      // legendsToolStripMenuItem
      //
      this.legendsToolStripMenuItem.Name = "legendsToolStripMenuItem";
      this.legendsToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
      this.legendsToolStripMenuItem.Text = "Legends";
      this.legendsToolStripMenuItem.Click += new System.EventHandler(this.legendsToolStripMenuItem_Click);
      //
      // materialsToolStripMenuItem
      //
      this.materialsToolStripMenuItem.Name = "materialsToolStripMenuItem";
      this.materialsToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
      this.materialsToolStripMenuItem.Text = "Materials";
      this.materialsToolStripMenuItem.Click += new System.EventHandler(this.materialsToolStripMenuItem_Click);
      //
      // settingsToolStripMenuItem1
      //
      this.settingsToolStripMenuItem1.Name = "settingsToolStripMenuItem1";
      this.settingsToolStripMenuItem1.Size = new System.Drawing.Size(180, 22);
      this.settingsToolStripMenuItem1.Text = "Settings";
      this.settingsToolStripMenuItem1.Click += new System.EventHandler(this.tsmItem_Settings_Click);
      //
      // toolStripSeparator4
      //
      this.toolStripSeparator4.Name = "toolStripSeparator4";
      this.toolStripSeparator4.Size = new System.Drawing.Size(177, 6);
      //
      // projectSetupToolStripMenuItem
      //
      this.projectSetupToolStripMenuItem.Name = "projectSetupToolStripMenuItem";
      this.projectSetupToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
      this.projectSetupToolStripMenuItem.Text = "Project Setup";
      this.projectSetupToolStripMenuItem.Click += new System.EventHandler(this.projectSetupToolStripMenuItem_Click);
      //
      // resetSettingsToolStripMenuItem
      //
      this.resetSettingsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.bothToolStripMenuItem,
        this.legendSettingsToolStripMenuItem,
        this.projectSettingsToolStripMenuItem,
        this.materialSettingsToolStripMenuItem});
      this.resetSettingsToolStripMenuItem.Name = "resetSettingsToolStripMenuItem";
      this.resetSettingsToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
      this.resetSettingsToolStripMenuItem.Text = "Reset Settings";
      //
      // bothToolStripMenuItem
      //
      this.bothToolStripMenuItem.Name = "bothToolStripMenuItem";
      this.bothToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
      this.bothToolStripMenuItem.Text = "All";
      this.bothToolStripMenuItem.Click += new System.EventHandler(this.ResetAll_Click);
      //
      // legendSettingsToolStripMenuItem
      //
      this.legendSettingsToolStripMenuItem.Name = "legendSettingsToolStripMenuItem";
      this.legendSettingsToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
      this.legendSettingsToolStripMenuItem.Text = "Legend Settings";
      this.legendSettingsToolStripMenuItem.Click += new System.EventHandler(this.ResetLegendSetting_Click);
      //
      // projectSettingsToolStripMenuItem
      //
      this.projectSettingsToolStripMenuItem.Name = "projectSettingsToolStripMenuItem";
      this.projectSettingsToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
      this.projectSettingsToolStripMenuItem.Text = "Project Settings";
      this.projectSettingsToolStripMenuItem.Click += new System.EventHandler(this.ResetProjectSetting_Click);
      //
      // materialSettingsToolStripMenuItem
      //
      this.materialSettingsToolStripMenuItem.Name = "materialSettingsToolStripMenuItem";
      this.materialSettingsToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
      this.materialSettingsToolStripMenuItem.Text = "Material Settings";
      this.materialSettingsToolStripMenuItem.Click += new System.EventHandler(this.ResetMaterialSetting_Click);
      //
      // tsmItem_FoldersMain
      //
      this.tsmItem_FoldersMain.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.tsmItem_OpenInstallFolder,
        this.tsmItem_OpenSettingsFolder,
        this.toolStripSeparator3,
        this.tsmItem_OpenJobFolder});
      this.tsmItem_FoldersMain.Name = "tsmItem_FoldersMain";
      this.tsmItem_FoldersMain.Size = new System.Drawing.Size(57, 20);
      this.tsmItem_FoldersMain.Text = "Folders";
      //
      // tsmItem_OpenInstallFolder
      //
      this.tsmItem_OpenInstallFolder.Name = "tsmItem_OpenInstallFolder";
      this.tsmItem_OpenInstallFolder.Size = new System.Drawing.Size(180, 22);
      this.tsmItem_OpenInstallFolder.Text = "Install Folder";
      this.tsmItem_OpenInstallFolder.Click += new System.EventHandler(this.tsmItem_OpenInstallFolder_Click);
      //
      // tsmItem_OpenSettingsFolder
      //
      this.tsmItem_OpenSettingsFolder.Name = "tsmItem_OpenSettingsFolder";
      this.tsmItem_OpenSettingsFolder.Size = new System.Drawing.Size(180, 22);
      this.tsmItem_OpenSettingsFolder.Text = "App Settings Folder";
      this.tsmItem_OpenSettingsFolder.Click += new System.EventHandler(this.tsmItem_OpenSettingsFolder_Click);
      //
      // toolStripSeparator3
      //
      this.toolStripSeparator3.Name = "toolStripSeparator3";
      this.toolStripSeparator3.Size = new System.Drawing.Size(177, 6);
      //
      // tsmItem_OpenJobFolder
      //
      this.tsmItem_OpenJobFolder.Name = "tsmItem_OpenJobFolder";
      this.tsmItem_OpenJobFolder.Size = new System.Drawing.Size(180, 22);
      this.tsmItem_OpenJobFolder.Text = "Job Folder";
      this.tsmItem_OpenJobFolder.Click += new System.EventHandler(this.tsmItem_OpenJobFolder_Click);
      //
      // tsmItem_HelpMain
      //
      this.tsmItem_HelpMain.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.tsmItem_OpenKnowledgeBase,
        this.tsmItem_OpenSupport,
        this.toolStripSeparator1,
        this.tsmItem_About,
        this.tsmItem_ManageLicense,
        this.toolStripSeparator2,
        this.tsmItem_UpdateSoftware,
        this.tsmItem_OpenUpdater});
      this.tsmItem_HelpMain.Name = "tsmItem_HelpMain";
      this.tsmItem_HelpMain.Size = new System.Drawing.Size(44, 20);
      this.tsmItem_HelpMain.Text = "Help";
      //
      // tsmItem_OpenKnowledgeBase
      //
      this.tsmItem_OpenKnowledgeBase.Name = "tsmItem_OpenKnowledgeBase";
      this.tsmItem_OpenKnowledgeBase.Size = new System.Drawing.Size(180, 22);
      this.tsmItem_OpenKnowledgeBase.Text = "Knowledge Base";
      this.tsmItem_OpenKnowledgeBase.ToolTipText = "Opens Brirolia Tools FAQ page on SELLARIO website";
      this.tsmItem_OpenKnowledgeBase.Click += new System.EventHandler(this.tsmItem_OpenKnowledgeBase_Click);
      //
      // tsmItem_OpenSupport
      //
      this.tsmItem_OpenSupport.Name = "tsmItem_OpenSupport";
      this.tsmItem_OpenSupport.Size = new System.Drawing.Size(180, 22);
      this.tsmItem_OpenSupport.Text = "Support";
      this.tsmItem_OpenSupport.ToolTipText = "Opens Support page on SELLARIO website";
      this.tsmItem_OpenSupport.Click += new System.EventHandler(this.tsmItem_OpenSupport_Click);
      //
      // toolStripSeparator1
      //
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new System.Drawing.Size(177, 6);
      //
      // tsmItem_About
      //
      this.tsmItem_About.Name = "tsmItem_About";
      this.tsmItem_About.Size = new System.Drawing.Size(180, 22);
      this.tsmItem_About.Text = "About";
      this.tsmItem_About.Click += new System.EventHandler(this.tsmItem_About_Click);
      //
      // tsmItem_ManageLicense
      //
      this.tsmItem_ManageLicense.Name = "tsmItem_ManageLicense";
      this.tsmItem_ManageLicense.Size = new System.Drawing.Size(180, 22);
      this.tsmItem_ManageLicense.Text = "Manage License";
      this.tsmItem_ManageLicense.Click += new System.EventHandler(this.tsmItem_ManageLicense_Click);
      //
      // toolStripSeparator2
      //
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      this.toolStripSeparator2.Size = new System.Drawing.Size(177, 6);
      //
      // tsmItem_UpdateSoftware
      //
      this.tsmItem_UpdateSoftware.Name = "tsmItem_UpdateSoftware";
      this.tsmItem_UpdateSoftware.Size = new System.Drawing.Size(180, 22);
      this.tsmItem_UpdateSoftware.Text = "Software Updates";
      this.tsmItem_UpdateSoftware.Click += new System.EventHandler(this.tsmItem_UpdateSoftware_Click);
      //
      // tsmItem_OpenUpdater
      //
      this.tsmItem_OpenUpdater.Name = "tsmItem_OpenUpdater";
      this.tsmItem_OpenUpdater.Size = new System.Drawing.Size(180, 22);
      this.tsmItem_OpenUpdater.Text = "Updater";
      this.tsmItem_OpenUpdater.Click += new System.EventHandler(this.tsmItem_RunUpdater_Click);
      //
      // timer_LicenseChecker
      //
      this.timer_LicenseChecker.Enabled = true;
      this.timer_LicenseChecker.Interval = 300000;
      //
      // statusStrip
      //
      this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.toolStripStatusLabel1,
        this.toolStripProgressBar});
      this.statusStrip.Location = new System.Drawing.Point(0, 399);
      this.statusStrip.Name = "statusStrip";
      this.statusStrip.Size = new System.Drawing.Size(608, 22);
      this.statusStrip.TabIndex = 1;
      this.statusStrip.Text = "statusStrip1";
      //
      // toolStripStatusLabel1
      //
      this.toolStripStatusLabel1.AutoSize = false;
      this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
      this.toolStripStatusLabel1.Size = new System.Drawing.Size(491, 17);
      this.toolStripStatusLabel1.Spring = true;
      this.toolStripStatusLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      //
      // toolStripProgressBar
      //
      this.toolStripProgressBar.Name = "toolStripProgressBar";
      this.toolStripProgressBar.Size = new System.Drawing.Size(100, 16);
      //
      // BaseFrm
      //
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(608, 421);
      this.Controls.Add(this.statusStrip);
      this.Controls.Add(this.menuStrip_Main);
      this.MainMenuStrip = this.menuStrip_Main;
      this.Name = "BaseFrm";
      this.Text = "BaseFrm";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BaseFrm_FormClosing);
      this.Shown += new System.EventHandler(this.BaseFrm_Shown);
      this.menuStrip_Main.ResumeLayout(false);
      this.menuStrip_Main.PerformLayout();
      this.statusStrip.ResumeLayout(false);
      this.statusStrip.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
