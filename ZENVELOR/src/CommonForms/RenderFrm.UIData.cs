/*
 * Saves and restores the render dialog's settings, and keeps its controls consistent with each
 * other. SaveUIData reads the controls into a fresh ImageDetails, serializes it to Render.UIN
 * under the temp folder, and separately serializes the walkthrough path Face into the document
 * settings folder. LoadUIData reverses this: it fills defaults for zero or blank fields and then
 * pushes the values back into the controls. SaveUIData writes to the defaultInputsFilepath that
 * LoadUIData sets, so a load has to happen first. The ImageType property maps the image-type radio
 * buttons and shadow check boxes to ImageMode flags in both directions, and the remaining handlers
 * react to closing, glare presets, exposure and tonemapper changes.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ZENVELOR.Client;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Cameras;
using BridaNex;
using ZENVELORHelper;
using Face = DrasaVan.DataAccessLayer.Framework.Face;

namespace ZENVELOR.CommonForms
{
    public partial class RenderFrm : BaseFrm
    {
        /// <summary>
        /// Runs in two independent try blocks, so a failure while building or writing the render
        /// settings is only logged and the walkthrough path is still saved. It reads
        /// uiInputs.SkyTextureImagePath first, so a null uiInputs lands in the first catch and
        /// nothing from that block is written.
        /// </summary>
        private void SaveUIData()
        {
            try
            {
                // Each timestamp joins the date part of a picker with the hour and minute
                // spinners, with seconds fixed at zero.
                var startdate = new DateTime(datetime_SolarSt.Value.Year, datetime_SolarSt.Value.Month, datetime_SolarSt.Value.Day, (int)num_SolarStHrs.Value, (int)num_SolarStMins.Value, 0);
                var enddate = new DateTime(datetime_SolarEnd.Value.Year, datetime_SolarEnd.Value.Month, datetime_SolarEnd.Value.Day, (int)num_SolarEndHrs.Value, (int)num_SolarEndMins.Value, 0);
                //re-arrange. start date can't go into the previous year. so if enddate is backward, then swap each other.
                if (enddate < startdate)
                {
                    // For example, a start of 15:00 and an end of 09:00 on the same day are
                    // swapped and stored as 09:00 to 15:00.
                    var temp = enddate;
                    enddate = startdate;
                    startdate = temp;
                }

                // No control holds the sky texture path, so it is kept aside before uiInputs is
                // replaced and written back further down. Without this step the chosen image would
                // be lost on every save.
                var skyTextureImgpath = uiInputs.SkyTextureImagePath;

                // A new object is built rather than updating the old one. Any field not assigned
                // below is saved with whatever ImageDetails starts with.
                uiInputs = new ImageDetails();
                uiInputs.ShadowTestStartTime = startdate;
                uiInputs.ShadowTestEndTime = enddate;
                uiInputs.ShadowTestStep = (int)num_ShadowStep.Value;
                uiInputs.CombinedShadows = chk_combinedShadows.Checked;
                uiInputs.NewShadowOnly = chk_NewShadowOnly.Checked;
                uiInputs.ShadowDefaultDateOption = comboBox_ShadowDates.SelectedIndex;
                // Index 3 of the shadow date combo stands for running all dates. LoadUIData maps
                // RunAllDates back to index 3.
                uiInputs.RunAllDates = comboBox_ShadowDates.SelectedIndex == 3;
                uiInputs.UseFixedColorForProposed = checkBox_UseFixedColorForProposed.Checked;
                uiInputs.ShadowProposedGroupColor = uiBase.GetButtonColor(button_ShadowProposedColor);
                uiInputs.GlareMinutesInterval = (int)num_GlareHr.Value;
                uiInputs.GlareReportMode = comboBox_GlareReportMode.Text;
                uiInputs.GlareDirSun = checkBox_DirectGlareFromSunImage.Checked;
                uiInputs.GlareTALDETECWeights = chk_taldetecGlareWeights.Checked;
                uiInputs.DisplayGlareHours = chk_glarehours.Checked;
                // The second argument passed to UIHelper.Parse is the default for that field, here
                // an age of 65.
                uiInputs.GlareAge = UIHelper.Parse(txt_glareAge.Text, 65f);
                // While the default box is checked, the text box is ignored and 7 is stored.
                // LoadUIData re-checks the box whenever the stored factor equals 7 exactly.
                uiInputs.DGPFactor =
                    chk_DGPDefault.Checked ?
                    7 :
                    UIHelper.Parse(txt_DGPFact.Text, 7);
                uiInputs.GlareVeilingThreshold = UIHelper.Parse(textBox_VeilingThreshold.Text, 500);
                uiInputs.ShowVeilingByMinute = checkBox_ShowVeilingByMinute.Checked;

                uiInputs.GlareUseRecommendedSettings = checkBox_GlareUseRecommendedSettings.Checked;
                uiInputs.IncludeDirectGlareFromSun = checkBox_DirectGlareFromSunReport.Checked;
                uiInputs.IgnoreGlareOutSide30Degrees = checkBox_IgnoreGlareAngle.Checked;
                uiInputs.ShowDegreeLines = checkBox_ShowDegreeLines.Checked;
                uiInputs.ShowThreeDegreeLine = checkBox_ShowThreeDegreeLine.Checked;
                uiInputs.ShowDegreeTexts = checkBox_ShowDegreeTexts.Checked;
                uiInputs.DegreeInterval = UIHelper.Parse(textBox_DegreeInterval.Text, 10);
                uiInputs.DegreeTextLocation = comboBox_DegreeTextLocation.Text;
                uiInputs.GlareImageToShow = comboBox_ImageToShow.Text;
                uiInputs.ShowFiveDegreeVisorLine = checkBox_ShowVisorLine.Checked;

                uiInputs.AddHeader = chk_AddHeader.Checked;
                uiInputs.OpenRadViewer = chk_RadViewer.Checked;
                uiInputs.AddRadDegreeLines = checkBox_AddDegreeLinesRad.Checked;
                uiInputs.Interactive = chk_Interactive.Checked;
                uiInputs.ShadingMode = GetShadingMode();
                uiInputs.MultiSkcatteringSky = false;
                uiInputs.RemoveVirtualGround = chk_RemoveFalseground.Checked;

                // Encodes the contour style as 0 for gradient and 1 for line. Any other state,
                // which is the band radio, gives 2. LoadUIData checks the radios by the same three
                // numbers.
                uiInputs.FalsecolourMode = radioButton_IrradContourGrad.Checked ? 0 :
                    (radioButton_IrradContourLine.Checked ? 1 : 2);

                uiInputs.FalsecolorAutoScale = true;
                if (uiInputs.FalsecolorAutoScale)
                {
                    // A maximum of -1 stands for auto scaling. When loading, any maximum of zero
                    // or below is shown as "100" in the text box.
                    uiInputs.FalsecolorMax = -1;
                }
                else
                {
                    uiInputs.FalsecolorMax = UIHelper.Parse(txt_falsecolorMax.Text, 100);
                }
                // The interpolated string turns a null Text into an empty string before it is
                // parsed.
                uiInputs.FalsecolorNoOfContours = UIHelper.Parse($"{textBox_NoOfContours.Text}", 8);

                // Casting SelectedValue throws if a combo has no selected value. That exception
                // lands in the catch below and leaves the settings file unwritten.
                uiInputs.Method = (Helper.RaytracingMethod)comboBox_RaytracingMethod.SelectedValue;
                uiInputs.Skytype = (Helper.SkyType)comboBox_Sky.SelectedValue;

                // Copies the static last-rendered sky into the saved settings so it survives a
                // restart. LoadUIData assigns it back to Render.LastRenderedSky.
                uiInputs.LastRenderedSky = Render.LastRenderedSky;

                var lcDt = dateTimePicker1.Value;
                // The single-render time is rebuilt from the date picker and the hour and minute
                // spinners, with seconds set to zero.
                uiInputs.LocalDatetime = new DateTime(lcDt.Year, lcDt.Month, lcDt.Day, (int)num_Hr.Value, (int)num_Min.Value, 0);

                var dgpStartDate = dateTimePicker_DGP_StartDate.Value;
                var dgpEndDate = dateTimePicker_DGP_EndDate.Value;
                uiInputs.DgpStartLocalDatetime = new DateTime(dgpStartDate.Year, dgpStartDate.Month, dgpStartDate.Day, (int)numericUpDown_DGP_StartHour.Value, (int)numericUpDown_DGP_StartMinute.Value, 0);
                uiInputs.DgpEndLocalDatetime = new DateTime(dgpEndDate.Year, dgpEndDate.Month, dgpEndDate.Day, (int)numericUpDown_DGP_EndHour.Value, (int)numericUpDown_DGP_EndMinute.Value, 0);
                uiInputs.DgpMinuteStep = (int)numericUpDown_DGP_MinuteStep.Value;
                uiInputs.DgpRenderMultiple = checkBox_MultipleRenderDGP.Checked;
                uiInputs.Bounces = (int)num_bounces.Value;
                uiInputs.Iterations = (int)num_noRaypPx.Value;
                // The track bar holds hundredths of exposure. A position of 150 is saved as 1.5,
                // and LoadUIData multiplies by 100 to restore the position.
                uiInputs.Exposure = trackBar_Exposure.Value * 0.01;
                uiInputs.UseSkyTextureImage = chk_skytext.Checked;
                uiInputs.SkyTextureImagePath = skyTextureImgpath;
                // With no tonemapper selected, "linear" is saved.
                uiInputs.Tonemapper = comboBox_Tonemapper.SelectedIndex >= 0 ? comboBox_Tonemapper.SelectedItem.ToString() : "linear";
                // Reads the mode through the ImageType getter, which may combine several shadow
                // flags.
                uiInputs.Imagemode = ImageType;


                //only record for non-glare report
                if (!GlareRecommendedSettingsUsed)
                {
                    // When the glare preset is active, the camera name, camera type and resolution
                    // are not recorded. The controls then show the forced 1000x1000 fisheye
                    // values, and these fields keep their ImageDetails starting values instead.
                    var cam = cmb_cadCams.SelectedValue as Camera;
                    uiInputs.CurrentCamName = cam == null ? "" : cam.Name;
                    // This cast throws if the camera type combo has no value, which is again
                    // caught below before anything is written.
                    uiInputs.Cameratype = (Helper.CameraType)cmb_CameraType.SelectedValue;
                    uiInputs.Width = _width;
                    uiInputs.Height = _height;
                }

                // Creates the folder that defaultInputsFilepath points into, so the serializer has
                // somewhere to write.
                Directory.CreateDirectory(Path.Combine(Helper.GetTempFolder(), "UserInput", "Render"));
                SerializationHelper.ProtoBufHelper.SerializeX(uiInputs, defaultInputsFilepath);
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
            }

            try
            {
                // cameraPath is only set after a polyline is picked in the walkthrough handler or
                // read back by LoadUIData. Otherwise this block saves nothing.
                if (cameraPath != null)
                {
                    Directory.CreateDirectory(uiBase.EntityBll.DocumentSettingsFolder);
                    var walkthrough_Path = Path.Combine(uiBase.EntityBll.DocumentSettingsFolder, "renderWalkthrough.UIN");
                    // The Face fields carry the walkthrough options. Area holds the step size,
                    // GroupName holds the walkthrough switch, and LayerName holds the fixed
                    // look-at switch, each stored as "Enabled" or "Disabled". LoadUIData compares
                    // against these exact strings.
                    cameraPath.Area = UIHelper.Parse(txt_StepSize.Text, 1D);
                    cameraPath.GroupName = chk_Walkthrough.Checked ? "Enabled" : "Disabled";
                    cameraPath.LayerName = chk_FixedLookat.Checked ? "Enabled" : "Disabled";
                    SerializationHelper.ProtoBufHelper.Serialize(cameraPath, walkthrough_Path);
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
            }
        }
        /// <summary>
        /// Also sets defaultInputsFilepath, which SaveUIData later writes to. A missing or
        /// unreadable file, signalled by a null result, starts from a new ImageDetails with its
        /// TextFormat initialized. An exception while filling the controls stops the rest of that
        /// block, leaves later controls as they were, and is only logged.
        /// </summary>
        private void LoadUIData()
        {
            defaultInputsFilepath = Path.Combine(Helper.GetTempFolder(), "UserInput", "Render", "Render.UIN");
            uiInputs = SerializationHelper.ProtoBufHelper.DeSerializeX<ImageDetails>(defaultInputsFilepath);

            if (uiInputs == null)
            {
                uiInputs = new ImageDetails();
                uiInputs.TextFormat.Initialize();
            }

            try
            {
                // The shadow range pickers receive the full date-times, and the spinners receive
                // only their hour and minute parts.
                datetime_SolarSt.Value = uiInputs.ShadowTestStartTime;
                datetime_SolarEnd.Value = uiInputs.ShadowTestEndTime;
                num_SolarStHrs.Value = uiInputs.ShadowTestStartTime.Hour;
                num_SolarStMins.Value = uiInputs.ShadowTestStartTime.Minute;
                num_SolarEndHrs.Value = uiInputs.ShadowTestEndTime.Hour;
                num_SolarEndMins.Value = uiInputs.ShadowTestEndTime.Minute;
                num_ShadowStep.Value = uiInputs.ShadowTestStep;
                chk_combinedShadows.Checked = uiInputs.CombinedShadows;
                chk_NewShadowOnly.Checked = uiInputs.NewShadowOnly;
                checkBox_UseFixedColorForProposed.Checked = uiInputs.UseFixedColorForProposed;
                uiBase.SetButtonColor(button_ShadowProposedColor, uiInputs.ShadowProposedGroupColor);

                // Chooses the shadow date option. RunAllDates wins with 3, and a negative option
                // becomes 0. Otherwise, a start and end in the same standard month overrides the
                // stored index: both in March gives 0, both in June gives 1, and both in December
                // gives 2. Any other months keep the stored index.
                if (uiInputs.RunAllDates)
                {
                    uiInputs.ShadowDefaultDateOption = 3;
                }
                else if (uiInputs.ShadowDefaultDateOption < 0)
                {
                    uiInputs.ShadowDefaultDateOption = 0;
                }
                else
                {
                    //standard dates so store the option
                    if (uiInputs.ShadowTestStartTime.Month == 3 && uiInputs.ShadowTestEndTime.Month == 3)
                    {
                        uiInputs.ShadowDefaultDateOption = 0;
                    }
                    else if (uiInputs.ShadowTestStartTime.Month == 6 && uiInputs.ShadowTestEndTime.Month == 6)
                    {
                        uiInputs.ShadowDefaultDateOption = 1;
                    }
                    else if (uiInputs.ShadowTestStartTime.Month == 12 && uiInputs.ShadowTestEndTime.Month == 12)
                    {
                        uiInputs.ShadowDefaultDateOption = 2;
                    }
                }
                comboBox_ShadowDates.SelectedIndex = uiInputs.ShadowDefaultDateOption;



                checkBox_DirectGlareFromSunImage.Checked = uiInputs.GlareDirSun;
                num_GlareHr.Value = uiInputs.GlareMinutesInterval;
                // A blank report mode falls back to "Excel".
                if (string.IsNullOrWhiteSpace(uiInputs.GlareReportMode))
                    uiInputs.GlareReportMode = "Excel";
                comboBox_GlareReportMode.Text = uiInputs.GlareReportMode;

                chk_taldetecGlareWeights.Checked = uiInputs.GlareTALDETECWeights;
                chk_glarehours.Checked = uiInputs.DisplayGlareHours;
                // An age of 0 is treated as never saved and becomes 65, which is shown as "65.0"
                // with the "F1" format.
                if (uiInputs.GlareAge == 0)
                {
                    uiInputs.GlareAge = 65;
                }
                txt_glareAge.Text = uiInputs.GlareAge.ToString("F1");
                chk_DGPDefault.Checked = uiInputs.DGPFactor == 7;
                txt_DGPFact.Text = uiInputs.DGPFactor.ToString();
                textBox_VeilingThreshold.Text = uiInputs.GlareVeilingThreshold.ToString();
                checkBox_ShowVeilingByMinute.Checked = uiInputs.ShowVeilingByMinute;
                // An interval of 0 is taken as glare settings that were never saved. It applies a
                // set of defaults: a 30 degree interval, lines and texts on, the recommended
                // preset on, and the "Month" image. Note that SaveUIData's own parse default for
                // the interval is 10, not 30.
                if (uiInputs.DegreeInterval == 0)
                {
                    uiInputs.DegreeInterval = 30;

                    uiInputs.ShowDegreeTexts = true;
                    uiInputs.ShowDegreeLines = true;
                    uiInputs.ShowThreeDegreeLine = true;
                    uiInputs.GlareUseRecommendedSettings = true;
                    uiInputs.GlareImageToShow = "Month";
                }
                // A blank text location falls back to "Up".
                if (string.IsNullOrWhiteSpace(uiInputs.DegreeTextLocation))
                    uiInputs.DegreeTextLocation = "Up";

                checkBox_GlareUseRecommendedSettings.Checked = uiInputs.GlareUseRecommendedSettings;
                checkBox_DirectGlareFromSunReport.Checked = uiInputs.IncludeDirectGlareFromSun;
                checkBox_IgnoreGlareAngle.Checked = uiInputs.IgnoreGlareOutSide30Degrees;

                checkBox_ShowDegreeLines.Checked = uiInputs.ShowDegreeLines;
                checkBox_ShowThreeDegreeLine.Checked = uiInputs.ShowThreeDegreeLine;
                checkBox_ShowDegreeTexts.Checked = uiInputs.ShowDegreeTexts;
                textBox_DegreeInterval.Text = uiInputs.DegreeInterval.ToString();
                comboBox_DegreeTextLocation.Text = uiInputs.DegreeTextLocation;
                comboBox_ImageToShow.Text = uiInputs.GlareImageToShow;
                checkBox_ShowVisorLine.Checked = uiInputs.ShowFiveDegreeVisorLine;

                // Calls the handlers directly because CheckedChanged only fires when the value
                // actually changes. This way the enabled state of the dependent controls matches
                // the restored values even if the boxes were already in that state.
                chk_DGPDefault_CheckedChanged(null, null);
                chk_GlareDirSun_CheckedChanged(null, null);
                chk_AddHeader.Checked = uiInputs.AddHeader;
                chk_Interactive.Checked = uiInputs.Interactive;
                chk_RemoveFalseground.Checked = uiInputs.RemoveVirtualGround;
                chk_RadViewer.Checked = uiInputs.OpenRadViewer;
                checkBox_AddDegreeLinesRad.Checked = uiInputs.AddRadDegreeLines;



                ChangeAmbientOptions(3);

                // Checks exactly one contour radio for stored modes 0, 1 or 2.
                radioButton_IrradContourGrad.Checked = uiInputs.FalsecolourMode == 0;
                radioButton_IrradContourLine.Checked = uiInputs.FalsecolourMode == 1;
                radioButton_IrradContourBand.Checked = uiInputs.FalsecolourMode == 2;

                txt_falsecolorMax.Enabled = true;
                // The maximum box is enabled, and a stored auto value such as -1 appears as "100".
                // A contour count of zero or less appears as "8".
                txt_falsecolorMax.Text = uiInputs.FalsecolorMax <= 0 ? "100" : uiInputs.FalsecolorMax.ToString("F0");
                textBox_NoOfContours.Text = uiInputs.FalsecolorNoOfContours <= 0 ? "8" : $"{uiInputs.FalsecolorNoOfContours}";


                // A blank name selects the first tonemapper. FindString returns -1 for an unknown
                // name, which clears the selection, and SaveUIData then stores "linear".
                comboBox_Tonemapper.SelectedIndex = string.IsNullOrWhiteSpace(uiInputs.Tonemapper) ? 0 : comboBox_Tonemapper.FindString(uiInputs.Tonemapper);

                // Any shading mode other than ambient occlusion or local selects global
                // illumination.
                if (uiInputs.ShadingMode == Helper.ShadingMode.AMBIENT_OCCLUSION)
                {
                    radioButton_AmbientOccl.Checked = true;
                }
                else if (uiInputs.ShadingMode == Helper.ShadingMode.LOCAL)
                {
                    radioButton_LocalShading.Checked = true;
                }
                else
                {
                    radioButton_GlobalIllum.Checked = true;
                }

                Render.LastRenderedSky = uiInputs.LastRenderedSky;
                // The sky combo is matched by the enum's name. If there is no match, the first
                // entry is selected.
                var skyindex = comboBox_Sky.FindString(uiInputs.Skytype.ToString());
                comboBox_Sky.SelectedIndex = skyindex < 0 ? 0 : skyindex;

                dateTimePicker1.Value = uiInputs.LocalDatetime;
                num_Hr.Value = uiInputs.LocalDatetime.Hour;
                num_Min.Value = uiInputs.LocalDatetime.Minute;

                // A DGP start of DateTime.MinValue means the DGP range was never saved. The range
                // then starts at the single-render time and ends one step later, so 12:00 with a
                // 15 minute step gives 12:00 to 12:15.
                if (uiInputs.DgpStartLocalDatetime == DateTime.MinValue)
                {
                    uiInputs.DgpStartLocalDatetime = uiInputs.LocalDatetime;
                    uiInputs.DgpEndLocalDatetime = uiInputs.LocalDatetime.AddMinutes(uiInputs.DgpMinuteStep);
                }
                dateTimePicker_DGP_StartDate.Value = uiInputs.DgpStartLocalDatetime;
                numericUpDown_DGP_StartHour.Value = uiInputs.DgpStartLocalDatetime.Hour;
                numericUpDown_DGP_StartMinute.Value = uiInputs.DgpStartLocalDatetime.Minute;
                dateTimePicker_DGP_EndDate.Value = uiInputs.DgpEndLocalDatetime;
                numericUpDown_DGP_EndHour.Value = uiInputs.DgpEndLocalDatetime.Hour;
                numericUpDown_DGP_EndMinute.Value = uiInputs.DgpEndLocalDatetime.Minute;
                numericUpDown_DGP_MinuteStep.Value = uiInputs.DgpMinuteStep;
                checkBox_MultipleRenderDGP.Checked = uiInputs.DgpRenderMultiple;

                var methodIndex = comboBox_RaytracingMethod.FindString(uiInputs.Method.ToString());
                // An unmatched raytracing method falls back to the first combo entry.
                comboBox_RaytracingMethod.SelectedIndex = methodIndex < 0 ? 0 : methodIndex;
                // A bounce count of zero or less is shown as 5.
                num_bounces.Value = uiInputs.Bounces <= 0 ? 5 : uiInputs.Bounces;
                num_noRaypPx.Value = uiInputs.Iterations;
                // An exposure of 0 is treated as unset and becomes 1. That gives a track bar
                // position of 100 and the label text "exp:" over "1.00".
                if (uiInputs.Exposure == 0)
                    uiInputs.Exposure = 1;
                trackBar_Exposure.Value = (int)(uiInputs.Exposure * 100f);
                lbl_Exposure.Text = $"exp:\n{uiInputs.Exposure:F2}";
                chk_skytext.Checked = uiInputs.UseSkyTextureImage;
                lbl_skyimage.Text = "no image file has been selected.";
                // The path stays in uiInputs even when the file is gone. Only the label falls back
                // to the "no image" text.
                if (!string.IsNullOrWhiteSpace(uiInputs.SkyTextureImagePath) && File.Exists(uiInputs.SkyTextureImagePath))
                    lbl_skyimage.Text = uiInputs.SkyTextureImagePath;

                // The loading flag is cleared before the two handler calls and the ImageType
                // assignment that follow.
                isLoadingUI = false;
                chk_skytext_CheckedChanged(null, null);
                checkBox_MultipleRenderDGP_CheckedChanged(null, null);
                // The setter only picks the radio button. The combined and proposed-only shadow
                // boxes were already restored from their own fields above.
                ImageType = uiInputs.Imagemode;

                //load the resolution if previously was not generated for the glare report
                _width = uiInputs.Width;
                _height = uiInputs.Height;

                //in case if any falsecolor was changed after the last render done...
                uiInputs.TextFormat.Initialize();
                // The font size is reset to 8 on every load, whatever was saved.
                uiInputs.TextFormat = uiInputs.TextFormat.SetFontSize(8f);
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
            }

            try
            {
                // The walkthrough path is stored per document in its settings folder, unlike the
                // render settings in the temp folder.
                string walkthrough_Path = Path.Combine(uiBase.EntityBll.DocumentSettingsFolder, "renderWalkthrough.UIN");
                if (File.Exists(walkthrough_Path))
                {
                    cameraPath = SerializationHelper.ProtoBufHelper.DeSerialize<Face>(walkthrough_Path);
                    chk_Walkthrough.Checked = cameraPath.GroupName == "Enabled";
                    chk_FixedLookat.Checked = cameraPath.LayerName == "Enabled";
                    // A step size of zero or less is shown as "1".
                    txt_StepSize.Text = cameraPath.Area > 0 ? cameraPath.Area.ToString() : "1";
                    if (cameraPath.Vertecies.HasElement())
                    {
                        // Shows the first and last vertex of the path. These are the same two
                        // points the pick handler displays.
                        label_PathStartEnd.Text = $"{cameraPath.Vertecies.First().ToString(2, " ")} -> {cameraPath.Vertecies.Last().ToString(2, " ")}";
                    }

                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
            }

        }

        /// <summary>
        /// Returns early when nothing is selected. Otherwise it clears the Render button's tooltip,
        /// sets an explanatory tooltip only for BOTH, and enables the image-type group and the
        /// Render button.
        /// </summary>
        private void comboBox_RenderGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboBox_RenderGroup.SelectedItem == null)
                return;
            //images for group
            toolTip1.SetToolTip(btnStartStop, "");

            if ((Helper.GROUPS)comboBox_RenderGroup.SelectedItem == Helper.GROUPS.BOTH)
            {
                toolTip1.SetToolTip(btnStartStop, "Both Proposed and Existing Groups will be rendered individually");
            }
            groupBox_Imagetype.Enabled = btnStartStop.Enabled = true;
        }

        private void cmb_CameraType_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Can be called from a worker thread. In that case it re-invokes itself on the UI thread
        /// with the same argument and returns, so the controls are only touched on their own
        /// thread.
        /// </summary>
        private void ResetRenderButton(bool resetlabels = true)
        {
            if (InvokeRequired)
            {
                this.Invoke(new Action<bool>(ResetRenderButton), new object[] { resetlabels });
                return;
            }
            isRendering = false;
            btnStartStop.Text = "Render";
            groupBox_Imagetype.Enabled = btnStartStop.Enabled = true;
            // Passing false keeps the last status text and progress bar visible while still
            // re-enabling the Render button.
            if (resetlabels)
            {
                UpdateRenderFormStatusBar("");
                UpdateProgressBar(0, 0);
            }
        }

        /// <summary>
        /// Saves camera settings only when a render group is selected. WinForms raises FormClosing
        /// before FormClosed, so the SaveUIData call in FormClosing has already rebuilt uiInputs by
        /// the time this runs.
        /// </summary>
        private void RenderFrm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (comboBox_RenderGroup.SelectedItem != null)
            {
                var currentcam = cmb_cadCams.SelectedValue as Camera;
                string currentphtname = currentcam == null ? "" : currentcam.Name;
                string cadviewangle = txt_viewAng.Text;
                // An empty camera type combo is saved as Perspective.
                var camtype = cmb_CameraType.SelectedValue == null ? Helper.CameraType.Perspective : (Helper.CameraType)(cmb_CameraType.SelectedValue);

                // While the glare preset is active, the controls show the forced fisheye values.
                // So the camera type comes from uiInputs and the view angle from ProjectDetails
                // instead.
                if (GlareRecommendedSettingsUsed)
                {
                    camtype = uiInputs.Cameratype;
                    cadviewangle = ProjectDetails.Instance.RenderViewAngle.ToString();
                }

                uiBase.SaveCameraSettings(txt_Viewpos.Text, txt_Viewdir.Text, cadviewangle, (Helper.GROUPS)comboBox_RenderGroup.SelectedItem, chk_PickCamFromModel.Checked, checkBox_RenderMultipleCameras.Checked, currentphtname, camtype);
            }
        }

        /// <summary>
        /// Cancels a live render task, then, unless initialization failed, saves settings and
        /// releases resources. Any exception in this sequence falls back to cancelling the token
        /// only.
        /// </summary>
        private void RenderFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // A task that exists but is still not completed, running or waiting counts as
                // live. The user sees a message that closes itself after 1500 ms.
                if (task != null && (!task.IsCompleted || task.Status == TaskStatus.Running || task.Status == TaskStatus.WaitingToRun || task.Status == TaskStatus.WaitingForActivation))
                {
                    UIHelper.DisplayOnAutoClosingMessageBox("Render", "Cancelling the current rendering...", 1500);
                    tokenSource.Cancel();
                }
                if (!initError)
                {
                    SaveUIData();
                    // The drive is unmapped only when Render did not find it already mapped and an
                    // integrator exists to give the directory.
                    if (!Render.isAlreadyMapped && renderer.integrator != null)
                        Helper.UnMapDrive(renderer.integrator.ModelInfo.BriroliaDir);

                    // Radiance processes are stopped only when the current image type uses the
                    // RTRAYTRACING method.
                    if (GetRaytracingMethod(ImageType) == Helper.RaytracingMethod.RTRAYTRACING)
                        Helper.KillRadiancePrograms();
                    SubscribeRenderEvents(false);
                    cmb_cadCams.SelectedIndexChanged -= cmb_Camera_SelectedIndexChanged;
                }
            }
            catch (Exception)
            {
                tokenSource.Cancel();
            }
        }

        /// <summary>
        /// The getter tests the radios in a fixed order: irradiance, shadow, potential glare, DGP,
        /// and otherwise plain image.
        /// </summary>
        public Helper.ImageMode ImageType
        {
            get
            {
                if (this.radioButton_Irradiance.Checked)
                    return Helper.ImageMode.Irradiance;
                // Shadow modes are flags. For example, combined with proposed only and falsecolour
                // gives CombineShadow | NewShadowOnly | Irradiance.
                if (this.radioButton_FullShadow.Checked)
                {
                    if (chk_combinedShadows.Checked)
                    {
                        var mode = Helper.ImageMode.CombineShadow;
                        mode |= chk_NewShadowOnly.Checked ? Helper.ImageMode.NewShadowOnly : Helper.ImageMode.FullShadow;
                        if (chk_shadowFalsecolor.Checked)
                        {
                            mode |= Helper.ImageMode.Irradiance;
                        }
                        return mode;
                    }
                    // Without combining, shadow mode is a single flag.
                    return chk_NewShadowOnly.Checked ? Helper.ImageMode.NewShadowOnly : Helper.ImageMode.FullShadow;
                }
                if (this.radioButton_PotenialGlare.Checked)
                    return Helper.ImageMode.Potential_Glare;
                if (this.radioButton_GlareDGP.Checked)
                    return Helper.ImageMode.DGP;
                return Helper.ImageMode.Image;
            }
            set
            {
                // Only a value exactly equal to Irradiance selects the irradiance radio. A
                // combined value such as CombineShadow | NewShadowOnly | Irradiance carries a
                // shadow flag and so selects the shadow radio in the next branch.
                if (value == Helper.ImageMode.Irradiance)
                {
                    this.radioButton_Irradiance.Checked = true;
                }
                else if (value.HasFlag(Helper.ImageMode.FullShadow) || value.HasFlag(Helper.ImageMode.NewShadowOnly))
                {
                    this.radioButton_FullShadow.Checked = true;
                }
                else if (value == Helper.ImageMode.Potential_Glare)
                {
                    this.radioButton_PotenialGlare.Checked = true;
                }
                else if (value == Helper.ImageMode.DGP)
                {
                    this.radioButton_GlareDGP.Checked = true;
                }
                else
                {
                    this.radioButton_Image.Checked = true;
                }
            }
        }
        #region WALKTHROUGH

        /// <summary>
        /// Hands focus to the main window and asks the user there to select a polyline. A non-"ok"
        /// reply, a null face, or fewer than 2 vertices clears cameraPath and shows a message, so
        /// SaveUIData then skips the walkthrough file.
        /// </summary>
        private void button_WalkthorughFace_Click(object sender, EventArgs e)
        {
            label_PathStartEnd.Text = "";
            Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
            string retrunmsg = "ok";
            cameraPath = uiBase.EntityBll.GetFaceFromCommand("Select polyline for walkthrough", out retrunmsg);
            if (retrunmsg.ToLower() != "ok" || cameraPath == null || cameraPath.Vertecies.Count < 2)
            {
                cameraPath = null;
                MessageBox.Show("No path is selected.");
                return;
            }
            else
            {
                uiBase.EntityBll.DisplayMessage("Walkthrough polyline is selected\n");
                if (cameraPath.Vertecies.HasElement())
                {
                    label_PathStartEnd.Text = $"{cameraPath.Vertecies.First().ToString(2, " ")} -> {cameraPath.Vertecies.Last().ToString(2, " ")}";
                }
            }
        }

        private void chk_Walkthrough_CheckedChanged(object sender, EventArgs e)
        {
            // The path, step size and look-at controls are usable only while walkthrough is on.
            // Turning it on also unchecks multiple-camera rendering, so the two options never stay
            // on together.
            button_WalkthorughFace.Enabled = txt_StepSize.Enabled = chk_FixedLookat.Enabled = chk_Walkthrough.Checked;
            if (chk_Walkthrough.Checked)
                checkBox_RenderMultipleCameras.Checked = false;
        }
        #endregion WALKTHROUGH
        /// <summary>
        /// Checking the box writes 7 into the factor text box and locks it. Unchecking keeps the
        /// current text and unlocks it.
        /// </summary>
        private void chk_DGPDefault_CheckedChanged(object sender, EventArgs e)
        {
            if (chk_DGPDefault.Checked)
                txt_DGPFact.Text = "7";
            txt_DGPFact.Enabled = !chk_DGPDefault.Checked;
        }
        /// <summary>
        /// The preset applies only when a glare mode radio is checked and the recommended box is
        /// on. It locks the camera, view angle and resolution controls to a 1000x1000 fisheye with
        /// a 180 degree view. Otherwise it unlocks them, restores the project's camera type and
        /// angle, and restores the saved resolution.
        /// </summary>
        private void SetGlareUseRecommendedSettings(object sender, EventArgs eventArgs)
        {

            if ((radioButton_PotenialGlare.Checked || radioButton_GlareDGP.Checked) && checkBox_GlareUseRecommendedSettings.Checked)
            {
                GlareRecommendedSettingsUsed = true;
                cmb_CameraType.Enabled = false;
                txt_viewAng.Enabled = false;
                txt_Res.Enabled = false;
                button_Resize.Enabled = false;
                checkBox_SetResolutionToDialogSize.Enabled = false;
                cmb_CameraType.SelectedValue = Helper.CameraType.Fisheye;
                _width = _height = 1000;
                uiInputs.Width = uiInputs.Height = 1000;
                txt_viewAng.Text = "180";
                txt_Res.Text = "1000, 1000";
            }
            else
            {
                GlareRecommendedSettingsUsed = false;
                cmb_CameraType.Enabled = true;
                txt_viewAng.Enabled = true;
                txt_Res.Enabled = true;
                button_Resize.Enabled = true;
                checkBox_SetResolutionToDialogSize.Enabled = true;
                cmb_CameraType.SelectedValue = ProjectDetails.Instance.RenderCameraType;
                // A perspective camera with a 180 degree angle is lowered to 160 in the project
                // settings themselves, so the corrected value is what later gets saved.
                if (ProjectDetails.Instance.RenderCameraType == Helper.CameraType.Perspective && ProjectDetails.Instance.RenderViewAngle == 180)
                    ProjectDetails.Instance.RenderViewAngle = 160;

                txt_viewAng.Text = ProjectDetails.Instance.RenderViewAngle.ToString();
                _width = uiInputs.Width;
                _height = uiInputs.Height;

                //restore from settings
                if (_width == 0 || _height == 0)
                {
                    _width = pictureBox.Width;
                    _height = pictureBox.Height;
                }
                RenderFrm_Resize(null, null);
                txt_Res.Text = $"{_width}, {_height}";
            }

            // Mirrors the glare recommended box onto the DGP recommended box, assigning only when
            // the two differ.
            if (checkBox_UseRecommendedSettingsDGP.Checked != checkBox_GlareUseRecommendedSettings.Checked)
                checkBox_UseRecommendedSettingsDGP.Checked = checkBox_GlareUseRecommendedSettings.Checked;
        }




        /// <summary>
        /// The label always updates. Tonemapping is applied with an empty tonemapper name and the
        /// new exposure, so a position of 150 shows "exp:" over "1.50" and passes 1.5.
        /// </summary>
        private void trackBar_Exposure_Scroll(object sender, EventArgs e)
        {
            var exp = trackBar_Exposure.Value * 0.01;
            lbl_Exposure.Text = $"exp:\n{exp:F2}";

            //when image file doesn't exist, skip applying exposure,
            //avoiding errors and prevent from creating a new image file
            if (renderer == null || renderer.integrator == null || renderer.integrator.ModelInfo == null)
                return;

            ApplyTonemapping("", exp);
        }

        private void comboBox_Tonemapper_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Passes the selected tonemapper name, or an empty string when nothing is selected,
            // with -1 as the exposure. This is the reverse of the scroll handler, which passes an
            // empty name with a real exposure.
            ApplyTonemapping(comboBox_Tonemapper.SelectedIndex >= 0 ? comboBox_Tonemapper.SelectedItem.ToString() : "", -1);
        }
    }
}
