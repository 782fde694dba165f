/*
 * Shows a grid of TaskDetails bound to taskDetailsBindingSource, filled through SetTaskDetails or
 * ResultDataSource, and on a Load click writes their stored results back into the drawing. The
 * click handler picks one of two paths from LoadAmenityResultsForDifferentDates. One is a dated
 * amenity path that clears and redraws contour daylight factor results inside a single
 * transaction. The other is LoadCalculatedResult, which reloads rooms, windows and amenities,
 * clears old results, writes new ones and sets a status image on each row. Writer errors reach
 * LoadResults_Events_BLLError, which records them on currentTaskDetails; LoadCalculatedResult sets
 * that field before each write and reads it afterwards.
 */
using BridaNex;
using static BridaNex.Helper;
using SelteVel.Reports;
using ZENVELOR.Properties;
using ZENVELOR.UIBase;
using ZENVELOR.WriteResults;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace ZENVELOR.CommonForms
{
    public class LoadResultFrm : BaseFrm
    {
        /// <summary>
        /// InitializeComponent runs first because it creates checkBox_ShowPointResultText and
        /// taskDetailsBindingSource. The checkbox is set last, so the caller's showResultTexts
        /// replaces the designer's unchecked default.
        /// </summary>
        public LoadResultFrm(ZENVELORBase _uiBase, bool showResultTexts)
        {
            InitializeComponent();
            uiBase = _uiBase;
            Initialize();
            checkBox_ShowPointResultText.Checked = showResultTexts;
        }

        /// <summary>
        /// The setter only replaces the field; the grid stays bound to the old source until
        /// LoadResultFrm_Load rebinds it. A source set after the form has loaded is used by the
        /// load methods but is not shown in the grid.
        /// </summary>
        public BindingSource ResultDataSource
        {
            get { return taskDetailsBindingSource; }
            set { taskDetailsBindingSource = value; }
        }

        /// <summary>
        /// Defaults to false, so the Load button runs LoadCalculatedResult unless a caller sets
        /// this first.
        /// </summary>
        public bool LoadAmenityResultsForDifferentDates { get; set; }

        /// <summary>
        /// Rebinds the grid to whatever taskDetailsBindingSource holds now, which picks up a source
        /// passed in through ResultDataSource. Any exception here is swallowed, so the form still
        /// opens.
        /// </summary>
        private void LoadResultFrm_Load(object sender, EventArgs e)
        {
            try
            {
                dataGridView1.DataSource = taskDetailsBindingSource;
                dataGridView1.Refresh();
            }
            catch
            {
            }
        }

        /// <summary>
        /// The designer sets the binding source's DataSource to the TaskDetails type, so its List
        /// is a BindingList&lt;TaskDetails&gt;. Both load paths cast the list back to that type.
        /// </summary>
        public void SetTaskDetails(List<TaskDetails> taskDetails)
        {
            // A null or empty list adds nothing. Tasks are appended to the existing list, not
            // swapped in for it.
            if (taskDetails.HasNoElement())
                return;

            // Each Add goes through the binding source, so a row for the task appears in the grid
            // while the form is open.
            taskDetails.ForEach(td => { taskDetailsBindingSource.Add(td); });
        }

        private void button_LoadResults_Click(object sender, EventArgs e)
        {
            try
            {
                // The finally block enables the button again, so it returns even when the chosen
                // path throws. The count returned by LoadCalculatedResult is not used here.
                button_Go.Enabled = false;
                // Any exception from either path is shown to the user; the dated amenity path logs
                // its own errors instead of throwing.
                if (LoadAmenityResultsForDifferentDates)
                    LoadAmenityResultsForDifferentDates1();
                else
                    LoadCalculatedResult();
            }
            catch (Exception ex)
            {
                // Only the exception message is shown, with the form as owner, and no stack trace.
                MessageBox.Show(this, ex.Message);
            }
            finally
            {
                button_Go.Enabled = true;
            }
        }

        /// <summary>
        /// Removes earlier dated amenity results for the given groups. Names carry a suffix such as
        /// "_2024-03-01" taken from CriteriaStartDate, so only results for that date are touched.
        /// </summary>
        private void DeleteAmenityOldResults(ServiceDetails s, List<GROUPS> groups, IConnectionDal conn)
        {
            // This fixed type is the only calculation type that
            // LoadAmenityResultsForDifferentDates1 processes, so the names built below match the
            // results it draws.
            var calculationType = CalculationType.CONTOUR_DAYLIGHT_FACTORS;
            // A set, so a layer named for several amenities or groups is collected and deleted
            // only once.
            HashSet<string> layers = new HashSet<string>();
            // Keyed by the full image path, so a repeated path is stored once. The value is the
            // file name without extension, which is the name passed to DeleteImagesReference.
            Dictionary<string, string> xrefs = new Dictionary<string, string>();
            string dateSuffix = $"_{(s.CriteriaStartDate).ToString("yyyy-MM-dd")}";
            foreach (GROUPS group in groups)
            {
                foreach (Amenity amenity in s.Amenities)
                {
                    // With texture-image output the results are image references plus files on
                    // disk; otherwise they are entities on contour layers. Only one branch runs,
                    // chosen by this setting.
                    if (DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation.ResultAsTextureImage)
                    {
                        // The boolean flags the superimposed group; with dateSuffix it selects the
                        // dated file name for this amenity and group.
                        var image = uiBase.RoomBll.GetResultTextureImageFilename(amenity.UniqueId, calculationType, group, group == GROUPS.HORIZONTAL_SUPERIMPOSED, dateSuffix);
                        xrefs[image] = System.IO.Path.GetFileNameWithoutExtension(image);
                    }
                    else
                    {
                        // The same group flag and date suffix are passed, so the layer name
                        // matches the one the dated writer creates.
                        var layer = uiBase.RoomBll.CreateContourLayer(amenity.LayerId, calculationType, group, conn, group == GROUPS.HORIZONTAL_SUPERIMPOSED, dateSuffix);
                        layers.Add(layer);
                    }
                }
            }

            if (xrefs.HasElement())
            {
                // Only the reference names, without folder or extension, are passed to remove the
                // image references from the drawing.
                uiBase.EntityBll.DeleteImagesReference(xrefs.Values.ToList(), conn);

                // References are removed from the drawing before the files are deleted. A file
                // that fails to delete is logged and the rest are still tried.
                foreach (var xref in xrefs)
                {
                    try
                    {
                        // The full path, taken from the dictionary key, is deleted from disk.
                        System.IO.File.Delete(xref.Key);
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(ex, "Error occurred when deleting old xref image for Amenity results with date");
                    }
                }
            }
            else if (layers.HasElement())
            {
                // Entities from every collected layer are gathered into one array so that they are
                // removed in a single DeleteEntity call.
                var entities = new List<ID>();
                foreach (string layer in layers)
                {
                    var ents = uiBase.EntityBll.GetEntitiesByLayer(layer, conn);
                    if (ents.HasElement())
                        entities.AddRange(ents);
                }

                // Entities go first, then the layers, since a layer generally cannot be removed
                // while entities still sit on it.
                uiBase.EntityBll.DeleteEntity(entities.ToArray(), conn);
                uiBase.EntityBll.DeleteLayer(layers.ToList());
            }
        }

        /// <summary>
        /// Redraws contour daylight factor results for amenities, dated by CriteriaStartDate. Every
        /// task shares one transaction, which commits only when the loop ends. A failure inside a
        /// single task is logged and skipped, so the commit still includes the tasks that worked.
        /// </summary>
        private void LoadAmenityResultsForDifferentDates1()
        {
            // The connection is created before the try so that the finally block can dispose it on
            // every exit, including the early return on an empty source.
            IConnectionDal conn = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;

            try
            {
                // Returning here skips StartTransaction, so no transaction is opened for an empty
                // or missing source.
                if (taskDetailsBindingSource == null || taskDetailsBindingSource.Count == 0)
                    return;

                // ToList takes a copy, so the loop runs over a fixed set of tasks even if the
                // binding list changes meanwhile.
                var taskDetails = ((BindingList<TaskDetails>)taskDetailsBindingSource.List).ToList();
                var calculationType = CalculationType.CONTOUR_DAYLIGHT_FACTORS;
                // The old-result deletes and the new draws for every task run on this one
                // connection and transaction.
                conn.StartTransaction();

                foreach (var task in taskDetails)
                {
                    try
                    {
                        if (!task.IsComplete || task.ServiceDetails == null)
                            continue;

                        var service = task.ServiceDetails;
                        // A task is skipped when it is not a contour daylight factor type, has no
                        // amenities, or has CriteriaStartDate left at MinValue, because the date
                        // is needed for the layer and file suffix.
                        if (service?.Calc_Type != calculationType
                            || service.Amenities.HasNoElement()
                            || service.CriteriaStartDate == DateTime.MinValue)
                            continue;

                        // Horizontal is added before vertical, so deletes run in that order and
                        // superimposed runs last.
                        var groups = new List<GROUPS>();
                        if (service.RenderingGroups.Contains(GROUPS.HORIZONTAL))
                            groups.Add(GROUPS.HORIZONTAL);
                        if (service.RenderingGroups.Contains(GROUPS.VERTICAL))
                            groups.Add(GROUPS.VERTICAL);
                        // The superimposed group is added only when both horizontal and vertical
                        // are rendered, matching how DeleteAmenityOldResults names those results.
                        if (groups.Contains(GROUPS.HORIZONTAL) && groups.Contains(GROUPS.VERTICAL))
                            groups.Add(GROUPS.HORIZONTAL_SUPERIMPOSED);

                        // Old dated results are removed before drawing, inside the same
                        // transaction, so a rerun for the same date replaces results instead of
                        // stacking them.
                        DeleteAmenityOldResults(service, groups, conn);

                        // This writer has no BLLError handler attached, so errors it reports are
                        // neither logged by this form nor counted as row errors.
                        var writer = WriteResultsFactory.CreateInstance(calculationType) as WriteResultsRoomBase;
                        // Point result texts follow the checkbox, as in LoadCalculatedResult.
                        writer.ResultsState.CreateResultText = checkBox_ShowPointResultText.Checked;
                        // The writer reads this tag to add the date to layer names. It must be set
                        // before DrawResults, or the new results would not match the dated names
                        // that were just cleared.
                        service.Tag = "AppendDateToLayerName";
                        writer.DrawResults(service);
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(ex, "Error occurred when loading Amenity results with date");
                    }
                }

                // Reached only after every task has been tried. An exception outside the per-task
                // catch jumps to the outer catch and skips this commit.
                conn.CommitTransaction();
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Error occurred when loading Amenity results with date");
            }
            finally
            {
                // The null-conditional call also covers a connection that the as cast turned into
                // null.
                conn?.Dispose(false);
            }
        }

        /// <summary>
        /// Loads results for the selected grid rows, or for every row when none are selected or
        /// updateDataGrid is false. Returns how many tasks were written; incomplete tasks and tasks
        /// without service details are skipped and not counted.
        /// </summary>
        public int LoadCalculatedResult(bool updateDataGrid = true)
        {
            // An empty or missing source returns 0 before LegendSettings.Load runs.
            if (taskDetailsBindingSource == null || taskDetailsBindingSource.Count == 0)
                return 0;

            // The copy is filtered below without touching the grid's own list.
            var taskDetails = ((BindingList<TaskDetails>)taskDetailsBindingSource.List).ToList();
            // Filtering happens only when the grid is in use and has a selection; with
            // updateDataGrid false every row is loaded and the grid is never read.
            if (updateDataGrid && dataGridView1.SelectedRows.Count > 0)
            {
                List<int> selectedRowIndices = new List<int>();
                foreach (DataGridViewRow row in dataGridView1.SelectedRows)
                {
                    selectedRowIndices.Add(row.Index);
                }

                // Walk backwards so RemoveAt(i) never shifts an index not yet checked. Grid row
                // index and list index match only while the grid shows the binding list unsorted;
                // a sort would keep the wrong tasks.
                for (var i = taskDetails.Count - 1; i >= 0; i--)
                {
                    // Example: five tasks with rows 1 and 3 selected. Going from i=4 down to 0
                    // removes 4, keeps 3, removes 2, keeps 1 and removes 0, which leaves tasks 1
                    // and 3 in their order.
                    if (!selectedRowIndices.Contains(i))
                        taskDetails.RemoveAt(i);
                }
            }

            // Collects one line for each task whose writer reported entity errors; it is shown
            // once after the loop.
            string errorMessage = "";
            int rowIndex = 0;
            int loaded = 0;
            // Maps each calculation type to the service details gathered for its facade report.
            var reports = new Dictionary<CalculationType, List<ServiceDetails>>();
            // Legend settings are loaded once per run, before any writer is created.
            LegendSettings.Load();
            foreach (var td in taskDetails)
            {
                // The row index is looked up in the full binding source, not in the filtered list,
                // so the status cell updated below is the one for this task even when only some
                // rows were selected.
                rowIndex = taskDetailsBindingSource.IndexOf(td);
                try
                {
                    // Skipped tasks keep whatever status image their row already had and are not
                    // counted in loaded.
                    if (!td.IsComplete || td.ServiceDetails == null)
                        continue;

                    // A new writer is created for each task from its own calculation type, so
                    // tasks of different types can be mixed in one run.
                    WriteResultsBase writer = WriteResultsFactory.CreateInstance(td.ServiceDetails.Calc_Type);
                    // Some writers have no ResultsState, so the checkbox is applied only when one
                    // exists.
                    if (writer.ResultsState != null)
                        writer.ResultsState.CreateResultText = checkBox_ShowPointResultText.Checked;

                    // pictureBox1 is a 1x1 box that only holds the processing image, which is
                    // copied into the row's status cell while the task runs.
                    if (updateDataGrid)
                        ((DataGridViewImageCell)(dataGridView1.Rows[rowIndex].Cells["imgStatus"])).Value = pictureBox1.Image;

                    // Clear and reload work on a clone, but the writer gets td.ServiceDetails. The
                    // loops below copy the reloaded TextsId and SolidId back onto the original
                    // rooms, windows and amenities so that the write sees current drawing ids.
                    ServiceDetails service = (ServiceDetails)td.ServiceDetails.Clone();
                    if (td.ServiceDetails.Rooms != null)
                    {
                        var originalRooms = td.ServiceDetails.Rooms;
                        service.Rooms = uiBase.RoomBll.Reload(originalRooms);
                        // Runs on the reloaded rooms before the id copy below, which reads
                        // room.Windows from them.
                        uiBase.RoomBll.GetWindows(service.Rooms);
                        // Only contour-based calculation types clear room results here. Amenity
                        // results are cleared further down whenever the amenity reload returns any
                        // element.
                        if (uiBase.ContourBasedCalcTypes.Contains(td.ServiceDetails.Calc_Type))
                        {
                            UpdateStatusBarLabel("Clearing previous results...");
                            // DoEvents lets the status label repaint during this long call on the
                            // UI thread. It also handles pending input, so the Load button is
                            // disabled by its click handler until this finishes.
                            Application.DoEvents();
                            writer.ClearResults(service);
                        }

                        if (service.Rooms.HasElement())
                        {
                            foreach (var room in service.Rooms)
                            {
                                // Rooms are matched on face id through AreIdsSame, not by
                                // position, because Reload may return fewer rooms or a different
                                // order. Rooms with no match keep their old ids.
                                var ro = originalRooms.Where(r => uiBase.EntityBll.AreIdsSame(r.Face.Id, room.Face.Id)).FirstOrDefault();
                                if (ro != null)
                                {
                                    ro.TextsId = room.TextsId;
                                    ro.SolidId = room.SolidId;
                                    if (room.Windows.HasElement() && ro.Windows.HasElement())
                                    {
                                        foreach (var w in room.Windows)
                                        {
                                            // Windows are matched only among the matched room's
                                            // own windows, again by face id.
                                            var wi = ro.Windows.Where(wint => uiBase.EntityBll.AreIdsSame(wint.Face.Id, w.Face.Id)).FirstOrDefault();
                                            if (wi != null)
                                            {
                                                wi.TextsId = w.TextsId;
                                                wi.SolidId = w.SolidId;
                                            }
                                        }
                                    }

                                    // A MaxDaylightFactor already on the original is kept; only a
                                    // missing one is filled from the reload. RequiredADF is always
                                    // overwritten.
                                    if (ro.MaxDaylightFactor == null)
                                        ro.MaxDaylightFactor = room.MaxDaylightFactor;
                                    ro.RequiredADF = room.RequiredADF;
                                }
                            }
                        }
                    }

                    // Stand-alone windows are only re-synced here; this block clears no results.
                    if (td.ServiceDetails.Windows != null)
                    {
                        var originalWindows = td.ServiceDetails.Windows;
                        service.Windows = uiBase.WindowBll.Reload(originalWindows);
                        if (service.Windows.HasElement())
                        {
                            foreach (var w in service.Windows)
                            {
                                var wi = originalWindows.Where(wint => uiBase.EntityBll.AreIdsSame(wint.Face.Id, w.Face.Id)).FirstOrDefault();
                                if (wi != null)
                                {
                                    wi.TextsId = w.TextsId;
                                    wi.SolidId = w.SolidId;
                                }
                            }
                        }
                    }

                    if (td.ServiceDetails.Amenities != null)
                    {
                        var originalAmenities = td.ServiceDetails.Amenities;
                        service.Amenities = uiBase.AmenityBll.Reload(originalAmenities);
                        if (service.Amenities.HasElement())
                        {
                            foreach (var amenity in service.Amenities)
                            {
                                // The LinkedModelId must match as well as the face id, so an
                                // amenity is only paired with one from the same linked model.
                                var am = originalAmenities.Where(a => a.LinkedModelId == amenity.LinkedModelId && uiBase.EntityBll.AreIdsSame(a.Face.Id, amenity.Face.Id)).FirstOrDefault();
                                if (am != null)
                                {
                                    am.TextsId = amenity.TextsId;
                                    am.SolidId = amenity.SolidId;
                                }
                            }

                            UpdateStatusBarLabel("Clearing previous results...");
                            Application.DoEvents();
                            // A task that has both contour-type rooms and amenities reaches
                            // ClearResults twice, once in the rooms block and once here.
                            writer.ClearResults(service);
                        }
                    }

                    UpdateStatusBarLabel("Loading results...");
                    Application.DoEvents();

                    // The error handler adds to this field, so it must be set before WriteResults
                    // runs; the check for entity errors further down reads whatever the handler
                    // added for this task.
                    currentTaskDetails = td;
                    // Subscribed per task and removed after the write. If WriteResults or a later
                    // step throws, the catch skips the removal, so the handler stays attached to
                    // that writer.
                    writer.Events.BLLError += LoadResults_Events_BLLError;
                    // The original details are written, now carrying the TextsId and SolidId
                    // values copied from the reload.
                    writer.WriteResults(td.ServiceDetails);
                    Application.DoEvents();
                    UpdateStatusBarLabel("Updating result labels...");
                    Application.DoEvents();
                    // Gets the filtered task list as well as this task's details.
                    UpdateLabelsAndSolids(writer, taskDetails, td.ServiceDetails);
                    // Facade reports are gathered per calculation type and built once after the
                    // loop, so each type gets one report covering every loaded task of that type.
                    if (td.ServiceDetails.Meshes != null && writer.writeFacade.ServiceDetailForReport != null && writer.writeFacade.ServiceDetailForReport.Meshes != null)
                    {
                        if (!reports.ContainsKey(writer.writeFacade.ServiceDetailForReport.Calc_Type))
                        {
                            reports[writer.writeFacade.ServiceDetailForReport.Calc_Type] = new List<ServiceDetails>() { writer.writeFacade.ServiceDetailForReport };
                        }
                        else
                        {
                            reports[writer.writeFacade.ServiceDetailForReport.Calc_Type].Add(writer.writeFacade.ServiceDetailForReport);
                        }
                    }

                    // Removed before the next task so that each writer's errors are recorded only
                    // once, against its own task.
                    writer.Events.BLLError -= LoadResults_Events_BLLError;

                    // Counted after the write even when entity errors are found below, so loaded
                    // includes tasks whose rows turn red.
                    loaded++;

                    // Logged for every task that reached this point, whether or not it had entity
                    // errors.
                    Logger.Log($"LoadResult: Model: {td.ServiceDetails.AcadModelName}. Added on: {td.ServiceDetails.AddedDate}. Calc Type: {td.ServiceDetails.Calc_Type}. Rendering: {td.RenderingMethodName}. Entity Count {td.Count}.");

                    // Rows are marked failed because of entity errors collected by the handler,
                    // even though the task still counts as loaded. A thrown exception instead
                    // marks the row and puts the message in the tooltip.
                    if (currentTaskDetails.EntityErrorList.Count > 0)
                    {
                        if (updateDataGrid)
                            ((DataGridViewImageCell)(dataGridView1.Rows[rowIndex].Cells["imgStatus"])).Value = Resources.PROCESS_WRONG;
                        // Each Status already ends with a newline from the handler, so the
                        // messages stack one per line before the closing note.
                        errorMessage += $"{currentTaskDetails.CalculationType}: {currentTaskDetails.Status}";
                    }
                    else
                    {
                        if (updateDataGrid)
                            ((DataGridViewImageCell)(dataGridView1.Rows[rowIndex].Cells["imgStatus"])).Value = Resources.PROCESS_RIGHT;
                    }
                }
                catch (Exception ex)
                {
                    // rowIndex was set before the try, so this marks the row of the task that
                    // threw.
                    if (updateDataGrid)
                    {
                        ((DataGridViewImageCell)(dataGridView1.Rows[rowIndex].Cells["imgStatus"])).Value = Resources.PROCESS_WRONG;
                        ((DataGridViewImageCell)(dataGridView1.Rows[rowIndex].Cells["imgStatus"])).ToolTipText = ex.Message;
                    }

                    continue;
                }
            }

            // One report object is created and then asked for one facade report per collected
            // calculation type.
            if (reports.HasElement())
            {
                var reportBase = ReportsFactory.CreateInstance("default", true);
                // The report takes the model name from the entity layer, not from the task
                // details.
                reportBase.ModelName = uiBase.EntityBll.ModelName;
                foreach (var report in reports)
                {
                    reportBase.CreateFacadeReport(report.Key, report.Value);
                }
            }

            // The collected lines are shown in a single message box at the end, not one per task.
            if (!string.IsNullOrWhiteSpace(errorMessage))
                MessageBox.Show(errorMessage + "Please see the log file for details.", "Load Results Error");

            // The count covers only tasks that got through WriteResults and the later steps
            // without an exception.
            return loaded;
        }

        private void LoadResults_Events_BLLError(object sender, ErrorInfoArgs args)
        {
            // Every error is logged, whatever its operation mode and even when no task is current.
            Logger.Log("\nError: {0}\nDetails: {1}\nSource: {2}", args.ErrorMessage, args.Details, args.Source);
            // Only errors raised while creating entities are recorded against the task. Status is
            // rewritten on each error, so it always shows the latest count, for example "3 room
            // error(s).".
            if (args.OperationMode == OperationMode.CREATE)
            {
                // Errors without an entity, or raised while no task is current, stay in the log
                // only and do not change any row's status.
                if (currentTaskDetails != null && args.Entity != null)
                {
                    currentTaskDetails.EntityErrorList.Add(args.Entity);
                    currentTaskDetails.Status = $"{ currentTaskDetails.EntityErrorList.Count} {args.Entity.GetType().Name.ToLower()} error(s).\n";
                }
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// components owns timer2 and taskDetailsBindingSource, which were created with it as
        /// container, so both are disposed here along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// AutoGenerateColumns is off, so only the listed columns appear, each bound by
        /// DataPropertyName to a TaskDetails property, with imgStatus bound to StatusImage.
        /// button_Go has DialogResult OK, so when the form is shown with ShowDialog a Load click
        /// also closes it once the click handler returns.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoadResultFrm));
            this.button_Go = new System.Windows.Forms.Button();
            this.lblAsstStat = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label3 = new System.Windows.Forms.Label();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.imgStatus = new System.Windows.Forms.DataGridViewImageColumn();
            this.calculationTypeDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ModelGroup = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.RenderGroups = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Regulation = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.RenderingMethod = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Count = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ModelName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.StartDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.EndDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.taskDetailsBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.checkBox_ShowPointResultText = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.taskDetailsBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // button_Go
            // 
            this.button_Go.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Go.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_Go.Location = new System.Drawing.Point(839, 305);
            this.button_Go.Name = "button_Go";
            this.button_Go.Size = new System.Drawing.Size(101, 24);
            this.button_Go.TabIndex = 3;
            this.button_Go.Text = "Load";
            this.button_Go.UseVisualStyleBackColor = true;
            this.button_Go.Click += new System.EventHandler(this.button_LoadResults_Click);
            // 
            // lblAsstStat
            // 
            this.lblAsstStat.AutoSize = true;
            this.lblAsstStat.Location = new System.Drawing.Point(18, 44);
            this.lblAsstStat.Name = "lblAsstStat";
            this.lblAsstStat.Size = new System.Drawing.Size(0, 13);
            this.lblAsstStat.TabIndex = 8;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::ZENVELOR.Properties.Resources.PROCESS_PROCESSING;
            this.pictureBox1.Location = new System.Drawing.Point(11, 202);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(1, 1);
            this.pictureBox1.TabIndex = 14;
            this.pictureBox1.TabStop = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(14, 261);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(0, 13);
            this.label3.TabIndex = 13;
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView1.AutoGenerateColumns = false;
            this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Info;
            this.dataGridView1.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView1.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.imgStatus,
            this.calculationTypeDataGridViewTextBoxColumn,
            this.ModelGroup,
            this.RenderGroups,
            this.Regulation,
            this.RenderingMethod,
            this.Count,
            this.ModelName,
            this.StartDate,
            this.EndDate});
            this.dataGridView1.DataSource = this.taskDetailsBindingSource;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView1.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridView1.Location = new System.Drawing.Point(11, 29);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView1.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridView1.RowHeadersWidth = 15;
            this.dataGridView1.Size = new System.Drawing.Size(929, 270);
            this.dataGridView1.TabIndex = 15;
            // 
            // imgStatus
            // 
            this.imgStatus.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.imgStatus.DataPropertyName = "StatusImage";
            this.imgStatus.HeaderText = "";
            this.imgStatus.Image = global::ZENVELOR.Properties.Resources.PROCESS_PROCESSING;
            this.imgStatus.Name = "imgStatus";
            this.imgStatus.ReadOnly = true;
            this.imgStatus.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.imgStatus.Width = 5;
            // 
            // calculationTypeDataGridViewTextBoxColumn
            // 
            this.calculationTypeDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.calculationTypeDataGridViewTextBoxColumn.DataPropertyName = "CalculationType";
            this.calculationTypeDataGridViewTextBoxColumn.HeaderText = "Calculation";
            this.calculationTypeDataGridViewTextBoxColumn.Name = "calculationTypeDataGridViewTextBoxColumn";
            this.calculationTypeDataGridViewTextBoxColumn.ReadOnly = true;
            this.calculationTypeDataGridViewTextBoxColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // ModelGroup
            // 
            this.ModelGroup.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ModelGroup.DataPropertyName = "ModelGroup";
            this.ModelGroup.HeaderText = "Model group";
            this.ModelGroup.Name = "ModelGroup";
            this.ModelGroup.ReadOnly = true;
            this.ModelGroup.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // RenderGroups
            // 
            this.RenderGroups.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.RenderGroups.DataPropertyName = "RenderingGroup";
            this.RenderGroups.HeaderText = "Render group";
            this.RenderGroups.Name = "RenderGroups";
            this.RenderGroups.ReadOnly = true;
            this.RenderGroups.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // Regulation
            // 
            this.Regulation.DataPropertyName = "RegulationName";
            this.Regulation.HeaderText = "Regulation";
            this.Regulation.Name = "Regulation";
            this.Regulation.ReadOnly = true;
            // 
            // RenderingMethod
            // 
            this.RenderingMethod.DataPropertyName = "RenderingMethodName";
            this.RenderingMethod.HeaderText = "RenderingMethod";
            this.RenderingMethod.Name = "RenderingMethod";
            this.RenderingMethod.ReadOnly = true;
            // 
            // Count
            // 
            this.Count.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Count.DataPropertyName = "Count";
            this.Count.HeaderText = "Count";
            this.Count.Name = "Count";
            this.Count.ReadOnly = true;
            this.Count.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // ModelName
            // 
            this.ModelName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ModelName.DataPropertyName = "ModelName";
            this.ModelName.HeaderText = "ModelName";
            this.ModelName.Name = "ModelName";
            this.ModelName.ReadOnly = true;
            // 
            // StartDate
            // 
            this.StartDate.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.StartDate.DataPropertyName = "StartDate";
            this.StartDate.HeaderText = "StartDate";
            this.StartDate.Name = "StartDate";
            this.StartDate.ReadOnly = true;
            // 
            // EndDate
            // 
            this.EndDate.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.EndDate.DataPropertyName = "EndDate";
            this.EndDate.HeaderText = "EndDate";
            this.EndDate.Name = "EndDate";
            this.EndDate.ReadOnly = true;
            // 
            // taskDetailsBindingSource
            // 
            this.taskDetailsBindingSource.DataSource = typeof(DrasaVan.DataAccessLayer.Framework.TaskDetails);
            // 
            // checkBox_ShowPointResultText
            // 
            this.checkBox_ShowPointResultText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBox_ShowPointResultText.AutoSize = true;
            this.checkBox_ShowPointResultText.Location = new System.Drawing.Point(696, 310);
            this.checkBox_ShowPointResultText.Name = "checkBox_ShowPointResultText";
            this.checkBox_ShowPointResultText.Size = new System.Drawing.Size(137, 17);
            this.checkBox_ShowPointResultText.TabIndex = 16;
            this.checkBox_ShowPointResultText.Text = "Show Point Result Text";
            this.checkBox_ShowPointResultText.UseVisualStyleBackColor = true;
            // 
            // LoadResultFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(954, 354);
            this.Controls.Add(this.checkBox_ShowPointResultText);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.lblAsstStat);
            this.Controls.Add(this.button_Go);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "LoadResultFrm";
            this.Text = "Load Result";
            this.Load += new System.EventHandler(this.LoadResultFrm_Load);
            this.Controls.SetChildIndex(this.button_Go, 0);
            this.Controls.SetChildIndex(this.lblAsstStat, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.pictureBox1, 0);
            this.Controls.SetChildIndex(this.dataGridView1, 0);
            this.Controls.SetChildIndex(this.checkBox_ShowPointResultText, 0);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.taskDetailsBindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Container for the non-control components, used by Dispose to release them.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button button_Go;
        private System.Windows.Forms.Label lblAsstStat;
        /// <summary>
        /// Holds the processing image copied into status cells; its 1x1 size keeps it almost
        /// invisible on the form.
        /// </summary>
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.Timer timer2;
        /// <summary>
        /// Shared by the grid, SetTaskDetails and both load paths. Row indexes in
        /// LoadCalculatedResult assume the grid shows this source's list in its own order.
        /// </summary>
        private System.Windows.Forms.BindingSource taskDetailsBindingSource;
        private System.Windows.Forms.DataGridView dataGridView1;
        /// <summary>
        /// LoadCalculatedResult finds this column by the name "imgStatus", so renaming the column
        /// breaks those status cell lookups.
        /// </summary>
        private System.Windows.Forms.DataGridViewImageColumn imgStatus;
        private System.Windows.Forms.DataGridViewTextBoxColumn calculationTypeDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ModelGroup;
        private System.Windows.Forms.DataGridViewTextBoxColumn RenderGroups;
        private System.Windows.Forms.DataGridViewTextBoxColumn Regulation;
        private System.Windows.Forms.DataGridViewTextBoxColumn RenderingMethod;
        private System.Windows.Forms.DataGridViewTextBoxColumn Count;
        private System.Windows.Forms.DataGridViewTextBoxColumn ModelName;
        private System.Windows.Forms.DataGridViewTextBoxColumn StartDate;
        private System.Windows.Forms.DataGridViewTextBoxColumn EndDate;
        /// <summary>
        /// Read once per task by both load paths to set CreateResultText on the writer.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBox_ShowPointResultText;

        #endregion Windows Form Designer generated code
    }
}
