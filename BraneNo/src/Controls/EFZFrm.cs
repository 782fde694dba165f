/*
 * Runs a Windows Forms dialog that builds an Excel-style room report for one building or for all
 * buildings. Loading the form creates the room business object, the report provider and a
 * progress-bar task manager, wires both objects' report events to the same handlers, and fills the
 * building list. Choosing a building or a folder rebuilds the report name and output path. The
 * Create button queries the rooms and hands them to the provider. The progress handlers and the
 * error path share the error flag, which decides the final status icon, and the form unsubscribes
 * every handler when it closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BraneNo.BusinessLayer;
using BridaNex;
using SelteVel.Reports;
using ZENVELOR.Properties;
using DrasaVan.BusinessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;

namespace BraneNo.Controls
{
    public class EFZFrm : Form
    {
        RoomBll roomBll;
        ReportBase rptProvider;
        TaskManager tskBll;
        /// <summary>
        /// Set by any error during a run and read when the report finishes to choose the success or
        /// failure icon.
        /// </summary>
        bool error;

        private IContainer components;
        private Label label1;
        private ComboBox comboBox_Building;
        private Panel panel1;
        private Button button_CreateEFZ;
        private PictureBox pictureBox1;
        private FolderBrowserDialog folderBrowserDialog1;
        private TextBox textBox1;
        private Button button_ChangeFolder;

        public EFZFrm()
        {
            InitializeComponent();
        }
        ~EFZFrm()
        {

        }

        #region Events


        private void button_CreateEFZ_Click(object sender, EventArgs e)
        {
            try
            {
                string template = Path.Combine(Helper.GetReportTemplatesFolder(), "Manual EFZ Template.xls");
                if (string.IsNullOrEmpty(template))
                {
                    MessageBox.Show(this, @"Please select EFZ template file path");
                    return;
                }

                if (string.IsNullOrEmpty(textBox1.Text))
                {
                    MessageBox.Show(this, @"Please select EFZ file path");
                    return;
                }

                rptProvider.TemplatePath = template;
                // The report folder must exist before the provider writes to it. CreateDirectory
                // leaves an existing folder as it is.
                Directory.CreateDirectory(rptProvider.ReportFolder);

                // Cleared before each run so an error from an earlier run does not mark this one
                // as failed.
                error = false;
                string building = comboBox_Building.SelectedItem.ToString();
                // The "All Buildings" entry inserted on load maps to "-1", the same value passed
                // for the other two filters in the query below.
                if(building =="All Buildings")
                {
                    building = "-1";
                }
                var rooms = roomBll.GetBy(building, "-1", "-1", true, null);
                // The rooms are passed to the provider as a single group under the
                // HorizontalIlluma calculation type.
                Dictionary<Helper.CalculationType, List<ComputableEntity>> result = new Dictionary<Helper.CalculationType, List<ComputableEntity>>{{
                    Helper.CalculationType.HorizontalIlluma, rooms.ToComputableEntity()
                }};
                rptProvider.CreateAll(result, false,0,null);
            }
            catch (Exception ex)
            {
                error = true;
                UpdateUIOnError(ex.Message);
            }
        }



        #endregion Events

        /// <summary>
        /// Shared by the exception path and both error events. It re-enables Create so the user can
        /// retry, and DoEvents lets the dialog repaint while work is still running.
        /// </summary>
        public void UpdateUIOnError(string msg)
        {
            error = true;
            this.button_CreateEFZ.Enabled = true;
            pictureBox1.Image = Resources.dialog_close;
            MessageBox.Show(this, msg);
            Application.DoEvents();
        }

        private void EFZFrm_Load(object sender, EventArgs e)
        {
            // These three objects must exist before the combo gets its data source, because the
            // selection-change handler reads roomBll and rptProvider.
            roomBll = new RoomBll(true);
            rptProvider = ReportsFactory.CreateInstance("ElmeVex", false);
            tskBll = new TaskManager();

            roomBll.Events.BLLError += Events_BLLError;
            roomBll.Events.ReportCreated += Events_ReportCreated;
            roomBll.Events.ReportError += Events_ReportError;
            roomBll.Events.ReportStarted += Events_ReportStarted;
            roomBll.Events.ReportProgress += Events_ReportProgress;

            // The provider reports through the same handlers as the room object, so progress and
            // completion from either source drive one progress bar.
            rptProvider.Events.ReportError += Events_ReportError;
            rptProvider.Events.ReportCreated += Events_ReportCreated;
            rptProvider.Events.ReportProgress += Events_ReportProgress;
            rptProvider.Events.ReportStarted += Events_ReportStarted;

            var bldlst = roomBll.GetParameterList(Helper.ParameterMapName.BuildingName);

            // The synthetic first entry gives the "all buildings" choice that the Create handler
            // translates to "-1".
            bldlst.Insert(0, "All Buildings");

            this.comboBox_Building.DataSource = bldlst;
            // Selecting the first entry lets the SelectedIndexChanged handler build the initial
            // report name and path.
            this.comboBox_Building.SelectedIndex = 0;

        }

        private void Events_ReportProgress(object sender, ReportArgs args)
        {
            tskBll.StepProgressBar();
            Application.DoEvents();
        }

        /// <summary>
        /// The bar's limit comes from the job count the event reports, and Create stays disabled
        /// until the report finishes or fails.
        /// </summary>
        private void Events_ReportStarted(object sender, ReportArgs args)
        {
            tskBll.ProgressBarLimit = args.TotalJobs;
            tskBll.StartProgressBar(args.Message);
            button_CreateEFZ.Enabled = false;
            pictureBox1.Image = Resources.rsz_load_small;
        }

        private void Events_BLLError(object sender, ErrorInfoArgs args)
        {
            UpdateUIOnError(args.ErrorMessage);
        }

        private void Events_ReportError(object sender, ReportArgs args)
        {
            UpdateUIOnError(args.ErrorMessage);
        }

        private void Events_EntityQuaryStarted(object sender, QuaryArgs args)
        {
            button_CreateEFZ.Enabled = false;
            pictureBox1.Image = Resources.rsz_load_small;
        }

        /// <summary>
        /// One final step is taken before the bar stops. The icon then shows success only if no
        /// error was flagged during this run.
        /// </summary>
        private void Events_ReportCreated(object sender, ReportArgs args)
        {
            tskBll.StepProgressBar();
            tskBll.StopProgressBar();
            button_CreateEFZ.Enabled = true;
            if (!error)
                pictureBox1.Image = Resources.button_ok;
            else
                pictureBox1.Image = Resources.dialog_close;
            Application.DoEvents();
        }


        /// <summary>
        /// Each handler attached on load is detached here, so the long-lived room and report
        /// objects do not keep calling into a closed form.
        /// </summary>
        private void EFZFrm_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                roomBll.Events.BLLError -= Events_BLLError;
                roomBll.Events.ReportCreated -= Events_ReportCreated;
                roomBll.Events.ReportError -= Events_ReportError;
                roomBll.Events.ReportStarted -= Events_ReportStarted;
                roomBll.Events.ReportProgress -= Events_ReportProgress;

                rptProvider.Events.ReportError -= Events_ReportError;
                rptProvider.Events.ReportCreated -= Events_ReportCreated;
                rptProvider.Events.ReportProgress -= Events_ReportProgress;
                rptProvider.Events.ReportStarted -= Events_ReportStarted;
            }
            catch (Exception exception)
            {
                MessageBox.Show(this, exception.Message);
            }

        }

        /// <summary>
        /// Double-clicking the path box does the same as the Change Folder button.
        /// </summary>
        private void textBox1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                rptProvider.ReportFolder = folderBrowserDialog1.SelectedPath;
                this.SetReportPath();
            }
        }

        private void cmb_build_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.SetReportPath();
        }

        /// <summary>
        /// The name uses the combo text, so "All Buildings" appears in it. For example, a document
        /// file named Plan1 with building B1 gives "EFZ-Plan1-B1". With report folder Out and file
        /// type xls, the box then shows Out\EFZ-Plan1-B1.xls.
        /// </summary>
        private void SetReportPath()
        {
            var rptName = Path.GetFileNameWithoutExtension(roomBll.DocumentFilePath);
            rptProvider.ReportName = string.Format("EFZ-{0}-{1}", rptName, comboBox_Building.Text);
            this.textBox1.Text = string.Format("{0}\\{1}.{2}", rptProvider.ReportFolder, rptProvider.ReportName, rptProvider.FileType);

        }

        private void button_ChangeFolder_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                rptProvider.ReportFolder = folderBrowserDialog1.SelectedPath;
                this.SetReportPath();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls and connects the Load, FormClosed, click, double-click and
        /// selection handlers that drive the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.comboBox_Building = new ComboBox();
            this.panel1 = new Panel();
            this.textBox1 = new TextBox();
            this.pictureBox1 = new PictureBox();
            this.button_CreateEFZ = new Button();
            this.folderBrowserDialog1 = new FolderBrowserDialog();
            this.button_ChangeFolder = new Button();
            this.panel1.SuspendLayout();
            ((ISupportInitialize)this.pictureBox1).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 36);
            this.label1.Name = "label1";
            this.label1.Size = new Size(49, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Buildings";
            // 
            // comboBox_Building
            // 
            this.comboBox_Building.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.comboBox_Building.FormattingEnabled = true;
            this.comboBox_Building.Location = new Point(65, 33);
            this.comboBox_Building.Name = "comboBox_Building";
            this.comboBox_Building.Size = new Size(207, 21);
            this.comboBox_Building.TabIndex = 3;
            this.comboBox_Building.SelectedIndexChanged += new EventHandler(this.cmb_build_SelectedIndexChanged);
            // 
            // panel1
            // 
            this.panel1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.panel1.Controls.Add(this.textBox1);
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Controls.Add(this.button_CreateEFZ);
            this.panel1.Location = new Point(15, 73);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(361, 46);
            this.panel1.TabIndex = 15;
            // 
            // textBox1
            // 
            this.textBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textBox1.Location = new Point(53, 13);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new Size(227, 20);
            this.textBox1.TabIndex = 13;
            this.textBox1.MouseDoubleClick += new MouseEventHandler(this.textBox1_MouseDoubleClick);
            // 
            // pictureBox1
            // 
            this.pictureBox1.InitialImage = null;
            this.pictureBox1.Location = new Point(5, 6);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(36, 32);
            this.pictureBox1.TabIndex = 12;
            this.pictureBox1.TabStop = false;
            // 
            // button_CreateEFZ
            // 
            this.button_CreateEFZ.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.button_CreateEFZ.Location = new Point(285, 11);
            this.button_CreateEFZ.Name = "button_CreateEFZ";
            this.button_CreateEFZ.Size = new Size(69, 23);
            this.button_CreateEFZ.TabIndex = 0;
            this.button_CreateEFZ.Text = "Create";
            this.button_CreateEFZ.UseVisualStyleBackColor = true;
            this.button_CreateEFZ.Click += new EventHandler(this.button_CreateEFZ_Click);
            // 
            // button_ChangeFolder
            // 
            this.button_ChangeFolder.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.button_ChangeFolder.Location = new Point(278, 31);
            this.button_ChangeFolder.Name = "button_ChangeFolder";
            this.button_ChangeFolder.Size = new Size(91, 23);
            this.button_ChangeFolder.TabIndex = 16;
            this.button_ChangeFolder.Text = "Change Folder";
            this.button_ChangeFolder.UseVisualStyleBackColor = true;
            this.button_ChangeFolder.Click += new EventHandler(this.button_ChangeFolder_Click);
            // 
            // EFZFrm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.ClientSize = new Size(381, 132);
            this.Controls.Add(this.button_ChangeFolder);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBox_Building);
            this.Name = "EFZFrm";
            this.Text = "Excel Report";
            this.FormClosed += new FormClosedEventHandler(this.EFZFrm_FormClosed);
            this.Load += new EventHandler(this.EFZFrm_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((ISupportInitialize)this.pictureBox1).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
