/*
 * Hosts the project settings editor: a tab control whose General and Calculation tabs are bound
 * straight to ProjectDetails.Instance, while the location, climate, criteria, Part O and optional
 * model-translation tabs are child controls created in the constructor. OnLoad calls Populate,
 * which fills the controls from the singleton, adds missing property and room types, and
 * subscribes to the location control's climate-file notification. Save checks tag names, writes
 * the controls back to the singleton, asks each child control to save, mirrors EN17037 SDA
 * criteria into DF, persists the material library and project details, then raises the
 * settings-changed event with notifyMessage. If the handle is destroyed while isDataSaved is
 * false, the last saved settings are reloaded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Helper = BridaNex.Helper;
using SELLARIORaytrace = DravoVan.Integrator.RadianceInterface;
using ZENVELOR.UIBase;
using ZENVELORHelper;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Settings;
using Notifications = DrasaVan.Notification.Events;
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;

namespace ZENVELOR.Controls
{
    public partial class ProjectSettingsCtrl : ProjectSettingsBaseControl
    {
        /// <summary>
        /// Decides in OnHandleDestroyed whether in-memory edits are kept or replaced by a reload of
        /// the saved files.
        /// </summary>
        private bool isDataSaved;
        private ProjectLocationCtrl locationCtrl;
        private ClimateSettingsCtrl climateCtrl;
        private AssesmentsCriteriaCtrl assesCriteriaCtrl;
        private PartOCriteriaCtrl partOCriteriaCtrl;
        protected ModelTranslationHistoryCtrl modelTranslCtrl;
        protected ZENVELORBase uiBase;
        /// <summary>
        /// Collects the change keys from CheckMissedPropertyAndRoomTypes and
        /// button_ResetDefaults_Click; Save passes it to ProjectSettingsChangedEvent and then
        /// clears it.
        /// </summary>
        private string notifyMessage = "";

        public ProjectSettingsCtrl(ZENVELORBase _uiBase)
        {
            // Must run first, because the group box and tab pages that receive the child controls
            // are created here.
            InitializeComponent();
            uiBase = _uiBase;

            //Init.
            locationCtrl = new ProjectLocationCtrl(uiBase);
            locationCtrl.Dock = DockStyle.Fill;
            // Each child control is docked to fill its host, so it resizes with the tab or group
            // box.
            this.groupBox_Location.Controls.Add(locationCtrl);

            climateCtrl = new ClimateSettingsCtrl(uiBase);
            climateCtrl.Dock = DockStyle.Fill;
            tab_ClimateDaylight.Controls.Add(climateCtrl);

            // Obtained through a virtual factory so that a derived class can supply its own
            // criteria control.
            assesCriteriaCtrl = GetAssesmentCriteriaCtrlInstance();
            assesCriteriaCtrl.Dock = DockStyle.Fill;
            tab_Criteria.Controls.Add(assesCriteriaCtrl);

            partOCriteriaCtrl = new PartOCriteriaCtrl(uiBase);
            partOCriteriaCtrl.Dock = DockStyle.Fill;
            tab_PartO.Controls.Add(partOCriteriaCtrl);

            // The base version adds nothing and leaves modelTranslCtrl null, which makes Populate
            // remove the Model Translations tab.
            AddModelTranslationTab(uiBase);
        }

        /// <summary>
        /// Default factory for the Assessments Criteria tab; the result is docked into tab_Criteria
        /// by the constructor.
        /// </summary>
        protected virtual AssesmentsCriteriaCtrl GetAssesmentCriteriaCtrlInstance()
        {
            return new AssesmentsCriteriaCtrl(uiBase);
        }

        /// <summary>
        /// Hook for derived classes; the base class adds no model-translation tab.
        /// </summary>
        protected virtual void AddModelTranslationTab(ZENVELORBase _uiBase)
        {
        }

        /// <summary>
        /// Raised by the location control when the climate file location changes, so the climate
        /// tab can reload its values; the null check covers a notification that arrives before
        /// climateCtrl is assigned.
        /// </summary>
        private void ClimateFileLocationChange_Notified(object sender, DrasaVan.Notification.JobArgs args)
        {
            //Call the function to populate climate file location data.

            climateCtrl?.PopulateCtrls();
        }

        #region Event Handlers
        /// <summary>
        /// Populate runs after base.OnLoad, so handlers of the Load event have already run when the
        /// controls are filled.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.Populate();
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            // Nothing in this teardown is reported to the user except the missing-settings warning
            // below.
            try
            {
                // Set current focused control to non-editable type of control so that the mapping will not be lost. 
                this.tab_projectTabs.Focus();

                // Undoes the subscription that Populate makes at its end.
                locationCtrl.ClimateFileLocationChangeEvent.Notify -= ClimateFileLocationChange_Notified;

                // When the settings were not saved, a warning is shown if ProjectDetails.xml is
                // missing from the document job folder, and then both ProjectDetails and
                // MaterialLibrary are loaded again, so in-memory edits made in this control are
                // discarded.
                if (!isDataSaved)
                {
                    if (!File.Exists(Path.Combine(uiBase.EntityBll.DocumentJobFolder, "ProjectDetails.xml")))
                    {
                        MessageBox.Show("Settings not found.", "Project Setup", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    ProjectDetails.Load(); //Reload last saved data.
                    MaterialLibrary.Load();
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Copies ProjectDetails.Instance into the controls and then populates the child controls.
        /// Any exception shows a message box and stops the method, so the controls after the
        /// failing step keep their earlier values and the climate-file subscription at the end is
        /// not made.
        /// </summary>
        public override void Populate()
        {
            try
            {
                // Runs before the controls are filled, so property and room types added here
                // already appear when assesCriteriaCtrl is populated further down.
                CheckMissedPropertyAndRoomTypes();
                rdbtn_Neighbour.Checked = ProjectDetails.Instance.NeighbourAnalysis;
                // The two radio buttons sit in the same group box and are exclusive; Save stores
                // only the Neighbour flag.
                rdbtn_ProposedScheme.Checked = ProjectDetails.Instance.SelfTest;

                locationCtrl.PopulateCtrls();

                this.checkBox_CurrentDate.Checked = ProjectDetails.Instance.CurrentDate;

                this.dateTime_AnalyzeDate.Format = DateTimePickerFormat.Custom;
                // The same format is used for the picker text that button_AddDate_Click copies
                // into the grid and for the default value of a blank Date tag below.
                this.dateTime_AnalyzeDate.CustomFormat = ReportSettings.Instance.TagDateFormat;
                this.dateTime_AnalyzeDate.Value = DateTime.Today.Date;
                if (ProjectDetails.Instance.ProjectDetailTags != null)
                {
                    // The grid is cleared only when a tag list exists; if ProjectDetailTags is
                    // null, the rows already in the grid remain.
                    this.dataGridView_ProjectDetails.Rows.Clear();
                    foreach (TagKeyValue<string, string> keyVal in ProjectDetails.Instance.ProjectDetailTags)
                    {
                        var key = keyVal.Key;
                        var value = keyVal.Value;
                        // A tag named Date, in any letter case, that has a blank value is shown
                        // with today's date in TagDateFormat instead of staying empty.
                        if (key.Equals("date", StringComparison.OrdinalIgnoreCase))
                        {
                            if (string.IsNullOrWhiteSpace(value))
                            {
                                value = DateTime.Today.Date.ToString(ReportSettings.Instance.TagDateFormat);
                            }
                        }
                        this.dataGridView_ProjectDetails.Rows.Add(key, value);
                    }
                }

                this.checkBox_IgnoreNorth.Checked = ProjectDetails.Instance.IgnoreNorth;
                this.checkBox_AutoCorrectWindowOrientation.Checked = ProjectDetails.Instance.AutoCorrectWindowOrientation;

                this.checkBox_AllowEntitiesFromLinks.Checked = ProjectDetails.Instance.IncludeEntitiesFromLinks;
                this.checkBox_EnableSelectEntitiesFromLinks.Checked = ProjectDetails.Instance.SelectEntitiesFromLinks;

                this.checkBox_NestedGrid.Checked = ProjectDetails.Instance.UseNestedGrid;
                this.checkBox_AutoCubeSize.Checked = ProjectDetails.Instance.AutoCubeSize;
                // NumericUpDown throws when the value lies outside its range of 0 to 1000000, and
                // Populate's catch then reports it.
                this.num_Celldim.Value = (decimal)ProjectDetails.Instance.cubeSize;

                // Five sky types are offered for the daylight factor sky.
                UIHelper.AddBindingSourceToComboBoxForEnum<SkyType>(new List<SkyType> {
                    SkyType.CIE_Clear_Sky_Of_Specific_Sun_Position,
                    SkyType.Overcast,
                    SkyType.Partial_Standard_Overcast_Sky,
                    SkyType.Full_Standard_Clear_Sky,
                    SkyType.Partial_Standard_Clear_Sky
                }, this.comboBox_DayfactSky, "Value", "Key");
                // FindString returns -1 when no item text starts with the stored enum's name, and
                // index 0 is chosen in that case.
                int sel = this.comboBox_DayfactSky.FindString(ProjectDetails.Instance.DaylightFactorSkyType.ToString());
                this.comboBox_DayfactSky.SelectedIndex = (sel < 0) ? 0 : sel;

                // Both ROL DF values are shown as text with two decimal places; Save parses them
                // back and keeps the stored value if the text does not parse.
                this.textBox_ROLDFTarget.Text = UIHelper.WrapNumberToText(ProjectDetails.Instance.ROLDFTarget
                                                                    , 2);
                this.textBox_ROLDFBounces.Text = UIHelper.WrapNumberToText(ProjectDetails.Instance.ROLDFBounces
                                                                    , 2);

                // The point-in-time sky list is shorter than the daylight factor list and has its
                // own default of the first item.
                UIHelper.AddBindingSourceToComboBoxForEnum<SkyType>(new List<SkyType>() {
                    SkyType.Full_Standard_Overcast_Sky,
                    SkyType.Partial_Standard_Overcast_Sky,
                    SkyType.Partial_Standard_Clear_Sky
                }, this.comboBox_PinTSky, "Value", "Key");
                sel = this.comboBox_PinTSky.FindString(ProjectDetails.Instance.PointinTimeSkyType.ToString());

                this.comboBox_PinTSky.SelectedIndex = (sel < 0) ? 0 : sel;


                // An unset time (DateTime.MinValue) is replaced with noon on the fixed month and
                // day set here, in the current year, and is written back to the singleton.
                if (ProjectDetails.Instance.LocalDateTime == DateTime.MinValue)
                {
                    ProjectDetails.Instance.LocalDateTime = new DateTime(DateTime.Now.Year, 3, 21, 12, 0, 0);
                }

                // The point-in-time target is read from the BREEAM point-in-time criterion, not
                // from a field of its own, and Save writes it back to the same place.
                this.textBox_PointInTimeTargetLux.Text = Convert.ToString(ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.PointInTime, Regulations.BREEAM).PassTarget);

                // The picker shows the date, and the two spinners carry hour and minute; Save
                // joins them again with seconds set to 0. The designer caps hours at 23 and
                // minutes at 59, so the time is always valid.
                this.dateTime_PinT.Value = ProjectDetails.Instance.LocalDateTime;
                this.num_PinTHr.Value = ProjectDetails.Instance.LocalDateTime.Hour;
                this.num_PinTMin.Value = ProjectDetails.Instance.LocalDateTime.Minute;


                this.dateTimePicker_SunpathStart.Value = ProjectDetails.Instance.SunpathDateStart;
                this.dateTimePicker_SunpathEnd.Value = ProjectDetails.Instance.SunpathDateEnd;
                // The designer limits this spinner to 10 through 60, so a stored interval outside
                // that range throws and is reported by the catch.
                this.numericUpDown_SunpathMinuteInterval.Value = ProjectDetails.Instance.SunpathMinutesInterval;
                this.checkBox_SunpathDefaultDates.Checked = ProjectDetails.Instance.DefaultSunpathDates;

                this.checkBox_UseUniformGridPointsForRoom.Checked = ProjectDetails.Instance.UseUniformGridPointsForRoom;

                // The child controls are populated after the fields above.
                assesCriteriaCtrl.Populate();
                climateCtrl.PopulateCtrls();
                if (this.modelTranslCtrl != null)
                {
                    this.modelTranslCtrl.Populate();
                }
                else
                {
                    // Removing the page instead of hiding it also drops it from the tab indexes,
                    // so SetTabAsCurrent indexes shift when there is no model-translation control.
                    this.tab_projectTabs.TabPages.Remove(this.tab_ModelTransla);
                }

                locationCtrl.ClimateFileLocationChangeEvent.Notify += ClimateFileLocationChange_Notified;

            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Load Project Settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Returns false, with nothing persisted to disk, when tag names repeat or when any step
        /// throws; the in-memory singleton may already hold the values assigned before that point.
        /// Returns true after ProjectDetails.Update and the change event.
        /// </summary>
        public override bool Save()
        {
            try
            {
                //Neighbour Analysis.
                ProjectDetails.Instance.NeighbourAnalysis = rdbtn_Neighbour.Checked;

                ProjectDetails.Instance.CurrentDate = checkBox_CurrentDate.Checked;

                // The first pass only checks the tag names, so a duplicate is rejected before
                // ProjectDetailTags is cleared. Rows with an empty name, such as the grid's
                // new-row placeholder, are skipped in both passes.
                List<string> tagNames = new List<string>();
                foreach (DataGridViewRow dataRow in this.dataGridView_ProjectDetails.Rows)
                {
                    var tagName = dataRow.Cells["tagName"].Value != null ? dataRow.Cells["tagName"].Value.ToString() : string.Empty;
                    if (tagName == string.Empty)
                    {
                        continue;
                    }
                    tagNames.Add(tagName);
                }
                // Distinct uses case-sensitive string equality, so names A, B, A give 3 against 2
                // and are rejected, while Date and date count as different names.
                if (tagNames.Count > 0 && tagNames.Count != tagNames.Distinct().Count())
                {
                    string messageBoxText = "The Tag Names must be unique. Changes will not be saved. Remove the duplicate and Try again";
                    MessageBox.Show(this, messageBoxText, "Project Settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                
                ProjectDetails.Instance.ProjectDetailTags.Clear();
                foreach (DataGridViewRow dataRow in this.dataGridView_ProjectDetails.Rows)
                {
                    var tagName = dataRow.Cells["tagName"].Value != null ? dataRow.Cells["tagName"].Value.ToString() : string.Empty;
                    if (tagName == string.Empty)
                    {
                        continue;
                    }
                    var tagValue = dataRow.Cells["tagValue"].Value != null ? dataRow.Cells["tagValue"].Value.ToString() : string.Empty;
                    TagKeyValue<string, string> tag = new TagKeyValue<string, string>(tagName, tagValue);
                    ProjectDetails.Instance.ProjectDetailTags.Add(tag);
                }

                ProjectDetails.Instance.IgnoreNorth = this.checkBox_IgnoreNorth.Checked;
                ProjectDetails.Instance.AutoCorrectWindowOrientation = this.checkBox_AutoCorrectWindowOrientation.Checked;

                ProjectDetails.Instance.IncludeEntitiesFromLinks = checkBox_AllowEntitiesFromLinks.Checked;
                ProjectDetails.Instance.SelectEntitiesFromLinks = checkBox_EnableSelectEntitiesFromLinks.Checked;

                ProjectDetails.Instance.cubeSize = (double)this.num_Celldim.Value;
                ProjectDetails.Instance.AutoCubeSize = this.checkBox_AutoCubeSize.Checked;
                ProjectDetails.Instance.UseNestedGrid = this.checkBox_NestedGrid.Checked;

                // A null selection maps to SkyType.Undefined, which is then compared with the
                // stored type like any other value.
                SkyType selSkyType = this.comboBox_DayfactSky.SelectedValue == null
                    ? SkyType.Undefined
                    : (SkyType)this.comboBox_DayfactSky.SelectedValue;

                // A change of daylight factor sky rewrites the sky file and deletes stale
                // aggregate files. Nothing here runs when the selection equals the stored type.
                if (selSkyType != ProjectDetails.Instance.DaylightFactorSkyType)
                {
                    string drive, jobFolder;
                    bool isServerMapped;
                    jobFolder = uiBase.EntityBll.DocumentJobFolder;
                    // isServerMapped reports whether the job folder was already on a mapped drive;
                    // only a drive mapped by this call is unmapped in the finally block.
                    drive = Helper.MapDrive(jobFolder, out isServerMapped);

                    // A failure while writing the sky or deleting aggregates is logged and the
                    // stored sky type is kept, so a later save tries the change again.
                    try
                    {
                        ModelDetails modelDetails = new ModelDetails(drive, GROUPS.WHOLE, AggregateMethod.Average);
                        SELLARIORaytrace.RadOctreeAcceleraterCreater raytrace = new SELLARIORaytrace.RadOctreeAcceleraterCreater();
                        Directory.CreateDirectory(modelDetails.SkyFolder);
                        // The sky file named Sky is written into the model's sky folder, using the
                        // project's weather latitude, longitude and time zone and the current
                        // time.
                        raytrace.WriteSkyRad(modelDetails.SkyFolder, selSkyType, true, DateTime.Now, ProjectDetails.Instance.WeatherInfo.LocationInfo.Latitude, ProjectDetails.Instance.WeatherInfo.LocationInfo.Longitude, ProjectDetails.Instance.WeatherInfo.LocationInfo.Timezone, "", "Sky");

                        //if Whole group is ready.
                        if (uiBase.GroupBll.Exist(modelDetails.GroupName))
                        {
                            // The WHOLE aggregate is deleted only when its group exists; the same
                            // modelDetails object is then switched to the AVERAGE group for a
                            // second check.
                            File.Delete(modelDetails.AggregateFilePath);
                        }

                        //if Avegare group is ready.
                        modelDetails.GroupName = GROUPS.AVERAGE;
                        modelDetails.AggregateName = GROUPS.AVERAGE.ToString();
                        if (uiBase.GroupBll.Exist(modelDetails.GroupName))
                        {
                            File.Delete(modelDetails.AggregateFilePath);
                        }

                        MessageBox.Show("Model reconversion will be needed later due to change of sky type."
                                        , "Daylight factor sky changed");                        
                    }
                    catch (Exception ex)
                    {
                        Helper.Logger.Log("Error occurred when changing sky type", ex);
                        // Restoring the old value makes the assignment below keep the previous sky
                        // type, so the next Save sees a difference again.
                        selSkyType = ProjectDetails.Instance.DaylightFactorSkyType;
                    }
                    finally
                    {
                        if (!isServerMapped)
                        {
                            Helper.UnMapDrive(drive);
                        }
                    }
                }

                ProjectDetails.Instance.DaylightFactorSkyType = selSkyType;

                // UIHelper.Parse takes the current stored value as a fallback, so unparsable text
                // leaves ROLDFTarget and ROLDFBounces unchanged.
                ProjectDetails.Instance.ROLDFTarget =
                    UIHelper.Parse(this.textBox_ROLDFTarget.Text,
                                   ProjectDetails.Instance.ROLDFTarget);
                ProjectDetails.Instance.ROLDFBounces =
                    UIHelper.Parse(this.textBox_ROLDFBounces.Text,
                                   ProjectDetails.Instance.ROLDFBounces);

                ProjectDetails.Instance.PointinTimeSkyType = (SkyType)this.comboBox_PinTSky.SelectedValue;
                ProjectDetails.Instance.LocalDateTime = new DateTime(dateTime_PinT.Value.Year,
                                                            dateTime_PinT.Value.Month,
                                                            dateTime_PinT.Value.Day,
                                                             (int)num_PinTHr.Value,
                                                             (int)num_PinTMin.Value, 0);
                // Writes to the BREEAM point-in-time criterion that Populate read. Text that does
                // not parse falls back to 500 rather than to the previous target.
                ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.PointInTime, Regulations.BREEAM).PassTarget = 
                    UIHelper.Parse(this.textBox_PointInTimeTargetLux.Text, 500.0);

                ProjectDetails.Instance.SunpathDateStart = dateTimePicker_SunpathStart.Value;
                // The end date takes the start's year and the end picker's month and day, with the
                // day limited to that month's length. For example, an end on the 29th of February
                // with a start in a year whose February has 28 days is stored as the 28th.
                ProjectDetails.Instance.SunpathDateEnd = new DateTime(dateTimePicker_SunpathStart.Value.Year,
                                                                      dateTimePicker_SunpathEnd.Value.Month,
                                                                      Math.Min(dateTimePicker_SunpathEnd.Value.Day,
                                                                               DateTime.DaysInMonth(dateTimePicker_SunpathStart.Value.Year,
                                                                                                    dateTimePicker_SunpathEnd.Value.Month)));
                ProjectDetails.Instance.SunpathMinutesInterval = (int)numericUpDown_SunpathMinuteInterval.Value;
                ProjectDetails.Instance.DefaultSunpathDates = checkBox_SunpathDefaultDates.Checked;

                ProjectDetails.Instance.UseUniformGridPointsForRoom = checkBox_UseUniformGridPointsForRoom.Checked;

                // The child controls save after the fields above and before the EN17037 sync, so
                // the sync reads the criteria as the criteria control left them.
                assesCriteriaCtrl.Save();
                climateCtrl.Save();
                partOCriteriaCtrl.Save();

                // When the EN17037 SDA criterion has entries, the DF entry for the same regulation
                // is replaced by a new criterion whose list holds those same items. An empty SDA
                // list leaves DF as it was.
                SDAEN17037Criterion sdaEn17037 = ProjectDetails.Instance.AssessmentCriteria[CalculationType.SDA][Regulations.EN17037] as SDAEN17037Criterion;
                if (sdaEn17037.Criteria.HasElement())
                {
                    DFEN17037Criterion dfEnCriterion = ProjectDetails.Instance.AssessmentCriteria[CalculationType.DF][Regulations.EN17037] as DFEN17037Criterion;
                    dfEnCriterion = new DFEN17037Criterion();
                    dfEnCriterion.Criteria = new List<ClimateCriterion>();
                    sdaEn17037.Criteria.ForEach(c => dfEnCriterion.Criteria.Add(c));
                    //Replace original with synchronised one.
                    ProjectDetails.Instance.AssessmentCriteria[CalculationType.DF][Regulations.EN17037] = dfEnCriterion;
                }

                // Same sync for BS_EN17037: a non-empty SDA list replaces the DF criterion's list
                // contents.
                SDABS_EN17037Criterion sdaBsEnCriterion = ProjectDetails.Instance.AssessmentCriteria[CalculationType.SDA][Regulations.BS_EN17037] as SDABS_EN17037Criterion;
                if (sdaBsEnCriterion.Criteria.HasElement())
                {
                    DFBS_EN17037Criterion dfBsEnCriterion = ProjectDetails.Instance.AssessmentCriteria[CalculationType.DF][Regulations.BS_EN17037] as DFBS_EN17037Criterion;
                    dfBsEnCriterion = new DFBS_EN17037Criterion();
                    dfBsEnCriterion.Criteria = new List<ClimateCriterion>();
                    sdaBsEnCriterion.Criteria.ForEach(c => dfBsEnCriterion.Criteria.Add(c));
                    ProjectDetails.Instance.AssessmentCriteria[CalculationType.DF][Regulations.BS_EN17037] = dfBsEnCriterion;
                }
                
                // Persisting happens only after all in-memory changes, so an exception before this
                // point writes nothing to disk.
                MaterialLibrary.Update();
                ProjectDetails.Update();

                // notifyMessage carries the keys set when Populate or reset added types, and is
                // cleared so the next save does not report them again.
                ProjectSettingsChangedEvent?.Invoke(null, notifyMessage);
                notifyMessage = "";
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Save Project Settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }            
        }

        /// <summary>
        /// The Climate Daylighting tab opens the CBDM help section; any other tab, or no selection,
        /// opens the main section.
        /// </summary>
        public override void OpenHelpFile()
        {
            string tabName = "";
            // The bounds check covers SelectedIndex -1, when no tab is selected.
            if (this.tab_projectTabs.SelectedIndex >= 0 && this.tab_projectTabs.SelectedIndex < this.tab_projectTabs.TabPages.Count)
            {
                tabName = this.tab_projectTabs.TabPages[this.tab_projectTabs.SelectedIndex].Name;
            }
            if (tabName == "tab_ClimateDaylight")
            {
                Helper.OpenKnowledgeBase(Helper.HelpSections.CBDM);
            }
            else
            {
                Helper.OpenKnowledgeBase(Helper.HelpSections.Main);
            }
        }

        /// <summary>
        /// Selects by page name, such as tab_General; the names come from the designer.
        /// </summary>
        public override void SetCurrentTab(string tabname)
        {
            this.tab_projectTabs.SelectTab(tabname);
        }

        /// <summary>
        /// The index counts pages left after Populate, which may have removed the Model
        /// Translations tab.
        /// </summary>
        public override void SetTabAsCurrent(int tabIndex)
        {
            this.tab_projectTabs.SelectedIndex = tabIndex;
        }
        #endregion

        #region Control Events
        /// <summary>
        /// With Current Date ticked, the picker is first reset to today. The row takes the picker's
        /// displayed text, so it uses the TagDateFormat set in Populate. Repeated clicks add more
        /// Date rows, which Save then rejects as duplicates.
        /// </summary>
        private void button_AddDate_Click(object sender, EventArgs e)
        {
            if(this.checkBox_CurrentDate.Checked)
            {
                this.dateTime_AnalyzeDate.Value = DateTime.Today;
            }
            this.dataGridView_ProjectDetails.Rows.Add("Date", this.dateTime_AnalyzeDate.Text);
        }

        /// <summary>
        /// The cube size spinner follows the Auto Cube Size check state.
        /// </summary>
        private void checkBox_AutoCubeSize_CheckedChanged(object sender, EventArgs e)
        {
            this.num_Celldim.Enabled = this.checkBox_AutoCubeSize.Checked;
        }

        /// <summary>
        /// Ticking Default Days disables the start, end and interval controls; their values are
        /// still saved by Save.
        /// </summary>
        private void checkBox_SunpathDefaultDates_CheckedChanged(object sender, EventArgs e)
        {
            this.dateTimePicker_SunpathStart.Enabled = this.dateTimePicker_SunpathEnd.Enabled = this.numericUpDown_SunpathMinuteInterval.Enabled = !this.checkBox_SunpathDefaultDates.Checked;
        }

        /// <summary>
        /// This adds every distinct, non-blank key from types that is missing in dic, with the given
        /// value, and returns how many were added. For example, types = {"A","A","B"} with dic
        /// holding "B" adds only "A" and returns 1. Keys already present keep their values.
        /// </summary>
        private int AddMissedPropertyTypes(List<string> types, Dictionary<string, double> dic, double value)
        {
            var count = 0;
            var existingKeys = dic.Keys.ToList();
            // Except returns distinct elements, so each missing key is added at most once.
            var diff = types.Distinct().Except(existingKeys);
            if (!(diff == null || diff.Count() <= 0))
            {
                foreach (var type in diff.ToList())
                {
                    if (!(string.IsNullOrWhiteSpace(type) || dic.ContainsKey(type)))
                    {
                        dic.Add(type, value);
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Makes sure every property type and space type used by the BREEAM DI, LEED SDA and
        /// BS_EN17037 SDA criteria has an entry. Property types from the first two go into
        /// ROLPassValues with 0.5, and space types from all three go into RoomTypeIdsSortRef with
        /// -1.
        /// </summary>
        private void CheckMissedPropertyAndRoomTypes()
        {
            var newRoomTypeCount = 0;

            var newPropertyTypeCount = 0;

            var breeamDiCriterion = (ClimateCriterion)ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.DI, Regulations.BREEAM);

            var leedSdaCriterion = (ClimateCriterion)ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.SDA, Regulations.LEED);
            var en17037SdaCriterion = (ClimateCriterion)ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.SDA, Regulations.BS_EN17037);

            newPropertyTypeCount += this.AddMissedPropertyTypes(breeamDiCriterion.Criteria.Select(c => c.PropertyType).ToList(),
                                            ProjectDetails.Instance.ROLPassValues, 0.5);

            newPropertyTypeCount += this.AddMissedPropertyTypes(leedSdaCriterion.Criteria.Select(c => c.PropertyType).ToList(),
                                ProjectDetails.Instance.ROLPassValues, 0.5);


            newRoomTypeCount += this.AddMissedPropertyTypes(breeamDiCriterion.Criteria.Select(c => c.SpaceType).ToList(),
                    uiBase.RoomBll.RoomTypeIdsSortRef, -1);

            newRoomTypeCount += this.AddMissedPropertyTypes(leedSdaCriterion.Criteria.Select(c => c.SpaceType).ToList(),
                    uiBase.RoomBll.RoomTypeIdsSortRef, -1);

            newRoomTypeCount += this.AddMissedPropertyTypes(en17037SdaCriterion.Criteria.Select(c => c.SpaceType).ToList(),
                    uiBase.RoomBll.RoomTypeIdsSortRef, -1);

            
            // New property types are persisted at once and the criteria control rebinds its ROL
            // pass values. New room types only add their key to the message, so both together give
            // "newPropertyTypesnewRoomTypes".
            if (newPropertyTypeCount > 0)
            {
                notifyMessage = "newPropertyTypes";
                ProjectDetails.Update();
                assesCriteriaCtrl.BindRolPassValues();
            }
            if (newRoomTypeCount > 0)
            {
                notifyMessage += "newRoomTypes";
            }
        }
        #endregion

        private void dataGridView_ClimateCriteria_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {

        }

        /// <summary>
        /// Both radio buttons share this handler. It acts only on the button that became checked,
        /// so a switch does the work once rather than also for the button being unchecked.
        /// </summary>
        private void rdbtn_AnalysisType_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rdobtn = sender as RadioButton;
            if (rdobtn != null)
            {
                if (!rdobtn.Checked)
                {
                    return;
                }
                // Ignore North applies only to neighbour analysis, so it is enabled only in that
                // mode.
                this.checkBox_IgnoreNorth.Enabled = rdbtn_Neighbour.Checked;

                this.assesCriteriaCtrl.SetAnalysisType(rdbtn_Neighbour.Checked);
            }
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Resets project details and the material library to defaults, shows them again, and marks
        /// property types as changed for the next Save event.
        /// </summary>
        private void button_ResetDefaults_Click(object sender, EventArgs e)
        {
            ProjectDetails.Reset();
            MaterialLibrary.Reset();
            this.Populate();
            notifyMessage = "newPropertyTypes";
        }

        /// <summary>
        /// SelectedValue can be null while the combo is being rebound, so the handler returns in
        /// that case.
        /// </summary>
        private void comboBox_PinTSky_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.comboBox_PinTSky.SelectedValue == null)
                return;
            var skyType = (SkyType)this.comboBox_PinTSky.SelectedValue;
            // The minute spinner is disabled only for Full_Standard_Clear_Sky; the minute value is
            // still saved.
            this.num_PinTMin.Enabled = (skyType != SkyType.Full_Standard_Clear_Sky);
        }

        /// <summary>
        /// Adds a preset tag set for the current report provider, looked up by provider name
        /// without regard to case.
        /// </summary>
        private void button_AddBespokeTags_Click(object sender, EventArgs e)
        {
            var reportProviderName = ReportSettings.Instance.CurrentReportProvider.Name;

            Dictionary<string, Dictionary<string, string>> bespokeTags = new Dictionary<string, Dictionary<string, string>>(
                StringComparer.OrdinalIgnoreCase);
            
            // The tag set is keyed by a report provider name; only a provider with an entry here
            // gets bespoke tags.
            bespokeTags["CyraNor"] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "Project Name", uiBase.EntityBll.ModelName },
                { "Project No.", "1" },
                { "RelNo", "" }
            };

            if (bespokeTags.ContainsKey(reportProviderName))
            {
                var bespokeTag = bespokeTags[reportProviderName];
                foreach (DataGridViewRow dataRow in this.dataGridView_ProjectDetails.Rows)
                {
                    var tagName = dataRow.Cells["tagName"].Value != null ? dataRow.Cells["tagName"].Value.ToString() : string.Empty;
                    if (tagName == string.Empty)
                    {
                        continue;
                    }

                    // The lookup ignores case, so a grid row named "project name" stops "Project
                    // Name" from being added again; only the missing tags are appended.
                    if(bespokeTag.ContainsKey(tagName))
                    {
                        bespokeTag.Remove(tagName);
                    }

                }

                foreach (var tagName in bespokeTag)
                {
                    this.dataGridView_ProjectDetails.Rows.Add(tagName.Key, tagName.Value);
                }
            }
            else
            {
                // Any provider without an entry in the table gets this message and no rows.
                MessageBox.Show(this, "This feature is not available to you.");
            }
        }

        protected delegate void ProjectSettingsChangeEvent(string message);
    }
}
