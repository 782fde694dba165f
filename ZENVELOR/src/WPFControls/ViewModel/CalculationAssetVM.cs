/*
 * Backs the conversion panel of the calculation dialog. It mirrors checkbox options into the
 * shared project, configuration and material settings, and saves each change as soon as it is
 * made. ConvertClick starts the converter client and then keeps the asset grid up to date. It does
 * this through status and asset-status notifications, a trace listener that feeds the log text,
 * and a hidden WinForms control that moves callbacks onto the view model's creating thread. After
 * a run it saves model details, may start a plan-view image in the background, and reconciles the
 * rendering method with the GPU setting. A static material-change event keeps three checkboxes in
 * step with edits made in other windows.
 */
using BridaNex;
using ZENVELOR.CommonForms;
using ZENVELOR.Controls;
using ZENVELOR.Controls.MaterialControls;
using ZENVELOR.Properties;
using ZENVELOR.UIBase;
using ZENVELOR.WPFControls.Model;
using ZENVELOR.WPFControls.View;
using ZENVELORHelper;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

namespace ZENVELOR.WPFControls.ViewModel
{
    public class CalculationAssetVM : ViewModelBase
    {
        private ZENVELORBase uiBase;
        private CalculationAssetModel _assets;
        /// <summary>
        /// Replaced by ReloadConversionDetailList, so every later call goes to the newest client.
        /// </summary>
        private Client.ConverterClient _converterClient;
        /// <summary>
        /// Hidden control whose handle ties it to the constructing thread; the notification
        /// handlers use it to marshal grid and form updates back onto that thread.
        /// </summary>
        private Control syncCtrl;
        private bool _isBusy = false;
        /// <summary>
        /// Created anew for each conversion run and attached to the logger only for the duration of
        /// that run.
        /// </summary>
        private WPFTraceListener _trace;

        /// <summary>
        /// Raised after a conversion only when the reconciled rendering method differs from the one
        /// stored in the project details.
        /// </summary>
        public event EventHandler<RenderArgs> RenderingMethodChanged;

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }

            set
            {
                _isBusy = value;
                Changed("IsBusy");
            }
        }

        /// <summary>
        /// Row status images; the 1x1 white image serves as the blank state shown before a status
        /// is known.
        /// </summary>
        private Image right_Symbol = Resources.PROCESS_RIGHT;
        private Image error_Symbol = Resources.PROCESS_WRONG;
        private Image processing_Symbol = Resources.PROCESS_PROCESSING;
        private Image white_Symbol = DrasaVan.BusinessLayer.ImageHelper.CreateImage(Color.White, 1, 1);

        public CalculationAssetVM(Client.ConverterClient converterClient, ZENVELORBase _uiBase)
        {
            uiBase = _uiBase;
            // CreateControl forces the handle to exist now; without a handle InvokeRequired
            // returns false and callbacks would run on the converter's thread.
            syncCtrl = new Control();
            syncCtrl.CreateControl();
            _converterClient = converterClient;
            // Initial checkbox states come from the saved calculation settings, and the grid list
            // is a new collection built from the client's rows.
            _assets = new CalculationAssetModel
            {
                ConvertDetailsList = new ObservableCollection<ConvertDetails>(converterClient.ConvertDetailsList),
                IsModelPlanview = Settings.Instance.ConfigSection.Calculation.CreateModelPlanviewImage,
                IsCreateProposed = Settings.Instance.ConfigSection.Calculation.CreateProposedFromLayer,
                IsConvertButtonEnable = true,
                CancelConversionVisibility = System.Windows.Visibility.Collapsed
            };

            ShowHideClearSurroundingButton();

            _showCreateProposed = Visibility.Visible;
            _showDetectInterior = Visibility.Collapsed;

            // Lets material option changes made in other windows flow back into this panel's
            // checkboxes through OnMaterialUpdated.
            MaterialLibrary.MaterialChangedEvent += OnMaterialUpdated;
            RefreshConversionStatus();
        }

        ~CalculationAssetVM()
        {
            DrasaVan.BusinessLayer.Settings.MaterialLibrary.MaterialChangedEvent -= OnMaterialUpdated;
        }


        /// <summary>
        /// A new command is built on every read; CanExecuteConvert disables it while IsBusy is
        /// true.
        /// </summary>
        public IAsyncCommand ConvertClickCommand
        {
            get { return new AsyncCommand(ConvertClick, CanExecuteConvert); }
        }

        public CommandHandler CancelCommand
        {
            get { return new CommandHandler(CancelConversion); }
        }

        public CommandHandler ClearSurroundingCacheCommand
        {
            get { return new CommandHandler(ClearSurroundingCache); }
        }


        public CommandHandler CheckboxCommand
        {
            get { return new CommandHandler(CheckboxClick); }
        }

        public CommandHandler OpenMaterialCommand
        {
            get { return new CommandHandler(OpenMaterial_Click); }
        }

        public CommandHandler OpenEditProposedGroupLayersCommand
        {
            get { return new CommandHandler(OpenEditProposedGroupLayers_Click); }
        }

        /// <summary>
        /// This and the following option setters store the value in the model, push it into the
        /// shared settings through their *Changed method, and then raise PropertyChanged.
        /// </summary>
        public bool IsConvertRadiance
        {
            get
            {
                return _assets.IsConvertRadiance;
            }
            set
            {
                _assets.IsConvertRadiance = value;
                ConvertRadianceChanged(value);
                Changed("IsConvertRadiance");
            }
        }

        public bool IsConvertToGPU
        {
            get
            {
                return _assets.IsConvertToGPU;
            }
            set
            {
                _assets.IsConvertToGPU = value;
                ConvertToGPUChanged(value);
                Changed("IsConvertToGPU");
            }
        }

        public bool IsModelPlanview
        {
            get
            {
                return _assets.IsModelPlanview;
            }
            set
            {
                _assets.IsModelPlanview = value;
                ModelPlanviewChanged(value);
                Changed("IsModelPlanview");
            }
        }

        public bool IsCreateProposed
        {
            get
            {
                return _assets.IsCreateProposed;
            }
            set
            {
                _assets.IsCreateProposed = value;
                CreateProposedChanged(value);
                Changed("IsCreateProposed");
            }
        }

        public bool IsConvertButtonEnable
        {
            get
            {
                return _assets.IsConvertButtonEnable;
            }
            set
            {
                _assets.IsConvertButtonEnable = value;
                Changed("IsConvertButtonEnable");
            }
        }

        public bool IsUseMaterialTable
        {
            get
            {
                return _assets.IsUseMaterialTable;
            }
            set
            {
                _assets.IsUseMaterialTable = value;
                UseMaterialTableChanged(value);
                Changed("IsUseMaterialTable");
            }
        }

        public bool IsDetectInteriorSurface
        {
            get
            {
                return _assets.IsDetectInteriorSurface;
            }
            set
            {
                _assets.IsDetectInteriorSurface = value;
                DetectInteriorSurfaceChanged(value);
                Changed("IsDetectInteriorSurface");
            }
        }

        public bool IsDetectWindowFrames
        {
            get
            {
                return _assets.IsDetectWindowFrames;
            }
            set
            {
                _assets.IsDetectWindowFrames = value;
                DetectWindowFramesChanged(value);
                Changed("IsDetectWindowFrames");
            }
        }

        /// <summary>
        /// The constructor assigns these again to the same defaults: create-proposed is shown and
        /// detect-interior is hidden.
        /// </summary>
        protected Visibility _showCreateProposed = Visibility.Visible;
        protected Visibility _showDetectInterior = Visibility.Collapsed;
        public Visibility ShowCreateProposed
        {
            get { return _showCreateProposed; }
            set
            {
                _showCreateProposed = value;
                Changed("ShowCreateProposed");
            }
        }

        public Visibility ShowDetectInterior
        {
            get { return _showDetectInterior; }
            set
            {
                _showDetectInterior = value;
                Changed("ShowDetectInterior");
            }
        }
        public Visibility CancelConversionVisibility
        {
            get { return _assets.CancelConversionVisibility; }
            set
            {
                _assets.CancelConversionVisibility = value;
                Changed("CancelConversionVisibility");
            }
        }

        public Visibility ClearSurroundingCacheVisibility
        {
            get { return _assets.ClearSurroundingCacheVisibility; }
            set
            {
                _assets.ClearSurroundingCacheVisibility = value;
                Changed("ClearSurroundingCacheVisibility");
            }
        }

        public Helper.ServiceNode ServiceNodeType
        {
            get { return _assets.ServiceNodeType; }
            set
            {
                _assets.ServiceNodeType = value;
                Changed("ServiceNodeType");
            }
        }

        public ObservableCollection<ConvertDetails> ConvertDetailsList
        {
            get { return _assets.ConvertDetailsList; }
            set
            {
                _assets.ConvertDetailsList = value;
                Changed("ConvertDetailsList");
            }
        }

        public string LogText
        {
            get { return _assets.LogText; }
            set
            {
                _assets.LogText = value;
                Changed("LogText");
            }
        }

        /// <summary>
        /// Runs one conversion of the selected asset groups. The finally block resets the busy
        /// state and the cancel button on every exit, including the early return when the external
        /// tool is missing.
        /// </summary>
        public async Task ConvertClick()
        {
            _trace = new WPFTraceListener();
            bool planViewStarted = false;
            try
            {
                IsBusy = true;
                IsConvertButtonEnable = false;

                // A non-empty result from running oconv in the global settings folder counts as
                // the tool being absent; the user is warned, a page is opened, and the method
                // returns before any handler is attached.
                if (IsConvertRadiance && Helper.RunCommands("oconv", Helper.GetConfigGlobalSettingsFolder(), true, true, null, true).HasElement())
                {
                    string msg = "Radiance is not installed in the system.\nPlease download from the SELLARIO downloads page which will open now.";
                    SELLARIOMessageBox.ShowWarning("Radiance Conversion Error", msg);
                    FileHelper.StartProcess(Helper.WebsiteUrl + "radiance-install/");
                    return;
                }

                // The weak subscription keeps the trace listener from holding this view model
                // alive through its PropertyChanged event.
                WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(_trace, "PropertyChanged", TraceOnPropertyChanged);
                Helper.Logger.AddListener(_trace);
                _converterClient.StatusChangeEvent.Notify += StatusChange_Notified;
                // Removing before adding means repeated conversions leave exactly one asset-status
                // handler on the client rather than stacking duplicates.
                _converterClient.AssetStatusChangeEvent.Notify -= AssetStatusChange_Notified;
                _converterClient.AssetStatusChangeEvent.Notify += AssetStatusChange_Notified;

                bool surroundingAdded = false;
                bool surroundingReUsed = false;
                // The surrounding (NEIGHBOURS_1M) group is forced into the run when it is neither
                // selected nor automatic but a SLAB_10M or SLAB_5M group is selected. In that case
                // it is also saved to a file so that later runs can reuse it.
                ConvertDetails surroundingCD = _converterClient.ConvertDetailsList.Where(cd => cd.Group == Helper.GROUPS.NEIGHBOURS_1M).FirstOrDefault();
                if (surroundingCD!=null)
                {
                    if (surroundingCD.Convert == false && surroundingCD.Auto == false)
                    {
                        if (_converterClient.ConvertDetailsList.Where(cd1 => cd1.Convert==true && (cd1.Group== Helper.GROUPS.SLAB_10M || cd1.Group == Helper.GROUPS.SLAB_5M)).FirstOrDefault() != null)
                        {
                            surroundingCD.Convert = surroundingCD.SaveToFile = surroundingAdded = true;
                            string format = Settings.Instance.ConfigSection.Calculation.AssetsTrianglesFormat.ToString();
                            string save_filename = Path.Combine(uiBase.EntityBll.DocumentAssetsFolder, $"{surroundingCD.Filename}.{format}");
                            // An existing cached file at DocumentAssetsFolder/<Filename>.<format>
                            // marks the surroundings as reused; that row then keeps its previous
                            // conversion date.
                            surroundingReUsed = System.IO.File.Exists(save_filename);
                        }
                    }
                    else
                        surroundingCD.SaveToFile = false;
                }

                // Arms the cancellation token before the cancel button appears, so
                // CancelConversion always has a token to signal.
                _converterClient.SetCancelConversionToken();
                CancelConversionVisibility = System.Windows.Visibility.Visible;

                Point3D ptTranslation = uiBase.EntityBll.DocumentUserData.LastTranslationPoint;
                List<ModelDetails> mds = await _converterClient.ConvertModelAsync(IsConvertRadiance, IsConvertToGPU, ptTranslation, false);
                // The forced inclusion lasts only for this run; the user's unselected state is
                // restored once conversion returns.
                if(surroundingAdded)
                    surroundingCD.Convert = false;

                foreach (ModelDetails md in mds)
                {
                    // Every converted group gets a fresh timestamp such as 05/03/2024 2:07 PM,
                    // except surroundings restored from the cache.
                    if(md.GroupName!= Helper.GROUPS.NEIGHBOURS_1M || surroundingReUsed==false)
                        md.ConversionDate = DateTime.Now.ToString("dd/MM/yyyy h:mm tt");
                    // Surroundings pulled in only because a slab group was selected are saved
                    // without a grid.
                    if(md.GroupName == Helper.GROUPS.NEIGHBOURS_1M && surroundingAdded)
                        md.CreateGrid = false;
                    // The date is copied onto the matching grid row by group name; a model whose
                    // group has no row is still saved.
                    ConvertDetails cd = ConvertDetailsList.Where(x=>x.Group==md.GroupName).FirstOrDefault();
                    if (cd != null)
                        cd.ConversionDate = md.ConversionDate;
                    _converterClient.SaveModelDetails(md);
                }

                // The plan-view image runs on an unawaited task. The status handler is detached
                // only in its continuation, and planViewStarted stops the finally block from
                // detaching it too early.
                if (IsModelPlanview)
                {
                    planViewStarted = true;
                    Task.Run(() =>
                    {
                        _converterClient.PlanViewImage(mds, IsConvertRadiance);
                    }).ContinueWith(t =>
                    {
                        _converterClient.StatusChangeEvent.Notify -= StatusChange_Notified;
                    });
                }

                // Reconciles the rendering method with the GPU option. With GPU and Radiance both
                // on, the stored method is kept. With GPU off and the method set to GPU, it
                // becomes CPU. With GPU on and a non-GPU method (Radiance off), it becomes GPU.
                RenderArgs renderArgs = new RenderArgs() { RenderingMethod = ProjectDetails.Instance.RenderingMethod };
                if (ProjectDetails.Instance.IsConvertToGPU
                    && ProjectDetails.Instance.IsConvertToRadianceFormat)
                {
                    renderArgs.RenderingMethod = ProjectDetails.Instance.RenderingMethod;
                }
                else if (!ProjectDetails.Instance.IsConvertToGPU
                    && ProjectDetails.Instance.RenderingMethod == Helper.RenderingMethod.GPU)
                {
                    renderArgs.RenderingMethod = Helper.RenderingMethod.CPU;
                }
                else if (ProjectDetails.Instance.IsConvertToGPU
                    && ProjectDetails.Instance.RenderingMethod != Helper.RenderingMethod.GPU)
                {
                    renderArgs.RenderingMethod = Helper.RenderingMethod.GPU;
                }
                // For example, GPU off while the project says GPU yields CPU here, so subscribers
                // are told and the project details are saved; an unchanged method raises nothing.
                if (renderArgs.RenderingMethod != ProjectDetails.Instance.RenderingMethod)
                {
                    RenderingMethodChanged?.Invoke(this, renderArgs);
                    ProjectDetails.Update();
                }
            }
            catch (OperationCanceledException ex)
            {
                // On cancellation every row index is marked with the error symbol without per-row
                // pop-ups, and a single message box then reports the cancellation.
                for (int i = 0; i < _converterClient.ConvertDetailsList.Count; i++)
                {
                    JobArgs msg = new JobArgs { Data = i, Message = "error", ErrorMessage = ex.Message, DisplayPopupMessage = false };
                    AssetStatusChange_Notified(null, msg);
                }
                System.Windows.MessageBox.Show(ex.Message);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }
            finally
            {
                IsBusy = false;
                IsConvertButtonEnable = true;
                CancelConversionVisibility = System.Windows.Visibility.Collapsed;
                ShowHideClearSurroundingButton();
                if (!planViewStarted)
                {
                    _converterClient.StatusChangeEvent.Notify -= StatusChange_Notified;
                }

                Helper.Logger.RemoveListener(_trace);
            }            
        }

        private bool CanExecuteConvert()
        {
            return !IsBusy;
        }

        /// <summary>
        /// Only signals the client; ConvertClick sees the outcome as an OperationCanceledException
        /// from the awaited conversion.
        /// </summary>
        public void CancelConversion()
        {
            _converterClient?.RequestConversionCancellation();
        }

        public void ClearSurroundingCache()
        {
            // The cache path is the surrounding group's asset file in the configured triangle
            // format, the same file that ConvertClick checks.
            string save_filename = Path.Combine(uiBase.EntityBll.DocumentAssetsFolder, $"{Helper.GROUPS.NEIGHBOURS_1M}.{Settings.Instance.ConfigSection.Calculation.AssetsTrianglesFormat}");
            // Nothing happens and no message is shown when there is no cached file.
            if (File.Exists(save_filename))
            {
                File.Delete(save_filename);
                SELLARIOMessageBox.Show("Surrounding Cache", "Cache is cleared.\nSurrounding group will be reconverted on the next conversion.");
            }
        }

        /// <summary>
        /// Shows the clear-cache button only while the cached surroundings file exists; runs at
        /// construction and after each conversion.
        /// </summary>
        private void ShowHideClearSurroundingButton()
        {
            string save_filename = Path.Combine(uiBase.EntityBll.DocumentAssetsFolder, $"{Helper.GROUPS.NEIGHBOURS_1M}.{Settings.Instance.ConfigSection.Calculation.AssetsTrianglesFormat}");
            ClearSurroundingCacheVisibility = File.Exists(save_filename) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Builds a new client for the given analysis mode, rebinds the grid to its rows and
        /// recomputes each row's status from the saved model details.
        /// </summary>
        public void ReloadConversionDetailList(bool neighbourAnalysis)
        {
            _converterClient = new Client.ConverterClient(neighbourAnalysis);
            ConvertDetailsList = new ObservableCollection<ConvertDetails>(_converterClient.ConvertDetailsList);
            RefreshConversionStatus();            
        }

        /// <summary>
        /// Copies the whole accumulated trace text into LogText each time the listener reports a
        /// change to Trace.
        /// </summary>
        private void TraceOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Trace")
            {
                LogText = _trace.Trace;
            }
        }

        /// <summary>
        /// Re-enters itself on the syncCtrl thread when called from another thread, so the form
        /// lookups below always run on the UI thread.
        /// </summary>
        private void StatusChange_Notified(object sender, JobArgs args)
        {
            if (syncCtrl.InvokeRequired)
            {
                syncCtrl.Invoke(new Action<object, JobArgs>(StatusChange_Notified), new object[] { sender, args });
                return;
            }
            if (args != null && sender is Client.ConverterClient)
            {
                // Acts only when a status carries both the Completed and Cancelled flags. Open GPU
                // render forms get the status on a thread-pool task, and an open material settings
                // control is repopulated.
                if (args.Status.HasFlag(Helper.JobStatus.Completed) && args.Status.HasFlag(Helper.JobStatus.Cancelled))      //Converter
                {
                    foreach (var fm in System.Windows.Forms.Application.OpenForms)
                    {
                        if (fm is GPURenderForm)
                        {
                            GPURenderForm rndrFrm = fm as GPURenderForm;
                            Task.Run(() => rndrFrm.StatusChangeEvent_Notify(sender, args));
                        }
                        else if (((Form)fm).Name == Helper.FormType.MaterialSettings.ToString())
                        {
                            MaterialCtrl matControl = ((Form)fm).Controls.Find("MaterialCtrl", true).FirstOrDefault() as MaterialCtrl;
                            if (matControl != null)
                                matControl.Populate();
                        }
                    }                    
                }
            }
        }

        /// <summary>
        /// Turns the message text into a status image ("processing", "right" or "error"; anything
        /// else gives the blank image) for the row index carried in Data. Any exception, such as a
        /// Data value that is not an int, is swallowed.
        /// </summary>
        private void AssetStatusChange_Notified(object sender, JobArgs args)
        {
            if (args != null)
            {
                try
                {
                    int rowNo = (int)args.Data;
                    Image msg = white_Symbol;
                    if (args.Message == "processing")
                        msg = processing_Symbol;
                    else if (args.Message == "right")
                        msg = right_Symbol;
                    else if (args.Message == "error")
                        msg = error_Symbol;
                    SetAssetGridImageValue(rowNo, "status", msg, args.ErrorMessage, args.DisplayPopupMessage);
                }
                catch (Exception e)
                { }
            }
        }

        private void SetAssetGridImageValue(int rowNo, string cellName, Image img, string msg, bool showMessage)
        {
            SetDataGridImageValue(this.ConvertDetailsList, rowNo, cellName, img, msg, showMessage);
        }

        /// <summary>
        /// Marshals onto the syncCtrl thread first. A row index inside the list sets that row's
        /// image and tooltip; an index past the end changes no row, and any requested message then
        /// goes through EntityBll.DisplayMessage instead of a message box.
        /// </summary>
        private void SetDataGridImageValue(ObservableCollection<ConvertDetails> gridData, int rowNo, string cellName, Image img, string msg, bool showMessage)
        {
            if (syncCtrl.InvokeRequired)
            {
                syncCtrl.Invoke(new Action<ObservableCollection<ConvertDetails>, int, string, Image, string, bool>(SetDataGridImageValue), new object[] { gridData, rowNo, cellName, img, msg, showMessage });
                return;
            }

            if (rowNo < gridData.Count)
            {
                gridData[rowNo].Status = img;
                gridData[rowNo].ToolTipText = msg;
                // A pop-up appears only when it is requested and the message is not blank or
                // whitespace.
                if (showMessage && !string.IsNullOrWhiteSpace(msg))
                    System.Windows.MessageBox.Show(msg);
            }
            else
            {
                rowNo = rowNo + 1;
                if (showMessage && !string.IsNullOrWhiteSpace(msg))
                    uiBase.EntityBll.DisplayMessage(msg);
            }
        }

        /// <summary>
        /// Rebuilds every row's status from saved model details. A row with no saved model, or one
        /// whose asset extension differs from the configured triangle format, shows the error
        /// image; a row that matches shows the right image.
        /// </summary>
        private void RefreshConversionStatus()
        {
            if (ConvertDetailsList.HasNoElement())
                return;
           
            for (int i = 0; i < ConvertDetailsList.Count; i++)
            {
                ConvertDetails cd = ConvertDetailsList[i];
                try
                {
                    // Each row is blanked first, so a row whose lookup throws still ends on the
                    // error image with the exception text as its tooltip. After the configured
                    // format changes, every previously converted row reads as an error until it is
                    // reconverted.
                    SetAssetGridImageValue(i, "status", white_Symbol, "", false);
                    ModelDetails md = _converterClient.LoadModelDetails(cd.Group, false);
                    if(md == null || md.AssetExtentsion != Settings.Instance.ConfigSection.Calculation.AssetsTrianglesFormat.ToString())
                        SetAssetGridImageValue(i, "status", error_Symbol, "", false);
                    else
                        SetAssetGridImageValue(i, "status", right_Symbol, "", false);
                }
                catch (Exception e)
                {
                    SetAssetGridImageValue(i, "status", error_Symbol, e.Message, false);
                }
            }
        }

        /// <summary>
        /// This and the following handlers write to the shared settings and save them only when the
        /// value really differs, so re-setting the same value does no I/O.
        /// </summary>
        private void ConvertRadianceChanged(bool isChecked)
        {
            if (ProjectDetails.Instance.IsConvertToRadianceFormat != isChecked)
            {
                ProjectDetails.Instance.IsConvertToRadianceFormat = isChecked;
                DrasaVan.BusinessLayer.Settings.ProjectDetails.Update();
            }
        }

        private void ConvertToGPUChanged(bool isChecked)
        {
            if (ProjectDetails.Instance.IsConvertToGPU != isChecked)
            {
                ProjectDetails.Instance.IsConvertToGPU = isChecked;
                DrasaVan.BusinessLayer.Settings.ProjectDetails.Update();
            }
        }

        private void ModelPlanviewChanged(bool isChecked)
        {
            if (Settings.Instance.ConfigSection.Calculation.CreateModelPlanviewImage != isChecked)
            {
                Settings.Instance.ConfigSection.Calculation.CreateModelPlanviewImage = isChecked;
                DrasaVan.BusinessLayer.Settings.Settings.Update();
            }
        }

        private void UseMaterialTableChanged(bool isChecked)
        {
            if (MaterialLibrary.Instance.UseUserMaterialsMap != isChecked)
            {
                MaterialLibrary.Instance.UseUserMaterialsMap = isChecked;
                DrasaVan.BusinessLayer.Settings.MaterialLibrary.Update();
                // The "calculationDialog" tag lets OnMaterialUpdated ignore events this panel
                // raised itself.
                DrasaVan.BusinessLayer.Settings.MaterialLibrary.MaterialChangedEvent?.Invoke(null, "calculationDialog");
            }
        }

        private void DetectInteriorSurfaceChanged(bool isChecked)
        {
            if (MaterialLibrary.Instance.DetectInteriorSurfaces != isChecked)
            {
                MaterialLibrary.Instance.DetectInteriorSurfaces = isChecked;
                DrasaVan.BusinessLayer.Settings.MaterialLibrary.Update();
                DrasaVan.BusinessLayer.Settings.MaterialLibrary.MaterialChangedEvent?.Invoke(null, "calculationDialog");
            }
        }

        private void DetectWindowFramesChanged(bool isChecked)
        {
            if (MaterialLibrary.Instance.DetectWindowFrames != isChecked)
            {
                MaterialLibrary.Instance.DetectWindowFrames = isChecked;
                DrasaVan.BusinessLayer.Settings.MaterialLibrary.Update();
                DrasaVan.BusinessLayer.Settings.MaterialLibrary.MaterialChangedEvent?.Invoke(null, "calculationDialog");
            }
        }

        private void CreateProposedChanged(bool isChecked)
        {
            if (Settings.Instance.ConfigSection.Calculation.CreateProposedFromLayer != isChecked)
            {
                Settings.Instance.ConfigSection.Calculation.CreateProposedFromLayer = isChecked;
                DrasaVan.BusinessLayer.Settings.Settings.Update();
            }
        }

        /// <summary>
        /// Saves the client's current convert selections whenever a grid checkbox is clicked.
        /// </summary>
        private void CheckboxClick()
        {
            _converterClient.SaveConvertDetails(false);
        }

        /// <summary>
        /// Opens the material settings window for the current product only when it is not already
        /// open, as a non-modal window with its apply button visible. The window is repopulated
        /// through the refresh action, and failures are shown and logged.
        /// </summary>
        private void OpenMaterial_Click()
        {
            try
            {
                Helper.FormType frmType = Helper.FormType.MaterialSettings;
                if (!ZENVELORHelper.UIHelper.IsFormOpen(frmType.ToString(), true))
                {
                    Type formType = FormHelper.GetControlType(uiBase.Product, frmType);
                    // A product with no material settings form type simply gets no window.
                    if (formType == null) return;
                    UserSettingsBaseControl userSettingsFrm = Activator.CreateInstance(formType, uiBase) as UserSettingsBaseControl;
                    bool isDialog = false;
                    userSettingsFrm.SetApplyButtonVisibility(!isDialog);
                    Action refreshAction = new Action(() =>
                    {
                        userSettingsFrm.Populate();
                    });
                    FormHelper.CreateCtrlDialogue(userSettingsFrm, frmType, null, refreshAction, isDialog);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Unable to open material dialog due to some techincal issue.", "Run Calculation", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                Helper.Logger.Log(ex.Message, new object[] { "Calculation dialog -> open material setting." });
            }
        }

        private void OpenEditProposedGroupLayers_Click()
        {
            // Opens the proposed-group layer settings modally, blocking until the user closes
            // them.
            LayerSettings layerSettings = new LayerSettings(uiBase, "ProposedGroupLayer", "Proposed Group Layer Setting");
            layerSettings.ShowDialog();
        }

        /// <summary>
        /// Syncs the three material checkboxes after edits made elsewhere. Their setters call the
        /// *Changed handlers, which find the values equal and so neither save nor raise the event
        /// again.
        /// </summary>
        private void OnMaterialUpdated(object sender, string msg)
        {
            if (msg != "calculationDialog")
            {
                IsDetectWindowFrames = MaterialLibrary.Instance.DetectWindowFrames;
                IsDetectInteriorSurface = MaterialLibrary.Instance.DetectInteriorSurfaces;
                IsUseMaterialTable = MaterialLibrary.Instance.UseUserMaterialsMap;
            }
        }
    }
    /// <summary>
    /// Carries the rendering method chosen after a conversion to RenderingMethodChanged
    /// subscribers.
    /// </summary>
    public class RenderArgs : EventArgs
    {
        public Helper.RenderingMethod RenderingMethod { get; set; }
    }
}
