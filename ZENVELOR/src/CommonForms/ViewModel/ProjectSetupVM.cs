/*
 * Backs the project setup dialog. The constructor loads the saved project details singleton and
 * lists the .epw climate files in the config folder. It copies the saved values into a model,
 * which the bound properties expose with change notifications. The import command reads
 * ProjectDetails.xml and MaterialLibrary.xml from the folder beside a chosen project file and
 * fills the selections from them. The save command either writes details, materials and copied
 * settings into the current document's folders after a successful import, or updates the singleton
 * in place; it then raises change events and requests closing. The private fields carry the
 * imported state from import to save, so import must run before save for imported data to be
 * written.
 */
using BridaNex;
using ZENVELOR.Controls;
using ZENVELOR.UIBase;
using ZENVELORHelper;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Window = System.Windows.Window;

namespace ZENVELOR.CommonForms.ViewModel
{
    using ZENVELOR.CommonForms.Model;
    using ZENVELOR.WPFControls.ViewModel;

    /// <summary>
    /// View model for the project setup dialog. It edits the current project's details, or details
    /// imported from another project's _Brirolia folder, and saves them.
    /// </summary>
    public class ProjectSetupVM : ViewModelBase
    {
        private readonly ProjectSetupModel _model;
        /// <summary>
        /// Holds the singleton after construction and is replaced by a deserialized copy on import.
        /// Save resets it to the singleton when project settings are not to be imported.
        /// </summary>
        private ProjectDetails _projectDetails;
        /// <summary>
        /// Stays null until an import deserializes a material library.
        /// </summary>
        private MaterialLibrary _materialDetails;
        /// <summary>
        /// Chooses the save branch. It is set by import when at least one file was read, and
        /// cleared only when a chosen file has no companion folder.
        /// </summary>
        private bool IsValidProject;
        private ZENVELORBase uiBase;
        /// <summary>
        /// Set on every import, even when the folder turns out not to exist.
        /// </summary>
        private string _sourceBriroliaDir;

        /// <summary>
        /// Raised by save on a thread-pool thread, not the UI thread.
        /// </summary>
        public event EventHandler OnRequestClose;
        /// <summary>
        /// Each read of either command property builds a new CommandHandler.
        /// </summary>
        public CommandHandler SaveCommand { get { return new CommandHandler(SaveProjectSettings); } }
        public CommandHandler ImportCommand { get { return new CommandHandler(ImportProjectSettings); } }

        public ProjectSetupVM(ZENVELORBase _uiBase)
        {
            this.uiBase = _uiBase;
            // The model must exist before GetClimateFiles runs, because that method writes the
            // London default into it.
            this._model = new ProjectSetupModel();
            // Offers every enum value as a location choice.
            this._model.Locations = Enum.GetValues(typeof(TALDETECLocation)).Cast<TALDETECLocation>();
            this._model.ClimateFiles = GetClimateFiles();

            ProjectDetails.Load();
            this._projectDetails = ProjectDetails.Instance;

            GetProjectTag();

            _model.SelectedRenderingMethod = this._projectDetails.RenderingMethod;
            _model.SelectedAnalysisType = this._projectDetails.NeighbourAnalysis ? AnalysisType.Neighbour : AnalysisType.Proposed;
            // UseTaldetecLocation is the inverse of ApshWeatherData. The save writes it back the same
            // inverted way.
            _model.UseTaldetecLocation = !this._projectDetails.ApshWeatherData;
            // Read as the Import branch reads them (Load sets an empty location to london).
            _model.SelectedLocation = Helper.ParseEnum<TALDETECLocation>(this._projectDetails.TALDETECLocationInfo.Location, true);
            // The check is false when ClimateFiles is null. If the saved path is not one of the
            // listed files, the London default from GetClimateFiles stays selected.
            if (_model.ClimateFiles?.ContainsValue(this._projectDetails.WeatherFilePath) == true)
                _model.SelectedClimateFile = this._projectDetails.WeatherFilePath;
        }

        /// <summary>
        /// Each setter stores into the model, then raises Changed with the property's own name; a
        /// binding only refreshes when that string matches the property name.
        /// </summary>
        public Helper.RenderingMethod SelectedRenderingMethod
        {
            get { return this._model.SelectedRenderingMethod; }
            set { this._model.SelectedRenderingMethod = value; Changed("SelectedRenderingMethod"); }
        }

        public AnalysisType SelectedAnalysisType
        {
            get { return this._model.SelectedAnalysisType; }
            set { this._model.SelectedAnalysisType = value; Changed("SelectedAnalysisType"); }
        }

        /// <summary>
        /// Has no setter and raises no notification, so the list is fixed once the constructor has
        /// run.
        /// </summary>
        public Dictionary<string, string> ClimateFiles
        {
            get { return this._model.ClimateFiles; }
        }

        public string SelectedClimateFile
        {
            get { return this._model.SelectedClimateFile; }
            set { this._model.SelectedClimateFile = value; Changed("SelectedClimateFile"); }
        }

        public IEnumerable<TALDETECLocation> Locations
        {
            get { return this._model.Locations; }
            set { this._model.Locations = value; Changed("Locations"); }
        }

        public TALDETECLocation SelectedLocation
        {
            get { return this._model.SelectedLocation; }
            set { this._model.SelectedLocation = value; Changed("SelectedLocation"); }
        }

        public string SelectedFileText
        {
            get { return this._model.SelectedFileText; }
            set { this._model.SelectedFileText = value; Changed("SelectedFileText"); }
        }

        public string ProjectName
        {
            get { return this._model.ProjectName; }
            set { this._model.ProjectName = value; Changed("ProjectName"); }
        }

        public string ProjectNo
        {
            get { return this._model.ProjectNo; }
            set { this._model.ProjectNo = value; Changed("ProjectNo"); }
        }

        public bool ImportProjectXml
        {
            get { return this._model.ImportProjectXml; }
            set { this._model.ImportProjectXml = value; Changed("ImportProjectXml"); }
        }

        public bool ImportMaterialXml
        {
            get { return this._model.ImportMaterialXml; }
            set { this._model.ImportMaterialXml = value; Changed("ImportMaterialXml"); }
        }

        public bool ImportOtherSettings
        {
            get { return this._model.ImportOtherSettings; }
            set { this._model.ImportOtherSettings = value; Changed("ImportOtherSettings"); }
        }

        public bool UseTaldetecLocation
        {
            get { return this._model.UseTaldetecLocation; }
            set { this._model.UseTaldetecLocation = value; Changed("UseTaldetecLocation"); }
        }

        public string CustomMessage
        {
            get { return this._model.CustomMessage; }
            set { this._model.CustomMessage = value; Changed("CustomMessage"); }
        }

        private Dictionary<string, string> GetClimateFiles()
        {
            try
            {
                string fileLocation = @"Climate Files";
                // Looks in the "Climate Files" folder under the config folder.
                fileLocation = Path.Combine(Helper.GetConfigFolder(), fileLocation);

                var fileInfos = new FileInfo[] { };
                var files = new Dictionary<string, string>();

                var subfolder = new DirectoryInfo(fileLocation);
                // A missing folder gives an empty dictionary. Only an exception gives null.
                if (!subfolder.Exists) return files;

                fileInfos = subfolder.GetFiles("*.epw");

                if (fileInfos != null)
                {
                    for (int i = 0; i < fileInfos.Length; i++)
                    {
                        // The key is the file name with its extension and the value is the full
                        // path. Names in one folder are unique, so Add does not throw on a
                        // duplicate key.
                        string cleanName = fileInfos[i].Name;

                        files.Add(cleanName, fileInfos[i].FullName);

                        // The match ignores case through ToLower, and a later match overwrites an
                        // earlier one. For example, if "London.epw" and "LONDON_2.epw" are both
                        // present, the one GetFiles lists last stays selected.
                        if (cleanName.ToLower().IndexOf("london") >= 0)
                        {
                            _model.SelectedClimateFile = fileInfos[i].FullName;
                        }
                    }
                }

                return files;
            }
            catch (Exception ex) { Helper.Logger.Log(ex.Message); return null; }
        }

        private void SaveProjectSettings()
        {
            string msg = "Settings saved successfully.";
            // Import mode writes the imported details straight to the job folder's
            // ProjectDetails.xml, or the project's own details when project settings are not to be
            // imported. Otherwise the loaded singleton is changed in place and saved through
            // ProjectDetails.Update.
            if (IsValidProject)
            {
                // Imported project details are written to this job-folder file.
                string filename = Path.Combine(uiBase.EntityBll.DocumentJobFolder, "ProjectDetails.xml");

                string materialDir = Path.Combine(this.uiBase.EntityBll.DocumentAssetsFolder, "Materials");
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(materialDir); //Creates if director not exists
                string materialFile = Path.Combine(materialDir, "MaterialLibrary.xml");

                // With project import unchecked, any deserialized details are dropped and the
                // current singleton is written to the job file instead.
                if (!ImportProjectXml)
                    _projectDetails = ProjectDetails.Instance;
                if (_projectDetails != null)
                {
                    // These five fields are written the same way in both branches, so a change to
                    // one mapping should be made in both.
                    _projectDetails.NeighbourAnalysis = (SelectedAnalysisType == AnalysisType.Neighbour);
                    _projectDetails.WeatherFilePath = SelectedClimateFile;
                    _projectDetails.TALDETECLocationInfo = LocationDetails.CreateTALDETECLocation(SelectedLocation.ToString());
                    _projectDetails.RenderingMethod = SelectedRenderingMethod;
                    _projectDetails.ApshWeatherData = !UseTaldetecLocation;

                    // OpenCL turns IsConvertToGPU on and CPU turns IsConvertToRadianceFormat on.
                    // Neither flag is ever turned off here.
                    if (SelectedRenderingMethod == Helper.RenderingMethod.OpenCL && !_projectDetails.IsConvertToGPU)
                    {
                        _projectDetails.IsConvertToGPU = true;
                    }
                    if (SelectedRenderingMethod == Helper.RenderingMethod.CPU && !_projectDetails.IsConvertToRadianceFormat)
                    {
                        _projectDetails.IsConvertToRadianceFormat = true;
                    }

                    // Tags are updated before serializing so the file holds the edited name and
                    // number.
                    UpdateProjectTag(_projectDetails);
                    SerializationHelper.XMLSerializeHelper.Serialize<ProjectDetails>(_projectDetails, filename);

                    // Listeners receive a null sender and an empty string.
                    if (ProjectSettingsBaseControl.ProjectSettingsChangedEvent != null)
                        ProjectSettingsBaseControl.ProjectSettingsChangedEvent.Invoke(null, "");
                }

                // Materials are written only when a library was deserialized and material import
                // is checked. This uses the DC serializer that matches the DCDeserialize in
                // import.
                if (_materialDetails != null && ImportMaterialXml)
                {
                    SerializationHelper.XMLSerializeHelper.DCSerialize<MaterialLibrary>(_materialDetails, materialFile);
                    if (MaterialLibrary.MaterialChangedEvent != null)
                        MaterialLibrary.MaterialChangedEvent(null, "projectSetupVM");
                }

                if (!string.IsNullOrWhiteSpace(_sourceBriroliaDir) && ImportOtherSettings)
                {
                    // Copies the whole Settings tree, overwriting files with the same name and
                    // leaving other existing files in place.
                    string settingFolder = Path.Combine(_sourceBriroliaDir, "Settings");
                    Directory.CreateDirectory(this.uiBase.EntityBll.DocumentSettingsFolder);

                    this.CopyFiles(settingFolder, this.uiBase.EntityBll.DocumentSettingsFolder);
                }

                // The message is the same whichever of the three parts were actually written.
                msg = "Settings imported from " + this.SelectedFileText + " and saved succesfully";
            }
            else
            {
                // Without an import, the loaded singleton is edited in place. This branch sets
                // only the OpenCL conversion flag.
                ProjectDetails.Instance.NeighbourAnalysis = (SelectedAnalysisType == AnalysisType.Neighbour);
                ProjectDetails.Instance.WeatherFilePath = SelectedClimateFile;
                ProjectDetails.Instance.TALDETECLocationInfo = LocationDetails.CreateTALDETECLocation(SelectedLocation.ToString());
                ProjectDetails.Instance.RenderingMethod = SelectedRenderingMethod;
                ProjectDetails.Instance.ApshWeatherData = !UseTaldetecLocation;

                if (SelectedRenderingMethod == Helper.RenderingMethod.OpenCL && !ProjectDetails.Instance.IsConvertToGPU)
                {
                    ProjectDetails.Instance.IsConvertToGPU = true;
                }

                UpdateProjectTag(ProjectDetails.Instance);
                ProjectDetails.Update();
                if (ProjectSettingsBaseControl.ProjectSettingsChangedEvent != null)
                    ProjectSettingsBaseControl.ProjectSettingsChangedEvent.Invoke(null, "");
            }

            // The message is set before closing is requested so the view can show it.
            this.CustomMessage = msg;
            // The handler runs on a thread-pool thread, so any window work it does must be
            // marshalled to the WPF dispatcher.
            Task.Run(() => { OnRequestClose(this, new EventArgs()); });
        }

        /// <summary>
        /// Import Project Settings from outside file
        /// </summary>
        private void ImportProjectSettings()
        {
            bool isValidProjectDetails = false;
            bool isValidMaterialDetails = false;
            // The document's extension is used both as the dialog filter and in the not-found
            // message.
            string extentionName = uiBase.EntityBll.FileExtension;

            System.Windows.Forms.OpenFileDialog fd = new System.Windows.Forms.OpenFileDialog()
            {
                DefaultExt = "|*" + extentionName,
                Filter = "|*" + extentionName,
                Title = "Import project settings"
            };
            // Only Cancel aborts. Any other dialog result goes on to the import.
            if (fd.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }

            // The companion folder is the chosen file's name without its extension, plus
            // "_Brirolia", next to the file. For example, C:\Jobs\Tower.ext maps to
            // C:\Jobs\Tower_Brirolia.
            string directory = Path.GetDirectoryName(fd.FileName);
            // SafeFileName is the bare file name without its folder.
            string filenameWithutExtension = Path.GetFileNameWithoutExtension(fd.SafeFileName);

            string projectDir = filenameWithutExtension + "_Brirolia";
            this._sourceBriroliaDir = Path.Combine(directory, projectDir);

            // The two files are checked on their own. A missing or corrupt one shows a message but
            // does not stop the other from loading.
            if (Directory.Exists(this._sourceBriroliaDir))
            {
                string projectSettingsFile = Path.Combine(this._sourceBriroliaDir, "ProjectDetails.xml");
                if (File.Exists(projectSettingsFile))
                {
                    // This replaces _projectDetails even if project import is unchecked later,
                    // because save decides which object to write.
                    this._projectDetails = SerializationHelper.XMLSerializeHelper.Deserialize<ProjectDetails>(projectSettingsFile);
                    if (_projectDetails == null)
                    {
                        MessageBox.Show("ProjectDetails.xml file is corrupt.", "SELLARIO Setup", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    else
                    {
                        isValidProjectDetails = true;

                        if (Helper.CompareVer(this._projectDetails.FileVersion, "1.5.0.9") < 0)
                        {
                            this._projectDetails.LoadConvertOptions();
                        }

                        // ParseEnum is called with true as its second argument. TALDETECLocationInfo
                        // must be non-null here, or this line throws.
                        this.SelectedLocation = Helper.ParseEnum<TALDETECLocation>(this._projectDetails.TALDETECLocationInfo.Location, true);
                        // The values go through the setters so Changed fires and the dialog shows
                        // the imported values. The climate path is taken as is, even when it is
                        // not in ClimateFiles.
                        this.SelectedClimateFile = this._projectDetails.WeatherFilePath;
                        this.SelectedAnalysisType = this._projectDetails.NeighbourAnalysis ? AnalysisType.Neighbour : AnalysisType.Proposed;
                        this.SelectedRenderingMethod = this._projectDetails.RenderingMethod;
                        this.UseTaldetecLocation = !this._projectDetails.ApshWeatherData;
                    }
                }
                else
                {
                    MessageBox.Show("ProjectDetails.xml file does not exist in the selected project.", "SELLARIO Setup", MessageBoxButton.OK, MessageBoxImage.Hand);
                }

                string materialFile = Path.Combine(this._sourceBriroliaDir, "Assets", "Materials", "MaterialLibrary.xml");
                if (File.Exists(materialFile))
                {
                    this._materialDetails = SerializationHelper.XMLSerializeHelper.DCDeserialize<MaterialLibrary>(materialFile);
                    if (_materialDetails == null)
                    {
                        MessageBox.Show("MaterialLibrary.xml file is corrupt.", "SELLARIO Setup", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    else
                    {
                        isValidMaterialDetails = true;
                    }
                }
                else
                {
                    MessageBox.Show("MaterialLibrary.xml file doesnot exist in the selected project.", "SELLARIO Setup", MessageBoxButton.OK, MessageBoxImage.Hand);
                }

                // The file name set here is shown in the save message.
                if (isValidProjectDetails || isValidMaterialDetails)
                {
                    this.SelectedFileText = fd.SafeFileName;
                }

                // The result is ORed with the earlier value. For example, after one valid import,
                // a second import whose files are both missing leaves this true while
                // _sourceBriroliaDir now points at the second folder.
                IsValidProject = (IsValidProject || isValidProjectDetails || isValidMaterialDetails);
            }
            else
            {
                // A missing folder clears the flag, so save falls back to updating the singleton.
                IsValidProject = false;
                MessageBox.Show("Brirolia directory not found for selected " + extentionName + " file.", "SELLARIO Setup", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void CopyFiles(string sourcePath, string destinationPath)
        {
            try
            {
                // Both folders must exist. The recursive call below creates each destination
                // subfolder first so this check passes at the next level.
                if (!Directory.Exists(sourcePath) || !Directory.Exists(destinationPath))
                {
                    return;
                }

                DirectoryInfo directoryInfo = new DirectoryInfo(sourcePath);
                foreach (FileInfo file in directoryInfo.GetFiles())
                {
                    // Existing files with the same name are overwritten.
                    File.Copy(Path.Combine(sourcePath, file.Name), Path.Combine(destinationPath, file.Name), true);
                }
                foreach (DirectoryInfo dir in directoryInfo.GetDirectories())
                {
                    Directory.CreateDirectory(Path.Combine(destinationPath, dir.Name));
                    // Recurses depth-first into each subfolder.
                    CopyFiles(Path.Combine(sourcePath, dir.Name), Path.Combine(destinationPath, dir.Name));
                }
            }
            catch (Exception ex)
            {
                // An error inside a subfolder's call is caught there and logged, so the parent
                // goes on with its next sibling folder.
                Helper.Logger.Log("Project Setup:  " + ex.Message);
            }
        }
        #region Static Method

        /// <summary>
        /// Opens the setup dialog only when the job folder has no ProjectDetails.xml. The file's
        /// content is not checked.
        /// </summary>
        public static void CheckProjectFile(ZENVELORBase uiBase)
        {
            string projectDetailsFile = Path.Combine(uiBase.EntityBll.DocumentJobFolder, "ProjectDetails.xml");
            if (!File.Exists(projectDetailsFile))
                ShowProjectSetup(uiBase);
        }

        // The WPF window and message box are named only here, so CheckProjectFile compiles where WPF is missing.
        private static void ShowProjectSetup(ZENVELORBase uiBase)
        {
                try
                {
                    Window projectSetup = new View.ProjectSetup(uiBase);
                    // ShowDialog blocks until the window closes, so the window is registered with
                    // UIHelper only after it has closed.
                    projectSetup.ShowDialog();
                    UIHelper.AddWPFWindow(projectSetup, "ProjectStartupSetup");
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error occurred when opening One time setup. " + ex.Message);
                }
        }

        #endregion

        #region ProjectTag
        /// <summary>
        /// Must run after _projectDetails is set. Keys match while ignoring case, and when several
        /// tags match, the last one wins. A missing number tag is added with an empty value and a
        /// missing name tag falls back to the model name; both additions go into the in-memory tag
        /// list only. For example, tags {"PROJECT NAME":"Tower"} give ProjectName "Tower", append
        /// "Project No." and leave ProjectNo empty.
        /// </summary>
        private void GetProjectTag()
        {
            bool isProjectNameTag = false;
            bool isProjectNoTag = false;
            foreach (TagKeyValue<string, string> item in this._projectDetails.ProjectDetailTags)
            {
                string key = item.Key;
                string value = item.Value;
                if ((key.Equals("projectname", StringComparison.OrdinalIgnoreCase) || key.Equals("project name", StringComparison.OrdinalIgnoreCase)))
                {
                    ProjectName = value;
                    isProjectNameTag = true;
                }

                if ((key.Equals("projectno", StringComparison.OrdinalIgnoreCase)) || key.Equals("project no.", StringComparison.OrdinalIgnoreCase))
                {
                    ProjectNo = value;
                    isProjectNoTag = true;
                }
            }
            if (!isProjectNoTag)
            {
                this._projectDetails.ProjectDetailTags.Add(new TagKeyValue<string, string>("Project No.", ""));
                ProjectNo = "";
            }
            if (!isProjectNameTag)
            {
                this._projectDetails.ProjectDetailTags.Add(new TagKeyValue<string, string>("Project Name", ""));
                ProjectName = this.uiBase.EntityBll.ModelName;
            }
        }

        /// <summary>
        /// Writes the current name and number into every matching tag and appends any tag that is
        /// missing. A key such as "Project No" without the period does not match, so a new "Project
        /// No." tag is added beside it.
        /// </summary>
        private void UpdateProjectTag(ProjectDetails projectDetails)
        {
            bool isProjectNameTag = false;
            bool isProjectNoTag = false;
            foreach (TagKeyValue<string, string> detailTag in projectDetails.ProjectDetailTags)
            {
                string key = detailTag.Key;
                if ((key.Equals("projectname", StringComparison.OrdinalIgnoreCase) || key.Equals("project name", StringComparison.OrdinalIgnoreCase)))
                {
                    detailTag.Value = ProjectName;
                    isProjectNameTag = true;
                }

                if ((key.Equals("projectno", StringComparison.OrdinalIgnoreCase)) || key.Equals("project no.", StringComparison.OrdinalIgnoreCase))
                {
                    detailTag.Value = ProjectNo;
                    isProjectNoTag = true;
                }
            }

            if (!isProjectNoTag)
            {
                projectDetails.ProjectDetailTags.Add(new TagKeyValue<string, string>("Project No.", ProjectNo));
            }
            if (!isProjectNameTag)
            {
                projectDetails.ProjectDetailTags.Add(new TagKeyValue<string, string>("Project Name", ProjectName));
            }
        }
        #endregion
    }
}
