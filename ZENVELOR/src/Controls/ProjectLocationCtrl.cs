/*
 * A WinForms panel that lets the user pick a weather (.epw) file from the "Climate Files" folder
 * under the config folder, and a TALDETEC location, and writes both choices into the
 * ProjectDetails singleton. PopulateCtrls fills the climate combo through LoadClimateFiles.
 * Setting that combo's selection can run its SelectedIndexChanged handler, which stores the chosen
 * path, reloads the site info through SetWeatherDataInfo and raises
 * ClimateFileLocationChangeEvent. The name and lat/long labels are filled from the '#'-separated
 * text of LocationInfo. The TALDETEC combo and the check box map straight onto
 * TALDETECLocationInfo and the inverse of ApshWeatherData.
 */
#region libraries

using BridaNex;
using ZENVELORHelper;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

#endregion libraries


namespace ZENVELOR.Controls
{
    public class ProjectLocationCtrl : UserControl
    {
        /// <summary>
        /// Raised with a null sender and an empty string after each climate file change that the
        /// handler accepts.
        /// </summary>
        public Events ClimateFileLocationChangeEvent { get; set; }

        /// <summary>
        /// Built in PopulateCtrls from whatever location info is current at that moment.
        /// </summary>
        private SunLocation sunDetails;

        private IContainer components;
        private System.Windows.Forms.CheckBox checkBox_ApshTALDETEC;
        private System.Windows.Forms.ComboBox comboBox_ClimateFiles;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBox_TaldetecLocation;
        private System.Windows.Forms.Label lblLatLong;
        private System.Windows.Forms.Label lbl_locName;
        private System.Windows.Forms.Panel panel_Location;
        private System.Windows.Forms.Button button_OpenClimateFilesFolder;
        private System.Windows.Forms.ToolTip toolTip1;

        /// <summary>
        /// Constructs an instance of this class
        /// </summary>
        /// <param name="_uiBase"></param>
        public ProjectLocationCtrl(ZENVELOR.UIBase.ZENVELORBase _uiBase)
        {
            InitializeComponent();
            // Created after InitializeComponent, before any climate file selection can raise it.
            this.ClimateFileLocationChangeEvent = new Events();
        }

        /// <summary>
        /// Populate all controls
        /// </summary>
        public void PopulateCtrls()
        {
            sunDetails = SunLocation.Create(ProjectDetails.Instance.WeatherInfo.LocationInfo);

            // Loading the files can change WeatherFilePath and WeatherInfo through the selection
            // handler. The labels below are filled afterwards so they show the resulting location.
            LoadClimateFiles();

            // LocationInfo text is split on '#': field 0 is the name, and fields 1 to 3 are joined
            // with spaces. For example, "Site#51.5#-0.1#0" gives "Site" and "51.5 -0.1 0". Fewer
            // than four fields would throw.
            string[] sparams = ProjectDetails.Instance.WeatherInfo.LocationInfo.ToString().Split('#');
            lbl_locName.Text = sparams[0];
            lblLatLong.Text = $"{sparams[1]} {sparams[2]} {sparams[3]}";

            int indx = comboBox_TaldetecLocation.FindString(ProjectDetails.Instance.TALDETECLocationInfo.Location);
            // FindString matches by prefix and returns -1 when nothing matches, which falls back
            // to index 0, London. When the index changes, its handler writes TALDETECLocationInfo
            // back.
            comboBox_TaldetecLocation.SelectedIndex = (indx < 0) ? 0 : indx;
            // The check box holds the inverse of ApshWeatherData: ticked means the TALDETEC location is
            // used.
            checkBox_ApshTALDETEC.Checked = !ProjectDetails.Instance.ApshWeatherData;

            // These runtime texts replace the designer texts set in InitializeComponent.
            string apshAmenitySunpath = string.Join(" / ", "APSH", "Amenity", "Sunpath");
            label1.Text = $"TALDETEC location(for {apshAmenitySunpath} calcs):";
            checkBox_ApshTALDETEC.Text = $"Use TALDETEC location for {apshAmenitySunpath} calculations{Environment.NewLine}(un-tick to use weather data)";
        }

        /// <summary>
        /// Set weather file information based on its location
        /// </summary>
        /// <param name="selectedIndx"></param>
        private void SetWeatherDataInfo(int selectedIndx)
        {
            // A value of -1 means the combo has no selection, so nothing is loaded.
            if (selectedIndx < 0) return; //list hasn't been populated

            string epwFile = ProjectDetails.Instance.WeatherFilePath;

            // A missing file falls back to the London default. If that file is also missing,
            // WeatherInfo stays as it was and the labels below show the old location.
            if (!File.Exists(epwFile))
            {
                MessageBox.Show("No weather .epw file is loaded. Please check the file path specified in Climate-Based tab. \nLondon location will be used as default.");
                CheckAndSetDefaultLocation();
            }
            else ProjectDetails.Instance.WeatherInfo = new EpwImporter().GetSiteInfo(epwFile);

            string[] sparams = ProjectDetails.Instance.WeatherInfo.LocationInfo.ToString().Split('#');
            lbl_locName.Text = sparams[0];
            lblLatLong.Text = $"{sparams[1]} {sparams[2]} {sparams[3]}";
        }

        /// <summary>
        /// Load climate files
        /// </summary>
        private void LoadClimateFiles()
        {
            string defaultFile = ProjectDetails.Instance.WeatherFilePath;
            // Matching uses only the lower-cased file name, so a file with the same name in
            // another folder still counts as selected. A blank path is left as it is.
            if (!string.IsNullOrWhiteSpace(defaultFile)) defaultFile = Path.GetFileName(defaultFile).ToLower();

            string folderPath = Path.Combine(Helper.GetConfigFolder(), "Climate Files");

            int defaultIdx = -1, defaultLndnIdx = -1;
            FileInfo[] fileInfos = null;
            Dictionary<string, string> climateFiles = new Dictionary<string, string>();
            DirectoryInfo di = new DirectoryInfo(folderPath);
            if (di.Exists)
            {
                fileInfos = di.GetFiles("*.epw");
                if (fileInfos != null)
                {
                    for (int ii = 0; ii < fileInfos.Length; ii++)
                    {
                        string fileFullname = fileInfos[ii].Name;
                        // Each key is a file name within one folder, so Add cannot meet a
                        // duplicate. The combo shows the name, and the value is the full path.
                        climateFiles.Add(fileFullname, fileInfos[ii].FullName);

                        if (fileFullname.ToLower() == defaultFile) defaultIdx = ii;
                        // When several names contain "london", the last one found wins.
                        if (fileFullname.ToLower().IndexOf("london") >= 0) defaultLndnIdx = ii;
                    }
                }
            }

            UIHelper.AddBindingSourceToListControl(comboBox_ClimateFiles, new BindingSource(climateFiles, null), "Key", "Value");

            if (defaultIdx < 0) //selected weather file doesn't exist
            {
                // Falls back to a London file if one was found, otherwise to the first item. For
                // files [a.epw, b_london.epw], index 1 is chosen. With no files, newLocFile is
                // empty and no selection is made.
                defaultIdx = (defaultLndnIdx > 0) ? defaultLndnIdx : 0;
                string newLocFile = (comboBox_ClimateFiles.Items.Count > defaultIdx) ? ((KeyValuePair<string, string>)comboBox_ClimateFiles.Items[defaultIdx]).Key : "";

                MessageBox.Show("The " + defaultFile + " file doesn't exist in the Climate Files folder.\n\n" +
                    "Location will be changed to " + newLocFile + " for now.\n" + "Fix the issue to set the correct location.");
            }

            // Setting the index can trigger the selection handler, which loads the file and
            // notifies listeners.
            if (comboBox_ClimateFiles.Items.Count > defaultIdx) comboBox_ClimateFiles.SelectedIndex = defaultIdx;
        }

        /// <summary>
        /// ClimateFile combobox selected indexchanged event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBox_ClimateFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips any selection whose value is not a string path, and skips an empty list.
            if (comboBox_ClimateFiles.SelectedValue == null ||
                comboBox_ClimateFiles.SelectedValue is string == false ||
                comboBox_ClimateFiles.Items.Count == 0)
                return;

            // The path must be stored first, because SetWeatherDataInfo reads it from
            // WeatherFilePath.
            ProjectDetails.Instance.WeatherFilePath = comboBox_ClimateFiles.SelectedValue.ToString();
            SetWeatherDataInfo(comboBox_ClimateFiles.SelectedIndex);

            ClimateFileLocationChangeEvent.OnNotify(null, "");
        }

        /// <summary>
        /// Set London location as default
        /// </summary>
        private void CheckAndSetDefaultLocation()
        {
            // A fixed London file in the climate folder. If it is absent, nothing in
            // ProjectDetails changes.
            string defaultWeatherFile = Path.Combine(Helper.GetConfigFolder(), "Climate Files", "GBR_London.Gatwick.037760_IWEC.epw");
            if (File.Exists(defaultWeatherFile))
            {
                ProjectDetails.Instance.WeatherFilePath = defaultWeatherFile;
                ProjectDetails.Instance.WeatherInfo = new EpwImporter().GetSiteInfo(defaultWeatherFile);
            }
        }

        public static void SetTaldetecLocationInfo(int locIndex)
        {
            // Index 0 is London and 1 is Manchester. Any other index, including -1, gives
            // Edinburgh. This must follow the item order in comboBox_TaldetecLocation.
            LocationDetails locDet = LocationDetails.CreateTALDETECLocation((locIndex == 1) ? "MANCHESTER" : (locIndex == 0) ? "LONDON" : "EDINBURGH");
            ProjectDetails.Instance.TALDETECLocationInfo = locDet;
        }

        /// <summary>
        /// TALDETEC Location combobox selectIndexChanged event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBox_TaldetecLocation_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetTaldetecLocationInfo(comboBox_TaldetecLocation.SelectedIndex);
        }


        /// <summary>
        /// Checkbox checked changed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBox_ApshWeatherdata_CheckedChanged(object sender, EventArgs e)
        {
            // Ticked means the TALDETEC location is used, so ApshWeatherData is set to false.
            ProjectDetails.Instance.ApshWeatherData = !checkBox_ApshTALDETEC.Checked;
        }

        /// <summary>
        /// Open climate files folder button click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_OpenClimateFilesFolder_Click(object sender, EventArgs e)
        {
            string folder = Path.Combine(Helper.GetConfigFolder(), "Climate Files");
            // Creates the folder if it is missing, so opening it works even before any climate
            // files exist. It does nothing when the folder already exists.
            Directory.CreateDirectory(folder);
            FileHelper.StartProcess(folder);
        }

        #region Designer generated

        /// <summary>
        /// Component designer generated code (Dispose)
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Only the container's components, such as the tooltip, are released here. The base
            // class disposes the child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Component designer generated code (Initialise Component)
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.checkBox_ApshTALDETEC = new System.Windows.Forms.CheckBox();
            this.comboBox_ClimateFiles = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.lblLatLong = new System.Windows.Forms.Label();
            this.lbl_locName = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBox_TaldetecLocation = new System.Windows.Forms.ComboBox();
            this.panel_Location = new System.Windows.Forms.Panel();
            this.button_OpenClimateFilesFolder = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panel_Location.SuspendLayout();
            this.SuspendLayout();
            // 
            // checkBox_ApshTALDETEC
            // 
            this.checkBox_ApshTALDETEC.AutoSize = true;
            this.checkBox_ApshTALDETEC.Checked = true;
            this.checkBox_ApshTALDETEC.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_ApshTALDETEC.Location = new System.Drawing.Point(7, 179);
            this.checkBox_ApshTALDETEC.Name = "checkBox_ApshTALDETEC";
            this.checkBox_ApshTALDETEC.Size = new System.Drawing.Size(282, 30);
            this.checkBox_ApshTALDETEC.TabIndex = 187;
            this.checkBox_ApshTALDETEC.Text = "Use TALDETEC location data for APSH/Amenity calculations\r\n(un-tick to use weather data)";
            this.checkBox_ApshTALDETEC.UseVisualStyleBackColor = true;
            this.checkBox_ApshTALDETEC.CheckedChanged += new System.EventHandler(this.checkBox_ApshWeatherdata_CheckedChanged);
            // 
            // comboBox_ClimateFiles
            // 
            this.comboBox_ClimateFiles.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_ClimateFiles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_ClimateFiles.FormattingEnabled = true;
            this.comboBox_ClimateFiles.Location = new System.Drawing.Point(10, 28);
            this.comboBox_ClimateFiles.Name = "comboBox_ClimateFiles";
            this.comboBox_ClimateFiles.Size = new System.Drawing.Size(320, 21);
            this.comboBox_ClimateFiles.TabIndex = 186;
            this.comboBox_ClimateFiles.SelectedIndexChanged += new System.EventHandler(this.comboBox_ClimateFiles_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 12);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(97, 13);
            this.label2.TabIndex = 185;
            this.label2.Text = "Climate file location";
            // 
            // lblLatLong
            // 
            this.lblLatLong.AutoSize = true;
            this.lblLatLong.Location = new System.Drawing.Point(8, 90);
            this.lblLatLong.Name = "lblLatLong";
            this.lblLatLong.Size = new System.Drawing.Size(103, 13);
            this.lblLatLong.TabIndex = 182;
            this.lblLatLong.Text = "Latitude/Longtitude:";
            // 
            // lbl_locName
            // 
            this.lbl_locName.AutoSize = true;
            this.lbl_locName.Location = new System.Drawing.Point(8, 67);
            this.lbl_locName.Name = "lbl_locName";
            this.lbl_locName.Size = new System.Drawing.Size(51, 13);
            this.lbl_locName.TabIndex = 181;
            this.lbl_locName.Text = "Location:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(7, 131);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(192, 13);
            this.label1.TabIndex = 184;
            this.label1.Text = "TALDETEC location(for APSH/Amenity calcs):";
            // 
            // comboBox_TaldetecLocation
            // 
            this.comboBox_TaldetecLocation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_TaldetecLocation.FormattingEnabled = true;
            this.comboBox_TaldetecLocation.Items.AddRange(new object[] {
            "London",
            "Manchester",
            "Edinburgh"});
            this.comboBox_TaldetecLocation.Location = new System.Drawing.Point(10, 152);
            this.comboBox_TaldetecLocation.Name = "comboBox_TaldetecLocation";
            this.comboBox_TaldetecLocation.Size = new System.Drawing.Size(176, 21);
            this.comboBox_TaldetecLocation.TabIndex = 183;
            this.comboBox_TaldetecLocation.SelectedIndexChanged += new System.EventHandler(this.comboBox_TaldetecLocation_SelectedIndexChanged);
            // 
            // panel_Location
            // 
            this.panel_Location.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel_Location.Controls.Add(this.button_OpenClimateFilesFolder);
            this.panel_Location.Controls.Add(this.label1);
            this.panel_Location.Controls.Add(this.comboBox_TaldetecLocation);
            this.panel_Location.Controls.Add(this.checkBox_ApshTALDETEC);
            this.panel_Location.Controls.Add(this.lbl_locName);
            this.panel_Location.Controls.Add(this.comboBox_ClimateFiles);
            this.panel_Location.Controls.Add(this.lblLatLong);
            this.panel_Location.Controls.Add(this.label2);
            this.panel_Location.Location = new System.Drawing.Point(6, 3);
            this.panel_Location.Name = "panel_Location";
            this.panel_Location.Size = new System.Drawing.Size(384, 233);
            this.panel_Location.TabIndex = 189;
            // 
            // button_OpenClimateFilesFolder
            // 
            this.button_OpenClimateFilesFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_OpenClimateFilesFolder.Image = global::ZENVELOR.Properties.Resources.folder;
            this.button_OpenClimateFilesFolder.Location = new System.Drawing.Point(339, 24);
            this.button_OpenClimateFilesFolder.Name = "button_OpenClimateFilesFolder";
            this.button_OpenClimateFilesFolder.Size = new System.Drawing.Size(42, 30);
            this.button_OpenClimateFilesFolder.TabIndex = 188;
            this.toolTip1.SetToolTip(this.button_OpenClimateFilesFolder, "Open Climate Files Folder");
            this.button_OpenClimateFilesFolder.UseVisualStyleBackColor = true;
            this.button_OpenClimateFilesFolder.Click += new System.EventHandler(this.button_OpenClimateFilesFolder_Click);
            // 
            // ProjectLocationCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.panel_Location);
            this.Name = "ProjectLocationCtrl";
            this.Size = new System.Drawing.Size(393, 239);
            this.panel_Location.ResumeLayout(false);
            this.panel_Location.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion Designer generated
    }
}
