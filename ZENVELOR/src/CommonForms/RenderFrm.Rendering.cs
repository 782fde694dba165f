/*
 * Gathers render settings from the form's controls into an ImageDetails object, then runs the
 * render on a background task and shows results as the renderer reports them. RenderImage first
 * loads model info and calls GetImageDetails, then loads the scene and initialises the renderer.
 * Depending on the form, it renders one view, one image per camera or walkthrough point, or a
 * series of glare images over a time range. GetImageDetails also sets the _lookAt field.
 * Events_ReportProgress and Events_JobDone run on the UI thread and pass images, status text and
 * progress back to the form.
 */
using BridaNex;
using DravoVan.Integrator;
using RadianceInterface = DravoVan.Integrator.RadianceInterface;
using ZENVELORHelper;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Cameras;
using DrasaVan.Notification;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using static BridaNex.Helper;

namespace ZENVELOR.CommonForms
{
    public partial class RenderFrm : BaseFrm
    {
        /// <summary>
        /// Builds the ImageDetails for one render from the control values. The image mode picks the
        /// name suffix, the sky type and the date. A malformed view position, view direction or
        /// shadow intensity text throws, and the caller reports it. A side effect is that the
        /// output folder is created.
        /// </summary>
        private ImageDetails GetImageDetails(RaytracingMethod method, ImageMode imageMode, GROUPS renderingGroup, string imageFolder, Point3D translationP)
        {
            // The rays-per-pixel control doubles as the iteration count, both in the image name
            // and in result.Iterations.
            int itr = (int)num_noRaypPx.Value;
            string grp = renderingGroup.ToString().ToLower().Substring(0, 2);//re/sw/se
            bool multipleImage = false;
            bool iterate = true;
            double exposure = 0;
            string imageName;
            double fieldOfView = UIHelper.Parse<double>(txt_viewAng.Text, 40);
            string folder = "image";
            string bestMethod = "";
            CameraType camType = (CameraType)cmb_CameraType.SelectedValue;

            // Date and time used for the sky or sun. EvalGlare mode replaces it with the glare
            // start date below.
            DateTime distrDate = new DateTime(dateTimePicker1.Value.Year, dateTimePicker1.Value.Month, dateTimePicker1.Value.Day, (int)num_Hr.Value, (int)num_Min.Value, 0);
            DateTime glareDate = new DateTime(dateTimePicker_DGP_StartDate.Value.Year, dateTimePicker_DGP_StartDate.Value.Month, dateTimePicker_DGP_StartDate.Value.Day, (int)numericUpDown_DGP_StartHour.Value, (int)numericUpDown_DGP_StartMinute.Value, 0);
          
            if (imageMode == ImageMode.GlarePosition)
            {
                folder = string.Empty;
                if (checkBox_DirectGlareFromSunImage.Checked)
                    bestMethod = "SunPathOnSky";
            }
            else if (imageMode == ImageMode.EvalGlare)
            {
                folder = "";
                // Glare images carry their date in the name, for example "21Jun_0900". The
                // multi-date glare loop in RenderImage later swaps this text for each step's time.
                bestMethod = string.Format("{0:ddMMM_HHmm}", glareDate);
                distrDate = glareDate;
            }
            else if (imageMode == ImageMode.DistributionCurve)
            {
                if (method == RaytracingMethod.Radiance)
                    bestMethod = "rad";

            }
            imageName = GetImageNameFromParameters(folder, itr, grp, bestMethod);
            // The trackbar value is in hundredths, so 150 gives an exposure of 1.5. A value of 0
            // is treated as 1 so that the image is not scaled to black.
            exposure = (trackBar_Exposure.Value / 100.0);
            if (exposure == 0)
                exposure = 1;
            // Unlike the other text fields, double.Parse has no fallback, so non-numeric text
            // throws here.
            double shadowIntensity = double.Parse(txt_ShadowIntensity.Text);
            ImageDetails result = new ImageDetails(imageFolder, imageName, ".png", imageMode, iterate, multipleImage, exposure, checkBox_DirectGlareFromSunImage.Checked, shadowIntensity, chk_combinedShadows.Checked);
            result.TranslationPoint = translationP;
            result.RenderingGroup = renderingGroup;

            result.Method = method;
            result.OpenRadViewer = chk_RadViewer.Checked;
            result.AddRadDegreeLines = checkBox_AddDegreeLinesRad.Checked;
            result.Iterations = itr;
            result.AddHeader = chk_AddHeader.Checked;
            result.LocalDatetime = distrDate;
            result.Skytype = (SkyType)comboBox_Sky.SelectedValue;
            // Later branches take priority in this order. EvalGlare always gets a uniform sky. A
            // single-cap-sky shadow image gets no sky. NoSun or WhiteSkyNoSun gets a uniform sky.
            // Any other mode keeps the combo-box choice.
            if (result.Imagemode == ImageMode.EvalGlare)
                result.Skytype = SkyType.UNIFORM;
            else if (result.Imagemode.HasFlag(ImageMode.SingleCapSky) && result.Imagemode.HasFlag(ImageMode.SHADOW))
                result.Skytype = SkyType.None;
            else if (result.Imagemode.HasFlag(ImageMode.NoSun) || result.Imagemode.HasFlag(ImageMode.WhiteSkyNoSun))
                result.Skytype = SkyType.UNIFORM;
            result.RemoveVirtualGround = chk_RemoveFalseground.Checked;
            result.ShadingMode = GetShadingMode();
            result.Cameratype = camType;
            result.Viewpoint = LightVector.Zero;
            // Position text must hold exactly three comma-separated parts, such as "0, 1.5, 10".
            // LightVector.Parse then reads them starting at idx.
            string[] strs = txt_Viewpos.Text.Split(',');
            if (strs.Length != 3)
                throw new Exception("view position must be in x, y, z format");
            int idx = 0;
            result.Viewpoint = LightVector.Parse(strs, ref idx);
            result.LookAt = LightVector.Zero;
            // idx is reset because Parse advances it past the three values it consumed.
            idx = 0;
            string[] strd = txt_Viewdir.Text.Split(',');
            if (strd.Length != 3)
                throw new Exception("view direction must be in x, y, z format");
            result.LookAt = LightVector.Parse(strd, ref idx);
            // _lookAt stores the look-at point shifted back by the translation point, so it sits
            // in the same frame as the translated model.
            _lookAt = result.LookAt;
            if (translationP != null)
                _lookAt = _lookAt - translationP.ToLightVector();
            result.FOV = fieldOfView;
            result.LensApertureRadius = 0;
            result.FocalLength = 0;
            result.PickCameraFromModelView = chk_PickCamFromModel.Checked;
            result.IsWalkthrough = chk_Walkthrough.Checked;
            
            if (result.PickCameraFromModelView)
            {
                result.SelectedCamera = null;
                Camera cam = cmb_cadCams.SelectedValue as Camera;
                // Index 0 of the CAD camera list does not count as a pick. The chosen camera is
                // matched by name against freshly loaded cameras sized to the form's _width and
                // _height.
                if (cam != null && cmb_cadCams.SelectedIndex > 0)
                {
                    var cameras = uiBase.EntityBll.GetAllCameras(_width, _height);
                    int matchIdx = cameras.FindIndex(c => c.Name == cam.Name);
                    if (matchIdx >= 0)
                    {
                        cam = cameras[matchIdx];
                        result.SelectedCamera = cam;
                        // The camera name is appended to the image name. RenderImage strips this
                        // suffix again when it renders several cameras or a walkthrough.
                        result.Name += "-" + cam.Name;
                    }
                }
            }
            result.Bounces = (int)num_bounces.Value;
            result.ShowProgress = chk_ShowProgress.Checked;
            // A maximum of -1 is the fallback when the text does not parse.
            result.FalsecolorMax = UIHelper.Parse(txt_falsecolorMax.Text, -1d);
            result.FalsecolorNoOfContours = UIHelper.Parse(textBox_NoOfContours.Text, 8);
            result.FalsecolorAutoScale = true;
            // Mode 0 means contour gradient, 1 means contour lines, and 2 covers any other radio
            // choice.
            result.FalsecolourMode = radioButton_IrradContourGrad.Checked ? 0 :
                radioButton_IrradContourLine.Checked ? 1 : 2;

            result.AmbientAccuracy = (double)this.num_IndirectAcc.Value;
            result.AmbientBounces = (int)this.num_IndirectBounces.Value;
            result.AmbientDivision = (int)this.num_IndirRays.Value;
            result.AmbientResolution = (int)this.num_IndirectRes.Value;
            result.AmbientSS = (int)this.num_IndirectSS.Value;
            result.HumanVisResponse = true;
            // The tone mapper name is lower-cased. It falls back to "linear" when nothing is
            // selected.
            result.Tonemapper = comboBox_Tonemapper.SelectedIndex >= 0 ? comboBox_Tonemapper.SelectedItem.ToString().ToLower() : "linear";
            result.DGPFactor = UIHelper.Parse<double>(txt_DGPFact.Text, 7.0);

            result.TextFormat.Initialize();
            result.TextFormat = result.TextFormat.SetFontSize(8);

            result.GlareMinutesInterval = (int)num_GlareHr.Value;
            result.GlareTALDETECWeights = chk_taldetecGlareWeights.Checked;
            result.DisplayGlareHours = chk_glarehours.Checked;
            result.GlareReportMode = comboBox_GlareReportMode.Text;
            result.GlareAge = UIHelper.Parse<float>(txt_glareAge.Text, 65f);
            result.GlareVeilingThreshold = UIHelper.Parse(textBox_VeilingThreshold.Text, 500);
            result.ShowVeilingByMinute = checkBox_ShowVeilingByMinute.Checked;
            result.GlareUseRecommendedSettings = checkBox_GlareUseRecommendedSettings.Checked;
            result.IncludeDirectGlareFromSun = checkBox_DirectGlareFromSunReport.Checked;
            result.IgnoreGlareOutSide30Degrees = checkBox_IgnoreGlareAngle.Checked;
            result.ShowDegreeLines = checkBox_ShowDegreeLines.Checked;
            result.ShowThreeDegreeLine = checkBox_ShowThreeDegreeLine.Checked;
            result.ShowDegreeTexts = checkBox_ShowDegreeTexts.Checked;
            result.DegreeInterval = UIHelper.Parse(textBox_DegreeInterval.Text, 10);
            result.DegreeTextLocation = comboBox_DegreeTextLocation.Text;
            result.GlareImageToShow = comboBox_ImageToShow.Text;
            result.ShowFiveDegreeVisorLine = checkBox_ShowVisorLine.Checked;
            result.DgpStartLocalDatetime = glareDate;
            var d = dateTimePicker_DGP_EndDate.Value;
            result.DgpEndLocalDatetime = new DateTime(d.Year, d.Month, d.Day, (int)numericUpDown_DGP_EndHour.Value, (int)numericUpDown_DGP_EndMinute.Value, 0);
            result.DgpMinuteStep = (int)numericUpDown_DGP_MinuteStep.Value;
            result.DgpRenderMultiple = checkBox_MultipleRenderDGP.Checked;

            result.DgpMinuteStep = (int)numericUpDown_DGP_MinuteStep.Value;
            result.DgpRenderMultiple = checkBox_MultipleRenderDGP.Checked;
            result.ShadowTestStartTime = new DateTime(datetime_SolarSt.Value.Year, datetime_SolarSt.Value.Month, datetime_SolarSt.Value.Day, (int)num_SolarStHrs.Value, (int)num_SolarStMins.Value, 0);
            result.ShadowTestEndTime = new DateTime(datetime_SolarEnd.Value.Year, datetime_SolarEnd.Value.Month, datetime_SolarEnd.Value.Day, (int)num_SolarEndHrs.Value, (int)num_SolarEndMins.Value, 0);
            result.ShadowTestStep = (int)num_ShadowStep.Value;
            result.ShadowDefaultDateOption = comboBox_ShadowDates.SelectedIndex;
            // Index 3 of the shadow-date combo box means all dates are run.
            result.RunAllDates = comboBox_ShadowDates.SelectedIndex == 3;
            result.UseFixedColorForProposed = checkBox_UseFixedColorForProposed.Checked;
            if (result.UseFixedColorForProposed)
            {
                result.ShadowProposedGroupColor = uiBase.GetButtonColor(button_ShadowProposedColor);
            }

            result.SkyTextureImagePath = chk_skytext.Checked ? uiInputs.SkyTextureImagePath : "";

            // The folder must exist before anything is rendered or written into it.
            Directory.CreateDirectory(result.Folder);

            // The local names are crossed. "height" carries the width and "width" carries the
            // height, and they are assigned back crosswise below. For a perspective camera with
            // _width 800 and _height 600, Width ends as 800 and Height as 600, before any header
            // change. An orthogonal camera uses _height for both, so 600 by 600.
            int height = _width;
            int width = _height;
            if (camType == CameraType.Orthogonal)
                height = _height;

            // The header setup may change both sizes through ref, so the final image size is read
            // only after this call.
            this.renderer.InitialiseHeaderImage(result, ref height, ref width);
            result.Width = height;
            result.Height = width;

            return result;
        }

        /// <summary>
        /// Renders one group with the given method and mode. Setup runs on the UI thread and the
        /// rendering runs in the awaited task. Cancellation resets the button only when the form
        /// still exists. Other errors are logged and shown in the status bar. The finally block
        /// resets the button in every case.
        /// </summary>
        private async System.Threading.Tasks.Task RenderImage(RaytracingMethod raytracingMethod, ImageMode imageMode, GROUPS renderingGroup, Point3D translationP)
        {
            try
            {
                SkyType skyTypeSelected = (SkyType)comboBox_Sky.SelectedValue;
                // The model info is loaded with the same forced sky that GetImageDetails applies,
                // so both agree for glare renders.
                if (imageMode == ImageMode.EvalGlare) //always use a uniform sky if glare is selected
                    skyTypeSelected = SkyType.UNIFORM;

                var modelInfo = renderer.LoadModelInfo(raytracingMethod, renderingGroup, skyTypeSelected);
                var imageDtls = GetImageDetails(raytracingMethod, imageMode, renderingGroup, modelInfo.ImageFolder, translationP);
                UpdateRenderFormStatusBar("Loading model...");
                // DoEvents lets the status text repaint before the blocking model load.
                Application.DoEvents();
                // The load reports whether the octree was rebuilt, and InitializeRender receives
                // that flag.
                var scene = renderer.LoadModel(imageDtls, modelInfo, renderingGroup, out bool octRecreated);

                renderer.InitializeRender(scene, imageDtls, modelInfo, translationP, octRecreated);
                // Stop/start stays disabled only for a single-iteration, non-Radiance,
                // non-walkthrough render. Every other combination allows it.
                btnStartStop.Enabled = !(raytracingMethod != RaytracingMethod.Radiance
                    && imageDtls.Iterations == 1 && !imageDtls.IsWalkthrough);

                if (raytracingMethod == RaytracingMethod.Radiance)
                {
                    // Radiance reads a shared token, so the client's render cancellation reaches
                    // the Radiance process.
                    DravoVan.Integrator.Radiance.CancellationToken = Client.Render.CancellationToken;
                }

                string groupNameToShow = Helper.FirstLetterToUpperCase(renderingGroup.ToString());
                UpdateRenderFormStatusBar($"Rendering {groupNameToShow}...");
                isRendering = true;

                // Passes 1 when progress images are wanted and -1 otherwise.
                int updateImgCount = imageDtls.ShowProgress ? 1 : -1;
                bool isWalkthrough = chk_Walkthrough.Checked;
                bool renderMultipleCameras = checkBox_RenderMultipleCameras.Checked;
                double stepSize = UIHelper.Parse<double>(txt_StepSize.Text, 1);
                int idx = 0;
                LightVector _viewdir = LightVector.Zero;
                // The view direction is parsed again here without a length check. GetImageDetails
                // has already thrown if the text did not have three parts.
                _viewdir = LightVector.Parse(txt_Viewdir.Text.Split(','), ref idx);

                // The test reads the _translationP field, while the subtraction uses the
                // translationP argument.
                if (_translationP != null)
                    _viewdir = _viewdir - translationP.ToLightVector();
                string imgName = imageDtls.Name;
                // Maps a view name to its camera position and look-at point. Selected cameras use
                // their own names as keys, and walkthrough points use "p1", "p2" and so on. A
                // repeated camera name overwrites the earlier entry.
                var viewPoints = new System.Collections.Generic.Dictionary<string, Tuple<LightVector, LightVector>>();
                if (isWalkthrough || renderMultipleCameras)
                {
                    if (imageDtls.SelectedCamera != null)
                        imgName = imgName.Replace("-" + imageDtls.SelectedCamera.Name, string.Empty);

                    // When both options are checked, multiple cameras win and the walkthrough path
                    // is ignored.
                    if (renderMultipleCameras)
                    {
                        if (selectedCameras.HasNoElement())
                            throw new Exception("No camera in the list.");
                        foreach (var cam in selectedCameras)
                        {
                            if (cam.IsSelected)
                                viewPoints[cam.Name] = Tuple.Create(cam.Position, cam.LookAt);
                        }
                        imageDtls.RenderAllCameras = true;
                    }
                    else if (isWalkthrough)
                    {
                        if (cameraPath == null)
                            throw new Exception("camera path is not selected.");
                        // Grid points are laid along the camera path at stepSize spacing. A result
                        // of zero points aborts the render.
                        if (cameraPath.CreatePrimeterValues3D(stepSize) == 0)
                            throw new ArithmeticException("No points is created along the path.");

                        // The loop stops one short of the last point. So with 5 grid points, views
                        // p1 to p4 are made, and the last point serves only as a look-at target.
                        // With a fixed look-at, every view keeps the direction typed in the form.
                        for (int i = 0; i < cameraPath.PerimeterGridPoints.Count - 1; i++)
                        {
                            LightVector viewpoint = cameraPath.PerimeterGridPoints[i].Point - translationP.ToLightVector();
                            if (!chk_FixedLookat.Checked)
                                _viewdir = cameraPath.PerimeterGridPoints[i + 1].Point - translationP.ToLightVector();

                            viewPoints[$"p{i + 1}"] = Tuple.Create(viewpoint, _viewdir);
                        }

                        imageDtls.IsWalkthrough = true;
                    }
                }

                task = System.Threading.Tasks.Task.Run(() =>
                {
                    if (isWalkthrough || renderMultipleCameras)
                    {
                        int indx = 0;
                        foreach (var vpair in viewPoints)
                        {
                            // A fresh film and a zeroed counter keep one view's accumulated
                            // samples out of the next image.
                            this.renderer.integrator.ImageFilm = new ImageFilm(imageDtls.Width, imageDtls.Height, 0);
                            this.renderer.integrator.IterationCounter = 0;

                            imageDtls.CurrentCamName = vpair.Key;
                            imageDtls.Name = imgName + "-" + vpair.Key;
                            LightVector viewpoint = imageDtls.Viewpoint = vpair.Value.Item1;
                            LightVector lookat = imageDtls.LookAt = vpair.Value.Item2;

                            UpdateRenderFormStatusBar($"Rendering {groupNameToShow}. Iteration: {vpair.Key}");
                            // The camera is rebuilt for each view. It keeps the scene camera's
                            // type, horizontal field of view and lens settings, and changes only
                            // the position and target.
                            scene.Camera = Camera.Create(scene.Camera.CameraType, null, viewpoint, lookat, imageDtls.Width, imageDtls.Height, scene.Camera.HorizontalFoV, scene.Camera.LensRadii, false);
                            if (imageDtls.Method == RaytracingMethod.Radiance)
                            {
                                double ratio = (double)scene.Camera.Height / scene.Camera.Width;
                                // The vertical field of view comes from the horizontal one and the
                                // aspect ratio: 2·atan(h/w · tan(hfov/2)). With 800×600 and hfov
                                // 40°, this gives tan 20° = 0.364, times 0.75 = 0.273, and atan of
                                // that is 15.3°, so the result is about 30.5°.
                                scene.Camera.VerticalFoV = 2 * (180.0 / Math.PI) * Math.Atan(ratio * Math.Tan((Math.PI / 180.0) * (scene.Camera.HorizontalFoV / 2.0)));
                                // The rpict options are built while Iterations holds the
                                // rays-per-pixel value. Both are then set to 1 before rendering.
                                this.renderer.integrator.PixelSamples = imageDtls.Iterations = (int)num_noRaypPx.Value;
                                Radiance mRadiance = (Radiance)this.renderer.integrator;
                                mRadiance.CommandsOptions[RadianceInterface.RpictCommand.Name] =
                                    this.renderer.GetRpictOptions(imageDtls, mRadiance.ModelInfo, scene, imageDtls.ImagePath);

                                if (imageDtls.Imagemode == ImageMode.EvalGlare)
                                {
                                    // The evalglare report path is relative to the Brirolia
                                    // directory, and the image path minus its extension with
                                    // ".txt" added names the report.
                                    string relativeFilePath = GetRelativePath(mRadiance.ModelInfo.BriroliaDir, imageDtls.ImagePathNoExtension);
                                    ((RadianceInterface.EvalglareCommand)mRadiance.CommandsOptions[RadianceInterface.EvalglareCommand.Name]).OutputReport = relativeFilePath + ".txt";
                                }

                                this.renderer.integrator.PixelSamples = imageDtls.Iterations = 1;
                            }
                            else if (imageDtls.Imagemode == ImageMode.GlarePosition)
                            {
                                this.renderer.InitializePotentialGlareResult(imageDtls);
                            }
                            // Output files get "-" plus the camera name when rendering several
                            // cameras, or "-" plus the view's index for a walkthrough.
                            string viewname = renderMultipleCameras ? $"-{imageDtls.CurrentCamName}" : $"-{indx}";
                            //Render the Image to hdr picture
                            this.renderer.RenderImage(imageDtls, updateImgCount, viewname);
                            indx++;
                        }
                    }
                    else if (imageDtls.Method == RaytracingMethod.Radiance
                        && imageDtls.Imagemode == ImageMode.EvalGlare
                        && this.checkBox_MultipleRenderDGP.Checked)
                    {
                        // The first pass reuses the scene already loaded on the UI thread. Later
                        // passes reload the model and re-initialise the render with the advanced
                        // date.
                        bool initial = true;
                        Directory.CreateDirectory(imageDtls.Folder);
                        Radiance mRadiance = (Radiance)this.renderer.integrator;
                        var evalcom = mRadiance.CommandsOptions[RadianceInterface.EvalglareCommand.Name];
                        // DGP results are collected in a static list on the evalglare command, so
                        // it is cleared before the run. After the run, its lines make up the
                        // combined CSV.
                        RadianceInterface.EvalglareCommand.ResetDgpResults();
                        string startDateTxt = string.Format("{0:ddMMM_HHmm}", imageDtls.LocalDatetime);
                        string endDateTxt = string.Format("{0:ddMMM_HHmm}", imageDtls.DgpEndLocalDatetime);

                        // The end time is inclusive. For example, 09:00 to 10:00 with a 30-minute
                        // step renders at 09:00, 09:30 and 10:00.
                        while (imageDtls.LocalDatetime <= imageDtls.DgpEndLocalDatetime)
                        {
                            UpdateRenderFormStatusBar($"Rendering {groupNameToShow}. DateTime: {imageDtls.LocalDatetime:MMM-dd HH:mm}");
                            if (!initial)
                            {
                                scene = renderer.LoadModel(imageDtls, modelInfo, renderingGroup, out octRecreated);
                                renderer.InitializeRender(scene, imageDtls, modelInfo, translationP, octRecreated);
                            }
                            imageDtls.CurrentCamName = imageDtls.SelectedCamera != null ? imageDtls.SelectedCamera.Name : "Current View";
                            double ratio = (double)scene.Camera.Height / scene.Camera.Width;
                            scene.Camera.VerticalFoV = 2 * (180.0 / Math.PI) * Math.Atan(ratio * Math.Tan((Math.PI / 180.0) * (scene.Camera.HorizontalFoV / 2.0)));
                            this.renderer.integrator.PixelSamples = imageDtls.Iterations = (int)num_noRaypPx.Value;
                            mRadiance.CommandsOptions[RadianceInterface.RpictCommand.Name] =
                                this.renderer.GetRpictOptions(imageDtls, mRadiance.ModelInfo, scene, imageDtls.ImagePath);
                            if (imageDtls.Imagemode == ImageMode.EvalGlare)
                            {
                                string relativeFilePath = GetRelativePath(mRadiance.ModelInfo.BriroliaDir, imageDtls.ImagePathNoExtension);
                                var evalCommand = mRadiance.CommandsOptions[RadianceInterface.EvalglareCommand.Name] as RadianceInterface.EvalglareCommand;
                                // The glare date is set on the command for each pass. The report
                                // file is named from the image path, made relative to the Brirolia
                                // directory.
                                evalCommand.GlareDate = imageDtls.LocalDatetime;
                                evalCommand.OutputReport = relativeFilePath + ".txt";
                            }

                            this.renderer.integrator.PixelSamples = imageDtls.Iterations = 1;
                            //Render the Image to hdr picture
                            this.renderer.RenderImage(imageDtls, updateImgCount);

                            string oldText = string.Format("{0:ddMMM_HHmm}", imageDtls.LocalDatetime);
                            imageDtls.LocalDatetime = imageDtls.LocalDatetime.AddMinutes(imageDtls.DgpMinuteStep);
                            string newImgText = string.Format("{0:ddMMM_HHmm}", imageDtls.LocalDatetime);
                            // The date text in the image name is advanced to match the new time.
                            // For example, "21Jun_0900" becomes "21Jun_0930" after a 30-minute
                            // step.
                            imageDtls.Name = imageDtls.Name.Replace(oldText, newImgText);
                            initial = false;
                        }
                        //save combined results.csv
                        try
                        {
                            // The name has the form CombinedResults_<start>_<end>_<camera>.csv.
                            string dstFile = "CombinedResults_" + startDateTxt + "_" + endDateTxt + "_" + imageDtls.CurrentCamName + ".csv";
                            File.WriteAllLines(Path.Combine(imageDtls.Folder, dstFile), RadianceInterface.EvalglareCommand.DgpResults);
                        }
                        catch (Exception ex)
                        {
                            // A failed CSV write is logged and shown, but the render itself still
                            // counts as finished.
                            Logger.Log(ex);
                            UpdateRenderFormStatusBar("Could not save combined results: " + ex.Message);
                        }
                    }
                    else
                    {
                        // With a single view, the status shows the chosen CAD camera's name, or
                        // "Current View" when there is none.
                        imageDtls.CurrentCamName = imageDtls.SelectedCamera != null ? imageDtls.SelectedCamera.Name : "Current View";
                        this.renderer.RenderImage(imageDtls, updateImgCount);
                    }
                });
                await task;
            }
            catch (OperationCanceledException) { if (!this.IsDisposed) ResetRenderButton(true); }
            catch (Exception ex)
            {
                Logger.Log(ex);
                UpdateStatusBarLabel(ex.Message);
            }
            finally
            {
                ResetRenderButton();
            }
        }



        /// <summary>
        /// Handles the renderer's completion event. It re-enters itself on the UI thread when
        /// needed. It expects Data to be an object array with the final bitmap first and the run
        /// time in seconds second. Any exception is shown in a message box.
        /// </summary>
        private void Events_JobDone(object sender, JobArgs args)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action<object, JobArgs>(Events_JobDone), new object[] { sender, args });
                }
                else
                {
                    var result = (object[])args.Data;
                    if (result != null)
                    {
                        SetImage(result[0] as Bitmap);
                        double runTime = (double)result[1];
                        // F0 rounds the time to whole seconds, so 12.6 shows as "13s".
                        UpdateRenderFormStatusBar($"Total time: {runTime:F0}s");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Handles progress reports on the UI thread. Data holds the image mode, the run time and a
        /// bitmap, in that order. The bitmap is shown, and the message appears only when a bitmap
        /// came with it. The progress bar updates even when no data was sent.
        /// </summary>
        private void Events_ReportProgress(object sender, ReportArgs args)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action<object, ReportArgs>(Events_ReportProgress), new object[] { sender, args });
                }
                else
                {
                    var result = (object[])args.Data;
                    if (result != null)
                    {
                        ImageMode _imageMode = (ImageMode)result[0];
                        double runTime = (double)result[1];
                        Bitmap hdrimg = result[2] as Bitmap;
                        SetImage(result[2] as Bitmap);
                        if (hdrimg != null)
                        {
                            UpdateRenderFormStatusBar(args.Message);
                        }
                    }
                    UpdateProgressBar(args.CurrentJob, args.TotalJobs);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
