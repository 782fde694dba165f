/*
 * Hooks an add-in into Revit. OnStartup sets the thread culture, preloads two icon-pack
 * assemblies, migrates old config folders, subscribes to Revit events and registers two dockable
 * panes. The first Idling event then builds the ribbon tab, writes embedded icons to disk and adds
 * the buttons. ViewActivated and DocumentClosing compare the document's path with
 * ZENVELORBase.LinkedDocumentFullPath, and use the result to enable, disable, close or hide the
 * WPF windows, WinForms forms and panes that serve it. Static helpers let commands show
 * license-checked forms and windows, initialise the shared ZENVELORBase, load a serialized model
 * and refresh tag families. All of them lean on the UIControlledApplication cached in OnStartup,
 * so they only work once startup has run.
 */
#region Namespaces
using System;
using System.Drawing;
using System.Globalization;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.IO;
using Autodesk.Revit.Attributes;
using System.Windows;
using System.Threading;
using System.Diagnostics;
using SelreVel.View;
using FormsApplication = System.Windows.Forms.Application;
using MediaColor = System.Windows.Media.Color;
using System.Reflection;
using System.Collections.Generic;
using Autodesk.Revit.UI.Events;
using ZENVELOR.CommonForms.ViewModel;
using BridaNex;
using ZallaRia.DataAccessLayer;
using ZENVELORHelper;
using ZENVELOR.Client;
using System.Linq;
using System.Windows.Interop;
#endregion

namespace SelreVel.Revit
{
    /// <summary>
    /// The Revit add-in entry point. It owns the per-session flags, the two pane ids and the static
    /// helpers that the button commands call.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    internal class RevitCommand : IExternalApplication
    {

        #region Fields

        /// <summary>
        /// Filled on the first AddPushButton call from the executing assembly's location, so every
        /// button's command class is looked up in this same DLL.
        /// </summary>
        private string assemblyPath = "";
        /// <summary>
        /// A per-session flag. CheckTagsForUpdate clears it after its first run, so later calls in
        /// the same Revit session return at once.
        /// </summary>
        private static bool checkForTagUpdate = true;
        /// <summary>
        /// A per-session flag for CheckForCurrentYearTags, cleared after its first run in the same
        /// way.
        /// </summary>
        private static bool checkForTagYear = true;
        /// <summary>
        /// The lowest accepted value of a room tag family's "Version" parameter. For example, a
        /// loaded family holding 3 against this 4 gets reloaded from the base file.
        /// </summary>
        private static int RoomTagVersion = 4;
        /// <summary>
        /// The single threshold used for the window, curtain panel, door and generic window tag
        /// families alike.
        /// </summary>
        private static int WindowTagVersion = 4;

        #endregion

        #region Properties
        /// <summary>
        /// Set first thing in OnStartup and read by OnIdling (to unsubscribe), HideDockPane and
        /// ShowForm. Those static helpers rely on startup having run.
        /// </summary>
        private static UIControlledApplication _cachedUiCtrApp;
        /// <summary>
        /// This fixed GUID identifies the register pane. Registration, hiding and the
        /// visibility-changed handler all match panes by comparing this Guid.
        /// </summary>
        public static DockablePaneId RegisterPaneId = new DockablePaneId(new Guid("49b48e9a-3eee-489e-9ae9-5d1ac1ab1323"));
        /// <summary>
        /// The fixed GUID for the modify pane, compared in the same way as the register pane id.
        /// </summary>
        public static DockablePaneId ModifyPaneID = new DockablePaneId(new Guid("d686239e-1d7e-4c56-b3f4-ea53fa95b215"));
        /// <summary>
        /// Cleared by the first ViewActivated event. That way the panes are force-hidden only once
        /// per session, when Revit opens its first view.
        /// </summary>
        public static bool IsFirstLoad = true;

        #endregion

        #region IExternalApplication Members
        /// <summary>
        /// The order matters: the application is cached before anything else because the event
        /// handlers and static helpers use it. Only failures in the culture, event or pane block
        /// return Failed; assembly preload and migration errors are swallowed.
        /// </summary>
        public Result OnStartup(UIControlledApplication application)
        {
            _cachedUiCtrApp = application;

            try
            {
                // check for the required dll
                Assembly[] ALLASSEMBLIES = AppDomain.CurrentDomain.GetAssemblies();
                // Maps each required assembly's simple name to whether it is already in the
                // AppDomain.
                Dictionary<string, bool> dllListToLoad = new Dictionary<string, bool>() { { "MahApps.Metro.IconPacks.Core", false }, { "MahApps.Metro.IconPacks.Material", false } };

                // Counts the matches so the scan over loaded assemblies can stop early once every
                // listed name has been found.
                int targetCount = 0;
                foreach (Assembly A in ALLASSEMBLIES)
                {
                    if (targetCount >= dllListToLoad.Count)
                        break;

                    // GetName().Name is the simple name without version or key, which is what the
                    // dictionary keys hold.
                    if (dllListToLoad.ContainsKey(A.GetName().Name))
                    {
                        targetCount++;
                        dllListToLoad[A.GetName().Name] = true;
                    }
                }

                // Every listed name is loaded by simple name whatever its flag. A load that throws
                // drops into the empty catch, which skips the rest of the list.
                foreach (KeyValuePair<string, bool> pair in dllListToLoad)
                {
                    AssemblyName aName = new AssemblyName(pair.Key);
                    AppDomain.CurrentDomain.Load(aName.Name);
                }
            }
            catch (Exception)
            {

            }

            // move the configuration folder to programdatafolder
            MigrateConfigFolder();

            try
            {
                // The culture is cloned because the current culture object may be read-only; only
                // the decimal separators (numbers and percentages) are forced to "." so numbers format
                // and parse the same on every locale, e.g. 1.5 rather than 1,5.
                var currentCulture = (CultureInfo)System.Threading.Thread.CurrentThread.CurrentCulture.Clone();
                currentCulture.NumberFormat.NumberDecimalSeparator = currentCulture.NumberFormat.PercentDecimalSeparator = ".";
                System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;
                // The process-wide defaults make threads created later use the same "."
                // separators. The UI culture is set to the same modified clone.
                System.Globalization.CultureInfo.DefaultThreadCurrentCulture = currentCulture;
                System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = currentCulture;

                // Ribbon creation is deferred to the first Idling event, and that handler removes
                // itself.
                _cachedUiCtrApp.Idling += OnIdling;
                application.ViewActivated += Application_ViewActivated;
                // DocumentClosing is a database-level event, so it is reached through
                // ControlledApplication rather than the UI application.
                application.ControlledApplication.DocumentClosing += ControlledApplication_DocumentClosing;
                application.DockableFrameVisibilityChanged += Application_DockableFrameVisibilityChanged;

                // Its Result is not checked. A pane failure is reported by its own dialog and
                // startup still continues.
                RegisterDockablePane(application);
            }
            catch (Exception x)
            {
                // Any exception from the culture, event or pane setup is shown in full, and the
                // add-in reports Failed to Revit.
                System.Windows.Forms.MessageBox.Show(x.ToString());
                return Result.Failed;
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Copies settings from the older "Revit Brirolia Tools" folders into the current config
        /// folders, only when the global destination lacks LicenseSettings.xml. Any failure is
        /// swallowed so startup continues.
        /// </summary>
        private void MigrateConfigFolder()
        {
            try
            {
                var destinationGlobalFolder = BridaNex.Helper.GetConfigGlobalFolder();
                var destinationGlobalFolder_config = Path.Combine(destinationGlobalFolder, "LicenseSettings.xml");

                // LicenseSettings.xml in the global folder marks the migration as done, so
                // existing settings are never overwritten. A global folder that exists without
                // that file still triggers a copy.
                if (Directory.Exists(destinationGlobalFolder) && File.Exists(destinationGlobalFolder_config))
                    return;

                // copy the global config files
                var sourceGlobalFolder = new DirectoryInfo(Path.Combine(BridaNex.Helper.ProgramDataFolder, BridaNex.Helper.SellarioSoftwareFolder, "Revit Brirolia Tools"));
                var destGlobalFolder = new DirectoryInfo(destinationGlobalFolder);
                // Each old location is copied only if it exists. The destination is created first
                // so the recursive copy has a target.
                if (Directory.Exists(sourceGlobalFolder.FullName))
                {
                    Directory.CreateDirectory(destGlobalFolder.FullName);
                    BridaNex.Helper.CopyFilesRecursively(sourceGlobalFolder, destGlobalFolder, false, false);
                }

                // copy the local config files
                var destinationLocalFolder = BridaNex.Helper.GetConfigFolder();
                // The per-user source sits under AppData, mirroring the ProgramData source used
                // for the global settings.
                var sourceLocalFolder = new DirectoryInfo(Path.Combine(BridaNex.Helper.AppDataFolder, BridaNex.Helper.SellarioSoftwareFolder, "Revit Brirolia Tools"));
                var destLocalFolder = new DirectoryInfo(destinationLocalFolder);
                if (Directory.Exists(sourceLocalFolder.FullName))
                {
                    Directory.CreateDirectory(destLocalFolder.FullName);
                    BridaNex.Helper.CopyFilesRecursively(sourceLocalFolder, destLocalFolder, false, false);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Runs on the first Idling event only, because the handler is removed before any work. The
        /// sender is the UIApplication that can create ribbon tabs.
        /// </summary>
        private void OnIdling(object sender, IdlingEventArgs e)
        {
            // Run once only
            _cachedUiCtrApp.Idling -= OnIdling;

            // Creation of UI elements on startup is prohibited in Revit.
            UIApplication revitUIApp = sender as UIApplication;
            // The same string names both the tab and its single panel.
            string tabName = "SELLARIO Daylight For Revit";
            revitUIApp.CreateRibbonTab(tabName);
            RibbonPanel ribbonPanel = revitUIApp.CreateRibbonPanel(tabName, tabName);

            // create the resource folder
            string folderPath = Path.Combine(Helper.GetResourceGlobalFolder(), "Resources");
            // Every icon path sits in one Resources folder under the global resource folder.
            // SaveBitmap writes the files there and AddPushButton reads them.
            string groupIconFileName = Path.Combine(folderPath, "homeGroup.png");
            string calculationIconFileName = Path.Combine(folderPath, "Calculation.png");
            string renderGpuIconFileName = Path.Combine(folderPath, "renderGpu.png");
            string renderCpuIconFileName = Path.Combine(folderPath, "renderCpu.png");
            string registerIconFileName = Path.Combine(folderPath, "Register.png");
            string modifyIconFileName = Path.Combine(folderPath, "Modify.png");
            string exportIconFileName = Path.Combine(folderPath, "ReportExport.png");
            string reportIconFileName = Path.Combine(folderPath, "ReportPreview.png");
            string labelIconFileName = Path.Combine(folderPath, "Labels.png");
            string trigIconFileName = Path.Combine(folderPath, "trig.bmp");
            string winFaceIconFileName = Path.Combine(folderPath, "windowFace.bmp");
            string filterIconFileName = Path.Combine(folderPath, "filter.png");
            string roomTriIconFileName = Path.Combine(folderPath, "RoomTri.bmp");
            string cpIconFileName = Path.Combine(folderPath, "materialIcon.jpg");
            string layersSeendIconFileName = Path.Combine(folderPath, "layersSeen.bmp");
            string closeIconFileName = Path.Combine(folderPath, "dialog_close.bmp");
            string licenseIconFileName = Path.Combine(folderPath, "licnese.bmp");
            string openFolderIconFileName = Path.Combine(folderPath, "folder.bmp");
            string settings = Path.Combine(folderPath, "settings.bmp");
            string legend = Path.Combine(folderPath, "legend.png");
            string material = Path.Combine(folderPath, "material.png");
            string floorPlan = Path.Combine(folderPath, "floorplan.png");
            string logfile = Path.Combine(folderPath, "logfile.png");
            // A folder without ReportExport.png is deleted together with its contents. The writes
            // below then recreate every icon, instead of SaveBitmap skipping files that already
            // exist.
            try
            {
                // remove if it is an old resource folder
                if (!File.Exists(exportIconFileName))
                    Directory.Delete(folderPath, true);
            }
            catch { }

            try
            {
                // SaveBitmap writes only missing files. The first exception stops the remaining
                // writes and is shown in a dialog, but the buttons are still added; AddPushButton
                // simply leaves any missing icon off.
                Directory.CreateDirectory(folderPath);
                SaveBitmap(ZENVELOR.Properties.Resources.Calculation, calculationIconFileName);
                SaveBitmap(ZENVELOR.Properties.Resources.homeGroup, groupIconFileName);
                SaveBitmap(ZENVELOR.Properties.Resources.Register, registerIconFileName);
                SaveBitmap(ZENVELOR.Properties.Resources.Modify, modifyIconFileName);
                SaveBitmap(ZENVELOR.Properties.Resources.ReportExport, exportIconFileName);
                SaveBitmap(ZENVELOR.Properties.Resources.ReportPreview, reportIconFileName);
                SaveBitmap(ZENVELOR.Properties.Resources.Labels, labelIconFileName);
                SaveBitmap(ZENVELOR.Properties.Resources.RenderGpu, renderGpuIconFileName);
                SaveBitmap(ZENVELOR.Properties.Resources.RenderCpu, renderCpuIconFileName);
                SaveBitmap(ZENVELOR.Properties.Resources.trig, trigIconFileName);
                SaveBitmap(ZENVELOR.Properties.Resources.windowFace, winFaceIconFileName);
                SaveBitmap(ZENVELOR.Properties.Resources.filter, filterIconFileName);
                SaveBitmap(ZENVELOR.Properties.Resources.RoomTri, roomTriIconFileName);
                SaveBitmap(ZENVELOR.Properties.Resources.layersSeen, layersSeendIconFileName);
                SaveBitmap(ZENVELOR.Properties.Resources.dialog_close, closeIconFileName);
                SaveBitmap(ZENVELOR.Properties.Resources.licenseKey, licenseIconFileName);
                SaveBitmap(ZENVELOR.Properties.Resources.materialIcon, cpIconFileName);
                SaveBitmap(ZENVELOR.Properties.Resources.folder, openFolderIconFileName);
                SaveBitmap(ZENVELOR.Properties.Resources.settings, settings);
                SaveBitmap(ZENVELOR.Properties.Resources.legend, legend);
                SaveBitmap(ZENVELOR.Properties.Resources.material, material);
                SaveBitmap(ZENVELOR.Properties.Resources.floorplan, floorPlan);
                SaveBitmap(ZENVELOR.Properties.Resources.logfile, logfile);
            }
            catch (Exception ex)
            {
                Autodesk.Revit.UI.TaskDialog.Show("test", ex.Message);
            }

            // Each button stores a full class name from this assembly. Revit creates that command
            // class when the button is clicked.
            AddPushButton(ribbonPanel, "btnGroups", "Groups", "SelreVel.Revit.OpenGroupDialogCommand", groupIconFileName);
            AddPushButton(ribbonPanel, "btnRegister", "Register", "SelreVel.Revit.OpenRegisterDialogCommand", registerIconFileName);
            AddPushButton(ribbonPanel, "btnModify", "Modify", "SelreVel.Revit.OpenModifyDialogCommand", modifyIconFileName);
            // Separators split the panel into groups: setup, calculation and reports, labels and
            // rendering, settings, results, and license.
            ribbonPanel.AddSeparator();
            AddPushButton(ribbonPanel, "btnCalculation", "Calculation", "SelreVel.Revit.OpenCalculationDialogCommand", calculationIconFileName);
            AddPushButton(ribbonPanel, "btnReportExport", "Export", "SelreVel.Revit.OpenReportExportDialogCommand", exportIconFileName);
            AddPushButton(ribbonPanel, "btnReportPreview", "Preview", "SelreVel.Revit.OpenReportPreviewDialogCommand", reportIconFileName);
            ribbonPanel.AddSeparator();
            AddPushButton(ribbonPanel, "btnLabel", "Label", "SelreVel.Revit.OpenLabelDialogCommand", labelIconFileName);
            AddPushButton(ribbonPanel, "btnRenderGPU", "Render GPU", "SelreVel.Revit.OpenRenderGPUDialogCommand", renderGpuIconFileName);
            AddPushButton(ribbonPanel, "btnRenderCPU", "Render CPU", "SelreVel.Revit.OpenRenderCPUDialogCommand", renderCpuIconFileName);
            ribbonPanel.AddSeparator();
            AddPushButton(ribbonPanel, "btnSettings", "Settings", "SelreVel.Revit.OpenSettingsDialogCommand", settings);
            AddPushButton(ribbonPanel, "btnMaterial", "Material", "SelreVel.Revit.OpenMaterialDialogCommand", material);
            AddPushButton(ribbonPanel, "btnLegend", "Legend", "SelreVel.Revit.OpenLegendsDialogCommand", legend);
            ribbonPanel.AddSeparator();
            AddPushButton(ribbonPanel, "btnFilter", "Filter Results", "SelreVel.Revit.OpenFilterResultsCommand", filterIconFileName);
            AddPushButton(ribbonPanel, "btnOpenJobFolder", "Job Folder", "SelreVel.Revit.OpenJobFolderCommand", openFolderIconFileName);
            ribbonPanel.AddSeparator();
            AddPushButton(ribbonPanel, "btnLicense", "License", "SelreVel.Revit.OpenManageLicenseCommand", licenseIconFileName);
            ribbonPanel.AddSeparator();

            // The pulldown is placed on the panel itself, and its items are then added to it
            // rather than to the panel.
            PulldownButtonData pbData = new PulldownButtonData("Utility Tools", "Utility Tools");
            PulldownButton pbButton = ribbonPanel.AddItem(pbData) as PulldownButton;
            pbButton.AddSeparator();

            // Passing false makes AddPushButton return only the button data, with its image set.
            // The pulldown then adds it as an item.
            pbButton.AddPushButton(AddPushButton(ribbonPanel, "btnOpenLogFile", "Open Log File", "SelreVel.Revit.OpenLogFileCommand", logfile, false));
            pbButton.AddSeparator();

            pbButton.AddPushButton(AddPushButton(ribbonPanel, "btnViewtest", "View Test", "SelreVel.Revit.ViewCommand", layersSeendIconFileName, false));
            pbButton.AddPushButton(AddPushButton(ribbonPanel, "btnQueryMat", "Query Revit Material For Face", "SelreVel.Revit.QueryMaterialCommand", cpIconFileName, false));
            pbButton.AddSeparator();

            pbButton.AddPushButton(AddPushButton(ribbonPanel, "btnHostLevelView", "Open Named Host Level Floorplan", "SelreVel.Revit.OpenHostLevelFloorPlanView", floorPlan, false));
            pbButton.AddPushButton(AddPushButton(ribbonPanel, "btnModelViews", "Manage Model Plan Views", "SelreVel.Revit.CreateModelPlanViews", floorPlan, false));
            pbButton.AddPushButton(AddPushButton(ribbonPanel, "btnLinkedModelViews", "Manage Linked Model Plan Views", "SelreVel.Revit.CreateLinkedModelPlanViews", floorPlan, false));
            pbButton.AddSeparator();

            // An empty icon path fails File.Exists inside AddPushButton, so this item gets no
            // image.
            pbButton.AddPushButton(AddPushButton(ribbonPanel, "btnApshOffset", "Copy APSH Offset From VSC or SE", "SelreVel.Revit.CopyAPSHOffsetCommand", "", false));
            pbButton.AddSeparator();

            pbButton.AddPushButton(AddPushButton(ribbonPanel, "btnHighlightWindows", "Highlight Registered Windows Not in Groups", "SelreVel.Revit.HighlightWindwowsNotInGroupsCommand", "", false));
            pbButton.AddSeparator();

            pbButton.AddPushButton(AddPushButton(ribbonPanel, "btnWinFace", "Window Face", "SelreVel.Revit.WindowFaceCommand", winFaceIconFileName, false));
            pbButton.AddPushButton(AddPushButton(ribbonPanel, "btnBelowArea", "Window ADF Glazing Faces", "SelreVel.Revit.WindowBelowAreaFace", winFaceIconFileName, false));
            pbButton.AddSeparator();

            pbButton.AddPushButton(AddPushButton(ribbonPanel, "btnExportRooms", "Export Rooms", "SelreVel.Revit.ExportRoomsWindows", roomTriIconFileName, false));
            pbButton.AddPushButton(AddPushButton(ribbonPanel, "btnTri", "Triangulate Model", "SelreVel.Revit.TriCommand", trigIconFileName, false));
            pbButton.AddSeparator();

            pbButton.AddPushButton(AddPushButton(ribbonPanel, "btnPurgeLinkedModelRegs", "Purge Orphaned Linked Model Registrations", "SelreVel.Revit.PurgeLinkedModelRegs", closeIconFileName, false));
            pbButton.AddSeparator();

            pbButton.AddPushButton(AddPushButton(ribbonPanel, "btnReplaceUnSupportedCharacters", "Remove UnSupported Characters from Level, Room and Window Names", "SelreVel.Revit.ReplaceUnSupportedCharacters", closeIconFileName, false));
            pbButton.AddSeparator();

            pbButton.AddPushButton(AddPushButton(ribbonPanel, "btnRemoveParameters", "Remove SELLARIO Shared Parameters", "SelreVel.Revit.RemoveSharedParameters", closeIconFileName, false));
            ribbonPanel.AddSeparator();

        }

        /// <summary>
        /// Nothing is released here; the event handlers subscribed in OnStartup stay attached.
        /// </summary>
        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        // Kept in object fields: a static field of a WPF type fails the whole class to load where WPF is missing (Mono).
        private static object regPane, modifyPane;
        /// <summary>
        /// The getter casts the stored object, which RegisterDockablePane sets to the provider it
        /// created.
        /// </summary>
        public static RegisterDockHolder RegPane { get => (RegisterDockHolder)regPane; set => regPane = value; }
        /// <summary>
        /// The same pattern holds for the modify pane, with its getter casting the stored object.
        /// </summary>
        public static ModifyDockHolder ModifyPane { get => (ModifyDockHolder)modifyPane; set => modifyPane = value; }

        /// <summary>
        /// Only hide notifications are forwarded, and only to the handler whose pane GUID matches.
        /// Shown notifications are ignored.
        /// </summary>
        private void Application_DockableFrameVisibilityChanged(object sender, DockableFrameVisibilityChangedEventArgs e)
        {
            if (e.DockableFrameShown == false)
            {
                // Checking for null skips the call when no page has subscribed, or after
                // DocumentClosing cleared the subscribers.
                if (e.PaneId.Guid == RegisterPaneId.Guid && RegisterHiddenEvent != null)
                {
                    RegisterHiddenEvent(this, e);
                }
                else if (e.PaneId.Guid == ModifyPaneID.Guid && ModifyHiddenEvent != null)
                {
                    ModifyHiddenEvent(this, e);
                }
            }
        }

        /// <summary>
        /// A new provider is created and stored on each call, even when the pane is already
        /// registered. Registration happens only the first time. Any exception is shown and turned
        /// into Failed instead of propagating.
        /// </summary>
        public static Result RegisterDockablePane(UIControlledApplication application)
        {
            try
            {
                IDockablePaneProvider registerDock = NewRegisterDock();
                regPane = registerDock;

                // The PaneIsRegistered guard keeps a repeated call from registering the same GUID
                // a second time.
                if (DockablePane.PaneIsRegistered(RegisterPaneId) == false)
                    application.RegisterDockablePane(RegisterPaneId, "SELLARIO Register", registerDock);

                IDockablePaneProvider modifyDock = NewModifyDock();
                modifyPane = modifyDock;

                if (DockablePane.PaneIsRegistered(ModifyPaneID) == false)
                    application.RegisterDockablePane(ModifyPaneID, "SELLARIO Modify", modifyDock);

            }
            catch (Exception ex)
            {
                Autodesk.Revit.UI.TaskDialog.Show("Error Message", ex.Message);
                return Result.Failed;
            }

            return Result.Succeeded;
        }

        // The panes are WPF pages, made apart so that RegisterDockablePane runs (and catches their failure) where WPF is missing (Mono).
        private static IDockablePaneProvider NewRegisterDock() => new RegisterDockHolder();
        private static IDockablePaneProvider NewModifyDock() => new ModifyDockHolder();



        #endregion

        #region Public Methods

        /// <summary>
        /// Acts only when the closing document's PathName equals the linked document path. It
        /// closes every tracked WPF window and open form, empties and hides both panes, drops the
        /// hide subscribers and resets the cached entity values.
        /// </summary>
        private void ControlledApplication_DocumentClosing(object sender, Autodesk.Revit.DB.Events.DocumentClosingEventArgs e)
        {
            if (e.Document != null)
            {
                var docFullPath = e.Document.PathName;

                if (ZENVELOR.UIBase.ZENVELORBase.LinkedDocumentFullPath == docFullPath)
                {
                    // close ui for this doc
                    if (UIHelper.wpfWindows != null)
                    {
                        // The collection is cleared only after the loop has closed every window it
                        // holds.
                        foreach (var wpf in UIHelper.wpfWindows)
                        {
                            wpf.Value.Close();
                        }
                        UIHelper.wpfWindows.Clear();
                    }

                    // close if any forms are still open
                    var openForms = FormsApplication.OpenForms;
                    if (openForms != null)
                    {
                        // ToArray takes a snapshot, because closing a form removes it from
                        // OpenForms while the loop is running.
                        foreach (var form in openForms.Cast<System.Windows.Forms.Form>().ToArray())
                            form.Close();
                    }

                    // remove visible from dock
                    RemoveDockChild();
                    // Both flags are passed explicitly, so both panes are hidden.
                    HideDockPane(true, true);

                    // set dockhandler null

                    RegisterHiddenEvent = null;
                    // Clearing both handlers drops every subscriber. Pane pages built for the
                    // closed document then get no further hide notifications.
                    ModifyHiddenEvent = null;

                    RevitHelper.ResetEntityCachedValues();
                }
            }
        }

        /// <summary>
        /// Runs on every view activation. The linked-document path check decides whether the open
        /// UI stays usable.
        /// </summary>
        private void Application_ViewActivated(object sender, Autodesk.Revit.UI.Events.ViewActivatedEventArgs e)
        {
            // when revit is first load lets hide the ui that are visible... 
            if (IsFirstLoad)
            {
                // The first activation in a session hides any pane Revit restored from its saved
                // layout.
                HideDockPane();
                IsFirstLoad = false;
            }

            // evaluate if the active doc is the linked one...
            if (e.Document != null)
            {
                var docFullPath = e.Document.PathName;
                // The active document counts as accepted only when its full path matches exactly.
                var isAcceptedDoc = ZENVELOR.UIBase.ZENVELORBase.LinkedDocumentFullPath == docFullPath;

                if (UIHelper.wpfWindows != null)
                {
                    foreach (var wpf in UIHelper.wpfWindows)
                    {
                        // Windows are disabled rather than closed, so they become usable again
                        // when the user returns to the accepted document.
                        wpf.Value.IsEnabled = isAcceptedDoc;
                    }
                }

                // check for forms still open and disable them
                var openForms = FormsApplication.OpenForms;
                if (openForms != null)
                {
                    foreach (var form in openForms.Cast<System.Windows.Forms.Form>().ToArray())
                    {
                        // Only each form's top-level controls are toggled. Nested controls follow
                        // their parent's Enabled state.
                        foreach (var ctrl in form.Controls)
                            ((System.Windows.Forms.Control)ctrl).Enabled = isAcceptedDoc;
                    }
                }

                // Switching to another document clears and hides the panes and resets cached
                // values, while the windows stay open but disabled.
                if (isAcceptedDoc == false)
                {
                    RemoveDockChild();
                    HideDockPane();
                    RevitHelper.ResetEntityCachedValues();
                }

            }

        }

        /// <summary>
        /// Each flag picks a pane. The PaneIsRegistered guard keeps GetDockablePane from being
        /// asked for a pane that was never registered.
        /// </summary>
        public static void HideDockPane(bool hideRegisterPane = true, bool hideModifyPane = true)
        {
            // hide
            if (hideRegisterPane)
                if (DockablePane.PaneIsRegistered(RegisterPaneId))
                    _cachedUiCtrApp.GetDockablePane(RegisterPaneId).Hide();

            if (hideModifyPane)
                if (DockablePane.PaneIsRegistered(ModifyPaneID))
                    _cachedUiCtrApp.GetDockablePane(ModifyPaneID).Hide();
        }

        /// <summary>
        /// Removes only the first child of each pane's container. Each pane page shows a single
        /// hosted control at a time.
        /// </summary>
        private void RemoveDockChild()
        {
            if (RegPane.RegisterControl.Children.Count > 0)
                RegPane.RegisterControl.Children.RemoveAt(0);

            if (ModifyPane.ModifyControl.Children.Count > 0)
                ModifyPane.ModifyControl.Children.RemoveAt(0);
        }

        /// <summary>
        /// Builds button data that points at this assembly's command class. It places the button on
        /// the panel only when addToPanel is true, and returns the data either way.
        /// </summary>
        private PushButtonData AddPushButton(RibbonPanel panel, string name, string text, string classname, string iconpath, bool addToPanel = true)
        {
            // The assembly location is resolved once and reused for every later button.
            if (string.IsNullOrWhiteSpace(assemblyPath))
                assemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;

            // create button data
            PushButtonData pushButtonData = new PushButtonData(name, text, assemblyPath, classname);
            PushButton pushButton = null;

            // add it
            if (addToPanel)
            {
                // Only buttons placed on the panel get a tooltip and contextual help. For example,
                // the tooltip for "Groups" reads "Groups dialog".
                pushButton = panel.AddItem(pushButtonData) as PushButton;
                pushButton.ToolTip = $"{text} dialog";
                ContextualHelp contexHelp = new ContextualHelp(ContextualHelpType.Url, "http://www.daylight-tools.example");
                pushButton.SetContextualHelp(contexHelp);
            }

            // create image
            if (File.Exists(iconpath))
            {
                // The placed button and its data each get the image. Pulldown items are built from
                // the data, so that is where their image comes from.
                if (addToPanel)
                    pushButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(
                      new Uri(iconpath));

                pushButtonData.LargeImage = new System.Windows.Media.Imaging.BitmapImage(
                      new Uri(iconpath));
            }

            return pushButtonData;
        }

        /// <summary>
        /// Shows a WinForms form owned by Revit's main window, pinned on top at the bottom-right of
        /// the primary screen's working area. The license is checked only after the form is
        /// visible, and the form is closed if the check fails.
        /// </summary>
        public static void ShowForm(System.Windows.Forms.Form form, bool checkForValidLicense = true)
        {
            // The client size is captured before Show so it can be restored if Show collapses it.
            System.Drawing.Size formSize = form.ClientSize;

            // to prevent the form from resizing, we can't set the size when using Paint event directly
            // lets override this action
            WindowHandle hWndRevit = new WindowHandle(_cachedUiCtrApp.MainWindowHandle);
            form.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            // The position is the working area size minus the form size. For example, a 1920x1040
            // area and a 400x300 form give (1520, 740).
            form.Location = new System.Drawing.Point(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - form.Width, System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - form.Height);
            form.TopMost = true;
            // WindowHandle wraps Revit's main window handle and is passed as the owner, so the
            // form stays with Revit.
            form.Show(hWndRevit);

            // this will resize the form if the form size does not match
            if (form.ClientSize.Height == 0)
            {
                // A client height of 0 after Show is treated as a collapsed form, and the size
                // saved earlier is put back.
                form.ClientSize = new System.Drawing.Size(formSize.Width, formSize.Height);
                form.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            }

            if (checkForValidLicense && LicenseValidationClient.ValidateLicense(form) == false)
                form.Close();
        }

        /// <summary>
        /// Shows the window first and then validates the license against it. Only a valid window is
        /// recorded in UIHelper under windowName, where the view-activation and closing handlers
        /// find it; an invalid or failing window is closed.
        /// </summary>
        public static void ShowWpfWindow(Window window, string windowName)
        {
            if (window == null)
                return;

            bool isValid = false;
            // validate again
            try
            {
                window.Show();

                isValid = LicenseValidationClient.ValidateLicense(window);
                if (isValid == true)
                    UIHelper.AddWPFWindow(window, windowName);
            }
            catch (Exception x)
            {
                // The exception message is shown, and isValid stays false, so the window is closed
                // below.
                System.Windows.Forms.MessageBox.Show("Error occurred when opening " + window.Title + ". " + x.Message);
            }

            if (isValid == false)
            {
                window.Close();
                return;
            }
        }


        #endregion

        #region Public Statics

        /// <summary>
        /// Initialises the shared ZENVELORBase instance for a command. Errors are stored on the
        /// instance instead of being thrown, so callers must check InitializationError. Null is
        /// returned only if GetInstance itself fails.
        /// </summary>
        public static ZENVELOR.UIBase.ZENVELORBase InitilizeUiBase(ExternalCommandData commandData)
        {
            ZENVELOR.UIBase.ZENVELORBase uiBase = null;
            try
            {
                uiBase = ZENVELOR.UIBase.ZENVELORBase.GetInstance();
                uiBase.Initialize(commandData);

                // Global settings are loaded before the project check, which then creates the
                // project folder in the document asset folder.
                DrasaVan.BusinessLayer.Settings.Settings.Load();
                ProjectSetupVM.CheckProjectFile(uiBase);    // this will first create the folder of the project in the document asset folder

                // set the linked file settings (from this document's project settings: another document's stay loaded after a switch;
                // its material library first, which the project settings' upgrade saves)
                DrasaVan.BusinessLayer.Settings.MaterialLibrary.Load();
                DrasaVan.BusinessLayer.Settings.ProjectDetails.Load();
                // Linked model options are set last, after both settings files for this document
                // have loaded.
                uiBase.EntityBll.SetLinkedModelOptions();
            }
            catch (Exception x)
            {
                if (uiBase != null)
                {
                    uiBase.InitializationError = true;
                    uiBase.InitializationErrorMsg = x.Message;
                }
            }

            return uiBase;
        }

        /// <summary>
        /// Reloads the material library and project details in the same order as InitilizeUiBase,
        /// then rebuilds the parameter list with LoadParametersList(true).
        /// </summary>
        public static void LoadProjectParameters(ZENVELOR.UIBase.ZENVELORBase uiBase)
        {
            // note: get dbvalues will try to load the current settings even if linked file
            DrasaVan.BusinessLayer.Settings.MaterialLibrary.Load();
            DrasaVan.BusinessLayer.Settings.ProjectDetails.Load();
            uiBase.LoadParametersList(true);
        }

        /// <summary>
        /// Asks the user for Existing or Proposed, deserializes the matching .MDS file from the
        /// document asset folder, and returns the model, or null as the deserializer gives it.
        /// </summary>
        public static DrasaVan.DataAccessLayer.Framework.ModelDetails LoadModel()
        {
            DrasaVan.BusinessLayer.EntityBll entityBll = new DrasaVan.BusinessLayer.EntityBll(true);
            string filename;
            var docFolder = entityBll.DocumentAssetsFolder;

            var buttonName = entityBll.GetUserOptions("Select one of the Groups", new string[] { "Existing", "Proposed" });

            // StartsWith is case-sensitive, so only a returned name beginning with lowercase "e"
            // selects EXISTING.MDS. Every other answer loads PROPOSED.MDS.
            if (buttonName.StartsWith("e"))
                filename = Path.Combine(docFolder, "EXISTING.MDS");
            else
                filename = Path.Combine(docFolder, "PROPOSED.MDS");

            // A loaded model is given the asset folder it came from, so it knows where its assets
            // live.
            var model = SerializationHelper.ProtoBufHelper.DeSerializeX<DrasaVan.DataAccessLayer.Framework.ModelDetails>(filename);
            if (model != null)
                model.AssetDir = docFolder;

            return model;
        }

        #endregion

        #region events

        /// <summary>
        /// Pane pages subscribe here to learn when Revit hides the register pane. DocumentClosing
        /// resets it to null.
        /// </summary>
        public static EventHandler RegisterHiddenEvent;
        /// <summary>
        /// The modify pane's counterpart, raised from Application_DockableFrameVisibilityChanged in
        /// the same way.
        /// </summary>
        public static event EventHandler ModifyHiddenEvent;
        #endregion

        #region Helper

        /// <summary>
        /// Writes the bitmap only when the file is missing, so existing icons are kept. With
        /// makeTransparent, the colour of the top-left pixel becomes transparent; no call here
        /// passes true.
        /// </summary>
        private void SaveBitmap(System.Drawing.Bitmap bitmap, string path, bool makeTransparent = false)
        {
            if (File.Exists(path) == false)
            {
                if (makeTransparent)
                    bitmap.MakeTransparent(bitmap.GetPixel(0, 0)); //make the background of the bitmap transparent

                bitmap.Save(path);
            }
        }

        /// <summary>
        /// Checks each tag family once per session behind a splash form owned by the given form.
        /// Room tags are compared against RoomTagVersion and the other four against
        /// WindowTagVersion. ReloadTagFamily logs its own errors, so the flag is always cleared.
        /// </summary>
        public static void CheckTagsForUpdate(UIApplication uiApp, System.Windows.Forms.Form form)
        {
            if (checkForTagUpdate == false)
                return;

            // add splashform to append messages
            DrasaVan.Notification.Events SplashEvents = new DrasaVan.Notification.Events();

            System.Windows.Forms.Form loadingFm = new ZENVELOR.CommonForms.SplashFrm(SplashEvents, form.Location, form.Width);
            loadingFm.Show(form);
            SplashEvents.OnNotify(null, "Checking for tag updates. Please wait...");

            ReloadTagFamily(uiApp, "SELLARIO_RoomTag", RoomTagVersion, SplashEvents);
            ReloadTagFamily(uiApp, "SELLARIO_WindowTag", WindowTagVersion, SplashEvents);
            ReloadTagFamily(uiApp, "SELLARIO_CurtainPanelTag", WindowTagVersion, SplashEvents);
            ReloadTagFamily(uiApp, "SELLARIO_DoorTag", WindowTagVersion, SplashEvents);
            ReloadTagFamily(uiApp, "SELLARIO_GenericWindowTag", WindowTagVersion, SplashEvents);

            checkForTagUpdate = false;

            loadingFm.Close();
        }

        /// <summary>
        /// Makes sure a year-suffixed copy of each tag family exists, e.g.
        /// SELLARIO_RoomTag2024.rfa, created by saving the base .rfa under the new name. It runs
        /// once per session.
        /// </summary>
        public static void CheckForCurrentYearTags(Document hostDocument, System.Drawing.Point location, int width)
        {
            // Returns immediately after the first completed run in a session.
            if (checkForTagYear == false)
                return;

            // add splashform to append messages
            DrasaVan.Notification.Events SplashEvents = new DrasaVan.Notification.Events();
            // This splash form is shown without an owner, unlike the one in CheckTagsForUpdate.
            ZENVELOR.CommonForms.SplashFrm loadingFm = new ZENVELOR.CommonForms.SplashFrm(SplashEvents, location, width);
            loadingFm.Show();

            CopyTagForCurrentYear(hostDocument, "SELLARIO_RoomTag", SplashEvents);
            CopyTagForCurrentYear(hostDocument, "SELLARIO_WindowTag", SplashEvents);
            CopyTagForCurrentYear(hostDocument, "SELLARIO_CurtainPanelTag", SplashEvents);
            CopyTagForCurrentYear(hostDocument, "SELLARIO_DoorTag", SplashEvents);
            CopyTagForCurrentYear(hostDocument, "SELLARIO_GenericWindowTag", SplashEvents);

            checkForTagYear = false;

            loadingFm.Close();
        }

        /// <summary>
        /// Builds the copy's name from the base tag name plus the host application's VersionNumber.
        /// When that file is missing, it opens the base .rfa, saves it under the new name, and
        /// always closes it unsaved and disposes it. Any failure, such as a missing base file, is
        /// swallowed.
        /// </summary>
        private static void CopyTagForCurrentYear(Document hostDocument, string tagName, DrasaVan.Notification.Events appendToSplashEvents)
        {
            try
            {
                var revitYear = hostDocument.Application.VersionNumber;
                var tagNameYear = tagName + revitYear;
                var originalPath = Path.Combine(BridaNex.Helper.GetConfigGlobalFolder(), "References", "Parameters", tagName + ".rfa");
                var newPath = Path.Combine(BridaNex.Helper.GetConfigGlobalFolder(), "References", "Parameters", tagNameYear + ".rfa");

                if (File.Exists(newPath) == false)
                {
                    appendToSplashEvents.OnNotify(null, "Updating " + $"{tagNameYear} ..." + "");
                    var doc = hostDocument.Application.OpenDocumentFile(originalPath);
                    try
                    {
                        doc.SaveAs(newPath);
                    }
                    finally
                    {
                        doc.Close(false);
                        doc.Dispose();
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Finds the host family named tag plus VersionNumber and reads its "Version" value from a
        /// family edit. If the value is missing or below latestVersion, it overwrites the year copy
        /// with the base file, loads it into the host and saves the copy. A family not found in the
        /// host means nothing happens; errors are logged.
        /// </summary>
        private static void ReloadTagFamily(UIApplication uiApp, string tagName, int latestVersion, DrasaVan.Notification.Events appendToSplashEvents)
        {
            try
            {
                var hostDocument = uiApp.ActiveUIDocument.Document;
                var revitYear = hostDocument.Application.VersionNumber;
                var tagNameYear = tagName + revitYear;

                // get the family
                var sourceFamilyPath = Path.Combine(BridaNex.Helper.GetConfigGlobalFolder(), "References", "Parameters", tagName + ".rfa");
                var updateCopyFamilyPath = Path.Combine(BridaNex.Helper.GetConfigGlobalFolder(), "References", "Parameters", tagNameYear + ".rfa");

                // The name must match exactly. The year-suffixed name is what
                // CopyTagForCurrentYear creates on disk.
                var family = new FilteredElementCollector(hostDocument).OfClass(typeof(Family)).Cast<Family>().FirstOrDefault(e => e.Name.Equals(tagNameYear));
                if (family != null)
                {
                    bool requireUpdate = false;
                    var familyDocument = hostDocument.EditFamily(family);
                    var versionFamilyParam = familyDocument.FamilyManager.get_Parameter("Version");

                    // A family without a "Version" parameter always needs an update.
                    if (versionFamilyParam == null) // old version
                        requireUpdate = true;
                    else
                    {
                        FamilyType currentFamilyType = null;
                        // Only the first family type is read; its value stands for the whole
                        // family.
                        foreach (FamilyType familyType in familyDocument.FamilyManager.Types)
                        {
                            // get first type
                            currentFamilyType = familyType;
                            break;
                        }

                        if (currentFamilyType != null)
                        {
                            // For example, a stored 3 against a latestVersion of 4 triggers an
                            // update, while a stored 4 does not.
                            if (currentFamilyType.AsInteger(versionFamilyParam).Value < latestVersion)
                                requireUpdate = true;
                        }
                    }

                    // The edited family document is closed without saving, before any file is
                    // replaced.
                    familyDocument.Close(false);

                    if (requireUpdate)
                    {
                        appendToSplashEvents.OnNotify(null, "Updating " + $"{tagName} ..." + "");

                        // copy the file to current project doc asset folder
                        File.Copy(sourceFamilyPath, updateCopyFamilyPath, true);

                        // open the family file
                        var updtDocument = uiApp.OpenAndActivateDocument(updateCopyFamilyPath);
                        // The FamilyOption instance decides how Revit handles the family that
                        // already exists in the host.
                        updtDocument.Document.LoadFamily(hostDocument, new ZallaRia.DataAccessLayer.FamilyOption());
                        // The host is made active again by its path, so the family document is no
                        // longer active when SaveAndClose runs.
                        uiApp.OpenAndActivateDocument(hostDocument.PathName);
                        updtDocument.SaveAndClose();
                    }
                }
            }
            catch (Exception x)
            {
                // Failures are logged instead of shown, so one family's problem does not stop the
                // others.
                Helper.Logger.Log(x, "Error when checking update for sellario tag families");
            }
        }
        #endregion
    }
}
