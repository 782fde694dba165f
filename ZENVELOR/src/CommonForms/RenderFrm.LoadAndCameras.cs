/*
 * Sets up and drives the render dialog: loading its options, choosing cameras, opening output
 * folders, loading saved images and fitting the picture box and form to a chosen resolution. The
 * Load handler builds the dialog in a fixed order. It checks initialization and rendering groups,
 * loads cameras, creates the renderer and fills the combo boxes. It then trims tabs and options to
 * the supported render functions, restores saved UI data and replays several change handlers so
 * the controls match the stored project settings. The resize handler and the resize button share
 * _width, _height and frmToPicbox, and each keeps the other in step.
 */
using MathNet.Numerics.LinearAlgebra;
using ElteDor;
using BridaNex;
using DravoVan.Integrator.RadianceInterface;
using ZENVELOR.Client;
using ZENVELORHelper;
using DrasaVan;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Cameras;
using DrasaVan.Notification;
using SerializationHelper;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using static BridaNex.Helper;
using ZENVELOR.UIBase;

namespace ZENVELOR.CommonForms
{
    public partial class RenderFrm : BaseFrm
    {
        #region Event Handling

        private void RenderFrm_Load(object sender, EventArgs e)
        {
            try
            {
                // A failed initialization leaves the form open but skips all setup below.
                if (!Initialize())
                    return;

                uiBase.PopulateRenderingGroups(comboBox_RenderGroup, Settings.Instance.ConfigSection.Raytracing.RenderingGroup);

                // Rendering needs at least one group. With none, initError is set before closing
                // so other code can tell the form never finished loading.
                if (comboBox_RenderGroup.Items.Count == 0)
                {
                    MessageBox.Show(this, $"No group found.\nPlease create Existing/Proposed group. Convert the model and Try again", "Render");
                    initError = true;
                    Close();
                    return;
                }

                // Cameras are loaded before the renderer exists. LoadAllCameras reads _width and
                // _height as they stand at this point, which is before LoadUIData runs.
                LoadAllCameras();

                renderer = Render.GetInstance(ImageType, uiBase);
                SubscribeRenderEvents(true);
                tabControl_settings.Visible = false;
                pictureBox.Visible = true;

                var tsmi_OpenImageFolder = ZENVELORHelper.UIHelper.CreateToolStripMenuItem(OpenImageFolder_Handler, "&Image Folder");
                tsmItem_FoldersMain.DropDownItems.Add(tsmi_OpenImageFolder);

                var tsmi_OpenGlareFolder = ZENVELORHelper.UIHelper.CreateToolStripMenuItem(OpenGlareFolder_Handler, "&Glare Folder");
                tsmItem_FoldersMain.DropDownItems.Add(tsmi_OpenGlareFolder);

                var tsmi_OpenShadowFolder = ZENVELORHelper.UIHelper.CreateToolStripMenuItem(OpenShadowFolder_Handler, "&Transient Shadow Folder");
                tsmItem_FoldersMain.DropDownItems.Add(tsmi_OpenShadowFolder);


                #region Enums in Combo-Boxes
                // Set Camera type enum            
                UIHelper.AddBindingSourceToComboBoxForEnum<CameraType>(new List<CameraType> { CameraType.Orthogonal, CameraType.Perspective },
                    cmb_CameraType, "Value", "Key");

                UIHelper.AddBindingSourceToComboBoxForEnum<SkyType>(new List<SkyType>
                    {
                        SkyType.CustomSkyImage,
                        SkyType.Climate,
                        SkyType.Solar,
                        SkyType.IntelligentClimate,
                    }, comboBox_Sky, "Value", "Key");

                // The keys are the enum values and the text is their names. A method listed twice
                // would make Add throw, and the outer catch would report it.
                var items = new Dictionary<RaytracingMethod, string>();
                var rendringMethods = uiBase.GetRenderingMethods();
                foreach (RaytracingMethod item in rendringMethods)
                {
                    items.Add(item, item.ToString());
                }

                UIHelper.AddBindingSourceToListControl(comboBox_RaytracingMethod, new BindingSource(items, null), "Value", "Key");

                #endregion

                // Index 0 controls the camera position picker and index 1 the camera direction
                // picker.
                bool[] ShowCams = uiBase.GetCameraSettingsVisibility();
                button_CameraPos.Visible = ShowCams[0];
                button_CameraDir.Visible = ShowCams[1];

                if (ShowCams[0])
                    button_CameraPos.BackgroundImage = Properties.Resources.SelectObj;
                if (ShowCams[1])
                    button_CameraDir.BackgroundImage = Properties.Resources.SelectObj;

                List<RenderFunc> funcs = uiBase.SupportedRenderFunctions;

                //startup settings
                radioButton_Image.Visible = funcs.Contains(RenderFunc.Image) ? true : false;
                // The full shadow option is shown for either shadow function. The shadow tab,
                // however, is kept only when FullShadow itself is supported.
                radioButton_FullShadow.Visible = funcs.Contains(RenderFunc.FullShadow) || funcs.Contains(RenderFunc.NewShadowOnly) ? true : false;
                radioButton_PotenialGlare.Visible = funcs.Contains(RenderFunc.PotenialGlare) ? true : false;
                radioButton_GlareDGP.Visible = funcs.Contains(RenderFunc.GlareDGP) ? true : false;
                radioButton_Irradiance.Visible = funcs.Contains(RenderFunc.Irradiance) ? true : false;

                if (!funcs.Contains(RenderFunc.SkyModel))
                    tabControl_settings.TabPages.Remove(tabGeneral);

                if (!funcs.Contains(RenderFunc.FullShadow))
                    tabControl_settings.TabPages.Remove(tabShadow);

                if (!funcs.Contains(RenderFunc.PotenialGlare))
                    tabControl_settings.TabPages.Remove(tabPotentialGlare);

                if (!funcs.Contains(RenderFunc.GlareDGP))
                    tabControl_settings.TabPages.Remove(tabGlareDGP);

                if (!funcs.Contains(RenderFunc.Irradiance))
                    tabControl_settings.TabPages.Remove(tabFalsecolor);

                // The Rad tab depends on the available raytracing methods, not on the render
                // functions.
                if (!rendringMethods.Contains(RaytracingMethod.Rad))
                    tabControl_settings.TabPages.Remove(tabRad);

                if (!funcs.Contains(RenderFunc.AmbientOcclusion))
                    radioButton_AmbientOccl.Enabled = false;

                if (funcs.Contains(RenderFunc.HDR_Loader))
                {
                    tsmItem_LoadHdr = UIHelper.CreateToolStripMenuItem(tsmItem_LoadHdr_Click, "&Load hdr image");
                    tsmItem_ToolsMain.DropDownItems.Add(new ToolStripSeparator());
                    tsmItem_ToolsMain.DropDownItems.Add(tsmItem_LoadHdr);
                }

                #region Select initial value for image type

                // The first supported function picks the starting image type, so funcs must hold
                // at least one entry.
                RenderFuncToButton(funcs[0]).Checked = true;

                #endregion

                LoadUIData();

                //set resolution according to image box => LoadUiData() changes width & height to incompatible SELLARIO Resolutions
                if (this._width == 0 || this._height == 0)
                {
                    this._width = pictureBox.Width;
                    this._height = pictureBox.Height;
                }
                // Stores how much larger the form is than the picture panel. For example, a
                // 1200x800 form around a 900x600 panel gives (300, 200). button_Resize_Click uses
                // this to size the form from a requested image size.
                this.frmToPicbox = new Point(this.Width - panel_PictureBoxHolder.Width, this.Height - panel_PictureBoxHolder.Height);

                #region Set Lat and Long settings
                // The location text is split on '#'. Part 0 is the place name and parts 1 to 3
                // form the latitude/longitude line. Fewer than four parts throws, and the outer
                // catch shows the error.
                string[] weatherListInfo = ProjectDetails.Instance.WeatherInfo.LocationInfo.ToString().Split('#');
                lbl_locName.Text = $"{weatherListInfo[0]}";
                lblLatLong.Text = $"{weatherListInfo[1]} {weatherListInfo[2]} {weatherListInfo[3]}";
                #endregion

                #region Configure Settings using ImageMode
                //Init step 2
                ImageMode imagetype = ImageType;
                RaytracingMethod raytracingMethod = GetRaytracingMethod(imagetype);
                CustomizeControls(raytracingMethod, imagetype);

                //Init Step 3
                ArrangeImagetypesButtons(raytracingMethod);

                // The change handlers are called directly with null arguments to apply the current
                // selections once. A null sender makes radioButton_ImageType_CheckedChanged skip
                // the recommended glare settings step.
                ignoreSkyChange = false;
                comboBox_Sky_SelectedIndexChanged(null, null);

                radioButton_ImageType_CheckedChanged(null, null);

                checkBox_RenderMultipleCameras.Checked = ProjectDetails.Instance.RenderAllCameras;
                txt_Viewpos.Text = ProjectDetails.Instance.RenderViewpoint.ToString(2, ',');
                txt_Viewdir.Text = ProjectDetails.Instance.RenderLookat.ToString(2, ',');
                // With recommended glare settings in force, the saved resolution, view angle and
                // camera type are not applied. The glare settings keep their own values instead.
                if (!GlareRecommendedSettingsUsed)
                {
                    // A null sender means the picture size is not recomputed from the panel. Only
                    // the camera settings panel height is adjusted.
                    RenderFrm_Resize(null, null);

                    txt_Res.Text = $"{_width}, {_height}";
                    txt_viewAng.Text = ProjectDetails.Instance.RenderViewAngle.ToString();

                    cmb_CameraType.SelectedValue = ProjectDetails.Instance.RenderCameraType;
                }

                chk_PickCamFromModel.Checked = ProjectDetails.Instance.RenderOverrideCurrentView;
                chk_PickCamFromModel_CheckedChanged(null, null);
                // The camera list handler is attached only after the initial selection and
                // checkbox state are set, so setup does not trigger it.
                cmb_cadCams.SelectedIndexChanged += new EventHandler(cmb_Camera_SelectedIndexChanged);

                var group = (GROUPS)comboBox_RenderGroup.SelectedItem;

                CheckRadianceConversion(group);

                #endregion
            }
            catch (Exception ex) { MessageBox.Show(this, ex.Message, "Render"); }
        }

        /// <summary>
        /// Render jobs can report from other threads. Invoke re-enters this method on the UI thread
        /// and waits for it before the status bar is touched.
        /// </summary>
        private void Events_Notify(object sender, JobArgs args)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<object, JobArgs>(Events_Notify), sender, args);
                return;
            }
            UpdateRenderFormStatusBar(args.Message);
        }

        /// <summary>
        /// Only "camera" updates are handled. Their data is an object array holding the camera
        /// position at 0 and the look-at point at 1.
        /// </summary>
        private void Events_EntityUpdated(object sender, EntityArgs args)
        {
            if (args.Type == "camera")
            {
                var data = (object[])args.Data;
                txt_Viewpos.Text = ((LightVector)data[0]).ToString(2, ',');
                txt_Viewdir.Text = ((LightVector)data[1]).ToString(2, ',');
            }
        }

        public override void ProjectSettingsChange_Notified(object sender, string message)
        {
            // The groups are rebuilt with the current selection parsed as a GROUPS value, so the
            // chosen group stays selected where it still exists.
            uiBase.PopulateRenderingGroups(comboBox_RenderGroup, comboBox_RenderGroup.SelectedItem.ParseEnum<GROUPS>());
            base.ProjectSettingsChange_Notified(null, null);
        }

        #endregion

        private void OpenImageFolder_Handler(object sender, EventArgs args)
        {
            // CreateDirectory leaves an existing folder as it is, so the folder can be opened
            // whether or not it existed before.
            if (!File.Exists(uiBase.WindowBll.DocumentImageFolder))
                Directory.CreateDirectory(uiBase.WindowBll.DocumentImageFolder);

            uiBase.WindowBll.DocumentImageFolder.StartProcess();
        }

        private void OpenGlareFolder_Handler(object sender, EventArgs args)
        {
            // Glare output sits in a "GlareTest" folder beside the image folder, one level up.
            var filepath = Path.Combine(Directory.GetParent(uiBase.WindowBll.DocumentImageFolder).FullName, "GlareTest");
            if (!File.Exists(filepath))
                Directory.CreateDirectory(filepath);
            filepath.StartProcess();
        }

        private void OpenShadowFolder_Handler(object sender, EventArgs args)
        {
            // Transient shadow output sits in a "ShadowTest" folder inside the image folder.
            var filepath = Path.Combine(uiBase.WindowBll.DocumentImageFolder, "ShadowTest");
            if (!File.Exists(filepath))
                Directory.CreateDirectory(filepath);
            filepath.StartProcess();
        }

        /// <summary>
        /// Writes one text line per hour across a single calendar year: local time, solar time,
        /// solar angles and sun position for the project location. The file is named after the
        /// longitude and placed in the document folder.
        /// </summary>
        private void CreateSunDetails()
        {
            string longi = ProjectDetails.Instance.WeatherInfo.LocationInfo.Longitude.ToString();
            string matrixPathDash = Path.Combine(uiBase.EntityBll.DocumentFolderPath, $"SunDetails_{longi}.csv");

            DateTime startDate = new DateTime(2026, 01, 01, 01, 00, 00);
            StringBuilder builder = new StringBuilder();

            while (startDate.Year < 2027)
            {
                // A new SunLocation is created for every hour, so no solar state carries over from
                // one step to the next.
                var skyBll = SunLocation.Create(ProjectDetails.Instance.WeatherInfo.LocationInfo);
                skyBll.CalcSolarPositionAndIrradianceSGHAT(ProjectDetails.Instance.WeatherInfo.LocationInfo.Longitude,
                                                           ProjectDetails.Instance.WeatherInfo.LocationInfo.Latitude,
                                                           ProjectDetails.Instance.WeatherInfo.LocationInfo.Timezone, startDate, SkyType.Solar);

                builder.AppendLine($"{startDate:g} {skyBll.SolarTime:g} {skyBll.SolarAltitude} {skyBll.SolarAltitude} {skyBll.SolarPosition} ");
                startDate = startDate.AddHours(1);
            }

            File.WriteAllText(matrixPathDash, builder.ToString());
        }

        /// <summary>
        /// Binds the model's cameras to the camera list, marks which ones multi-camera rendering
        /// uses and reselects the last rendered camera by name.
        /// </summary>
        protected virtual void LoadAllCameras()
        {
            _translationP = uiBase.GetTranslationPoint();

            var cameras = uiBase.EntityBll.GetAllCameras(_width, _height);

            cmb_cadCams.DataSource = cameras;
            cmb_cadCams.DisplayMember = nameof(Camera.Name);
            cmb_cadCams.SelectedIndex = 0;

            if (cameras.HasElement())
            {
                foreach (var camera in cameras)
                {
                    // Every camera is marked selected except "Current View" when other cameras
                    // exist. For example, three cameras including Current View gives "2 Cameras
                    // Selected", while a list holding only Current View selects that one.
                    if ((camera.Name == "Current View" && cameras.Count > 1) == false)
                        camera.IsSelected = true;
                }
                selectedCameras = cameras;
                this.toolTip1.SetToolTip(this.checkBox_RenderMultipleCameras, $"{selectedCameras.Count(c => c.IsSelected)} Cameras Selected");

                string renderCurrentCameraName = ProjectDetails.Instance.RenderCurrentCameraName;

                if (!string.IsNullOrWhiteSpace(renderCurrentCameraName))
                {
                    int index = cameras.FindIndex(c => c.Name == renderCurrentCameraName);
                    // FindIndex returns -1 for a name that no longer exists, which falls back to
                    // the first camera.
                    cmb_cadCams.SelectedIndex = index < 0 || index >= cmb_cadCams.Items.Count ? 0 : index;
                }
            }
        }

        private void tsmItem_LoadHdr_Click(object sender, EventArgs e)
        {

            try
            {
                //remove the handlers so that the pictureBox isnt disposed
                panel_PictureBoxHolder.MouseWheel -= new MouseEventHandler(RenderFrm_MouseWheel);
                pictureBox.MouseUp -= new MouseEventHandler(pictureBox_MouseUp);
                pictureBox.MouseMove -= new MouseEventHandler(pictureBox_MouseMove);

                // Loads a saved image into the picture box. SELLARIO .hdrm files are deserialized
                // and re-saved as PNG, and Radiance .pic/.hdr files are converted to PNG.
                openFileDialog1.CheckFileExists = true;
                openFileDialog1.CheckPathExists = true;
                openFileDialog1.DefaultExt = "Radiance pic|*.pic|Radiance HDR|*.hdr|SELLARIO HDR|*.hdrm";
                openFileDialog1.Filter = "Radiance pic|*.pic|Radiance HDR|*.hdr|SELLARIO HDR|*.hdrm";
                openFileDialog1.InitialDirectory = uiBase.WindowBll.DocumentJobFolder + "\\Images";
                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    // Interactive mode is switched off first so a live render does not replace the
                    // loaded image.
                    chk_Interactive.Checked = false;
                    ImageFilm film = null;

                    var fileDir = Path.GetDirectoryName(openFileDialog1.FileName);
                    var filename = Path.GetFileNameWithoutExtension(openFileDialog1.FileName);

                    double glareVal = -1;
                    int iterations = 0;

                    ImageMode imageMode = 0;
                    // The extension is compared exactly, so only a lowercase ".hdrm" takes the
                    // deserialization path and every other extension goes to the Radiance
                    // conversion.
                    if (Path.GetExtension(openFileDialog1.FileName) == ".hdrm")
                    {
                        film = ProtoBufHelper.DeSerialize<ImageFilm>(openFileDialog1.FileName);

                        if (film == null)
                        {
                            MessageBox.Show("The serialized image film is not valid.");
                            // This return still passes through the finally block, so the mouse
                            // handlers are reattached.
                            return;
                        }
                        imageMode = film.ImageMode;
                        // The pixels are rebuilt from their serialized form before the film is
                        // saved. The film's stored iterations and MaxLux also carry over into the
                        // PNG save.
                        film.SerializablePixelsToPixels();
                        iterations = film.Iterations;
                        glareVal = film.MaxLux;

                        var details = new ImageDetails(fileDir, filename, ".png", imageMode, false, false, 1, false, 1, false);

                        double maxVal = double.Parse(this.txt_falsecolorMax.Text);
                        maxVal = maxVal <= 0 ? 100 : maxVal;
                        details.SetFalsecolorFactors(-1, glareVal);

                        details.Savehdr = false;
                        details.Iterations = iterations;
                        details.Method = RaytracingMethod.CPU;
                        renderer.SaveImage(film, details);
                        SetImage(Image.FromFile(details.ImagePath));
                    }
                    else
                    {
                        string input = $"{Path.Combine(fileDir, filename)}.png";
                        // The Radiance file is written to a PNG of the same name in the same
                        // folder. wxfalsecolor is then launched on the original file from the
                        // global settings folder.
                        RadianceCommand convertToPng = new RabmpCommand(openFileDialog1.FileName, input, "human");
                        convertToPng.Run(fileDir);
                        Helper.RunCommands($"wxfalsecolor \"{openFileDialog1.FileName}\"", Helper.GetConfigGlobalSettingsFolder(), false, false, null, true);

                        SetImage(Image.FromFile(input));
                    }
                }
            }
            catch (Exception ex) { throw ex; }
            finally
            {
                //restore handler
                panel_PictureBoxHolder.MouseWheel += new MouseEventHandler(RenderFrm_MouseWheel);
                // The handlers are detached in the try block and restored here, so each handler
                // stays subscribed once whether loading succeeds, returns early or throws.
                pictureBox.MouseUp += new MouseEventHandler(pictureBox_MouseUp);
                pictureBox.MouseMove += new MouseEventHandler(pictureBox_MouseMove);
            }
        }

        private void button_CameraPos_Click(object sender, EventArgs e)
        {
            // Focus moves to the main model window so the user can pick the point there. A null
            // result means no valid point was picked, and the text field is left unchanged.
            Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);

            var p = uiBase.EntityBll.GetPointFromCommand("\nPick Camera position point");
            if (p != null)
            {
                txt_Viewpos.Text = p.ToLightVector().ToString(2, ',');
                uiBase.EntityBll.DisplayMessage($"Point Selected\n");
            }
            else uiBase.EntityBll.DisplayMessage($"Please select a valid point\n");
        }

        private void button_CameraDir_Click(object sender, EventArgs e)
        {
            Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
            // Works like the position picker but fills the look-at direction field.
            var p = uiBase.EntityBll.GetPointFromCommand("\nPick Camera direction point");
            if (p != null)
            {
                txt_Viewdir.Text = p.ToLightVector().ToString(2, ',');
                uiBase.EntityBll.DisplayMessage($"Point Selected\n");
            }
            else uiBase.EntityBll.DisplayMessage($"Please select a valid point\n");
        }

        private void radioButton_ImageType_CheckedChanged(object sender, EventArgs e)
        {
            // This handler fires for the radio button being unchecked as well as the one being
            // checked. Only the newly checked button applies the recommended glare settings.
            var rdBtn = (sender as RadioButton);

            if (rdBtn != null && rdBtn.Checked)
                SetGlareUseRecommendedSettings(sender, e);

            CustomizeControls(GetRaytracingMethod(ImageType), ImageType);
            chk_skytext_CheckedChanged(null, null);

            // All option groups are hidden and the raytracing method list is disabled first. Each
            // branch below then shows only what its image type needs.
            groupBox_DgpMainOptions.Visible = false;
            groupBox_ImageMainOptions.Visible = false;
            groupBox_ShadowMainOptions.Visible = false;
            groupBox_PotentialGlareMainOptions.Visible = false;
            comboBox_RaytracingMethod.Enabled = false;

            // Shadow modes are tested as flags, so a combined value that includes any shadow flag
            // takes this branch ahead of the exact comparisons below.
            if (ImageType.HasFlag(ImageMode.FullShadow) || ImageType.HasFlag(ImageMode.NewShadowOnly) || ImageType.HasFlag(ImageMode.ShadowOnlyMap))
            {
                groupBox_ShadowMainOptions.Visible = true;
                tabControl_settings.SelectedTab = tabShadow;
            }
            else if (ImageType == ImageMode.Potential_Glare)
            {
                groupBox_PotentialGlareMainOptions.Visible = true;
                tabControl_settings.SelectedTab = tabPotentialGlare;
            }
            else if (ImageType == ImageMode.DGP)
            {
                tabControl_settings.SelectedTab = tabGlareDGP;
                groupBox_DgpMainOptions.Visible = true;
            }
            else if (ImageType == ImageMode.Irradiance)
            {
                // Irradiance shows no main option group, only the falsecolor tab.
                tabControl_settings.SelectedTab = tabFalsecolor;
            }
            else
            {
                // Plain image rendering is the only case that lets the user change the raytracing
                // method.
                groupBox_ImageMainOptions.Visible = true;
                comboBox_RaytracingMethod.Enabled = true;
                tabControl_settings.SelectedTab = tabGeneral;
            }
        }

        private void chk_PickCamFromModel_CheckedChanged(object sender, EventArgs e)
        {
            PickCameraFromModel();
        }

        protected virtual void PickCameraFromModel()
        {
            // Model cameras and typed position/direction are mutually exclusive. Picking from the
            // model disables the manual fields, and the other way round.
            cmb_cadCams.Enabled = chk_PickCamFromModel.Checked;
            txt_Viewpos.Enabled = txt_Viewdir.Enabled = !chk_PickCamFromModel.Checked;
        }

        private void RenderFrm_Resize(object sender, EventArgs e)
        {
            // Panels of 30 pixels or less in either direction are ignored. Recommended glare
            // settings also fix the resolution, so resizing leaves it alone.
            if (panel_PictureBoxHolder.Width > 30 && panel_PictureBoxHolder.Height > 30)
            {
                if (GlareRecommendedSettingsUsed)
                    return;
                if (checkBox_SetResolutionToDialogSize.Checked)
                {
                    if (sender != null)
                    {
                        // A real resize event sets the render resolution to the panel size minus a
                        // 30-pixel margin. For example, an 830x630 panel gives 800x600.
                        pictureBox.Width = this._width = panel_PictureBoxHolder.Width - 30;
                        pictureBox.Height = this._height = panel_PictureBoxHolder.Height - 30;
                        txt_Res.Text = $"{_width}, {_height}";
                    }

                    // Heights up to 423 shrink the camera settings panel to 50 pixels less than
                    // the image height, so 400 gives 350. Taller images restore at least 374.
                    if (_height <= 423)
                    {
                        panel_CameraSettings.Height = _height - 50;
                    }
                    else if (panel_CameraSettings.Height < 374)
                    {
                        panel_CameraSettings.Height = 374;
                    }
                }
            }
        }

        private void button_Resize_Click(object sender, EventArgs e)
        {
            if (GlareRecommendedSettingsUsed)
                return;
            // A call from code, with a null sender, applies the typed resolution only when the
            // resolution follows the dialog size.
            if (!checkBox_SetResolutionToDialogSize.Checked && sender == null)
                return;

            var UserInput_Res = txt_Res.Text;
            if (string.IsNullOrWhiteSpace(UserInput_Res))
                return;

            string[] Res = UserInput_Res.Split(',');
            if (Res.Length != 2)
                return;

            // Both are parsed before either is kept, so bad text leaves the resolution as it was.
            if (!int.TryParse(Res[0], out int width))
                return;
            if (!int.TryParse(Res[1], out int height))
                return;
            _width = width;
            _height = height;
            // The new form size is the requested image size plus the form-to-panel difference and
            // a 30-pixel margin. For example, 800x600 with frmToPicbox (300, 200) gives 1130x830.
            double newFrmWidth = _width + frmToPicbox.X + 30, newFrmHeight = _height + frmToPicbox.Y + 30;

            int MW = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;
            int MH = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;

            // Resize is detached while the form is sized here. Otherwise RenderFrm_Resize would
            // recompute _width and _height from the panel and overwrite the typed resolution.
            this.Resize -= new EventHandler(RenderFrm_Resize);

            // A maximized form keeps its size and only the picture box changes. Otherwise each
            // side is capped at the working area minus 30 pixels, and a minimized form is restored
            // and centered.
            if (this.WindowState != FormWindowState.Maximized)
            {
                this.Width = (int)newFrmWidth;
                this.Height = (int)newFrmHeight;

                if (newFrmWidth >= MW)
                    this.Width = MW - 30;

                if (newFrmHeight >= MH)
                    this.Height = MH - 30;

                if (this.WindowState != FormWindowState.Normal)
                {
                    this.WindowState = FormWindowState.Normal;
                    this.CenterToScreen();
                }
            }

            pictureBox.Width = _width;
            pictureBox.Height = _height;

            //reset the event
            this.Resize += new EventHandler(RenderFrm_Resize);
        }

        private void btnFocalpoint_Click(object sender, EventArgs e)
        {
        }
    }
}
