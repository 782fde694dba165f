using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BridaNex;
using ZENVELOR.UIBase;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Cameras;
using static BridaNex.Helper;

namespace ZENVELOR.CommonForms
{
    /// <summary>
    /// The render form's picture handling (status bar, image, zoom and pan) and the option
    /// handlers its designer wires, which enable each option's dependent controls.
    /// </summary>
    public partial class RenderFrm : BaseFrm
    {
        private const double ZoomStep = 1.25;

        #region Status and image

        private void UpdateRenderFormStatusBar(string message)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<string>(UpdateRenderFormStatusBar), message);
                return;
            }
            UpdateStatusBarLabel(message);
        }

        /// <summary>
        /// Shows a rendered image at its own size (100%).
        /// </summary>
        private void SetImage(Image image)
        {
            if (image == null)
                return;
            if (InvokeRequired)
            {
                Invoke(new Action<Image>(SetImage), image);
                return;
            }
            pictureBox.Image = image;
            originalImageWidth = image.Width;
            originalImageHeight = image.Height;
            pictureBox.Size = image.Size;
        }

        private ShadingMode GetShadingMode()
        {
            if (radioButton_GlobalIllum.Checked)
                return ShadingMode.GLOBAL_ILLUMINATIUON;
            if (radioButton_AmbientOccl.Checked)
                return ShadingMode.AMBIENT_OCCLUSION;
            return ShadingMode.LOCAL;
        }

        /// <summary>
        /// Shows the current film again with another tonemapper (name) or exposure (below 0 keeps
        /// the exposure bar's value).
        /// </summary>
        private void ApplyTonemapping(string tonemapper, double exposure)
        {
            var film = renderer?.integrator?.ImageFilm;
            if (film == null)
                return;
            if (exposure < 0)
                exposure = trackBar_Exposure.Value * 0.01;
            bool tonemapping = !string.IsNullOrEmpty(tonemapper) || comboBox_Tonemapper.SelectedIndex >= 0;
            SetImage(film.GetImage(Math.Max(1, renderer.integrator.IterationCounter), tonemapping, exposure));
        }

        #endregion

        #region Image types

        private RadioButton RenderFuncToButton(RenderFunc func)
        {
            switch (func)
            {
                case RenderFunc.FullShadow:
                case RenderFunc.NewShadowOnly:
                    return radioButton_FullShadow;
                case RenderFunc.PotenialGlare:
                    return radioButton_PotenialGlare;
                case RenderFunc.GlareDGP:
                    return radioButton_GlareDGP;
                case RenderFunc.Irradiance:
                    return radioButton_Irradiance;
                default:
                    return radioButton_Image;
            }
        }

        /// <summary>
        /// Shows the image type buttons of the render functions the product supports.
        /// </summary>
        private void ArrangeImagetypesButtons(RaytracingMethod raytracingMethod)
        {
            var buttons = new[] { radioButton_Image, radioButton_FullShadow, radioButton_PotenialGlare, radioButton_GlareDGP, radioButton_Irradiance };
            var supported = uiBase.SupportedRenderFunctions.Select(RenderFuncToButton).ToList();
            foreach (var button in buttons)
                button.Visible = supported.Contains(button);
        }

        /// <summary>
        /// The ambient options are edited only with the quality "Options from Settings" (3).
        /// </summary>
        private void ChangeAmbientOptions(int quality)
        {
            bool fromSettings = quality == 3;
            num_IndirectSS.Enabled = num_IndirectBounces.Enabled = num_IndirRays.Enabled = num_IndirectRes.Enabled = num_IndirectAcc.Enabled = fromSettings;
            lbl_amb.Visible = !fromSettings;
        }

        /// <summary>
        /// A Radiance render needs the group converted to Radiance (its model file in the job folder).
        /// </summary>
        private void CheckRadianceConversion(GROUPS group)
        {
            var md = new ModelDetails(uiBase.EntityBll.DocumentJobFolder, group, AggregateMethod.radAggregate);
            isConvertedToRadiance = File.Exists(md.AssetFilePath);
        }

        private void comboBox_RaytracingMethod_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboBox_RaytracingMethod.SelectedValue is RaytracingMethod method)
            {
                lastChosenRaytracingMethod = method;
                CustomizeControls(method, ImageType);
            }
        }

        private void button_settings_Click(object sender, EventArgs e)
        {
            // Switches between the settings tabs and the picture.
            tabControl_settings.Visible = !tabControl_settings.Visible;
            panel_PictureBoxHolder.Visible = !tabControl_settings.Visible;
        }

        #endregion

        #region Sky

        private void comboBox_Sky_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ignoreSkyChange || !(comboBox_Sky.SelectedValue is SkyType sky))
                return;
            // The date and hour matter only for skies with a sun.
            dateTimePicker1.Enabled = num_Hr.Enabled = num_Min.Enabled = sky != SkyType.CustomSkyImage;
            chk_skytext_CheckedChanged(null, null);
        }

        private void chk_skytext_CheckedChanged(object sender, EventArgs e)
        {
            button_skytext.Enabled = chk_skytext.Enabled && chk_skytext.Checked;
        }

        /// <summary>
        /// Picks the sky texture image.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog { Filter = "Images|*.hdr;*.png;*.jpg;*.jpeg;*.bmp|All files|*.*" })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                uiInputs.SkyTextureImagePath = dialog.FileName;
                lbl_skyimage.Text = dialog.FileName;
            }
        }

        #endregion

        #region Cameras

        private void cmb_Camera_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!(cmb_cadCams.SelectedValue is Camera cam))
                return;
            // The boxes hold drawing coordinates, which the render moves by the translation point;
            // the model views' cameras are moved already (GetAllCameras).
            var shift = _translationP?.ToLightVector() ?? LightVector.Zero;
            txt_Viewpos.Text = (cam.Position + shift).ToString(2, ',');
            txt_Viewdir.Text = (cam.LookAt + shift).ToString(2, ',');
            txt_viewAng.Text = cam.HorizontalFoV.ToString();
        }

        private void button_cameraRefresh_Click(object sender, EventArgs e)
        {
            LoadAllCameras();
        }

        private void checkBox_RenderAllCameras_CheckedChanged(object sender, EventArgs e)
        {
            button_MultipleCameras.Enabled = checkBox_RenderMultipleCameras.Checked;
        }

        /// <summary>
        /// Picks the model cameras rendered one after the other.
        /// </summary>
        private void button_MultipleCameras_Click(object sender, EventArgs e)
        {
            var cameras = cmb_cadCams.DataSource as List<Camera> ?? new List<Camera>();
            using (var frm = new SelectCamerasFrm(cameras))
            {
                if (frm.ShowDialog(this) == DialogResult.OK)
                    selectedCameras = frm.SelectedCameras;
            }
        }

        #endregion

        #region Shadow and glare options

        private void button_ShadowProposedColor_Click(object sender, EventArgs e)
        {
            uiBase.SetButtonColorFromDialog(button_ShadowProposedColor);
        }

        private void chk_combinedShadows_CheckedChanged(object sender, EventArgs e)
        {
            // A combined image holds every time step, so "new shadow only" does not apply.
            chk_NewShadowOnly.Enabled = !chk_combinedShadows.Checked;
        }

        /// <summary>
        /// 21 March, 21 June, 21 December, or all three (the start and end dates are then unused).
        /// The option restored by LoadUIData keeps the dates restored with it.
        /// </summary>
        private void comboBox_ShadowDates_SelectionIndexChanged(object sender, EventArgs e)
        {
            int year = DateTime.Now.Year;
            var dates = new[] { new DateTime(year, 3, 21), new DateTime(year, 6, 21), new DateTime(year, 12, 21) };
            int index = comboBox_ShadowDates.SelectedIndex;
            datetime_SolarSt.Enabled = datetime_SolarEnd.Enabled = index != 3;
            if (index >= 0 && index < dates.Length && !isLoadingUI)
                datetime_SolarSt.Value = datetime_SolarEnd.Value = dates[index];
        }

        private void chk_glarehours_CheckedChanged(object sender, EventArgs e)
        {
            num_GlareHr.Enabled = chk_glarehours.Checked;
        }

        private void chk_GlareDirSun_CheckedChanged(object sender, EventArgs e)
        {
            checkBox_DirectGlareFromSunReport.Enabled = checkBox_DirectGlareFromSunImage.Checked;
        }

        private void checkBox_UseRecommendedSettingsDGP_CheckedChanged(object sender, EventArgs e)
        {
            checkBox_GlareUseRecommendedSettings.Checked = checkBox_UseRecommendedSettingsDGP.Checked;
            SetGlareUseRecommendedSettings(sender, e);
        }

        /// <summary>
        /// Several DGP images: the end date, end time and minute step are used.
        /// </summary>
        private void checkBox_MultipleRenderDGP_CheckedChanged(object sender, EventArgs e)
        {
            dateTimePicker_DGP_EndDate.Enabled = numericUpDown_DGP_EndHour.Enabled = numericUpDown_DGP_EndMinute.Enabled =
                numericUpDown_DGP_MinuteStep.Enabled = checkBox_MultipleRenderDGP.Checked;
        }

        private void checkBox_ShowDegreeLines_CheckedChanged(object sender, EventArgs e)
        {
            checkBox_ShowDegreeTexts.Enabled = checkBox_ShowThreeDegreeLine.Enabled = checkBox_ShowVisorLine.Enabled =
                textBox_DegreeInterval.Enabled = comboBox_DegreeTextLocation.Enabled = checkBox_ShowDegreeLines.Checked;
        }

        #endregion

        #region Zoom and pan

        private void ZoomImage(double factor)
        {
            if (pictureBox.Image == null)
                return;
            pictureBox.Size = new Size(Math.Max(1, (int)(pictureBox.Width * factor)), Math.Max(1, (int)(pictureBox.Height * factor)));
        }

        private void button_ZoomIn_Click(object sender, EventArgs e)
        {
            ZoomImage(ZoomStep);
        }

        private void button_ZoomOut_Click(object sender, EventArgs e)
        {
            ZoomImage(1 / ZoomStep);
        }

        private void button_ResetZoom_Click(object sender, EventArgs e)
        {
            if (pictureBox.Image == null)
                return;
            pictureBox.Size = pictureBox.Image.Size;
            pictureBox.Location = Point.Empty;
        }

        /// <summary>
        /// Fits the whole image in the picture panel, keeping its proportions.
        /// </summary>
        private void button_BestFit_Click(object sender, EventArgs e)
        {
            if (pictureBox.Image == null)
                return;
            double scale = Math.Min((double)panel_PictureBoxHolder.ClientSize.Width / pictureBox.Image.Width,
                                    (double)panel_PictureBoxHolder.ClientSize.Height / pictureBox.Image.Height);
            pictureBox.Size = new Size(Math.Max(1, (int)(pictureBox.Image.Width * scale)), Math.Max(1, (int)(pictureBox.Image.Height * scale)));
            pictureBox.Location = Point.Empty;
        }

        private void RenderFrm_MouseWheel(object sender, MouseEventArgs e)
        {
            ZoomImage(e.Delta > 0 ? ZoomStep : 1 / ZoomStep);
        }

        private void pictureBox_ClientSizeChanged(object sender, EventArgs e)
        {
            if (originalImageWidth > 0)
                label_ZoomPercent.Text = $"{100.0 * pictureBox.Width / originalImageWidth:F0}%";
        }

        /// <summary>
        /// Dragging with the left button moves the image in its panel.
        /// </summary>
        private void pictureBox_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                lastMousePos = e.Location;
                return;
            }
            pictureBox.Left += e.X - lastMousePos.X;
            pictureBox.Top += e.Y - lastMousePos.Y;
        }

        private void pictureBox_MouseUp(object sender, MouseEventArgs e)
        {
            lastMousePos = e.Location;
        }

        #endregion
    }
}
