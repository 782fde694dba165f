/*
 * A base panel for the GPU render dialogs, holding the render wrapper, the UI base and
 * notification objects that derived panels use through a set of virtual hooks. The start button
 * routes through the overridable PlayButton and records the panel that is running in a static
 * field shared by every instance, so a panel in another dialog mode cannot start while one is
 * active. The back button shows the parent's first child again and removes the second.
 */
using Helper = BridaNex.Helper;
using ZENVELOR.UIBase;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ZENVELOR.Controls.GPUControls
{
    public partial class GPUMainPanelCtrl : UserControl
    {
        /// <summary>
        /// Win32 combo box message that sets an item height, sent through SendMessage in
        /// SetComboBoxHeight.
        /// </summary>
        private const int CB_SETITEMHEIGHT = 0x153;
        public static Helper.GROUPS selectedGroup = Helper.GROUPS.UNSET;

        protected JobArgs event_args;
        public Events notificationEvents;
        protected GPUDlgFuncs DlgMode = GPUDlgFuncs.Image;
        protected ImageDetails imageDetails;
        /// <summary>
        /// Shared across all panels: null while nothing runs, otherwise the panel whose PlayButton
        /// last returned nonzero.
        /// </summary>
        protected static GPUMainPanelCtrl runningControl = null;
        public static bool SnapshotRequest = false;
        public static bool RunningTempRender = false;
        public static bool CombineTempRender = false;
        public static bool FinishedTempRender = false;
        protected ZENVELOR.UIBase.ZENVELORBase uiBase;
        protected GPUMainPanelCtrl selectedControl;
        public RenderWrapper gpuApp { get; set; }
        protected bool changed;
        protected Helper.SkyType old_skytype;
        protected string old_envfile;
        protected LightVector old_sundir;
        protected double old_overcast;
        protected double old_skyrad;
        protected Helper.ShadingMode old_shadingtype;
        protected bool isLoadingUI = true;

        /// <summary>
        /// Reports the running panel's mode when one exists, falling back to this panel's own mode.
        /// </summary>
        public GPUDlgFuncs RunningDlgMode
        {
            get
            {
                if (runningControl == null)
                {
                    return DlgMode;
                }
                return runningControl.DlgMode;
            }
        }

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

        /// <summary>
        /// Passing -1 as wParam makes the message set the height of the combo box's selection field
        /// rather than of its list items.
        /// </summary>
        protected void SetComboBoxHeight(IntPtr comboBoxHandle, int comboBoxDesiredHeight)
        {
            // Send the CB_SETITEMHEIGHT message to the combo box
            SendMessage(comboBoxHandle, CB_SETITEMHEIGHT, -1, comboBoxDesiredHeight);
        }

        public void SetInfo2Text(string text)
        {
            this.label_info2.Text = text;
        }

        /// <summary>
        /// The base returns -1; derived panels override this with their own update logic.
        /// </summary>
        public virtual int ApplyNewUpdates()
        {
            return -1;
        }

        public virtual ImageDetails ImageDetails { get; set; }

        public virtual void DrawLegend(Bitmap bmp)
        {
            //Derived from child class
        }

        public virtual Bitmap DrawHeader(Bitmap bmp)
        {
            //Derived from child class
            return bmp;
        }

        /// <summary>
        /// A result of 0 tells btn_Start_Click that nothing is running, so it clears
        /// runningControl; any other value marks this panel as running.
        /// </summary>
        public virtual int PlayButton(bool buttonPressed)
        {
            return 0;
        }

        public virtual string ShowProgress(ToolStripProgressBar progressBar, ref bool showProgress)
        {
            return "";
        }

        /// <summary>
        /// Load UI at the start of calculation
        /// </summary>
        /// <param name="settings"></param>
        public virtual void LoadUI(ImageDetails settings)
        {
            // Derived from Child
        }

        /// <summary>
        /// Save UI to imageSettings
        /// </summary>
        /// <param name="settings"></param>
        public virtual void SaveUI(ImageDetails settings)
        {
            // Derived from Child
        }
        public virtual void PlayButtonVisibility()
        {
            btn_Start.Visible = false;
        }

        public void SetBackButtonVisibility(bool isVis)
        {
            btn_back.Visible = isVis;
        }

        /// <summary>
        /// With this constructor, gpuApp, uiBase, notificationEvents and event_args stay null.
        /// </summary>
        public GPUMainPanelCtrl()
        {
            InitializeComponent();
        }

        public GPUMainPanelCtrl(RenderWrapper gpuObj, ZENVELORBase _uiBase)
        {
            InitializeComponent();
            this.uiBase = _uiBase;
            this.gpuApp = gpuObj;
            this.notificationEvents = new Events();
            this.event_args = new JobArgs();
        }

        private void btn_back_Click(object sender, EventArgs e)
        {
            // Parent must hold at least two controls: index 0 is the panel to return to, and index
            // 1 is this view, which gets removed.
            this.Parent.Controls[0].Show();
            this.Parent.Controls.RemoveAt(1);
            this.btn_back.Visible = false;
            this.selectedControl = null;

        }

        private void btn_Start_Click(object sender, EventArgs e)
        {

            // For example, while an Image panel runs, a panel of another mode only gets a message;
            // a panel of the same mode, including the running one, proceeds so its PlayButton can
            // handle the press.
            if (runningControl != null && runningControl.DlgMode != this.DlgMode)
            {
                label_info2.Text = string.Format("exit {0} mode first.", runningControl.DlgMode);
                return;
            }
            label_info2.Text = "";

            if (PlayButton(true) == 0)
            {
                runningControl = null;
                return;
            }
            runningControl = this;
        }
    }
}
