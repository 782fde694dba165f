/*
 * Hosts a Windows Forms dialog that drives a GPU renderer wrapper from a background loop and shows
 * its frames in a picture box. On Shown it reads saved image settings from a temp file, sizes the
 * picture box, creates the renderer and loads the model, builds the side panel of controls and
 * starts the loop. On closing it stops the loop, frees GPU resources and writes the settings back
 * to the same file. The loop runs on a task and marshals each non-null frame to the UI thread with
 * Invoke, where the pixels are copied into a shared bitmap that the Paint handler draws. Scene
 * reloads stop the loop through a cancellation token and a lock-guarded request/acknowledge flag
 * pair, while resolution changes only set a flag that the loop picks up.
 */
namespace ZENVELOR.CommonForms
{
    using BridaNex;
    using DrasaVan.BusinessLayer;
    using DrasaVan.BusinessLayer.Calculation;
    using ZENVELOR.Controls.GPUControls;
    using ZENVELOR.UIBase;
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using DrasaVan.BusinessLayer.Settings;
    using DrasaVan.DataAccessLayer.Framework;
    using ZENVELOR.Controls;
    using SerializationHelper;
    using ZENVELOR.Client;
    using System.Collections.Generic;
    using DrasaVan.Notification;
    using static BridaNex.Helper;
    using ZENVELORHelper;

    /// <summary>
    /// This Form is used for rendering IRR using Cuda.
    /// </summary>
    /// <seealso cref="BaseFrm" />
    public class GPURenderForm : BaseFrm
    {
        /// <summary>
        /// Native render wrapper created in LoadModelDetails. The render loop may replace it with
        /// the buttons control's instance after ApplyNewUpdates, so other code reads this field at
        /// the moment of use.
        /// </summary>
        private RenderWrapper gpuApp;
        /// <summary>
        /// Frame buffer in 32bpp premultiplied ARGB, sized image_width by image_height. It is only
        /// touched on the UI thread: DrawImage writes into it through Invoke and Paint reads it. It
        /// is replaced by ConfigureImage, by the reload path and by the snapshot combine step.
        /// </summary>
        private Bitmap _bitmap;
        /// <summary>
        /// Lock rectangle for _bitmap. ConfigureImage keeps it the same size as the bitmap.
        /// </summary>
        private Rectangle _rect;
        /// <summary>
        /// Null while no render loop is active. The continuation in StartRendering clears it when
        /// the loop task ends, and Stop does nothing while it is null.
        /// </summary>
        private CancellationTokenSource _cancellation;
        private System.Windows.Forms.MouseButtons mouseButton;
        /// <summary>
        /// Set on the UI thread by the resize paths and read by the render loop, which then calls
        /// ConfigureImage. It is cleared only when ConfigureImage actually rebuilds the bitmap.
        /// </summary>
        private bool dialogueResized;
        private GPUMainButtonsCtrl mainButtonsCtrl;
        private int image_width;
        private int image_height;
        /// <summary>
        /// Holds the continuation returned by ContinueWith, not the loop task itself, so its status
        /// follows the UI-thread cleanup step that runs after the loop ends.
        /// </summary>
        private Task task;
        private ConverterClient cnvrt;
        private ModelDetails modeldetails;
        private string jobfolder = "";
        /// <summary>
        /// Passed by ref to ShowProgress on every drawn frame. Mouse, wheel and resize handlers set
        /// it to true after user changes.
        /// </summary>
        private bool showProgress = false;
        /// <summary>
        /// Render settings shared with the side-panel controls. They are loaded from and saved to
        /// the RenderGPU.UIN temp file.
        /// </summary>
        private ImageDetails imagedtls;
        /// <summary>
        /// -1 before any click, 0 after a mouse down, 1 after a mouse up. The value is forwarded
        /// with the next mouse move.
        /// </summary>
        private int mouseDownUp = -1;
        private Stopwatch renderingTime = new Stopwatch();
        /// <summary>
        /// Read in the Load handler, so it has to be set before the form is shown.
        /// </summary>
        public bool hideToolsMenu = false;
        /// <summary>
        /// This flag and the next one are only read or written under lockObj. Stop sets the
        /// request, and the render loop's finally block turns it into the acknowledgement.
        /// </summary>
        private bool requestRenderingToStop = false;
        private bool renderingStoppedAfterRequest = false;
        private object lockObj = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="GPURenderForm"/> class.
        /// </summary>
        /// <param name="_uiBase">The UI base.</param>
        public GPURenderForm(ZENVELORBase _uiBase)
        {
            InitializeComponent();
            // uiBase supplies the job folder, image folder, rendering groups and
            // initialization-error state used later in the form.
            this.uiBase = _uiBase;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GPURenderForm"/> class.
        /// </summary>
        public GPURenderForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles the Load event of the GPURenderForm control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void GPURenderForm_Load(object sender, EventArgs e)
        {
            try
            {
                // If base initialization reports failure, the menu item, job folder and log file
                // set-up are skipped.
                if (!this.Initialize()) { return; }
                var tsmNewFalseColourImageFolderLocation = UIHelper.CreateToolStripMenuItem(this.OpenImageFolder_Handler, "&Image Folder", "");
                tsmItem_FoldersMain.DropDownItems.Add(tsmNewFalseColourImageFolderLocation);
                this.jobfolder = this.uiBase.EntityBll.DocumentJobFolder;
                // The log file is opened once per form and closed in FormClosing.
                CLI.Helper.OpenLogfile(Path.Combine(this.jobfolder, "SELLARIOCudaLog.txt"));
                // Hiding the help, tools and settings menus depends on hideToolsMenu having been
                // set before Load runs.
                if (this.hideToolsMenu)
                {
                    this.tsmItem_HelpMain.Visible = false;
                    this.tsmItem_ToolsMain.Visible = false;
                    this.tsmItem_SettingsMain.Visible = false;
                }

            }
            catch (System.Exception er)
            {
                System.Windows.Forms.MessageBox.Show("RenderGPU: " + er.Message);
            }
        }

        private void OpenImageFolder_Handler(Object sender, EventArgs args)
        {
            FileHelper.StartProcess(this.uiBase.WindowBll.DocumentImageFolder);
        }

        /// <summary>
        /// Inits the main panel control.
        /// </summary>
        public void InitMainPanelControl()
        {
            // The buttons control receives the same renderer instance so that its updates can be
            // applied by the render loop. This is why InitGPU must run before this method.
            this.mainButtonsCtrl = new GPUMainButtonsCtrl(this.gpuApp, this.uiBase);
            this.mainButtonsCtrl.Dock = DockStyle.Fill;
            this.mainButtonsCtrl.notificationEvents.Notify += new DrasaVan.Notification.Events.NotifiedHandler(this.Events_Notify);

            // Each child panel is filled from imagedtls, and its notifications go to
            // Events_Notify. The camera control also needs the loaded model details.
            foreach (GPUMainPanelCtrl ctrl in this.mainButtonsCtrl.GetAllChildControls())
            {
                ctrl.LoadUI(this.imagedtls);
                ctrl.notificationEvents.Notify += new DrasaVan.Notification.Events.NotifiedHandler(this.Events_Notify);
                if (ctrl is GPUCameraCtrl)
                {
                    ((GPUCameraCtrl)ctrl).modeldetails = this.modeldetails;
                }
            }
            this.panel1.Controls.Add(mainButtonsCtrl);
            this.mainButtonsCtrl.SetResolution(this.image_width, this.image_height);
            // The wheel handler is attached here rather than in the designer and is detached in
            // FormClosing.
            this.gpuPictureboxCtrl1.MouseWheel += new System.Windows.Forms.MouseEventHandler(this._renderedImage__MouseWheel);
        }


        /// <summary>
        /// Handles the Shown event of the GPURenderForm control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void GPURenderForm_Shown(object sender, EventArgs e)
        {
            try
            {
                // Order matters here. Settings must be loaded first, the picture box must be sized
                // before InitGPU reads its size as the render resolution, and the renderer must
                // exist before the panel controls are built around it.
                LoadImageDetails();

                if (this.imagedtls.Width > 0 && imagedtls.Height > 0)
                {
                    this.gpuPictureboxCtrl1.Width = imagedtls.Width;
                    this.gpuPictureboxCtrl1.Height = imagedtls.Height;
                }
                InitGPU();
                InitMainPanelControl();
                // MaterialChangedEvent is static, so this subscription outlives the form unless it
                // is removed in FormClosing.
                DrasaVan.BusinessLayer.Settings.MaterialLibrary.MaterialChangedEvent += this.OnMaterialUpdated;
                StartRendering();
            }
            catch (System.IO.FileNotFoundException er)
            {
                System.Windows.Forms.MessageBox.Show(er.Message);
                this.Close();
            }
            catch (System.Exception er)
            {
                System.Windows.Forms.MessageBox.Show(er.Message);
                CLI.Helper.Log(er.Message);

            }
        }

        private void LoadImageDetails()
        {
            // This is the same file that FormClosing writes, so settings carry over between
            // sessions.
            string tmpfile = Path.Combine(BridaNex.Helper.GetTempFolder(), "UserInput", "Render", "RenderGPU.UIN");
            this.imagedtls = ProtoBufHelper.DeSerializeX<ImageDetails>(tmpfile);

            // Default time is noon on 21 March of the current year. It is used for new settings
            // and for any date left at DateTime.MinValue.
            DateTime drefdate = new DateTime(DateTime.Now.Year, 3, 21, 12, 0, 0);
            // With no saved settings, defaults are built and the sun direction is computed for the
            // project location at the reference time.
            if (this.imagedtls == null)
            {
                var sunloc = DrasaVan.BusinessLayer.DiagramType.SunLocation.Create(ProjectDetails.Instance.WeatherInfo.LocationInfo);
                sunloc.CalcSolarPositionAndIrradiance(sunloc.Longitude, sunloc.Latitude, sunloc.Timezone, drefdate, SkyType.ANGMAP);
                this.imagedtls = new DrasaVan.DataAccessLayer.Framework.ImageDetails()
                {
                    RenderingGroup = GROUPS.ROOM,
                    ShadingMode = BridaNex.Helper.ShadingMode.All,
                    Cameratype = BridaNex.Helper.CameraType.Hemispherical_Fisheye,
                    Bounces = 5,
                    FOV = 40,
                    FalsecolourMode = 0,
                    Skytype = SkyType.ANGMAP,
                    Exposure = 1,
                    LocalDatetime = drefdate,
                    ShadowMultiplier = 1,
                    ShadowTestStartTime = drefdate,
                    ShadowTestEndTime = drefdate,
                    Imagemode = BridaNex.Helper.ImageMode.Rendering,
                    SunDir = sunloc.SolarPosition

                };
            }

            // A MinValue date means the field was never set in the saved data, so it falls back to
            // the reference time.
            if (this.imagedtls.ShadowTestStartTime == DateTime.MinValue)
                this.imagedtls.ShadowTestStartTime = drefdate;
            if (this.imagedtls.ShadowTestEndTime == DateTime.MinValue)
                this.imagedtls.ShadowTestEndTime = drefdate;
            if (this.imagedtls.ShadowTestTime == DateTime.MinValue)
                this.imagedtls.ShadowTestTime = drefdate;
            if (this.imagedtls.LocalDatetime == DateTime.MinValue)
                this.imagedtls.LocalDatetime = drefdate;


            // If the saved group is not in the available list, the last entry is used instead. For
            // example, with groups [A, B, C] and a saved D, C is chosen. The group is left as
            // loaded when the list has no elements.
            var rendgroups = this.uiBase.GetRenderingGroups(true);
            if (rendgroups.HasElement<GROUPS>())
            {
                var index = rendgroups.FindIndex(g => g == this.imagedtls.RenderingGroup);
                this.imagedtls.RenderingGroup = index < 0 ? rendgroups[rendgroups.Count - 1] : rendgroups[index];
            }
        }


        private void Events_Notify(object sender, JobArgs args)
        {
            // The payload is an object array whose first entry is a GPUDlgFuncs code. Anything
            // with fewer than two entries is ignored.
            object[] d = args.Data as object[];
            if (d == null || d.Length < 2) return;
            try
            {
                GPUDlgFuncs func = (GPUDlgFuncs)d[0];
                if (func == GPUDlgFuncs.General)
                {
                    // A General notification is forwarded as is, so it only reloads the scene when
                    // its status carries both Update and GeneratingScene.
                    this.StatusChangeEvent_Notify(sender, args);
                }
                else if (func == GPUDlgFuncs.Sky)
                {
                    if (d.Length >= 3)
                    {
                        // For Sky, the third entry is a bool. The renderer removes the virtual
                        // ground when it is false.
                        var groupkey = (string)d[1];
                        var _virtualgr = (bool)d[2];
                        this.imagedtls.RemoveVirtualGround = !_virtualgr;
                    }
                }
                else if (func == GPUDlgFuncs.Resolution)
                {
                    if (d.Length >= 3)
                    {
                        // Form size is the image size plus the side panel and chrome. With the
                        // designer layout (split container at y 24, left panel 290) and 800 by
                        // 600, the form becomes 800+0+290+26 = 1116 by 600+24+67 = 691, then each
                        // side is capped at the screen working area minus 30.
                        int x = (int)d[1];
                        int y = (int)d[2];
                        double fw = x + this.splitContainer1.Location.X +
                            this.splitContainer1.Panel1.Width + 26;
                        double fh = y + this.splitContainer1.Location.Y + 67;
                        int sw = Screen.PrimaryScreen.WorkingArea.Width;
                        int sh = Screen.PrimaryScreen.WorkingArea.Height;

                        // The resize handler is detached while the form is resized here. Otherwise
                        // it would recompute the resolution from the holder panel and override the
                        // requested x and y.
                        this.Resize -= new System.EventHandler(this.GPURenderForm_Resize);
                        if (this.WindowState != FormWindowState.Maximized)
                        {
                            this.Width = (int)fw;
                            this.Height = (int)fh;
                            if (fw >= sw) this.Width = sw - 30;
                            if (fh >= sh) this.Height = sh - 30;

                            // The form is not maximized at this point, so any state other than
                            // Normal is minimized; it is restored and centered.
                            if (this.WindowState != FormWindowState.Normal)
                            {
                                this.WindowState = FormWindowState.Normal;
                                this.CenterToScreen();
                            }
                        }

                        image_width = this.gpuPictureboxCtrl1.Width = x;
                        image_height = this.gpuPictureboxCtrl1.Height = y;
                        this.mainButtonsCtrl.SetResolution(this.gpuPictureboxCtrl1.Width, this.gpuPictureboxCtrl1.Height);
                        // The render loop sees this flag and rebuilds the bitmap and renderer size
                        // through ConfigureImage on the UI thread.
                        dialogueResized = true;
                        showProgress = true;
                        this.Resize += new System.EventHandler(this.GPURenderForm_Resize);
                    }
                }
            }
            catch (System.Exception er)
            {

            }
        }

        /// <summary>
        /// Captures the current picture box size as the render size and creates the bitmap before
        /// the renderer. The renderer is then constructed with that same size.
        /// </summary>
        private void InitGPU()
        {
            image_width = this.gpuPictureboxCtrl1.Width;
            image_height = this.gpuPictureboxCtrl1.Height;

            ConfigureImage();
            LoadModelDetails(this.imagedtls.RenderingGroup, false);

        }

        private void OnMaterialUpdated(object sender, string msg)
        {
            // A material change triggers a full scene reload. The data is null, so the current
            // rendering group is kept.
            JobArgs args = new JobArgs() { Status = JobStatus.Update | JobStatus.GeneratingScene };

            this.StatusChangeEvent_Notify(sender, args);
        }

        public void StatusChangeEvent_Notify(object sender, JobArgs args)
        {

            // Only an update that regenerates the scene reloads the model. Every other status is
            // ignored here.
            if (args.Status.HasFlag(JobStatus.Update) && args.Status.HasFlag(JobStatus.GeneratingScene))
            {
                try
                {
                    if (this.gpuApp != null)
                    {
                        // Stops the loop and waits up to about three seconds while pumping
                        // messages. The reload below runs only if the continuation task is not in
                        // the Running state.
                        this.Stop(true);
                        if (task.Status != TaskStatus.Running)
                        {
                            if (this.IsHandleCreated)
                            {
                                this.BeginInvoke((MethodInvoker)delegate
                                {
                                    // The old cancellation source is dropped here, so
                                    // StartRendering creates a fresh one without disposing it.
                                    this._cancellation = null;

                                    // A fresh black-filled bitmap at the current size receives the
                                    // loading message drawn by LoadModelDetails.
                                    this._bitmap.Dispose();
                                    this._bitmap = new Bitmap(image_width, image_height, PixelFormat.Format32bppPArgb);

                                    if (args.Data is object[])
                                    {
                                        object[] d = (object[])args.Data;
                                        if (d.Length >= 2)
                                        {
                                            // A second payload entry, when present, selects the
                                            // group to reload.
                                            this.imagedtls.RenderingGroup =  (GROUPS)d[1];

                                        }
                                    }
                                    // Hidden layers are taken from the first layer control before
                                    // the reload and hidden again afterwards, so layer visibility
                                    // survives the new model.
                                    var hiddenlayers = new List<int>();
                                    foreach (var c in this.mainButtonsCtrl.GetAllChildControls())
                                        if (c is GPULayerCtrl)
                                        {
                                            hiddenlayers = ((GPULayerCtrl)c).GetHiddenLayers();
                                            break;
                                        }

                                    this.LoadModelDetails(this.imagedtls.RenderingGroup, true);
                                    if (hiddenlayers.HasElement())
                                        this.gpuApp.UpdateLayerVisibility(hiddenlayers, false);
                                    this.StartRendering();
                                });
                            }

                        }
                    }
                }
                catch (System.Exception er)
                {
                    System.Windows.Forms.MessageBox.Show(er.Message);
                    CLI.Helper.Log(er.Message);
                }
            }

        }

        private void LoadModelDetails(GROUPS gr, bool reload)
        {
            // The bitmap is cleared to black and a centered loading message is drawn. DoEvents and
            // Refresh get it on screen before the blocking model load.
            using (Graphics g = Graphics.FromImage(this._bitmap))
            {
                using (var b = new SolidBrush(Color.Black)) g.FillRectangle(b, 0, 0, this._bitmap.Width, this._bitmap.Height);
            }

            string grstr = BridaNex.Helper.FirstLetterToUpperCase(gr.ToString());
            DrasaVan.BusinessLayer.ImageHelper imghelper = new DrasaVan.BusinessLayer.ImageHelper(this.image_width, this.image_height);
            DrasaVan.DataAccessLayer.Framework.TextFormats textformat = new DrasaVan.DataAccessLayer.Framework.TextFormats();
            textformat.Initialize();
            textformat.FontSize = 32;
            textformat.ColorCode = System.Drawing.Color.White.ToArgb();

            var s = reload ? String.Format("Reloading {0} Model...", grstr) : String.Format("Loading {0} Model...", grstr);
            imghelper.DrawText(this._bitmap, this.image_width / 2, this.image_height / 2, s, textformat, false, true);
            Application.DoEvents();

            this.gpuPictureboxCtrl1.Refresh();
            this.cnvrt = new ZENVELOR.Client.ConverterClient(false);
            // Model details come from the converter client. A null result means the GPU-format
            // model is not available.
            this.modeldetails = cnvrt.LoadModelDetails(gr,true);

            string err = String.Format("Failed to load {0} model.\n", gr);
            err += "Please make sure the model has been converted to GPU format and try again.";
            err += "The GPU render dialog will now close.";

            if (this.modeldetails != null)
            {
                CLI.Helper.Log("Loading " + grstr + " Model...\n");
                // On reload, the general control's UI is saved into imagedtls first, so the
                // renderer reloads with the current settings. The camera control then receives the
                // new model details.
                if(reload)
                {
                    foreach (var c in this.mainButtonsCtrl.GetAllChildControls())
                    {
                        if (c is GPUGeneralCtrl)
                        {
                            ((GPUGeneralCtrl)c).SaveUI(this.imagedtls);
                        }
                        else if (c is GPUCameraCtrl)
                        {
                            ((GPUCameraCtrl)c).modeldetails = modeldetails;
                        }
                    }
                }          
                // Material sections always come from the live material library rather than from
                // the stored model.
                this.modeldetails.MaterialsSection = MaterialLibrary.Instance.MaterialSection;
                this.modeldetails.WindowMaterialsSection = MaterialLibrary.Instance.WindowSection;
                if (reload)
                {
                    gpuApp.ReloadModel( this.modeldetails, this.imagedtls);
                }
                else
                {
                    if (this.gpuApp == null)
                    {
                        // The renderer is created only once. Later reloads reuse it through
                        // ReloadModel.
                        this.gpuApp = new CLI.RenderWrapper(image_width, image_height, BridaNex.Helper.ImageMode.Rendering);
                    }
                    try
                    {
                        this.gpuApp.Initialize(this.modeldetails, this.imagedtls);

                    }
                    catch (System.Exception er)
                    {
                        // Any initialization failure is reported as FileNotFoundException, which
                        // makes the Shown handler show the message and close the form.
                        throw new System.IO.FileNotFoundException(err);
                    }
                }

            }
            else
            {
                throw new System.IO.FileNotFoundException(err);
            }

        }



        private void ConfigureImage()
        {
            // The bitmap is rebuilt only when the size has changed. A same-size request leaves
            // dialogueResized set, so the loop keeps calling this method.
            if (this._bitmap == null || this._bitmap.Width != this.image_width || this._bitmap.Height != this.image_height)
            {
                if (this._bitmap != null)
                {
                    this._bitmap.Dispose();
                }

                this._bitmap = new Bitmap(this.image_width, this.image_height, PixelFormat.Format32bppPArgb);
                this._rect = new Rectangle(0, 0, this.image_width, this.image_height);
                // The renderer is resized together with the bitmap, because DrawImage copies
                // renderer width times height times 4 bytes into the bitmap.
                if (gpuApp != null)
                    gpuApp.Resize(image_width, image_height);
                dialogueResized = false;
            }
        }

        /// <summary>
        /// Cancels the current loop and gives it half a second to notice the cancellation. It does
        /// not wait for acknowledgement the way Stop does.
        /// </summary>
        public void StopRendering()
        {
            if (this._cancellation != null)
            {
                this._cancellation.Cancel();
                Thread.Sleep(500);

            }
        }

        public void StartRendering()
        {
            try
            {
                // Any previous source is disposed before a new token is created for the next loop.
                if (_cancellation != null)
                    _cancellation.Dispose();

                _cancellation = new CancellationTokenSource();
                // The token is passed both as the loop's state argument and as the task's
                // cancellation token. The continuation runs on the UI thread once the loop ends,
                // whether by cancellation or by error, and resets the rendering flag, the token
                // source and the button icon.
                this.task = Task.Factory.StartNew(this.RenderLoop, _cancellation.Token, _cancellation.Token)
                    .ContinueWith(antedecent =>
                        {
                            this.gpuApp.IsRendering = false;
                            this._cancellation = null;
                            this.mainButtonsCtrl.btn_Start.BackgroundImage = Properties.Resources.play;
                        }, TaskScheduler.FromCurrentSynchronizationContext());  // needed to communicate back to UI thread
                // These run right after the task is queued, before the continuation can run,
                // because the continuation is posted to this same UI thread.
                this.gpuApp.IsRendering = true;
                this.mainButtonsCtrl.btn_Start.BackgroundImage = Properties.Resources.stop;

            }
            catch (Exception er)
            {
            }
        }

        /// <summary>
        /// Runs on a worker thread. Cancellation is observed by the ThrowIfCancellationRequested
        /// calls, and the resulting exception ends the task. Frame drawing and bitmap rebuilds are
        /// marshalled to the UI thread with Invoke, which blocks this thread until the UI thread
        /// handles them.
        /// </summary>
        private void RenderLoop(object boxedToken)
        {
            var token = (CancellationToken)boxedToken;
            if (this.gpuApp == null) return;

            while (true)
            {
                try
                {
                    // Each iteration, check whether cancellation is needed
                    token.ThrowIfCancellationRequested();
                    IntPtr pixels = gpuApp.Render();

                    token.ThrowIfCancellationRequested();
                    if (pixels != IntPtr.Zero)
                        this.Invoke((MethodInvoker)(() => { this.DrawImage(pixels); }));

                    // Resizing is done on the UI thread between frames, so the bitmap and renderer
                    // are never resized while DrawImage copies pixels.
                    if (dialogueResized)
                        this.Invoke((MethodInvoker)(() => { this.ConfigureImage(); }));

                    token.ThrowIfCancellationRequested();
                    // A non-negative result means the buttons control applied changes. Its
                    // renderer reference is taken over in case the instance changed.
                    if (this.mainButtonsCtrl.ApplyNewUpdates() >= 0)
                        this.gpuApp = this.mainButtonsCtrl.gpuApp;

                }
                catch (ObjectDisposedException er)
                {
                    // ObjectDisposedException is skipped so the loop goes on to the next
                    // iteration.
                    continue;
                }
                finally
                {
                    // This runs after every iteration, including the one that throws on
                    // cancellation. Whichever iteration finishes after Stop sets the request
                    // records the acknowledgement that Stop and FormClosing wait for.
                    lock (lockObj)
                    {
                        if (requestRenderingToStop)
                        {
                            requestRenderingToStop = false;
                            renderingStoppedAfterRequest = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread. GPUMainPanelCtrl's static flags pick the mode: a temp render
        /// suppresses frame copies, a plain snapshot saves the bitmap as it was before the new
        /// pixels, and a combined snapshot multiplies the previous frame with the new one.
        /// </summary>
        private void DrawImage(IntPtr pixels)
        {
            Bitmap tempBitmap = null;
            // The clone keeps the previous frame so it can be multiplied with the new one when a
            // combined snapshot is requested.
            if (GPUMainPanelCtrl.CombineTempRender)
                tempBitmap = (Bitmap)this._bitmap.Clone();
            if (!GPUMainPanelCtrl.RunningTempRender)
            {
                if (GPUMainPanelCtrl.SnapshotRequest && tempBitmap == null)
                {
                    GPUMainPanelCtrl.SnapshotRequest = false;
                    if (this._bitmap != null)
                    {
                        Bitmap bitmap = this.mainButtonsCtrl.DrawHeader(this._bitmap);
                        this.SaveSnapshot(bitmap, this.mainButtonsCtrl.ImageDetails);
                    }
                }

                BitmapData d = this._bitmap.LockBits(this._rect, ImageLockMode.WriteOnly, this._bitmap.PixelFormat);
                {
                    // The byte count assumes 4 bytes per pixel with no row padding, which holds
                    // for 32bpp. At 800 by 600 this is 1,920,000 bytes. The renderer size must
                    // match _rect, which ConfigureImage keeps in step.
                    CopyMemory(d.Scan0, pixels, (uint)(this.gpuApp.Width * this.gpuApp.Height * 4));
                }
                this._bitmap.UnlockBits(d);

                if (GPUMainPanelCtrl.SnapshotRequest && tempBitmap != null)
                {
                    GPUMainPanelCtrl.SnapshotRequest = false;

                    this.mainButtonsCtrl.ImageDetails.OpenImage = true;
                    this.mainButtonsCtrl.ImageDetails.Name = "FalseColor";

                    Bitmap previousBitmap = this._bitmap;
                    // The combined image replaces the frame buffer. The old buffer is disposed
                    // unless MultiplyImages returned the same object.
                    this._bitmap = ImageHelper.MultiplyImages(tempBitmap, this._bitmap);
                    if (!ReferenceEquals(previousBitmap, this._bitmap))
                        previousBitmap.Dispose();
                    Bitmap bitmap = this.mainButtonsCtrl.DrawHeader(this._bitmap);
                    this.SaveSnapshot(bitmap, this.mainButtonsCtrl.ImageDetails);
                    // These flags tell the panel controls that the combined snapshot has been
                    // saved.
                    GPUMainPanelCtrl.CombineTempRender = false;
                    GPUMainPanelCtrl.FinishedTempRender = true;
                }

                // The legend is drawn into the frame buffer, and Invalidate makes the Paint
                // handler redraw the picture box from it.
                this.mainButtonsCtrl.DrawLegend(this._bitmap);
                this.gpuPictureboxCtrl1.Invalidate();
            }
            // The clone is disposed unless it became the frame buffer itself.
            if (tempBitmap != null && !ReferenceEquals(tempBitmap, this._bitmap))
                tempBitmap.Dispose();

            // update status bar text based on the latest result from the GPU
            var statusString =  this.mainButtonsCtrl.ShowProgress(this.toolStripProgressBar, ref this.showProgress);
            // Status text shows the renderer's iteration count, frames per second with two
            // decimals, and the panel's progress text. For example: "frames: 120, fps: 30.00 |
            // status".
            UpdateStatusBarLabel(string.Format("frames: {0}, fps: {1:F2} | {2}", this.gpuApp.Iteration, this.gpuApp.FPS, statusString));

            Application.DoEvents();
        }

        private void gpuPictureboxCtrl1_Paint(object sender, PaintEventArgs e)
        {
            if (this._bitmap != null)
                e.Graphics.DrawImageUnscaled(this._bitmap, 0, 0, this._bitmap.Width, this._bitmap.Height);
        }


        /// <summary>
        /// Saves under the job folder with the extension taken from the buttons control. Only
        /// "tiff" uses TIFF encoding, and any other format string is written as PNG. Failures are
        /// shown in a message box instead of being thrown.
        /// </summary>
        private void SaveSnapshot(Bitmap bitmap, ImageDetails imageDetails)
        {
            try
            {
                Directory.CreateDirectory(Path.Combine(this.jobfolder, imageDetails.Folder));
                string imagepath = Path.Combine(this.jobfolder, imageDetails.ImagePathNoExtension) + "." + this.mainButtonsCtrl.ImageFormat;
                // A copy is used so that adding the north symbol does not change the bitmap passed
                // in.
                Bitmap newBitmap = new Bitmap(bitmap);
                foreach (var c in this.mainButtonsCtrl.GetAllChildControls())
                    if (c is GPUCameraCtrl)
                    {
                        var show = ((GPUCameraCtrl)c).ShowNorthSymbol;
                        if (!show)
                            break;
                        //compensate for camera view using the camera phi angle
                        var symbolfilepath = Path.Combine(BridaNex.Helper.GetConfigFolder(), "References", "NorthSymbol.png");
                        // If the symbol file is missing, it is written from the embedded resource
                        // first. If it is still missing, the symbol is skipped.
                        if (!File.Exists(symbolfilepath))
                        {
                            ZENVELOR.Properties.Resources.NorthSymbol.Save(symbolfilepath);
                        }

                        if (!File.Exists(symbolfilepath))
                            break;

                        Bitmap northSymbol = new Bitmap(symbolfilepath);
                        var pi2 = Math.PI / 2;
                        var camera_roll = this.gpuApp.GetCameraPhi();
                        // The symbol is rotated by pi/2 minus the camera phi angle, converted with
                        // ToDegree. For example, phi = 0 gives 90 degrees and phi = pi/2 gives 0.
                        var northangle = pi2 - camera_roll;
                        Bitmap rotatedSymbol = DrasaVan.BusinessLayer.ImageHelper.RotateImage(northSymbol, (float)(BridaNex.Helper.ToDegree(northangle)));
                        if (!ReferenceEquals(rotatedSymbol, northSymbol))
                            northSymbol.Dispose();
                        northSymbol = rotatedSymbol;
                        var helper = new DrasaVan.BusinessLayer.ImageHelper(newBitmap.Width, newBitmap.Height);
                        // The merged result replaces the copy. The rotated symbol is disposed
                        // unless MergeToCorner returned it.
                        newBitmap = helper.MergeToCorner(newBitmap, northSymbol, 155f, 1);
                        if (!ReferenceEquals(northSymbol, newBitmap))
                            northSymbol.Dispose();
                        break;
                    }

                newBitmap.Save(imagepath, this.mainButtonsCtrl.ImageFormat == "tiff" ? System.Drawing.Imaging.ImageFormat.Tiff : System.Drawing.Imaging.ImageFormat.Png);

                if ((imageDetails.OpenImage))
                {
                    FileHelper.StartProcess(imagepath);
                }
            }
            catch (System.Exception er)
            {
                System.Windows.Forms.MessageBox.Show("snapshot error: " + er.Message);
            }

        }


        /// <summary>
        /// Stops the specified restart render.
        /// </summary>
        /// <param name="restartRender">if set to <c>true</c> [restart render].</param>
        private void Stop(bool restartRender)
        {
            // Does nothing unless a loop task and its token source exist. The request flag is set
            // under the lock before cancelling, so the loop's finally block can acknowledge it.
            if (this.task != null && this._cancellation != null)
            {
                try
                {
                    lock (lockObj)
                    {
                        this.requestRenderingToStop = true;
                        this.renderingStoppedAfterRequest = false;
                    }

                    this._cancellation.Cancel();
                    if (restartRender)
                    {
                        // The wait runs 31 rounds of 100 ms, about 3.1 s, before giving up.
                        // DoEvents lets the loop's pending Invoke calls run on this UI thread
                        // meanwhile, so the loop can reach its finally block.
                        int ctr = 0;// try for 30 x 100ms = 3 s only
                        do
                        {
                            Application.DoEvents();
                            Thread.Sleep(100);
                            ctr++;
                        }
                        while (!this.renderingStoppedAfterRequest && ctr <= 30);
                    }

                }
                catch (System.OperationCanceledException err)
                {
                    Logger.Log(err);
                    // If an OperationCanceledException reaches this handler, it is logged and a
                    // running task gets up to 5 seconds to finish.
                    if (this.task.Status == TaskStatus.Running)
                    {
                        this.task.Wait(5000); // Wait 5 seconds for the task to finish.
                    }
                }
            }
        }

        /// <summary>
        /// Handles the FormClosing event of the GPURenderForm control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="FormClosingEventArgs"/> instance containing the event data.</param>
        private void GPURenderForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (this.gpuApp != null)
                {
                    this.Stop(true);
                    // GPU resources are freed only when the render loop has ended or acknowledged
                    // the stop request. A loop that is still running might otherwise use freed memory.
                    if ((this.task == null) || this.task.IsCompleted || this.renderingStoppedAfterRequest)
                    {
                        gpuApp.FreeResources();
                    }
                }
                // Every child of the buttons control is cast to GPUMainPanelCtrl, saves its UI
                // into imagedtls, and the current resolution is stored. The result is serialized
                // to the file that LoadImageDetails reads.
                if (!this.uiBase.InitializationError && this.mainButtonsCtrl != null)
                {
                    foreach (var c in this.mainButtonsCtrl.GetAllChildControls())
                    {
                        ((GPUMainPanelCtrl)c).SaveUI(this.imagedtls);
                    }
                    var resol = this.mainButtonsCtrl.GetResolution();
                    this.imagedtls.Width = resol.Item1;
                    this.imagedtls.Height = resol.Item2;
                    string folderpath = Path.Combine(BridaNex.Helper.GetTempFolder(), "UserInput", "Render");
                    System.IO.Directory.CreateDirectory(folderpath);
                    string tmpfile = Path.Combine(folderpath, "RenderGPU.UIN");
                    ProtoBufHelper.SerializeX(this.imagedtls, tmpfile);
                }
                CLI.Helper.CloseLogfile();
                this.gpuPictureboxCtrl1.MouseWheel -= new System.Windows.Forms.MouseEventHandler(_renderedImage__MouseWheel);
                // Removes the static material subscription, so later material changes no longer
                // call into this closed form.
                DrasaVan.BusinessLayer.Settings.MaterialLibrary.MaterialChangedEvent -= this.OnMaterialUpdated;
            }
            catch (System.Exception er)
            {
                Logger.Log("failed on closing gpu render form: " + er.Message);
            }
        }

        /// <summary>
        /// The release is only recorded here. It reaches the renderer with the next mouse move, and
        /// after that move the button is cleared.
        /// </summary>
        private void _renderedImage_MouseUp(object sender, MouseEventArgs e)
        {
            mouseDownUp = 1;
            mouseButton = e.Button;
        }

        private void _renderedImage_MouseDown(object sender, MouseEventArgs e)
        {
            mouseDownUp = 0;
            mouseButton = e.Button;

        }

        private void _renderedImage_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves are forwarded only while rendering and after a button has been recorded, so
            // plain hovering does nothing.
            if (this.gpuApp is null || !this.gpuApp.IsRendering || this.mouseButton == MouseButtons.None)
                return;

            // Button codes are left 0, right 1 and middle 2. Any other button is sent as -1.
            int btn = -1;
            if (this.mouseButton == MouseButtons.Left) btn = 0;
            if (this.mouseButton == MouseButtons.Right) btn = 1;
            if (this.mouseButton == MouseButtons.Middle) btn = 2;

            gpuApp.HandleMouseEvents(e.X, e.Y, this.mouseDownUp, btn, e.Delta);
            if (this.mouseDownUp == 1)
                this.mouseButton = MouseButtons.None;

            // Camera drags can change the field of view, so the camera control's slider is
            // refreshed after each forwarded move.
            foreach (var c in this.mainButtonsCtrl.GetAllChildControls())
                if (c is GPUCameraCtrl)
                {
                    ((GPUCameraCtrl)c).UpdateFOVSlider();
                }

            this.showProgress = true;

        }

        private void _renderedImage__MouseWheel(object sender, MouseEventArgs e)
        {
            {
                // The wheel is sent as button code 3 with a fixed step of +5 for positive delta
                // and -5 otherwise, so a zero delta also counts as -5.
                float scale = 5.0f;
                if (e.Delta > 0)
                {
                    scale *= 1.0f;
                }
                else
                {
                    scale *= -1.0f;
                }
                gpuApp.HandleMouseEvents(e.X, e.Y, 0, 3, scale);
            }
            this.showProgress = true;

            foreach (var c in this.mainButtonsCtrl.GetAllChildControls())
                if (c is GPUCameraCtrl)
                {
                    ((GPUCameraCtrl)c).UpdateFOVSlider();
                }

        }

        private void GPURenderForm_Resize(object sender, EventArgs e)
        {
            // Resizing changes the render resolution only while rendering and when the panel's
            // resolution-change option is checked.
            if (this.gpuApp is null || !this.gpuApp.IsRendering)
                return;
            if (this.mainButtonsCtrl.IsResolutionChangeChecked())
            {

                // The picture box fills the holder panel minus 5 pixels in each direction. For
                // example, the designer holder of 689 by 549 gives 684 by 544.
                image_width = this.gpuPictureboxCtrl1.Width = this.panel_PictureBoxHolder.Width - 5;
                image_height = this.gpuPictureboxCtrl1.Height = this.panel_PictureBoxHolder.Height - 5;
                this.mainButtonsCtrl.SetResolution(this.gpuPictureboxCtrl1.Width, this.gpuPictureboxCtrl1.Height);
                dialogueResized = true;
                this.showProgress = true;

            }
        }

        /// <summary>
        /// Copies the memory.
        /// </summary>
        /// <param name="dest">The destination.</param>
        /// <param name="src">The source.</param>
        /// <param name="count">The count.</param>
        [DllImport("kernel32.dll", EntryPoint = "CopyMemory")]
        public static extern void CopyMemory(IntPtr dest, IntPtr src, UInt32 count);

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && ( components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout: a split container with a fixed 290-pixel left panel for the controls
        /// and a right holder anchored on all sides that contains the picture box. Paint and mouse
        /// button handlers are wired here, while the wheel handler is added in
        /// InitMainPanelControl.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GPURenderForm));
            this.panel1 = new System.Windows.Forms.Panel();
            this.gpuPictureboxCtrl1 = new ZENVELOR.Controls.GPUControls.GPUPictureboxCtrl();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.panel_PictureBoxHolder = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panel_PictureBoxHolder.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(290, 555);
            this.panel1.TabIndex = 2;
            // 
            // gpuPictureboxCtrl1
            // 
            this.gpuPictureboxCtrl1.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.gpuPictureboxCtrl1.Location = new System.Drawing.Point(3, 3);
            this.gpuPictureboxCtrl1.Name = "gpuPictureboxCtrl1";
            this.gpuPictureboxCtrl1.Size = new System.Drawing.Size(683, 543);
            this.gpuPictureboxCtrl1.TabIndex = 3;
            this.gpuPictureboxCtrl1.Paint += new System.Windows.Forms.PaintEventHandler(this.gpuPictureboxCtrl1_Paint);
            this.gpuPictureboxCtrl1.MouseDown += new System.Windows.Forms.MouseEventHandler(this._renderedImage_MouseDown);
            this.gpuPictureboxCtrl1.MouseMove += new System.Windows.Forms.MouseEventHandler(this._renderedImage_MouseMove);
            this.gpuPictureboxCtrl1.MouseUp += new System.Windows.Forms.MouseEventHandler(this._renderedImage_MouseUp);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(0, 24);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.panel1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.panel_PictureBoxHolder);
            this.splitContainer1.Size = new System.Drawing.Size(989, 555);
            this.splitContainer1.SplitterDistance = 290;
            this.splitContainer1.TabIndex = 4;
            // 
            // panel_PictureBoxHolder
            // 
            this.panel_PictureBoxHolder.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel_PictureBoxHolder.Controls.Add(this.gpuPictureboxCtrl1);
            this.panel_PictureBoxHolder.Location = new System.Drawing.Point(3, 3);
            this.panel_PictureBoxHolder.Name = "panel_PictureBoxHolder";
            this.panel_PictureBoxHolder.Size = new System.Drawing.Size(689, 549);
            this.panel_PictureBoxHolder.TabIndex = 4;
            // 
            // GPURenderForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(989, 601);
            this.Controls.Add(this.splitContainer1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "GPURenderForm";
            this.Text = "GPU Render";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.GPURenderForm_FormClosing);
            this.Load += new System.EventHandler(this.GPURenderForm_Load);
            this.Shown += new System.EventHandler(this.GPURenderForm_Shown);
            this.Resize += new System.EventHandler(this.GPURenderForm_Resize);
            this.Controls.SetChildIndex(this.splitContainer1, 0);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.panel_PictureBoxHolder.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panel1;
        private GPUPictureboxCtrl gpuPictureboxCtrl1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Panel panel_PictureBoxHolder;


        #endregion
    }
}
