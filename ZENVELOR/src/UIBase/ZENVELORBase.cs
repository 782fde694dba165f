/*
 * Abstract base for the host-application UIs. A static factory picks the concrete subclass by
 * reflection from the detected product, and Initialize then builds the business-layer objects that
 * most other members dereference, so it must run first. Report events from those objects drive a
 * progress bar through TaskManagerBll. The calculation-type and regulation lists are all filtered
 * from the subclass's CalculationInfosByRegulation. The rest routes parameter edits to the
 * business objects, runs a periodic license check, wraps colour dialogs around abstract button and
 * brush setters, and saves camera settings to ProjectDetails and Settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Media;
using BridaNex;
using ZENVELOR.Client;
using ZENVELOR.Controls;
using ZENVELOR.WPFControls.View;
using ZENVELORHelper;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using static BridaNex.Helper;
using Brush = System.Windows.Media.Brush;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Settings = DrasaVan.BusinessLayer.Settings.Settings;
using Timer = System.Timers.Timer;

namespace ZENVELOR.UIBase {
    /// <summary>
    /// Subclasses supply the product, colour handling, calculation infos and render-model loading.
    /// The base holds the shared workflow that uses them.
    /// </summary>
    public abstract class ZENVELORBase {
        /// <summary>
        /// Has the same shape as EventHandler, so Action&lt;object, EventArgs&gt; handlers can be
        /// attached through their Invoke method.
        /// </summary>
        public delegate void LicenseValidationHandler(object sender, EventArgs args);

        /// <summary>
        /// Filled from EntityBll.ModelName in Initialize. A blank value makes
        /// CheckDocumentIsSavedAndPathIsValid treat the document as unsaved.
        /// </summary>
        public string LinkedModelName;
        public bool InitializationError;
        public string InitializationErrorMsg;
        public UserSettingsBaseControl UserSettingsForm;
        public ProjectSettingsBaseControl ProjectSettingsForm;
        /// <summary>
        /// Optional. The report handlers write a 0–100 percentage into it only when it is non-null.
        /// </summary>
        public ToolStripProgressBar ProgressBar;
        /// <summary>
        /// Stays null until SetLicenseCheckTimer runs.
        /// </summary>
        private Timer licenseCheckTimer;
        /// <summary>
        /// Lets a tick that arrives while a validation is still running return at once instead of
        /// validating twice.
        /// </summary>
        private bool IsLicenseValidationPending;
        /// <summary>
        /// Static, so every instance shares it and the most recent Initialize overwrites it.
        /// </summary>
        public static string LinkedDocumentFullPath;

        /// <summary>
        /// Raised from the timer's Elapsed handler. SynchronizingObject is not set, so this runs on
        /// a thread-pool thread, not the UI thread.
        /// </summary>
        public event LicenseValidationHandler NotifyInvalidLicense;
        public abstract Product Product { get; }
        public abstract int GetButtonColor(Button button);
        protected abstract void SetButtonColor(Button button, Color buttonColor);
        protected abstract void SetButtonColor(Button button, Tuple<Color, string> colorTuple);
        protected abstract Tuple<object,string> SetBrushColor(Color buttonColor);
        public GroupBll GroupBll { get; private set; }
        public WindowBll WindowBll { get; private set; }
        public RoomBll RoomBll { get; private set; }
        public EntityBll EntityBll { get; private set; }
        public AmenityBll AmenityBll { get; private set; }
        /// <summary>
        /// Stays null until a subclass assigns it. Every report handler returns early while it is
        /// null.
        /// </summary>
        public TaskManager TaskManagerBll { get; protected set; }
        public ViewBll ViewBll { get; private set; }
        /// <summary>
        /// Single source for all the Supported* lists and regulation-info methods below.
        /// </summary>
        public abstract Dictionary<Regulations, RegulationInfo> CalculationInfosByRegulation { get; }
        public abstract List<RenderFunc> SupportedRenderFunctions { get; }

        public abstract bool UseLocalDateTime { get; }
        public abstract bool FacadeVertexCalculation { get; }
        public abstract bool RenderBackFace();
        public abstract DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure.AccelarateIntersect LoadRenderModel(RaytracingMethod method, ModelDetails md);
        public abstract bool[] GetCameraSettingsVisibility();
        /// <summary>
        /// Resolves the subclass from an assembly-qualified type name. If the assembly cannot be
        /// loaded, Type.GetType returns null and CreateInstance throws. An unrecognised product
        /// returns null. The new instance is not initialised, so callers still have to call
        /// Initialize.
        /// </summary>
        public static ZENVELORBase GetInstance() {
            var product = GetProductName();
            if (product == Product.Sketchup)
                return (ZENVELORBase)Activator.CreateInstance(Type.GetType("SELLARIOSketchupUI.UIBase.SkupUI,SELLARIOSketchupUI"));

            if (product == Product.Acad)
                return (ZENVELORBase)Activator.CreateInstance(Type.GetType("BraneNo.UIBase.AcadUI,BraneNo"));

            if (product == Product.Revit)
                return (ZENVELORBase)Activator.CreateInstance(Type.GetType("SelreVel.UIBase.RevitUI,SelreVel"));

            if (product == Product.GH)
                return (ZENVELORBase)Activator.CreateInstance(Type.GetType("MBSGHUI.UIBase.GHUI,MBSGHUI"));

            return null;
        }

        /// <summary>
        /// EntityBll receives the application object only when one is given. The last step throws
        /// for an unsaved document, and by then the business objects and event subscriptions
        /// already exist.
        /// </summary>
        public virtual void Initialize(object applicationObject = null) {
            //Entity bll is required by view bll
            EntityBll = new EntityBll(createDataAccessObj: true);

            if (applicationObject != null)
                EntityBll.SetApplicationObject(applicationObject);

            RoomBll = new RoomBll(createDataAccessObj: true);
            WindowBll = new WindowBll();
            GroupBll = new GroupBll();
            AmenityBll = new AmenityBll(createDataAccessObj: true);
            ViewBll = new ViewBll();

            FileHelper.CopyConfigFilesToAppData();

            // Only these three business objects have their report events wired. The finalizer
            // removes the same three subscriptions.
            ToggleReportEvents(WindowBll.Events, add: true);
            ToggleReportEvents(RoomBll.Events, add: true);
            ToggleReportEvents(AmenityBll.Events, add: true);

            InitSettingsFormInstance();
            LinkedModelName = EntityBll.ModelName;
            LinkedDocumentFullPath = EntityBll.DocumentFilePath;

            // The log listener goes into the document's job folder and is added only when the
            // document file exists. For an unsaved document the check on the next line throws
            // anyway.
            if (File.Exists(EntityBll.DocumentFilePath))
                Logger.AddListener(Path.Combine(EntityBll.DocumentJobFolder, "DrasaVanLog.txt"));

            CheckDocumentIsSavedAndPathIsValid();
        }
        public abstract bool IsModelShiftRequired();

        /// <summary>
        /// When no shift is required it returns Point3D.Zero without looking at testP, so a null
        /// point is rejected only when a shift is needed. Errors are logged and then rethrown to
        /// the caller.
        /// </summary>
        public DrasaVan.DataAccessLayer.Framework.Point3D GetTranslationPoint(DrasaVan.DataAccessLayer.Framework.Point3D testP) {
            if (!IsModelShiftRequired()) return DrasaVan.DataAccessLayer.Framework.Point3D.Zero;
            try {
                if (testP == null)
                    throw new Exception("test point is null.");

                return EntityBll.GetTranslationPoint(testP);
            } catch (Exception ex) {
                Logger.Log(ex, "Error Occurred on IsModelLargeCoord:");
                throw ex;
            }
        }
        /// <summary>
        /// The sample point is the first vertex of the face of the window from
        /// WindowBll.GetLucky(). If that gives nothing, GroupBll's model sample coordinate is used.
        /// If both are null, it throws. The wrapping exception puts the context text directly after
        /// the original message, with no separator.
        /// </summary>
        public DrasaVan.DataAccessLayer.Framework.Point3D GetTranslationPoint() {
            if (!IsModelShiftRequired()) return DrasaVan.DataAccessLayer.Framework.Point3D.Zero;
            try {
                Point3D samplePoint = null;

                var win = WindowBll.GetLucky();
                if (win != null) samplePoint = win.Face.Vertecies[0];
                if (samplePoint == null)
                    samplePoint = GroupBll.GetModelSampleCoordinate();

                if (samplePoint == null)
                    throw new Exception("Cannot get a sample point for large coordinate test. Check whether the model has EXISTING/PROPOSED/SURROUNDING group");

                return EntityBll.GetTranslationPoint(samplePoint);
            } catch (Exception ex) {
                var msg = "Error Occurred when getting sample point for large coordinate test.";
                Logger.Log(ex, msg);
                throw new Exception(ex.Message + msg, ex);
            }
        }
        public abstract void InitSettingsFormInstance();
        /// <summary>
        /// No-op by default. Subclasses that load parameter names override it.
        /// </summary>
        public virtual void LoadParametersList(bool loadWindowNames) {
        }

        /// <summary>
        /// Stores the names on the matching sort-reference property and then persists them through
        /// EntityBll. RoomType, ROLType and any unlisted value return before anything is stored or
        /// persisted.
        /// </summary>
        public virtual void UpdateParameterList(ParameterMapName parameterMapName, List<string> updatedNames) {
            switch (parameterMapName) {
                case ParameterMapName.BuildingId:
                    EntityBll.BuildingIdsSortRef = updatedNames;
                    break;
                case ParameterMapName.FloorId:
                    EntityBll.FloorIdsSortRef = updatedNames;
                    break;
                case ParameterMapName.RoomId:
                    RoomBll.RoomIdsSortRef = updatedNames;
                    break;
                case ParameterMapName.RoomName:
                    RoomBll.RoomAttributes = updatedNames;
                    break;
                case ParameterMapName.WindowId:
                    WindowBll.WinIdsSortRef = updatedNames;
                    break;
                case ParameterMapName.WindowName:
                    WindowBll.WindowAttributes = updatedNames;
                    break;
                case ParameterMapName.AmenityTypeId:
                    AmenityBll.AmenityIdsSortRef = updatedNames;
                    break;
                case ParameterMapName.RoomType:
                case ParameterMapName.ROLType:
                    return;
                default:
                    return;
            }

            EntityBll.UpdateParameterList(parameterMapName, updatedNames); //persist data
        }

        /// <summary>
        /// RoomType is stored on RoomBll before being persisted. WindowType and GlassTransmittance
        /// are only persisted.
        /// </summary>
        public virtual void UpdateParameterMap(ParameterMapName parameterMapName, Dictionary<string, double> updatedParametersMap) {
            //Additional logic
            switch (parameterMapName) {
                // RoomType, WindowType and GlassTransmittance fall through to
                // EntityBll.UpdateParameterMap for saving.
                // ROLType and PropType are saved only in ProjectDetails. Name types are ignored.
                case ParameterMapName.RoomType:
                    RoomBll.RoomTypeIdsSortRef = updatedParametersMap;
                    break;
                case ParameterMapName.ROLType:
                case ParameterMapName.PropType:
                    // The pass values are cleared and then copied, so keys missing from the new
                    // map disappear. For example, old {C:3} plus new {A:1, B:2} leaves just A and
                    // B. Nothing reaches EntityBll for these types.
                    DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.ROLPassValues.Clear();
                    foreach (var pvts in updatedParametersMap) {
                        DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.ROLPassValues[pvts.Key] = pvts.Value;
                    }
                    DrasaVan.BusinessLayer.Settings.ProjectDetails.Update();
                    return;
                case ParameterMapName.RoomName:
                case ParameterMapName.WindowName:
                    return;
                case ParameterMapName.WindowType:
                case ParameterMapName.GlassTransmittance:
                    break;
                default:
                    return;
            }

            EntityBll.UpdateParameterMap(parameterMapName, updatedParametersMap);
        }
        /// <summary>
        /// Each call builds a new timer and attaches the handler again. The timer already in the
        /// field is not disabled here, so pair each call with UnSetLicenseCheckTimer.
        /// </summary>
        public void SetLicenseCheckTimer(Action<object, EventArgs> invalidLicenseEventHandler) {
            //Wait for 5 minutes for the first license check time
            const int licenseCheckInterval = 5; //in minutes

            // 5 * 60 * 1000 = 300000 ms. With AutoReset the check repeats every five minutes after
            // the first one.
            licenseCheckTimer = new Timer(interval: licenseCheckInterval * 60 * 1000);
            licenseCheckTimer.Elapsed += timer_LicenseChecker_Tick;

            licenseCheckTimer.AutoReset = true;
            licenseCheckTimer.Enabled = true;
            if (invalidLicenseEventHandler != null)
                NotifyInvalidLicense += invalidLicenseEventHandler.Invoke;
        }
        /// <summary>
        /// Stops and detaches the tick only. Handlers added to NotifyInvalidLicense stay
        /// subscribed, and a null timer is ignored.
        /// </summary>
        public void UnSetLicenseCheckTimer() {
            if (licenseCheckTimer != null) {
                licenseCheckTimer.Enabled = false;
                licenseCheckTimer.Elapsed -= timer_LicenseChecker_Tick;
            }
        }
        /// <summary>
        /// The pending flag is cleared only after ValidateLicense returns. If it throws, the flag
        /// stays true and every later tick returns early.
        /// </summary>
        public void timer_LicenseChecker_Tick(object sender, EventArgs e) {
            if (IsLicenseValidationPending) return;
            IsLicenseValidationPending = true;
            if(!LicenseValidationClient.ValidateLicense(null))
                NotifyInvalidLicense?.Invoke(this, new EventArgs());

            IsLicenseValidationPending = false;
        }

        /// <summary>
        /// Returns true when no path is given or it equals the active document path (exact,
        /// case-sensitive string comparison). Otherwise it either throws the message or shows it
        /// and returns false.
        /// </summary>
        public bool IsDialogLinkedWithActiveDocument(string dialogLinkedDrawingPath, string dialogName, object owner, bool throwExceptionIfFalse = false) {
            if (string.IsNullOrWhiteSpace(dialogLinkedDrawingPath) || dialogLinkedDrawingPath == EntityBll.DocumentFilePath) return true;

            const string caption = "Different Active Model";
            var msg = "The " + dialogName + " dialog isn't linked to the currently active model " + EntityBll.DocumentFilePath + ".\n";
            msg += "It is linked with " + dialogLinkedDrawingPath + ".\n Please close and reopen this dialog.";

            if (throwExceptionIfFalse)
                throw new Exception(msg);

            // The owner's type picks the message box: a WinForms Form, then a WPF Window, and
            // otherwise an unowned WinForms box.
            var winForm = owner as Form;
            if (winForm != null)
                MessageBox.Show(winForm, msg, caption);
            else {
                var window = owner as System.Windows.Window;
                if (window != null)
                    System.Windows.MessageBox.Show(window, msg, caption);
                else
                    MessageBox.Show(msg, caption);
            }
            return false;
        }

        /// <summary>
        /// The length checks go from longest first. Over 190 characters logs the full warning and
        /// returns. 171–190 logs only the length. 170 or fewer logs nothing. For example, 200 gives
        /// the warning and 180 gives the short line. Neither case throws.
        /// </summary>
        public void CheckDocumentIsSavedAndPathIsValid(){
            if (string.IsNullOrWhiteSpace(LinkedModelName) || !File.Exists(EntityBll.DocumentFilePath))
                throw new Exception("The active document is not saved.\nPlease Open a saved document or Save the current document.");

            var docPathLength = EntityBll.DocumentFilePath.Length;
            if (docPathLength > 190) {
                
                var msg = string.Format("The document file path is {0} characters long.\n", docPathLength) 
                                        + "This could potentially lead to \"path too long error\" for brirolia images, reports and room result images later.\n"
                                        + "The Windows limit for file path is 260 characters.\n\n"
                                        + "Please shorten the document file path";
                Logger.Log(msg);
                return;
            }

            if (docPathLength > 170)
                Logger.Log(string.Format("The document file path is {0}.", docPathLength));
        }

        /// <summary>
        /// The null-conditionals cover an instance on which Initialize never ran. Exceptions are
        /// swallowed because one escaping a finalizer ends the process.
        /// </summary>
        ~ZENVELORBase() {
            try {
                ToggleReportEvents(WindowBll?.Events, add: false);
                ToggleReportEvents(RoomBll?.Events, add: false);
                ToggleReportEvents(AmenityBll?.Events, add: false);
            } catch (Exception) {
            }
        }

        /// <summary>
        /// A null events object is ignored. Calling twice with add true subscribes twice, and each
        /// handler then runs twice per event.
        /// </summary>
        public void ToggleReportEvents(Events events, bool add) {
            if (events == null) return;
            if (add) {
                events.ReportError += Events_ReportError;
                events.ReportStarted += Events_ReportStarted;
                events.ReportCreated += Events_ReportCreated;
                events.ReportProgress += Events_ReportProgress;
            } else {
                events.ReportError -= Events_ReportError;
                events.ReportStarted -= Events_ReportStarted;
                events.ReportCreated -= Events_ReportCreated;
                events.ReportProgress -= Events_ReportProgress;
            }
        }

        /// <summary>
        /// Stops the progress bar first. It logs only when either message is non-empty, and shows a
        /// popup only when the args ask for it. DoEvents lets the UI repaint while long work holds
        /// the UI thread.
        /// </summary>
        private void Events_ReportError(object sender, ReportArgs args) {
            if (TaskManagerBll == null) return;
            TaskManagerBll.StopProgressBar();
            if (args != null) {
                if (args.ErrorMessage.Length > 0 || args.Message.Length > 0) {
                    var msg = string.Format("Error: {0}\nDetails: {1}\n", args.ErrorMessage, args.Message);
                    Logger.Log(msg);
                    if (args.DisplayPopupMessage) SELLARIOMessageBox.ShowWarning("Error", msg);
                }
            }

            Application.DoEvents();
        }

        /// <summary>
        /// The limit is set from TotalJobs before the bar starts, so the steps that follow count
        /// against it.
        /// </summary>
        private void Events_ReportStarted(object sender, ReportArgs args) {
            if (TaskManagerBll == null) return;
            TaskManagerBll.ProgressBarLimit = args.TotalJobs;
            TaskManagerBll.StartProgressBar(args.Message);
            Application.DoEvents();
        }

        /// <summary>
        /// Takes one final step, then stops the bar and resets the optional ProgressBar to 0 for
        /// the next report.
        /// </summary>
        private void Events_ReportCreated(object sender, ReportArgs args) {
            if (TaskManagerBll == null) return;
            TaskManagerBll.StepProgressBar();
            TaskManagerBll.StopProgressBar();

            if (ProgressBar != null) ProgressBar.Value = 0;
            Application.DoEvents();
        }

        /// <summary>
        /// Percentage uses double division truncated to int, so job 3 of 8 gives 0.375 × 100 = 37.5
        /// and shows 37. When TotalJobs is zero the update is skipped, which avoids dividing by
        /// zero.
        /// </summary>
        private void Events_ReportProgress(object sender, ReportArgs args) {
            if (TaskManagerBll == null) return;
            TaskManagerBll.StepProgressBar();

            if (ProgressBar != null && args.TotalJobs > 0)
                ProgressBar.Value = (int)(((double)args.CurrentJob / (double)args.TotalJobs) * 100);

            Application.DoEvents();
        }

        /// <summary>
        /// Copies each channel of the SolidColorBrush colour into a System.Drawing colour and
        /// returns it as a packed ARGB int.
        /// </summary>
        public int GetBrushColor(Brush color) {
            var c = (color as System.Windows.Media.SolidColorBrush).Color;
            return Color.FromArgb(c.A, c.R, c.G, c.B).ToArgb();
        }
        
        /// <summary>
        /// Only RenderingMethod.CPU selects the CPU list. Any other value gets the GPU list.
        /// </summary>
        public List<CalculationType> GetSupportedCalcTypes(RenderingMethod method) {
            return method == RenderingMethod.CPU ? SupportedCPUTaskCalcTypes : SupportedGPUTaskCalcTypes;
        }

        /// <summary>
        /// The HashSet removes types that several regulations share. Because the order comes from
        /// HashSet enumeration, callers should not rely on it.
        /// </summary>
        public List<CalculationType> SupportedCPUTaskCalcTypes {
            get {
                var list = new HashSet<CalculationType>();
                foreach (var reg in CalculationInfosByRegulation) {
                    foreach (CalculationInfo calcInfo in reg.Value.Calculations) {
                        if (calcInfo.IsSupportedForCPUCalculation)
                            list.Add(calcInfo.CalculationType);
                    }
                }

                return list.ToList();
            }
        }
        public List<CalculationType> SupportedGPUTaskCalcTypes {
            get {
                var list = new HashSet<CalculationType>();
                foreach (var reg in CalculationInfosByRegulation) {
                    foreach (CalculationInfo calcInfo in reg.Value.Calculations) {
                        if (calcInfo.IsSupportedForGPUCalculation)
                            list.Add(calcInfo.CalculationType);
                    }
                }

                return list.ToList();
            }
        }
        /// <summary>
        /// Same de-duplication as the CPU and GPU lists, filtered on report support.
        /// </summary>
        public List<CalculationType> SupportedReportCalcTypes {
            get {
                var list = new HashSet<CalculationType>();
                foreach (var reg in CalculationInfosByRegulation) {
                    foreach (CalculationInfo calcInfo in reg.Value.Calculations) {
                        if (calcInfo.IsSupportedForReport)
                            list.Add(calcInfo.CalculationType);
                    }
                }

                return list.ToList(); 
            }
        }

        /// <summary>
        /// Regulations with no report-supported calculation are left out. An ALL entry is added
        /// only when the flag is set and at least two remain, so {DF, SDA} becomes {DF, SDA, ALL},
        /// while {DF} alone stays as is. The returned RegulationInfo objects are new, but the
        /// CalculationInfo items are the same instances as in the source.
        /// </summary>
        public List<RegulationInfo> SupportedReportRegulationInfos(bool addAllCalculationType = false) {
            var list = new List<RegulationInfo>();
            foreach (var reg in CalculationInfosByRegulation) {
                List<CalculationInfo> calcInfos = new List<CalculationInfo>();
                foreach (CalculationInfo calcInfo in reg.Value.Calculations) {
                    if (calcInfo.IsSupportedForReport)
                        calcInfos.Add(calcInfo);
                }

                if (calcInfos.Count == 0) continue;
                if (addAllCalculationType && calcInfos.Count > 1) {
                    calcInfos.Add(new CalculationInfo(CalculationType.ALL, reg.Key));
                }

                var newreg = new RegulationInfo(reg.Key) { Calculations = calcInfos };
                list.Add(newreg);
            }

            return list;
        }
        
        /// <summary>
        /// Same rules as the report version, filtered on CPU support.
        /// </summary>
        public List<RegulationInfo> SupportedCPURegulationInfos(bool addAllCalculationType = false) {
            var list = new List<RegulationInfo>();
            foreach (var reg in CalculationInfosByRegulation) {
                List<CalculationInfo> calcInfos = new List<CalculationInfo>();
                foreach (CalculationInfo calcInfo in reg.Value.Calculations) {
                    if (calcInfo.IsSupportedForCPUCalculation)
                        calcInfos.Add(calcInfo);
                }

                if (calcInfos.Count == 0) continue;
                if (addAllCalculationType && calcInfos.Count > 1) {
                    calcInfos.Add(new CalculationInfo(CalculationType.ALL, reg.Key));
                }

                var newreg = new RegulationInfo(reg.Key) { Calculations = calcInfos };
                list.Add(newreg);
            }

            return list;
        }

        /// <summary>
        /// Same rules again for GPU support, written with LINQ.
        /// </summary>
        public List<RegulationInfo> SupportedGPURegulationInfos(bool addAllCalculationType = false) {
            var list = new List<RegulationInfo>();
            foreach (var reg in CalculationInfosByRegulation) {
                var gpuCalcInfos = reg.Value.Calculations
                    .Cast<CalculationInfo>()
                    .Where(info => info.IsSupportedForGPUCalculation)
                    .ToList();

                if (gpuCalcInfos.Count == 0) continue;
                if (addAllCalculationType && gpuCalcInfos.Count > 1)
                    gpuCalcInfos.Add(new CalculationInfo(CalculationType.ALL, reg.Key));

                list.Add(new RegulationInfo(reg.Key) { Calculations = gpuCalcInfos });
            }

            return list;
        }
        /// <summary>
        /// Virtual so a host can change the set. A new list is built on every read, so callers may
        /// modify it.
        /// </summary>
        public virtual List<CalculationType> RaytracingBasedCalcTypes {
            get {
                return new List<CalculationType> {
                    CalculationType.Daylight,
                    CalculationType.DaylightIntegrals,
                    CalculationType.DaylightFactor,
                    CalculationType.DF,
                    CalculationType.SDA,
                    CalculationType.DI,
                    CalculationType.ASE,
                    CalculationType.UDI,
                    CalculationType.SGA,
                    CalculationType.ROLDF,
                    CalculationType.MeanDaylightFactor,
                    CalculationType.WindowVisibleTransmission,
                    CalculationType.WindowFrameVisibleTransmission,
                    CalculationType.WindowGlareVisibleTransmission,
                    CalculationType.WindowGlareVisibleTransmittanceOfShading,
                    CalculationType.ExternalObstructionAngle
                };
            }
        }
        /// <summary>
        /// Not virtual. It is also a fresh list on every read, and several types appear in both
        /// this and the raytracing list.
        /// </summary>
        public List<CalculationType> ContourBasedCalcTypes {
            get {
                return new List<CalculationType> {
                    CalculationType.Stereo,
                    CalculationType.RoomId,
                    CalculationType.Daylight,
                    CalculationType.DaylightIntegrals,
                    CalculationType.DaylightFactor,
                    CalculationType.DF,
                    CalculationType.ROL, CalculationType.DD, CalculationType.SDA, CalculationType.ASE, CalculationType.UDI, CalculationType.DI, CalculationType.View, CalculationType.SGA, CalculationType.ROLDF,
                    CalculationType.MeanDaylightFactor,
                    CalculationType.WindowFrameVisibleTransmission,
                    CalculationType.SunlightHours,
                    CalculationType.WindowGlareVisibleTransmission
                };
            }
        }

        /// <summary>
        /// Default no-op. Hosts that support docked palettes override these.
        /// </summary>
        public virtual void AddPaletteSet(object control, bool visibility, string title,Guid guid, Delegate paletteHiddenMethod) {

        }

        public virtual void AddPaletteSet(System.Windows.Forms.UserControl control, bool visibility, string title, Guid guid, Delegate paletteHiddenMethod) {

        }

        public virtual void RemovePaletteSet(Guid guid) {

        }

        /// <summary>
        /// The start colour is applied only when it differs from Color.Empty's ARGB value.
        /// Cancelling returns Color.Empty.
        /// </summary>
        public virtual Color GetColorByDialog(int startColorArgb) {
            var dialog = new ColorDialog();
            if (startColorArgb != System.Drawing.Color.Empty.ToArgb())
                dialog.Color = Color.FromArgb(startColorArgb);

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                return dialog.Color;
            }

            return Color.Empty;
        }

        /// <summary>
        /// Base version always returns an empty string as the second item. Overrides may fill it.
        /// </summary>
        protected virtual Tuple<Color,string> GetColorTupleByDialog(int startColorArgb) {
            var dialog = new ColorDialog();
            if (startColorArgb != System.Drawing.Color.Empty.ToArgb())
                dialog.Color = Color.FromArgb(startColorArgb);

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                return Tuple.Create(dialog.Color, "");
            }

            return Tuple.Create(Color.Empty, "");
        }

        /// <summary>
        /// Converts the packed int and forwards it to the subclass's Color overload.
        /// </summary>
        public void SetButtonColor(Button button, int argbColor) {
            var setColor = Color.FromArgb(argbColor);
            SetButtonColor(button, setColor);
        }
        public Tuple<object, string> SetBrushColor(int argbColor) {
            var setColor = System.Drawing.Color.FromArgb(argbColor);
            return SetBrushColor(setColor);
        }

        /// <summary>
        /// A null button returns Color.Empty without opening a dialog. The button's current colour
        /// is used as the start. The dialog result is always passed on, including Color.Empty after
        /// a cancel, so the subclass decides what that means.
        /// </summary>
        public System.Drawing.Color SetButtonColorFromDialog(Button button) {
            if (button == null) return Color.Empty;
            var colorArgb = GetButtonColor(button);
            var colorTuple = GetColorTupleByDialog(colorArgb);
            SetButtonColor(button, colorTuple);
            return colorTuple.Item1;
        }

        /// <summary>
        /// Unlike the button version, a cancelled dialog returns null and the brush setter is not
        /// called.
        /// </summary>
        public Tuple<object, string> SetBrushColorFromDialog(int startColorArgb) {
            var colorTuple = GetColorTupleByDialog(startColorArgb);
            if (colorTuple.Item1 == Color.Empty) return null;

            return SetBrushColor(colorTuple.Item1);
        }

        /// <summary>
        /// Lists the .MSH files in the mesh folder's Facades subfolder and returns their names
        /// without extension, sorted alphanumerically. A missing folder gives an empty list. Errors
        /// are logged and whatever was collected is still returned.
        /// </summary>
        public List<string> GetFacadeGroupNames() {
            var groupNames = new List<string>();
            try {
                var path = Path.Combine(WindowBll.DocumentMeshFolder, "Facades");

                if (Directory.Exists(path)) {
                    var fileNames = Directory.GetFiles(path, "*.MSH").Select(Path.GetFileName).ToArray();
                    if (fileNames is { Length: > 0 })
                        foreach (var fn in fileNames) {
                            groupNames.Add(Path.GetFileNameWithoutExtension(fn));
                        }
                }
            } catch (Exception e) {
                Logger.Log(e);
            }

            Helper.SortByAlphaNumericRule(groupNames);
            return groupNames;
        }

        /// <summary>
        /// Default offers both methods. Hosts override to narrow the list.
        /// </summary>
        public virtual List<RaytracingMethod> GetRenderingMethods() {
            return new List<RaytracingMethod> { RaytracingMethod.Embree, RaytracingMethod.VulkanGpu };
        }

        /// <summary>
        /// viewpos and viewdir are "x,y,z" strings, for example "1,2,3", which splits into three
        /// parts. Fewer than three parts throws an index error. Each component is parsed with 0 as
        /// the fallback argument, and the angle uses 40. Render values go to ProjectDetails and the
        /// group goes to Settings, and each is saved with its own Update.
        /// </summary>
        public void SaveCameraSettings(string viewpos, string viewdir, string viewAngle, GROUPS gr, bool overwriteView,
            bool renderAllCameras,string cameraName, CameraType cameraType) {

            var points = viewpos.Split(',');
            ProjectDetails.Instance.RenderViewpoint = new LightVector(UIHelper.Parse(points[0], 0d), UIHelper.Parse(points[1], 0d), UIHelper.Parse(points[2], 0d));
            points = viewdir.Split(',');
            ProjectDetails.Instance.RenderLookat = new LightVector(UIHelper.Parse(points[0], 0d), UIHelper.Parse(points[1], 0d), UIHelper.Parse(points[2], 0d));
            ProjectDetails.Instance.RenderViewAngle = UIHelper.Parse(viewAngle, 40d);
            ProjectDetails.Instance.RenderOverrideCurrentView = overwriteView;
            ProjectDetails.Instance.RenderAllCameras = renderAllCameras;
            ProjectDetails.Instance.RenderCurrentCameraName = cameraName;
            ProjectDetails.Instance.RenderCameraType = cameraType;
            ProjectDetails.Update();

            Settings.Instance.ConfigSection.Raytracing.RenderingGroup = gr;
            Settings.Update();
        }

        /// <summary>
        /// EXISTING is offered only when neighbour analysis is on and that group exists. PROPOSED
        /// is offered whenever it exists. With both present and addBoth set, the result is [BOTH,
        /// EXISTING, PROPOSED].
        /// </summary>
        public List<GROUPS> GetRenderingGroups(bool addBoth) {
            var groups = new List<GROUPS>();

            if (ProjectDetails.Instance.NeighbourAnalysis && GroupBll.Exist(GROUPS.EXISTING))
                groups.Add(GROUPS.EXISTING);

            if (GroupBll.Exist(GROUPS.PROPOSED))
                groups.Add(GROUPS.PROPOSED);

            // The combined entry is added only when both the existing and proposed groups
            // exist. It goes at index 0 so it shows first in the list.
            if (addBoth && groups.Count == 2)
                groups.Insert(0, GROUPS.BOTH); //Both

            return groups;
        }

        /// <summary>
        /// Clearing DataSource first forces the combo box to rebind even if it gets an equal list.
        /// Errors are shown with the combo's parent as owner instead of being thrown.
        /// </summary>
        public void PopulateRenderingGroups(ComboBox comboBox, GROUPS currentGroup, bool addBoth = false) {
            try {
                var grs = GetRenderingGroups(addBoth);
                comboBox.DataSource = null;
                comboBox.DataSource = grs;
                comboBox.SelectedItem = currentGroup;
            } catch (Exception e) {
                MessageBox.Show(comboBox.Parent, e.Message, "Error when setting rendering groups");
            }
        }

        /// <summary>
        /// The calculation type is the text after the last underscore in the control name, parsed
        /// case-insensitively, so "rb_Daylight" gives Daylight. Enum.TryParse also accepts numeric
        /// text. Type arguments other than the three handled ones leave the string empty, and those
        /// controls are skipped. For radio buttons the loop stops at the first checked match, so at
        /// most one type is returned.
        /// </summary>
        public List<CalculationType> GetCheckedCalcTypes<T>(Control groupCtrl) {
            var list = new List<CalculationType>();
            foreach (var ctrl in groupCtrl.Controls.OfType<T>()) {
                var @checked = false;
                var calcTypeStr = string.Empty;

                if (typeof(T) == typeof(RadioButton)) {
                    var btn = ctrl as RadioButton;
                    calcTypeStr = btn.Name.Split('_').Last();
                    @checked = btn.Checked;
                } else if (typeof(T) == typeof(CheckBox)) {
                    var chk = ctrl as CheckBox;
                    calcTypeStr = chk.Name.Split('_').Last();
                    @checked = chk.Checked;
                } else if (typeof(T) == typeof(ComboCheck)) {
                    var cmbChk = ctrl as ComboCheck;
                    calcTypeStr = cmbChk.Name.Split('_').Last();
                    @checked = cmbChk.Checked;
                }

                if(@checked && !string.IsNullOrWhiteSpace(calcTypeStr) && Enum.TryParse(calcTypeStr, true, out CalculationType c)){
                    list.Add(c);
                    if (typeof(T) == typeof(RadioButton)) 
                        break;
                }
            }

            return list;
        }
    }
}
