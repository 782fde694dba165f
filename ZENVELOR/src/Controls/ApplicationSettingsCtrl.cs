/*
 * Mirrors two shared stores, Settings.Instance (colours, calculation, ray tracing, file locations,
 * messages) and ReportSettings.Instance (report options and column visibility), into the controls
 * of a five-tab WinForms page and back again. OnLoad forwards to SettingsFrm_Load, which sets
 * checkbox visibility, calls Populate, restacks the calculation checkboxes and then hosts the WPF
 * registration view on the Register tab. Most edits stay on the controls until Save, but the
 * text-format font and colour, the header and data fonts, and changed file locations are written
 * into the stores as soon as they are picked. Report column visibility is kept per regulation and
 * calculation pair: _previousRegulation and _previousCalculation name the pair shown in the
 * checklist, and SaveColumnVisibilities stores that pair when the report combo changes and again
 * during Save. Save reads the rendering combo's SelectedValue and the message grid's DataTable,
 * which exist only once Populate has bound them.
 */
using ElteDor;
using BridaNex;
using SelteVel.Reports.Columns;
using ZENVELOR.UIBase;
using ZENVELORHelper;
using DrasaVan.BusinessLayer.Settings;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using static BridaNex.Helper;

namespace ZENVELOR.Controls
{
    /// <summary>
    /// Settings page for colours, calculation, ray tracing, reports, file locations and messages.
    /// Populate copies the shared settings into the controls, and Save writes them back and then
    /// raises SettingsChangedEvent.
    /// </summary>
    public class ApplicationSettingsCtrl : UserSettingsBaseControl
    {
        /// <summary>
        /// Default bounce count. comboBox_RaytracingMethod_SelectedIndexChanged sets it to 10 and
        /// pushes it into num_IndirectBounces while "Set to defaults" is ticked.
        /// </summary>
        private int bounces;
        /// <summary>
        /// Default iteration count. The same handler sets it to 40000 and pushes it into
        /// num_RaytracingIteration.
        /// </summary>
        private int iterationRayTracing;
        /// <summary>
        /// Starts false and only dataGridView_FileLocations_SelectionChanged sets it. Nothing in
        /// this class clears it, so once set, every later Save on this instance passes
        /// "textFilesUpdated".
        /// </summary>
        private bool textFilesUpdated = false;

        /// <summary>
        /// Typed as object and holds the RegisterSettingsCtrl created in SettingsFrm_Load. Populate
        /// and Save reach it through an as-cast with ?., so they skip it while it is still null.
        /// This includes the first Populate call, which runs before the control is created.
        /// </summary>
        private object registrationSettings;

        /// <summary>
        /// Host object passed to the constructor. It supplies the button colour helpers, the colour
        /// dialog, the product name and the supported regulation list. It is protected so
        /// subclasses can use it.
        /// </summary>
        protected ZENVELORBase uiBase;

        /// <summary>
        /// Regulation of the report whose columns the checklist currently shows.
        /// comboBox_Reports_SelectedIndexChanged sets it, and SaveColumnVisibilities and the
        /// Get*Data helpers key their lookups on it.
        /// </summary>
        private Regulations _previousRegulation;
        /// <summary>
        /// Calculation half of the same key. It keeps its enum default until the first report is
        /// selected.
        /// </summary>
        private CalculationType _previousCalculation;
        /// <summary>
        /// Used only by Save, to post a status message and recolour contour layers in the drawing.
        /// </summary>
        private DrasaVan.BusinessLayer.EntityBll entBll = new DrasaVan.BusinessLayer.EntityBll(true);
        /// <summary>
        /// Maps each offered rendering method to its display name. The rendering combo shows the
        /// Value and returns the Key as SelectedValue.
        /// </summary>
        private Dictionary<RenderingMethod, string> renderingMethods = new Dictionary<RenderingMethod, string>();
        /// <summary>
        /// Index of the report last loaded into the checklist. -1 means none yet, so the first
        /// report change has nothing to save. It is updated after each switch.
        /// </summary>
        private int oldCmbSelIndx = -1;

        /// <summary>
        /// Builds the designer controls and keeps the host reference. No setting is read until the
        /// control loads.
        /// </summary>
        public ApplicationSettingsCtrl(ZENVELORBase _uiBase)
        {
            InitializeComponent();
            this.uiBase = _uiBase;
        }

        /// <summary>
        /// base.OnLoad is not called, so the Load event that the designer wires to SettingsFrm_Load
        /// is never raised. The handler runs only from here, once.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // Must come before SettingsFrm_Load, because Populate reads VisibleControls to decide
            // whether to fill the colour buttons.
            AddToVisibleControls();
            // Called directly with this control as the sender. The handler does not use sender or
            // e.
            SettingsFrm_Load(this, e);
        }

        /// <summary>
        /// Virtual so a subclass can extend the load sequence. The steps run in order: visibility,
        /// values, panel layout, registration view, warning text.
        /// </summary>
        protected virtual void SettingsFrm_Load(object sender, EventArgs e)
        {
            // Visibility is settled here, before AdjustCalcPanelControls, which gives a row only
            // to controls that are visible when it runs.
            SetControlVisibility(checkBox_Highplot);
            SetControlVisibility(checkBox_ResultInDuplicateView);
            SetControlVisibility(checkBox_ClimateResultAsImage);
            // registrationSettings is still null at this point, so this first Populate skips the
            // registration step.
            Populate();
            // Layout runs once here. A later change to a checkbox's visibility does not restack
            // the panel.
            AdjustCalcPanelControls();
            // RegisterSettingsCtrl is a WPF control, so it is hosted in an ElementHost inside a
            // WinForms UserControl before it goes onto the Register tab.
            var elementHost = new ElementHost();
            elementHost.Dock = DockStyle.Fill;
            // The assignment inside the cast stores the new view in registrationSettings, so
            // Populate and Save can reach it later.
            elementHost.Child = (RegisterSettingsCtrl)(registrationSettings = new RegisterSettingsCtrl(uiBase));
            var uControl = new UserControl();
            uControl.Dock = DockStyle.Fill;
            uControl.Controls.Add(elementHost);
            tab_Register.Controls.Add(uControl);

            // AdjustCalcPanelControls has already sorted the panel, so this label sits where its
            // designer text placed it, not where the new text would sort.
            label_TextWarning.Text = string.Format("*Texts could slow down {0} performance",uiBase.Product);
        }

        /// <summary>
        /// The index follows the order in which tabs were added to settingsTab: 0 Calculation, 1
        /// Register, 2 Reports, 3 Colours, 4 File Locations.
        /// </summary>
        public override void SetTabAsCurrent(int tabIndex)
        {
            settingsTab.SelectedIndex = tabIndex;
        }

        /// <summary>
        /// Restacks the calculation checkboxes alphabetically by Text. It starts at the topmost
        /// original Y, and every visible control gets the same left edge.
        /// </summary>
        private void AdjustCalcPanelControls()
        {
            // Row spacing is taken from the second control's height plus 5 px. The panel must hold
            // at least two controls or this index throws.
            var controlDis = panel_CalculationCheckboxs.Controls[1].Size.Height + 5;
            // In the designer order Controls[1] is checkBox_ResultInDuplicateView at X 1, so every
            // visible item is moved to X 1.
            var leftPos = panel_CalculationCheckboxs.Controls[1].Location.X;
            // Starting at int.MaxValue lets the first Math.Min take the first control's Y. With
            // the designer layout the loop ends at 3, the Y of checkBox_AutomaticSolids, so the
            // first visible row lands at Y 3.
            var maxY = int.MaxValue;
            List<Control> controls = new List<Control>();
            foreach (Control control in panel_CalculationCheckboxs.Controls)
            {
                maxY = Math.Min(maxY, control.Location.Y);
                // The controls are copied into a list first because the collection is cleared
                // before they are re-added.
                controls.Add(control);
            }

            // Sorting by Text also places label_TextWarning among the checkboxes according to its
            // text.
            controls = (from c in controls orderby c.Text ascending select c).ToList();
            // Clear only detaches the controls. AddRange puts them back in sorted order, which is
            // the order the loop below walks.
            panel_CalculationCheckboxs.Controls.Clear();
            panel_CalculationCheckboxs.Controls.AddRange(controls.ToArray());

            // Hidden controls are skipped and keep their old Location, so they take no vertical
            // slot. For example, with 17 px rows only visible items advance maxY by 22.
            for (var i = 0; i < panel_CalculationCheckboxs.Controls.Count; i++)
            {
                var control = panel_CalculationCheckboxs.Controls[i];
                if (!control.Visible)
                    continue;

                // Each visible control takes the next slot, so the final order on screen is the
                // sorted Text order.
                control.Location = new System.Drawing.Point(leftPos, maxY);
                maxY += controlDis;
            }
        }

        /// <summary>
        /// Reads Settings.Instance and ReportSettings.Instance in one pass, tab by tab, inside a
        /// single try. It is public and overridable, so the host may call it again; rebinding the
        /// combos and re-adding providers is written to tolerate repeat calls.
        /// </summary>
        public override void Populate()
        {
            try
            {
                // The colour buttons are only filled when button_ROLExt is in VisibleControls;
                // otherwise they keep their designer text.
                if (VisibleControls.Contains(button_ROLExt))
                {
                    uiBase.SetButtonColor(button_ROLExt, Settings.Instance.ConfigSection.Color.RolExisting);
                    uiBase.SetButtonColor(button_ROLPro, Settings.Instance.ConfigSection.Color.RolProposed);
                    uiBase.SetButtonColor(button_ROLHch, Settings.Instance.ConfigSection.Color.RolHatch);
                    uiBase.SetButtonColor(button_DDExt, Settings.Instance.ConfigSection.Color.DDExisting);
                    uiBase.SetButtonColor(button_DDPro, Settings.Instance.ConfigSection.Color.DDProposed);
                    uiBase.SetButtonColor(button_DDHtch, Settings.Instance.ConfigSection.Color.DDHatch);
                    uiBase.SetButtonColor(button_RetainCntr, Settings.Instance.ConfigSection.Color.RetainedContours);
                    uiBase.SetButtonColor(button_LabelWin, Settings.Instance.ConfigSection.Color.LabelWin);
                    uiBase.SetButtonColor(button_LabelRoom, Settings.Instance.ConfigSection.Color.LabelRoom);
                    uiBase.SetButtonColor(button_LabelAmnt, Settings.Instance.ConfigSection.Color.LabelAmnt);
                }

                // NumericUpDown throws when the value is outside its range. The designer range is
                // 0 to 255, so a stored value of 300 jumps to the catch and skips every later
                // step.
                num_ImageTransparency.Value = Settings.Instance.ConfigSection.Color.ImageTransparency;

                checkBox_CreateBriroliaVscAdf.Checked = Settings.Instance.ConfigSection.Calculation.CreateImage;
                checkBox_CreateBriroliaApsh.Checked = Settings.Instance.ConfigSection.Calculation.CreateAPSHImage;
                // Written as "W, H" so a stored 800 by 640 matches the designer item "800, 640".
                // The combo is editable, so any other pair still shows as text, and Save splits it
                // on the comma.
                comboBox_ImageResolution.Text = string.Format("{0}, {1}",
                                                              Settings.Instance.ConfigSection.Calculation.DiagramWidth,
                                                              Settings.Instance.ConfigSection.Calculation.DiagramHeight);
                // The stored value is a packed ARGB int, the same form button_TextColor_Click
                // writes with ToArgb, so the label shows the colour including its alpha.
                label_TextFormatColor.BackColor = System.Drawing.Color.FromArgb(Settings.Instance.ConfigSection.Color.TextFormat.ColorCode);
                // Uses the "Name : Size" form that button_OpenFontDialog_Click also writes.
                label_textFormatFontName.Text = string.Format("{0} : {1}", Settings.Instance.ConfigSection.Color.TextFormat.FontName, Settings.Instance.ConfigSection.Color.TextFormat.FontSize);

                // Only these two methods are offered, whatever else the RenderingMethod enum
                // holds.
                var renderingMethodsObj = new List<RenderingMethod> { RenderingMethod.Radiance, RenderingMethod.GpuCalculationMethod };
                foreach (var item in renderingMethodsObj)
                {
                    // The indexer overwrites existing keys. A repeat Populate therefore does not
                    // throw, as Dictionary.Add would on a duplicate key.
                    renderingMethods[item] = item.GetRenderingMethodName();
                }

                // A BindingSource over the dictionary lists its KeyValuePair entries, which is why
                // the display member is Value and the value member is Key.
                UIHelper.AddBindingSourceToListControl(comboBox_RenderingMethod, new BindingSource(renderingMethods, null), "Value", "Key");
                // A saved method that is not one of the two listed methods falls back to the first
                // entry.
                if (renderingMethods.ContainsKey(Settings.Instance.ConfigSection.Calculation.RenderingMethod))
                    comboBox_RenderingMethod.SelectedValue = Settings.Instance.ConfigSection.Calculation.RenderingMethod;
                else
                    comboBox_RenderingMethod.SelectedIndex = 0;

                // ConvertToGPU and ConvertToRadFormat sit in different config sections but are
                // shown side by side in the convert options group.
                checkBox_ConvertToGpu.Checked = Settings.Instance.ConfigSection.Calculation.ConvertToGPU;
                checkBox_ConvertToRadiance.Checked = Settings.Instance.ConfigSection.Raytracing.ConvertToRadFormat;

                // Only SELLARIOCalculations selects rdbtn_TALDETEC. Every other stored method
                // shows as split flux, and Save writes Brirolia for that button.
                if (Settings.Instance.ConfigSection.Calculation.ADFCalcMethod == ADFCalculationMethod.SELLARIOCalculations)
                {
                    rdbtn_TALDETEC.Checked = true;
                }
                else
                {
                    rdbtn_SplitFlux.Checked = true;
                }

                txt_skyDegStep.Text = Settings.Instance.ConfigSection.Calculation.SkyDegreeStep.ToString();
                txt_meshOffset.Text = Settings.Instance.ConfigSection.Facade.Offset.ToString();
                checkBox_ShadingRay.Checked = Settings.Instance.ConfigSection.Calculation.ShadingForRaycasting;
                // The shading option is only offered when the current report provider's name
                // matches "BRADENO".
                checkBox_ShadingRay.Visible = ReportSettings.Instance.CurrentReportProvider.IsSameAs("BRADENO");
                // Each checkbox from here to checkBox_ClimateResultAsImage has a matching
                // assignment in Save, so adding a setting means editing both places.
                checkBox_FacadeText.Checked = Settings.Instance.ConfigSection.Calculation.DisplayFacadeResultTexts;
                checkBox_DisplayRoomPointResultTexts.Checked = Settings.Instance.ConfigSection.Calculation.DisplayRoomResultTexts;
                checkBox_AutomaticSolids.Checked = Settings.Instance.ConfigSection.Calculation.AutomaticUpdateSolids;
                checkBox_AutomaticLabels.Checked = Settings.Instance.ConfigSection.Calculation.AutomaticUpdateLabels;
                checkBox_UpdateNotify.Checked = Settings.Instance.ConfigSection.Calculation.AutomaticUpdateChecking;
                checkBox_Highplot.Checked = Settings.Instance.ConfigSection.Calculation.HighPlotContour;
                checkBox_AlwaysOnTop.Checked = Settings.Instance.ConfigSection.Calculation.AlwaysOnTop;
                checkBox_TextureResults.Checked = Settings.Instance.ConfigSection.Calculation.ResultAsTextureImage;
                checkBox_ExportReport.Checked = Settings.Instance.ConfigSection.Calculation.ExportReport;
                checkBox_ClimateResultAsImage.Checked = Settings.Instance.ConfigSection.Calculation.ClimateResultAsTextureImage;

                // If TdrDelay.Get fails, the textbox keeps whatever text it already had.
                try
                {
                    // The delay is read live through TdrDelay, not from the settings store. Save
                    // never writes it; only button_SetTdrDelay_Click changes it.
                    txt_tdr.Text = $"{TdrDelay.Get()}";
                }
                catch { }
                (registrationSettings as RegisterSettingsCtrl)?.Populate();

                // Runs before the ray-tracing fields are filled, so an exception thrown here
                // leaves the ray-tracing controls at their designer values.
                PopulateReportSettings();
                checkBox_RaytracingDefault.Checked = Settings.Instance.ConfigSection.Raytracing.UseDefaultValues;

                // The designer limits are 1,000,000,000 iterations and 10,000 bounces. A stored
                // value above either throws and ends population here.
                num_RaytracingIteration.Value = Settings.Instance.ConfigSection.Raytracing.Iterations;
                num_IndirectBounces.Value = Settings.Instance.ConfigSection.Raytracing.IndirectBounces;
                checkBox_UseDefaultLW.Checked = Settings.Instance.ConfigSection.Raytracing.UseDefaultLW;
                // A non-positive stored -lw is shown as 1/Iterations instead. For example, 40000
                // iterations gives 0.000025.
                var customLwVal = Settings.Instance.ConfigSection.Raytracing.CustomLW;
                if (customLwVal <= 0)
                {
                    customLwVal = (1d / Settings.Instance.ConfigSection.Raytracing.Iterations);
                }
                // Up to 12 decimals, with no trailing zeros.
                textBox_CustomLW.Text = string.Format("{0:0.############}", customLwVal);
                // Applies the "Set to defaults" state to the iteration and bounce controls right
                // after they are loaded.
                checkBox_Raydefs_CheckedChanged(null, null);
                // The file-location and message grids are bound last, so any earlier failure
                // leaves them empty, and Save then fails when it reads the message table.
                BindFileLocationToDGV();
                BindMessageDisplaysToDGV();
            }
            catch (Exception ex)
            {
                // Any failure stops the remaining population steps, so later tabs may stay at
                // designer values.
                MessageBox.Show(this, ex.Message, "Settings Load", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Fills the report tab. It may also register extra report providers found in the license
        /// before the provider combo is bound.
        /// </summary>
        private void PopulateReportSettings()
        {
            // Assigning DataSource normally selects the first regulation. That chains into
            // comboBox_Regulation_SelectedIndexChanged and then
            // comboBox_Reports_SelectedIndexChanged, which fill the column checklist as a side
            // effect.
            var regulationInfos = uiBase.SupportedReportRegulationInfos(false);
            comboBox_Regulation.DataSource = regulationInfos;
            comboBox_Regulation.DisplayMember = "RegulationName";
            comboBox_Regulation.ValueMember = "Regulation";
            // Shown as a plain integer; SaveReportSettings reads it back with int.Parse.
            txt_decimalPlaces.Text = $"{ReportSettings.Instance.decimalPlaces}";
            // Index 1 is "CSV" and index 0 is "Excel", matching the designer item order.
            comboBox_ReportType.SelectedIndex = ReportSettings.Instance.CsvReport ? 1 : 0;
            // These six checkboxes map one to one onto ReportSettings properties and are written
            // back in SaveReportSettings.
            checkBox_AddGroupName.Checked = ReportSettings.Instance.AddGroupNameToFileName;
            checkBox_MergeFloorNameRows.Checked = ReportSettings.Instance.MergeFloorNameRows;
            checkBox_CalcRoomAPSH.Checked = ReportSettings.Instance.CalcRoomSunlights;
            checkBox_TaldetecWindowExclude.Checked = ReportSettings.Instance.TaldetecExcludeWindowArea;
            checkBox_ExportPDF.Checked = ReportSettings.Instance.IsExportPDF;
            checkBox_UpdatePreview.Checked = ReportSettings.Instance.IsAutoPreviewUpdate;
            // SortByAttributeOrderIndex is 0 for none, 1 for after the floor name and 2 for before
            // the floor name. Save maps it back the same way.
            radioButton_NoAtttribute.Checked = (ReportSettings.Instance.SortByAttributeOrderIndex == 0);
            radioButton_AfterFloor.Checked = (ReportSettings.Instance.SortByAttributeOrderIndex == 1);
            radioButton_BeforeFloor.Checked = (ReportSettings.Instance.SortByAttributeOrderIndex == 2);
            // The existing and proposed report text colours live on the buttons until
            // SaveReportSettings reads them back.
            uiBase.SetButtonColor(button_ExistingColour,ReportSettings.Instance.ExistingColour);
            uiBase.SetButtonColor(button_ProposedColour,ReportSettings.Instance.ProposedColour);
            try
            {
                // The whole license block is best effort. An exception from loading, validating or
                // adding a provider is swallowed, and the provider combo is still bound below.
                LanraNo.LicenseSettings.Load();
                var hardwareId = LanraNo.LicenseSettings.Instance.HardwareId;
                var licenseKey = LanraNo.LicenseSettings.Instance.LicenseKey;
                var license = LanraNo.Client.LicenseValidationHelper.ValidateLicenseFile(hardwareId, licenseKey);
                // Every license feature ending in REPORT becomes a provider, unless one with that
                // name exists. For example, feature "abcReport" is upper-cased to "ABCREPORT",
                // stripped to "ABC", then passed through UppercaseFirst.
                if (license.IsValid(true) && license.Features.HasElement())
                {
                    foreach (var feature in license.Features)
                    {
                        // ToUpper lets features match REPORT in any letter case.
                        var featureName = feature.ToUpper();
                        if (featureName.EndsWith("REPORT"))
                        {
                            // Replace removes every occurrence of REPORT, not only the trailing
                            // one, and Trim drops the spaces left around it.
                            var reportProvider = ZENVELORHelper.UIHelper.UppercaseFirst(featureName.Replace("REPORT", "").Trim());
                            // This check keeps repeat Populate calls from adding the same provider
                            // twice.
                            if (!ReportSettings.Instance.ReportProviders.Any(r => r.Name.IsSameAs(reportProvider)))
                            {
                                ReportSettings.Instance.AddProvider(reportProvider, false, true);
                            }
                        }
                    }
                }
            }
            catch { }

            // Bound after the license step so that providers added from the license appear in the
            // combo.
            UIHelper.AddBindingSourceToListControl(comboBox_ReportProvider, new BindingSource(ReportSettings.Instance.ReportProviders, null), "Name", "IsActive");
            // Selection is by object, so it relies on CurrentReportProvider being one of the
            // listed provider instances, or equal to one.
            comboBox_ReportProvider.SelectedItem = ReportSettings.Instance.CurrentReportProvider;

            // The button captions are the only place the chosen font names are held between
            // Populate, the font dialogs and SaveReportSettings.
            button_HeaderFont.Text = ReportSettings.Instance.HeaderFontName;
            button_DataFont.Text = ReportSettings.Instance.DataFontName;
            

            // The header fill and header font colours follow the same pattern as the text colours:
            // shown on the buttons, read back in SaveReportSettings.
            uiBase.SetButtonColor(button_HeaderFillColor, ReportSettings.Instance.HeaderFillColorArgb);
            uiBase.SetButtonColor(button_HeaderFontColor, ReportSettings.Instance.HeaderFontColorArgb);
        }

        /// <summary>
        /// A fresh BindingSource is made on each call. The change-path and reset handlers call this
        /// again, so the grid shows the dictionary's current values.
        /// </summary>
        private void BindFileLocationToDGV()
        {
            var dvaluesBindingSource = new BindingSource();
            // The grid shows the FileLocations dictionary; column 0 is the key name and column 1
            // is the full path.
            dvaluesBindingSource.DataSource = Settings.Instance.ConfigSection.Register.FileLocations;
            dataGridView_FileLocations.DataSource = dvaluesBindingSource;
            dataGridView_FileLocations.Columns[0].HeaderText = "Name";
            dataGridView_FileLocations.Columns[1].HeaderText = "Full Path";

            foreach (DataGridViewColumn column in dataGridView_FileLocations.Columns)
            {
                // AllCells sizes each column to the widest of its header and values, so long paths
                // stay fully visible.
                column.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            }
        }

        /// <summary>
        /// The grid edits a DataTable built from DisplayMessages, not the dictionary itself.
        /// Changes reach the settings only when Save copies the rows back.
        /// </summary>
        private void BindMessageDisplaysToDGV()
        {
            var dataTable = new DataTable();
            // The typed enum column lets Save cast row[0] straight back to
            // MessageSection.Functions.
            dataTable.Columns.Add(new DataColumn("Message Section", typeof(MessageSection.Functions)));
            dataTable.Columns.Add(new DataColumn("Display", typeof(bool)));

            foreach (var dsplayMessage in Settings.Instance.MessageSection.DisplayMessages)
            {
                // One row per dictionary entry, in enumeration order.
                dataTable.Rows.Add(dsplayMessage.Key, dsplayMessage.Value);
            }

            // The designer forbids adding and deleting rows, so the row set always matches
            // DisplayMessages. Only the Display cells can change.
            this.dataGridView_Messages.ReadOnly = false;
            dataGridView_Messages.DataSource = dataTable;
            // Renames the grid headers only; the DataTable column names stay as built above.
            dataGridView_Messages.Columns[0].HeaderText = "Section";
            dataGridView_Messages.Columns[1].HeaderText = "Display";

            foreach (DataGridViewColumn column in dataGridView_Messages.Columns)
            {
                column.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            }
        }

        /// <summary>
        /// Returns false and shows the error when any step throws. Assignments made before the
        /// failure stay in the in-memory settings but are not persisted.
        /// </summary>
        public override bool Save()
        {
            try
            {
                // The contour colours are compared before they are assigned, so existing drawing
                // layers are only recoloured when at least one of the six changed.
                var hasChangedContourColors = false;

                // Each of the six blocks can set hasChangedContourColors. A single changed colour
                // triggers the full layer pass below.
                if (Settings.Instance.ConfigSection.Color.RolExisting != uiBase.GetButtonColor(button_ROLExt))
                {
                    Settings.Instance.ConfigSection.Color.RolExisting = uiBase.GetButtonColor(button_ROLExt);
                    hasChangedContourColors = true;
                }

                if (Settings.Instance.ConfigSection.Color.RolProposed != uiBase.GetButtonColor(button_ROLPro))
                {
                    Settings.Instance.ConfigSection.Color.RolProposed = uiBase.GetButtonColor(button_ROLPro);
                    hasChangedContourColors = true;
                }

                if (Settings.Instance.ConfigSection.Color.RolHatch != uiBase.GetButtonColor(button_ROLHch))
                {
                    Settings.Instance.ConfigSection.Color.RolHatch = uiBase.GetButtonColor(button_ROLHch);
                    hasChangedContourColors = true;
                }

                if (Settings.Instance.ConfigSection.Color.DDExisting != uiBase.GetButtonColor(button_DDExt))
                {
                    Settings.Instance.ConfigSection.Color.DDExisting = uiBase.GetButtonColor(button_DDExt);
                    hasChangedContourColors = true;
                }

                if (Settings.Instance.ConfigSection.Color.DDProposed != uiBase.GetButtonColor(button_DDPro))
                {
                    Settings.Instance.ConfigSection.Color.DDProposed = uiBase.GetButtonColor(button_DDPro);
                    hasChangedContourColors = true;
                }

                if (Settings.Instance.ConfigSection.Color.DDHatch != uiBase.GetButtonColor(button_DDHtch))
                {
                    Settings.Instance.ConfigSection.Color.DDHatch = uiBase.GetButtonColor(button_DDHtch);
                    hasChangedContourColors = true;
                }

                if (hasChangedContourColors)
                {
                    // The message is shown once per Save before the pass, however many layers
                    // change.
                    entBll.DisplayMessage("\n Updating colors on existing contour and hatches\n");
                    // Pumps messages so the status text is shown before the layer loop starts.
                    System.Windows.Forms.Application.DoEvents();
                    // The pass covers every layer in the drawing, not only layers made by this
                    // page.
                    var layerNames = entBll.GetAllLayerNames();
                    foreach (var layerName in layerNames)
                    {
                        // Color.Empty is never passed on: each matching branch overwrites it, and
                        // an unmatched layer hits continue first.
                        var newColor = System.Drawing.Color.Empty;
                        // Matching is a case-insensitive substring test, and the first matching
                        // suffix wins. Layers that match none are skipped.
                        if (layerName.ToLower().Contains("_existingnoskyline"))
                        {
                            // NoSkyline layers take the DD colours and LitArea layers the ROL
                            // colours. For example, a layer named Site_ExistingNoSkyline
                            // lowercases to contain "_existingnoskyline" and gets DDExisting.
                            newColor = System.Drawing.Color.FromArgb(Settings.Instance.ConfigSection.Color.DDExisting);
                        }
                        else if (layerName.ToLower().Contains("_proposednoskyline"))
                        {
                            newColor = System.Drawing.Color.FromArgb(Settings.Instance.ConfigSection.Color.DDProposed);
                        }
                        else if (layerName.ToLower().Contains("_lossgainnoskyarea"))
                        {
                            newColor= System.Drawing.Color.FromArgb(Settings.Instance.ConfigSection.Color.DDHatch);
                        }
                        else if (layerName.ToLower().Contains("_existinglitarea"))
                        {
                            newColor = System.Drawing.Color.FromArgb(Settings.Instance.ConfigSection.Color.RolExisting);
                        }
                        else if (layerName.ToLower().Contains("_proposedlitarea"))
                        {
                            newColor = System.Drawing.Color.FromArgb(Settings.Instance.ConfigSection.Color.RolProposed);
                        }
                        else if (layerName.ToLower().Contains("_lossgainlitarea"))
                        {
                            newColor = System.Drawing.Color.FromArgb(Settings.Instance.ConfigSection.Color.RolHatch);
                        }
                        else
                        {
                            continue;
                        }
                        // Reads the layer's current frozen, locked, off and transparency state so
                        // that UpdateLayer changes only its colour.
                        entBll.GetLayerInfo(layerName, out var isFrozen, out var isLocked, out var isOff, out var transparency);
                        // The colour is read from Settings after the assignments above, so layers
                        // receive the newly saved values.
                        entBll.UpdateLayer(layerName, newColor, isFrozen, isLocked, isOff, transparency);
                    }
                }

                // These colours are assigned unconditionally because no drawing update depends on
                // them.
                Settings.Instance.ConfigSection.Color.RetainedContours = uiBase.GetButtonColor(button_RetainCntr);
                Settings.Instance.ConfigSection.Color.LabelWin = uiBase.GetButtonColor(button_LabelWin);
                Settings.Instance.ConfigSection.Color.LabelRoom = uiBase.GetButtonColor(button_LabelRoom);
                Settings.Instance.ConfigSection.Color.LabelAmnt = uiBase.GetButtonColor(button_LabelAmnt);
                // The decimal is cast to int. The designer range 0 to 255 keeps it in range.
                Settings.Instance.ConfigSection.Color.ImageTransparency = (int)num_ImageTransparency.Value;
                // SelectedValue is the boxed Key of the selected dictionary entry. With nothing
                // selected the cast throws and the save fails.
                Settings.Instance.ConfigSection.Calculation.RenderingMethod = (RenderingMethod)comboBox_RenderingMethod.SelectedValue;
                Settings.Instance.ConfigSection.Calculation.ConvertToGPU = checkBox_ConvertToGpu.Checked;
                Settings.Instance.ConfigSection.Raytracing.ConvertToRadFormat = checkBox_ConvertToRadiance.Checked;
                Settings.Instance.ConfigSection.Calculation.DisplayFacadeResultTexts = checkBox_FacadeText.Checked;
                Settings.Instance.ConfigSection.Calculation.DisplayRoomResultTexts = checkBox_DisplayRoomPointResultTexts.Checked;
                Settings.Instance.ConfigSection.Calculation.AutomaticUpdateChecking = checkBox_UpdateNotify.Checked;
                Settings.Instance.ConfigSection.Calculation.AutomaticUpdateSolids = checkBox_AutomaticSolids.Checked;
                Settings.Instance.ConfigSection.Calculation.AutomaticUpdateLabels = checkBox_AutomaticLabels.Checked;
                Settings.Instance.ConfigSection.Calculation.CreateImage = checkBox_CreateBriroliaVscAdf.Checked;
                Settings.Instance.ConfigSection.Calculation.CreateAPSHImage = checkBox_CreateBriroliaApsh.Checked;
                // This is the reverse of Populate's mapping. Only the TALDETEC radio gives
                // SELLARIOCalculations; split flux gives Brirolia.
                Settings.Instance.ConfigSection.Calculation.ADFCalcMethod = rdbtn_TALDETEC.Checked
                    ? ADFCalculationMethod.SELLARIOCalculations
                    : ADFCalculationMethod.Brirolia;
                // The text must be "width, height". For example, "800, 640" gives 800 and 640,
                // since Convert.ToInt16 accepts surrounding spaces. A missing comma or a value
                // above 32767 throws and fails the save.
                var resolutions = comboBox_ImageResolution.Text.Split(',');
                // Only the first two parts are read, so "800, 640, 1" still gives 800 and 640.
                Settings.Instance.ConfigSection.Calculation.DiagramWidth =
                    Convert.ToInt16(resolutions[0]);
                Settings.Instance.ConfigSection.Calculation.DiagramHeight =
                    Convert.ToInt16(resolutions[1]);
                // An unparsable sky step falls back to 5 degrees and an unparsable mesh offset to
                // 0.001.
                Settings.Instance.ConfigSection.Calculation.SkyDegreeStep =
                    ZENVELORHelper.UIHelper.Parse(txt_skyDegStep.Text, 5d);
                Settings.Instance.ConfigSection.Facade.Offset =
                    ZENVELORHelper.UIHelper.Parse(txt_meshOffset.Text, 0.001);
                // The shading flag is saved even when its checkbox is hidden for the current
                // provider.
                Settings.Instance.ConfigSection.Calculation.ShadingForRaycasting = checkBox_ShadingRay.Checked;
                Settings.Instance.ConfigSection.Calculation.HighPlotContour = checkBox_Highplot.Checked;
                Settings.Instance.ConfigSection.Calculation.AlwaysOnTop = checkBox_AlwaysOnTop.Checked;
                Settings.Instance.ConfigSection.Calculation.ResultAsTextureImage = checkBox_TextureResults.Checked;
                Settings.Instance.ConfigSection.Calculation.ExportReport = checkBox_ExportReport.Checked;
                Settings.Instance.ConfigSection.Calculation.ClimateResultAsTextureImage = checkBox_ClimateResultAsImage.Checked;

                (registrationSettings as RegisterSettingsCtrl)?.Save();

                // Report settings are written here, and SaveColumnVisibilities inside it persists
                // ReportSettings on its own.
                SaveReportSettings();
                // NumericUpDown keeps the value within its designer limits, so these int casts do
                // not overflow.
                Settings.Instance.ConfigSection.Raytracing.Iterations =
                    (int)num_RaytracingIteration.Value;
                Settings.Instance.ConfigSection.Raytracing.IndirectBounces =
                    (int)num_IndirectBounces.Value;
                // The ray-tracing method is always stored as OutdoorRay, whatever the UI shows.
                Settings.Instance.ConfigSection.Raytracing.RaytracingMethod =
                    RaytracingMethod.OutdoorRay;
                Settings.Instance.ConfigSection.Raytracing.UseDefaultValues =
                    checkBox_RaytracingDefault.Checked;
                // Saved even though the -lw checkbox is always hidden on this page.
                Settings.Instance.ConfigSection.Raytracing.UseDefaultLW =
                    checkBox_UseDefaultLW.Checked;
                // The stored -lw is the parse fallback and is only replaced by a positive value,
                // so zero, negative or bad text keeps the previous value.
                var lw = ZENVELORHelper.UIHelper.Parse(textBox_CustomLW.Text,
                    Settings.Instance.ConfigSection.Raytracing.CustomLW);
                if (lw > 0)
                {
                    Settings.Instance.ConfigSection.Raytracing.CustomLW = lw;
                }

                // Column 0 holds the enum and column 1 the bool, as built in
                // BindMessageDisplaysToDGV.
                var data = dataGridView_Messages.DataSource as DataTable;
                if (data.Rows!=null)
                {
                    foreach (DataRow row in data.Rows)
                    {
                        // The indexer adds or overwrites, so every grid row's key ends up in
                        // DisplayMessages with that row's Display value.
                        Settings.Instance.MessageSection.DisplayMessages[(MessageSection.Functions) row[0]] =
                            (bool) row[1];
                    }
                }
                // Both stores are persisted before listeners are notified, so handlers of
                // SettingsChangedEvent read the saved values.
                ReportSettings.Update();
                Settings.Update();

                
                // Listeners receive "textFilesUpdated" once a single row was selected in the
                // file-location grid, otherwise an empty string.
                var eventArg = "";
                // The flag only ever chooses this string; it does not trigger anything else in
                // Save.
                if (textFilesUpdated)
                {
                    eventArg = "textFilesUpdated";
                }
                // The event is raised with a null sender, so handlers cannot rely on sender to
                // find this control.
                SettingsChangedEvent?.Invoke(null, eventArg);
                // true means every step above finished, including both Update calls.
                return true;
            }
            catch (Exception exception)
            {
                MessageBox.Show(this, exception.Message, "Settings Save", MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                // The caller gets false and can keep the page open; the message box has already
                // shown the reason.
                return false;
            }
        }

        /// <summary>
        /// txt_decimalPlaces must hold an integer; int.Parse throws on anything else, which fails
        /// the whole save.
        /// </summary>
        private void SaveReportSettings()
        {
            // Stores the checked columns of the report currently shown, so edits made without
            // switching reports are kept.
            SaveColumnVisibilities(comboBox_Reports.SelectedIndex);
            // The text box is written as is. This includes the default logo path filled in by
            // comboBox_Reports_SelectedIndexChanged when no image was set, so after a save
            // HeaderImagePath holds that logo path.
            ReportSettings.Instance.HeaderImagePath = txtImgHeaderPath.Text;
            ReportSettings.Instance.Company = txtRptCompany.Text;
            // The as-cast stores null when the selected item is not a ReportProvider.
            ReportSettings.Instance.CurrentReportProvider = comboBox_ReportProvider.SelectedItem as ReportProvider;
            ReportSettings.Instance.CalcRoomSunlights = checkBox_CalcRoomAPSH.Checked;
            // Index 1 is CSV in the designer list, matching Populate's mapping.
            ReportSettings.Instance.CsvReport = comboBox_ReportType.SelectedIndex == 1;
            // For example, "6" gives 6, and int.Parse accepts surrounding spaces as in " 6 ". Text
            // such as "6.0" throws.
            ReportSettings.Instance.decimalPlaces = int.Parse(txt_decimalPlaces.Text);
            ReportSettings.Instance.TaldetecExcludeWindowArea = checkBox_TaldetecWindowExclude.Checked;
            ReportSettings.Instance.IsExportPDF = checkBox_ExportPDF.Checked;
            ReportSettings.Instance.IsAutoPreviewUpdate = checkBox_UpdatePreview.Checked;
            ReportSettings.Instance.AddGroupNameToFileName = checkBox_AddGroupName.Checked;
            ReportSettings.Instance.MergeFloorNameRows = checkBox_MergeFloorNameRows.Checked;

            // Both colours are read from their buttons before either store is touched.
            var existingColor = uiBase.GetButtonColor(button_ExistingColour);
            var proposedColor = uiBase.GetButtonColor(button_ProposedColour);
            if (ReportSettings.Instance.ExistingColour != existingColor)
            {
                ReportSettings.Instance.ExistingColour = existingColor;
            }

            if (ReportSettings.Instance.ProposedColour != proposedColor)
            {
                ReportSettings.Instance.ProposedColour = proposedColor;
            }

            // NoAtttribute, or no radio checked at all, gives 0, the reverse of the mapping in
            // PopulateReportSettings.
            var attributeSortOrderIndex = 0;
            if (radioButton_AfterFloor.Checked)
            {
                attributeSortOrderIndex = 1;
            }
            else if (radioButton_BeforeFloor.Checked)
            {
                attributeSortOrderIndex = 2;
            }

            ReportSettings.Instance.SortByAttributeOrderIndex = attributeSortOrderIndex;
            // The captions hold either the loaded names or names picked in the font dialogs since.
            ReportSettings.Instance.HeaderFontName = button_HeaderFont.Text;
            ReportSettings.Instance.DataFontName = button_DataFont.Text;

            // Same compare-then-assign pattern as the existing and proposed colours above.
            var headersFillColor = uiBase.GetButtonColor(button_HeaderFillColor);
            var headersFontColor = uiBase.GetButtonColor(button_HeaderFontColor);
            if (ReportSettings.Instance.HeaderFillColorArgb != headersFillColor)
            {
                ReportSettings.Instance.HeaderFillColorArgb = headersFillColor;
            }

            if (ReportSettings.Instance.HeaderFontColorArgb != headersFontColor)
            {
                ReportSettings.Instance.HeaderFontColorArgb = headersFontColor;
            }


        }

        /// <summary>
        /// Entries are keyed by _previousRegulation and _previousCalculation, not by the index. The
        /// index only blocks the save when no report is selected (-1).
        /// </summary>
        private void SaveColumnVisibilities(int cmbReportIndex)
        {
            // A new entry is built from the checklist as it stands now and replaces any stored
            // entry for the same key below.
            var reportColumnVisibility = new ReportColumnVisibility()
            {
                Regulations = _previousRegulation,
                CalculationType = _previousCalculation,
                ColumnNamesToHide = new List<ColumnInfo>()
            };
            // Only the unchecked columns are recorded, as the list of columns to hide.
            for (var i = 0; i < this.checkList_ColumnVisibility.Items.Count; i++)
            {
                var column = checkList_ColumnVisibility.Items[i] as ColumnInfo;
                // For example, with five columns and two unticked, ColumnNamesToHide ends up with
                // those two ColumnInfo objects.
                if (checkList_ColumnVisibility.GetItemChecked(i) == false)
                {
                    reportColumnVisibility.ColumnNamesToHide.Add(column);
                }
            }
            if (reportColumnVisibility != null && cmbReportIndex != -1)
            {
                var index = -1;
                // An existing entry for the same regulation and calculation is replaced in place,
                // so each pair has at most one entry.
                var prevReportColumnVisibility = ReportSettings.Instance.ColumnsVisibility.Where(x => x.Regulations == _previousRegulation && x.CalculationType == _previousCalculation).FirstOrDefault();

                if (prevReportColumnVisibility != null)
                {
                    // IndexOf finds the entry just located, so the replacement keeps its position
                    // in the list.
                    index = ReportSettings.Instance.ColumnsVisibility.IndexOf(prevReportColumnVisibility);
                    ReportSettings.Instance.ColumnsVisibility[index] = reportColumnVisibility;
                }
                else
                    ReportSettings.Instance.ColumnsVisibility.Add(reportColumnVisibility);

                // ReportSettings is persisted here on every switch of report, not only when Save
                // runs.
                ReportSettings.Update();
            }
        }

        /// <summary>
        /// Shared by every colour button; the chosen colour lives on the button until Save reads it
        /// back.
        /// </summary>
        private void SetContourButtonColor_Click(object sender, EventArgs e)
        {
            // The designer wires every colour button here. The as-cast with a null check ignores
            // any other sender.
            var button = sender as Button;
            if (button == null) return;

            // The button itself holds the picked colour; Save and SaveReportSettings read it back
            // with GetButtonColor.
            uiBase.SetButtonColorFromDialog(button);
        }

        /// <summary>
        /// Switching reports first saves the columns of the report being left, and only then loads
        /// the new one.
        /// </summary>
        private void comboBox_Reports_SelectedIndexChanged(object sender, EventArgs e)
        {

            // The very first selection has no earlier report, so there is nothing to save.
            if (oldCmbSelIndx != -1)
            {
                // This must run before _previousRegulation and _previousCalculation are
                // overwritten below, because SaveColumnVisibilities keys its entry by them.
                SaveColumnVisibilities(oldCmbSelIndx);
            }
            // The two combos are read together because a report is keyed by both the regulation
            // and the calculation.
            var regulation = comboBox_Regulation.SelectedItem as RegulationInfo;
            var calculation = comboBox_Reports.SelectedItem as CalculationInfo;
            // Assumes both combos have a selected item; a null item throws here.
            _previousRegulation = regulation.Regulation;
            _previousCalculation = calculation.CalculationType;
            // Recorded before loading so the next switch knows a report was shown.
            oldCmbSelIndx = comboBox_Reports.SelectedIndex;
            var headerColumns = default(List<ColumnInfo>);
            var reportColumnVisibility = default(ReportColumnVisibility);
            // One ReportColumns instance supplies whichever header list the switch below selects.
            var columsObj = new ReportColumns();


            // Each regulation picks its header list and saved visibility. A calculation without
            // headers leaves headerColumns null.
            switch (this._previousRegulation)
            {
                // ROL has a single header list, so the selected calculation is not used to pick
                // headers.
                case Regulations.ROL:
                    headerColumns = columsObj.GetROLHeader();
                    // For ROL the saved entry is matched on CalculationType.ROL, whatever the
                    // selected calculation is.
                    reportColumnVisibility = ReportSettings.Instance.ColumnsVisibility?.Where(x => x.CalculationType == CalculationType.ROL && x.Regulations == _previousRegulation).FirstOrDefault();
                    break;
                // From here on each regulation delegates to a helper that returns the header list
                // and the saved visibility together.
                case Regulations.TALDETEC:
                    var taldetecList = GetTALDETECData(this._previousCalculation, columsObj);
                    headerColumns = taldetecList.Item1;
                    reportColumnVisibility = taldetecList.Item2;
                    break;
                // EN17037 and BS_EN17037 have separate helpers with separate header builders,
                // though both support the same calculations.
                case Regulations.EN17037:
                    var bs_en17037 = Get_EN17037Data(this._previousCalculation, columsObj);
                    headerColumns = bs_en17037.Item1;
                    reportColumnVisibility = bs_en17037.Item2;
                    break;
                case Regulations.BS_EN17037:
                    var en17037 = GetBS_EN17037Data(this._previousCalculation, columsObj);
                    headerColumns = en17037.Item1;
                    reportColumnVisibility = en17037.Item2;
                    break;
                case Regulations.BREEAM:
                    var breeam = Get_BREEAMData(this._previousCalculation, columsObj);
                    headerColumns = breeam.Item1;
                    reportColumnVisibility = breeam.Item2;
                    break;
                case Regulations.LEED:
                    var leed = Get_LEEDData(this._previousCalculation, columsObj);
                    headerColumns = leed.Item1;
                    reportColumnVisibility = leed.Item2;
                    break;
                case Regulations.EF_Standard:
                    var efa = Get_EFAData(this._previousCalculation, columsObj);
                    headerColumns = efa.Item1;
                    reportColumnVisibility = efa.Item2;
                    break;
                case Regulations.Other:
                    var otherData = Get_OtherData(this._previousCalculation, columsObj);
                    headerColumns = otherData.Item1;
                    reportColumnVisibility = otherData.Item2;
                    break;
              
            }

            // When no header list exists, the checklist and the header fields keep showing the
            // previous report's content.
            if (headerColumns == null)
            {
                return;
            }
            // Clearing first means the checklist never mixes columns from two reports.
            checkList_ColumnVisibility.Items.Clear();
            checkList_ColumnVisibility.DisplayMember = "Data";
            checkList_ColumnVisibility.ValueMember = "ColumnName";
            for (var j = 0; j < headerColumns.Count; j++)
            {
                // Inserting at j for each j in order appends, so the item order matches
                // headerColumns.
                checkList_ColumnVisibility.Items.Insert(j, headerColumns[j]);
            }
            var selectAllCheck = true;
            // For example, three headers with a saved entry matching the second one's Index and
            // ColumnName leave items one and three checked, item two unchecked, and selectAllCheck
            // false.
            for (var j = 0; j < checkList_ColumnVisibility.Items.Count; j++)
            {
                var check = true;
                var visibility_column = checkList_ColumnVisibility.Items[j] as ColumnInfo;
                if (reportColumnVisibility != null)
                {
                    // A column is hidden only when both Index and ColumnName match a saved entry.
                    if (reportColumnVisibility.ColumnNamesToHide.Exists(x => x.Index == visibility_column.Index && x.ColumnName == visibility_column.ColumnName))
                    {
                        check = false;
                        selectAllCheck = false;
                    }
                }

                // SetItemChecked does not raise SelectedIndexChanged, so the select-all state is
                // set explicitly after the loop.
                checkList_ColumnVisibility.SetItemChecked(j, check);
            }
            // Checks "select all" only when no column is hidden.
            UpdateSelectAllCheckbox(selectAllCheck);

            // The header fields are reloaded from ReportSettings on every switch, so they show the
            // stored values, not text typed since the last save.
            txtRptCompany.Text = ReportSettings.Instance.Company;
            // An empty or missing header image path shows the logo in the report templates folder
            // instead.
            if (ReportSettings.Instance.HeaderImagePath.Length <= 0 ||
                File.Exists(ReportSettings.Instance.HeaderImagePath) == false)
            {
                // The default logo path is only shown. It is stored when SaveReportSettings copies
                // the text box.
                txtImgHeaderPath.Text = Path.Combine(Helper.GetReportTemplatesFolder(), "SELLARIOLogo.jpg");
            }
            else
            {
                txtImgHeaderPath.Text = ReportSettings.Instance.HeaderImagePath;
            }
        }

        /// <summary>
        /// TALDETEC supports VSC, APSH, DD and AMENITY; any other calculation returns null headers.
        /// </summary>
        private Tuple<List<ColumnInfo>, ReportColumnVisibility> GetTALDETECData(CalculationType calculation, ReportColumns columsObj)
        {
            var headerColumns = default(List<ColumnInfo>);
            // The lookup uses _previousRegulation, which the caller sets just before calling, so
            // it finds the entry for the report being loaded.
            var reportColumnVisibility = ReportSettings.Instance.ColumnsVisibility?.Where(x => x.CalculationType == calculation && x.Regulations == _previousRegulation).FirstOrDefault();
            switch (calculation)
            {
                case CalculationType.VSC:
                    // TALDETEC headers come from the regulation-neutral builders GetVSCHeader,
                    // GetAPSHHeader, GetDDHeader and GetAMENITYHeader.
                    headerColumns = columsObj.GetVSCHeader();
                    break;
                case CalculationType.APSH:
                    headerColumns = columsObj.GetAPSHHeader();
                    break;
                case CalculationType.DD:
                    headerColumns = columsObj.GetDDHeader();
                    break;
                case CalculationType.AMENITY:
                    headerColumns = columsObj.GetAMENITYHeader();
                    break;
            }
            // The tuple carries the saved visibility even when headerColumns is null; the caller
            // then returns before using it.
            return Tuple.Create(headerColumns, reportColumnVisibility);
        }

        /// <summary>
        /// Calculations marked "not required" return null headers, so the checklist is not rebuilt
        /// for them.
        /// </summary>
        private Tuple<List<ColumnInfo>, ReportColumnVisibility> GetBS_EN17037Data(CalculationType calculation, ReportColumns columsObj)
        {
            var headerColumns = default(List<ColumnInfo>);
            // Only the BS_EN17037 case calls this, so _previousRegulation is BS_EN17037 during the
            // lookup.
            var reportColumnVisibility = ReportSettings.Instance.ColumnsVisibility?.Where(x => x.CalculationType == calculation && x.Regulations == _previousRegulation).FirstOrDefault();
            switch (calculation)
            {
                case CalculationType.DF:
                    headerColumns = columsObj.GetDFHeaders_BS_EN17037();
                    break;
                case CalculationType.SDA:
                    headerColumns = columsObj.GetSDAHeaders_BS_EN17037();
                    break;
                case CalculationType.EDA:
                    //not required
                    break;
                case CalculationType.SE:
                    headerColumns = columsObj.GetSEHeaders_BS_EN17037();
                    break;
                case CalculationType.GLARE:
                    //not required
                    break;
                case CalculationType.ASE:
                    //not required
                    break;
                case CalculationType.SGA:
                    headerColumns = columsObj.GetSGAHeaders_BS_EN17037();
                    break;
                case CalculationType.View:
                    headerColumns = columsObj.GetViewHeaders_BS_EN17037();
                    break;
                case CalculationType.TA:
                    //not required
                    break;
                case CalculationType.UDI:
                    //not required
                    break;
                case CalculationType.PointInTime:
                    headerColumns = columsObj.GetPointInTimeHeaders_BS_EN17037();
                    break;
                case CalculationType.DI:
                    //not required
                    break;
            }
            return Tuple.Create(headerColumns, reportColumnVisibility);
        }

        /// <summary>
        /// Same shape as GetBS_EN17037Data but uses the EN17037 header builders. The six
        /// calculations marked "not required", and any calculation not listed, return null headers.
        /// </summary>
        private Tuple<List<ColumnInfo>, ReportColumnVisibility> Get_EN17037Data(CalculationType calculation, ReportColumns columnsObj)
        {
            var headerColumns = default(List<ColumnInfo>);
            var reportColumnVisibility = ReportSettings.Instance.ColumnsVisibility?.Where(x => x.CalculationType == calculation && x.Regulations == _previousRegulation).FirstOrDefault();
            switch (calculation)
            {
                case CalculationType.DF:
                    headerColumns = columnsObj.GetDFHeaders_EN17037();
                    break;
                case CalculationType.SDA:
                    headerColumns = columnsObj.GetSDAHeaders_EN17037();
                    break;
                case CalculationType.EDA:
                    //not required
                    break;
                case CalculationType.SE:
                    headerColumns = columnsObj.GetSEHeaders_EN17037();
                    break;
                case CalculationType.GLARE:
                    //not required
                    break;
                case CalculationType.ASE:
                    //not required
                    break;
                case CalculationType.SGA:
                    headerColumns = columnsObj.GetSGAHeaders_EN17037();
                    break;
                case CalculationType.View:
                    headerColumns = columnsObj.GetViewHeaders_EN17037();
                    break;
                case CalculationType.TA:
                    //not required
                    break;
                case CalculationType.UDI:
                    //not required
                    break;
                case CalculationType.PointInTime:
                    headerColumns = columnsObj.GetPointInTimeHeaders_EN17037();
                    break;
                case CalculationType.DI:
                    //not required
                    break;
            }
            return Tuple.Create(headerColumns, reportColumnVisibility);
        }

        /// <summary>
        /// Only DF and DI have BREEAM headers; any other calculation returns null headers and the
        /// checklist keeps its previous content.
        /// </summary>
        private Tuple<List<ColumnInfo>, ReportColumnVisibility> Get_BREEAMData(CalculationType calculation, ReportColumns columnsObj)
        {
            var headerColumns = default(List<ColumnInfo>);
            var reportColumnVisibility = ReportSettings.Instance.ColumnsVisibility?.Where(x => x.CalculationType == calculation && x.Regulations == _previousRegulation).FirstOrDefault();
            switch (calculation)
            {
                case CalculationType.DF:
                    
                    headerColumns = columnsObj.GetDFHeaders_BREEAM();
                    break;
                case CalculationType.DI:
                    headerColumns = columnsObj.GetDIHeaders_BREEAM();
                    break;
            }
            return Tuple.Create(headerColumns, reportColumnVisibility);
        }

        /// <summary>
        /// Only SDA and ASE have LEED headers; every other calculation returns null headers.
        /// </summary>
        private Tuple<List<ColumnInfo>, ReportColumnVisibility> Get_LEEDData(CalculationType calculation, ReportColumns columnsObj)
        {
            var headerColumns = default(List<ColumnInfo>);
            var reportColumnVisibility = ReportSettings.Instance.ColumnsVisibility?.Where(x => x.CalculationType == calculation && x.Regulations == _previousRegulation).FirstOrDefault();
            switch (calculation)
            {
                case CalculationType.SDA:
                    
                    headerColumns = columnsObj.GetSDAHeaders_LEED();
                    break;
                case CalculationType.ASE:
                    headerColumns = columnsObj.GetASEHeaders_LEED();
                    break;
            }
            return Tuple.Create(headerColumns, reportColumnVisibility);
        }

        /// <summary>
        /// Only SDA and UDI have headers under EF_Standard; every other calculation returns null
        /// headers.
        /// </summary>
        private Tuple<List<ColumnInfo>, ReportColumnVisibility> Get_EFAData(CalculationType calculation, ReportColumns columnsObj)
        {
            var headerColumns = default(List<ColumnInfo>);
            var reportColumnVisibility = ReportSettings.Instance.ColumnsVisibility?.Where(x => x.CalculationType == calculation && x.Regulations == _previousRegulation).FirstOrDefault();
            switch (calculation)
            {
                case CalculationType.SDA:
                    
                    headerColumns = columnsObj.GetSDAHeaders_EFA();
                    break;
                case CalculationType.UDI:
                    headerColumns = columnsObj.GetUDIHeaders_EFA();
                    break;
            }
            return Tuple.Create(headerColumns, reportColumnVisibility);
        }

        /// <summary>
        /// POINT_IN_TIME under Other reuses the EN17037 point-in-time headers.
        /// </summary>
        private Tuple<List<ColumnInfo>, ReportColumnVisibility> Get_OtherData(CalculationType calculation, ReportColumns columnsObj)
        {
            var headerColumns = default(List<ColumnInfo>);
            // The lookup key is the Other regulation, even for POINT_IN_TIME, which borrows the
            // EN17037 headers.
            var reportColumnVisibility = ReportSettings.Instance.ColumnsVisibility?.Where(x => x.CalculationType == calculation && x.Regulations == _previousRegulation).FirstOrDefault();
            switch (calculation)
            {
                case CalculationType.ADF:

                    // ADF and PartO have headers only under Other in this class.
                    headerColumns = columnsObj.GetADFHeader();
                    break;
                case CalculationType.PartO:
                    headerColumns = columnsObj.GetPartOHeaders();
                    break;
                case CalculationType.PointInTime:
                    headerColumns = columnsObj.GetPointInTimeHeaders_EN17037();
                    break;
            }
            return Tuple.Create(headerColumns, reportColumnVisibility);
        }

        private void button_BrowsImgHeader_Click(object sender, EventArgs e)
        {
            // No Filter is set, so the dialog accepts any existing file.
            var openFileDlg = new OpenFileDialog()
                              {
                                  Multiselect = false,
                                  Title = "Browse Header Image",
                                  CheckFileExists = true,
                                  CheckPathExists = true,
                                  AddExtension = true,
                              };
            // Only the text box changes here; SaveReportSettings stores the path.
            if (openFileDlg.ShowDialog() == DialogResult.OK)
            {
                txtImgHeaderPath.Text = openFileDlg.FileName;
            }
        }

        /// <summary>
        /// When "Set to defaults" is ticked, iterations and bounces are forced to 40000 and 10,
        /// matching the designer values, and both inputs are locked.
        /// </summary>
        private void comboBox_RaytracingMethod_SelectedIndexChanged(object sender,
                                                                    EventArgs e)
        {
            // method is fixed to OutdoorRay, so the inner branch runs whenever the defaults box is
            // ticked.
            var method = RaytracingMethod.OutdoorRay;
            if (checkBox_RaytracingDefault.Checked)
            {
                // The chained assignment disables both numeric inputs together.
                num_IndirectBounces.Enabled =
                    num_RaytracingIteration.Enabled = false;
                iterationRayTracing = 40000;
                bounces = 10;
                if (method == RaytracingMethod.OutdoorRay)
                {
                    num_RaytracingIteration.Value = iterationRayTracing;
                    num_IndirectBounces.Value = bounces;
                    // Ticking this raises checkBox_UseDefaultLW_CheckedChanged, which hides the
                    // custom -lw label and text box.
                    checkBox_UseDefaultLW.Checked = true;
                }
            }
            else
            {
                // Unticking re-enables the inputs but keeps the default values until the user
                // edits them.
                num_RaytracingIteration.Enabled = num_IndirectBounces.Enabled =
                                                      true;
            }

            // The default -lw checkbox is hidden in every state.
            checkBox_UseDefaultLW.Visible = false;
        }

        /// <summary>
        /// Also called by Populate with null arguments; the forwarded handler ignores sender and e.
        /// </summary>
        private void checkBox_Raydefs_CheckedChanged(object sender, EventArgs e)
        {
            comboBox_RaytracingMethod_SelectedIndexChanged(null, null);
        }

        /// <summary>
        /// The font change is written to the settings immediately, not at Save. A cancelled Save
        /// still leaves it in memory.
        /// </summary>
        private void button_OpenFontDialog_Click(object sender, EventArgs e)
        {
            // fontDialog1 is shared with the header and data font buttons, so it opens on
            // whichever font was picked last in any of the three.
            if (fontDialog1.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
            // The label shows only name and size, although Bold is stored as well.
            label_textFormatFontName.Text = string.Format("{0} : {1}", fontDialog1.Font.Name, fontDialog1.Font.Size);
            Settings.Instance.ConfigSection.Color.TextFormat.FontName = fontDialog1.Font.Name;
            Settings.Instance.ConfigSection.Color.TextFormat.FontSize = fontDialog1.Font.Size;
            // Bold is the only style flag kept; italic and underline are not stored.
            Settings.Instance.ConfigSection.Color.TextFormat.Bold = fontDialog1.Font.Bold;
        }

        /// <summary>
        /// Like the font, the colour is written to the settings at once, as an ARGB int.
        /// </summary>
        private void button_TextColor_Click(object sender, EventArgs e)
        {
            if (colorDialog1.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
            // The label's BackColor is the only on-screen record of the chosen text colour.
            label_TextFormatColor.BackColor = colorDialog1.Color;
            Settings.Instance.ConfigSection.Color.TextFormat.ColorCode = colorDialog1.Color.ToArgb();
        }

        /// <summary>
        /// The designer sets MultiSelect to false, so the guard mainly catches the case where no
        /// row is selected.
        /// </summary>
        private void button_EditFile_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.dataGridView_FileLocations.SelectedRows.Count != 1)
                {
                    MessageBox.Show(this, "Please select 1 row to edit the file");
                    return;
                }
                // Column 1 holds the full path.
                var filePath = dataGridView_FileLocations.SelectedRows[0].Cells[1].Value.ToString();
                // The file must exist before the editor is started. A missing file only produces a
                // message.
                if (File.Exists(filePath))
                {
                    // The path is passed to notepad.exe as its argument.
                    Process.Start("notepad.exe", filePath);
                }
                else
                {
                    MessageBox.Show(this, filePath + " File does not exist.");
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a null cell value, ends in this message rather than
                // escaping the click handler.
                MessageBox.Show(this, "Unknown Error occurred when trying to edit file." + ex.Message);
            }
        }

        /// <summary>
        /// Opens the folder of the selected file, but only when the file itself exists.
        /// </summary>
        private void button_OpenFolder_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.dataGridView_FileLocations.SelectedRows.Count != 1)
                {
                    MessageBox.Show(this, "Please select 1 row to open the folder location");
                    return;
                }
                var filePath = dataGridView_FileLocations.SelectedRows[0].Cells[1].Value.ToString();
                if (System.IO.File.Exists(filePath))
                {
                    // GetDirectoryName strips the file name, so the folder, not the file, is
                    // opened.
                    BridaNex.FileHelper.StartProcess(Path.GetDirectoryName(filePath));
                }
                else
                {
                    MessageBox.Show(this, filePath + " File does not exist.");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Unknown Error occurred when trying to open folder" + ex.Message);
            }
        }

        /// <summary>
        /// The name in column 0 is the FileLocations key that is updated once a new file is picked.
        /// </summary>
        private void button_ChangeFilePath_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.dataGridView_FileLocations.SelectedRows.Count != 1)
                {
                    MessageBox.Show(this, "Please select 1 row to change the folder path location");
                    return;
                }

                var row = this.dataGridView_FileLocations.SelectedRows[0];
                var name = row.Cells[0].Value.ToString();
                // Only the file name part of the current path is kept; it becomes the dialog's
                // filter below.
                var oldFileName = Path.GetFileName(row.Cells[1].Value.ToString());
                // The filter only lists files with the current file's name, so a new location must
                // keep the same file name.
                var defaultExt = "Text File|" + oldFileName;
                var title = $"Change folder path for {oldFileName} file";
                OpenFileDialog fileDlg = new OpenFileDialog()
                {
                    CheckFileExists= true,
                    CheckPathExists = true,
                    DefaultExt = "Text File|*.txt",
                    Filter = defaultExt,
                    Multiselect= false,
                    Title = title,
                    
                    
                };
                // Cancelling the dialog leaves the settings and the grid unchanged.
                if (fileDlg.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                // Only names already in FileLocations are updated; the grid is rebound either way
                // to show the result.
                if (Settings.Instance.ConfigSection.Register.FileLocations.ContainsKey(name))
                {
                    // The new path goes straight into the in-memory settings. It is persisted only
                    // when Save calls Settings.Update.
                    Settings.Instance.ConfigSection.Register.FileLocations[name] = fileDlg.FileName;
                }
                // Rebinding is also what raises SelectionChanged again for the refreshed rows.
                BindFileLocationToDGV();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Unknown Error occurred when trying to change folder path" + ex.Message);
            }
        }

        /// <summary>
        /// Needs exactly one selected row, like the other file-location buttons.
        /// </summary>
        private void button_ResetFileLocations_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.dataGridView_FileLocations.SelectedRows.Count != 1)
                {
                    MessageBox.Show(this, "Please select 1 row to change the folder path location");
                    return;
                }

                var row = this.dataGridView_FileLocations.SelectedRows[0];
                var name = row.Cells[0].Value.ToString();
                // Only the selected entry is reset, not the whole list.
                Settings.Instance.ConfigSection.Register.ResetFileLocation(name);
                // Rebinding shows the value that ResetFileLocation left in FileLocations.
                BindFileLocationToDGV();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Unknown Error occurred when trying to change folder path" + ex.Message);
            }
        }

        /// <summary>
        /// The TDR group is shown only for the GPU method. A null SelectedValue while the combo is
        /// being bound hides it.
        /// </summary>
        private void comboBox_RenderingMethod_SelectedIndexChanged(object sender, EventArgs e)
        {
            var showTdr = false;
            if (comboBox_RenderingMethod.SelectedValue != null)
            {
                // SelectedValue is the boxed enum Key from the renderingMethods binding.
                var method = (RenderingMethod)comboBox_RenderingMethod.SelectedValue;
                showTdr = method == RenderingMethod.GpuCalculationMethod;
            }
            groupBox_TdrDelay.Visible = showTdr;
            // The default -lw checkbox is hidden here too, so a change of method never shows it.
            checkBox_UseDefaultLW.Visible = false;
        }

        /// <summary>
        /// The TDR delay is changed outside this process with admin rights, so the value is read
        /// back to confirm it.
        /// </summary>
        private void button_SetTdrDelay_Click(object sender, EventArgs e)
        {
            // -2 means the current delay was not read yet. The catch only restores the textbox
            // when a real previous value is known.
            var tdrPrev = -2;
            try
            {
                // For example, typing "abc" makes int.Parse throw before tdrPrev is read. tdrPrev
                // stays -2, so the catch leaves the text box as typed.
                var tdrDelay = int.Parse(txt_tdr.Text);
                tdrPrev = TdrDelay.Get();
                // Entering the current value does nothing, and no elevated process is started.
                if (tdrDelay != tdrPrev )
                {
                    // Values below 20 are rejected before any elevated process is started.
                    if (tdrDelay < 20)
                    {
                        throw new Exception(
                            "Tdr Delay less than 20 can cause GPU calculation to not complete.\nPlease set it to at least 50 seconds to also consider larger sized rooms.");
                    }

                    var executingFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    var myPath = Path.Combine(executingFolder, "ElteDor.exe");
                    // For example, entering 60 runs ElteDor.exe with the argument "-tdr 60".
                    var myArgument = $"-tdr {tdrDelay}";
                    // Runs ElteDor.exe from this assembly's folder with "-tdr N",
                    // elevated.
                    Helper.RunCommandAsAdmin(executingFolder, myPath, myArgument);
                    // The value is read back after the elevated run returns, to compare with what
                    // was asked for.
                    var tdrResult = TdrDelay.Get();
                    // When the value read back differs, for example when elevation was declined,
                    // the textbox shows the real value.
                    if (tdrResult != tdrDelay)
                    {
                        txt_tdr.Text = $"{tdrResult}";
                        MessageBox.Show(this, $"Could not set tdr delay to {tdrDelay}.\n");
                    }
                }
            }
            catch (Exception exception)
            {
                // Only a value actually read from TdrDelay is restored to the text box.
                if (tdrPrev != -2)
                {
                    txt_tdr.Text = $"{tdrPrev}";
                }
                MessageBox.Show(this, "Error occurred when trying to set tdr delay.\nError " + exception.Message);
            }
        }

        /// <summary>
        /// Also runs when the grid is rebound. Exceptions, such as a null cell value during
        /// binding, are swallowed.
        /// </summary>
        private void dataGridView_FileLocations_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                if (dataGridView_FileLocations.SelectedRows.Count != 1)
                {
                    return;
                }
                var filePath = dataGridView_FileLocations.SelectedRows[0].Cells[1].Value.ToString();
                // Edit File is enabled only while the selected row's file exists.
                button_EditFile.Enabled = System.IO.File.Exists(filePath);
                // Any single-row selection marks the text files as possibly updated, so Save
                // reports "textFilesUpdated".
                textFilesUpdated = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Whichever way the box changes, the label and text box end up hidden. The -lw value that
        /// Populate put in the hidden text box is still read by Save.
        /// </summary>
        private void checkBox_UseDefaultLW_CheckedChanged(object sender, EventArgs e)
        {
            label_CustomLW.Visible = textBox_CustomLW.Visible = false;
        }

        /// <summary>
        /// Rebinding the calculations list selects a new report, which raises
        /// comboBox_Reports_SelectedIndexChanged and saves the previous columns.
        /// </summary>
        private void comboBox_Regulation_SelectedIndexChanged(object sender,
                                                              EventArgs e)
        {
            // The sender is this combo. Its selected RegulationInfo supplies the calculations for
            // the report combo.
            var regulationInfo = (sender as ComboBox).SelectedItem as RegulationInfo;
            // Rebinding replaces the report combo's items with this regulation's CalculationInfo
            // objects.
            comboBox_Reports.DataSource =
                regulationInfo.Calculations;
            comboBox_Reports.DisplayMember = "CalculationName";
            comboBox_Reports.ValueMember = "CalculationType";
        }

        /// <summary>
        /// The selection is only read back in SaveReportSettings. This handler discards the cast
        /// result and keeps nothing.
        /// </summary>
        private void comboBox_ReportProvider_SelectedIndexChanged(object sender, EventArgs e)
        {
            _ = (ReportProvider)comboBox_ReportProvider.SelectedItem;
        }

        private void checkBox_SelectAllCol_CheckedChanged(object sender, EventArgs e)
        {
            // The state is derived from the label text, not from Checked. "Select All" means check
            // every column.
            var isChecked = checkBox_SelectAllCol.Text == "Select All";
            // The caption flips so the next click does the opposite. After "Select All" is
            // clicked, the caption reads "DeSelect All".
            checkBox_SelectAllCol.Text = isChecked ? "DeSelect All" : "Select All";
            for (int i = 0; i < checkList_ColumnVisibility.Items.Count; i++)
            {
                // Every column gets the same state, so no column keeps its earlier individual
                // choice.
                checkList_ColumnVisibility.SetItemChecked(i, isChecked);
            }
        }

        /// <summary>
        /// The handler is detached while Checked is set, so a programmatic update does not check or
        /// uncheck every column.
        /// </summary>
        private void UpdateSelectAllCheckbox(bool isChecked)
        {
            checkBox_SelectAllCol.CheckedChanged -= checkBox_SelectAllCol_CheckedChanged;
            checkBox_SelectAllCol.Checked = isChecked;
            // The caption mirrors the state. When every column is checked it reads "DeSelect All",
            // so the next user click clears them all.
            checkBox_SelectAllCol.Text = isChecked ? "DeSelect All" : "Select All";
            checkBox_SelectAllCol.CheckedChanged += checkBox_SelectAllCol_CheckedChanged;
        }

        /// <summary>
        /// Keeps "select all" in step with the list: it is ticked only when every column is
        /// checked.
        /// </summary>
        private void checkList_ColumnVisibility_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With an empty list the loop never runs, isChecked stays true, and the select-all box
            // is ticked.
            bool isChecked = true;
            for (int i = 0; i < checkList_ColumnVisibility.Items.Count; i++)
            {
                if (!checkList_ColumnVisibility.GetItemChecked(i))
                {
                    isChecked = false;
                    break;
                }
            }
            // Goes through UpdateSelectAllCheckbox so the list is not rewritten while it is being
            // read.
            UpdateSelectAllCheckbox(isChecked);
        }

        /// <summary>
        /// The header font is written to ReportSettings at once, and again from the button text at
        /// Save.
        /// </summary>
        private void button_HeaderFont_Click(object sender, EventArgs e)
        {
            if (fontDialog1.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
            // An empty or whitespace font name leaves both the caption and the stored name
            // unchanged.
            if (!string.IsNullOrWhiteSpace(fontDialog1.Font.Name))
            {
                button_HeaderFont.Text = fontDialog1.Font.Name;
                ReportSettings.Instance.HeaderFontName = fontDialog1.Font.Name;
            }
        }

        /// <summary>
        /// Same as button_HeaderFont_Click, but for DataFontName and its button.
        /// </summary>
        private void button_DataFont_Click(object sender, EventArgs e)
        {
            if (fontDialog1.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
            if (!string.IsNullOrWhiteSpace(fontDialog1.Font.Name))
            {
                button_DataFont.Text = fontDialog1.Font.Name;
                ReportSettings.Instance.DataFontName = fontDialog1.Font.Name;
            }
        }

        /// <summary>
        /// Container for the components that take it in their constructor, toolTip1 and imageList2.
        /// Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The components container is disposed only on an explicit dispose (disposing true),
        /// before the base class releases the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated layout and event wiring. Every colour button's Click goes to
        /// SetContourButtonColor_Click. The literal items given to comboBox_Regulation and
        /// comboBox_Reports are replaced once their DataSource is set.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.imageList2 = new System.Windows.Forms.ImageList(this.components);
            this.dataGridViewImageColumn1 = new System.Windows.Forms.DataGridViewImageColumn();
            this.tab_Report = new System.Windows.Forms.TabPage();
            this.groupBox_Report = new System.Windows.Forms.GroupBox();
            this.groupBox_DefaultReportOptions = new System.Windows.Forms.GroupBox();
            this.groupBox_ExcelFonts = new System.Windows.Forms.GroupBox();
            this.button_HeaderFillColor = new System.Windows.Forms.Button();
            this.label32 = new System.Windows.Forms.Label();
            this.label_DataFont = new System.Windows.Forms.Label();
            this.button_DataFont = new System.Windows.Forms.Button();
            this.label_HeaderFont = new System.Windows.Forms.Label();
            this.button_HeaderFont = new System.Windows.Forms.Button();
            this.checkBox_UpdatePreview = new System.Windows.Forms.CheckBox();
            this.button_ProposedColour = new System.Windows.Forms.Button();
            this.label29 = new System.Windows.Forms.Label();
            this.button_ExistingColour = new System.Windows.Forms.Button();
            this.label27 = new System.Windows.Forms.Label();
            this.label26 = new System.Windows.Forms.Label();
            this.comboBox_ReportType = new System.Windows.Forms.ComboBox();
            this.label82 = new System.Windows.Forms.Label();
            this.txt_decimalPlaces = new System.Windows.Forms.TextBox();
            this.checkBox_ExportReport = new System.Windows.Forms.CheckBox();
            this.checkBox_ExportPDF = new System.Windows.Forms.CheckBox();
            this.groupBox_SortByAttributes = new System.Windows.Forms.GroupBox();
            this.radioButton_AfterFloor = new System.Windows.Forms.RadioButton();
            this.radioButton_BeforeFloor = new System.Windows.Forms.RadioButton();
            this.radioButton_NoAtttribute = new System.Windows.Forms.RadioButton();
            this.checkBox_AddGroupName = new System.Windows.Forms.CheckBox();
            this.checkBox_MergeFloorNameRows = new System.Windows.Forms.CheckBox();
            this.label17 = new System.Windows.Forms.Label();
            this.comboBox_ReportProvider = new System.Windows.Forms.ComboBox();
            this.groupBox_ColumnVisibility = new System.Windows.Forms.GroupBox();
            this.checkBox_SelectAllCol = new System.Windows.Forms.CheckBox();
            this.label19 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.comboBox_Regulation = new System.Windows.Forms.ComboBox();
            this.comboBox_Reports = new System.Windows.Forms.ComboBox();
            this.checkList_ColumnVisibility = new System.Windows.Forms.CheckedListBox();
            this.groupBox_APSHReport = new System.Windows.Forms.GroupBox();
            this.checkBox_CalcRoomAPSH = new System.Windows.Forms.CheckBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.label8 = new System.Windows.Forms.Label();
            this.rdbtn_SplitFlux = new System.Windows.Forms.RadioButton();
            this.checkBox_TaldetecWindowExclude = new System.Windows.Forms.CheckBox();
            this.rdbtn_TALDETEC = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.button_BrowsImgHeader = new System.Windows.Forms.Button();
            this.txtImgHeaderPath = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.txtRptCompany = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.tab_Calculation = new System.Windows.Forms.TabPage();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.groupBox_TdrDelay = new System.Windows.Forms.GroupBox();
            this.label22 = new System.Windows.Forms.Label();
            this.txt_tdr = new System.Windows.Forms.TextBox();
            this.lbl_tdrSec = new System.Windows.Forms.Label();
            this.button_SetTdrDelay = new System.Windows.Forms.Button();
            this.groupBox_ConvertOptions = new System.Windows.Forms.GroupBox();
            this.label11 = new System.Windows.Forms.Label();
            this.checkBox_ConvertToGpu = new System.Windows.Forms.CheckBox();
            this.comboBox_RenderingMethod = new System.Windows.Forms.ComboBox();
            this.checkBox_ConvertToRadiance = new System.Windows.Forms.CheckBox();
            this.label_CustomLW = new System.Windows.Forms.Label();
            this.textBox_CustomLW = new System.Windows.Forms.TextBox();
            this.checkBox_UseDefaultLW = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.checkBox_RaytracingDefault = new System.Windows.Forms.CheckBox();
            this.num_RaytracingIteration = new System.Windows.Forms.NumericUpDown();
            this.label16 = new System.Windows.Forms.Label();
            this.num_IndirectBounces = new System.Windows.Forms.NumericUpDown();
            this.panel_CalculationCheckboxs = new System.Windows.Forms.Panel();
            this.checkBox_ClimateResultAsImage = new System.Windows.Forms.CheckBox();
            this.checkBox_ResultInDuplicateView = new System.Windows.Forms.CheckBox();
            this.checkBox_TextureResults = new System.Windows.Forms.CheckBox();
            this.label_TextWarning = new System.Windows.Forms.Label();
            this.checkBox_AutomaticSolids = new System.Windows.Forms.CheckBox();
            this.checkBox_AlwaysOnTop = new System.Windows.Forms.CheckBox();
            this.checkBox_UpdateNotify = new System.Windows.Forms.CheckBox();
            this.checkBox_Highplot = new System.Windows.Forms.CheckBox();
            this.checkBox_FacadeText = new System.Windows.Forms.CheckBox();
            this.checkBox_AutomaticLabels = new System.Windows.Forms.CheckBox();
            this.checkBox_DisplayRoomPointResultTexts = new System.Windows.Forms.CheckBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.label20 = new System.Windows.Forms.Label();
            this.txt_meshOffset = new System.Windows.Forms.TextBox();
            this.label55 = new System.Windows.Forms.Label();
            this.label51 = new System.Windows.Forms.Label();
            this.txt_skyDegStep = new System.Windows.Forms.TextBox();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.checkBox_CreateBriroliaApsh = new System.Windows.Forms.CheckBox();
            this.checkBox_ShadingRay = new System.Windows.Forms.CheckBox();
            this.checkBox_CreateBriroliaVscAdf = new System.Windows.Forms.CheckBox();
            this.tab_Colors = new System.Windows.Forms.TabPage();
            this.groupBox_RetainContourColors = new System.Windows.Forms.GroupBox();
            this.label28 = new System.Windows.Forms.Label();
            this.button_RetainCntr = new System.Windows.Forms.Button();
            this.groupBox_TextFormatOptions = new System.Windows.Forms.GroupBox();
            this.label92 = new System.Windows.Forms.Label();
            this.label_TextFormatColor = new System.Windows.Forms.Label();
            this.label_textFormatFontName = new System.Windows.Forms.Label();
            this.button_TextFormatColor = new System.Windows.Forms.Button();
            this.button_OpenFontDialog = new System.Windows.Forms.Button();
            this.groupBox_LabelColors = new System.Windows.Forms.GroupBox();
            this.button_LabelAmnt = new System.Windows.Forms.Button();
            this.button_LabelRoom = new System.Windows.Forms.Button();
            this.button_LabelWin = new System.Windows.Forms.Button();
            this.label23 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.groupBox_BriroliaImageOptions = new System.Windows.Forms.GroupBox();
            this.num_ImageTransparency = new System.Windows.Forms.NumericUpDown();
            this.comboBox_ImageResolution = new System.Windows.Forms.ComboBox();
            this.label15 = new System.Windows.Forms.Label();
            this.groupBox_DDColors = new System.Windows.Forms.GroupBox();
            this.button_DDHtch = new System.Windows.Forms.Button();
            this.button_DDExt = new System.Windows.Forms.Button();
            this.button_DDPro = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.groupBox_ROLColors = new System.Windows.Forms.GroupBox();
            this.button_ROLHch = new System.Windows.Forms.Button();
            this.button_ROLPro = new System.Windows.Forms.Button();
            this.button_ROLExt = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.settingsTab = new System.Windows.Forms.TabControl();
            this.tab_Register = new System.Windows.Forms.TabPage();
            this.tab_FileLocations = new System.Windows.Forms.TabPage();
            this.groupBox_Messages = new System.Windows.Forms.GroupBox();
            this.dataGridView_Messages = new System.Windows.Forms.DataGridView();
            this.button_ResetFileLocations = new System.Windows.Forms.Button();
            this.button_ChangeFilePath = new System.Windows.Forms.Button();
            this.button_OpenFolder = new System.Windows.Forms.Button();
            this.button_EditFile = new System.Windows.Forms.Button();
            this.dataGridView_FileLocations = new System.Windows.Forms.DataGridView();
            this.label21 = new System.Windows.Forms.Label();
            this.datetime_local = new System.Windows.Forms.DateTimePicker();
            this.label9 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.fontDialog1 = new System.Windows.Forms.FontDialog();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.button_HeaderFontColor = new System.Windows.Forms.Button();
            this.label30 = new System.Windows.Forms.Label();
            this.tab_Report.SuspendLayout();
            this.groupBox_Report.SuspendLayout();
            this.groupBox_DefaultReportOptions.SuspendLayout();
            this.groupBox_ExcelFonts.SuspendLayout();
            this.groupBox_SortByAttributes.SuspendLayout();
            this.groupBox_ColumnVisibility.SuspendLayout();
            this.groupBox_APSHReport.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tab_Calculation.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox_TdrDelay.SuspendLayout();
            this.groupBox_ConvertOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.num_RaytracingIteration)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_IndirectBounces)).BeginInit();
            this.panel_CalculationCheckboxs.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.tab_Colors.SuspendLayout();
            this.groupBox_RetainContourColors.SuspendLayout();
            this.groupBox_TextFormatOptions.SuspendLayout();
            this.groupBox_LabelColors.SuspendLayout();
            this.groupBox_BriroliaImageOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.num_ImageTransparency)).BeginInit();
            this.groupBox_DDColors.SuspendLayout();
            this.groupBox_ROLColors.SuspendLayout();
            this.settingsTab.SuspendLayout();
            this.tab_FileLocations.SuspendLayout();
            this.groupBox_Messages.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_Messages)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_FileLocations)).BeginInit();
            this.SuspendLayout();
            // 
            // imageList2
            // 
            this.imageList2.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList2.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // dataGridViewImageColumn1
            // 
            this.dataGridViewImageColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.dataGridViewImageColumn1.HeaderText = "";
            this.dataGridViewImageColumn1.Name = "dataGridViewImageColumn1";
            this.dataGridViewImageColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // tab_Report
            // 
            this.tab_Report.AutoScroll = true;
            this.tab_Report.Controls.Add(this.groupBox_Report);
            this.tab_Report.Controls.Add(this.groupBox_ColumnVisibility);
            this.tab_Report.Controls.Add(this.groupBox_APSHReport);
            this.tab_Report.Controls.Add(this.groupBox4);
            this.tab_Report.Controls.Add(this.groupBox1);
            this.tab_Report.Location = new System.Drawing.Point(4, 22);
            this.tab_Report.Name = "tab_Report";
            this.tab_Report.Padding = new System.Windows.Forms.Padding(3);
            this.tab_Report.Size = new System.Drawing.Size(483, 718);
            this.tab_Report.TabIndex = 2;
            this.tab_Report.Text = "Reports";
            this.tab_Report.UseVisualStyleBackColor = true;
            // 
            // groupBox_Report
            // 
            this.groupBox_Report.Controls.Add(this.groupBox_DefaultReportOptions);
            this.groupBox_Report.Controls.Add(this.label17);
            this.groupBox_Report.Controls.Add(this.comboBox_ReportProvider);
            this.groupBox_Report.Location = new System.Drawing.Point(11, 95);
            this.groupBox_Report.Name = "groupBox_Report";
            this.groupBox_Report.Size = new System.Drawing.Size(248, 600);
            this.groupBox_Report.TabIndex = 4;
            this.groupBox_Report.TabStop = false;
            this.groupBox_Report.Text = "Report Export";
            // 
            // groupBox_DefaultReportOptions
            // 
            this.groupBox_DefaultReportOptions.Controls.Add(this.groupBox_ExcelFonts);
            this.groupBox_DefaultReportOptions.Controls.Add(this.checkBox_UpdatePreview);
            this.groupBox_DefaultReportOptions.Controls.Add(this.button_ProposedColour);
            this.groupBox_DefaultReportOptions.Controls.Add(this.label29);
            this.groupBox_DefaultReportOptions.Controls.Add(this.button_ExistingColour);
            this.groupBox_DefaultReportOptions.Controls.Add(this.label27);
            this.groupBox_DefaultReportOptions.Controls.Add(this.label26);
            this.groupBox_DefaultReportOptions.Controls.Add(this.comboBox_ReportType);
            this.groupBox_DefaultReportOptions.Controls.Add(this.label82);
            this.groupBox_DefaultReportOptions.Controls.Add(this.txt_decimalPlaces);
            this.groupBox_DefaultReportOptions.Controls.Add(this.checkBox_ExportReport);
            this.groupBox_DefaultReportOptions.Controls.Add(this.checkBox_ExportPDF);
            this.groupBox_DefaultReportOptions.Controls.Add(this.groupBox_SortByAttributes);
            this.groupBox_DefaultReportOptions.Controls.Add(this.checkBox_AddGroupName);
            this.groupBox_DefaultReportOptions.Controls.Add(this.checkBox_MergeFloorNameRows);
            this.groupBox_DefaultReportOptions.Location = new System.Drawing.Point(13, 50);
            this.groupBox_DefaultReportOptions.Name = "groupBox_DefaultReportOptions";
            this.groupBox_DefaultReportOptions.Size = new System.Drawing.Size(229, 540);
            this.groupBox_DefaultReportOptions.TabIndex = 62;
            this.groupBox_DefaultReportOptions.TabStop = false;
            this.groupBox_DefaultReportOptions.Text = "Default Report Options";
            // 
            // groupBox_ExcelFonts
            // 
            this.groupBox_ExcelFonts.Controls.Add(this.button_HeaderFontColor);
            this.groupBox_ExcelFonts.Controls.Add(this.label30);
            this.groupBox_ExcelFonts.Controls.Add(this.button_HeaderFillColor);
            this.groupBox_ExcelFonts.Controls.Add(this.label32);
            this.groupBox_ExcelFonts.Controls.Add(this.label_DataFont);
            this.groupBox_ExcelFonts.Controls.Add(this.button_DataFont);
            this.groupBox_ExcelFonts.Controls.Add(this.label_HeaderFont);
            this.groupBox_ExcelFonts.Controls.Add(this.button_HeaderFont);
            this.groupBox_ExcelFonts.Location = new System.Drawing.Point(11, 364);
            this.groupBox_ExcelFonts.Name = "groupBox_ExcelFonts";
            this.groupBox_ExcelFonts.Size = new System.Drawing.Size(208, 165);
            this.groupBox_ExcelFonts.TabIndex = 84;
            this.groupBox_ExcelFonts.TabStop = false;
            this.groupBox_ExcelFonts.Text = "Excel Font Settings";
            // 
            // button_HeaderFillColor
            // 
            this.button_HeaderFillColor.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.button_HeaderFillColor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_HeaderFillColor.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_HeaderFillColor.Location = new System.Drawing.Point(115, 17);
            this.button_HeaderFillColor.Name = "button_HeaderFillColor";
            this.button_HeaderFillColor.Size = new System.Drawing.Size(83, 23);
            this.button_HeaderFillColor.TabIndex = 146;
            this.button_HeaderFillColor.Text = "autocad color";
            this.toolTip1.SetToolTip(this.button_HeaderFillColor, "Text colour of existing column on VSC, APSH, ROL, DD and Amenity report.");
            this.button_HeaderFillColor.UseVisualStyleBackColor = true;
            this.button_HeaderFillColor.Click += new System.EventHandler(this.SetContourButtonColor_Click);
            // 
            // label32
            // 
            this.label32.AutoSize = true;
            this.label32.Location = new System.Drawing.Point(6, 26);
            this.label32.Name = "label32";
            this.label32.Size = new System.Drawing.Size(92, 13);
            this.label32.TabIndex = 147;
            this.label32.Text = "Headers Fill Color:";
            // 
            // label_DataFont
            // 
            this.label_DataFont.AutoSize = true;
            this.label_DataFont.Location = new System.Drawing.Point(6, 130);
            this.label_DataFont.Name = "label_DataFont";
            this.label_DataFont.Size = new System.Drawing.Size(88, 13);
            this.label_DataFont.TabIndex = 145;
            this.label_DataFont.Text = "Data Font Name:";
            // 
            // button_DataFont
            // 
            this.button_DataFont.Location = new System.Drawing.Point(115, 125);
            this.button_DataFont.Name = "button_DataFont";
            this.button_DataFont.Size = new System.Drawing.Size(81, 23);
            this.button_DataFont.TabIndex = 144;
            this.button_DataFont.Text = "Data Font";
            this.button_DataFont.UseVisualStyleBackColor = true;
            this.button_DataFont.Click += new System.EventHandler(this.button_DataFont_Click);
            // 
            // label_HeaderFont
            // 
            this.label_HeaderFont.AutoSize = true;
            this.label_HeaderFont.Location = new System.Drawing.Point(6, 54);
            this.label_HeaderFont.Name = "label_HeaderFont";
            this.label_HeaderFont.Size = new System.Drawing.Size(100, 13);
            this.label_HeaderFont.TabIndex = 143;
            this.label_HeaderFont.Text = "Header Font Name:";
            // 
            // button_HeaderFont
            // 
            this.button_HeaderFont.Location = new System.Drawing.Point(115, 49);
            this.button_HeaderFont.Name = "button_HeaderFont";
            this.button_HeaderFont.Size = new System.Drawing.Size(81, 23);
            this.button_HeaderFont.TabIndex = 142;
            this.button_HeaderFont.Text = "Header Font";
            this.button_HeaderFont.UseVisualStyleBackColor = true;
            this.button_HeaderFont.Click += new System.EventHandler(this.button_HeaderFont_Click);
            // 
            // checkBox_UpdatePreview
            // 
            this.checkBox_UpdatePreview.AutoSize = true;
            this.checkBox_UpdatePreview.Location = new System.Drawing.Point(5, 215);
            this.checkBox_UpdatePreview.Name = "checkBox_UpdatePreview";
            this.checkBox_UpdatePreview.Size = new System.Drawing.Size(202, 17);
            this.checkBox_UpdatePreview.TabIndex = 83;
            this.checkBox_UpdatePreview.Text = "Update Report Preview Automatically";
            this.toolTip1.SetToolTip(this.checkBox_UpdatePreview, "Automatically update report preview after the calculation run is finished with a single task.");
            this.checkBox_UpdatePreview.UseVisualStyleBackColor = true;
            // 
            // button_ProposedColour
            // 
            this.button_ProposedColour.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.button_ProposedColour.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_ProposedColour.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_ProposedColour.Location = new System.Drawing.Point(60, 330);
            this.button_ProposedColour.Name = "button_ProposedColour";
            this.button_ProposedColour.Size = new System.Drawing.Size(83, 23);
            this.button_ProposedColour.TabIndex = 81;
            this.button_ProposedColour.Text = "autocad color";
            this.toolTip1.SetToolTip(this.button_ProposedColour, "Text colour of proposed column on VSC, APSH, ROL, DD and Amenity report.");
            this.button_ProposedColour.UseVisualStyleBackColor = true;
            this.button_ProposedColour.Click += new System.EventHandler(this.SetContourButtonColor_Click);
            // 
            // label29
            // 
            this.label29.AutoSize = true;
            this.label29.Location = new System.Drawing.Point(5, 335);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(55, 13);
            this.label29.TabIndex = 82;
            this.label29.Text = "Proposed:";
            // 
            // button_ExistingColour
            // 
            this.button_ExistingColour.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.button_ExistingColour.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_ExistingColour.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_ExistingColour.Location = new System.Drawing.Point(60, 300);
            this.button_ExistingColour.Name = "button_ExistingColour";
            this.button_ExistingColour.Size = new System.Drawing.Size(83, 23);
            this.button_ExistingColour.TabIndex = 79;
            this.button_ExistingColour.Text = "autocad color";
            this.toolTip1.SetToolTip(this.button_ExistingColour, "Text colour of existing column on VSC, APSH, ROL, DD and Amenity report.");
            this.button_ExistingColour.UseVisualStyleBackColor = true;
            this.button_ExistingColour.Click += new System.EventHandler(this.SetContourButtonColor_Click);
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.Location = new System.Drawing.Point(5, 305);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(46, 13);
            this.label27.TabIndex = 80;
            this.label27.Text = "Existing:";
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(5, 255);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(69, 13);
            this.label26.TabIndex = 78;
            this.label26.Text = "Report Type:";
            // 
            // comboBox_ReportType
            // 
            this.comboBox_ReportType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_ReportType.FormattingEnabled = true;
            this.comboBox_ReportType.Items.AddRange(new object[] {
            "Excel",
            "CSV"});
            this.comboBox_ReportType.Location = new System.Drawing.Point(80, 250);
            this.comboBox_ReportType.Name = "comboBox_ReportType";
            this.comboBox_ReportType.Size = new System.Drawing.Size(140, 21);
            this.comboBox_ReportType.TabIndex = 77;
            this.toolTip1.SetToolTip(this.comboBox_ReportType, "It will define what type of report to export (i.e. CSV or Excel) automatically when running calculation and run script command.");
            // 
            // label82
            // 
            this.label82.AutoSize = true;
            this.label82.Location = new System.Drawing.Point(5, 280);
            this.label82.Name = "label82";
            this.label82.Size = new System.Drawing.Size(110, 13);
            this.label82.TabIndex = 75;
            this.label82.Text = "Decimal Places(CSV):";
            // 
            // txt_decimalPlaces
            // 
            this.txt_decimalPlaces.Location = new System.Drawing.Point(122, 275);
            this.txt_decimalPlaces.Name = "txt_decimalPlaces";
            this.txt_decimalPlaces.Size = new System.Drawing.Size(98, 20);
            this.txt_decimalPlaces.TabIndex = 76;
            this.txt_decimalPlaces.Text = "6";
            this.toolTip1.SetToolTip(this.txt_decimalPlaces, "No. of Decimal places to be shown on CSV report");
            // 
            // checkBox_ExportReport
            // 
            this.checkBox_ExportReport.AutoSize = true;
            this.checkBox_ExportReport.Location = new System.Drawing.Point(5, 195);
            this.checkBox_ExportReport.Name = "checkBox_ExportReport";
            this.checkBox_ExportReport.Size = new System.Drawing.Size(206, 17);
            this.checkBox_ExportReport.TabIndex = 74;
            this.checkBox_ExportReport.Text = "Export excel Report on calculation run";
            this.toolTip1.SetToolTip(this.checkBox_ExportReport, "Automatically export excel report when calculation is run");
            this.checkBox_ExportReport.UseVisualStyleBackColor = true;
            // 
            // checkBox_ExportPDF
            // 
            this.checkBox_ExportPDF.AutoSize = true;
            this.checkBox_ExportPDF.Location = new System.Drawing.Point(5, 175);
            this.checkBox_ExportPDF.Name = "checkBox_ExportPDF";
            this.checkBox_ExportPDF.Size = new System.Drawing.Size(80, 17);
            this.checkBox_ExportPDF.TabIndex = 62;
            this.checkBox_ExportPDF.Text = "Export PDF";
            this.toolTip1.SetToolTip(this.checkBox_ExportPDF, "Tick this option to export report as PDF. It works only when Report Type option is set to Excel.");
            this.checkBox_ExportPDF.UseVisualStyleBackColor = true;
            // 
            // groupBox_SortByAttributes
            // 
            this.groupBox_SortByAttributes.Controls.Add(this.radioButton_AfterFloor);
            this.groupBox_SortByAttributes.Controls.Add(this.radioButton_BeforeFloor);
            this.groupBox_SortByAttributes.Controls.Add(this.radioButton_NoAtttribute);
            this.groupBox_SortByAttributes.Location = new System.Drawing.Point(6, 19);
            this.groupBox_SortByAttributes.Name = "groupBox_SortByAttributes";
            this.groupBox_SortByAttributes.Size = new System.Drawing.Size(221, 112);
            this.groupBox_SortByAttributes.TabIndex = 60;
            this.groupBox_SortByAttributes.TabStop = false;
            this.groupBox_SortByAttributes.Text = "Use Attributes For Sorting";
            // 
            // radioButton_AfterFloor
            // 
            this.radioButton_AfterFloor.AutoSize = true;
            this.radioButton_AfterFloor.Location = new System.Drawing.Point(17, 53);
            this.radioButton_AfterFloor.Name = "radioButton_AfterFloor";
            this.radioButton_AfterFloor.Size = new System.Drawing.Size(104, 17);
            this.radioButton_AfterFloor.TabIndex = 2;
            this.radioButton_AfterFloor.TabStop = true;
            this.radioButton_AfterFloor.Text = "After Floor Name";
            this.radioButton_AfterFloor.UseVisualStyleBackColor = true;
            // 
            // radioButton_BeforeFloor
            // 
            this.radioButton_BeforeFloor.AutoSize = true;
            this.radioButton_BeforeFloor.Location = new System.Drawing.Point(18, 76);
            this.radioButton_BeforeFloor.Name = "radioButton_BeforeFloor";
            this.radioButton_BeforeFloor.Size = new System.Drawing.Size(113, 17);
            this.radioButton_BeforeFloor.TabIndex = 1;
            this.radioButton_BeforeFloor.TabStop = true;
            this.radioButton_BeforeFloor.Text = "Before Floor Name";
            this.radioButton_BeforeFloor.UseVisualStyleBackColor = true;
            // 
            // radioButton_NoAtttribute
            // 
            this.radioButton_NoAtttribute.AutoSize = true;
            this.radioButton_NoAtttribute.Location = new System.Drawing.Point(18, 30);
            this.radioButton_NoAtttribute.Name = "radioButton_NoAtttribute";
            this.radioButton_NoAtttribute.Size = new System.Drawing.Size(39, 17);
            this.radioButton_NoAtttribute.TabIndex = 0;
            this.radioButton_NoAtttribute.TabStop = true;
            this.radioButton_NoAtttribute.Text = "No";
            this.radioButton_NoAtttribute.UseVisualStyleBackColor = true;
            // 
            // checkBox_AddGroupName
            // 
            this.checkBox_AddGroupName.AutoSize = true;
            this.checkBox_AddGroupName.Location = new System.Drawing.Point(5, 155);
            this.checkBox_AddGroupName.Name = "checkBox_AddGroupName";
            this.checkBox_AddGroupName.Size = new System.Drawing.Size(205, 17);
            this.checkBox_AddGroupName.TabIndex = 8;
            this.checkBox_AddGroupName.Text = "Add Group Name to Report File Name";
            this.toolTip1.SetToolTip(this.checkBox_AddGroupName, "Tick this option to add group name to the excel file name");
            this.checkBox_AddGroupName.UseVisualStyleBackColor = true;
            // 
            // checkBox_MergeFloorNameRows
            // 
            this.checkBox_MergeFloorNameRows.AutoSize = true;
            this.checkBox_MergeFloorNameRows.Location = new System.Drawing.Point(5, 135);
            this.checkBox_MergeFloorNameRows.Name = "checkBox_MergeFloorNameRows";
            this.checkBox_MergeFloorNameRows.Size = new System.Drawing.Size(143, 17);
            this.checkBox_MergeFloorNameRows.TabIndex = 9;
            this.checkBox_MergeFloorNameRows.Text = "Merge Floor Name Rows";
            this.toolTip1.SetToolTip(this.checkBox_MergeFloorNameRows, "Tick this box to merge floor name for all the rows in the same floor");
            this.checkBox_MergeFloorNameRows.UseVisualStyleBackColor = true;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(10, 25);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(81, 13);
            this.label17.TabIndex = 1;
            this.label17.Text = "Report Provider";
            // 
            // comboBox_ReportProvider
            // 
            this.comboBox_ReportProvider.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_ReportProvider.FormattingEnabled = true;
            this.comboBox_ReportProvider.Items.AddRange(new object[] {
            "Daylight Sunlight",
            "Daylight Distribution (DD)",
            "Average Daylight Factor (ADF)",
            "Right of Light (ROL)",
            "Amenity"});
            this.comboBox_ReportProvider.Location = new System.Drawing.Point(99, 22);
            this.comboBox_ReportProvider.Name = "comboBox_ReportProvider";
            this.comboBox_ReportProvider.Size = new System.Drawing.Size(137, 21);
            this.comboBox_ReportProvider.TabIndex = 1;
            this.comboBox_ReportProvider.SelectedIndexChanged += new System.EventHandler(this.comboBox_ReportProvider_SelectedIndexChanged);
            // 
            // groupBox_ColumnVisibility
            // 
            this.groupBox_ColumnVisibility.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_ColumnVisibility.Controls.Add(this.checkBox_SelectAllCol);
            this.groupBox_ColumnVisibility.Controls.Add(this.label19);
            this.groupBox_ColumnVisibility.Controls.Add(this.label10);
            this.groupBox_ColumnVisibility.Controls.Add(this.comboBox_Regulation);
            this.groupBox_ColumnVisibility.Controls.Add(this.comboBox_Reports);
            this.groupBox_ColumnVisibility.Controls.Add(this.checkList_ColumnVisibility);
            this.groupBox_ColumnVisibility.Location = new System.Drawing.Point(262, 267);
            this.groupBox_ColumnVisibility.Name = "groupBox_ColumnVisibility";
            this.groupBox_ColumnVisibility.Size = new System.Drawing.Size(212, 423);
            this.groupBox_ColumnVisibility.TabIndex = 2;
            this.groupBox_ColumnVisibility.TabStop = false;
            this.groupBox_ColumnVisibility.Text = "Report Preview Column Visibility";
            // 
            // checkBox_SelectAllCol
            // 
            this.checkBox_SelectAllCol.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBox_SelectAllCol.Location = new System.Drawing.Point(12, 77);
            this.checkBox_SelectAllCol.Name = "checkBox_SelectAllCol";
            this.checkBox_SelectAllCol.Size = new System.Drawing.Size(194, 17);
            this.checkBox_SelectAllCol.TabIndex = 10;
            this.checkBox_SelectAllCol.Text = "Select All";
            this.checkBox_SelectAllCol.UseVisualStyleBackColor = true;
            this.checkBox_SelectAllCol.CheckedChanged += new System.EventHandler(this.checkBox_SelectAllCol_CheckedChanged);
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(6, 53);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(62, 13);
            this.label19.TabIndex = 5;
            this.label19.Text = "Calculation:";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(6, 23);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(61, 13);
            this.label10.TabIndex = 4;
            this.label10.Text = "Regulation:";
            // 
            // comboBox_Regulation
            // 
            this.comboBox_Regulation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_Regulation.FormattingEnabled = true;
            this.comboBox_Regulation.Items.AddRange(new object[] {
            "Daylight Sunlight",
            "Daylight Distribution (DD)",
            "Average Daylight Factor (ADF)",
            "Right of Light (ROL)",
            "Amenity",
            "View",
            "Daylight Factor (DF)",
            "Spatial Daylight Autonomy (SDA)",
            "Annual Sunlight Exposure (ASE)",
            "Sunlight Exposure (SE)",
            "Daylight Illuminance (DI)"});
            this.comboBox_Regulation.Location = new System.Drawing.Point(72, 20);
            this.comboBox_Regulation.Name = "comboBox_Regulation";
            this.comboBox_Regulation.Size = new System.Drawing.Size(131, 21);
            this.comboBox_Regulation.TabIndex = 3;
            this.comboBox_Regulation.SelectedIndexChanged += new System.EventHandler(this.comboBox_Regulation_SelectedIndexChanged);
            // 
            // comboBox_Reports
            // 
            this.comboBox_Reports.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_Reports.FormattingEnabled = true;
            this.comboBox_Reports.Items.AddRange(new object[] {
            "Daylight Sunlight",
            "Daylight Distribution (DD)",
            "Average Daylight Factor (ADF)",
            "Right of Light (ROL)",
            "Amenity",
            "View",
            "Daylight Factor (DF)",
            "Spatial Daylight Autonomy (SDA)",
            "Annual Sunlight Exposure (ASE)",
            "Sunlight Exposure (SE)",
            "Daylight Illuminance (DI)"});
            this.comboBox_Reports.Location = new System.Drawing.Point(72, 50);
            this.comboBox_Reports.Name = "comboBox_Reports";
            this.comboBox_Reports.Size = new System.Drawing.Size(131, 21);
            this.comboBox_Reports.TabIndex = 0;
            this.comboBox_Reports.SelectedIndexChanged += new System.EventHandler(this.comboBox_Reports_SelectedIndexChanged);
            // 
            // checkList_ColumnVisibility
            // 
            this.checkList_ColumnVisibility.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.checkList_ColumnVisibility.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.checkList_ColumnVisibility.CheckOnClick = true;
            this.checkList_ColumnVisibility.FormattingEnabled = true;
            this.checkList_ColumnVisibility.Location = new System.Drawing.Point(12, 98);
            this.checkList_ColumnVisibility.Name = "checkList_ColumnVisibility";
            this.checkList_ColumnVisibility.Size = new System.Drawing.Size(194, 317);
            this.checkList_ColumnVisibility.TabIndex = 0;
            this.checkList_ColumnVisibility.SelectedIndexChanged += new System.EventHandler(this.checkList_ColumnVisibility_SelectedIndexChanged);
            // 
            // groupBox_APSHReport
            // 
            this.groupBox_APSHReport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_APSHReport.Controls.Add(this.checkBox_CalcRoomAPSH);
            this.groupBox_APSHReport.Location = new System.Drawing.Point(265, 95);
            this.groupBox_APSHReport.Name = "groupBox_APSHReport";
            this.groupBox_APSHReport.Size = new System.Drawing.Size(205, 53);
            this.groupBox_APSHReport.TabIndex = 60;
            this.groupBox_APSHReport.TabStop = false;
            this.groupBox_APSHReport.Text = "APSH";
            // 
            // checkBox_CalcRoomAPSH
            // 
            this.checkBox_CalcRoomAPSH.AutoSize = true;
            this.checkBox_CalcRoomAPSH.Location = new System.Drawing.Point(12, 19);
            this.checkBox_CalcRoomAPSH.Name = "checkBox_CalcRoomAPSH";
            this.checkBox_CalcRoomAPSH.Size = new System.Drawing.Size(166, 17);
            this.checkBox_CalcRoomAPSH.TabIndex = 6;
            this.checkBox_CalcRoomAPSH.Text = "Calculate Room VSC && APSH";
            this.checkBox_CalcRoomAPSH.UseVisualStyleBackColor = true;
            // 
            // groupBox4
            // 
            this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox4.Controls.Add(this.label8);
            this.groupBox4.Controls.Add(this.rdbtn_SplitFlux);
            this.groupBox4.Controls.Add(this.checkBox_TaldetecWindowExclude);
            this.groupBox4.Controls.Add(this.rdbtn_TALDETEC);
            this.groupBox4.Location = new System.Drawing.Point(262, 154);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(212, 105);
            this.groupBox4.TabIndex = 59;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "ADF";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(18, 19);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(102, 13);
            this.label8.TabIndex = 60;
            this.label8.Text = "Calculation Formula:";
            // 
            // rdbtn_SplitFlux
            // 
            this.rdbtn_SplitFlux.AutoSize = true;
            this.rdbtn_SplitFlux.Location = new System.Drawing.Point(74, 43);
            this.rdbtn_SplitFlux.Name = "rdbtn_SplitFlux";
            this.rdbtn_SplitFlux.Size = new System.Drawing.Size(67, 17);
            this.rdbtn_SplitFlux.TabIndex = 59;
            this.rdbtn_SplitFlux.Text = "Split Flux";
            this.rdbtn_SplitFlux.UseVisualStyleBackColor = true;
            // 
            // checkBox_TaldetecWindowExclude
            // 
            this.checkBox_TaldetecWindowExclude.AutoSize = true;
            this.checkBox_TaldetecWindowExclude.Location = new System.Drawing.Point(21, 67);
            this.checkBox_TaldetecWindowExclude.Name = "checkBox_TaldetecWindowExclude";
            this.checkBox_TaldetecWindowExclude.Size = new System.Drawing.Size(190, 30);
            this.checkBox_TaldetecWindowExclude.TabIndex = 10;
            this.checkBox_TaldetecWindowExclude.Text = "ADF Correction to Exclude window\r\narea from weighted reflectance";
            this.toolTip1.SetToolTip(this.checkBox_TaldetecWindowExclude, "Applies to TALDETEC only");
            this.checkBox_TaldetecWindowExclude.UseVisualStyleBackColor = true;
            // 
            // rdbtn_TALDETEC
            // 
            this.rdbtn_TALDETEC.AutoSize = true;
            this.rdbtn_TALDETEC.Checked = true;
            this.rdbtn_TALDETEC.Location = new System.Drawing.Point(21, 43);
            this.rdbtn_TALDETEC.Name = "rdbtn_TALDETEC";
            this.rdbtn_TALDETEC.Size = new System.Drawing.Size(47, 17);
            this.rdbtn_TALDETEC.TabIndex = 58;
            this.rdbtn_TALDETEC.TabStop = true;
            this.rdbtn_TALDETEC.Text = "TALDETEC";
            this.rdbtn_TALDETEC.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.button_BrowsImgHeader);
            this.groupBox1.Controls.Add(this.txtImgHeaderPath);
            this.groupBox1.Controls.Add(this.label13);
            this.groupBox1.Controls.Add(this.txtRptCompany);
            this.groupBox1.Controls.Add(this.label12);
            this.groupBox1.Location = new System.Drawing.Point(11, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(527, 81);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Header";
            // 
            // button_BrowsImgHeader
            // 
            this.button_BrowsImgHeader.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_BrowsImgHeader.Location = new System.Drawing.Point(402, 46);
            this.button_BrowsImgHeader.Name = "button_BrowsImgHeader";
            this.button_BrowsImgHeader.Size = new System.Drawing.Size(60, 23);
            this.button_BrowsImgHeader.TabIndex = 2;
            this.button_BrowsImgHeader.Text = "Browse";
            this.button_BrowsImgHeader.UseVisualStyleBackColor = true;
            this.button_BrowsImgHeader.Click += new System.EventHandler(this.button_BrowsImgHeader_Click);
            // 
            // txtImgHeaderPath
            // 
            this.txtImgHeaderPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtImgHeaderPath.Location = new System.Drawing.Point(79, 46);
            this.txtImgHeaderPath.Name = "txtImgHeaderPath";
            this.txtImgHeaderPath.Size = new System.Drawing.Size(313, 20);
            this.txtImgHeaderPath.TabIndex = 1;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(10, 51);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(63, 13);
            this.label13.TabIndex = 1;
            this.label13.Text = "Image path:";
            // 
            // txtRptCompany
            // 
            this.txtRptCompany.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtRptCompany.Location = new System.Drawing.Point(79, 20);
            this.txtRptCompany.Name = "txtRptCompany";
            this.txtRptCompany.Size = new System.Drawing.Size(384, 20);
            this.txtRptCompany.TabIndex = 0;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(10, 23);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(54, 13);
            this.label12.TabIndex = 0;
            this.label12.Text = "Company:";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(6, 56);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(75, 13);
            this.label14.TabIndex = 2;
            this.label14.Text = "Transparency:";
            // 
            // tab_Calculation
            // 
            this.tab_Calculation.AutoScroll = true;
            this.tab_Calculation.Controls.Add(this.groupBox3);
            this.tab_Calculation.Controls.Add(this.panel_CalculationCheckboxs);
            this.tab_Calculation.Controls.Add(this.groupBox5);
            this.tab_Calculation.Controls.Add(this.groupBox7);
            this.tab_Calculation.Location = new System.Drawing.Point(4, 22);
            this.tab_Calculation.Name = "tab_Calculation";
            this.tab_Calculation.Padding = new System.Windows.Forms.Padding(3);
            this.tab_Calculation.Size = new System.Drawing.Size(483, 718);
            this.tab_Calculation.TabIndex = 1;
            this.tab_Calculation.Text = "Calculation";
            this.tab_Calculation.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox3.Controls.Add(this.groupBox_TdrDelay);
            this.groupBox3.Controls.Add(this.groupBox_ConvertOptions);
            this.groupBox3.Controls.Add(this.label_CustomLW);
            this.groupBox3.Controls.Add(this.textBox_CustomLW);
            this.groupBox3.Controls.Add(this.checkBox_UseDefaultLW);
            this.groupBox3.Controls.Add(this.label7);
            this.groupBox3.Controls.Add(this.checkBox_RaytracingDefault);
            this.groupBox3.Controls.Add(this.num_RaytracingIteration);
            this.groupBox3.Controls.Add(this.label16);
            this.groupBox3.Controls.Add(this.num_IndirectBounces);
            this.groupBox3.Location = new System.Drawing.Point(6, 84);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(468, 158);
            this.groupBox3.TabIndex = 105;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Ray Tracing";
            // 
            // groupBox_TdrDelay
            // 
            this.groupBox_TdrDelay.Controls.Add(this.label22);
            this.groupBox_TdrDelay.Controls.Add(this.txt_tdr);
            this.groupBox_TdrDelay.Controls.Add(this.lbl_tdrSec);
            this.groupBox_TdrDelay.Controls.Add(this.button_SetTdrDelay);
            this.groupBox_TdrDelay.Location = new System.Drawing.Point(270, 16);
            this.groupBox_TdrDelay.Name = "groupBox_TdrDelay";
            this.groupBox_TdrDelay.Size = new System.Drawing.Size(192, 72);
            this.groupBox_TdrDelay.TabIndex = 110;
            this.groupBox_TdrDelay.TabStop = false;
            this.groupBox_TdrDelay.Text = "GPU TDR Delay";
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(0, 53);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(192, 13);
            this.label22.TabIndex = 74;
            this.label22.Text = "* Changing this require admin priviledge";
            // 
            // txt_tdr
            // 
            this.txt_tdr.Location = new System.Drawing.Point(18, 26);
            this.txt_tdr.Name = "txt_tdr";
            this.txt_tdr.Size = new System.Drawing.Size(48, 20);
            this.txt_tdr.TabIndex = 25;
            // 
            // lbl_tdrSec
            // 
            this.lbl_tdrSec.AutoSize = true;
            this.lbl_tdrSec.Location = new System.Drawing.Point(72, 29);
            this.lbl_tdrSec.Name = "lbl_tdrSec";
            this.lbl_tdrSec.Size = new System.Drawing.Size(24, 13);
            this.lbl_tdrSec.TabIndex = 72;
            this.lbl_tdrSec.Text = "sec";
            // 
            // button_SetTdrDelay
            // 
            this.button_SetTdrDelay.Location = new System.Drawing.Point(110, 24);
            this.button_SetTdrDelay.Name = "button_SetTdrDelay";
            this.button_SetTdrDelay.Size = new System.Drawing.Size(40, 23);
            this.button_SetTdrDelay.TabIndex = 73;
            this.button_SetTdrDelay.Text = "Set";
            this.button_SetTdrDelay.UseVisualStyleBackColor = true;
            this.button_SetTdrDelay.Click += new System.EventHandler(this.button_SetTdrDelay_Click);
            // 
            // groupBox_ConvertOptions
            // 
            this.groupBox_ConvertOptions.Controls.Add(this.label11);
            this.groupBox_ConvertOptions.Controls.Add(this.checkBox_ConvertToGpu);
            this.groupBox_ConvertOptions.Controls.Add(this.comboBox_RenderingMethod);
            this.groupBox_ConvertOptions.Controls.Add(this.checkBox_ConvertToRadiance);
            this.groupBox_ConvertOptions.Location = new System.Drawing.Point(12, 16);
            this.groupBox_ConvertOptions.Name = "groupBox_ConvertOptions";
            this.groupBox_ConvertOptions.Size = new System.Drawing.Size(252, 75);
            this.groupBox_ConvertOptions.TabIndex = 109;
            this.groupBox_ConvertOptions.TabStop = false;
            this.groupBox_ConvertOptions.Text = "Options for new projects";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(14, 22);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(95, 13);
            this.label11.TabIndex = 72;
            this.label11.Text = "Rendering Method";
            // 
            // checkBox_ConvertToGpu
            // 
            this.checkBox_ConvertToGpu.AutoSize = true;
            this.checkBox_ConvertToGpu.Location = new System.Drawing.Point(143, 52);
            this.checkBox_ConvertToGpu.Name = "checkBox_ConvertToGpu";
            this.checkBox_ConvertToGpu.Size = new System.Drawing.Size(105, 17);
            this.checkBox_ConvertToGpu.TabIndex = 108;
            this.checkBox_ConvertToGpu.Text = "Convert To GPU";
            this.checkBox_ConvertToGpu.UseVisualStyleBackColor = true;
            // 
            // comboBox_RenderingMethod
            // 
            this.comboBox_RenderingMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_RenderingMethod.FormattingEnabled = true;
            this.comboBox_RenderingMethod.Location = new System.Drawing.Point(115, 22);
            this.comboBox_RenderingMethod.Name = "comboBox_RenderingMethod";
            this.comboBox_RenderingMethod.Size = new System.Drawing.Size(121, 21);
            this.comboBox_RenderingMethod.TabIndex = 71;
            this.comboBox_RenderingMethod.SelectedIndexChanged += new System.EventHandler(this.comboBox_RenderingMethod_SelectedIndexChanged);
            // 
            // checkBox_ConvertToRadiance
            // 
            this.checkBox_ConvertToRadiance.AutoSize = true;
            this.checkBox_ConvertToRadiance.Location = new System.Drawing.Point(17, 53);
            this.checkBox_ConvertToRadiance.Name = "checkBox_ConvertToRadiance";
            this.checkBox_ConvertToRadiance.Size = new System.Drawing.Size(128, 17);
            this.checkBox_ConvertToRadiance.TabIndex = 107;
            this.checkBox_ConvertToRadiance.Text = "Convert To Radiance";
            this.checkBox_ConvertToRadiance.UseVisualStyleBackColor = true;
            // 
            // label_CustomLW
            // 
            this.label_CustomLW.AutoSize = true;
            this.label_CustomLW.Location = new System.Drawing.Point(130, 134);
            this.label_CustomLW.Name = "label_CustomLW";
            this.label_CustomLW.Size = new System.Drawing.Size(58, 13);
            this.label_CustomLW.TabIndex = 106;
            this.label_CustomLW.Text = "Custom -lw";
            // 
            // textBox_CustomLW
            // 
            this.textBox_CustomLW.Location = new System.Drawing.Point(197, 130);
            this.textBox_CustomLW.Name = "textBox_CustomLW";
            this.textBox_CustomLW.Size = new System.Drawing.Size(116, 20);
            this.textBox_CustomLW.TabIndex = 105;
            // 
            // checkBox_UseDefaultLW
            // 
            this.checkBox_UseDefaultLW.AutoSize = true;
            this.checkBox_UseDefaultLW.Location = new System.Drawing.Point(12, 133);
            this.checkBox_UseDefaultLW.Name = "checkBox_UseDefaultLW";
            this.checkBox_UseDefaultLW.Size = new System.Drawing.Size(98, 17);
            this.checkBox_UseDefaultLW.TabIndex = 104;
            this.checkBox_UseDefaultLW.Text = "Use Default -lw";
            this.checkBox_UseDefaultLW.UseVisualStyleBackColor = true;
            this.checkBox_UseDefaultLW.CheckedChanged += new System.EventHandler(this.checkBox_UseDefaultLW_CheckedChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(9, 107);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(60, 13);
            this.label7.TabIndex = 64;
            this.label7.Text = "# Iterations";
            // 
            // checkBox_RaytracingDefault
            // 
            this.checkBox_RaytracingDefault.AutoSize = true;
            this.checkBox_RaytracingDefault.Location = new System.Drawing.Point(337, 107);
            this.checkBox_RaytracingDefault.Name = "checkBox_RaytracingDefault";
            this.checkBox_RaytracingDefault.Size = new System.Drawing.Size(94, 17);
            this.checkBox_RaytracingDefault.TabIndex = 103;
            this.checkBox_RaytracingDefault.Text = "Set to defaults";
            this.checkBox_RaytracingDefault.UseVisualStyleBackColor = true;
            this.checkBox_RaytracingDefault.CheckedChanged += new System.EventHandler(this.checkBox_Raydefs_CheckedChanged);
            // 
            // num_RaytracingIteration
            // 
            this.num_RaytracingIteration.Location = new System.Drawing.Point(75, 105);
            this.num_RaytracingIteration.Maximum = new decimal(new int[] {
            1000000000,
            0,
            0,
            0});
            this.num_RaytracingIteration.Name = "num_RaytracingIteration";
            this.num_RaytracingIteration.Size = new System.Drawing.Size(113, 20);
            this.num_RaytracingIteration.TabIndex = 63;
            this.num_RaytracingIteration.Value = new decimal(new int[] {
            40000,
            0,
            0,
            0});
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(194, 107);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(59, 13);
            this.label16.TabIndex = 68;
            this.label16.Text = "# Bounces";
            // 
            // num_IndirectBounces
            // 
            this.num_IndirectBounces.Location = new System.Drawing.Point(259, 105);
            this.num_IndirectBounces.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.num_IndirectBounces.Name = "num_IndirectBounces";
            this.num_IndirectBounces.Size = new System.Drawing.Size(58, 20);
            this.num_IndirectBounces.TabIndex = 67;
            this.num_IndirectBounces.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // panel_CalculationCheckboxs
            // 
            this.panel_CalculationCheckboxs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel_CalculationCheckboxs.Controls.Add(this.checkBox_ClimateResultAsImage);
            this.panel_CalculationCheckboxs.Controls.Add(this.checkBox_ResultInDuplicateView);
            this.panel_CalculationCheckboxs.Controls.Add(this.checkBox_TextureResults);
            this.panel_CalculationCheckboxs.Controls.Add(this.label_TextWarning);
            this.panel_CalculationCheckboxs.Controls.Add(this.checkBox_AutomaticSolids);
            this.panel_CalculationCheckboxs.Controls.Add(this.checkBox_AlwaysOnTop);
            this.panel_CalculationCheckboxs.Controls.Add(this.checkBox_UpdateNotify);
            this.panel_CalculationCheckboxs.Controls.Add(this.checkBox_Highplot);
            this.panel_CalculationCheckboxs.Controls.Add(this.checkBox_FacadeText);
            this.panel_CalculationCheckboxs.Controls.Add(this.checkBox_AutomaticLabels);
            this.panel_CalculationCheckboxs.Controls.Add(this.checkBox_DisplayRoomPointResultTexts);
            this.panel_CalculationCheckboxs.Location = new System.Drawing.Point(5, 343);
            this.panel_CalculationCheckboxs.Margin = new System.Windows.Forms.Padding(2);
            this.panel_CalculationCheckboxs.Name = "panel_CalculationCheckboxs";
            this.panel_CalculationCheckboxs.Size = new System.Drawing.Size(469, 279);
            this.panel_CalculationCheckboxs.TabIndex = 70;
            // 
            // checkBox_ClimateResultAsImage
            // 
            this.checkBox_ClimateResultAsImage.AutoSize = true;
            this.checkBox_ClimateResultAsImage.Location = new System.Drawing.Point(1, 193);
            this.checkBox_ClimateResultAsImage.Name = "checkBox_ClimateResultAsImage";
            this.checkBox_ClimateResultAsImage.Size = new System.Drawing.Size(232, 17);
            this.checkBox_ClimateResultAsImage.TabIndex = 74;
            this.checkBox_ClimateResultAsImage.Text = "Use Image Texture for DF && Climate Results";
            this.toolTip1.SetToolTip(this.checkBox_ClimateResultAsImage, "Image results if this option is ticked.\r\nGrid results if this option is unticked.\r\n");
            this.checkBox_ClimateResultAsImage.UseVisualStyleBackColor = true;
            // 
            // checkBox_ResultInDuplicateView
            // 
            this.checkBox_ResultInDuplicateView.AutoSize = true;
            this.checkBox_ResultInDuplicateView.Location = new System.Drawing.Point(1, 216);
            this.checkBox_ResultInDuplicateView.Name = "checkBox_ResultInDuplicateView";
            this.checkBox_ResultInDuplicateView.Size = new System.Drawing.Size(221, 17);
            this.checkBox_ResultInDuplicateView.TabIndex = 73;
            this.checkBox_ResultInDuplicateView.Text = "Create Analysis Result in Duplicate Views";
            this.toolTip1.SetToolTip(this.checkBox_ResultInDuplicateView, "Add analysis results to all the views representing room\'s level. e.g. Level 1 && Level 1 Copy\r\n*Applies to Host Model Rooms Only");
            this.checkBox_ResultInDuplicateView.UseVisualStyleBackColor = true;
            // 
            // checkBox_TextureResults
            // 
            this.checkBox_TextureResults.AutoSize = true;
            this.checkBox_TextureResults.Location = new System.Drawing.Point(1, 170);
            this.checkBox_TextureResults.Name = "checkBox_TextureResults";
            this.checkBox_TextureResults.Size = new System.Drawing.Size(265, 17);
            this.checkBox_TextureResults.TabIndex = 72;
            this.checkBox_TextureResults.Text = "Use Image Texture for ROL, DD && Amenity Results";
            this.toolTip1.SetToolTip(this.checkBox_TextureResults, "Image results if this option is ticked.\r\nContour results if this option is unticked.\r\n");
            this.checkBox_TextureResults.UseVisualStyleBackColor = true;
            // 
            // label_TextWarning
            // 
            this.label_TextWarning.AutoSize = true;
            this.label_TextWarning.Location = new System.Drawing.Point(4, 252);
            this.label_TextWarning.Name = "label_TextWarning";
            this.label_TextWarning.Size = new System.Drawing.Size(263, 13);
            this.label_TextWarning.TabIndex = 70;
            this.label_TextWarning.Text = "*Texts could slow down CAD performance significantly";
            // 
            // checkBox_AutomaticSolids
            // 
            this.checkBox_AutomaticSolids.AutoSize = true;
            this.checkBox_AutomaticSolids.Location = new System.Drawing.Point(3, 3);
            this.checkBox_AutomaticSolids.Name = "checkBox_AutomaticSolids";
            this.checkBox_AutomaticSolids.Size = new System.Drawing.Size(157, 17);
            this.checkBox_AutomaticSolids.TabIndex = 47;
            this.checkBox_AutomaticSolids.Text = "Update Solids Automatically";
            this.toolTip1.SetToolTip(this.checkBox_AutomaticSolids, "Automatically updates solids when calculation is run");
            this.checkBox_AutomaticSolids.UseVisualStyleBackColor = true;
            // 
            // checkBox_AlwaysOnTop
            // 
            this.checkBox_AlwaysOnTop.AutoSize = true;
            this.checkBox_AlwaysOnTop.Location = new System.Drawing.Point(1, 147);
            this.checkBox_AlwaysOnTop.Name = "checkBox_AlwaysOnTop";
            this.checkBox_AlwaysOnTop.Size = new System.Drawing.Size(128, 17);
            this.checkBox_AlwaysOnTop.TabIndex = 69;
            this.checkBox_AlwaysOnTop.Text = "Show Dialogs on Top";
            this.checkBox_AlwaysOnTop.UseVisualStyleBackColor = true;
            // 
            // checkBox_UpdateNotify
            // 
            this.checkBox_UpdateNotify.AutoSize = true;
            this.checkBox_UpdateNotify.Location = new System.Drawing.Point(1, 124);
            this.checkBox_UpdateNotify.Name = "checkBox_UpdateNotify";
            this.checkBox_UpdateNotify.Size = new System.Drawing.Size(168, 17);
            this.checkBox_UpdateNotify.TabIndex = 46;
            this.checkBox_UpdateNotify.Text = "Automatic updates notification";
            this.toolTip1.SetToolTip(this.checkBox_UpdateNotify, "Get a notification when an update is available");
            this.checkBox_UpdateNotify.UseVisualStyleBackColor = true;
            // 
            // checkBox_Highplot
            // 
            this.checkBox_Highplot.AutoSize = true;
            this.checkBox_Highplot.Location = new System.Drawing.Point(2, 50);
            this.checkBox_Highplot.Name = "checkBox_Highplot";
            this.checkBox_Highplot.Size = new System.Drawing.Size(250, 17);
            this.checkBox_Highplot.TabIndex = 68;
            this.checkBox_Highplot.Text = "Display High Plot(3D) DF && Climate mesh results";
            this.toolTip1.SetToolTip(this.checkBox_Highplot, "Displays 3D Contour from WP height");
            this.checkBox_Highplot.UseVisualStyleBackColor = true;
            // 
            // checkBox_FacadeText
            // 
            this.checkBox_FacadeText.AutoSize = true;
            this.checkBox_FacadeText.Location = new System.Drawing.Point(2, 101);
            this.checkBox_FacadeText.Name = "checkBox_FacadeText";
            this.checkBox_FacadeText.Size = new System.Drawing.Size(170, 17);
            this.checkBox_FacadeText.TabIndex = 54;
            this.checkBox_FacadeText.Text = "Display Facade results as text*";
            this.checkBox_FacadeText.UseVisualStyleBackColor = true;
            // 
            // checkBox_AutomaticLabels
            // 
            this.checkBox_AutomaticLabels.AutoSize = true;
            this.checkBox_AutomaticLabels.Location = new System.Drawing.Point(3, 26);
            this.checkBox_AutomaticLabels.Name = "checkBox_AutomaticLabels";
            this.checkBox_AutomaticLabels.Size = new System.Drawing.Size(160, 17);
            this.checkBox_AutomaticLabels.TabIndex = 55;
            this.checkBox_AutomaticLabels.Text = "Update Labels Automatically";
            this.toolTip1.SetToolTip(this.checkBox_AutomaticLabels, "Automatically updates labels when a calculation is run");
            this.checkBox_AutomaticLabels.UseVisualStyleBackColor = true;
            // 
            // checkBox_DisplayRoomPointResultTexts
            // 
            this.checkBox_DisplayRoomPointResultTexts.AutoSize = true;
            this.checkBox_DisplayRoomPointResultTexts.Location = new System.Drawing.Point(2, 75);
            this.checkBox_DisplayRoomPointResultTexts.Name = "checkBox_DisplayRoomPointResultTexts";
            this.checkBox_DisplayRoomPointResultTexts.Size = new System.Drawing.Size(270, 17);
            this.checkBox_DisplayRoomPointResultTexts.TabIndex = 0;
            this.checkBox_DisplayRoomPointResultTexts.Text = "Display Room / Amenity sensor points result as text*";
            // 
            // groupBox5
            // 
            this.groupBox5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox5.Controls.Add(this.label20);
            this.groupBox5.Controls.Add(this.txt_meshOffset);
            this.groupBox5.Controls.Add(this.label55);
            this.groupBox5.Controls.Add(this.label51);
            this.groupBox5.Controls.Add(this.txt_skyDegStep);
            this.groupBox5.Location = new System.Drawing.Point(3, 248);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(468, 90);
            this.groupBox5.TabIndex = 63;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Facade";
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(7, 51);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(103, 13);
            this.label20.TabIndex = 62;
            this.label20.Text = "Result Mesh Offset :";
            this.toolTip1.SetToolTip(this.label20, "Result mesh will be created offset (m) away from the reference face");
            // 
            // txt_meshOffset
            // 
            this.txt_meshOffset.Location = new System.Drawing.Point(127, 51);
            this.txt_meshOffset.Name = "txt_meshOffset";
            this.txt_meshOffset.Size = new System.Drawing.Size(87, 20);
            this.txt_meshOffset.TabIndex = 63;
            this.txt_meshOffset.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.toolTip1.SetToolTip(this.txt_meshOffset, "Size of mesh in m");
            // 
            // label55
            // 
            this.label55.AutoSize = true;
            this.label55.Location = new System.Drawing.Point(6, 20);
            this.label55.Name = "label55";
            this.label55.Size = new System.Drawing.Size(115, 13);
            this.label55.TabIndex = 59;
            this.label55.Text = "Sky sub division angle:";
            // 
            // label51
            // 
            this.label51.AutoSize = true;
            this.label51.Location = new System.Drawing.Point(174, 20);
            this.label51.Name = "label51";
            this.label51.Size = new System.Drawing.Size(25, 13);
            this.label51.TabIndex = 61;
            this.label51.Text = "deg";
            // 
            // txt_skyDegStep
            // 
            this.txt_skyDegStep.Location = new System.Drawing.Point(127, 17);
            this.txt_skyDegStep.Name = "txt_skyDegStep";
            this.txt_skyDegStep.Size = new System.Drawing.Size(41, 20);
            this.txt_skyDegStep.TabIndex = 60;
            this.txt_skyDegStep.Text = "5";
            // 
            // groupBox7
            // 
            this.groupBox7.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox7.Controls.Add(this.checkBox_CreateBriroliaApsh);
            this.groupBox7.Controls.Add(this.checkBox_ShadingRay);
            this.groupBox7.Controls.Add(this.checkBox_CreateBriroliaVscAdf);
            this.groupBox7.Location = new System.Drawing.Point(6, 7);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(468, 77);
            this.groupBox7.TabIndex = 18;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "Brirolia Diagrams";
            // 
            // checkBox_CreateBriroliaApsh
            // 
            this.checkBox_CreateBriroliaApsh.AutoSize = true;
            this.checkBox_CreateBriroliaApsh.Location = new System.Drawing.Point(6, 50);
            this.checkBox_CreateBriroliaApsh.Name = "checkBox_CreateBriroliaApsh";
            this.checkBox_CreateBriroliaApsh.Size = new System.Drawing.Size(208, 17);
            this.checkBox_CreateBriroliaApsh.TabIndex = 24;
            this.checkBox_CreateBriroliaApsh.Text = "Create Brirolia diagram for APSH/SE";
            this.checkBox_CreateBriroliaApsh.UseVisualStyleBackColor = true;
            // 
            // checkBox_ShadingRay
            // 
            this.checkBox_ShadingRay.AutoSize = true;
            this.checkBox_ShadingRay.Location = new System.Drawing.Point(253, 50);
            this.checkBox_ShadingRay.Name = "checkBox_ShadingRay";
            this.checkBox_ShadingRay.Size = new System.Drawing.Size(163, 17);
            this.checkBox_ShadingRay.TabIndex = 23;
            this.checkBox_ShadingRay.Text = "Apply Shading on ray casting";
            this.checkBox_ShadingRay.UseVisualStyleBackColor = true;
            // 
            // checkBox_CreateBriroliaVscAdf
            // 
            this.checkBox_CreateBriroliaVscAdf.AutoSize = true;
            this.checkBox_CreateBriroliaVscAdf.Location = new System.Drawing.Point(6, 24);
            this.checkBox_CreateBriroliaVscAdf.Name = "checkBox_CreateBriroliaVscAdf";
            this.checkBox_CreateBriroliaVscAdf.Size = new System.Drawing.Size(252, 17);
            this.checkBox_CreateBriroliaVscAdf.TabIndex = 23;
            this.checkBox_CreateBriroliaVscAdf.Text = "Create Brirolia diagram for VSC/ADF/Sunpath";
            this.checkBox_CreateBriroliaVscAdf.UseVisualStyleBackColor = true;
            // 
            // tab_Colors
            // 
            this.tab_Colors.AutoScroll = true;
            this.tab_Colors.Controls.Add(this.groupBox_RetainContourColors);
            this.tab_Colors.Controls.Add(this.groupBox_TextFormatOptions);
            this.tab_Colors.Controls.Add(this.groupBox_LabelColors);
            this.tab_Colors.Controls.Add(this.groupBox_BriroliaImageOptions);
            this.tab_Colors.Controls.Add(this.groupBox_DDColors);
            this.tab_Colors.Controls.Add(this.groupBox_ROLColors);
            this.tab_Colors.Location = new System.Drawing.Point(4, 22);
            this.tab_Colors.Name = "tab_Colors";
            this.tab_Colors.Padding = new System.Windows.Forms.Padding(3);
            this.tab_Colors.Size = new System.Drawing.Size(483, 718);
            this.tab_Colors.TabIndex = 0;
            this.tab_Colors.Text = "Colours";
            this.tab_Colors.UseVisualStyleBackColor = true;
            // 
            // groupBox_RetainContourColors
            // 
            this.groupBox_RetainContourColors.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_RetainContourColors.Controls.Add(this.label28);
            this.groupBox_RetainContourColors.Controls.Add(this.button_RetainCntr);
            this.groupBox_RetainContourColors.Location = new System.Drawing.Point(171, 117);
            this.groupBox_RetainContourColors.Name = "groupBox_RetainContourColors";
            this.groupBox_RetainContourColors.Size = new System.Drawing.Size(306, 111);
            this.groupBox_RetainContourColors.TabIndex = 6;
            this.groupBox_RetainContourColors.TabStop = false;
            this.groupBox_RetainContourColors.Text = "Retained Contours";
            // 
            // label28
            // 
            this.label28.AutoSize = true;
            this.label28.Location = new System.Drawing.Point(6, 34);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(50, 13);
            this.label28.TabIndex = 5;
            this.label28.Text = "Retained";
            // 
            // button_RetainCntr
            // 
            this.button_RetainCntr.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.button_RetainCntr.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_RetainCntr.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_RetainCntr.Location = new System.Drawing.Point(65, 29);
            this.button_RetainCntr.Name = "button_RetainCntr";
            this.button_RetainCntr.Size = new System.Drawing.Size(82, 23);
            this.button_RetainCntr.TabIndex = 4;
            this.button_RetainCntr.Text = "autocad color";
            this.toolTip1.SetToolTip(this.button_RetainCntr, "Colour of retained contours");
            this.button_RetainCntr.UseVisualStyleBackColor = true;
            this.button_RetainCntr.Click += new System.EventHandler(this.SetContourButtonColor_Click);
            // 
            // groupBox_TextFormatOptions
            // 
            this.groupBox_TextFormatOptions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_TextFormatOptions.Controls.Add(this.label92);
            this.groupBox_TextFormatOptions.Controls.Add(this.label_TextFormatColor);
            this.groupBox_TextFormatOptions.Controls.Add(this.label_textFormatFontName);
            this.groupBox_TextFormatOptions.Controls.Add(this.button_TextFormatColor);
            this.groupBox_TextFormatOptions.Controls.Add(this.button_OpenFontDialog);
            this.groupBox_TextFormatOptions.Location = new System.Drawing.Point(171, 248);
            this.groupBox_TextFormatOptions.Name = "groupBox_TextFormatOptions";
            this.groupBox_TextFormatOptions.Size = new System.Drawing.Size(306, 106);
            this.groupBox_TextFormatOptions.TabIndex = 5;
            this.groupBox_TextFormatOptions.TabStop = false;
            this.groupBox_TextFormatOptions.Text = "Text Format";
            // 
            // label92
            // 
            this.label92.Location = new System.Drawing.Point(6, 76);
            this.label92.Name = "label92";
            this.label92.Size = new System.Drawing.Size(226, 27);
            this.label92.TabIndex = 143;
            this.label92.Text = "*applies to sunpath diagram header";
            this.label92.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label_TextFormatColor
            // 
            this.label_TextFormatColor.AutoSize = true;
            this.label_TextFormatColor.BackColor = System.Drawing.Color.White;
            this.label_TextFormatColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label_TextFormatColor.Location = new System.Drawing.Point(119, 26);
            this.label_TextFormatColor.Name = "label_TextFormatColor";
            this.label_TextFormatColor.Size = new System.Drawing.Size(24, 15);
            this.label_TextFormatColor.TabIndex = 142;
            this.label_TextFormatColor.Text = "     ";
            // 
            // label_textFormatFontName
            // 
            this.label_textFormatFontName.AutoSize = true;
            this.label_textFormatFontName.Location = new System.Drawing.Point(119, 55);
            this.label_textFormatFontName.Name = "label_textFormatFontName";
            this.label_textFormatFontName.Size = new System.Drawing.Size(27, 13);
            this.label_textFormatFontName.TabIndex = 141;
            this.label_textFormatFontName.Text = "Arial";
            // 
            // button_TextFormatColor
            // 
            this.button_TextFormatColor.Location = new System.Drawing.Point(18, 21);
            this.button_TextFormatColor.Name = "button_TextFormatColor";
            this.button_TextFormatColor.Size = new System.Drawing.Size(81, 23);
            this.button_TextFormatColor.TabIndex = 139;
            this.button_TextFormatColor.Text = "Text Color";
            this.button_TextFormatColor.UseVisualStyleBackColor = true;
            this.button_TextFormatColor.Click += new System.EventHandler(this.button_TextColor_Click);
            // 
            // button_OpenFontDialog
            // 
            this.button_OpenFontDialog.Location = new System.Drawing.Point(18, 50);
            this.button_OpenFontDialog.Name = "button_OpenFontDialog";
            this.button_OpenFontDialog.Size = new System.Drawing.Size(81, 23);
            this.button_OpenFontDialog.TabIndex = 138;
            this.button_OpenFontDialog.Text = "Font";
            this.button_OpenFontDialog.UseVisualStyleBackColor = true;
            this.button_OpenFontDialog.Click += new System.EventHandler(this.button_OpenFontDialog_Click);
            // 
            // groupBox_LabelColors
            // 
            this.groupBox_LabelColors.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_LabelColors.Controls.Add(this.button_LabelAmnt);
            this.groupBox_LabelColors.Controls.Add(this.button_LabelRoom);
            this.groupBox_LabelColors.Controls.Add(this.button_LabelWin);
            this.groupBox_LabelColors.Controls.Add(this.label23);
            this.groupBox_LabelColors.Controls.Add(this.label24);
            this.groupBox_LabelColors.Controls.Add(this.label25);
            this.groupBox_LabelColors.Location = new System.Drawing.Point(173, 6);
            this.groupBox_LabelColors.Name = "groupBox_LabelColors";
            this.groupBox_LabelColors.Size = new System.Drawing.Size(304, 105);
            this.groupBox_LabelColors.TabIndex = 3;
            this.groupBox_LabelColors.TabStop = false;
            this.groupBox_LabelColors.Text = "Labels";
            // 
            // button_LabelAmnt
            // 
            this.button_LabelAmnt.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.button_LabelAmnt.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_LabelAmnt.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_LabelAmnt.Location = new System.Drawing.Point(65, 72);
            this.button_LabelAmnt.Name = "button_LabelAmnt";
            this.button_LabelAmnt.Size = new System.Drawing.Size(82, 23);
            this.button_LabelAmnt.TabIndex = 2;
            this.button_LabelAmnt.Text = "autocad color";
            this.toolTip1.SetToolTip(this.button_LabelAmnt, "Colour of Amenity labels");
            this.button_LabelAmnt.UseVisualStyleBackColor = true;
            this.button_LabelAmnt.Click += new System.EventHandler(this.SetContourButtonColor_Click);
            // 
            // button_LabelRoom
            // 
            this.button_LabelRoom.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.button_LabelRoom.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_LabelRoom.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_LabelRoom.Location = new System.Drawing.Point(65, 43);
            this.button_LabelRoom.Name = "button_LabelRoom";
            this.button_LabelRoom.Size = new System.Drawing.Size(82, 23);
            this.button_LabelRoom.TabIndex = 1;
            this.button_LabelRoom.Text = "autocad color";
            this.toolTip1.SetToolTip(this.button_LabelRoom, "Colour of Room labels");
            this.button_LabelRoom.UseVisualStyleBackColor = true;
            this.button_LabelRoom.Click += new System.EventHandler(this.SetContourButtonColor_Click);
            // 
            // button_LabelWin
            // 
            this.button_LabelWin.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.button_LabelWin.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_LabelWin.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_LabelWin.Location = new System.Drawing.Point(65, 14);
            this.button_LabelWin.Name = "button_LabelWin";
            this.button_LabelWin.Size = new System.Drawing.Size(82, 23);
            this.button_LabelWin.TabIndex = 0;
            this.button_LabelWin.Text = "autocad color";
            this.toolTip1.SetToolTip(this.button_LabelWin, "Colour of Window Labels");
            this.button_LabelWin.UseVisualStyleBackColor = true;
            this.button_LabelWin.Click += new System.EventHandler(this.SetContourButtonColor_Click);
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(16, 77);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(44, 13);
            this.label23.TabIndex = 2;
            this.label23.Text = "Amenity";
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(24, 48);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(35, 13);
            this.label24.TabIndex = 1;
            this.label24.Text = "Room";
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(13, 19);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(46, 13);
            this.label25.TabIndex = 0;
            this.label25.Text = "Window";
            // 
            // groupBox_BriroliaImageOptions
            // 
            this.groupBox_BriroliaImageOptions.Controls.Add(this.num_ImageTransparency);
            this.groupBox_BriroliaImageOptions.Controls.Add(this.comboBox_ImageResolution);
            this.groupBox_BriroliaImageOptions.Controls.Add(this.label15);
            this.groupBox_BriroliaImageOptions.Controls.Add(this.label14);
            this.groupBox_BriroliaImageOptions.Location = new System.Drawing.Point(6, 248);
            this.groupBox_BriroliaImageOptions.Name = "groupBox_BriroliaImageOptions";
            this.groupBox_BriroliaImageOptions.Size = new System.Drawing.Size(159, 106);
            this.groupBox_BriroliaImageOptions.TabIndex = 2;
            this.groupBox_BriroliaImageOptions.TabStop = false;
            this.groupBox_BriroliaImageOptions.Text = "Brirolia Image ";
            // 
            // num_ImageTransparency
            // 
            this.num_ImageTransparency.Location = new System.Drawing.Point(87, 54);
            this.num_ImageTransparency.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.num_ImageTransparency.Name = "num_ImageTransparency";
            this.num_ImageTransparency.Size = new System.Drawing.Size(67, 20);
            this.num_ImageTransparency.TabIndex = 2;
            this.toolTip1.SetToolTip(this.num_ImageTransparency, "0 => Proposed on top, Existing hidden\r\n255 => Existing on top, Proposed hidden\r\n155 => Both Existing and Proposed are visible");
            // 
            // comboBox_ImageResolution
            // 
            this.comboBox_ImageResolution.FormattingEnabled = true;
            this.comboBox_ImageResolution.Items.AddRange(new object[] {
            "800, 640",
            "400, 320",
            "200, 160"});
            this.comboBox_ImageResolution.Location = new System.Drawing.Point(65, 18);
            this.comboBox_ImageResolution.Name = "comboBox_ImageResolution";
            this.comboBox_ImageResolution.Size = new System.Drawing.Size(89, 21);
            this.comboBox_ImageResolution.TabIndex = 0;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(6, 21);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(63, 13);
            this.label15.TabIndex = 0;
            this.label15.Text = "Resolution: ";
            // 
            // groupBox_DDColors
            // 
            this.groupBox_DDColors.Controls.Add(this.button_DDHtch);
            this.groupBox_DDColors.Controls.Add(this.button_DDExt);
            this.groupBox_DDColors.Controls.Add(this.button_DDPro);
            this.groupBox_DDColors.Controls.Add(this.label4);
            this.groupBox_DDColors.Controls.Add(this.label5);
            this.groupBox_DDColors.Controls.Add(this.label6);
            this.groupBox_DDColors.Location = new System.Drawing.Point(6, 117);
            this.groupBox_DDColors.Name = "groupBox_DDColors";
            this.groupBox_DDColors.Size = new System.Drawing.Size(159, 111);
            this.groupBox_DDColors.TabIndex = 1;
            this.groupBox_DDColors.TabStop = false;
            this.groupBox_DDColors.Text = "Daylight Distribution";
            // 
            // button_DDHtch
            // 
            this.button_DDHtch.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.button_DDHtch.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_DDHtch.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_DDHtch.Location = new System.Drawing.Point(65, 77);
            this.button_DDHtch.Name = "button_DDHtch";
            this.button_DDHtch.Size = new System.Drawing.Size(83, 23);
            this.button_DDHtch.TabIndex = 2;
            this.button_DDHtch.Text = "autocad color";
            this.toolTip1.SetToolTip(this.button_DDHtch, "Colour of DD hatching");
            this.button_DDHtch.UseVisualStyleBackColor = true;
            this.button_DDHtch.Click += new System.EventHandler(this.SetContourButtonColor_Click);
            // 
            // button_DDExt
            // 
            this.button_DDExt.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.button_DDExt.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_DDExt.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_DDExt.Location = new System.Drawing.Point(65, 19);
            this.button_DDExt.Name = "button_DDExt";
            this.button_DDExt.Size = new System.Drawing.Size(83, 23);
            this.button_DDExt.TabIndex = 0;
            this.button_DDExt.Text = "autocad color";
            this.toolTip1.SetToolTip(this.button_DDExt, "Colour of DD existing contour");
            this.button_DDExt.UseVisualStyleBackColor = true;
            this.button_DDExt.Click += new System.EventHandler(this.SetContourButtonColor_Click);
            // 
            // button_DDPro
            // 
            this.button_DDPro.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.button_DDPro.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_DDPro.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_DDPro.Location = new System.Drawing.Point(65, 48);
            this.button_DDPro.Name = "button_DDPro";
            this.button_DDPro.Size = new System.Drawing.Size(83, 23);
            this.button_DDPro.TabIndex = 1;
            this.button_DDPro.Text = "autocad color";
            this.toolTip1.SetToolTip(this.button_DDPro, "colour of DD proposed contour");
            this.button_DDPro.UseVisualStyleBackColor = true;
            this.button_DDPro.Click += new System.EventHandler(this.SetContourButtonColor_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(11, 82);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(48, 13);
            this.label4.TabIndex = 2;
            this.label4.Text = "Hatched";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(7, 53);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(52, 13);
            this.label5.TabIndex = 1;
            this.label5.Text = "Proposed";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(16, 24);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(43, 13);
            this.label6.TabIndex = 0;
            this.label6.Text = "Existing";
            // 
            // groupBox_ROLColors
            // 
            this.groupBox_ROLColors.Controls.Add(this.button_ROLHch);
            this.groupBox_ROLColors.Controls.Add(this.button_ROLPro);
            this.groupBox_ROLColors.Controls.Add(this.button_ROLExt);
            this.groupBox_ROLColors.Controls.Add(this.label3);
            this.groupBox_ROLColors.Controls.Add(this.label2);
            this.groupBox_ROLColors.Controls.Add(this.label1);
            this.groupBox_ROLColors.Location = new System.Drawing.Point(6, 6);
            this.groupBox_ROLColors.Name = "groupBox_ROLColors";
            this.groupBox_ROLColors.Size = new System.Drawing.Size(159, 105);
            this.groupBox_ROLColors.TabIndex = 0;
            this.groupBox_ROLColors.TabStop = false;
            this.groupBox_ROLColors.Text = "ROL";
            // 
            // button_ROLHch
            // 
            this.button_ROLHch.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.button_ROLHch.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_ROLHch.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_ROLHch.Location = new System.Drawing.Point(65, 72);
            this.button_ROLHch.Name = "button_ROLHch";
            this.button_ROLHch.Size = new System.Drawing.Size(83, 23);
            this.button_ROLHch.TabIndex = 2;
            this.button_ROLHch.Text = "autocad color";
            this.toolTip1.SetToolTip(this.button_ROLHch, "Colour of ROL hatching");
            this.button_ROLHch.UseVisualStyleBackColor = true;
            this.button_ROLHch.Click += new System.EventHandler(this.SetContourButtonColor_Click);
            // 
            // button_ROLPro
            // 
            this.button_ROLPro.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.button_ROLPro.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_ROLPro.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_ROLPro.Location = new System.Drawing.Point(65, 43);
            this.button_ROLPro.Name = "button_ROLPro";
            this.button_ROLPro.Size = new System.Drawing.Size(83, 23);
            this.button_ROLPro.TabIndex = 1;
            this.button_ROLPro.Text = "autocad color";
            this.toolTip1.SetToolTip(this.button_ROLPro, "Colour of ROL proposed contour");
            this.button_ROLPro.UseVisualStyleBackColor = true;
            this.button_ROLPro.Click += new System.EventHandler(this.SetContourButtonColor_Click);
            // 
            // button_ROLExt
            // 
            this.button_ROLExt.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.button_ROLExt.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_ROLExt.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_ROLExt.Location = new System.Drawing.Point(65, 14);
            this.button_ROLExt.Name = "button_ROLExt";
            this.button_ROLExt.Size = new System.Drawing.Size(83, 23);
            this.button_ROLExt.TabIndex = 0;
            this.button_ROLExt.Text = "autocad color";
            this.toolTip1.SetToolTip(this.button_ROLExt, "Colour of ROL existing contour");
            this.button_ROLExt.UseVisualStyleBackColor = true;
            this.button_ROLExt.Click += new System.EventHandler(this.SetContourButtonColor_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(11, 77);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(48, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Hatched";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(7, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(52, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Proposed";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(43, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Existing";
            // 
            // settingsTab
            // 
            this.settingsTab.Controls.Add(this.tab_Calculation);
            this.settingsTab.Controls.Add(this.tab_Register);
            this.settingsTab.Controls.Add(this.tab_Report);
            this.settingsTab.Controls.Add(this.tab_Colors);
            this.settingsTab.Controls.Add(this.tab_FileLocations);
            this.settingsTab.Dock = System.Windows.Forms.DockStyle.Fill;
            this.settingsTab.Location = new System.Drawing.Point(0, 0);
            this.settingsTab.Name = "settingsTab";
            this.settingsTab.SelectedIndex = 0;
            this.settingsTab.Size = new System.Drawing.Size(491, 744);
            this.settingsTab.TabIndex = 0;
            // 
            // tab_Register
            // 
            this.tab_Register.Location = new System.Drawing.Point(4, 22);
            this.tab_Register.Name = "tab_Register";
            this.tab_Register.Padding = new System.Windows.Forms.Padding(3);
            this.tab_Register.Size = new System.Drawing.Size(483, 718);
            this.tab_Register.TabIndex = 7;
            this.tab_Register.Text = "Register";
            this.tab_Register.UseVisualStyleBackColor = true;
            // 
            // tab_FileLocations
            // 
            this.tab_FileLocations.Controls.Add(this.groupBox_Messages);
            this.tab_FileLocations.Controls.Add(this.button_ResetFileLocations);
            this.tab_FileLocations.Controls.Add(this.button_ChangeFilePath);
            this.tab_FileLocations.Controls.Add(this.button_OpenFolder);
            this.tab_FileLocations.Controls.Add(this.button_EditFile);
            this.tab_FileLocations.Controls.Add(this.dataGridView_FileLocations);
            this.tab_FileLocations.Location = new System.Drawing.Point(4, 22);
            this.tab_FileLocations.Name = "tab_FileLocations";
            this.tab_FileLocations.Padding = new System.Windows.Forms.Padding(3);
            this.tab_FileLocations.Size = new System.Drawing.Size(483, 718);
            this.tab_FileLocations.TabIndex = 6;
            this.tab_FileLocations.Text = "File Locations";
            this.tab_FileLocations.UseVisualStyleBackColor = true;
            // 
            // groupBox_Messages
            // 
            this.groupBox_Messages.Controls.Add(this.dataGridView_Messages);
            this.groupBox_Messages.Location = new System.Drawing.Point(5, 352);
            this.groupBox_Messages.Margin = new System.Windows.Forms.Padding(2);
            this.groupBox_Messages.Name = "groupBox_Messages";
            this.groupBox_Messages.Padding = new System.Windows.Forms.Padding(2);
            this.groupBox_Messages.Size = new System.Drawing.Size(478, 195);
            this.groupBox_Messages.TabIndex = 5;
            this.groupBox_Messages.TabStop = false;
            this.groupBox_Messages.Text = "Messages";
            // 
            // dataGridView_Messages
            // 
            this.dataGridView_Messages.AllowUserToAddRows = false;
            this.dataGridView_Messages.AllowUserToDeleteRows = false;
            this.dataGridView_Messages.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView_Messages.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView_Messages.Location = new System.Drawing.Point(2, 15);
            this.dataGridView_Messages.MultiSelect = false;
            this.dataGridView_Messages.Name = "dataGridView_Messages";
            this.dataGridView_Messages.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView_Messages.Size = new System.Drawing.Size(474, 178);
            this.dataGridView_Messages.TabIndex = 6;
            // 
            // button_ResetFileLocations
            // 
            this.button_ResetFileLocations.Location = new System.Drawing.Point(335, 252);
            this.button_ResetFileLocations.Name = "button_ResetFileLocations";
            this.button_ResetFileLocations.Size = new System.Drawing.Size(104, 30);
            this.button_ResetFileLocations.TabIndex = 4;
            this.button_ResetFileLocations.Text = "Reset to Default";
            this.button_ResetFileLocations.UseVisualStyleBackColor = true;
            this.button_ResetFileLocations.Click += new System.EventHandler(this.button_ResetFileLocations_Click);
            // 
            // button_ChangeFilePath
            // 
            this.button_ChangeFilePath.Location = new System.Drawing.Point(210, 252);
            this.button_ChangeFilePath.Name = "button_ChangeFilePath";
            this.button_ChangeFilePath.Size = new System.Drawing.Size(110, 30);
            this.button_ChangeFilePath.TabIndex = 3;
            this.button_ChangeFilePath.Text = "Change Path";
            this.button_ChangeFilePath.UseVisualStyleBackColor = true;
            this.button_ChangeFilePath.Click += new System.EventHandler(this.button_ChangeFilePath_Click);
            // 
            // button_OpenFolder
            // 
            this.button_OpenFolder.Location = new System.Drawing.Point(85, 252);
            this.button_OpenFolder.Name = "button_OpenFolder";
            this.button_OpenFolder.Size = new System.Drawing.Size(110, 30);
            this.button_OpenFolder.TabIndex = 2;
            this.button_OpenFolder.Text = "Open Folder";
            this.button_OpenFolder.UseVisualStyleBackColor = true;
            this.button_OpenFolder.Click += new System.EventHandler(this.button_OpenFolder_Click);
            // 
            // button_EditFile
            // 
            this.button_EditFile.Location = new System.Drawing.Point(15, 252);
            this.button_EditFile.Name = "button_EditFile";
            this.button_EditFile.Size = new System.Drawing.Size(60, 30);
            this.button_EditFile.TabIndex = 1;
            this.button_EditFile.Text = "Edit File";
            this.button_EditFile.UseVisualStyleBackColor = true;
            this.button_EditFile.Click += new System.EventHandler(this.button_EditFile_Click);
            // 
            // dataGridView_FileLocations
            // 
            this.dataGridView_FileLocations.AllowUserToAddRows = false;
            this.dataGridView_FileLocations.AllowUserToDeleteRows = false;
            this.dataGridView_FileLocations.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView_FileLocations.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView_FileLocations.Location = new System.Drawing.Point(15, 15);
            this.dataGridView_FileLocations.MultiSelect = false;
            this.dataGridView_FileLocations.Name = "dataGridView_FileLocations";
            this.dataGridView_FileLocations.ReadOnly = true;
            this.dataGridView_FileLocations.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView_FileLocations.Size = new System.Drawing.Size(430, 218);
            this.dataGridView_FileLocations.TabIndex = 0;
            this.dataGridView_FileLocations.SelectionChanged += new System.EventHandler(this.dataGridView_FileLocations_SelectionChanged);
            // 
            // label21
            // 
            this.label21.Location = new System.Drawing.Point(6, 236);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(405, 62);
            this.label21.TabIndex = 111;
            this.label21.Text = "*Changes to environment settings do not require model reconversion unless   Radiance is selected.";
            // 
            // datetime_local
            // 
            this.datetime_local.Location = new System.Drawing.Point(0, 0);
            this.datetime_local.Name = "datetime_local";
            this.datetime_local.Size = new System.Drawing.Size(200, 20);
            this.datetime_local.TabIndex = 0;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(10, 171);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(51, 13);
            this.label9.TabIndex = 77;
            this.label9.Text = "Sky type:";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(200, 171);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(100, 13);
            this.label18.TabIndex = 80;
            this.label18.Text = "Ground Reflectivity:";
            // 
            // button_HeaderFontColor
            // 
            this.button_HeaderFontColor.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.button_HeaderFontColor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_HeaderFontColor.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_HeaderFontColor.Location = new System.Drawing.Point(115, 78);
            this.button_HeaderFontColor.Name = "button_HeaderFontColor";
            this.button_HeaderFontColor.Size = new System.Drawing.Size(83, 23);
            this.button_HeaderFontColor.TabIndex = 148;
            this.button_HeaderFontColor.Text = "autocad color";
            this.toolTip1.SetToolTip(this.button_HeaderFontColor, "Text colour of existing column on VSC, APSH, ROL, DD and Amenity report.");
            this.button_HeaderFontColor.UseVisualStyleBackColor = true;
            this.button_HeaderFontColor.Click += new System.EventHandler(this.SetContourButtonColor_Click);
            // 
            // label30
            // 
            this.label30.AutoSize = true;
            this.label30.Location = new System.Drawing.Point(6, 82);
            this.label30.Name = "label30";
            this.label30.Size = new System.Drawing.Size(98, 13);
            this.label30.TabIndex = 149;
            this.label30.Text = "Headers Font Color";
            // 
            // ApplicationSettingsCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.settingsTab);
            this.Name = "ApplicationSettingsCtrl";
            this.Size = new System.Drawing.Size(491, 744);
            this.Load += new System.EventHandler(this.SettingsFrm_Load);
            this.tab_Report.ResumeLayout(false);
            this.groupBox_Report.ResumeLayout(false);
            this.groupBox_Report.PerformLayout();
            this.groupBox_DefaultReportOptions.ResumeLayout(false);
            this.groupBox_DefaultReportOptions.PerformLayout();
            this.groupBox_ExcelFonts.ResumeLayout(false);
            this.groupBox_ExcelFonts.PerformLayout();
            this.groupBox_SortByAttributes.ResumeLayout(false);
            this.groupBox_SortByAttributes.PerformLayout();
            this.groupBox_ColumnVisibility.ResumeLayout(false);
            this.groupBox_ColumnVisibility.PerformLayout();
            this.groupBox_APSHReport.ResumeLayout(false);
            this.groupBox_APSHReport.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tab_Calculation.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox_TdrDelay.ResumeLayout(false);
            this.groupBox_TdrDelay.PerformLayout();
            this.groupBox_ConvertOptions.ResumeLayout(false);
            this.groupBox_ConvertOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.num_RaytracingIteration)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_IndirectBounces)).EndInit();
            this.panel_CalculationCheckboxs.ResumeLayout(false);
            this.panel_CalculationCheckboxs.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.tab_Colors.ResumeLayout(false);
            this.groupBox_RetainContourColors.ResumeLayout(false);
            this.groupBox_RetainContourColors.PerformLayout();
            this.groupBox_TextFormatOptions.ResumeLayout(false);
            this.groupBox_TextFormatOptions.PerformLayout();
            this.groupBox_LabelColors.ResumeLayout(false);
            this.groupBox_LabelColors.PerformLayout();
            this.groupBox_BriroliaImageOptions.ResumeLayout(false);
            this.groupBox_BriroliaImageOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.num_ImageTransparency)).EndInit();
            this.groupBox_DDColors.ResumeLayout(false);
            this.groupBox_DDColors.PerformLayout();
            this.groupBox_ROLColors.ResumeLayout(false);
            this.groupBox_ROLColors.PerformLayout();
            this.settingsTab.ResumeLayout(false);
            this.tab_FileLocations.ResumeLayout(false);
            this.groupBox_Messages.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_Messages)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_FileLocations)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Created with the components container, so Dispose releases it.
        /// </summary>
        private System.Windows.Forms.ImageList imageList2;
        private System.Windows.Forms.DataGridViewImageColumn dataGridViewImageColumn1;
        private System.Windows.Forms.TabPage tab_Report;
        private System.Windows.Forms.GroupBox groupBox_ColumnVisibility;
        private System.Windows.Forms.CheckBox checkBox_CalcRoomAPSH;
        /// <summary>
        /// Its items are ColumnInfo objects; unchecked items become ColumnNamesToHide in
        /// SaveColumnVisibilities.
        /// </summary>
        private System.Windows.Forms.CheckedListBox checkList_ColumnVisibility;
        private System.Windows.Forms.Label label17;
        /// <summary>
        /// Bound to ReportSettings.Instance.ReportProviders; SelectedItem is saved as
        /// CurrentReportProvider.
        /// </summary>
        private System.Windows.Forms.ComboBox comboBox_ReportProvider;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button button_BrowsImgHeader;
        /// <summary>
        /// Holds either the stored header image path or the default logo path, and is copied into
        /// HeaderImagePath on save.
        /// </summary>
        private System.Windows.Forms.TextBox txtImgHeaderPath;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label14;
        /// <summary>
        /// Reloaded from ReportSettings.Company on every report switch and saved in
        /// SaveReportSettings.
        /// </summary>
        private System.Windows.Forms.TextBox txtRptCompany;
        private System.Windows.Forms.Label label12;
        /// <summary>
        /// Its items are the CalculationInfo objects of the selected regulation; its index also
        /// feeds oldCmbSelIndx.
        /// </summary>
        private System.Windows.Forms.ComboBox comboBox_Reports;
        private System.Windows.Forms.TabPage tab_Calculation;
        private System.Windows.Forms.CheckBox checkBox_UpdateNotify;
        private System.Windows.Forms.GroupBox groupBox7;
        /// <summary>
        /// The tab and the colour groups below are protected so a subclass can rearrange or hide
        /// them.
        /// </summary>
        protected System.Windows.Forms.TabPage tab_Colors;
        protected System.Windows.Forms.GroupBox groupBox_LabelColors;
        private System.Windows.Forms.Button button_LabelAmnt;
        private System.Windows.Forms.Button button_LabelRoom;
        private System.Windows.Forms.Button button_LabelWin;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.Label label25;
        protected System.Windows.Forms.GroupBox groupBox_BriroliaImageOptions;
        /// <summary>
        /// Designer range 0 to 255, read and written as ConfigSection.Color.ImageTransparency.
        /// </summary>
        private System.Windows.Forms.NumericUpDown num_ImageTransparency;
        /// <summary>
        /// Editable combo whose text must stay in "width, height" form for Save to parse.
        /// </summary>
        private System.Windows.Forms.ComboBox comboBox_ImageResolution;
        private System.Windows.Forms.Label label15;
        protected System.Windows.Forms.GroupBox groupBox_DDColors;
        private System.Windows.Forms.Button button_DDHtch;
        private System.Windows.Forms.Button button_DDExt;
        private System.Windows.Forms.Button button_DDPro;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        protected System.Windows.Forms.GroupBox groupBox_ROLColors;
        private System.Windows.Forms.Button button_ROLHch;
        private System.Windows.Forms.Button button_ROLPro;
        /// <summary>
        /// Protected because its presence in VisibleControls decides whether Populate fills the
        /// colour buttons.
        /// </summary>
        protected System.Windows.Forms.Button button_ROLExt;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Tab order: Calculation, Register, Reports, Colours, File Locations, which is the order
        /// SetTabAsCurrent indexes.
        /// </summary>
        private System.Windows.Forms.TabControl settingsTab;
        protected System.Windows.Forms.CheckBox checkBox_FacadeText;
        private System.Windows.Forms.CheckBox checkBox_AutomaticSolids;
        private System.Windows.Forms.CheckBox checkBox_CreateBriroliaVscAdf;
        private System.Windows.Forms.CheckBox checkBox_AutomaticLabels;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.DateTimePicker datetime_local;
        private System.Windows.Forms.Label label51;
        /// <summary>
        /// The designer text "5" matches the fallback Save uses when the text cannot be parsed.
        /// </summary>
        private System.Windows.Forms.TextBox txt_skyDegStep;
        private System.Windows.Forms.Label label55;
        private System.Windows.Forms.CheckBox checkBox_ShadingRay;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.GroupBox groupBox5;
        protected System.Windows.Forms.GroupBox groupBox_TextFormatOptions;
        private System.Windows.Forms.Button button_TextFormatColor;
        private System.Windows.Forms.Button button_OpenFontDialog;
        /// <summary>
        /// Shared by the text-format, header font and data font buttons.
        /// </summary>
        private System.Windows.Forms.FontDialog fontDialog1;
        /// <summary>
        /// Used only for the text-format colour; the colour buttons pick through
        /// uiBase.SetButtonColorFromDialog.
        /// </summary>
        private System.Windows.Forms.ColorDialog colorDialog1;
        private System.Windows.Forms.Label label_TextFormatColor;
        protected System.Windows.Forms.GroupBox groupBox_RetainContourColors;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.Button button_RetainCntr;
        private System.Windows.Forms.Label label92;
        private System.Windows.Forms.Label label_textFormatFontName;
        protected System.Windows.Forms.CheckBox checkBox_Highplot;
        private System.Windows.Forms.CheckBox checkBox_AlwaysOnTop;
        private System.Windows.Forms.CheckBox checkBox_TaldetecWindowExclude;
        /// <summary>
        /// Protected panel whose children AdjustCalcPanelControls re-sorts and restacks once on
        /// load.
        /// </summary>
        protected System.Windows.Forms.Panel panel_CalculationCheckboxs;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.RadioButton rdbtn_SplitFlux;
        private System.Windows.Forms.RadioButton rdbtn_TALDETEC;
        private System.Windows.Forms.GroupBox groupBox_APSHReport;
        private System.Windows.Forms.TabPage tab_FileLocations;
        /// <summary>
        /// Read-only and single-select; column 0 holds the FileLocations key and column 1 the full
        /// path.
        /// </summary>
        private System.Windows.Forms.DataGridView dataGridView_FileLocations;
        private System.Windows.Forms.Button button_OpenFolder;
        private System.Windows.Forms.Button button_EditFile;
        private System.Windows.Forms.Button button_ChangeFilePath;
        private System.Windows.Forms.Button button_ResetFileLocations;
        private System.Windows.Forms.CheckBox checkBox_CreateBriroliaApsh;
        /// <summary>
        /// Lives in the calculation panel, so it is sorted and restacked along with the checkboxes.
        /// </summary>
        private System.Windows.Forms.Label label_TextWarning;
        private System.Windows.Forms.Label label11;
        /// <summary>
        /// Bound to renderingMethods; its selection controls whether the TDR group is visible.
        /// </summary>
        private System.Windows.Forms.ComboBox comboBox_RenderingMethod;
        private System.Windows.Forms.GroupBox groupBox_Messages;
        /// <summary>
        /// Bound to the DataTable built in BindMessageDisplaysToDGV; only the Display column is
        /// meant to change.
        /// </summary>
        private System.Windows.Forms.DataGridView dataGridView_Messages;
        private System.Windows.Forms.Button button_SetTdrDelay;
        private System.Windows.Forms.Label lbl_tdrSec;
        /// <summary>
        /// Shows the live TDR delay in seconds; button_SetTdrDelay_Click parses it as an int.
        /// </summary>
        private System.Windows.Forms.TextBox txt_tdr;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.CheckBox checkBox_RaytracingDefault;
        /// <summary>
        /// Designer maximum 1,000,000,000 and value 40000, the same value the defaults handler
        /// forces.
        /// </summary>
        private System.Windows.Forms.NumericUpDown num_RaytracingIteration;
        private System.Windows.Forms.Label label16;
        /// <summary>
        /// Designer maximum 10000 and value 10, the same value the defaults handler forces.
        /// </summary>
        private System.Windows.Forms.NumericUpDown num_IndirectBounces;
        protected System.Windows.Forms.CheckBox checkBox_TextureResults;
        protected System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.CheckBox checkBox_UseDefaultLW;
        private System.Windows.Forms.Label label_CustomLW;
        /// <summary>
        /// Hidden on this page, but its text is still what Save parses for CustomLW.
        /// </summary>
        private System.Windows.Forms.TextBox textBox_CustomLW;
        /// <summary>
        /// Bound to uiBase.SupportedReportRegulationInfos, showing RegulationName with Regulation
        /// as the value.
        /// </summary>
        private System.Windows.Forms.ComboBox comboBox_Regulation;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.GroupBox groupBox_Report;
        private System.Windows.Forms.CheckBox checkBox_MergeFloorNameRows;
        private System.Windows.Forms.CheckBox checkBox_AddGroupName;
        /// <summary>
        /// Its three radios encode SortByAttributeOrderIndex 0, 1 and 2.
        /// </summary>
        private System.Windows.Forms.GroupBox groupBox_SortByAttributes;
        private System.Windows.Forms.RadioButton radioButton_AfterFloor;
        private System.Windows.Forms.RadioButton radioButton_BeforeFloor;
        private System.Windows.Forms.RadioButton radioButton_NoAtttribute;
        private System.Windows.Forms.GroupBox groupBox_DefaultReportOptions;
        /// <summary>
        /// Empty in the designer; SettingsFrm_Load adds the hosted registration view at runtime.
        /// </summary>
        private System.Windows.Forms.TabPage tab_Register;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.TextBox txt_meshOffset;
        private System.Windows.Forms.CheckBox checkBox_ExportPDF;
        protected System.Windows.Forms.CheckBox checkBox_ExportReport;
        private System.Windows.Forms.CheckBox checkBox_ConvertToGpu;
        private System.Windows.Forms.CheckBox checkBox_ConvertToRadiance;
        private System.Windows.Forms.GroupBox groupBox_ConvertOptions;
        private System.Windows.Forms.GroupBox groupBox_TdrDelay;
        private System.Windows.Forms.Label label22;
        /// <summary>
        /// Its caption, not its Checked state, decides what a user click does to the columns.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBox_SelectAllCol;
        private System.Windows.Forms.Label label82;
        /// <summary>
        /// The designer default is "6", and SaveReportSettings needs an integer here.
        /// </summary>
        private System.Windows.Forms.TextBox txt_decimalPlaces;
        private System.Windows.Forms.Label label26;
        /// <summary>
        /// DropDownList with Excel at index 0 and CSV at index 1, which maps to CsvReport.
        /// </summary>
        private System.Windows.Forms.ComboBox comboBox_ReportType;
        protected System.Windows.Forms.Button button_ProposedColour;
        private System.Windows.Forms.Label label29;
        protected System.Windows.Forms.Button button_ExistingColour;
        private System.Windows.Forms.Label label27;
        protected System.Windows.Forms.CheckBox checkBox_UpdatePreview;
        protected System.Windows.Forms.CheckBox checkBox_DisplayRoomPointResultTexts;
        protected System.Windows.Forms.CheckBox checkBox_ResultInDuplicateView;
        protected System.Windows.Forms.CheckBox checkBox_ClimateResultAsImage;
        private System.Windows.Forms.GroupBox groupBox_ExcelFonts;
        /// <summary>
        /// Protected; its colour is saved as HeaderFillColorArgb.
        /// </summary>
        protected System.Windows.Forms.Button button_HeaderFillColor;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.Label label_DataFont;
        /// <summary>
        /// Its caption is the stored data font name.
        /// </summary>
        private System.Windows.Forms.Button button_DataFont;
        private System.Windows.Forms.Label label_HeaderFont;
        /// <summary>
        /// Its caption is the stored header font name.
        /// </summary>
        private System.Windows.Forms.Button button_HeaderFont;
        /// <summary>
        /// Protected; its colour is saved as HeaderFontColorArgb.
        /// </summary>
        protected System.Windows.Forms.Button button_HeaderFontColor;
        private System.Windows.Forms.Label label30;
    }
}
