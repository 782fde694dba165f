/*
 * Edits the sky settings of a GPU render panel: sky type, environment map file, sun date and time,
 * sky brightness and virtual ground visibility. LoadUI fills the controls from an ImageDetails and
 * SaveUI writes them back. While the renderer runs, each UI handler updates the shared fields
 * datetime, skyrad, skytype, env_path and ground_vis and raises one of three pending flags.
 * ApplyNewUpdates pushes the flagged changes to gpuApp and then clears every flag. LoadUI must run
 * first, because it creates loc and sundetails, which SaveUI and ApplyNewUpdates use.
 */
using BridaNex;
using static BridaNex.Helper;
using ZENVELOR.CommonForms;
using ZENVELOR.UIBase;
using ZENVELORHelper;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ZENVELOR.Controls.GPUControls
{
    public partial class GPUSkyCtrl : GPUMainPanelCtrl
    {
        private bool ground_vis;
        /// <summary>
        /// Pending flags, together with the inherited changed flag; ApplyNewUpdates reads them and
        /// resets all three.
        /// </summary>
        private bool ground_vis_changed;
        private bool sunsky_changed;
        /// <summary>
        /// Working date and time built from the month and day sliders and the hour/minute control;
        /// seconds are always zero.
        /// </summary>
        private DateTime datetime;
        /// <summary>
        /// Holds a path only after an environment map file is picked and the file exists; the
        /// sun/sky and White/Black branches clear it again.
        /// </summary>
        private string env_path = string.Empty;
        private LocationDetails loc;
        private SkyType skytype;
        /// <summary>
        /// Sky brightness, equal to the slider value divided by 10 with a floor of 0.001, so a
        /// slider value of 15 gives 1.5.
        /// </summary>
        private double skyrad = 1.0;
        private SunLocation sundetails;


        #region constructor


        public GPUSkyCtrl()
        {
            InitializeComponent();
        }

        public GPUSkyCtrl(RenderWrapper gpuObj, ZENVELORBase uibase)
            : base(gpuObj, uibase)
        {
            InitializeComponent();
        }

        #endregion constructor


        #region load_buttonclick

        /// <summary>
        /// When nothing is selected in the sky list, PhysicalSunSky is used. Exposure comes
        /// straight from the slider divided by 10, without the 0.001 floor that skyrad has. The sun
        /// position is recalculated from the coordinates stored in sundetails and the current
        /// datetime.
        /// </summary>
        public override void SaveUI(ImageDetails settings)
        {
            settings.RemoveVirtualGround = !chk_addGround.Checked;
            settings.Skytype = cmb_sky.SelectedValue == null ? SkyType.PhysicalSunSky : (SkyType)cmb_sky.SelectedValue;
            // Tone mapping is switched on only for the PhysicalSunSky and Enviroment sky types.
            settings.Tonemapping = settings.Skytype == SkyType.PhysicalSunSky || settings.Skytype == SkyType.Enviroment;
            settings.Exposure = (double)colorSlider_skyrad.Value / 10.0;
            settings.LocalDatetime = datetime;
            sundetails.CalcSolarPositionAndIrradiance(
                sundetails.Longitude, sundetails.Latitude, sundetails.Timezone,
                datetime, settings.Skytype);
            settings.SunDir = sundetails.SolarPosition;
        }

        public override void LoadUI(ImageDetails settings)
        {
            try
            {
                // While this is true, cmb_sky_SelectedIndexChanged returns at once, so filling the
                // list does not mark anything as changed.
                isLoadingUI = true;
                loc = ProjectDetails.Instance.WeatherInfo.LocationInfo;
                sundetails = SunLocation.Create(loc);
                // This value is replaced by settings.LocalDatetime a few lines below.
                datetime = DateTime.Now;
                var list = new List<SkyType>() { SkyType.PhysicalSunSky, SkyType.Enviroment, SkyType.White, SkyType.Black, SkyType.PhysicalFrostedSky, SkyType.PhysicalPolishedSky,SkyType.PhysicalFrostedPolishedSky };
                UIHelper.AddBindingSourceToComboBoxForEnum(list, cmb_sky, "Value", "Key");
                // FindString matches the displayed text. If the stored sky type is not found, the
                // result is -1 and the first entry is selected instead.
                var index = cmb_sky.FindString(settings.Skytype.ToString());
                cmb_sky.SelectedIndex = index < 0 ? 0 : index;
                // Converts exposure to the slider scale, for example 2.5 becomes 25.
                colorSlider_skyrad.Value = (decimal)settings.Exposure * 10;
                datetime = settings.LocalDatetime;
                colorSlider_month.Value = datetime.Month;
                colorSlider_day.Value = datetime.Day;
                hourMinuteCtrl.HourLabel.BackColor = Color.FromArgb(75, 145, 173);
                hourMinuteCtrl.HourLabel.ForeColor = Color.White;
                hourMinuteCtrl.MinuteLabel.BackColor = Color.FromArgb(75, 145, 173);
                hourMinuteCtrl.MinuteLabel.ForeColor = Color.White;
                hourMinuteCtrl.Minute.Increment = decimal.One;
                hourMinuteCtrl.HourValue = datetime.Hour;
                hourMinuteCtrl.MinuteValue = datetime.Minute;
                hourMinuteCtrl.Hour.ValueChanged += HourOrMinuteChanged;
                hourMinuteCtrl.Minute.ValueChanged += HourOrMinuteChanged;
                // Runs the handlers directly so the labels, datetime and skyrad match the loaded
                // slider values. Month runs before day, so the day is checked against the loaded
                // month.
                colorSlider_month_Scroll(null, null);
                colorSlider_day_Scroll(null, null);
                colorSlider_skyrad_Scroll(null, null);
                HourOrMinuteChanged(null, null);
                chk_addGround.Checked = !settings.RemoveVirtualGround;
                // Discards the flags raised by the synchronising calls above, so loading does not
                // count as an edit.
                sunsky_changed = ground_vis_changed = changed = false;
                isLoadingUI = false;
                // Called only after isLoadingUI is cleared. For PhysicalSunSky or Enviroment this
                // sets changed and sunsky_changed again, so the next ApplyNewUpdates pushes the
                // loaded sky to the renderer.
                cmb_sky_SelectedIndexChanged(null, null);
            }
            catch (Exception exc)
            {
                Logger.Log(exc);
                MessageBox.Show(exc.Message);
            }
        }

        #endregion load_buttonclick


        #region functions

        /// <summary>
        /// Returns 0 if at least one update was sent and -1 otherwise, including when nothing is
        /// rendering. Updates go out in a fixed order: sky type, then sun position, then ground.
        /// The finally block clears the flags in every case, so edits made while not rendering are
        /// dropped.
        /// </summary>
        public override int ApplyNewUpdates()
        {
            var err = -1;
            try
            {
                if (gpuApp != null && gpuApp.IsRendering)
                {
                    if (changed)
                    {
                        gpuApp.SetSkyType(skytype, skyrad, env_path);
                        err = 0;
                    }
                    if (sunsky_changed)
                    {
                        // Uses loc's coordinates here, whereas SaveUI uses the coordinates held by
                        // sundetails.
                        sundetails.CalcSolarPositionAndIrradiance(
                        loc.Longitude, loc.Latitude, loc.Timezone,
                        datetime, skytype);
                        gpuApp.SetSunSky(sundetails.SolarPosition, skyrad, 0, 2D);
                        err = 0;
                    }
                    if (ground_vis_changed)
                    {
                        gpuApp.ShowVGround(ground_vis);
                        err = 0;
                    }
                }
            }
            finally
            {
                changed = false;
                ground_vis_changed = false;
                sunsky_changed = false;
            }
            return err;
        }

        #endregion functions


        #region ui_events

        /// <summary>
        /// The flag is reset first, so it ends true only if a non-blank path to an existing file is
        /// chosen while rendering. Each item is a string pair whose Value is the file path.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            changed = false;
            if (!isLoadingUI && gpuApp != null && gpuApp.IsRendering && cmb_env.DataSource != null && cmb_env.SelectedItem != null)
            {
                var p = ((KeyValuePair<string, string>)cmb_env.SelectedItem).Value;
                if (!string.IsNullOrWhiteSpace(p) && File.Exists(p))
                {
                    env_path = p;
                    changed = true;
                }
            }
        }

        private void cmb_sky_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isLoadingUI || cmb_sky.SelectedValue == null)
                return;
            var st = (SkyType)cmb_sky.SelectedValue;
            // Sun and environment skies turn on the date group and raise both flags. White and
            // Black turn it off and raise only changed. Every other type turns on the environment
            // list and leaves the decision to its handler.
            if (st == SkyType.PhysicalSunSky || st == SkyType.Enviroment)
            {
                skytype = st;
                colorSlider_skyrad.Value = (decimal)skyrad * 10;
                label_skyrad.Text = skyrad.ToString("F1");
                groupBox_sunsky.Enabled = true;
                cmb_env.Enabled = false;
                env_path = string.Empty;
                changed = true;
                sunsky_changed = true;
            }
            else
                if (st == SkyType.White || st == SkyType.Black)
            {
                //White/Black
                skytype = st;
                colorSlider_skyrad.Value = (decimal)skyrad * 10;
                label_skyrad.Text = skyrad.ToString("F1");
                groupBox_sunsky.Enabled = false;
                cmb_env.Enabled = false;
                env_path = string.Empty;
                changed = true;
            }
            else
            {
                groupBox_sunsky.Enabled = false;
                cmb_env.Enabled = true;
                comboBox1_SelectedIndexChanged(null, null);
            }
        }

        /// <summary>
        /// Records the ground state only while rendering, and tells listeners through an UpdateUI
        /// job carrying the dialog, the "Ground" key and the new visibility.
        /// </summary>
        private void chk_addGround_CheckedChanged(object sender, EventArgs e)
        {
            ground_vis_changed = false;
            if (gpuApp != null && gpuApp.IsRendering)
            {
                ground_vis = chk_addGround.Checked;
                ground_vis_changed = true;
                notificationEvents.OnNotify(this, new DrasaVan.Notification.JobArgs()
                {
                    Data = new object[] { GPUDlgFuncs.Sky, "Ground", ground_vis },
                    Status = JobStatus.UpdateUI
                });
            }
        }

        private void colorSlider_month_Scroll(object sender, ScrollEventArgs e)
        {
            var val = (int)colorSlider_month.Value;
            try
            {
                // Keeps the current day. If that day does not exist in the new month, the
                // constructor throws and the catch block uses the month's last day instead, so 31
                // Jan moved to February becomes 28 Feb, or 29 Feb in a leap year.
                datetime = new DateTime(datetime.Year, val, datetime.Day, datetime.Hour, datetime.Minute, 0);
            }
            catch
            {
                datetime = new DateTime(datetime.Year, val, DateTime.DaysInMonth(datetime.Year, val), datetime.Hour, datetime.Minute, 0);
            }
            label_month.Text = datetime.ToString("MMM");
            sunsky_changed = true;
        }

        private void colorSlider_day_Scroll(object sender, ScrollEventArgs e)
        {
            var val = (int)colorSlider_day.Value;
            try
            {
                // The slider allows 31. For months with fewer days the catch block uses the last
                // valid day, so 31 in April becomes 30.
                datetime = new DateTime(datetime.Year, datetime.Month, val, datetime.Hour, datetime.Minute, 0);
            }
            catch
            {
                datetime = new DateTime(datetime.Year, datetime.Month, DateTime.DaysInMonth(datetime.Year, datetime.Month), datetime.Hour, datetime.Minute, 0);
            }

            var lastDigit = datetime.Day % 10;
            // Days 11 to 13 take "th". Otherwise the last digit decides the suffix: 1st, 22nd,
            // 23rd, 30th.
            if (datetime.Day == 11 || datetime.Day == 12 || datetime.Day == 13)
                lastDigit = 0;
            var suffix = lastDigit == 1 ? "st" : lastDigit == 2 ? "nd" : lastDigit == 3 ? "rd" : "th";
            label_day.Text = string.Format("{0}{1}", datetime.Day, suffix);
            sunsky_changed = true;
        }

        private void HourOrMinuteChanged(object sender, EventArgs e)
        {
            var hr = hourMinuteCtrl.HourValue;
            var min = hourMinuteCtrl.MinuteValue;

            // DateTime accepts hours only from 0 to 23, so a value of 24 is stored as 23:59.
            if (hr == 24)
            {
                hr = 23; min = 59;
            }

            datetime = new DateTime(datetime.Year, datetime.Month, datetime.Day,
               hr, min, 0);
            sunsky_changed = true;
        }

        private void colorSlider_skyrad_Scroll(object sender, ScrollEventArgs e)
        {
            // The slider range of 0 to 400 maps to 0 to 40. A value of 0 is raised to 0.001, which
            // the label shows as "0.0".
            var val = (float)colorSlider_skyrad.Value / 10f;
            if (val < 0.001)
            {
                val = 0.001F;
            }
            skyrad = val;
            label_skyrad.Text = val.ToString("F1");
            // Only changed is raised, because ApplyNewUpdates sends skyrad through SetSkyType.
            changed = true;
        }

        #endregion ui_events
    }
}
