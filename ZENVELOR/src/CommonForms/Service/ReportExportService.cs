/*
 * Turns the user's chosen calculations into report files. ExportReport splits the choices by
 * regulation, and where needed by group. Export then gathers the rooms, windows and amenities for
 * each calculation type into one dictionary and hands it to a report provider made by
 * ReportsFactory. That provider may be swapped for a Part O or default provider and is then
 * restored. Picked entities must be stored in selectedCalcEntitiesDict under GetKey keys before an
 * export: by GetEntitiesFromCommand, AddImportedEntities or SetEntitiesFromScript. The per-run
 * caches of loaded groups are cleared at the start of each ExportReport. When a progress view
 * model is given, it is subscribed to provider and business-layer events only while work runs.
 */
using BridaNex;
using static BridaNex.Helper;
using SelteVel.Reports;
using ZENVELOR.CommonForms.Data;
using ZENVELOR.GetEntity;
using ZENVELOR.UIBase;
using ZENVELOR.WPFControls.ViewModel;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using MessageBox = System.Windows.Forms.MessageBox;

namespace ZENVELOR.CommonForms.Service
{
    /// <summary>
    /// One instance lives across several exports. Stored picks, selectedIDs and checkMissingNames
    /// keep their state between runs, while the group caches are reset by ExportReport.
    /// </summary>
    public class ReportExportService
    {
        /// <summary>
        /// Supplies every business layer used here (entity, room, window, amenity and group), as
        /// well as the job folder and the model name.
        /// </summary>
        public ZENVELORBase uiBase;
        /// <summary>
        /// Current provider. CreateReportProvider replaces it, Export swaps it temporarily and
        /// restores it in its finally block, and ExportReport's finally reads it with ?. because
        /// creation may have failed.
        /// </summary>
        ReportBase rptProvider;

        public string reportDir;
        /// <summary>
        /// Group name meaning "use the stored picked entities" instead of a named drawing group. It
        /// is compared with == and so must match exactly.
        /// </summary>
        public string SelectedItem { get; set; } = "Selected Items";
        /// <summary>
        /// Lower-cased configured provider name, read once in the constructor. All provider checks
        /// below ("default", "elmevex", "qualavik" prefix) compare against lower-case text.
        /// </summary>
        public string CurrentReportProvider;
        readonly bool reLoadData = false;

        public List<CalculationType> scriptCalcTypes;

        public Dictionary<CalculationType, string> calculationGroupNames = new Dictionary<CalculationType, string>();
        /// <summary>
        /// Picked entities keyed by GetKey, i.e. regulation name plus one of the three Selected*
        /// suffixes. ExportReport does not clear it, so picks are reused until replaced.
        /// </summary>
        public Dictionary<string, List<ComputableEntity>> selectedCalcEntitiesDict = new Dictionary<string, List<ComputableEntity>>();
        /// <summary>
        /// Reset from ReportSettings at the start of each ExportReport. Once forced true for a
        /// regulation with repeated calculation types, it stays true for the rest of that run, so
        /// later regulations also pass group names.
        /// </summary>
        private bool _isAddGroupName = false;
        /// <summary>
        /// Set false after the first missing-floor warning and never set back, so the warning
        /// appears at most once per service instance.
        /// </summary>
        private bool checkMissingNames = true;

        /// <summary>
        /// Per-run caches of a named group's rooms and windows, keyed by group name (which is also
        /// its GetKey key), so several calculation types on one group load it once.
        /// </summary>
        public Dictionary<string, List<Room>> roomsFromGroup = new Dictionary<string, List<Room>> ();
        public Dictionary<string, List<Window>> windowsFromGroup = new Dictionary<string, List<Window> > ();
        /// <summary>
        /// Group entity IDs stored by GetEntitiesCount, replaced on each call for the same key.
        /// </summary>
        public Dictionary<string, ID[]> selectedIDs = new Dictionary<string, ID[]> ();
        /// <summary>
        /// Keys whose rooms already had windows loaded and sorted, and keys whose window bounding
        /// boxes are already computed; cleared per run.
        /// </summary>
        List<string> windowFetchedGroup = new List<string>();
        List<string> windowBBFetchedGroup = new List<string>();

        /// <summary>
        /// Suffixes appended to the regulation name to build the keys of picked selections.
        /// </summary>
        const string _selectedRoomKey = "SelectedRoom";
        const string _selectedWindowKey = "SelectedWindow";
        const string _selectedAmentityKey = "SelectedAmenity";

        /// <summary>
        /// Optional; when null, no status text is set and no event subscriptions are made.
        /// </summary>
        SELLARIOProgressBarViewModel _progress;

        public ReportExportService(ZENVELORBase _uiBase, SELLARIOProgressBarViewModel progress = null)
        {
            CurrentReportProvider = ReportSettings.Instance.CurrentReportProvider.Name.ToLower();

            uiBase = _uiBase;
            reportDir = Path.Combine(uiBase.EntityBll.DocumentJobFolder, "Reports");
            // The Reports folder under the job folder is created here. CreateDirectory does
            // nothing if it already exists.
            Directory.CreateDirectory(reportDir);
            _progress = progress;
        }

        /// <summary>
        /// async void, so callers cannot await or catch. Errors raised outside Export, such as
        /// provider creation, are shown here. Errors inside Export are handled by Export itself.
        /// </summary>
        public async void ExportReport(bool isScriptReport, bool isCSV, bool isSelfTest, List<CalculationInfo> selectedCalculations)
        {
            try
            {
                _isAddGroupName = ReportSettings.Instance.AddGroupNameToFileName;
                CreateReportProvider(CurrentReportProvider, isCSV);

                // Group caches are cleared so each run reloads groups from the drawing; picked
                // selections in selectedCalcEntitiesDict are kept.
                windowFetchedGroup.Clear();
                windowBBFetchedGroup.Clear();
                roomsFromGroup.Clear();
                windowsFromGroup.Clear();

                // Status text and business-layer event subscription are only for interactive runs
                // with a progress view model.
                if (!isScriptReport && _progress != null)
                {
                    _progress.StatusMessage = "Report export started.";
                    ToggleUIBaseEvent(uiBase, true);
                }

                foreach (var calculationInfoGroup in selectedCalculations.GroupBy(x => x.Regulation))
                {
                    // True when no calculation type repeats within this regulation, since the
                    // distinct count then equals the full count. All its calculations then go to
                    // the provider in one Export.
                    if (calculationInfoGroup.Select(ci => ci.CalculationType).Distinct().Count() == calculationInfoGroup.Select(ci => ci.CalculationType).Count())
                    {
                        await Export(calculationInfoGroup.ToList(), calculationInfoGroup.Key, isScriptReport, isCSV, isSelfTest);
                    }
                    else
                    {
                        // Repeated types can only be told apart by group, so group names are put
                        // into the report names from here on.
                        _isAddGroupName = true;
                        var dict = new Dictionary<string, List<CalculationInfo>>();
                        foreach (var ci in calculationInfoGroup)
                        {
                            string groupName = ci.GroupName;
                            //check if there is room for this window group which requires both groups for processing.
                            if (ci.CalculationType == CalculationType.Sunlight)
                            {
                                // A sunlight group "RG_X" joins the bucket of window group "WG_X"
                                // when a Window calculation on that group is also chosen. For
                                // example, Sunlight on "RG_A" and "RG_B" plus Window on "WG_A"
                                // give buckets WG_A {Window, Sunlight} and RG_B {Sunlight}.
                                // Replace changes every "RG_" in the name.
                                var vscGroupName = ci.GroupName.Replace("RG_", "WG_");
                                if (calculationInfoGroup.Where(c => c.CalculationType == CalculationType.Window && c.GroupName == vscGroupName).FirstOrDefault() != null)
                                {
                                    groupName = vscGroupName;
                                }
                            }
                            // Buckets calculations by (possibly remapped) group name; each bucket
                            // is exported separately.
                            if (dict.ContainsKey(groupName))
                            {
                                dict[groupName].Add(ci);
                            }
                            else
                            {
                                dict.Add(groupName, new List<CalculationInfo>() { ci });
                            }
                        }

                        foreach (var groups in dict)
                        {
                            await Export(groups.Value, calculationInfoGroup.Key, isScriptReport, isCSV, isSelfTest);
                        }
                    }
                }
                // Export catches its own errors, so this success message can appear for a script
                // run even after Export reported a failure.
                if (isScriptReport)
                {
                    uiBase.EntityBll.DisplayMessage("\nReport exported successfully.\n");
                }
            }
            catch (Exception ex)
            {
                // Script runs report through the host's message output; interactive runs use a
                // message box. Both are logged.
                if (isScriptReport)
                {
                    uiBase.EntityBll.DisplayMessage(ex.Message);
                }
                else
                {
                    MessageBox.Show(ex.Message, "Report Export", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                Helper.Logger.Log(ex);
            }
            finally
            {
                // Unsubscribes the progress view model from the provider and from uiBase's
                // business-layer events, whether the run ended normally or not.
                if (_progress != null)
                {
                    _progress.ToggleReportEvents(rptProvider?.Events, false);
                    ToggleUIBaseEvent(uiBase, false);
                }
            }

        }

        /// <summary>
        /// Exports one bucket of calculations for one regulation. It checks Part O settings, builds
        /// the entity dictionary, runs the provider off the UI thread, and for some providers runs
        /// the default provider as well. Errors are reported here rather than rethrown.
        /// </summary>
        async Task Export(List<CalculationInfo> selectedRegulationCalculations, Helper.Regulations regulation, bool isScriptReport, bool isCSV, bool isSelfTest)
        {
            try
            {
                bool isFutureHomesReport = false;
                if(regulation == Helper.Regulations.PartO)
                {
                    // Part O needs unit information and free-area criteria from project settings.
                    // If they are missing, the settings dialog is requested through
                    // OpenPartOSettingsEvent and the throw is caught below and shown to the user.
                    var criterion = ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.PartO, Helper.Regulations.PartO) as PartOCriterion;
                    if (criterion == null || criterion.UnitInfo.HasNoElement() || criterion.FreeAreaCriteria.HasNoElement())
                    { 
                        ReportExportVM.OpenPartOSettingsEvent?.Invoke(null, null);
                        throw new Exception("Please set the Unit Information on Project settings dialog Part O tab first!"+
                            "Save the changes and Export again");
                    }
                    // The exact text "FutureHomes" selects the Part O template provider
                    // ("PartOSM") for non-CSV exports.
                    isFutureHomesReport = criterion.ExcelReportType == "FutureHomes";
                }
                if (regulation == Helper.Regulations.PartO && !isCSV && isFutureHomesReport)
                {
                    CreateReportProvider("PartOSM", isCSV);
                }

                Dictionary<CalculationType, string> groupNamesByCalcTypes = null;
                var entitiesDict = new Dictionary<CalculationType, List<ComputableEntity>>();
                // Loads and prepares every entity the provider needs before the provider runs.
                AddEntitiesToDict(entitiesDict, selectedRegulationCalculations, regulation);
                // Group names are passed only when they are needed to tell reports apart;
                // otherwise the provider gets null.
                if (_isAddGroupName)
                {
                    groupNamesByCalcTypes = new Dictionary<CalculationType, string>();
                    selectedRegulationCalculations.ForEach(ci => groupNamesByCalcTypes.Add(ci.CalculationType, ci.GroupName));
                }
                // The progress view model follows the provider's events only for the duration of
                // CreateAll.
                _progress?.ToggleReportEvents(rptProvider?.Events, true);
                // CreateAll runs on a worker thread so the UI stays responsive, and it is awaited
                // before anything else reads rptProvider.
                await Task.Run(() =>
                {
                    rptProvider.CreateAll(entitiesDict, isSelfTest, regulation, groupNamesByCalcTypes);
                });
                _progress?.ToggleReportEvents(rptProvider?.Events, false);

                // Template based providers, other than "elmevex" and the survey one, are followed
                // by a second pass with the default provider, so a default report is produced next
                // to the custom one. This replaces rptProvider, so the PDF check below reads the
                // default provider's flag.
                if (!isCSV && !CurrentReportProvider.Contains("default") &&
                    CurrentReportProvider != "elmevex" && CurrentReportProvider != "sellario survey software" &&
                    entitiesDict.HasElement())
                {
                    CreateReportProvider("default", false);
                    _progress?.ToggleReportEvents(rptProvider?.Events, true);
                    await Task.Run(() =>
                    {
                        rptProvider.CreateAll(entitiesDict, isSelfTest, regulation, groupNamesByCalcTypes);
                    });
                    _progress?.ToggleReportEvents(rptProvider?.Events, false);
                }

                if (rptProvider.ErrorOnExportPDF)
                {
                    MessageBox.Show("Error occurred when creating pdf from excel report.\n\n" +
                        "The excel reports are exported in the Reports folder.\n\n" +
                        "Please note Microsoft Excel needs to be installed in the computer for pdf export.\n" +
                        "Check the log file for detail.\n",
                        "Report Export", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            catch (Exception ex)
            {
                if (isScriptReport)
                {
                    uiBase.EntityBll.DisplayMessage(ex.Message);
                }
                else
                {
                    // A locked output file is recognised by the start of the exception message.
                    // Retry calls Export again with the same arguments, as often as the user keeps
                    // choosing Retry; Cancel ends without further messages.
                    if (ex.Message.StartsWith("The process cannot access the file"))
                    {
                        var dialogResult = MessageBox.Show("The report is already open in another application. Please close the report\n" +
                            "and Press Retry to try again", "Report is already open!", MessageBoxButtons.RetryCancel, MessageBoxIcon.Error);
                        if (dialogResult == DialogResult.Retry)
                        {
                            await Export(selectedRegulationCalculations, regulation, isScriptReport, isCSV, isSelfTest);
                        }
                    }
                    else
                    {
                        // For other errors the progress bar is hidden and the message also goes to
                        // the status line.
                        if (_progress != null)
                        {
                            _progress.HideProgressBar();
                            _progress.StatusMessage = "Error: " + ex.Message;
                        }
                        MessageBox.Show(ex.Message, "Report Export", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            finally
            {
                // Restores the configured provider after any template export, whether or not it
                // failed, undoing the "PartOSM" or "default" swap made above, so the next
                // regulation goes to the configured provider again.
                if(!isCSV)
                {
                    CreateReportProvider(CurrentReportProvider, isCSV);
                }
            }
        }

        /// <summary>
        /// Builds a provider and sets its model name, header tags and template path, for example a
        /// template named "Summary" of type "xlsx" gives "Summary.xlsx" in the report templates
        /// folder. The template check runs only for non-CSV output, and only for "PartOSM" or
        /// providers with a positive template version.
        /// </summary>
        void CreateReportProvider(string currentProvider, bool csv)
        {
            rptProvider = ReportsFactory.CreateInstance(currentProvider, csv);
            rptProvider.ModelName = uiBase.EntityBll.ModelName;
            rptProvider.SetTagsForReportHeaders(ProjectDetails.Instance.ProjectDetailTags);
            rptProvider.TemplatePath = Path.Combine(Helper.GetReportTemplatesFolder(), rptProvider.TemplateName + "." + rptProvider.FileType);
            if (!csv)
            {
                if (currentProvider == "PartOSM" || rptProvider.TemplateVersion > 0)
                {
                    CheckForNewTemplate(rptProvider.TemplatePath, rptProvider.TemplateName, currentProvider);
                }
            }
        }

        /// <summary>
        /// Fetches the template when the file is missing or its version differs from the provider's
        /// TemplateVersion. The file is downloaded to the temp folder and then copied over the
        /// template path. If either step fails, a web page is opened and a blocking message box
        /// waits for the user to copy the file by hand. The template is not checked again after
        /// that.
        /// </summary>
        void CheckForNewTemplate(string templatePath, string templateName, string providerName)
        {

            if (!File.Exists(templatePath) || rptProvider.TemplateVersion != rptProvider.GetTemplateVersionForFile(templatePath))
            {
                bool isSuccess = false;
                Events events = new Events();
                // The URL path segment is the provider name in lower case with spaces removed, for
                // example "Sellario Survey Software" becomes "sellariosurveysoftware".
                providerName = providerName.ToLower().Replace(" ", "");
                try
                {
                    events.OnNotify(null, "New version of template is available.");
                    events.OnNotify(null, "Downloading it from SELLARIO website...");

                    // URL shape: download site, "ReportTemplates", lowered provider name, template
                    // version, then template name and file type, e.g.
                    // ".../ReportTemplates/partosm/3/Name.xlsx" for version 3.
                    var reportFileUrl = string.Format("{0}/ReportTemplates/{1}/{2}/{3}.{4}",
                        Helper.DownloadWebsiteUrl, providerName, rptProvider.TemplateVersion, templateName, rptProvider.FileType);
                    var tempPath = Path.Combine(Path.GetTempPath(), templateName + "." + rptProvider.FileType);
                    using (MyWebClient webClient = new MyWebClient())
                    {
                        webClient.DownloadFile(reportFileUrl, tempPath);
                        // A copy failure is caught separately from download failures; both leave
                        // isSuccess false and lead to the manual path below.
                        try
                        {
                            events.OnNotify(null, "Download successful.\nCopying the new template to the report templates folder.");
                            File.Copy(tempPath, templatePath, true);
                            isSuccess = true;
                            events.OnNotify(null, "Copy successful");
                        }
                        catch
                        {
                            events.OnNotify(null, "Failed to copy new template to the report templates folder.");
                            //File in use
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Download errors are logged with the template name but not shown directly;
                    // the manual steps below cover them.
                    isSuccess = false;
                    Helper.Logger.Log(ex, "Error occurred when downloading latest " + templateName + " file");
                }

                if (!isSuccess)
                {
                    events.OnNotify(null, "The template could not be downloaded automatically");
                    events.OnNotify(null, "Please download the template from the link which will open now.");
                    events.OnNotify(null, "Please Copy the file and Press Ok to continue.");
                    // Opens the version folder page, without a file name, so the user can pick the
                    // file.
                    FileHelper.StartProcess(string.Format("{0}/ReportTemplates/{1}/{2}", Helper.DownloadWebsiteUrl, providerName,
                        rptProvider.TemplateVersion));
                    MessageBox.Show("Press Ok when the new " + templateName + " file\n is copied to\n" + Path.GetDirectoryName(templatePath),
                        "Report Template Update",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }

        }

        /// <summary>
        /// Fills entitiesDict for every selected calculation type. Room-based types are handled
        /// first, then window types, then amenities. Single() requires exactly one CalculationInfo
        /// per type in the list and throws otherwise.
        /// </summary>
        void AddEntitiesToDict(Dictionary<CalculationType, List<ComputableEntity>> entitiesDict, List<CalculationInfo> selectedRegulationCalculations, Helper.Regulations regulation)
        {
            var calcs = selectedRegulationCalculations.Select(x => x.CalculationType).ToList();
            // Calculation types that report per room. Sunlight, VSC and APSH are added to the room
            // list or the window list according to the CalcRoomSunlights setting.
            var roomCalcsTypes = new List<CalculationType>() { CalculationType.ROOM, CalculationType.VSC_QV_FP, CalculationType.VSC_EQ,
            CalculationType.VSC_EQ_FP, CalculationType.VSC_Median, CalculationType.VSC_QV, CalculationType.SVFI_CurrentMethod, CalculationType.SVFI_AverageWindowsMethod,
            CalculationType.NoSkyLine, CalculationType.SkylineMask, CalculationType.SVFI_FullMethod, CalculationType.PartO,
            CalculationType.DD, CalculationType.ADF, CalculationType.DF, CalculationType.DI, CalculationType.SDA, CalculationType.ASE,
            CalculationType.SE, CalculationType.View, CalculationType.UDI, CalculationType.ROL, CalculationType.SGA, CalculationType.ROLDF};
            var windowCalsTypes = new List<CalculationType>() { CalculationType.Window };
            // With CalcRoomSunlights, Sunlight, VSC and APSH are reported per room; without it,
            // per window.
            if (ReportSettings.Instance.CalcRoomSunlights)
            {
                roomCalcsTypes.AddRange(new[] { CalculationType.Sunlight, CalculationType.VSC, CalculationType.APSH });
            }
            else
            {
                windowCalsTypes.AddRange(new[] { CalculationType.Sunlight, CalculationType.VSC, CalculationType.APSH });
            }
            // Intersect keeps only the chosen types, in the order of the type list, each once.
            var roomCalTypes = roomCalcsTypes.Intersect(calcs);
            foreach (var roomCalcType in roomCalTypes)
            {
                var groupName = selectedRegulationCalculations.Where(x => x.CalculationType== roomCalcType).Single().GroupName;
                AddRoomsToEntitiesDict(entitiesDict, roomCalcType, regulation, groupName);
            }
            var windowCalTypes = windowCalsTypes.Intersect(calcs);
            foreach (var windowCalcType in windowCalTypes)
            {
                var groupName = selectedRegulationCalculations.Where(x => x.CalculationType== windowCalcType).Single().GroupName;
                AddWindowsToEntitiesDict(entitiesDict, windowCalcType, regulation, groupName);
            }

            if (calcs.Contains(CalculationType.AMENITY))
            {
                var groupName = selectedRegulationCalculations.Where(x => x.CalculationType == CalculationType.AMENITY).Single().GroupName;
                AddAmenitiesToEntitiesDict(entitiesDict, CalculationType.AMENITY, regulation, groupName);
            }
        }

        /// <summary>
        /// Gets the rooms for one calculation type, then prepares what that type needs: windows
        /// loaded and sorted, bounding boxes, below areas, or Part O face sizes. It finally stores
        /// the rooms as computable entities, replacing any earlier entry for the type.
        /// </summary>
        void AddRoomsToEntitiesDict(Dictionary<CalculationType, List<ComputableEntity>> entitiesDict, CalculationType calcType, Helper.Regulations regulation, string groupName)
        {
            try
            {
                var key = GetKey(calcType, regulation, groupName);
                List<Room> rooms = GetRooms(key, groupName);
                // An empty room list leaves the type out of the dictionary, so the provider gets
                // no entry for it.
                if (rooms.HasNoElement())
                    return;

                // These types report window details, so the rooms' windows are loaded and both
                // rooms and their windows are sorted. This happens once per key per run.
                if (calcType == CalculationType.VSC || calcType == CalculationType.APSH || calcType == CalculationType.VSC_EQ_FP ||
                    calcType == CalculationType.SkylineMask || calcType == CalculationType.SVFI_FullMethod ||
                    calcType == CalculationType.VSC_Median || calcType == CalculationType.VSC_EQ || calcType == CalculationType.PartO ||
                    calcType == CalculationType.SE || calcType == CalculationType.ADF || calcType == CalculationType.DF || calcType == CalculationType.DD ||
                    calcType == CalculationType.View || calcType == CalculationType.SDA)
                {
                    // The key check stops repeated loading when several types share one group or
                    // selection.
                    if (!windowFetchedGroup.Exists(x => x == key))
                    {
                        uiBase.RoomBll.GetWindows(rooms);
                        uiBase.RoomBll.Sort(rooms, ReportSettings.Instance.SortByAttributeOrderIndex);
                        foreach (var room in rooms)
                        {
                            uiBase.WindowBll.Sort(room.Windows);
                        }
                        windowFetchedGroup.Add(key);
                    }
                }
                if (!windowBBFetchedGroup.Exists(x => x == key))
                {
                    // Minimum bounding boxes are needed only for skyline mask, full SVFI, and for
                    // the VSC_EQ, VSC_EQ_FP, VSC_Median, sDA, DF and SE types with "qualavik" providers; each
                    // key is computed once per run.
                    if ((CurrentReportProvider.StartsWith("qualavik") && (calcType == CalculationType.VSC_EQ_FP || calcType == CalculationType.VSC_Median ||
                            calcType == CalculationType.VSC_EQ || calcType == CalculationType.SDA || calcType == CalculationType.DF || calcType == CalculationType.SE)) || calcType == CalculationType.SVFI_FullMethod ||
                            calcType == CalculationType.SkylineMask)
                    {
                        rooms.ForEach(r => uiBase.WindowBll.GetMinBoundingBox(r.Windows));
                        windowBBFetchedGroup.Add(key);
                    }
                }
                // Skyline mask and ADF need each window's area below the working plane.
                if (calcType == CalculationType.SkylineMask || calcType == CalculationType.ADF)
                {
                    // For skyline mask any window with no below area stops the whole export; the count
                    // is shown and details go to the log. ADF splits its windows at the working plane
                    // as its labels and colours do, and a failed window counts as wholly above.
                    var count = uiBase.RoomBll.GetWindowsBelowArea(rooms, uiBase.WindowBll);
                    if (count > 0 && calcType == CalculationType.SkylineMask)
                    {
                        throw new Exception($"Could not get below area for {count} windows. See log file for details.");
                    }

                    foreach (Room room in rooms)
                    {
                        // Each room's calculation type is set to VSC only while its windows' below
                        // upper centres are computed, then its earlier value is restored.
                        var ct = room.CalculationType;
                        room.CalculationType = CalculationType.VSC;

                        foreach (Window win in room.Windows)
                        {
                            // Only windows with a positive below area get a below upper centre.
                            if (win.BelowArea > 0)
                            {
                                uiBase.WindowBll.GetBelowUpperCenter(win, room.CalculationHeight);
                            }
                        }

                        room.CalculationType = ct;
                    }
                }

                // Part O sizes every opening face. A window without inner faces is treated as one
                // face (its own). Faces already tagged with a four-double tuple are skipped, so
                // later exports reuse the stored sizes.
                if (calcType == CalculationType.PartO)
                {
                    foreach (var room in rooms)
                    {
                        foreach (var window in room.Windows)
                        {
                            if (window.Face.InnerFaces == null)
                            {
                                window.Face.InnerFaces = new List<Face>() { window.Face };
                            }
                            //Create Windows from inner faces and Get dimensions.
                            for (int i = 0; i < window.Face.InnerFaces.Count; i++)
                            {
                                var face = window.Face.InnerFaces[i];
                                if (face.Tag is Tuple<double, double, double, double>)
                                    continue;

                                // A throwaway window wraps the face so the window bounding-box
                                // routine can measure its width. Height is derived as area /
                                // width, e.g. area 3.0 and width 1.5 give height 2.0 and the tag
                                // (1.5, 2.0, 10, 10).
                                var dummyWin = new Window() { Face = face };
                                uiBase.WindowBll.GetMinBoundingBox(new List<Window>() { dummyWin });
                                var height = face.Area / dummyWin.Width;
                                var width = dummyWin.Width;

                                face.Tag = Tuple.Create(width, height, 10d, 10d);
                            }
                        }
                    }
                }

                // A type already present is overwritten, so the latest room list wins.
                if (entitiesDict.ContainsKey(calcType))
                {
                    entitiesDict[calcType] = rooms.ToComputableEntity();
                }
                else
                {
                    entitiesDict.Add(calcType, rooms.ToComputableEntity());
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Window types are added only when windows were found. Add throws if the type is already
        /// in the dictionary.
        /// </summary>
        void AddWindowsToEntitiesDict(Dictionary<CalculationType, List<ComputableEntity>> entitiesDict, CalculationType calcType, Helper.Regulations regulation, string groupName)
        {
            List<Window> windows = GetWindows(calcType, regulation, groupName);
            if (windows.HasElement())
            {
                entitiesDict.Add(calcType, windows.ToComputableEntity());
            }
        }

        /// <summary>
        /// Picked amenities come from the stored selection, named groups from the amenity layer. A
        /// missing selection or a null result leaves the type out; otherwise amenities are sorted
        /// before being added.
        /// </summary>
        void AddAmenitiesToEntitiesDict(Dictionary<CalculationType, List<ComputableEntity>> entitiesDict, CalculationType calcType, Helper.Regulations regulation, string groupName)
        {
            var key = GetKey(calcType, regulation, groupName);
            try
            {
                List<Amenity> amenities = null;
                if (groupName == SelectedItem)
                {
                    if (!selectedCalcEntitiesDict.TryGetValue(key, out var selectedCalcEntities))
                    {
                        return;
                    }
                    var tempAmenities = selectedCalcEntities.OfType<Amenity>().ToList();
                    amenities = reLoadData ? uiBase.AmenityBll.Reload(tempAmenities) : tempAmenities;
                }
                else
                {
                    amenities = uiBase.AmenityBll.GetBy(groupName);
                }
                if (amenities == null)
                {
                    return;
                }
                uiBase.AmenityBll.Sort(amenities);
                entitiesDict.Add(calcType, amenities.ToComputableEntity());
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Focuses the main window, runs an interactive selection for rooms, windows or, for any
        /// other entityType, amenities, and stores the result under the regulation's selection key.
        /// It returns how many were picked, or 0 when the selection gives null. The room, window
        /// and amenity keys match those GetKey returns for SelectedItem.
        /// </summary>
        public int GetEntitiesFromCommand(string entityType, Helper.Regulations regulation)
        {
            //To Focus on autocad window
            Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
            if (entityType.ToLower() == "room")
            {
                var entities = uiBase.RoomBll.GetFromCommand("\nSelect rooms", true, false).ToComputableEntity();
                return entities != null ? AddEntitiesToDictionary(regulation + _selectedRoomKey, entities) : 0;
            }
            else if (entityType.ToLower() == "window")
            {
                var entities = uiBase.WindowBll.GetFromCommand("\nSelect windows...", false).ToComputableEntity();
                return entities != null ? AddEntitiesToDictionary(regulation + _selectedWindowKey, entities) : 0;
            }
            else
            {
                var entities = uiBase.AmenityBll.GetFromCommand("\nSelect amenities...", false).ToComputableEntity();
                return entities != null ? AddEntitiesToDictionary(regulation + _selectedAmentityKey, entities) : 0;
            }
        }

        /// <summary>
        /// Rooms for a key. For picked items, these are the picked rooms plus the rooms of any
        /// picked windows. For a named group, they are the group's rooms plus the rooms of the
        /// group's windows, cached per run. New rooms get their names added to the sort lists and
        /// are sorted. A cached list is returned as it was first built and sorted.
        /// </summary>
        List<Room> GetRooms(string key, string groupName)
        {
            try
            {
                List<Room> rooms = new List<Room>();
                if (groupName == SelectedItem)
                {
                    if (!selectedCalcEntitiesDict.TryGetValue(key, out var selectedCalcEntities))
                    {
                        // No stored selection yields an empty list, which callers treat as
                        // "nothing to report".
                        return rooms;
                    }
                    // A calculation on picked windows (VSC with room sunlight) is reported on the
                    // rooms of those windows.
                    rooms = selectedCalcEntities.OfType<Room>().Concat(uiBase.WindowBll.GetAllRooms(selectedCalcEntities.OfType<Window>().ToList())).ToList();
                    rooms = reLoadData ? uiBase.RoomBll.Reload(rooms, false) : rooms;
                }
                else
                {
                    if (roomsFromGroup.ContainsKey(key))
                    {
                        return roomsFromGroup[key];
                    }
                    // A calculation on a window group (VSC with room sunlight) is reported on the
                    // rooms of its windows, as on picked windows.
                    rooms = uiBase.RoomBll.GetBy(groupName, true).Concat(uiBase.WindowBll.GetAllRooms(uiBase.WindowBll.GetBy(groupName))).ToList();
                    roomsFromGroup.Add(groupName, rooms);
                }
                WarnNamesMissingFromList(rooms.Cast<ComputableEntity>().ToList(), uiBase.RoomBll.RoomIdsSortRef, "Room");
                uiBase.RoomBll.Sort(rooms,ReportSettings.Instance.SortByAttributeOrderIndex);
                return rooms;
            }
            catch (Exception)
            {
                throw;
            }

        }
        /// <summary>
        /// Windows for a calculation type. Picked windows come from the stored selection and are
        /// linked to rooms and sorted here. A named group is loaded through the calculation type's
        /// own entity handler, whose business-layer events the progress view model follows during
        /// loading, and is cached per run.
        /// </summary>
        List<Window> GetWindows(CalculationType calcType, Helper.Regulations regulation, string groupName)
        {
            UIBase.ZENVELORBase e_uiBase = null;
            try
            {
                List<Window> windows = new List<Window>();
                var sortIndex = ReportSettings.Instance.SortByAttributeOrderIndex;
                var key = GetKey(calcType, regulation, groupName);
                if (groupName == SelectedItem)
                {
                    if (!selectedCalcEntitiesDict.TryGetValue(key, out var selectedCalcEntities))
                    {
                        return windows;
                    }
                    // Cast requires every stored entity under the window key to be a Window.
                    windows = selectedCalcEntities.Cast<Window>().ToList();
                    windows = reLoadData ? uiBase.WindowBll.Reload(windows) : windows;
                    // With room sunlight on, picked windows are linked to rooms before the
                    // unattached-window check below, so that check sees the links.
                    if (ReportSettings.Instance.CalcRoomSunlights)
                    {
                        uiBase.WindowBll.SetRoom(uiBase.RoomBll, windows, null, true);
                    }
                }
                else
                {
                    if (windowsFromGroup.ContainsKey(key))
                    {
                        return windowsFromGroup[key];
                    }
                    var entityObj = GetEntityBase.GetInstance(calcType);
                    e_uiBase = entityObj.GetUIBase();
                    if (_progress != null)
                    {
                        ToggleUIBaseEvent(e_uiBase, true);
                    }
                    // Group windows come back already sorted by sortIndex from the entity handler,
                    // so only picked windows are sorted below.
                    windows = entityObj.GetWindows(groupName, calcType, Point3D.Zero, false, false, true, sortIndex);
                    windowsFromGroup.Add(groupName, windows);
                }
                // Groups named with "RG_" are skipped for the unattached-window warning.
                if (!groupName.StartsWith("RG_") && ReportSettings.Instance.CalcRoomSunlights)
                {
                    WarnWindowWithNoRoomAttached(windows);
                }

                // Picked windows are sorted after the names missing from the sort lists are appended, as rooms are.
                WarnNamesMissingFromList(windows.Cast<ComputableEntity>().ToList(), uiBase.WindowBll.WinIdsSortRef, "Window");
                if (groupName == SelectedItem)
                {
                    uiBase.WindowBll.Sort(windows, sortIndex);
                    // Without room sunlight they are linked to their rooms after sorting, as a
                    // group's windows are (GetEntityBase.GetWindows).
                    if (!ReportSettings.Instance.CalcRoomSunlights)
                    {
                        uiBase.WindowBll.SetRoom(uiBase.RoomBll, windows, null, true);
                    }
                }
                return windows;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // e_uiBase is set only on the group-loading path, so only that path unsubscribes.
                if (_progress != null && e_uiBase != null)
                {
                    ToggleUIBaseEvent(e_uiBase, false);
                }
            }
        }

        /// <summary>
        /// Compares entity, floor and building names against the sort reference lists, ignoring
        /// case. Missing building names are appended in sorted order. Missing room or window names
        /// are appended in alphanumeric order to the list chosen by entityType. Missing floor names
        /// are only logged and reported. Any exception is swallowed so the export continues.
        /// </summary>
        void WarnNamesMissingFromList(List<ComputableEntity> entities, List<string> idSortRef, string entityType)
        {
            // After the first floor warning, checkMissingNames stays false, so later lists still
            // add their missing names to the sort lists but warn no more.
            if (entities.HasNoElement())
            {
                return;
            }
            try
            {
                // Example: entities on floors "L1" and "l2" with a floor list of "L1" and "L2"
                // leave no missing floor, as the sets ignore case.
                var autocadRoomNames = new HashSet<string>(entities.Select(e => e.Name), StringComparer.OrdinalIgnoreCase);
                var autocadFloorNames = new HashSet<string>(entities.Select(e => e.FloorName), StringComparer.OrdinalIgnoreCase);
                var autocadBuilidngNames = new HashSet<string>(entities.Select(e => e.BuildingName), StringComparer.OrdinalIgnoreCase);

                var entityNames = new HashSet<string>(idSortRef, StringComparer.OrdinalIgnoreCase);
                var floorNames = new HashSet<string>(uiBase.EntityBll.FloorIdsSortRef, StringComparer.OrdinalIgnoreCase);
                var builidngNames = new HashSet<string>(uiBase.EntityBll.BuildingIdsSortRef, StringComparer.OrdinalIgnoreCase);

                autocadRoomNames.ExceptWith(entityNames);
                autocadFloorNames.ExceptWith(floorNames);
                autocadBuilidngNames.ExceptWith(builidngNames);

                if (autocadBuilidngNames.Count > 0)
                {
                    uiBase.EntityBll.BuildingIdsSortRef.AddRange(autocadBuilidngNames.OrderBy(n => n));
                }
                if (autocadRoomNames.Count > 0)
                {
                    var names = Helper.SortByAlphaNumericRule(autocadRoomNames);
                    if (entityType == "Room")
                    {
                        uiBase.RoomBll.RoomIdsSortRef.AddRange(names);
                    }
                    else if (entityType == "Window")
                    {
                        uiBase.WindowBll.WinIdsSortRef.AddRange(names);
                    }
                }

                if (autocadFloorNames.Count > 0 && checkMissingNames)
                {
                    autocadFloorNames.ToList().ForEach(n => Helper.Logger.Log($"Floor name {n} is missing from the list"));
                    var message = string.Empty;
                    if (autocadFloorNames.Count > 0)
                    {
                        message = string.Format("{0} {1} name(s) are missing from {2} list text file\n", message, autocadFloorNames.Count, "Floor");
                    }
                    message = string.Format("{0}The report will be created but it may come out of order.\nPlease add the missing names to the text files.", message);
                    MessageFrm.Show(message, "Report", MessageBoxButtons.OK, MessageSection.Functions.Report_MissingNamesFromList);
                    checkMissingNames = false;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Logs every window with no room. The message box appears only when some but not all
        /// windows lack a room, e.g. 3 of 10 shows "3 windows..."; 10 of 10 only logs.
        /// </summary>
        void WarnWindowWithNoRoomAttached(List<Window> wins)
        {
            if (wins.HasNoElement())
                return;

            int count = 0;
            foreach (Window win in wins)
            {
                if (win.Room == null)
                {
                    Helper.Logger.Log($"Window {win.UniqueId} isn't attached to any room");
                    count++;
                }
            }
            if (count > 0 && count < wins.Count)
            {
                MessageFrm.Show(count.ToString() + " windows are not attached to any room.\n" +
                    "This a warning and the process will proceed. Please refer to the log file for details.","Report", MessageBoxButtons.OK, MessageSection.Functions.Report_WinWithNoRoomAttached);
            }
        }

        /// <summary>
        /// Returns the entity count for a calculation's group. Null group gives 0. Picked items
        /// give the stored selection's count, or 0 if none is stored. Named groups fetch IDs from
        /// the group layer, store them in selectedIDs and return their number. Errors are logged
        /// and give 0.
        /// </summary>
        public int GetEntitiesCount(CalculationType calType, Helper.Regulations regulation, string group)
        {
            try
            {
                if (group == null)
                    return 0;
                var key = GetKey(calType, regulation, group);
                if (group==SelectedItem)
                {
                    if (selectedCalcEntitiesDict.ContainsKey(key))
                    {
                        return selectedCalcEntitiesDict[key].Count;
                    }
                }
                else
                {
                    var ids = uiBase.GroupBll.GetEntities(group);
                    if (selectedIDs.ContainsKey(key))
                        selectedIDs[key] = ids;
                    else
                        selectedIDs.Add(key, ids);
                    return ids.Length;
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex, "Error on GetEntitiesCount");
            }
            return 0;
        }

        public string GetKey(CalculationType calType, Helper.Regulations regulation, string groupName)
        {
            // The key tells which stored selection a calculation uses: window, VSC and window-based
            // sunlight and APSH share the window key (as the calculation dialog keeps their picks),
            // amenity has its own, and every other type uses the room key.
            if (groupName == SelectedItem)
            {
                // For example, Window under PartO gives "PartOSelectedWindow", as the enum name is
                // joined to the suffix.
                if (calType == CalculationType.Window || calType == CalculationType.VSC ||
                    ((calType == CalculationType.Sunlight || calType == CalculationType.APSH) && !ReportSettings.Instance.CalcRoomSunlights))
                    return regulation + _selectedWindowKey;
                else if (calType == CalculationType.AMENITY)
                    return regulation + _selectedAmentityKey;
                else
                    return regulation + _selectedRoomKey;
            }
            // Named groups use the group name itself, so every calculation type on the same group
            // shares one cache entry.
            return groupName;
        }

        /// <summary>
        /// Replaces or adds the selection for a key and returns its size; the latest pick for a key
        /// wins.
        /// </summary>
        public int AddEntitiesToDictionary(string key, List<ComputableEntity> entites)
        {
            if (selectedCalcEntitiesDict.ContainsKey(key))
            {
                selectedCalcEntitiesDict[key] = entites;
            }
            else
            {
                selectedCalcEntitiesDict.Add(key, entites);
            }
            return entites.Count;
        }

        /// <summary>
        /// Imported entities are stored only when no selection exists for that key, so an earlier
        /// pick is never replaced by an import.
        /// </summary>
        public void AddImportedEntities<T>(CalculationType calType, Helper.Regulations regulation, List<T> entities)
        {
            var key = GetKey(calType, regulation, SelectedItem);
            if (!selectedCalcEntitiesDict.ContainsKey(key))
            {
                selectedCalcEntitiesDict.Add(key, entities.ToComputableEntity());
            }
        }

        /// <summary>
        /// Prepares a scripted export. Picked items in each task are reloaded and stored under
        /// their selection key, while named groups only have their IDs fetched. It returns one
        /// CalculationInfo per task, in task order, ready for ExportReport.
        /// </summary>
        public List<CalculationInfo> SetEntitiesFromScript(List<TaskData> tasks)
        {
            var calcs = new List<CalculationInfo>();
            foreach (var task in tasks)
            {
                if (task.Group == SelectedItem)
                {
                    var key = GetKey(task.Calculation, task.Regulation, SelectedItem);
                    if (key != null)
                    {
                        if (task.SelectionEntityType == EntityType.Window)
                        {
                            task.SelectedWindows = uiBase.WindowBll.Reload(task.SelectedWindows);
                            AddEntitiesToDictionary(key, task.SelectedWindows.ToComputableEntity());
                        }
                        else if (task.SelectionEntityType == EntityType.Room)
                        {
                            task.SelectedRooms = uiBase.RoomBll.Reload(task.SelectedRooms, true);
                            AddEntitiesToDictionary(key, task.SelectedRooms.ToComputableEntity());
                        }
                        else if (task.SelectionEntityType == EntityType.Amenity)
                        {
                            task.SelectedAmenities = uiBase.AmenityBll.Reload(task.SelectedAmenities);
                            AddEntitiesToDictionary(key, task.SelectedAmenities.ToComputableEntity());
                        }
                    }
                }
                else
                {
                    GetEntitiesCount(task.Calculation, task.Regulation, task.Group);
                }
                calcs.Add(new CalculationInfo(task.Calculation, task.Regulation) { GroupName = task.Group });
            }
            return calcs;
        }

        /// <summary>
        /// Requires _progress to be set; every caller checks it first. Subscribes or unsubscribes
        /// the progress view model to the entity, room, window and amenity layers of the given UI
        /// base together.
        /// </summary>
        void ToggleUIBaseEvent(UIBase.ZENVELORBase e_uiBase, bool isSubscribe)
        {
            _progress.ToggleReportEvents(e_uiBase.EntityBll.Events, isSubscribe);
            _progress.ToggleReportEvents(e_uiBase.RoomBll.Events, isSubscribe);
            _progress.ToggleReportEvents(e_uiBase.WindowBll.Events, isSubscribe);
            _progress.ToggleReportEvents(e_uiBase.AmenityBll.Events, isSubscribe);
        }
    }
}
