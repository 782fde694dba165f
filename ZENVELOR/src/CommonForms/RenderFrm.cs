/*
 * Drives a render dialog in which the user picks a model group and an image mode, then starts or
 * cancels a render with one button. The click handler checks that a group is selected and then
 * passes it to StartStopRender. While the stored task is still pending, StartStopRender treats the
 * click as a stop request and cancels. Otherwise it creates a fresh cancellation token, fetches a
 * renderer for the image mode and moves its events onto this form. It then renders the chosen
 * group, or the existing group followed by the proposed one. GetRaytracingMethod maps the image
 * mode to a raytracing method and keeps the method combo box in step, and CustomizeControls
 * switches options for Radiance versus other methods.
 */
#pragma warning disable IDE0063 // Use simple 'using' statement
#pragma warning disable CA1031 // Do not catch general exception types

using BridaNex;
using static BridaNex.Helper;
using ZENVELOR.Client;
using DrasaVan.DataAccessLayer.Framework.Cameras;
using ZENVELOR.UIBase;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.DataAccessLayer.Framework;
using static DrasaVan.Notification.Events;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZENVELOR.CommonForms
{
    public partial class RenderFrm : BaseFrm
    {
        #region Variables

        private AccelerateBll accelBll = new AccelerateBll();
        private ImageDetails uiInputs;
        private Client.Render renderer;
        private Point frmToPicbox;
        private string defaultInputsFilepath;
        private int _width, _height;
        /// <summary>
        /// Replaced by a new source each time a render starts, after the old one is disposed, and
        /// cancelled when the button is pressed during a render; its token is published to
        /// Client.Render.CancellationToken.
        /// </summary>
        private CancellationTokenSource tokenSource = new CancellationTokenSource();
        private List<Camera> selectedCameras = new List<Camera>();
        private bool isRendering = false;
        private LightVector _lookAt;
        private Point lastMousePos;
        private Face cameraPath;
        /// <summary>
        /// StartStopRender reads this task's state to decide whether a click means start or stop.
        /// </summary>
        private Task task;
        private ToolStripMenuItem tsmItem_LoadHdr;
        private double originalImageWidth = 0;
        private double originalImageHeight = 0;
        private int originalPBWidth;
        private int originalPBHeight;
        private CameraType lastCameraType;
        private Point3D _translationP;
        private Control syncCtrl;
        private bool isConvertedToRadiance = false;
        /// <summary>
        /// GetRaytracingMethod uses this as its fallback when the image mode forces no method, and
        /// stores back the value it read, so mode-based overrides do not replace it.
        /// </summary>
        private RaytracingMethod lastChosenRaytracingMethod;
        private bool GlareRecommendedSettingsUsed = false;
        private bool ignoreSkyChange = true;
        private bool isLoadingUI = true;
        #endregion

        #region Controls

        private Button btnStartStop;
        private NumericUpDown num_noRaypPx;
        private Label lbl_subPixel;
        private TextBox txt_Viewpos;
        private Label lbl_viewPos;
        private TextBox txt_Viewdir;
        private Label lbl_dir;
        private TextBox txt_viewAng;
        private Label lbl_viewAng;
        private OpenFileDialog openFileDialog1;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private Button button_CameraPos;
        private Button button_CameraDir;
        private GroupBox grp_camSettings;
        private PictureBox pictureBox;
        private GroupBox groupBox_Imagetype;
        private RadioButton radioButton_Image;
        private RadioButton radioButton_Irradiance;
        private RadioButton radioButton_FullShadow;
        private CheckBox chk_PickCamFromModel;
        private Label lbl_resol;
        private TextBox txt_Res;
        private Button button_Resize;
        private Label lbl_model;
        private ComboBox comboBox_RenderGroup;
        private Label lbl_cam;
        private ComboBox cmb_CameraType;
        private RadioButton radioButton_PotenialGlare;
        private GroupBox grp_glare;
        private Label label3;
        private NumericUpDown num_GlareHr;
        private Label label4;
        private CheckBox chk_AddHeader;
        private ToolTip toolTip1;
        private CheckBox chk_NewShadowOnly;
        private Label label20;
        private Label label32;
        private NumericUpDown num_ShadowStep;
        private DateTimePicker datetime_SolarSt;
        private Label label46;
        private Label label47;
        private NumericUpDown num_SolarStHrs;
        private Label label50;
        private NumericUpDown num_SolarStMins;
        private Label label49;
        private DateTimePicker datetime_SolarEnd;
        private NumericUpDown num_SolarEndHrs;
        private NumericUpDown num_SolarEndMins;
        private Label label48;
        private CheckBox chk_GlareRpt;
        private RadioButton radioButton_GlareDGP;
        private GroupBox groupBox_GlareDGP;
        private CheckBox chk_DGPDefault;
        private Label label6;
        private TextBox txt_DGPFact;
        private TabControl tabControl_settings;
        private TabPage tabGeneral;
        private TabPage tabShadow;
        private TabPage tabPotentialGlare;
        private Label lblLatLong;
        private Label lbl_locName;
        private Label lbl_Exposure;
        private TrackBar trackBar_Exposure;
        private CheckBox chk_ShowProgress;
        private CheckBox chk_Interactive;
        private GroupBox groupBox_Shading;
        private RadioButton radioButton_LocalShading;
        private RadioButton radioButton_AmbientOccl;
        private RadioButton radioButton_GlobalIllum;
        private TabPage tabRad;
        private CheckBox chk_RadViewer;
        private GroupBox groupBox_Ambient;
        private Label label19;
        private Label label16;
        private NumericUpDown num_IndirectSS;
        private NumericUpDown num_IndirectBounces;
        private Label label35;
        private NumericUpDown num_IndirRays;
        private NumericUpDown num_IndirectRes;
        private Label label33;
        private Label label34;
        private NumericUpDown num_IndirectAcc;
        private Label lbl_amb;
        private CheckBox chk_RemoveFalseground;
        private Label label9;
        private ComboBox comboBox_Sky;
        private Label label11;
        private DateTimePicker dateTimePicker1;
        private Label label12;
        private Label label13;
        private NumericUpDown num_Hr;
        private NumericUpDown num_Min;
        private Label label_solInfo;
        private ComboBox comboBox_RaytracingMethod;
        private Label label30;
        private Label label14;
        private NumericUpDown num_bounces;
        private TabPage tabFalsecolor;
        private Label label8;
        private Label label_MaxScale;
        private TextBox txt_falsecolorMax;
        private RadioButton radioButton_IrradContourGrad;
        private Label label2;
        private RadioButton radioButton_IrradContourLine;
        private RadioButton radioButton_IrradContourBand;
        private ComboBox comboBox_ShadowDates;
        private Label label15;
        private CheckBox checkBox_DirectGlareFromSunImage;
        private Label label18;
        private Label label17;
        private TextBox txt_ShadowIntensity;
        private Button button_settings;
        private CheckBox chk_combinedShadows;
        private Label label21;
        private CheckBox chk_shadowFalsecolor;
        private CheckBox chk_taldetecGlareWeights;
        private CheckBox chk_glarehours;
        private Panel panel_CameraSettings;
        private Label label1;
        private ComboBox cmb_cadCams;
        private Label label23;
        private TextBox txt_glareAge;
        private Button button_cameraRefresh;
        private Label lbl_skyimage;
        private Button button_skytext;
        private CheckBox chk_skytext;
        private Button button_ShadowProposedColor;
        private CheckBox checkBox_UseFixedColorForProposed;
        private ComboBox comboBox_Tonemapper;
        private Panel panel_PictureBoxHolder;
        private Label label_ZoomPercent;
        private Button button_BestFit;
        private Button button_ZoomIn;
        private Button button_ZoomOut;
        private GroupBox groupBox_ImageZoom;
        private Button button_ResetZoom;
        private Label label_PathStartEnd;
        private Label label_NoOfContours;
        private TextBox textBox_NoOfContours;
        private CheckBox checkBox_RenderMultipleCameras;
        private GroupBox groupBox_VeilingOptions;
        private Label label_VeilingThreshold;
        private TextBox textBox_VeilingThreshold;
        private CheckBox checkBox_DirectGlareFromSunReport;
        private GroupBox groupBox_DegreeLines;
        private CheckBox checkBox_ShowThreeDegreeLine;
        private CheckBox checkBox_ShowDegreeLines;
        private TextBox textBox_DegreeInterval;
        private Label label_DegreeInterval;
        private CheckBox checkBox_ShowDegreeTexts;
        private GroupBox groupBox_ImageOptions;
        private ComboBox comboBox_DegreeTextLocation;
        private Label label10;
        private CheckBox checkBox_IgnoreGlareAngle;
        private CheckBox checkBox_GlareUseRecommendedSettings;
        private ComboBox comboBox_ImageToShow;
        private Label label22;
        private GroupBox groupBox_DgpMainOptions;
        private Label label25;
        private NumericUpDown numericUpDown_DGP_MinuteStep;
        private CheckBox checkBox_MultipleRenderDGP;
        private NumericUpDown numericUpDown_DGP_EndHour;
        private Label label_DgpEndDate;
        private NumericUpDown numericUpDown_DGP_EndMinute;
        private DateTimePicker dateTimePicker_DGP_EndDate;
        private Label label26;
        private Label label27;
        private CheckBox checkBox_AddDegreeLinesRad;
        private CheckBox checkBox_SetResolutionToDialogSize;
        private CheckBox checkBox_ShowVisorLine;
        private Label label28;
        private ComboBox comboBox_GlareReportMode;
        private TabPage tabGlareDGP;
        private Label label_DgpStartDate;
        private DateTimePicker dateTimePicker_DGP_StartDate;
        private Label label29;
        private Label label31;
        private NumericUpDown numericUpDown_DGP_StartHour;
        private NumericUpDown numericUpDown_DGP_StartMinute;
        private GroupBox groupBox_Location;
        private GroupBox groupBox_ImageMainOptions;
        private GroupBox groupBox_Misc;
        private GroupBox groupBox_Walkthrough;
        private CheckBox chk_Walkthrough;
        private TextBox txt_StepSize;
        private Label label7;
        private Button button_WalkthorughFace;
        private Label label5;
        private CheckBox chk_FixedLookat;
        private GroupBox groupBoxRaytracing;
        private GroupBox groupBox_PotentialGlareMainOptions;
        private GroupBox groupBox_ShadowMainOptions;
        private GroupBox groupBox_Exposure;
        private GroupBox groupBox_Tonemapper;
        private Label label_SkyType;
        private CheckBox checkBox_UseRecommendedSettingsDGP;
        private Button button_MultipleCameras;
        private CheckBox checkBox_ShowVeilingByMinute;
        #endregion

        /// <summary>
        /// Stores the shared UI base, marks the form as a shadow-image form and prepares a helper
        /// control with its own window handle.
        /// </summary>
        public RenderFrm(ZENVELORBase _uiBase)
        {
            InitializeComponent();

            uiBase = _uiBase;
            // The wheel handler is attached to the panel that holds the picture box, so zooming
            // follows the scrollable holder rather than the image control.
            panel_PictureBoxHolder.MouseWheel += RenderFrm_MouseWheel;

            formType = FormType.ShadowImage;
            syncCtrl = new Control();
            // CreateControl makes the helper control's handle now, during construction on the UI
            // thread.
            syncCtrl.CreateControl();
        }

        #region Events

        /// <summary>
        /// The same button starts and stops rendering; StartStopRender decides which from the
        /// current task state.
        /// </summary>
        private void btnStartStop_Click(object sender, EventArgs e)
        {

            // With no group selected, the click shows a message and returns before any layout or
            // render state changes.
            if (comboBox_RenderGroup.SelectedItem == null)
            {
                MessageBox.Show(this, "No group found. Please create Existing/Proposed group. Convert the model and Try again", "Render");
                return;
            }

            // The settings tabs are hidden and the image panel and zoom controls shown before
            // rendering, so progress updates land in a visible picture box.
            tabControl_settings.Visible = false;
            panel_PictureBoxHolder.Visible = true;
            groupBox_ImageZoom.Visible = true;


            // The combo box items must be GROUPS values for this cast to succeed.
            GROUPS group = (GROUPS)comboBox_RenderGroup.SelectedItem;

            StartStopRender(group);
        }

        /// <summary>
        /// Being async void, errors cannot reach the caller, so the catch block below reports them
        /// and restores the start button.
        /// </summary>
        protected virtual async void StartStopRender(object _renderingGroup)
        {
            try
            {
                // A pending task means a render is in progress, so this call cancels it instead of
                // starting another.
                if (task != null && (!task.IsCompleted || task.Status == TaskStatus.Running || task.Status == TaskStatus.WaitingToRun || task.Status == TaskStatus.WaitingForActivation))
                {
                    if (task.IsFaulted)
                    {
                        MessageBox.Show("Current task is in fault state. Please consider handling exceptions!");
                        ResetRenderButton(true);
                        return;
                    }

                    // For Radiance work, the model directory drive is unmapped only when Render
                    // did not find it already mapped and a renderer with an integrator exists. The
                    // Radiance programs are then ended with Helper.KillRadiancePrograms.
                    if (GetRaytracingMethod(ImageType) == RaytracingMethod.Radiance)
                    {
                        if (!Client.Render.isAlreadyMapped && renderer != null && renderer.integrator != null)
                            Helper.UnMapDrive(renderer.integrator.ModelInfo.BriroliaDir);

                        Helper.KillRadiancePrograms();
                    }

                    // Progress and status are reset before the token is cancelled; the method
                    // returns without starting anything.
                    UpdateProgressBar(0, 0);
                    UpdateRenderFormStatusBar("Cancelling Render...");
                    tokenSource.Cancel();
                    return;
                }

                // The old source is disposed and a new one created, so a cancel from the previous
                // run does not stop the new one. The token is shared statically through
                // Client.Render.
                tokenSource.Dispose();
                tokenSource = new CancellationTokenSource();
                Client.Render.CancellationToken = tokenSource.Token;

                // The image type choice is locked for the duration of the run, and the button text
                // becomes Stop so the next click cancels.
                groupBox_Imagetype.Enabled = false;
                btnStartStop.Text = "Stop";

                UpdateRenderFormStatusBar("");
                // The mode is read once and reused below, so the method choice, the renderer
                // instance and the render calls all use the same mode.
                ImageMode imageMode = ImageType;

                RaytracingMethod raytracingMethod = GetRaytracingMethod(imageMode);

                GROUPS renderingGroup = (GROUPS)_renderingGroup;

                // Radiance renders require prior conversion. CheckRadianceConversion is expected
                // to set the flag; if it is still false, the exception goes to the catch block,
                // which shows the message and resets the button. Once the flag is true, later
                // renders skip this check.
                if (!isConvertedToRadiance && raytracingMethod == RaytracingMethod.Radiance) {
                    CheckRadianceConversion(renderingGroup);

                    if (!isConvertedToRadiance)
                        throw new Exception(string.Format("Radiance conversion is required for {0} Render.\nPlease convert again by ticking Convert to Radiance option in the Calculation dialog > Convert tab.", imageMode));
                }

                // The renderer instance is chosen by image mode, so events are subscribed again
                // after every fetch. The previous instance is detached from this form first.
                SubscribeRenderEvents(false);
                // The previous renderer is detached from this form before it is replaced, so it no
                // longer holds a reference back to the form.
                if (renderer != null)
                    renderer.renderForm = null;

                // The instance depends on the image mode, which is why its events are subscribed
                // again after this call.
                renderer = Client.Render.GetInstance(imageMode, uiBase);

                SubscribeRenderEvents(true);

                // For BOTH, the existing group renders first. The continuation then switches to
                // the proposed group and uses Invoke to start its render on the UI thread.
                // ContinueWith without options runs whether the first render finished, failed or
                // was cancelled, and the Task returned through Invoke is not awaited.
                if (renderingGroup == GROUPS.BOTH)
                {
                    await RenderImage(raytracingMethod, imageMode, GROUPS.EXISTING, _translationP).ContinueWith(delegate (Task t)
                    {
                        renderingGroup = GROUPS.PROPOSED;
                        Invoke(new Func<RaytracingMethod, ImageMode, GROUPS, Point3D, Task>(RenderImage), new object[] { raytracingMethod, imageMode, renderingGroup, _translationP });
                    });
                }
                else
                    await RenderImage(raytracingMethod, imageMode, renderingGroup, _translationP);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message);
                ResetRenderButton(true);
            }
        }

        /// <summary>
        /// Always removes all four handlers first, so repeated calls never attach a handler twice.
        /// When subscribing, it re-adds them and points the renderer at this form; when
        /// unsubscribing, renderForm is left as it is. With no renderer it does nothing.
        /// </summary>
        private void SubscribeRenderEvents(bool subscribe)
        {
            if (renderer == null)
                return;

            renderer.Events.ReportProgress -= Events_ReportProgress;
            renderer.Events.JobDone -= Events_JobDone;
            renderer.Events.EntityUpdated -= Events_EntityUpdated;
            renderer.Events.Notify -= Events_Notify;

            if (subscribe)
            {
                renderer.Events.ReportProgress += Events_ReportProgress;
                renderer.Events.JobDone += Events_JobDone;
                renderer.Events.EntityUpdated += Events_EntityUpdated;
                renderer.Events.Notify += Events_Notify;

                renderer.renderForm = this;
            }
        }



        /// <summary>
        /// Joins the pieces with hyphens, leaving out a blank or whitespace prefix or suffix, while
        /// exOrPr is always included. For example, prefix "img", 16 iterations, "EX" and no suffix
        /// give "img-EX-sps16".
        /// </summary>
        private string GetImageNameFromParameters(string prefix, int iterations, string exOrPr, string suffix)
        {
            List<string> namePieces = new List<string>();

            if (!string.IsNullOrWhiteSpace(prefix))
                namePieces.Add(prefix);

            namePieces.Add(exOrPr);
            namePieces.Add(string.Format("sps{0}", iterations));
            
            if (!string.IsNullOrWhiteSpace(suffix))
                namePieces.Add(suffix);

            return string.Join("-", namePieces);
        }

        /// <summary>
        /// With no selected value in the method combo, returns AdaptiveDistribution and leaves the
        /// combo untouched. Otherwise it starts from the stored method and lets the image mode
        /// override it, testing the cases in order; as a side effect, it also changes the combo
        /// selection.
        /// </summary>
        private RaytracingMethod GetRaytracingMethod(ImageMode imageMode) {
            
            if (comboBox_RaytracingMethod.SelectedValue == null)
                return RaytracingMethod.AdaptiveDistribution;
            
            RaytracingMethod toReturn, current = lastChosenRaytracingMethod; 
            toReturn = current;

            // A mode carrying both MLUX flags takes this branch first and never reaches the exact
            // MLUXIMAGE test below, which gives Radiance only to plain MLUXIMAGE.
            if (imageMode.HasFlag(ImageMode.MLUXFALSECOLOR_24BIT) && imageMode.HasFlag(ImageMode.MLUXIMAGE))
                toReturn = RaytracingMethod.AdaptiveDistributionWIN;

            else if ((imageMode.HasFlag(ImageMode.Irradiance) || imageMode.HasFlag(ImageMode.IRRADIANCE_NON_DIRECT) || imageMode == ImageMode.Potential_Glare))
                toReturn = RaytracingMethod.Irradiance;


            else if (imageMode == ImageMode.SKYVECTOR || imageMode == ImageMode.MLUXIMAGE)
                toReturn = RaytracingMethod.Radiance;

            else if (imageMode == ImageMode.SKYCONTRIBUTION)
                toReturn = RaytracingMethod.AdaptiveDistribution;


            // The combo shows only Radiance or AdaptiveDistribution. Any non-Radiance result, such
            // as Irradiance, selects the first item whose text starts with "AdaptiveDistribution".
            // If FindString finds nothing, it returns -1 and the selection is cleared.
            comboBox_RaytracingMethod.SelectedIndex = comboBox_RaytracingMethod.FindString(toReturn == RaytracingMethod.Radiance ? RaytracingMethod.Radiance.ToString() : RaytracingMethod.AdaptiveDistribution.ToString()); // ignore attempts if user deliberately set anotherRaytracingMethod value.
            comboBox_RaytracingMethod.Refresh();

            // The value read at the start is written back, so the override returned here is not
            // remembered for the next call.
            lastChosenRaytracingMethod = current;

            return toReturn;
        }

        /// <summary>
        /// Exposure and tonemapper groups are hidden first, then each branch shows only what
        /// applies. Radiance enables the viewer option and the falsecolor and contour settings, and
        /// turns off interactive, progress, shading and sky text options. Other methods reverse
        /// these, show exposure and keep the tonemapper hidden.
        /// </summary>
        private void CustomizeControls(RaytracingMethod method, ImageMode imageMode)
        {
            groupBox_Exposure.Visible = false;
            groupBox_Tonemapper.Visible = false;

            if (method == RaytracingMethod.Radiance) 
            {
                chk_RadViewer.Enabled = true;
                chk_Interactive.Enabled = 
                chk_ShowProgress.Enabled = 
                    groupBox_Shading.Enabled = false;

                // After this line and the next, Radiance leaves false-ground removal disabled and
                // turns on bounces, rays per pixel and the sub-pixel label.
                lbl_subPixel.Visible = chk_RemoveFalseground.Enabled = false;
                num_bounces.Enabled = num_noRaypPx.Visible = lbl_subPixel.Visible = true;

                // The tonemapper is offered for every Radiance mode except MLUXIMAGE.
                groupBox_Tonemapper.Visible = imageMode != ImageMode.MLUXIMAGE;

                chk_skytext.Enabled =
                lbl_skyimage.Enabled =
                    button_skytext.Enabled = false;

                txt_falsecolorMax.Enabled = 
                textBox_NoOfContours.Enabled = true;

                radioButton_IrradContourBand.Enabled =
                radioButton_IrradContourGrad.Enabled =
                    radioButton_IrradContourLine.Enabled = true;
            }
            else
            {
                chk_RadViewer.Enabled = false;
                chk_Interactive.Enabled = chk_ShowProgress.Enabled = groupBox_Shading.Enabled = true;

                // Non-Radiance methods allow false-ground removal, bounces and rays per pixel, but
                // the falsecolor maximum and contour count stay disabled below.
                num_bounces.Enabled = chk_RemoveFalseground.Enabled = num_noRaypPx.Visible = lbl_subPixel.Visible = true;
                groupBox_Exposure.Visible = true;
                
                txt_falsecolorMax.Enabled = textBox_NoOfContours.Enabled = false;

                radioButton_IrradContourBand.Enabled =
                radioButton_IrradContourGrad.Enabled =
                    radioButton_IrradContourLine.Enabled = false;

                chk_skytext.Enabled =
                lbl_skyimage.Enabled =
                    button_skytext.Enabled = true;

            }
        }

        #endregion
    }
}
