/*
 * Registers AutoCAD commands that open the plugin's WinForms dialogs, WPF windows and palettes,
 * and that build, save and replay calculation scripts. Most commands follow one path:
 * InitializeUIBase gets the shared ZENVELORBase, HasInitializeError stops the command on a failed
 * start-up, an already-open check prevents duplicates, LoadProjectParameters refreshes project
 * data, and ShowForm, ShowWpfWindow or AddPaletteSet shows the UI behind a license check. The
 * constructor wires DocumentActivated and DocumentDestroyed handlers while firstTime is set, and
 * those handlers tie every open window to the drawing at ZENVELORBase.LinkedDocumentFullPath. For
 * scripts, CreateRunScript prompts for TaskDetails, SaveRunScript writes them with protobuf to an
 * ".in" file, and RunTasks reads such a file and hands the tasks to CalculationService.
 */
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using BraneNo.UIBase;
using BridaNex;
using ZENVELOR;
using ZENVELOR.Client;
using ZENVELOR.CommonForms;
using ZENVELOR.CommonForms.Service;
using ZENVELOR.CommonForms.View;
using ZENVELOR.CommonForms.ViewModel;
using ZENVELOR.Controls;
using ZENVELOR.UIBase;
using ZENVELOR.WPFControls.ViewModel;
using ZENVELORHelper;
using SerializationHelper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Exception = System.Exception;
using BraneNo.View;
using DrasaVan.DataAccessLayer;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using SELLARIOWindows = System.Windows;


namespace BraneNo.Autocad
{
    public partial class AutocadCommand
    {
        private IConnectionDal conn;
        /// <summary>
        /// Both fields are read once, when the instance is built, so they keep the editor and
        /// database of whichever document was active then, even after the user switches drawings.
        /// </summary>
        private readonly Editor acCurEd = Application.DocumentManager.MdiActiveDocument.Editor;
        private readonly Autodesk.AutoCAD.DatabaseServices.Database acCurDb = Application.DocumentManager.MdiActiveDocument.Database;
        public static DrasaVan.Notification.Events RegisterModelEvent;
        public static DrasaVan.Notification.Events WPFRegisterModelEvent;
        /// <summary>
        /// Holds rays for other parts of this partial class; nothing in this file reads or fills
        /// it.
        /// </summary>
        private List<LightRay> rays = new List<LightRay>();

        public AutocadCommand()
        {
            // Runs before any settings or scripts are loaded, so numbers parsed later on this
            // thread use the decimal separator that Helper sets.
            Helper.SetDefaultThreadNumberDecimalSeparator();
            // The factory returns an object by the name "Transaction"; the as-cast leaves conn
            // null if that object does not implement IConnectionDal.
            conn = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
            // The block clears firstTime after attaching the handlers, so a later check that reads
            // the flag as false skips subscribing, deleting and migrating again.
            if (firstTime)
            {
                Application.DocumentManager.DocumentActivated += DocumentManager_DocumentActivated;
                Application.DocumentManager.DocumentDestroyed += DocumentManager_DocumentDestroyed;
                firstTime = false;

                //delete the cuix files of the old AutoCAD UI
                DeleteCuixFiles("Brirolia Ranginui");
                // Runs after the menu-file clean-up; both steps swallow their own exceptions, so
                // neither can stop the constructor.
                MigrateConfigFolder();
            }
        }

        /// <summary>
        /// Returns the shared instance even when a step fails, with InitializationError and its
        /// message set, so each command can report the failure through HasInitializeError instead
        /// of catching here; null comes back only when GetInstance itself throws.
        /// </summary>
        public ZENVELORBase InitializeUIBase()
        {
            ZENVELORBase uiBase = null;
            try
            {
                uiBase = ZENVELORBase.GetInstance();
                // Order matters: the base is initialised before Settings.Load, and the project
                // file check runs last, once both are in place.
                uiBase.Initialize(null);
                Settings.Load();
                ZENVELOR.CommonForms.ViewModel.ProjectSetupVM.CheckProjectFile(uiBase);
            }
            catch (Exception ex)
            {
                if (uiBase != null)
                {
                    uiBase.InitializationError = true;
                    uiBase.InitializationErrorMsg = ex.Message;
                }
            }
            return uiBase;
        }

        /// <summary>
        /// Migrate the AutoCAD UI for SELLARIO configuration folder.
        /// </summary>
        private void MigrateConfigFolder()
        {
            // Any exception ends the migration silently, leaving whatever was copied so far in
            // place.
            try
            {
                var newConfigFolderPath = BridaNex.Helper.GetConfigGlobalFolder();
                var licenseFilePath = Path.Combine(newConfigFolderPath, "LicenseSettings.xml");
                // A license settings file in the new global folder marks the migration as done, so
                // the copy runs only until that file exists.
                if (Directory.Exists(newConfigFolderPath) && File.Exists(licenseFilePath))
                    return;

                //move ProgramData folder
                var sourceDir = new DirectoryInfo(Path.Combine(BridaNex.Helper.ProgramDataFolder, BridaNex.Helper.SellarioSoftwareFolder, "Brirolia Tools"));
                var destinationDir = new DirectoryInfo(newConfigFolderPath);
                // Each of the two copies runs only when its source folder exists; CreateDirectory
                // makes the target first and does nothing if it is already there.
                if (Directory.Exists(sourceDir.FullName))
                {
                    Directory.CreateDirectory(destinationDir.FullName);
                    BridaNex.Helper.CopyFilesRecursively(sourceDir, destinationDir);
                }

                //move AppData folder
                var oldConfigFolderPath = BridaNex.Helper.GetConfigFolder();
                var sourceDirAppData = new DirectoryInfo(Path.Combine(BridaNex.Helper.AppDataFolder, BridaNex.Helper.SellarioSoftwareFolder, "Brirolia Tools"));
                var destinationDirAppData = new DirectoryInfo(oldConfigFolderPath);
                if (Directory.Exists(sourceDirAppData.FullName))
                {
                    Directory.CreateDirectory(destinationDirAppData.FullName);
                    BridaNex.Helper.CopyFilesRecursively(sourceDirAppData, destinationDirAppData);
                }
            }
            catch { }
        }

        /// <summary>
        /// Builds three file names from the base name, so "Brirolia Ranginui" gives "Brirolia
        /// Ranginui.cuix", "Brirolia Ranginui.mnr" and "Brirolia Ranginui_light.mnr", and deletes
        /// them from each AutoCAD profile found and then from the add-in folder.
        /// </summary>
        private void DeleteCuixFiles(string cuixFileToDelete)
        {
            try
            {
                var cuixFilesToDelete = new List<string>
                {
                    $"{cuixFileToDelete}.cuix",
                    $"{cuixFileToDelete}.mnr",
                    $"{cuixFileToDelete}_light.mnr"
                };
                // Covers seven roaming-AppData folders, "Autocad 2018" up to "Autocad 2024"; a
                // missing folder is skipped.
                for (var autocadYear = 2018; autocadYear <= 2024; autocadYear++)
                {
                    var sellarioMenuPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Autodesk", $"Autocad {autocadYear}");
                    if (Directory.Exists(sellarioMenuPath))
                    {
                        var sellarioMenuDir = new DirectoryInfo(sellarioMenuPath);
                        var sellarioMenuDirs = sellarioMenuDir.GetDirectories();
                        if (sellarioMenuDirs != null && sellarioMenuDirs.Length >= 1)
                        {
                            // Only the first subdirectory returned is searched; the files are
                            // looked for under its "enu\Support" folder.
                            var sellarioMenu = sellarioMenuDirs[0];
                            foreach (var cuixFileName in cuixFilesToDelete)
                            {
                                var cuixFilePath = Path.Combine(sellarioMenu.FullName, "enu", "Support", cuixFileName);
                                if (File.Exists(cuixFilePath))
                                {
                                    File.Delete(cuixFilePath);
                                }
                            }
                        }
                    }
                }

                //delete the cuix file in the properties folder
                var propsPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "properties", cuixFilesToDelete[0]);
                if (File.Exists(propsPath))
                {
                    File.Delete(propsPath);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Closes every tracked WPF window, every open WinForms form and every palette set when the
        /// destroyed document is the one the UI was linked to; destroying any other document
        /// changes nothing.
        /// </summary>
        private void DocumentManager_DocumentDestroyed(object sender, Autodesk.AutoCAD.ApplicationServices.DocumentDestroyedEventArgs e)
        {
            try
            {
                if (sender != null)
                {
                    // The event arguments carry the file name of the destroyed document; linked
                    // windows close only when that name equals the linked document path.
                    var docName = e.FileName;
                    if (ZENVELORBase.LinkedDocumentFullPath == docName)
                    {
                        //close the linked wpf windows
                        if (UIHelper.wpfWindows != null)
                        {
                            // Every entry is closed, then the dictionary is emptied so the next
                            // command starts with no tracked windows.
                            foreach (var w in UIHelper.wpfWindows)
                            {
                                w.Value.Close();
                            }
                            UIHelper.wpfWindows.Clear();
                        }

                        //close the linked win forms
                        if (System.Windows.Forms.Application.OpenForms is FormCollection screens)
                            foreach (var form in screens.Cast<Form>().ToArray())
                            {
                                form.Close();
                            }

                        //close the palettes
                        if (AcadUI.paletteSets != null)
                        {
                            foreach (var kv in AcadUI.paletteSets)
                            {
                                var palette = kv.Value;
                                // Removes the palette at index 0 when the set has content, then
                                // hides the set; the dictionary is cleared after the loop so the
                                // sets are rebuilt by the next palette command.
                                if (palette.Count > 0)
                                    palette.Remove(0);
                                palette.Visible = false;
                            }
                            AcadUI.paletteSets.Clear();
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Runs on every document switch: windows are enabled only while the newly active document
        /// is the linked one, so work done in them always targets the linked drawing.
        /// </summary>
        private void DocumentManager_DocumentActivated(object sender, Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs e)
        {
            try
            {
                if (sender != null)
                {
                    // CurrentDocument can be null while documents change; docName is then null and
                    // matches only a null linked path.
                    var docName = ((Autodesk.AutoCAD.ApplicationServices.DocumentCollection)sender).CurrentDocument?.Name;
                    var isLinkedToCurrentDoc = ZENVELORBase.LinkedDocumentFullPath == docName;

                    //enable the linked wpf windows
                    if (UIHelper.wpfWindows != null)
                    {
                        foreach (var w in UIHelper.wpfWindows)
                        {
                            w.Value.IsEnabled = isLinkedToCurrentDoc;
                        }
                    }

                    //enable the linked win forms
                    if (System.Windows.Forms.Application.OpenForms is FormCollection screens)
                        foreach (var form in screens.Cast<Form>().ToArray())
                        {
                            foreach (var ctrl in form.Controls)
                            {
                                ((Control)ctrl).Enabled = isLinkedToCurrentDoc;
                            }
                        }

                    //enable the palettes
                    if (!isLinkedToCurrentDoc && AcadUI.paletteSets != null)
                    {
                        foreach (var kv in AcadUI.paletteSets)
                        {
                            var palette = kv.Value;
                            if (palette.Visible)
                                palette.Visible = false;
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Shows the form modeless inside AutoCAD, restores its size if it came up with zero
        /// height, and then closes it when closeIfLicenseInvalid is true and the license check
        /// fails.
        /// </summary>
        private void ShowForm(Form form, bool closeIfLicenseInvalid = true)
        {
            try
            {
                var savedClientSize = form.ClientSize;
                Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(form);
                // Example: a form designed at 400x300 that opens at 400x0 is reset to 400x300 and
                // moved to screen point (100, 100).
                if (form.ClientSize.Height == 0)  //form is resized to zero height
                {
                    form.ClientSize = new System.Drawing.Size(savedClientSize.Width, savedClientSize.Height);
                    form.Location = new System.Drawing.Point(100, 100);
                }

                if (closeIfLicenseInvalid && !LicenseValidationClient.ValidateLicense(form))
                    form.Close();
            }
            catch (Exception ex)
            {
                // Any exception while showing is reported in a message box titled with the form's
                // text; the form is not closed here.
                System.Windows.Forms.MessageBox.Show("Error occurred when opening " + form.Text + ".\n" + ex.Message, form.Text);
            }
        }

        /// <summary>
        /// The window is shown before the license check, which receives the window itself, and is
        /// handed to UIHelper.AddWPFWindow under windowName only when the check passes, so the
        /// document handlers never track a window closed for licensing.
        /// </summary>
        private void ShowWpfWindow(System.Windows.Window window, string windowName)
        {
            if (window == null) return;

            try
            {
                Application.ShowModelessWindow(window);

                if (!LicenseValidationClient.ValidateLicense(window))
                {
                    window.Close();
                    return;
                }
                else
                {
                    UIHelper.AddWPFWindow(window, windowName);
                }

            }
            catch (Exception ex)
            {
                SELLARIOWindows.MessageBox.Show($"Error occurred when opening {window.Title}.\n{ex.Message}", window.Title);
            }
        }

        private void OpenCtrlForm(BridaNex.Helper.FormType formType, ZENVELORBase uiBase)
        {
            // The enum name doubles as the form name, so the open-form check and the created
            // control share one key per form type.
            var formName = formType.ToString();
            if (UIHelper.IsFormOpen(formName, true))
                return;

            var controlType = FormHelper.GetControlType(uiBase.Product, formType);

            if (controlType == null) return;

            // The control type comes from the product and form type and must take an ZENVELORBase in
            // its constructor; a type not derived from UserSettingsBaseControl gives null and a
            // NullReferenceException on the next line.
            var userSettingsFrm = Activator.CreateInstance(controlType, uiBase) as UserSettingsBaseControl;
            // With isModelessDialog false the Apply button is made visible, and the same flag asks
            // CreateCtrlDialogue for a non-modeless dialog; Populate runs through the callback
            // that is passed in.
            var isModelessDialog = false;
            userSettingsFrm.SetApplyButtonVisibility(!isModelessDialog);
            FormHelper.CreateCtrlDialogue(userSettingsFrm, formType, null, () => { userSettingsFrm.Populate(); }, isModelessDialog);
        }

        /// <summary>
        /// Runs before each dialog that reads project data: the material library and project
        /// details are loaded first, then the parameter list is rebuilt from them.
        /// </summary>
        private void LoadProjectParameters(ZENVELORBase uiBase)
        {
            DrasaVan.BusinessLayer.Settings.MaterialLibrary.Load();
            DrasaVan.BusinessLayer.Settings.ProjectDetails.Load();
            uiBase.LoadParametersList(true);
        }

        [CommandMethod("SELLARIOMaterial")]
        public void SELLARIOMaterial()
        {
            var uiBase = InitializeUIBase();
            // The form-type name serves as the caption for the start-up error message;
            // OpenCtrlForm repeats the same name as its open-form key.
            if (uiBase.HasInitializeError(Helper.FormType.Material.ToString()))
                return;

            OpenCtrlForm(Helper.FormType.Material, uiBase);
        }

        [CommandMethod("SELLARIOLegends")]
        public void SELLARIOLegends()
        {
            var uiBase = InitializeUIBase();
            if (uiBase.HasInitializeError(Helper.FormType.Legends.ToString()))
                return;

            OpenCtrlForm(Helper.FormType.Legends, uiBase);
        }

        [CommandMethod("SELLARIOCutback")]
        public void Cutback()
        {
            var commandName = "SELLARIOCutback";
            var uiBase = InitializeUIBase();
            if (uiBase.HasInitializeError(commandName))
                return;

            // Unlike most commands, Cutback uses the command name itself as the key for its
            // open-form check.
            if (UIHelper.IsFormOpen(commandName))
                return;

            CutbackFrm frm = new CutbackFrm(uiBase);
            ShowForm(frm, true);
        }

        [CommandMethod("SELLARIORegister")]
        public void OpenRegisterDialog()
        {
            var formName = "SELLARIORegister";
            try
            {
                var uiBase = InitializeUIBase();
                if (uiBase.HasInitializeError(formName))
                    return;

                // The license is checked before any WPF object is built, and a failed check ends
                // the command silently here.
                if (!LicenseValidationClient.ValidateLicense(uiBase))
                    return;

                ShowRegisterDialog(uiBase, formName);
            }
            catch (Exception ex)
            {
                // Catches failures from start-up, the license check and building the palette, and
                // shows them in a message box titled with the form name.
                System.Windows.Forms.MessageBox.Show("Error occurred when opening the " + formName + " dialog\n" + ex.Message, formName);
            }
        }

        // The dialog is a WPF palette; it is built here, so the command above runs without WPF up to it.
        private void ShowRegisterDialog(ZENVELORBase uiBase, string formName)
        {
            // A new dialog is built on each call; its PaletteGuid is what ties it to the palette
            // set replaced below.
            RegisterDialogAcad registerDialog = new RegisterDialogAcad(uiBase);
            bool notLinkedWithOpenedDoc = true;
            try
            {
                // The variable keeps the name of the method's result: false, or an exception,
                // causes the existing palette set with this GUID to be removed before the new
                // dialog is added.
                notLinkedWithOpenedDoc = uiBase.IsDialogLinkedWithActiveDocument(RegisterDialogAcad.LinkedDocumentFullPath, formName, registerDialog);
            }
            catch
            {
                notLinkedWithOpenedDoc = false;
            }
            if (!notLinkedWithOpenedDoc)
            {
                uiBase.RemovePaletteSet(registerDialog.PaletteGuid);
            }
            LoadProjectParameters(uiBase);
            // PaletteHidden is handed to the palette set as its callback, so the dialog is told
            // when the palette is hidden.
            Action<object> paletteCallBackFn = registerDialog.PaletteHidden;
            uiBase.AddPaletteSet(registerDialog, true, formName, registerDialog.PaletteGuid, paletteCallBackFn);
        }

        [CommandMethod("SELLARIOModify")]
        public void OpenModifyDialog()
        {
            var formName = "SELLARIOModify";
            try
            {
                var uiBase = InitializeUIBase();
                if (uiBase.HasInitializeError(formName))
                    return;

                if (!LicenseValidationClient.ValidateLicense(uiBase))
                    return;

                ShowModifyDialog(uiBase, formName);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error occurred when opening the " + formName + " dialog\n" + ex.Message, formName);
            }
        }

        // The dialog is a WPF palette; it is built here, so the command above runs without WPF up to it.
        private void ShowModifyDialog(ZENVELORBase uiBase, string formName)
        {
            ModifyDialogAcad modifyDialog = new ModifyDialogAcad(uiBase);
            bool notLinkedWithOpenedDoc = true;
            try
            {
                // Same rule as for the register dialog: a false result or an exception removes the
                // existing palette set with this GUID before the new one is added.
                notLinkedWithOpenedDoc = uiBase.IsDialogLinkedWithActiveDocument(ModifyDialogAcad.LinkedDocumentFullPath, formName, modifyDialog);
            }
            catch
            {
                notLinkedWithOpenedDoc = false;
            }

            if (!notLinkedWithOpenedDoc)
            {
                uiBase.RemovePaletteSet(modifyDialog.PaletteGuid);
            }
            LoadProjectParameters(uiBase);
            Action<object> paletteCallBackFn = modifyDialog.PaletteHidden;
            uiBase.AddPaletteSet(modifyDialog, true, formName, modifyDialog.PaletteGuid, paletteCallBackFn);
        }

        [CommandMethod("SELLARIOPreview")]
        public void OpenReportPreviewDialog()
        {
            // The window key "SelteVelPreview" differs from the command name; error messages and
            // the open-window check both use this key.
            var formName = "SelteVelPreview";
            var uiBase = InitializeUIBase();
            if (uiBase.HasInitializeError(formName))
                return;

            if (UIHelper.IsWPFWindowOpen(formName))
                return;

            // Project parameters are loaded before the window is built, so the dialog's
            // constructor sees the current project data.
            LoadProjectParameters(uiBase);
            ReportPreviewDialog frm = new ReportPreviewDialog(uiBase);
            ShowWpfWindow(frm, formName);
        }

        [CommandMethod("SELLARIOExport")]
        public void OpenReportExportDialog()
        {
            var formName = "SelteVelExport";
            var uiBase = InitializeUIBase();
            if (uiBase.HasInitializeError(formName))
                return;

            if (UIHelper.IsWPFWindowOpen(formName))
                return;

            LoadProjectParameters(uiBase);
            ReportExportDialog frm = new ReportExportDialog(uiBase);
            ShowWpfWindow(frm, formName);
        }

        [CommandMethod("SELLARIOCalculation")]
        public void OpenCalculationDialog()
        {
            var formName = "SELLARIOCalculation";
            var uiBase = InitializeUIBase();
            if (uiBase.HasInitializeError(formName))
                return;

            if (UIHelper.IsWPFWindowOpen(formName))
                return;

            // Must run first: ProjectDetails.Instance is read on the next line for the neighbour
            // analysis setting given to ConverterClient.
            LoadProjectParameters(uiBase);
            ConverterClient converterClient = new ConverterClient(ProjectDetails.Instance.NeighbourAnalysis);
            RunCalculationVM vm = new RunCalculationVM(uiBase);
            CalculationService calService = new CalculationService(uiBase, false);
            var assetVM = new CalculationAssetVM(converterClient, uiBase);
            // The view model, calculation service and asset view model are built separately and
            // injected; this CalculationService is created with false, unlike the script path
            // below, which passes true.
            RunCalculationDialog frm = new RunCalculationDialog(uiBase, vm, calService, assetVM);
            ShowWpfWindow(frm, formName);
        }

        [CommandMethod("SELLARIOLabel")]
        public void OpenLabelDialog()
        {
            // The form class name is the key for the open-form check, while the command name is
            // used for the start-up error message.
            var formName = nameof(LabelFrm);
            var commandName = "SELLARIOLabel";
            var uiBase = InitializeUIBase();
            if (uiBase.HasInitializeError(commandName))
                return;

            if (UIHelper.IsFormOpen(formName))
                return;

            LabelFrm frm = new LabelFrm(uiBase);
            ShowForm(frm, true);
        }

        [CommandMethod("SELLARIORenderCpu")]
        public void OpenRenderCpuDialog()
        {
            var formName = nameof(RenderFrm);
            var commandName = "SELLARIORenderCpu";
            var uiBase = InitializeUIBase();
            if (uiBase.HasInitializeError(commandName))
                return;

            if (UIHelper.IsFormOpen(formName))
                return;

            RenderFrm frm = new RenderFrm(uiBase);
            ShowForm(frm, true);
        }

        [CommandMethod("SELLARIORenderGpu")]
        public void OpenRenderGpuDialog()
        {
            var formName = nameof(GPURenderForm);
            var commandName = "SELLARIORenderGpu";
            var uiBase = InitializeUIBase();
            if (uiBase.HasInitializeError(commandName))
                return;

            if (UIHelper.IsFormOpen(formName))
                return;

            GPURenderForm frm = new GPURenderForm(uiBase);
            ShowForm(frm, true);
        }

        [CommandMethod("SELLARIOSettings")]
        public void SELLARIOSettings()
        {
            try
            {
                var formName = "ProjectAndAppSettingsForm";
                var commandName = "SELLARIOSettings";
                var uiBase = InitializeUIBase();
                if (uiBase.HasInitializeError(commandName))
                    return;

                if (UIHelper.IsFormOpen(formName))
                    return;

                LoadProjectParameters(uiBase);
                ZENVELOR.CommonForms.ProjectAndAppSettingsForm frm = new ZENVELOR.CommonForms.ProjectAndAppSettingsForm(uiBase);
                // Shown with Show instead of ShowForm, so this form gets no license check and no
                // zero-height repair, and any exception goes to the command line.
                frm.Show();
            }
            catch (Exception e)
            {
                this.acCurEd.WriteMessage(e.Message);
            }
        }

        [CommandMethod("LanraNo")]
        public void LanraNo()
        {
            // The UseSoftwareLicense setting decides whether the license manager opens in
            // offline-file mode; this command needs no UI base.
            var activateOfflineFile = Settings.Instance.ConfigSection.Calculation.UseSoftwareLicense;
            AboutFrm.OpenLicenseManager(activateOfflineFile);
        }

        [CommandMethod("TelbeViar")]
        public void TelbeViar()
        {
            try
            {
                var uiBase = InitializeUIBase();
                // The cast to BllBase throws InvalidCastException when EntityBll is another type;
                // that exception, like any updater failure, is written to the command line.
                BridaNex.Helper.RunUpdater("updater", ((DrasaVan.BusinessLayer.BllBase)uiBase.EntityBll).ProductVersion);
            }
            catch (Exception e)
            {
                this.acCurEd.WriteMessage(e.Message);
            }
        }

        [CommandMethod("SELLARIOViewTest")]
        public void SELLARIOViewTest()
        {
            var formName = nameof(ViewFrm);
            var commandName = "SELLARIOViewTest";
            var uiBase = InitializeUIBase();
            if (uiBase.HasInitializeError(commandName))
                return;

            if (UIHelper.IsFormOpen(formName))
                return;

            ViewFrm frm = new ViewFrm(uiBase);
            ShowForm(frm, true);
        }

        #region Calculation scripts

        /// <summary>
        /// Runs either the tasks passed in or, when tasksToRun is null, the tasks read from the
        /// protobuf script at scriptFullPath; it returns false after showing the error message when
        /// the file is missing, the list is empty or a task fails.
        /// </summary>
        private bool RunTasks(string scriptFullPath, ZENVELORBase uiBase, List<TaskDetails> tasksToRun = null)
        {
            try
            {
                if (tasksToRun == null)
                {
                    if (File.Exists(scriptFullPath))
                        tasksToRun = ProtoBufHelper.DeSerialize<List<TaskDetails>>(scriptFullPath);
                    else
                    {
                        throw new Exception("Script path is not valid. " + scriptFullPath);
                    }
                }

                if (tasksToRun.HasNoElement())
                    throw new Exception("No tasks found to be run");

                // Example: two tasks with calculation types A and B print "Running A,B
                // calculation(s)..." before any work starts.
                acCurEd.WriteMessage("\nRunning " + string.Join(",", tasksToRun.Select(task => task.CalculationType).ToArray()) + " calculation(s)...\n");

                // The run reads the drawing's translation point, worked out here as the calculation dialog does when it opens.
                uiBase.GetTranslationPoint();
                var calService = new CalculationService(uiBase, true);
                calService.RunTasks(tasksToRun);

                return true;
            }
            catch (Exception ex)
            {
                uiBase.EntityBll.DisplayMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Builds a task list through command-line prompts and loops until the user gives a blank
        /// regulation or answers "Run" after a task; a failed step restarts at the regulation
        /// prompt and keeps the tasks already added.
        /// </summary>
        private List<TaskDetails> CreateRunScript(ZENVELORBase uiBase)
        {
            var groupBll = new DrasaVan.BusinessLayer.GroupBll();
            var tasksToSave = new List<TaskDetails>();
            var calService = new CalculationService(uiBase, true);

            Helper.RenderingMethod renderingMethod = ProjectDetails.Instance.RenderingMethod;
            // The regulations offered depend on the project's rendering method, GPU or CPU, and
            // the same method is stored into each task built below.
            var regulations = renderingMethod == Helper.RenderingMethod.GPU ? uiBase.SupportedGPURegulationInfos() : uiBase.SupportedCPURegulationInfos();
            // Underscores are shown as hyphens; Helper.Regulations.ASHRAE_009_10 is offered as
            // "ASHRAE-009-10", and a typed "ashrae-009-10" becomes "ashrae_009_10" again before a
            // case-insensitive parse.
            var regsToDisplay = regulations.Select(r => r.Regulation.ToString().Replace("_", "-")).ToArray();

            #region Regulations

            do
            {
                var selectedRegulationOption = uiBase.EntityBll.GetUserOptions("\nSelect regulations:", regsToDisplay);
                if (string.IsNullOrWhiteSpace(selectedRegulationOption)) { break; }
                Helper.Regulations selectedRegulation;
                if (!Enum.TryParse(selectedRegulationOption.Replace("-", "_"), true, out selectedRegulation))
                {
                    uiBase.EntityBll.DisplayMessage("\nPlease select a valid regulation.");
                    // Inside this do-while(true), continue jumps to the always-true condition, so
                    // the loop goes back to the regulation prompt.
                    continue;
                }

                var reg = regulations.FirstOrDefault(x => x.Regulation == selectedRegulation);
                var calsToDisplay = reg.Calculations.Select(r => r.CalculationName.ToString().Replace("_", "-")).ToArray();

                #region Calculations

                Helper.CalculationType selectedcalculation;
                // Calculation names use the same hyphen-to-underscore mapping as regulations
                // before they are parsed into Helper.CalculationType.
                var selectedCalOption = uiBase.EntityBll.GetUserOptions("\nSelect Calculation:", calsToDisplay);
                if (!Enum.TryParse(selectedCalOption.Replace("-", "_"), true, out selectedcalculation))
                {
                    uiBase.EntityBll.DisplayMessage("\nPlease select a valid calculation type.");
                    continue;
                }

                #region Asset Entities

                //Generate results for a group or those entities selected    
                var assetEntityType = "Selected Items";
                assetEntityType = uiBase.EntityBll.GetUserOptions("Select entity by", new[] { "Group", "Select" });

                // The branch is chosen by the first letter of the answer in lower case; any answer
                // not starting with "g" falls to the interactive selection.
                if (assetEntityType.StartsWith("g")) //---group
                {
                    // Group names are upper-cased before the existence check, so the name typed is
                    // matched in upper case.
                    var groupName = uiBase.EntityBll.GetUserOptions("Group Name: ", new string[0]).ToUpper();
                    if (!groupBll.Exist(groupName))
                    {
                        uiBase.EntityBll.DisplayMessage($"Group {groupName} does not exists");
                        continue;
                    }
                    assetEntityType = groupName;
                }
                else //---select
                {
                    assetEntityType = "Selected Items";
                    // Picks the entity kind from the calculation: amenity when supported, else
                    // room, else window; amenity is tested first, so a calculation supporting both
                    // uses amenity.
                    if (calService.SupportsAmenityGroup(selectedcalculation))
                    {
                        calService.GetEntitiesFromCommand("amenity", selectedRegulation);
                    }
                    else if (calService.SupportsRoomGroup(selectedcalculation))
                    {
                        calService.GetEntitiesFromCommand("room", selectedRegulation);
                    }
                    else
                    {
                        calService.GetEntitiesFromCommand("window", selectedRegulation);
                    }
                }

                #endregion Asset Entities

                #region Model Groups

                var modelGroupTypeSelected = uiBase.EntityBll.GetUserOptions("Model Group", new[] { "Existing", "Proposed", "Both" });

                // Only answers starting with "e", "p" or "b" pass, and the same text is then
                // parsed case-insensitively into Helper.GROUPS.
                if (!modelGroupTypeSelected.StartsWith("e") && !modelGroupTypeSelected.StartsWith("p") && !modelGroupTypeSelected.StartsWith("b"))
                {
                    uiBase.EntityBll.DisplayMessage("No group selected.");
                    continue;
                }

                #endregion Model Groups

                #region Task Details

                var calInfo = reg.Calculations.Where(x => x.CalculationType == selectedcalculation).FirstOrDefault();
                // The boolean before the last argument is true only for the ASHRAE_009_10
                // regulation; the entity source is either the group name or "Selected Items".
                var tsd = calService.CreateTaskDetails(selectedcalculation, Helper.ParseEnum<Helper.GROUPS>(modelGroupTypeSelected, true), assetEntityType, true, calInfo, renderingMethod, reg.Regulation == Helper.Regulations.ASHRAE_009_10, reg.Regulation);

                #endregion Task Details

                if (tsd != null)
                {
                    tasksToSave.Add(tsd);
                    // An answer starting with "r" ends the loop and returns the list; any other
                    // answer starts the next task at the regulation prompt.
                    if (uiBase.EntityBll.GetUserOptions("", new[] { "Next task", "Run" }).StartsWith("r"))
                        break;
                }
                else
                {
                    uiBase.EntityBll.DisplayMessage("\nCannot create task with these parameters.");
                    continue;
                }

                #endregion Calculations
            }
            while (true);

            #endregion Regulations

            return tasksToSave;
        }

        /// <summary>
        /// Returns the full path of the saved ".in" file, or an empty string after logging when the
        /// shared folder is missing, the name is blank or writing fails.
        /// </summary>
        private string SaveRunScript(string localTasksFolder, ZENVELORBase uiBase, List<TaskDetails> tasksToSave)
        {
            try
            {
                var tasksFolderPath = string.Empty;

                if (uiBase.EntityBll.GetUserOptions("\nSave ", new[] { "Local", "Shared" }).Trim().StartsWith("l"))
                {
                    tasksFolderPath = localTasksFolder;
                }
                else
                {
                    // The shared folder is asked for only while the setting is empty, and the
                    // answer is stored in Settings, so later saves reuse it without asking.
                    if (string.IsNullOrWhiteSpace(Settings.Instance.ConfigSection.Calculation.ScriptsSharedFolder))
                        Settings.Instance.ConfigSection.Calculation.ScriptsSharedFolder = uiBase.EntityBll.GetUserOptions("\nShared Folder path: (If path contains spaces, put path inside double quotes) ");
                    if (!Directory.Exists(Settings.Instance.ConfigSection.Calculation.ScriptsSharedFolder))
                        throw new Exception("\nShared folder path does not exist.");
                    tasksFolderPath = Settings.Instance.ConfigSection.Calculation.ScriptsSharedFolder;
                }

                var tasksFileName = uiBase.EntityBll.GetUserOptions($"Script name to save. (Path and extension is not needed)");
                if (!string.IsNullOrWhiteSpace(tasksFileName))
                {
                    // The extension check ignores case: "roof" becomes "roof.in", while "Roof.IN"
                    // is kept as typed.
                    if (!tasksFileName.ToLower().EndsWith(".in")) { tasksFileName += ".in"; }
                }
                else
                    throw new Exception("\nPlease enter a valid name for the script.");

                // Creates the target folder when needed; for an existing folder the call does
                // nothing.
                System.IO.Directory.CreateDirectory(tasksFolderPath);
                string fullFilePath = System.IO.Path.Combine(tasksFolderPath, tasksFileName);
                ProtoBufHelper.Serialize(tasksToSave, fullFilePath);
                return fullFilePath;
            }
            catch (Exception ex)
            {
                acCurEd.WriteMessage(ex.Message);
                BridaNex.Helper.Logger.Log(ex, "Error occurred when saving calculation script", LogCategory.Error);
                return string.Empty;
            }
        }

        [CommandMethod("runlastCalculationScript")]
        public void RunLastCalculationScript()
        {
            // The saved path is lowercased, so the ".in" check also matches an upper-case
            // extension; a path without ".in" gets it appended, "C:\scripts\roof" becoming
            // "c:\scripts\roof.in".
            string scriptFile = Settings.Instance.ConfigSection.Calculation.LastTaskSettingsFilePath.ToLower();
            if (!string.IsNullOrWhiteSpace(scriptFile))
            {
                var uiBase = InitializeUIBase();
                // Project parameters are loaded before the script runs; an empty setting makes the
                // command do nothing at all.
                LoadProjectParameters(uiBase);
                string scriptExtension = scriptFile.EndsWith(".in") ? "" : ".in";
                scriptFile += scriptExtension;
                RunTasks(scriptFile, uiBase);
            }
        }

        #endregion Calculation scripts
    }
}
