/*
 * Runs a shadow study on the GPU renderer. A date range, a time step and the project location are
 * turned into a list of sun positions, and each one is rendered in turn for a set number of
 * iterations; a snapshot can be saved for each position, and the snapshots can be gathered into a
 * PDF. LoadUI fills the controls from saved settings, SaveUI writes them back, and
 * ResetShadowTimes rebuilds the job list whenever the dates, times or step change. Once PlayButton
 * starts a run, each call to ApplyNewUpdates moves the sun and advances currentJobIndex, and
 * ShowProgress reports progress; when all jobs are done it calls PlayButton(false), which either
 * stops the run or begins a second pass. When both groups are selected, the run is split into an
 * Existing pass and a New pass, tracked by nextGroupForBothRendering, and each group's model is
 * loaded through a notification.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using BridaNex;
using static BridaNex.Helper;
using ZENVELORHelper;
using ZENVELOR.Properties;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using ZENVELOR.CommonForms;
using ZENVELOR.UIBase;
using ZENVELOR.WPFControls.View;
namespace ZENVELOR.Controls.GPUControls
{
    public partial class GPUShadowCtrl : GPUMainPanelCtrl
    {
        /// <summary>
        /// Mirrors the Add Header box. DrawHeader returns the bitmap untouched when this is false,
        /// and CreatePDF drops captions when it is true because the header already labels each
        /// image.
        /// </summary>
        private bool addHeader = false;
        private bool saveToFile = false;
        /// <summary>
        /// Read by ShowProgress when a run completes, to decide whether to build the PDF.
        /// </summary>
        private bool createPDF = false;
        /// <summary>
        /// True from the start of a run until it is stopped, and PlayButton toggles it.
        /// ApplyNewUpdates sets sun positions and takes snapshots only while it is set.
        /// </summary>
        private bool isShadowBeingRendered = false;
        /// <summary>
        /// Chooses ShadowsNewOnly over Shadows as the image mode in ApplyNewUpdates.
        /// </summary>
        private bool isNewShadow = false;
        /// <summary>
        /// Becomes true when the last combo item (all three dates) is chosen. ResetShadowTimes then
        /// pins both ends of the range and hops between dates once the sun sets.
        /// </summary>
        private bool allEquinoxDates = false;
        /// <summary>
        /// Raised while the date combo sets the pickers itself, so the pickers' shared ValueChanged
        /// handler does not rebuild the job list midway; the combo handler rebuilds it once at the
        /// end.
        /// </summary>
        private bool shadowDateChanging = false;

        /// <summary>
        /// Starts true and is cleared at the end of LoadUI and after every ApplyNewUpdates, so each
        /// new intensity is pushed to the renderer once.
        /// </summary>
        private bool intensityChanged = true;

        /// <summary>
        /// step is the number of minutes between jobs, and frames is the render iteration at which
        /// a job is finished. totalJobs equals the number of entries in datesAndLocations, and
        /// currentJobIndex is the job now rendering.
        /// </summary>
        private int step = 60, frames = 200, totalJobs = 1, currentJobIndex = 0;
        private double shadowIntensity = 1D;
        /// <summary>
        /// -1 means no two-pass run. New means the Existing pass is running and New comes next.
        /// BOTH means the New pass is running and the selection returns to BOTH when it ends.
        /// </summary>
        private GROUPS nextGroupForBothRendering = (GROUPS)(-1);

        /// <summary>
        /// Set in LoadUI. ResetShadowTimes and the date combo handler use it to compute sun
        /// positions, so they need LoadUI to have run first.
        /// </summary>
        private SunLocation sundetails;
        private LocationDetails loc;

        private DateTime start_datetime = DateTime.MinValue, end_datetime = DateTime.MinValue;
        /// <summary>
        /// One entry per job: the local time and the sun vector at that time. Only times with the
        /// sun above the horizon are kept, and entries are indexed by currentJobIndex.
        /// </summary>
        private List<Tuple<DateTime, LightVector>> datesAndLocations;
        /// <summary>
        /// For each group, the saved image file name (with extension) and its caption, gathered
        /// during a run for CreatePDF and recreated when a run is started.
        /// </summary>
        private Dictionary<GROUPS, List<Tuple<string, string>>> imagePathsByGroup;

        private RenderWrapper gpuShadowApp;

        public GPUShadowCtrl()
        {
            InitializeComponent();
        }

        public GPUShadowCtrl(RenderWrapper gpuObj, ZENVELORBase uibase) : base(gpuObj, uibase)
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Returns the ImageDetails that LoadUI rebuilds on each call and that ApplyNewUpdates
        /// renames before each snapshot.
        /// </summary>
        public override ImageDetails ImageDetails { get { return imageDetails; } }

        public override void LoadUI(ImageDetails settings)
        {
            // Keeps the slider, picker and combo handlers from acting while the controls are set
            // here. The checkbox and frames handlers still run, which is how createPDF and frames
            // get their values.
            isLoadingUI = true;

            //  Set Equinox Date control
            if (settings.RunAllDates)
            {
                // Assigned only when RunAllDates is set; otherwise the field keeps its current
                // value.
                allEquinoxDates = settings.RunAllDates;
                comboBox_EquinoxDates.SelectedIndex = 3;
            }
            else
            {
                // Picks the combo item for the month that both saved times share. If the two
                // months differ or match no item, the selection stays as it was.
                if (settings.ShadowTestStartTime.Month == 3 && settings.ShadowTestEndTime.Month == 3)
                    comboBox_EquinoxDates.SelectedIndex = 0;
                else if (settings.ShadowTestStartTime.Month == 6 && settings.ShadowTestEndTime.Month == 6)
                    comboBox_EquinoxDates.SelectedIndex = 1;
                else if (settings.ShadowTestStartTime.Month == 12 && settings.ShadowTestEndTime.Month == 12)
                    comboBox_EquinoxDates.SelectedIndex = 2;
            }

            // Must come before the ResetShadowTimes call below, which needs the location and the
            // sun calculator.
            loc = ProjectDetails.Instance.WeatherInfo.LocationInfo;
            sundetails = SunLocation.Create(loc);

            if (settings.ShadowMultiplier < 0.001)
                settings.ShadowMultiplier = 0.001;

            shadowIntensity = settings.ShadowMultiplier;
            // The slider runs from 0 to 100 in tenths of intensity, so an intensity of 1.0 puts it
            // at 10.
            colorSlider1.Value = (decimal)shadowIntensity * 10;
            label_ShadowBrightnessValue.Text = shadowIntensity.ToString("F1");

            if (settings.ShadowFrames < 1)
                settings.ShadowFrames = 200;
            textBox_ShadowFrames.Text = settings.ShadowFrames.ToString();
            // Rebuilt on each load with OpenImage off, so saved snapshots are not opened.
            imageDetails = new ImageDetails("", "image", ".png", BridaNex.Helper.ImageMode.Shadows, false, false, 1D, false, shadowIntensity, false);
            imageDetails.OpenImage = false;

            step = (int)num_step.Value;

            DlgMode = GPUDlgFuncs.Shadow;
            start_datetime = settings.ShadowTestStartTime;
            end_datetime = settings.ShadowTestEndTime;
            dateTimePicker_start.Value = start_datetime;
            dateTimePicker_End.Value = end_datetime;
            hourMinuteCtrl_StartDate.HourLabel.BackColor = Color.FromArgb(75, 145, 173);
            hourMinuteCtrl_StartDate.HourLabel.ForeColor = Color.White;
            hourMinuteCtrl_EndDate.HourLabel.BackColor = Color.FromArgb(75, 145, 173);
            hourMinuteCtrl_EndDate.HourLabel.ForeColor = Color.White;
            hourMinuteCtrl_StartDate.MinuteLabel.BackColor = Color.FromArgb(75, 145, 173);
            hourMinuteCtrl_StartDate.MinuteLabel.ForeColor = Color.White;
            hourMinuteCtrl_EndDate.MinuteLabel.BackColor = Color.FromArgb(75, 145, 173);
            hourMinuteCtrl_EndDate.MinuteLabel.ForeColor = Color.White;
            hourMinuteCtrl_StartDate.Minute.Increment = 5;
            hourMinuteCtrl_EndDate.Minute.Increment = 5;
            hourMinuteCtrl_StartDate.HourValue = start_datetime.Hour;
            hourMinuteCtrl_StartDate.MinuteValue = start_datetime.Minute;
            hourMinuteCtrl_EndDate.HourValue = end_datetime.Hour;
            hourMinuteCtrl_EndDate.MinuteValue = end_datetime.Minute;
            // Setting num_step raises the shared date handler, which returns at once because
            // isLoadingUI is set.
            num_step.Value = settings.ShadowTestStep;
            bigCheckBox_NewShadowOnly.Checked = settings.NewShadowOnly;
            bigCheckBox_AddHeader.Checked = addHeader = settings.ShadowAddHeader;
            bigCheckBox_SaveToFile.Checked = saveToFile = settings.ShadowSaveToFile;
            // createPDF is not assigned here; it follows through this box's CheckedChanged
            // handler.
            bigCheckBox_CreatePdf.Checked = settings.ShadowCreatePDF;

            // Header and PDF options only apply to saved images, so they are enabled only when
            // saving is on.
            bigCheckBox_AddHeader.Enabled = bigCheckBox_CreatePdf.Enabled = bigCheckBox_SaveToFile.Checked;

            // The date handlers were suppressed, so the job list is built once here from the final
            // control values.
            ResetShadowTimes();
            
            // Clears the flags set while loading, including changed from the New Shadow Only
            // handler, so the renderer is not reconfigured until the user acts.
            intensityChanged = isShadowBeingRendered = changed = isLoadingUI = false;
        }

        public override void SaveUI(ImageDetails settings)
        {
            // Reverses LoadUI's scaling: a slider value of 25 saves 2.5, and a slider value of 0
            // is stored as the 0.001 floor.
            settings.ShadowMultiplier = (double)colorSlider1.Value / 10D;
            if (settings.ShadowMultiplier < 0.001)
                settings.ShadowMultiplier = 0.001;
            // 200 is passed as the fallback, matching the designer default.
            settings.ShadowFrames = textBox_ShadowFrames.Text.Parse<int>(200);
            // These are the normalised times from ResetShadowTimes: already put in order, and with
            // hour 24 turned into 23:59.
            settings.ShadowTestStartTime = start_datetime;
            settings.ShadowTestEndTime = end_datetime;
            settings.ShadowTestStep = (int)num_step.Value;
            settings.RunAllDates = allEquinoxDates;
            settings.NewShadowOnly = bigCheckBox_NewShadowOnly.Checked;
            settings.ShadowAddHeader = bigCheckBox_AddHeader.Checked;
            settings.ShadowSaveToFile = bigCheckBox_SaveToFile.Checked;
            settings.ShadowCreatePDF = bigCheckBox_CreatePdf.Checked;
        }

        /// <summary>
        /// Refreshes the status bar during a run. Returns the label text, and clears showProgress
        /// once the run is over.
        /// </summary>
        public override string ShowProgress(ToolStripProgressBar progressBar, ref bool showProgress)
        {
            string progress = "";
            // Skipped when no job could be built (totalJobs is 0); see the else branch.
            if (currentJobIndex >= 0 && totalJobs > 0)
            {
                // Percentage of jobs done, capped at 100: job 3 of 12 gives 25.
                progressBar.Value = Math.Min(100, (int)((double)currentJobIndex / totalJobs * 100.0));
                // The count check keeps the label from reading past the list after the last job
                // has advanced currentJobIndex.
                if (isShadowBeingRendered && datesAndLocations.HasElement() && datesAndLocations.Count > currentJobIndex)
                {
                    var dateTimeObj = datesAndLocations[currentJobIndex].Item1;
                    progress = $"{dateTimeObj:dd-MMM HH-mm} ({currentJobIndex} of {totalJobs})";
                }

                // The run is complete. The bar and the index are reset before PlayButton(false),
                // which either starts the New pass of a two-pass run or ends the run.
                if (progressBar.Value >= progressBar.Maximum)
                {
                    progress = "";
                    showProgress = false;
                    currentJobIndex = 0;
                    progressBar.Value = 0;
                    // New still pending means only the Existing pass has ended. The PDF therefore
                    // waits for the second pass, when imagePathsByGroup holds both lists.
                    if (nextGroupForBothRendering == GROUPS.New)
                    {
                        progress = "Rendering Existing Shadows...";
                    }
                    else if (createPDF)
                        CreatePDF();

                    PlayButton(false);
                    runningControl = null;
                }
            }
            else if (!isShadowBeingRendered)
            {
                // Nothing is rendering and there are no jobs, so the progress display is cleared.
                showProgress = false;
                currentJobIndex = 0;
                progressBar.Value = 0;
                progress = "";
            }

            return progress;
        }

        public override int ApplyNewUpdates()
        {
            // Returns 1 when the previous sky is restored and 0 when intensity changed or a job
            // finished; otherwise it returns -1, including after an exception.
            int status = -1;
            try
            {
                // changed is raised by PlayButton and by the New Shadow Only box; the finally
                // block clears it, so the mode switch happens once.
                if (changed) //  User wants to change other UI items.
                {
                    if (isShadowBeingRendered)
                    {
                        // Shadow mode uses a solar sky, with the radiance and environment file
                        // that were saved when the run began.
                        gpuApp.ImageMode = isNewShadow ? ImageMode.ShadowsNewOnly : ImageMode.Shadows;
                        gpuApp.SetSkyType(SkyType.Solar, old_skyrad, old_envfile);
                        gpuApp.SetShadowIntensity(shadowIntensity);
                    }
                    else //  Switch back previous rendering  
                    {
                        // The run has stopped: the sky saved by PlayButton is restored, and the
                        // sun as well if that sky was solar.
                        status = 1;
                        gpuApp.ImageMode = ImageMode.Normal;
                        gpuApp.SetSkyType(old_skytype, old_skyrad, old_envfile);
                        if (old_skytype == SkyType.Solar)
                            gpuApp.SetSunSky(old_sundir, old_skyrad, old_overcast, 2D);
                    }
                }

                if (isShadowBeingRendered) //  New calcs required here...
                {
                    if (intensityChanged)
                    {
                        gpuApp.SetShadowIntensity(shadowIntensity);
                        status = 0;
                    }

                    if (datesAndLocations.HasElement())
                    {
                        if (datesAndLocations.Count > currentJobIndex)
                        {
                            // At iteration 0 (just after Restart) or past frames, the current
                            // job's sun direction is applied with an overcast of 0. Reaching
                            // exactly frames iterations marks the job as done.
                            if (gpuApp.Iteration == 0 || gpuApp.Iteration > frames)
                            {
                                var solarlocation = datesAndLocations[currentJobIndex].Item2;
                                gpuApp.SetSunSky(solarlocation, old_skyrad, 0, 2D);
                            }
                            else if (gpuApp.Iteration == frames)
                            {
                                // Requests a snapshot named from the job time and group in the
                                // form dd-MMM HH-mm followed by a dash and the group. With the PDF
                                // option on, the file name and a caption are queued under that
                                // group.
                                if (saveToFile)
                                {
                                    GPUMainPanelCtrl.SnapshotRequest = true;
                                    var date = datesAndLocations[currentJobIndex].Item1;
                                    imageDetails.OpenImage = false;
                                    imageDetails.Name = $"{date:dd-MMM HH-mm}-{GPUMainPanelCtrl.selectedGroup}";
                                    if (createPDF)
                                    {
                                        var tuple = Tuple.Create(imageDetails.Name + imageDetails.Extension, $"{date:dd MMM HH:mm} {GPUMainPanelCtrl.selectedGroup}");
                                        imagePathsByGroup[GPUMainPanelCtrl.selectedGroup].Add(tuple);
                                    }
                                }
                                // Moves on to the next job. Once this passes the last job,
                                // ShowProgress reaches 100% and ends the run.
                                currentJobIndex++;
                                status = 0;
                            }
                        }
                        else
                        {
                            // Past the last job the list is emptied, so later calls do nothing
                            // until ResetShadowTimes rebuilds it.
                            datesAndLocations = new List<Tuple<DateTime, LightVector>>();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                status = -1;
                Logger.Log(ex, "", LogCategory.Error);
            }
            finally
            {
                // Both flags are cleared even after a failure, so a failing change is not retried
                // on every call.
                changed = false;
                intensityChanged = false;
            }
            return status;
        }

        /// <summary>
        /// Starts or stops a run. When ShowProgress calls it with false, it also chains the passes
        /// of a BOTH run.
        /// </summary>
        public override int PlayButton(bool buttonPressed)
        {
            // Stays true except when moving on to the New pass, so the sky saved at the start of
            // the run is not overwritten by the shadow sky.
            bool isNormalRendering = true;

            if (buttonPressed)
            {
                // Stop was pressed mid-run: if a two-pass run is underway, the selection goes back
                // to BOTH and that model is reloaded.
                if (isShadowBeingRendered)
                {
                    if (nextGroupForBothRendering != (GROUPS)(-1))
                    {
                        GPUMainPanelCtrl.selectedGroup = GROUPS.BOTH;
                        nextGroupForBothRendering = (GROUPS)(-1);
                        LoadModelForGroup(GROUPS.BOTH);
                    }
                }
                else
                {
                    // Start was pressed: the image lists are created fresh. A BOTH selection is
                    // split into an Existing pass first, with New queued next.
                    imagePathsByGroup = new Dictionary<GROUPS, List<Tuple<string, string>>>();
                    if (GPUMainPanelCtrl.selectedGroup == GROUPS.BOTH && nextGroupForBothRendering == (GROUPS)(-1))
                    {
                        GPUMainPanelCtrl.selectedGroup = GROUPS.EXISTING;
                        nextGroupForBothRendering = GROUPS.New;
                        LoadModelForGroup(GROUPS.EXISTING);
                    }
                    imagePathsByGroup[GPUMainPanelCtrl.selectedGroup] = new List<Tuple<string, string>>();
                }
            }
            else
            {
                // Reached when ShowProgress calls this after a pass ends.
                if (nextGroupForBothRendering == GROUPS.New)
                {
                    // The Existing pass is done. Clearing isShadowBeingRendered makes the toggle
                    // below start again rather than stop, now for the New group, whose model loads
                    // on a background task.
                    isNormalRendering = false;
                    isShadowBeingRendered = false;
                    GPUMainPanelCtrl.selectedGroup = GROUPS.New;
                    nextGroupForBothRendering = GROUPS.BOTH;
                    imagePathsByGroup[GPUMainPanelCtrl.selectedGroup] = new List<Tuple<string, string>>();
                    Task.Run(() => { LoadModelForGroup(GPUMainPanelCtrl.selectedGroup); });
                }
                else if (nextGroupForBothRendering == GROUPS.BOTH)
                {
                    // The New pass is done: the selection returns to BOTH, and the toggle below
                    // stops the run.
                    GPUMainPanelCtrl.selectedGroup = GROUPS.BOTH;
                    nextGroupForBothRendering = (GROUPS)(-1);
                    Task.Run(() => { LoadModelForGroup(GPUMainPanelCtrl.selectedGroup); });
                }
            }

            int nextOp;
            // The toggle returns 0 on stop and 1 on start, and swaps the button image to match.
            if (isShadowBeingRendered)
            {
                nextOp = 0;
                isShadowBeingRendered = false;
                btn_Start.BackgroundImage = Resources.play;
            }
            else
            {
                nextOp = 1;
                isShadowBeingRendered = true;
                btn_Start.BackgroundImage = Resources.stop;

                if (isNormalRendering)
                {
                    // Saves the current sky and sun so ApplyNewUpdates can restore them when the
                    // run stops; a radiance of 0 or less is saved as 1.
                    gpuApp.GetSkySunParams(out old_skytype, out old_envfile, out old_sundir, out old_overcast, out old_skyrad);
                    if (old_skyrad <= 0)
                        old_skyrad = 1;
                }
            }
            // Every toggle restarts the renderer, rebuilds the job list from index 0, and raises
            // changed so the next ApplyNewUpdates switches the image mode.
            gpuApp.Restart();
            ResetShadowTimes();
            changed = true;

            return nextOp;
        }

        public override void PlayButtonVisibility()
        {
            btn_Start.Visible = true;
        }

        /// <summary>
        /// With Add Header on, builds a header the size of the image from the snapshot name and the
        /// model name, then combines it with a copy of the image. If no header is produced, the
        /// image is returned as it is.
        /// </summary>
        public override Bitmap DrawHeader(Bitmap bmp)
        {
            if (!addHeader)
                return bmp;

            ImageHelper imageHelper = new ImageHelper(bmp.Width, bmp.Height);
            imageHelper.LoadHeader(true);

            var combined = imageHelper.DrawHeader(imageDetails.Name, uiBase.EntityBll.ModelName, false);
            return combined != null
                ? ImageHelper.Combine(new List<Bitmap>(2) { combined, (Bitmap)bmp.Clone() }, false, true)
                : bmp;
        }

        /// <summary>
        /// Builds one PDF from the snapshots queued during the run. The file goes in the job folder
        /// under imageDetails.Folder and is named from the start and end times.
        /// </summary>
        private void CreatePDF()
        {
            try
            {
                var imagePaths = new List<string>();
                var imageCaptions = new List<string>();
                var folderPath = Path.Combine(uiBase.EntityBll.DocumentJobFolder, imageDetails.Folder);
                var fileName = $"ShadowTest-{start_datetime:dd-MMM-HH-mm}-To-{end_datetime:dd-MMM-HH-mm}.pdf";
                var pdfPath = Path.Combine(folderPath, fileName);
                // DeleteFile returning false is taken to mean the PDF is open elsewhere, so the
                // user is asked to close it before going on.
                if (!FileHelper.DeleteFile(pdfPath))
                    SELLARIOMessageBox.ShowWarning("Pdf file is already open", $"The file {fileName} is already open.\nPlease close the file and Press Ok");
                if (imagePathsByGroup.Count == 1) //  Only Existing Shadows or New Shadows Only will be there. If new shadows only, prefix will be new shadows else existing
                {
                    foreach (var item in imagePathsByGroup[GPUMainPanelCtrl.selectedGroup])
                    {
                        imagePaths.Add(Path.Combine(folderPath, item.Item1));
                        imageCaptions.Add(item.Item2);
                    }
                }
                else if (imagePathsByGroup.ContainsKey(GROUPS.EXISTING) && imagePathsByGroup.ContainsKey(GROUPS.New)) //  Both shadows. Existing shadows first, New shadows 2nd
                {
                    var existingShadowPaths = imagePathsByGroup[GROUPS.EXISTING];
                    var newShadowPaths = imagePathsByGroup[GROUPS.New];
                    // Pages alternate by index, each Existing image followed by the New image for
                    // the same time, because both passes use the same job list.
                    for (var i = 0; i < existingShadowPaths.Count; ++i)
                    {
                        var existingShadow = existingShadowPaths[i].Item1;
                        var newShadow = newShadowPaths[i].Item1;
                        imagePaths.Add(Path.Combine(folderPath, existingShadow));
                        imagePaths.Add(Path.Combine(folderPath, newShadow));
                        imageCaptions.Add(existingShadowPaths[i].Item2);
                        imageCaptions.Add(newShadowPaths[i].Item2);
                    }
                }

                // A header drawn into each image would repeat the captions, so no captions are
                // passed.
                if (addHeader)
                    imageCaptions = null;

                PDFHelper.Create(pdfPath, imagePaths.ToArray(), imageCaptions);
            }
            catch (Exception)
            {
                MessageBox.Show("Error occurred when creating PDF...");
            }
        }

        #region GPUApp Load Model

        /// <summary>
        /// Asks the listener of notificationEvents to load the model for the group, as a
        /// RenderLoadmodel job in General mode.
        /// </summary>
        private void LoadModelForGroup(GROUPS group)
        {
            JobArgs args = new JobArgs() { Data = new object[] { ZENVELOR.CommonForms.GPUDlgFuncs.General, group }, Status = JobStatus.RenderLoadmodel };
            notificationEvents.OnNotify(this, args);
        }
        #endregion

        #region UI Events

        /// <summary>
        /// The slider steps by 1, so intensity moves in tenths: 25 gives 2.5, and 0 is raised to
        /// 0.001 and shown as 0.0. intensityChanged makes the next ApplyNewUpdates send the new
        /// value.
        /// </summary>
        private void colorSlider1_Scroll(object sender, ScrollEventArgs e)
        {
            if (isLoadingUI)
                return;

            shadowIntensity = (float)colorSlider1.Value / 10F;
            if (shadowIntensity < 0.001)
                shadowIntensity = 0.001;
            label_ShadowBrightnessValue.Text = shadowIntensity.ToString("F1");
            intensityChanged = true; 
        }

        /// <summary>
        /// frames is the iteration at which ApplyNewUpdates treats a job as finished, so a larger
        /// count means more iterations per job.
        /// </summary>
        private void txt_frames_TextChanged(object sender, EventArgs e)
        {
            // Text that does not parse, or a count below 1, falls back to 200, the designer default.
            if (!int.TryParse(textBox_ShadowFrames.Text, out frames) || frames < 1)
                frames = 200;
        }

        /// <summary>
        /// Headers and PDFs are only made from saved images, so their boxes are enabled or disabled
        /// with this one.
        /// </summary>
        private void bigCheckBox_SaveToFile_CheckedChanged(object sender, EventArgs e)
        {
            saveToFile = bigCheckBox_SaveToFile.Checked;
            bigCheckBox_AddHeader.Enabled = bigCheckBox_CreatePdf.Enabled = saveToFile;
        }

        /// <summary>
        /// Shared by both date pickers and the step box. It returns early while LoadUI or the combo
        /// handler set values, since each of those rebuilds the job list itself.
        /// </summary>
        private void dateTimePicker_End_ValueChanged(object sender, EventArgs e)
        {
            if (isLoadingUI || shadowDateChanging)
                return;

            // All-dates mode stays on only if the last combo item is still selected.
            allEquinoxDates = comboBox_EquinoxDates.SelectedIndex == comboBox_EquinoxDates.Items.Count - 1;
            ResetShadowTimes();
            // Also makes the next ApplyNewUpdates resend the intensity and return 0.
            intensityChanged = true;
        }

        /// <summary>
        /// Rebuilds datesAndLocations and totalJobs from the pickers' dates, the hour and minute
        /// controls and num_step. Only times when the sun is up are kept, and currentJobIndex is
        /// reset to 0.
        /// </summary>
        private void ResetShadowTimes()
        {
            int startHour = hourMinuteCtrl_StartDate.HourValue;
            int startMinute = hourMinuteCtrl_StartDate.MinuteValue;

            // Hour 24 is not a valid DateTime hour, so it becomes 23:59.
            if (startHour == 24)
            {
                startHour = 23;
                startMinute = 59;
            }
            int endHour = hourMinuteCtrl_EndDate.HourValue;
            int endMinute = hourMinuteCtrl_EndDate.MinuteValue;
            if (endHour == 24)
            {
                endHour = 23;
                endMinute = 59;
            }

            start_datetime = new DateTime(dateTimePicker_start.Value.Year, dateTimePicker_start.Value.Month, dateTimePicker_start.Value.Day, startHour, startMinute, 0);
            end_datetime = new DateTime(dateTimePicker_End.Value.Year, dateTimePicker_End.Value.Month, dateTimePicker_End.Value.Day, endHour, endMinute, 0);

            // All-dates mode fixes the range to run from day 21 of month 3 to day 21 of month 12,
            // at 03:00, in the start picker's year, unless the pickers are already on those days.
            if (allEquinoxDates)
            {
                if (start_datetime.Month != 3 || start_datetime.Day != 21)
                    start_datetime = new DateTime(dateTimePicker_start.Value.Year, 3, 21, 3, 0, 0);
                if (end_datetime.Month != 12 || end_datetime.Day != 21)
                    end_datetime = new DateTime(dateTimePicker_start.Value.Year, 12, 21, 3, 0, 0);
            }

            // A reversed range is swapped, not rejected.
            if (start_datetime > end_datetime)
            {
                var tempDate = start_datetime;
                start_datetime = end_datetime;
                end_datetime = tempDate;
            }

            totalJobs = 0;
            step = (int)num_step.Value;

            // num_step allows 0, which would never advance the loop, so 0 is treated as 60.
            if (step == 0)
                step = 60;

            if (step > 0)
            {
                var tempStart = start_datetime;
                datesAndLocations = new List<Tuple<DateTime, LightVector>>();
                while (tempStart <= end_datetime)
                {
                    sundetails.CalcSolarPositionAndIrradiance(loc.Longitude, loc.Latitude, loc.Timezone, tempStart, SkyType.Solar);
                    // Before sunrise the sun's height rises, so the time moves on one step at a
                    // time until the sun is above the horizon. After sunset the height falls, and
                    // the first fall ends this loop, as does passing the end time.
                    while (sundetails.SolarPosition.Z < double.Epsilon)
                    {
                        tempStart = tempStart.AddMinutes(step);
                        if (tempStart > end_datetime)
                            break;

                        var z = sundetails.SolarPosition.Z;
                        sundetails.CalcSolarPositionAndIrradiance(loc.Longitude, loc.Latitude, loc.Timezone, tempStart, SkyType.Solar);
                        
                        if (sundetails.SolarPosition.Z - z < 0)
                            break;
                    }

                    // The sun is still below the horizon, so the day is over. A single-range run
                    // stops here, while all-dates mode jumps to 03:00 on the next date, judged
                    // from the time one step earlier.
                    if (sundetails.SolarPosition.Z < double.Epsilon)
                    {
                        if (!allEquinoxDates)
                            break;

                        //  Jump to the next of the three dates once the sun has set
                        var lastDate = tempStart.AddMinutes(-1 * step);
                        if (lastDate.Month == 3 && lastDate.Day == 21)
                            tempStart = new DateTime(tempStart.Year, 6, 21, 3, 0, 0);
                        else if (lastDate.Month == 6 && lastDate.Day == 21)
                            tempStart = new DateTime(tempStart.Year, 12, 21, 3, 0, 0);
                    }
                    else
                    {
                        // Example: a 60-minute step from 06:00 to 18:00, with the sun up from just
                        // before 07:00 to just before 18:00, gives entries from 07:00 to 17:00,
                        // which is eleven jobs.
                        datesAndLocations.Add(Tuple.Create(tempStart, sundetails.SolarPosition));
                        tempStart=tempStart.AddMinutes(step);
                        totalJobs++;
                    }
                }
            }

            currentJobIndex = 0;
        }

        /// <summary>
        /// changed makes the next ApplyNewUpdates reapply the image mode.
        /// </summary>
        private void bigCheckBox_NewShadowOnly_CheckedChanged(object sender, EventArgs e)
        {
            isNewShadow = bigCheckBox_NewShadowOnly.Checked;
            changed = true;
        }

        /// <summary>
        /// Sets both pickers to the chosen date in the current year, and the hour controls to the
        /// estimated sunrise and sunset hours. For all three dates, the end becomes day 21 of month
        /// 12, with the sunset hour of that day.
        /// </summary>
        private void cmb_equnoxDates_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isLoadingUI)
                return;

            allEquinoxDates = false;
            shadowDateChanging = true;

            // Index 0 and the last item both start on day 21 of month 3.
            DateTime startDateTime = new DateTime(DateTime.Now.Year, 3, 21);
            if (comboBox_EquinoxDates.SelectedIndex == 1)// 21st June
                startDateTime = new DateTime(DateTime.Now.Year, 6, 21);
            else if (comboBox_EquinoxDates.SelectedIndex == 2)//  21st December
                startDateTime = new DateTime(DateTime.Now.Year, 12, 21);

            dateTimePicker_start.Value = dateTimePicker_End.Value = startDateTime;

            //  Find Sunrise and sunset...
            int startTime = -1, endTime = -1;
            // Samples the sun at half past each hour, from 01:30 to 23:30. The first sample above
            // 0.01 sets the start hour, and the first sample below it after that sets the end
            // hour: if 06:30 is the first above and 18:30 the first below, the hours are 6 and 18.
            for (int i = 1; i <= 23; i++)
            {
                var toDate = startDateTime.AddHours(i);
                var totalTime = toDate.AddMinutes(30);
                sundetails.CalcSolarPositionAndIrradiance(sundetails.Longitude, sundetails.Latitude, sundetails.Timezone, totalTime, SkyType.Solar);
                if (startTime == -1 && sundetails.SolarPosition.Z > 0.01)
                {
                    startTime = totalTime.Hour;
                }
                if (startTime != -1 && sundetails.SolarPosition.Z < 0.01)
                {
                    endTime = totalTime.Hour;
                    break;
                }
            }
            // If no sunrise or sunset is found, 8 and 18 are used.
            if (startTime == -1)
                startTime = 8;
            if (endTime == -1)
                endTime = 18;

            hourMinuteCtrl_StartDate.HourValue = startTime;
            hourMinuteCtrl_EndDate.HourValue = endTime;

            // Only the end hour is taken from the last date; the start hour stays that of the
            // first date.
            if (comboBox_EquinoxDates.SelectedIndex == comboBox_EquinoxDates.Items.Count-1)
            {
                //  All three dates
                DateTime endDateTime = new DateTime(DateTime.Now.Year, 12, 21);
                dateTimePicker_End.Value = endDateTime;  

                startTime = -1; 
                endTime = -1;
                for (int i = 1; i <= 23; ++i)
                {
                    var toDate = endDateTime.AddHours(i);
                    var totalTime = toDate.AddMinutes(30);
                    sundetails.CalcSolarPositionAndIrradiance(sundetails.Longitude, sundetails.Latitude, sundetails.Timezone, totalTime, SkyType.Solar);
                    if (startTime == -1 && sundetails.SolarPosition.Z > 0.01)
                    {
                        startTime = totalTime.Hour;
                    }
                    if (startTime != -1 && sundetails.SolarPosition.Z < 0.01)
                    {
                        endTime = totalTime.Hour;
                        break;
                    }
                }
                if (startTime == -1)
                    startTime = 8;
                if (endTime == -1)
                    endTime = 18;
                hourMinuteCtrl_EndDate.HourValue = endTime;  
                // Set after the pickers have changed, while their handler is still suppressed.
                allEquinoxDates = true;
            }

            shadowDateChanging = false;
            // Rebuilds the job list once, with all the new values in place.
            ResetShadowTimes();
        }

        private void bigCheckBox_AddHeader_CheckedChanged(object sender, EventArgs e)
        {
            addHeader = bigCheckBox_AddHeader.Checked;
        }

        private void bigCheckBox_CreatePdf_CheckedChanged(object sender, EventArgs e)
        {
            createPDF = bigCheckBox_CreatePdf.Checked;
        }

        #endregion
    }
}
