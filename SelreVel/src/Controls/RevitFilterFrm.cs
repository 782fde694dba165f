/*
 * Lets the user pick which stored calculation results are visible in the active Revit view, on
 * three tabs: analysis, facade and solid. Each tab's calculation-type buttons are built at load
 * from a fixed or supported list. Their change handlers pass a show method to
 * RevitContextHandler.Raise. Each show method first hides what the view showed before, using a
 * per-view record in viewFilterData, then builds a dictionary from layer or family name to
 * visibility and hands it to EntityBll.ShowSelectedResults. The image texture check box, kept in
 * settings, chooses image layers or Revit families for analysis and facade results and also picks
 * the view display style, while solids are always image layers. SetResultFilter writes the record
 * after each show, and the next HideResults call reads it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BridaNex;
using static BridaNex.Helper;
using static SelreVel.UIBase.RevitUI;
using ZENVELOR;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;

namespace SelreVel.Controls
{
    using Document = Autodesk.Revit.DB.Document;

    /// <summary>
    /// A Form whose constructor only stores its arguments. The calc type buttons are added in the
    /// Load handler, so the three button maps stay empty until the form has loaded.
    /// </summary>
    internal class RevitFilterFrm : Form
    {
        private SolidBll solidBll = new SolidBll();
        private FacadeBll facadeBll = new FacadeBll();
        /// <summary>
        /// Created on first use in GetResultAnalysisTextName and reused afterwards.
        /// </summary>
        private TextBll txtBll;

        private ZENVELOR.UIBase.ZENVELORBase _uiBase;
        /// <summary>
        /// Display style applied after image texture results are shown, except for IESNA_DGI. The
        /// Revit-family mode and IESNA_DGI use "ShadingWithEdges".
        /// </summary>
        private string _imageDisplayStyleName;
        private Document _document;
        private System.ComponentModel.IContainer components;
        private GroupBox groupBox_AnalysisGroups;
        private System.Windows.Forms.RadioButton radioButton_AnalysisLoss;
        private System.Windows.Forms.RadioButton radioButton_AnalysisProposed;
        private System.Windows.Forms.RadioButton radioButton_AnalysisExisting;
        private System.Windows.Forms.GroupBox groupBox_AnalysisCalcTypes;
        private System.Windows.Forms.CheckBox checkBox_ImageTextureResults;
        /// <summary>
        /// Maps each calc type to its toggle button on one tab. AddCalcTypeRadioButtons fills it,
        /// the show methods read the checked key from it, and the HidePrev methods uncheck every
        /// button in it.
        /// </summary>
        private Dictionary<CalculationType, System.Windows.Forms.RadioButton> analysisCalcTypeRadioButtons = new Dictionary<CalculationType, System.Windows.Forms.RadioButton>();
        private Dictionary<CalculationType, System.Windows.Forms.RadioButton> solidCalcTypeRadioButtons = new Dictionary<CalculationType, System.Windows.Forms.RadioButton>();
        private Dictionary<CalculationType, System.Windows.Forms.RadioButton> facadeCalcTypeRadioButtons = new Dictionary<CalculationType, System.Windows.Forms.RadioButton>();
        private System.Windows.Forms.TabControl tabResultType;
        private System.Windows.Forms.TabPage tabPage_Analysis;
        private System.Windows.Forms.TabPage tabPage_Facade;
        private System.Windows.Forms.TabPage tabPage_Solid;
        private System.Windows.Forms.GroupBox groupBox_FacadeGroups;
        private System.Windows.Forms.RadioButton radioButton_FacadeLoss;
        private System.Windows.Forms.RadioButton radioButton_FacadeProposed;
        private System.Windows.Forms.RadioButton radioButton_FacadeExisting;
        private System.Windows.Forms.GroupBox groupBox_FacadeCalcTypes;
        private System.Windows.Forms.GroupBox groupBox_SolidCalcTypes;
        /// <summary>
        /// Keyed by the active view's name. Holds the last result type, calc type and image mode
        /// shown there; SetResultFilter writes it and HideResults reads it to know what to turn
        /// off. It lives only in memory for the life of this form.
        /// </summary>
        private Dictionary<string, ResultFilter> viewFilterData = new Dictionary<string, ResultFilter>();

        /// <summary>
        /// The document is used only to read the active view's name.
        /// </summary>
        public RevitFilterFrm(ZENVELOR.UIBase.ZENVELORBase uiBase, string imageDisplayStyleName, Document document)
        {
            InitializeComponent();
            _uiBase = uiBase;
            _imageDisplayStyleName = imageDisplayStyleName;
            _document = document;
        }

        /// <summary>
        /// The check box is set before the buttons are built, so the settings value and the box
        /// agree and its change handler finds nothing to save. The three populate calls must run
        /// before any show call, since the show methods read the button maps.
        /// </summary>
        private void RevitFilterFrm_Load(object sender, EventArgs e)
        {
            checkBox_ImageTextureResults.Checked = Settings.Instance.ConfigSection.Calculation.ResultAsTextureImage;
            FormHelper.LoadDialogueLocation(this, FormType.FilterResult);
            PopulateAnalysisCalcTypes();
            PopulateFacadeCalcTypes();
            PopulateSolidCalcTypes();
        }

        private void RevitFilterFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Saves the position under the same FormType that the Load handler restores from.
            FormHelper.SaveDialogueLocation(this, FormType.FilterResult);
        }

        private void PopulateAnalysisCalcTypes()
        {
            // A HashSet keeps the types unique, which AddCalcTypeRadioButtons needs, since it adds
            // each one as a dictionary key and Add throws on a duplicate. Button order follows the
            // set's enumeration order.
            var tmpList = new HashSet<CalculationType>
                              {
                                  CalculationType.VIEW_FACTOR, 
                                  CalculationType.GLARE_VIEW_FACTOR, 
                                  CalculationType.GLARE_ILLUMINANCE_PERM, 
                                  CalculationType.GLARE_ILLUMINANCE_TRANS, 
                                  CalculationType.DAYLIGHT_AV, 
                                  CalculationType.ILLUMINANCE, 
                                  CalculationType.DAYLIGHT_GLARE_PROBABILITY,
                                  CalculationType.IESNA_DGI, 
                                  CalculationType.PERMANENT_POSITION, 
                                  CalculationType.TRANSIENT_POSITION
                              };

            AddCalcTypeRadioButtons(groupBox_AnalysisCalcTypes, tmpList.ToList(), analysisCalcTypeRadioButtons);
            // Every button gets the handler. The handler returns for the button being unchecked,
            // so switching between two types raises the show once.
            foreach (var radioButton in analysisCalcTypeRadioButtons)
            {
                radioButton.Value.CheckedChanged += analysisCalcType_CheckedChanged;
            }
            
            // Tags carry the RenderingGroup that ShowAnalysisResults casts back from the checked
            // group button.
            radioButton_AnalysisExisting.Tag = RenderingGroup.EXISTING;
            radioButton_AnalysisProposed.Tag = RenderingGroup.PROPOSED;
            radioButton_AnalysisLoss.Tag = RenderingGroup.LOSS;
            
            // A change of group also re-shows results with the current calc type.
            radioButton_AnalysisExisting.CheckedChanged += analysisCalcType_CheckedChanged;
            radioButton_AnalysisProposed.CheckedChanged += analysisCalcType_CheckedChanged;
            radioButton_AnalysisLoss.CheckedChanged += analysisCalcType_CheckedChanged;
        }

        private void PopulateFacadeCalcTypes()
        {
            // Copied into a HashSet for the same uniqueness reason as the analysis list; the
            // supported types come from FacadeBll.
            var tmpList = new HashSet<CalculationType>(facadeBll.SupportedFacadeCalcTypes);
            AddCalcTypeRadioButtons(groupBox_FacadeCalcTypes, tmpList.ToList(), facadeCalcTypeRadioButtons);
            foreach (var radioButton in facadeCalcTypeRadioButtons)
            {
                radioButton.Value.CheckedChanged += facadeCalcType_CheckedChanged;
            }

            radioButton_FacadeExisting.Tag = RenderingGroup.EXISTING;
            radioButton_FacadeProposed.Tag = RenderingGroup.PROPOSED;
            radioButton_FacadeLoss.Tag = RenderingGroup.LOSS;

            // The facade group buttons get their handler only here, so a group change re-shows
            // facade results.
            radioButton_FacadeExisting.CheckedChanged += facadeCalcType_CheckedChanged;
            radioButton_FacadeProposed.CheckedChanged += facadeCalcType_CheckedChanged;
            radioButton_FacadeLoss.CheckedChanged += facadeCalcType_CheckedChanged;
        }

        private void PopulateSolidCalcTypes()
        {
            // Solids have no group buttons; only the calc type selects what is shown.
            var tmpList = new HashSet<CalculationType>(solidBll.SupportedWinSolidCalcTypes);
            AddCalcTypeRadioButtons(groupBox_SolidCalcTypes, tmpList.ToList(), solidCalcTypeRadioButtons);
            foreach (var radioButton in solidCalcTypeRadioButtons)
            {
                radioButton.Value.CheckedChanged += solidCalcType_CheckedChanged;
            }
        }

        /// <summary>
        /// Creates one toggle-style radio button per calc type inside the given group box and
        /// records it in the map. Buttons in the same box uncheck each other, so one calc type per
        /// tab is selected at a time. Point takes x then y, so nextTop is the horizontal position
        /// and nextLeft the vertical one.
        /// </summary>
        private void AddCalcTypeRadioButtons(
            GroupBox calcTypeGroupBox, 
            List<CalculationType> calcTypes, 
            Dictionary<CalculationType, System.Windows.Forms.RadioButton> radioButtons)
        {
            int nextTop = 10;
            int nextLeft = 30;
            int i = 1;
            // Buttons per column: 10, unless the list has 22 or more types, then half the count
            // rounded up. Example: 10 types give 10, one column; 24 types give 24/2 = 12 > 10, so
            // (24 + 1) / 2 = 12 per column; 21 types give 21/2 = 10, not above 10, so 10.
            int maxRowCount = calcTypes.Count / 2 > 10 ? ((calcTypes.Count + 2 - 1) / 2) : 10;

            foreach (var calcType in calcTypes)
            {
                var radioButton = new System.Windows.Forms.RadioButton();
                radioButton.Tag = calcType;
                radioButton.Text = calcType.ToString();
                radioButton.AutoSize = false;
                radioButton.Height = 23;
                radioButton.Width = 115;
                radioButton.TextAlign = ContentAlignment.MiddleCenter;
                radioButton.UseVisualStyleBackColor = true;
                radioButton.Appearance = Appearance.Button;
                radioButton.Location = new Point(nextTop, nextLeft);
                // Each button steps down 23 + 5 = 28 pixels: 30, 58, 86 and so on.
                nextLeft += radioButton.Height + 5;
                radioButtons.Add(calcType, radioButton);
                calcTypeGroupBox.Controls.Add(radioButton);

                // i is compared before it increments, so the move to a second column at x 80, y 20
                // happens right after the maxRowCount-th button. It happens only once, so every
                // later button stays in that second column.
                if (i++.Equals(maxRowCount))
                {
                    nextTop = 80;
                    nextLeft = 20;
                }
            }
        }

        /// <summary>
        /// Ignores the button being unchecked, so only the newly checked one triggers a refresh. A
        /// sender that is not a RadioButton still raises the refresh here, unlike in the analysis
        /// handler.
        /// </summary>
        private void facadeCalcType_CheckedChanged(object sender, EventArgs e)
        {
            var radioButton = sender as System.Windows.Forms.RadioButton;
            if (radioButton != null && !radioButton.Checked)
            {
                return;
            }

            RevitContextHandler.Raise(ShowFacadeResults, true);
        }

        private void solidCalcType_CheckedChanged(object sender, EventArgs e)
        {
            var radioButton = sender as System.Windows.Forms.RadioButton;
            if (radioButton != null && !radioButton.Checked)
            {
                return;
            }

            RevitContextHandler.Raise(ShowSelectedSolidResults, true);
        }

        /// <summary>
        /// Returns for a sender that is not a RadioButton or is being unchecked. Both the calc type
        /// buttons and the group buttons lead here.
        /// </summary>
        private void analysisCalcType_CheckedChanged(object sender, EventArgs e)
        {
            var radioButton = sender as System.Windows.Forms.RadioButton;
            if ((radioButton == null) || !radioButton.Checked)
            {
                return;
            }

            RevitContextHandler.Raise(ShowAnalysisResults, true);
        }

        /// <summary>
        /// Reads the checked calc type and group, hides what the view showed before, shows the
        /// chosen analysis results in the current mode, then sets the display style.
        /// </summary>
        private void ShowAnalysisResults()
        
        {
            // With no button checked, FirstOrDefault yields the default key. An Undefined key is
            // replaced by TRANSIENT_POSITION, which is not in the image result list, so in image
            // mode every analysis layer ends up hidden.
            var calcTypeToShow = analysisCalcTypeRadioButtons.
                FirstOrDefault(kvp => kvp.Value.Checked).Key;
            if (calcTypeToShow == CalculationType.Undefined)
            {
                calcTypeToShow = CalculationType.TRANSIENT_POSITION;
            }

            // Turns off what this view showed last, per its record in viewFilterData, before the
            // new state is written.
            HideResults(ResultFilter.ResultFilterType.Analysis);
            
            var tmpRadioGroup = groupBox_AnalysisGroups.Controls.OfType<System.Windows.Forms.RadioButton>().FirstOrDefault(r =>r.Checked);
            // With no group button checked, ALL is used. The show loops only visit EXISTING,
            // PROPOSED and LOSS, so ALL matches nothing and every entry is set off.
            var groupToShow = tmpRadioGroup == null ? RenderingGroup.ALL : (RenderingGroup)tmpRadioGroup.Tag;

            _uiBase.EntityBll.DisplayMessage(string.Format("Please Wait... Showing {0} Analysis Results for {1}", groupToShow, calcTypeToShow));
            if (checkBox_ImageTextureResults.Checked)
            {
                ShowSelectedAnalysisImageResults(calcTypeToShow, groupToShow);
            }
            else
            {
                ShowSelectedAnalysisRevitResults(calcTypeToShow, groupToShow);
            }

            // Image textures need the configured image display style. IESNA_DGI, like Revit-family
            // results, uses "ShadingWithEdges".
            var rendererStyle = checkBox_ImageTextureResults.Checked && calcTypeToShow != CalculationType.IESNA_DGI ? _imageDisplayStyleName : "ShadingWithEdges";
            try
            {
                _uiBase.EntityBll.ChangeViewDisplayStyle(rendererStyle);
                _uiBase.EntityBll.DisplayMessage("");
            }
            catch (Exception)
            {
                _uiBase.EntityBll.DisplayMessage("Please change the Display Style on the View Template manually to " + rendererStyle);
            }
        }

        /// <summary>
        /// Builds on/off states for every analysis image layer and its matching text layer from the
        /// room and amenity templates. Each template is filled with the calc type and group.
        /// Example: a template "R_{0}_{1}" with VIEW_FACTOR and PROPOSED gives
        /// "R_VIEW_FACTOR_PROPOSED" and the text layer "R_VIEW_FACTOR_PROPOSED_Text".
        /// </summary>
        private void ShowSelectedAnalysisImageResults(
            CalculationType calcTypeToShow,  
            RenderingGroup groupToShow)
        {
            var dicLayerState = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
            var dicTextState = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
            // The calc types that have image layers. TRANSIENT_POSITION is absent, so asking for
            // it turns every layer here off.
            var imageResults = new List<CalculationType> 
            {
                CalculationType.VIEW_FACTOR,
                CalculationType.GLARE_VIEW_FACTOR,
                CalculationType.GLARE_ILLUMINANCE_PERM,
                CalculationType.GLARE_ILLUMINANCE_TRANS,
                CalculationType.DAYLIGHT_AV,
                CalculationType.ILLUMINANCE,
                CalculationType.DAYLIGHT_GLARE_PROBABILITY,
                CalculationType.IESNA_DGI,
                CalculationType.PERMANENT_POSITION
               };

            var groups = new List<RenderingGroup> { RenderingGroup.EXISTING, RenderingGroup.PROPOSED, RenderingGroup.LOSS };
            var templateLayerName = GetTemplateLayerName();
            // With no rooms or amenities, nothing is sent and no record is written, so the view
            // keeps its previous record.
            if (templateLayerName.HasNoElement())
            {
                return;
            }

            foreach (var calcType in imageResults)
            {
                foreach (var group in groups)
                {
                    foreach (var layerName in templateLayerName)
                    {
                        // EXISTING and LOSS entries are built only for VIEW_FACTOR,
                        // GLARE_VIEW_FACTOR and PERMANENT_POSITION; the other six types get
                        // PROPOSED entries only. With one template that gives 9 + 3 + 3 = 15
                        // entries.
                        if (group != RenderingGroup.PROPOSED && calcType != CalculationType.VIEW_FACTOR && calcType != CalculationType.GLARE_VIEW_FACTOR && calcType != CalculationType.PERMANENT_POSITION) {
                            continue;
                        }

                        var tmpLayerName = string.Format(layerName, calcType, group);
                        // An entry is on only for the chosen group and calc type. Undefined would
                        // turn on every type of that group.
                        var shouldShow = group == groupToShow && (calcTypeToShow == CalculationType.Undefined || calcTypeToShow == calcType);
                        // Add throws on a name that repeats, compared case-insensitively, so the
                        // filled templates must all differ.
                        dicLayerState.Add(tmpLayerName, shouldShow);
                        dicTextState.Add(tmpLayerName + "_Text", shouldShow);
                    }
                }
            }

            // Recorded as image mode so that the next HideResults turns these layers off.
            SetResultFilter(ResultFilter.ResultFilterType.Analysis, calcTypeToShow, true);
            _uiBase.EntityBll.ShowSelectedResults(ResultType.Image, dicLayerState);
            _uiBase.EntityBll.ShowSelectedResults(ResultType.Text, dicTextState);
        }

        /// <summary>
        /// Sets visibility for Revit result families named "&lt;calc&gt;_&lt;group&gt;", for
        /// example "VIEW_FACTOR_PROPOSED". It also sets their text layers from
        /// GetResultAnalysisTextName, over the calc types the CPU task supports.
        /// </summary>
        private void ShowSelectedAnalysisRevitResults(
            CalculationType calcTypeToShow,
            RenderingGroup groupToShow)
        {
            var dicLayerState = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
            var dicFamilyState = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

            var calcTypesToDisplRevitResults = _uiBase.SupportedCPUTaskCalcTypes;
            // When DaylightFactor is present, MULTIPOINT_DAYLIGHT_FACTOR joins the list so that
            // its families are switched as well.
            if (calcTypesToDisplRevitResults.Contains(CalculationType.DaylightFactor))
            {
                calcTypesToDisplRevitResults.Add(CalculationType.MULTIPOINT_DAYLIGHT_FACTOR);
            }

            var groups = new List<RenderingGroup> { RenderingGroup.EXISTING, RenderingGroup.PROPOSED, RenderingGroup.LOSS };
            bool shouldShow;
            foreach (var calcType in calcTypesToDisplRevitResults)
            {
                foreach (var group in groups)
                {
                    var familyName = string.Format("{0}_{1}", calcType, group);
                    var textName = GetResultAnalysisTextName(calcType, group);
                    shouldShow = false;
                    var shouldShowText = false;

                    //check if group and calctype to show make sense
                    if (group == groupToShow)
                    {
                        if (calcTypeToShow == CalculationType.Undefined || calcTypeToShow == calcType)
                        {
                            shouldShow = true;
                            shouldShowText = true;
                        }
                    }

                    dicFamilyState.Add(familyName, shouldShow);

                    //we could have exception at save result time and the text name will be empty
                    if (!string.IsNullOrWhiteSpace(textName))
                    {
                        dicLayerState.Add(textName, shouldShowText);
                    }
                }
            }

            // Recorded as Revit mode (false); HideResults later compares this with the check box.
            SetResultFilter(ResultFilter.ResultFilterType.Analysis, calcTypeToShow, false);
            _uiBase.EntityBll.ShowSelectedResults(ResultType.Revit, dicFamilyState);
            _uiBase.EntityBll.ShowSelectedResults(ResultType.Text, dicLayerState);
        }

        /// <summary>
        /// Solid results have no group and no Revit-family mode, so only the checked calc type is
        /// passed on.
        /// </summary>
        private void ShowSelectedSolidResults()
        {
            HideResults(ResultFilter.ResultFilterType.Solid);
            var calcTypeToShow = solidCalcTypeRadioButtons.
                FirstOrDefault(kvp => kvp.Value.Checked).Key;
            ShowSolidResults(calcTypeToShow);
        }

        /// <summary>
        /// Each supported solid calc type has two image layers: its name and its name with "_hz",
        /// for example "VIEW_FACTOR" and "VIEW_FACTOR_hz". Only the chosen type's pair is turned
        /// on. TRANSIENT_POSITION turns all pairs off unless it is itself a supported solid type.
        /// </summary>
        private void ShowSolidResults(CalculationType calcTypeToShow)
        {
            if (calcTypeToShow == CalculationType.Undefined)
            {
                calcTypeToShow = CalculationType.TRANSIENT_POSITION;
            }
            _uiBase.EntityBll.DisplayMessage(string.Format("Please Wait... Showing Solid Results for {0}", calcTypeToShow));

            var dicLayerState = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
            bool shouldShow;
            foreach (var calcType in solidBll.SupportedWinSolidCalcTypes)
            {
                shouldShow = calcTypeToShow == CalculationType.Undefined || calcTypeToShow == calcType;
                dicLayerState.Add(calcType.ToString(), shouldShow);
                dicLayerState.Add(string.Format("{0}_hz", calcType), shouldShow);
            }

            // Always recorded as image mode, so HideResults never compares the check box for
            // solids.
            SetResultFilter(ResultFilter.ResultFilterType.Solid, calcTypeToShow, true);
            _uiBase.EntityBll.ShowSelectedResults(ResultType.Image, dicLayerState);
            _uiBase.EntityBll.DisplayMessage("");
        }

        /// <summary>
        /// Follows the same steps as ShowAnalysisResults, using the facade tab's buttons and the
        /// facade layer or family names.
        /// </summary>
        private void ShowFacadeResults()
        {
            var calcTypeToShow = facadeCalcTypeRadioButtons.
               FirstOrDefault(kvp => kvp.Value.Checked).Key;
            if (calcTypeToShow == CalculationType.Undefined)
            {
                calcTypeToShow = CalculationType.TRANSIENT_POSITION;
            }

            HideResults(ResultFilter.ResultFilterType.Facade);
            
            var tmpRadioGroup = groupBox_FacadeGroups.Controls.OfType<System.Windows.Forms.RadioButton>().FirstOrDefault(r => r.Checked);
            var groupToShow = tmpRadioGroup == null ? RenderingGroup.ALL : (RenderingGroup)tmpRadioGroup.Tag;

            _uiBase.EntityBll.DisplayMessage(string.Format("Please Wait... Showing {0} Facade Results for {1}", groupToShow, calcTypeToShow));
            if (checkBox_ImageTextureResults.Checked)
            {
                ShowSelectedFacadeImageResults(calcTypeToShow, groupToShow);
            }
            else
            {
                ShowSelectedFacadeRevitResults(calcTypeToShow, groupToShow);
            }

            var rendererStyle = checkBox_ImageTextureResults.Checked && calcTypeToShow != CalculationType.IESNA_DGI ? _imageDisplayStyleName : "ShadingWithEdges";
            try
            {
                _uiBase.EntityBll.ChangeViewDisplayStyle(rendererStyle);
                _uiBase.EntityBll.DisplayMessage("");
            }
            catch (Exception)
            {
                _uiBase.EntityBll.DisplayMessage("Please change the Display Style on the View Template manually to " + rendererStyle);
            }
        }

        /// <summary>
        /// Layer templates come from the facade mesh files. Each .MSH file in the Facades subfolder
        /// of the document mesh folder, and each mesh in it, gives one template. If the folder or
        /// the files are missing, it returns before writing a record.
        /// </summary>
        private void ShowSelectedFacadeImageResults(
            CalculationType calcTypeToShow, 
            RenderingGroup groupToShow)
        {
            var dicLayerState = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
            var facadeCalcTypesToShow = new List<CalculationType>(facadeBll.SupportedFacadeCalcTypes);
            var groups = new List<RenderingGroup> { RenderingGroup.EXISTING, RenderingGroup.PROPOSED, RenderingGroup.LOSS };
            var meshFolder = Path.Combine(_uiBase.EntityBll.DocumentMeshFolder, "Facades");
            if (!Directory.Exists(meshFolder))
            {
                return;
            }

            var meshFiles = Directory.GetFiles(meshFolder, "*.MSH");
            var templateLayerName = new List<string>();
            if (meshFiles == null || meshFiles.Length == 0)
            {
                return;
            }

            templateLayerName = GetFacadeTemplateLayerName(meshFiles);
            // Unlike analysis images, every supported facade type is written for all three groups.
            foreach (var calcType in facadeCalcTypesToShow)
            {
                foreach (var group in groups)
                {
                    foreach (var layerName in templateLayerName)
                    {
                        var tmpLayerString = string.Format(layerName, calcType, group);
                        var shouldShow = group == groupToShow && (calcTypeToShow == CalculationType.Undefined || calcTypeToShow == calcType);

                        dicLayerState.Add(tmpLayerString, shouldShow);
                    }
                }
            }

            SetResultFilter(ResultFilter.ResultFilterType.Facade, calcTypeToShow, true);
            _uiBase.EntityBll.ShowSelectedResults(ResultType.Image, dicLayerState);
            _uiBase.EntityBll.DisplayMessage("");
        }

        /// <summary>
        /// Family names here begin with an underscore, for example "_VIEW_FACTOR_LOSS"; only the
        /// chosen group and type are set on.
        /// </summary>
        private void ShowSelectedFacadeRevitResults(
            CalculationType calcTypeToShow,
            RenderingGroup groupToShow)
        {
            var dicLayerState = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
            var facadeCalcTypesToShow = new List<CalculationType>(facadeBll.SupportedFacadeCalcTypes);

            var groups = new List<RenderingGroup> { RenderingGroup.EXISTING, RenderingGroup.PROPOSED, RenderingGroup.LOSS };
            bool shouldShow;
            foreach (var calcType in facadeCalcTypesToShow)
            {
                foreach (var group in groups)
                {
                    shouldShow = false;
                    var familyName = string.Format("_{0}_{1}", calcType, group);
                    //check if group and calctype to show make sense
                    if (group == groupToShow)
                    {
                        if (calcTypeToShow == CalculationType.Undefined || calcTypeToShow == calcType)
                        {
                            shouldShow = true;
                        }
                    }

                    dicLayerState.Add(familyName, shouldShow);
                }
            }

            SetResultFilter(ResultFilter.ResultFilterType.Facade, calcTypeToShow, false);
            _uiBase.EntityBll.ShowSelectedResults(ResultType.Revit, dicLayerState);
            _uiBase.EntityBll.DisplayMessage("");
        }

        private string GetResultAnalysisTextName(CalculationType calcType, RenderingGroup group)
        {
            // TextBll is made on the first call and reused.
            if (txtBll == null) txtBll = new TextBll();
            if (txtBll.SupportedResultTextCalcTypes.Contains(calcType))
            {
                // Text layers exist for PROPOSED for any supported type. For EXISTING they exist
                // only for VIEW_FACTOR and GLARE_VIEW_FACTOR, and never for LOSS. Example:
                // "SELLARIO_VIEW_FACTOR_EXISTING_Text".
                if (group == RenderingGroup.PROPOSED || (group == RenderingGroup.EXISTING && (
                calcType == CalculationType.VIEW_FACTOR ||
                calcType == CalculationType.GLARE_VIEW_FACTOR)))
                {
                    return string.Format("SELLARIO_{0}_{1}_Text", calcType, group);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Saves the choice only when it differs from settings, so the assignment at load writes
        /// nothing. It does not refresh results. The next show compares the view record's mode with
        /// the box and hides everything if they differ.
        /// </summary>
        private void checkBox_ImageTextureResults_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox_ImageTextureResults.Checked != Settings.Instance.ConfigSection.Calculation.ResultAsTextureImage)
            {
                Settings.Instance.ConfigSection.Calculation.ResultAsTextureImage = checkBox_ImageTextureResults.Checked;
                Settings.Update();
            }
        }

        /// <summary>
        /// Runs every show step with TRANSIENT_POSITION and group ALL. The group loops never
        /// include ALL, so every analysis and facade entry, image and Revit, is set off; solids go
        /// off unless TRANSIENT_POSITION is a supported solid type. Each step also writes the view
        /// record, and the caller's show step then overwrites it.
        /// </summary>
        private void HideAllResults()
        {
            ShowSelectedAnalysisImageResults(CalculationType.TRANSIENT_POSITION, RenderingGroup.ALL);
            ShowSelectedAnalysisRevitResults(CalculationType.TRANSIENT_POSITION, RenderingGroup.ALL);
            ShowSolidResults(CalculationType.TRANSIENT_POSITION);
            ShowSelectedFacadeImageResults(CalculationType.TRANSIENT_POSITION, RenderingGroup.ALL);
            ShowSelectedFacadeRevitResults(CalculationType.TRANSIENT_POSITION, RenderingGroup.ALL);
        }

        /// <summary>
        /// Decides what to turn off before a show step. It hides everything when the view has no
        /// record or the record is None, and handles a repeat of the same type as described below.
        /// Otherwise it turns off only the previous type's chosen calc type through the matching
        /// HidePrev method.
        /// </summary>
        private void HideResults(ResultFilter.ResultFilterType currentFilterType)
        {
            var viewName = GetActiveViewName();
            ResultFilter lastViewFilter;
            if (!viewFilterData.TryGetValue(viewName, out lastViewFilter))
            {
                HideAllResults();
                return;
            }

            if (lastViewFilter.LastShownFilter == ResultFilter.ResultFilterType.None)
            {
                HideAllResults();
                return;
            }

            // Same result type as before: the show step that follows writes every entry of that type. Only the
            // other mode's image or analysis results (not for solids), switched since, are hidden first, as for a
            // view with no record: the HidePrev methods would untick the calc type just chosen.
            if (lastViewFilter.LastShownFilter == currentFilterType)
            {
                if (currentFilterType != ResultFilter.ResultFilterType.Solid && lastViewFilter.HasImageTexture != checkBox_ImageTextureResults.Checked)
                    HideAllResults();
                return;
            }

            // Example: analysis VIEW_FACTOR was last shown in this view and the user picks a
            // facade type. HidePrevAnalysisResults unchecks the analysis buttons and turns off the
            // VIEW_FACTOR entries.
            switch(lastViewFilter.LastShownFilter)
            {
                case ResultFilter.ResultFilterType.Analysis: HidePrevAnalysisResults(lastViewFilter.HasImageTexture, lastViewFilter.LastSelectedCalc); break;
                case ResultFilter.ResultFilterType.Solid: HidePrevSolidResults(lastViewFilter.LastSelectedCalc); break;
                case ResultFilter.ResultFilterType.Facade: HidePrevFacadeResults(lastViewFilter.HasImageTexture, lastViewFilter.LastSelectedCalc); break;
                case ResultFilter.ResultFilterType.None: HideAllResults(); break;
                default: break;
            }
        }

        /// <summary>
        /// Unchecks every analysis button; this fires their handler, but it returns for unchecked
        /// buttons. It then turns off only the last calc type's entries, built as in the show step
        /// of the mode they were shown in. Any exception is swallowed, so a failed hide does not
        /// stop the show that follows.
        /// </summary>
        private void HidePrevAnalysisResults(bool hasImageTexture, CalculationType lastCalc)
        {
            try
            {
                //I will deselect everything to make sure that the next time user starts with a fresh list.
                
                var dicLayerState = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
                var dicTextState = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
                var groups = new List<RenderingGroup> { RenderingGroup.EXISTING, RenderingGroup.PROPOSED, RenderingGroup.LOSS };
                foreach (var radioButton in analysisCalcTypeRadioButtons)
                {
                    radioButton.Value.Checked = false;
                }

                var templateLayerName = GetTemplateLayerName();
                if (hasImageTexture)
                {
                    foreach (var group in groups)
                    {
                        foreach (var layerName in templateLayerName)
                        {
                            // Uses the same filter as the show step, tested on lastCalc: for a
                            // type outside the three, only PROPOSED names are built.
                            if (group != RenderingGroup.PROPOSED && lastCalc != CalculationType.VIEW_FACTOR && lastCalc != CalculationType.GLARE_VIEW_FACTOR && lastCalc != CalculationType.PERMANENT_POSITION )
                            {
                                continue;
                            }

                            var tmpLayerName = string.Format(layerName, lastCalc, group);
                            dicLayerState.Add(tmpLayerName, false);
                            dicTextState.Add(tmpLayerName + "_Text", false);
                        }
                    }

                    // In image mode a text entry is the image name plus "_Text". In either mode
                    // the text entries are sent after the branch.
                    _uiBase.EntityBll.ShowSelectedResults(ResultType.Image, dicLayerState);
                }
                else
                {
                    foreach (var group in groups)
                    {
                        var familyName = string.Format("{0}_{1}", lastCalc, group);
                        var textName = GetResultAnalysisTextName(lastCalc, group);

                        dicLayerState.Add(familyName, false);
                        //we could have exception at save result time and the text name will be empty
                        if (!string.IsNullOrWhiteSpace(textName))
                        {
                            dicTextState.Add(textName, false);
                        }
                    }

                    _uiBase.EntityBll.ShowSelectedResults(ResultType.Revit, dicLayerState);
                }

                _uiBase.EntityBll.ShowSelectedResults(ResultType.Text, dicTextState);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Unchecks the solid buttons, then turns off only the last solid type's two layers,
        /// "&lt;calc&gt;" and "&lt;calc&gt;_hz". Errors are swallowed.
        /// </summary>
        private void HidePrevSolidResults(CalculationType lastCalc)
        {
            try
            {
                foreach (var radioButton in solidCalcTypeRadioButtons)
                {
                    radioButton.Value.Checked = false;
                }
                var dicLayerState = new Dictionary<string, bool> (StringComparer.OrdinalIgnoreCase)
                        {
                            { lastCalc.ToString(), false },
                            {string.Format("{0}_hz",lastCalc), false}
                        };
                _uiBase.EntityBll.ShowSelectedResults(ResultType.Image, dicLayerState);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// In image mode, rebuilds the mesh templates and turns off the last type for all three
        /// groups. It returns without hiding when the Facades folder or its .MSH files are missing.
        /// Errors are swallowed.
        /// </summary>
        private void HidePrevFacadeResults(bool hasImageTexture, CalculationType lastCalc)
        {
            try
            {
                foreach (var radioButton in facadeCalcTypeRadioButtons)
                {
                    radioButton.Value.Checked = false;
                }
                var dicLayerState = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
                var groups = new List<RenderingGroup> { RenderingGroup.EXISTING, RenderingGroup.PROPOSED, RenderingGroup.LOSS };

                if (hasImageTexture)
                {
                    var meshFolder = Path.Combine(_uiBase.EntityBll.DocumentMeshFolder, "Facades");
                    if (!Directory.Exists(meshFolder))
                    {
                        return;
                    }
                    var meshFiles = Directory.GetFiles(meshFolder, "*.MSH");
                    if (meshFiles == null || meshFiles.Length == 0)
                    {
                        return;
                    }

                    var templateLayerName = GetFacadeTemplateLayerName(meshFiles);
                    foreach (var group in groups)
                    {
                        foreach (var layerName in templateLayerName)
                        {
                            var tmpLayerName = string.Format(layerName, lastCalc, group);
                            dicLayerState.Add(tmpLayerName, false);
                        }
                    }

                    _uiBase.EntityBll.ShowSelectedResults(ResultType.Image, dicLayerState);
                }
                else
                {
                    foreach (var group in groups)
                    {
                        var familyName = string.Format("{0}_{1}", lastCalc, group);
                        dicLayerState.Add(familyName, false);
                    }

                    _uiBase.EntityBll.ShowSelectedResults(ResultType.Revit, dicLayerState);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Makes one template per room, with an empty last argument, and one per inner face of each
        /// amenity, with the face index such as "0" or "1" as the last argument. "{0}" and "{1}"
        /// are passed where the calc type and group go, so that callers can fill them with
        /// string.Format. An exception leaves the list with whatever was added before it.
        /// </summary>
        private List<string> GetTemplateLayerName()
        {
            var templateLayerName = new List<string>();
            try
            {
                //Get rooms and amenities.
                var rooms = _uiBase.RoomBll.GetAll();
                var amenities = _uiBase.AmenityBll.GetAll();
                if (rooms.HasElement())
                {
                    foreach (var room in rooms)
                    {
                        templateLayerName.Add(_uiBase.RoomBll.GetResultTextureImageName(room.UniqueId, "{0}", "{1}", ""));
                    }
                }

                if (amenities.HasElement())
                {
                    foreach (var amenity in amenities)
                    {
                        for (var i = 0; i < amenity.Face.InnerFaces.Count; i++)
                        {
                            var innerFace = amenity.Face.InnerFaces[i];
                            var layerName = _uiBase.RoomBll.GetResultTextureImageName(amenity.UniqueId, "{0}", "{1}", string.Format("{0}", i));
                            templateLayerName.Add(layerName);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return templateLayerName;
        }

        /// <summary>
        /// Each file is read with SerializationHelper.ProtoBufHelper into a List&lt;Mesh&gt; and
        /// named by the facade glass id. The doubled braces survive formatting as "{0}_{1}".
        /// Example: file "F1.MSH" holding a mesh with SerializableId 5 and SubEntityId 2 gives
        /// "F1_5_2_{0}_{1}", later filled to "F1_5_2_VIEW_FACTOR_PROPOSED".
        /// </summary>
        private List<string> GetFacadeTemplateLayerName(string[] fileNames)
        {
            var templateLayerName = new List<string>();
           
            foreach (var fileName in fileNames)
            {
                var facadeGlassGuid = Path.GetFileNameWithoutExtension(fileName);
                var meshFaces = SerializationHelper.ProtoBufHelper.DeSerialize<List<Mesh>>(fileName);
                if (meshFaces.HasElement())
                {
                    foreach (var meshFace in meshFaces)
                    {
                        var tmpLayerName = string.Format("{0}_{1}_{2}_{{0}}_{{1}}", 
                            facadeGlassGuid, 
                            meshFace.Id.SerializableId, 
                            meshFace.SubEntityId);
                        templateLayerName.Add(tmpLayerName);
                    }
                }
            }

            return templateLayerName;
        }

        /// <summary>
        /// Views are told apart by name alone, so two views with the same name share one record.
        /// </summary>
        private string GetActiveViewName()
        {
            return _document.ActiveView.Name;
        }

        /// <summary>
        /// Replaces this view's record. HideResults reads LastShownFilter, HasImageTexture and
        /// LastSelectedCalc from it.
        /// </summary>
        private void SetResultFilter(
            ResultFilter.ResultFilterType filter,
            CalculationType calc,
            bool hasImageTexture)
        {
            var currentViewName = GetActiveViewName();
            viewFilterData[currentViewName] = new ResultFilter
                                                  {
                                                      LastShownFilter = filter,
                                                      HasImageTexture = hasImageTexture,
                                                      LastSelectedCalc = calc
                                                  };
        }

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
            this.groupBox_AnalysisGroups = new System.Windows.Forms.GroupBox();
            this.radioButton_AnalysisLoss = new System.Windows.Forms.RadioButton();
            this.radioButton_AnalysisProposed = new System.Windows.Forms.RadioButton();
            this.radioButton_AnalysisExisting = new System.Windows.Forms.RadioButton();
            this.groupBox_AnalysisCalcTypes = new System.Windows.Forms.GroupBox();
            this.checkBox_ImageTextureResults = new System.Windows.Forms.CheckBox();
            this.tabResultType = new System.Windows.Forms.TabControl();
            this.tabPage_Analysis = new System.Windows.Forms.TabPage();
            this.tabPage_Facade = new System.Windows.Forms.TabPage();
            this.groupBox_FacadeCalcTypes = new System.Windows.Forms.GroupBox();
            this.groupBox_FacadeGroups = new System.Windows.Forms.GroupBox();
            this.radioButton_FacadeLoss = new System.Windows.Forms.RadioButton();
            this.radioButton_FacadeProposed = new System.Windows.Forms.RadioButton();
            this.radioButton_FacadeExisting = new System.Windows.Forms.RadioButton();
            this.tabPage_Solid = new System.Windows.Forms.TabPage();
            this.groupBox_SolidCalcTypes = new System.Windows.Forms.GroupBox();
            this.groupBox_AnalysisGroups.SuspendLayout();
            this.tabResultType.SuspendLayout();
            this.tabPage_Analysis.SuspendLayout();
            this.tabPage_Facade.SuspendLayout();
            this.groupBox_FacadeGroups.SuspendLayout();
            this.tabPage_Solid.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox_AnalysisGroups
            // 
            this.groupBox_AnalysisGroups.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.groupBox_AnalysisGroups.Controls.Add(this.radioButton_AnalysisLoss);
            this.groupBox_AnalysisGroups.Controls.Add(this.radioButton_AnalysisProposed);
            this.groupBox_AnalysisGroups.Controls.Add(this.radioButton_AnalysisExisting);
            this.groupBox_AnalysisGroups.Location = new System.Drawing.Point(6, 6);
            this.groupBox_AnalysisGroups.Name = "groupBox_AnalysisGroups";
            this.groupBox_AnalysisGroups.Size = new System.Drawing.Size(233, 63);
            this.groupBox_AnalysisGroups.TabIndex = 0;
            this.groupBox_AnalysisGroups.TabStop = false;
            this.groupBox_AnalysisGroups.Text = "Groups";
            // 
            // radioButton_AnalysisLoss
            // 
            this.radioButton_AnalysisLoss.AutoSize = true;
            this.radioButton_AnalysisLoss.Location = new System.Drawing.Point(148, 27);
            this.radioButton_AnalysisLoss.Name = "radioButton_AnalysisLoss";
            this.radioButton_AnalysisLoss.Size = new System.Drawing.Size(47, 17);
            this.radioButton_AnalysisLoss.TabIndex = 14;
            this.radioButton_AnalysisLoss.Text = "Loss";
            this.radioButton_AnalysisLoss.UseVisualStyleBackColor = true;
            this.radioButton_AnalysisLoss.CheckedChanged += new System.EventHandler(this.analysisCalcType_CheckedChanged);
            // 
            // radioButton_AnalysisProposed
            // 
            this.radioButton_AnalysisProposed.AutoSize = true;
            this.radioButton_AnalysisProposed.Checked = true;
            this.radioButton_AnalysisProposed.Location = new System.Drawing.Point(74, 27);
            this.radioButton_AnalysisProposed.Name = "radioButton_AnalysisProposed";
            this.radioButton_AnalysisProposed.Size = new System.Drawing.Size(70, 17);
            this.radioButton_AnalysisProposed.TabIndex = 13;
            this.radioButton_AnalysisProposed.TabStop = true;
            this.radioButton_AnalysisProposed.Text = "Proposed";
            this.radioButton_AnalysisProposed.UseVisualStyleBackColor = true;
            this.radioButton_AnalysisProposed.CheckedChanged += new System.EventHandler(this.analysisCalcType_CheckedChanged);
            // 
            // radioButton_AnalysisExisting
            // 
            this.radioButton_AnalysisExisting.AutoSize = true;
            this.radioButton_AnalysisExisting.Location = new System.Drawing.Point(11, 27);
            this.radioButton_AnalysisExisting.Name = "radioButton_AnalysisExisting";
            this.radioButton_AnalysisExisting.Size = new System.Drawing.Size(61, 17);
            this.radioButton_AnalysisExisting.TabIndex = 12;
            this.radioButton_AnalysisExisting.Text = "Existing";
            this.radioButton_AnalysisExisting.UseVisualStyleBackColor = true;
            this.radioButton_AnalysisExisting.CheckedChanged += new System.EventHandler(this.analysisCalcType_CheckedChanged);
            // 
            // groupBox_AnalysisCalcTypes
            // 
            this.groupBox_AnalysisCalcTypes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_AnalysisCalcTypes.Location = new System.Drawing.Point(9, 113);
            this.groupBox_AnalysisCalcTypes.Name = "groupBox_AnalysisCalcTypes";
            this.groupBox_AnalysisCalcTypes.Size = new System.Drawing.Size(230, 428);
            this.groupBox_AnalysisCalcTypes.TabIndex = 42;
            this.groupBox_AnalysisCalcTypes.TabStop = false;
            this.groupBox_AnalysisCalcTypes.Text = "Calculation Type";
            // 
            // checkBox_ImageTextureResults
            // 
            this.checkBox_ImageTextureResults.AutoSize = true;
            this.checkBox_ImageTextureResults.Location = new System.Drawing.Point(17, 81);
            this.checkBox_ImageTextureResults.Name = "checkBox_ImageTextureResults";
            this.checkBox_ImageTextureResults.Size = new System.Drawing.Size(132, 17);
            this.checkBox_ImageTextureResults.TabIndex = 61;
            this.checkBox_ImageTextureResults.Text = "Image Texture Results";
            this.checkBox_ImageTextureResults.UseVisualStyleBackColor = true;
            this.checkBox_ImageTextureResults.CheckedChanged += new System.EventHandler(this.checkBox_ImageTextureResults_CheckedChanged);
            // 
            // tabResultType
            // 
            this.tabResultType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.tabResultType.Controls.Add(this.tabPage_Analysis);
            this.tabResultType.Controls.Add(this.tabPage_Facade);
            this.tabResultType.Controls.Add(this.tabPage_Solid);
            this.tabResultType.Location = new System.Drawing.Point(12, 12);
            this.tabResultType.Name = "tabResultType";
            this.tabResultType.SelectedIndex = 0;
            this.tabResultType.Size = new System.Drawing.Size(253, 573);
            this.tabResultType.TabIndex = 62;
            // 
            // tabPage_Analysis
            // 
            this.tabPage_Analysis.Controls.Add(this.groupBox_AnalysisGroups);
            this.tabPage_Analysis.Controls.Add(this.checkBox_ImageTextureResults);
            this.tabPage_Analysis.Controls.Add(this.groupBox_AnalysisCalcTypes);
            this.tabPage_Analysis.Location = new System.Drawing.Point(4, 22);
            this.tabPage_Analysis.Name = "tabPage_Analysis";
            this.tabPage_Analysis.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Analysis.Size = new System.Drawing.Size(245, 547);
            this.tabPage_Analysis.TabIndex = 0;
            this.tabPage_Analysis.Text = "Analysis";
            this.tabPage_Analysis.UseVisualStyleBackColor = true;
            // 
            // tabPage_Facade
            // 
            this.tabPage_Facade.Controls.Add(this.groupBox_FacadeCalcTypes);
            this.tabPage_Facade.Controls.Add(this.groupBox_FacadeGroups);
            this.tabPage_Facade.Location = new System.Drawing.Point(4, 22);
            this.tabPage_Facade.Name = "tabPage_Facade";
            this.tabPage_Facade.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Facade.Size = new System.Drawing.Size(245, 547);
            this.tabPage_Facade.TabIndex = 1;
            this.tabPage_Facade.Text = "Facade";
            this.tabPage_Facade.UseVisualStyleBackColor = true;
            // 
            // groupBox_FacadeCalcTypes
            // 
            this.groupBox_FacadeCalcTypes.Location = new System.Drawing.Point(6, 88);
            this.groupBox_FacadeCalcTypes.Name = "groupBox_FacadeCalcTypes";
            this.groupBox_FacadeCalcTypes.Size = new System.Drawing.Size(219, 453);
            this.groupBox_FacadeCalcTypes.TabIndex = 2;
            this.groupBox_FacadeCalcTypes.TabStop = false;
            this.groupBox_FacadeCalcTypes.Text = "Calculation Type";
            // 
            // groupBox_FacadeGroups
            // 
            this.groupBox_FacadeGroups.Controls.Add(this.radioButton_FacadeLoss);
            this.groupBox_FacadeGroups.Controls.Add(this.radioButton_FacadeProposed);
            this.groupBox_FacadeGroups.Controls.Add(this.radioButton_FacadeExisting);
            this.groupBox_FacadeGroups.Location = new System.Drawing.Point(6, 6);
            this.groupBox_FacadeGroups.Name = "groupBox_FacadeGroups";
            this.groupBox_FacadeGroups.Size = new System.Drawing.Size(219, 63);
            this.groupBox_FacadeGroups.TabIndex = 1;
            this.groupBox_FacadeGroups.TabStop = false;
            this.groupBox_FacadeGroups.Text = "Groups";
            // 
            // radioButton_FacadeLoss
            // 
            this.radioButton_FacadeLoss.AutoSize = true;
            this.radioButton_FacadeLoss.Location = new System.Drawing.Point(148, 27);
            this.radioButton_FacadeLoss.Name = "radioButton_FacadeLoss";
            this.radioButton_FacadeLoss.Size = new System.Drawing.Size(47, 17);
            this.radioButton_FacadeLoss.TabIndex = 14;
            this.radioButton_FacadeLoss.Text = "Loss";
            this.radioButton_FacadeLoss.UseVisualStyleBackColor = true;
            // 
            // radioButton_FacadeProposed
            // 
            this.radioButton_FacadeProposed.AutoSize = true;
            this.radioButton_FacadeProposed.Checked = true;
            this.radioButton_FacadeProposed.Location = new System.Drawing.Point(74, 27);
            this.radioButton_FacadeProposed.Name = "radioButton_FacadeProposed";
            this.radioButton_FacadeProposed.Size = new System.Drawing.Size(70, 17);
            this.radioButton_FacadeProposed.TabIndex = 13;
            this.radioButton_FacadeProposed.TabStop = true;
            this.radioButton_FacadeProposed.Text = "Proposed";
            this.radioButton_FacadeProposed.UseVisualStyleBackColor = true;
            // 
            // radioButton_FacadeExisting
            // 
            this.radioButton_FacadeExisting.AutoSize = true;
            this.radioButton_FacadeExisting.Location = new System.Drawing.Point(11, 27);
            this.radioButton_FacadeExisting.Name = "radioButton_FacadeExisting";
            this.radioButton_FacadeExisting.Size = new System.Drawing.Size(61, 17);
            this.radioButton_FacadeExisting.TabIndex = 12;
            this.radioButton_FacadeExisting.Text = "Existing";
            this.radioButton_FacadeExisting.UseVisualStyleBackColor = true;
            // 
            // tabPage_Solid
            // 
            this.tabPage_Solid.Controls.Add(this.groupBox_SolidCalcTypes);
            this.tabPage_Solid.Location = new System.Drawing.Point(4, 22);
            this.tabPage_Solid.Name = "tabPage_Solid";
            this.tabPage_Solid.Size = new System.Drawing.Size(245, 547);
            this.tabPage_Solid.TabIndex = 2;
            this.tabPage_Solid.Text = "Solid";
            this.tabPage_Solid.UseVisualStyleBackColor = true;
            // 
            // groupBox_SolidCalcTypes
            // 
            this.groupBox_SolidCalcTypes.Location = new System.Drawing.Point(13, 23);
            this.groupBox_SolidCalcTypes.Name = "groupBox_SolidCalcTypes";
            this.groupBox_SolidCalcTypes.Size = new System.Drawing.Size(219, 511);
            this.groupBox_SolidCalcTypes.TabIndex = 3;
            this.groupBox_SolidCalcTypes.TabStop = false;
            this.groupBox_SolidCalcTypes.Text = "Calculation Type";
            // 
            // RevitFilterFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(278, 597);
            this.Controls.Add(this.tabResultType);
            this.Name = "RevitFilterFrm";
            this.Text = "Filter Results";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RevitFilterFrm_FormClosing);
            this.Load += new System.EventHandler(this.RevitFilterFrm_Load);
            this.groupBox_AnalysisGroups.ResumeLayout(false);
            this.groupBox_AnalysisGroups.PerformLayout();
            this.tabResultType.ResumeLayout(false);
            this.tabPage_Analysis.ResumeLayout(false);
            this.tabPage_Analysis.PerformLayout();
            this.tabPage_Facade.ResumeLayout(false);
            this.groupBox_FacadeGroups.ResumeLayout(false);
            this.groupBox_FacadeGroups.PerformLayout();
            this.tabPage_Solid.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region Private enums
        /// <summary>
        /// The names reach layer and family names through ToString, as in "VIEW_FACTOR_LOSS".
        /// </summary>
        public enum RenderingGroup
        {
            /// <summary>
            /// Used only as the group to show. The show and hide loops list EXISTING, PROPOSED and
            /// LOSS, so ALL matches no entry and turns everything off.
            /// </summary>
            ALL,
            EXISTING,
            PROPOSED,
            LOSS
        }
        #endregion
    }
}
