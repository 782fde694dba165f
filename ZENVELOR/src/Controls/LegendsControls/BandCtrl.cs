/*
 * Edits band legends, which map result ranges to colours, for each calculation type, and writes
 * them back to LegendSettings.Instance. PopulateLegendBandValues loads every type's bands into one
 * grid and builds an options control per type. The calculation-type combo box and those options
 * controls then decide which rows are visible through FilterRows. SaveBandLegendValues reads all
 * rows, hidden ones included, and groups them by the enum name stored in the hidden col_calc
 * column. The dictionary of options controls is shared by every handler and is rebuilt on each
 * populate, including after an import.
 */
using BridaNex;
using static BridaNex.Helper;
using ZENVELOR.UIBase;
using ZENVELORHelper;
using DrasaVan;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.Notification;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Security.Policy;
using System.Threading.Tasks;
using System.Windows.Automation.Peers;
using System.Windows.Forms;

namespace ZENVELOR.Controls.LegendsControls
{
    public partial class BandCtrl : UserControl
    {
        #region Private properties

        private ZENVELORBase uiBase;
        /// <summary>
        /// One shared 16x16 white bitmap. It stands in for rows that have no ratio colour and for
        /// the image cells of the grid's new row.
        /// </summary>
        private Bitmap whiteIcon = ImageHelper.CreateImage(Color.White, 16, 16);
        /// <summary>
        /// Holds only the types whose control GetControl could create and that have a legend in
        /// settings, so every lookup is guarded with ContainsKey.
        /// </summary>
        private Dictionary<CalculationType, LegendMinMaxCtrl> nonGradientCtrlsByCalcType;
        /// <summary>
        /// For these types FilterRows also matches each row's col_mode against the mode chosen in
        /// the options control.
        /// </summary>
        private List<CalculationType> calcTypesWithMode = new List<CalculationType>() { CalculationType.PenetrationRatio, CalculationType.FacadeResistance, CalculationType.AdaptiveComfortFanger, CalculationType.AdaptiveComfortNick, CalculationType.CO2 };
        /// <summary>
        /// Types for which an options control is attempted in the group box.
        /// </summary>
        private CalculationType[] calcTypesWithOptions = new CalculationType[] { CalculationType.PenetrationRatio, CalculationType.FacadeResistance, CalculationType.AdaptiveComfortFanger, CalculationType.AdaptiveComfortNick, CalculationType.CO2, CalculationType.AverageDayLightFactor, CalculationType.DaylightPercentage20, CalculationType.Overheating };
        /// <summary>
        /// The two ratio columns are shown only while one of these types is selected.
        /// </summary>
        private List<CalculationType> calcTypesWithRatioColumns = new List<CalculationType>() { CalculationType.Infiltration, CalculationType.AverageDayLightFactor, CalculationType.CondensationRisk, CalculationType.DAYLIGHT_GLARE_PROBABILITY };

        #endregion Private properties

        #region Constructor

        /// <summary>
        /// InitializeComponent has to run first so the grid and combo box exist. uiBase has to be
        /// set before populating, because the combo box is bound from uiBase.EntityBll.
        /// </summary>
        public BandCtrl(ZENVELORBase _uiBase)
        {
            InitializeComponent();
            this.uiBase = _uiBase;
            PopulateLegendBandValues();
        }

        #endregion Constructor

        #region Public methods

        /// <summary>
        /// Refreshes the options control of AverageDayLightFactor, DaylightPercentage20 or
        /// Overheating from settings. Any other type, or one with no built control, is ignored.
        /// Exceptions are swallowed, so a failed reload leaves the control as it was.
        /// </summary>
        public void ReloadMinMaxControl(CalculationType calcType)
        {
            try
            {
                var legend = LegendSettings.Instance.GetCalcTypeLegend(calcType);

                if ((calcType == CalculationType.AverageDayLightFactor ||
                     calcType == CalculationType.DaylightPercentage20 ||
                     calcType == CalculationType.Overheating)
                    && nonGradientCtrlsByCalcType.ContainsKey(calcType))
                {
                    LegendMinMaxCtrl ca = nonGradientCtrlsByCalcType[calcType];

                    // A clone is used so that edits in the control do not reach settings until
                    // SaveBandLegendValues.
                    ca.LegendValues = legend.LegendValues.Clone();
                    ca.Populate();
                }
            }
            catch { }
        }

        private void PopulateLegendBandValues()
        {
            if (LegendSettings.Instance.CalculationTypeLegends.HasElement())
            {
                // The grid is cleared only when settings hold legends. Otherwise the existing rows
                // stay as they are.
                dgv_nonGradient.Rows.Clear();
                foreach (var calcLegend in LegendSettings.Instance.CalculationTypeLegends)
                {
                    if (calcLegend.BandLegendColors != null)
                    {
                        foreach (var ll in calcLegend.BandLegendColors.Values)
                        {
                            // Each band entry becomes one grid row. Its calculation type is stored
                            // as the enum name string, which FilterRows compares and save parses
                            // back with Enum.TryParse.
                            LegendColors lc = ll;
                            double exprValue = lc.ExPrValue;
                            Color exprColor = Color.FromArgb(lc.ExPrColor);
                            Bitmap exprImage = ImageHelper.CreateImage(exprColor, 16, 16);

                            // A missing ratio colour shows the shared white icon. If a ratio value
                            // is entered later, save reads white back as a valid colour.
                            Bitmap ratioColourImage = lc.RatioColor.HasValue ?
                                ImageHelper.CreateImage(Color.FromArgb(lc.RatioColor.Value), 16, 16) :
                                whiteIcon;

                            // Argument order must follow the designer's column order: col_calc,
                            // col_colour, col_value, col_ratioColour, col_ratioValue, col_mode.
                            int index = dgv_nonGradient.Rows.Add(calcLegend.CalculationType.ToString(), exprImage, exprValue, ratioColourImage, lc.RatioValue, lc.Mode);
                            // Cells[1] is col_colour. For example, opaque red gives the tooltip
                            // "RGB: 255,0,0".
                            dgv_nonGradient.Rows[index].Cells[1].ToolTipText = string.Format("RGB: {0},{1},{2}", exprColor.R, exprColor.G, exprColor.B);
                        }
                    }
                }
            }

            //for calculation types with options
            foreach (Control oldCtrl in grp_calcOpt.Controls.Cast<Control>().ToList())
            {
                // The loop works over a copied list, because disposing a child control removes it
                // from grp_calcOpt.Controls during enumeration.
                oldCtrl.Dispose();
            }
            grp_calcOpt.Controls.Clear();
            // Rebuilt on every populate, including after import. The old controls are disposed and
            // cleared from the group box above.
            nonGradientCtrlsByCalcType = new Dictionary<CalculationType, LegendMinMaxCtrl>();
            foreach (CalculationType calcType in calcTypesWithOptions)
            {
                // A null result is logged and that type gets no options panel. Its rows are then
                // shown without any mode filtering from a control.
                LegendMinMaxCtrl legendCtrl = LegendMinMaxCtrl.GetControl(calcType, LegendMode.No, false);
                if (legendCtrl == null)
                {
                    Logger.Log("cannot initialise Facade Gradient control for " + calcType);
                    continue;
                }

                // Passed to SetMinMaxBoxsVisibility: the set-colour button is hidden and the
                // display-type options are shown.
                bool showSetColourButton = false;
                bool showDisplayTypeOptions = true;

                var minMaxValues = LegendSettings.Instance.GetCalcTypeLegend(calcType);
                // When settings have no legend for this type, the control is neither registered
                // nor added to the group box.
                if (minMaxValues != null)
                {
                    legendCtrl.LegendValues = minMaxValues.LegendValues.Clone();
                    legendCtrl.SetMinMaxBoxsVisibility(showSetColourButton, showDisplayTypeOptions);
                    // Changing the mode in an options control raises Notify, and
                    // MinMaxEvents_Notify then refilters the grid.
                    legendCtrl.MinMaxEvents.Notify += MinMaxEvents_Notify;
                    legendCtrl.Populate();
                    legendCtrl.ArrangeControlsVertically();

                    nonGradientCtrlsByCalcType.Add(calcType, legendCtrl);
                    grp_calcOpt.Controls.Add(legendCtrl);
                }
            }

            // The dictionary is already rebuilt at this point, so any SelectedIndexChanged raised
            // while binding or selecting finds current controls.
            UIHelper.AddBindingSourceToListControl(this.comboBox_NGCalcTypes, new BindingSource(uiBase.EntityBll.SupportedLegendCalcTypes, null), "", "");

            // Assigning the same index raises no SelectedIndexChanged. The handler is then called
            // directly so that panel visibility, ratio columns and row filtering still get
            // applied.
            if (comboBox_NGCalcTypes.SelectedIndex != LegendSettings.Instance.BandCalcTypeSelectedIndex)
            {
                comboBox_NGCalcTypes.SelectedIndex = LegendSettings.Instance.BandCalcTypeSelectedIndex;
            } else
            {
                comboBox_NGCalcTypes_SelectedIndexChanged(null, null);
            }
        }

        /// <summary>
        /// Returns false at the first invalid row, after a message box. Nothing is written to
        /// settings before the whole grid passes. Rows whose col_calc is empty or unparsable are
        /// skipped without a message; a row's col_calc is only set when one of its colour cells has
        /// been clicked.
        /// </summary>
        public bool SaveBandLegendValues()
        {
            var newCalculationTypes = new Dictionary<CalculationType, List<LegendColors>>();
            foreach (DataGridViewRow row in dgv_nonGradient.Rows)
            {
                CalculationType ct;

                if (row.Cells["col_calc"].Value != null && Enum.TryParse(row.Cells["col_calc"].Value.ToString(), true, out ct))
                {
                    // The stored colour is taken from the top-left pixel of the cell's 16x16
                    // swatch image.
                    Color colour = ((Bitmap)row.Cells["col_colour"].Value).GetPixel(0, 0);
                    string strExprColour = string.Format("{0},{1},{2}", colour.R, colour.G, colour.B);

                    // A null or whitespace-only value becomes an empty string, which the check
                    // below rejects.
                    string value = row.Cells["col_value"].Value != null && !string.IsNullOrWhiteSpace(row.Cells["col_value"].Value.ToString())
                        ? row.Cells["col_value"].Value.ToString()
                        : string.Empty;
                    if (strExprColour == string.Empty || value == string.Empty)
                    {
                        MessageBox.Show("The Colour and Value cannot be empty. Please enter values");
                        return false;
                    }

                    int exprColourArgb = colour.ToArgb();

                    Bitmap ratioColourImage = (Bitmap)row.Cells["col_ratioColour"].Value;
                    // If the ratio cell has no image, the colour stays Color.Empty, whose ARGB is
                    // 0.
                    Color ratioColour = Color.Empty;
                    if (ratioColourImage != null)
                    {
                        ratioColour = ratioColourImage.GetPixel(0, 0);
                    }

                    int mode = 0;
                    int? ratioColourArgb = null;
                    double? ratioValue = null;
                    double exprValue;

                    try
                    {
                        // The ratio colour is checked and stored only when a ratio value is
                        // present. Otherwise both ratio fields are saved as null.
                        if (row.Cells["col_ratioValue"].Value != null && !string.IsNullOrWhiteSpace(row.Cells["col_ratioValue"].Value.ToString()))
                        {
                            ratioValue = Convert.ToDouble(row.Cells["col_ratioValue"].Value);
                            ratioColourArgb = ratioColour.ToArgb();

                            switch (ratioColourArgb)
                            {
                                // An ARGB of 0 means transparent black, which is what Color.Empty
                                // yields, so a ratio value without a chosen ratio colour is
                                // refused. The white placeholder gives -1 and passes.
                                case 0: //default colour
                                    MessageBox.Show("The Colour is not valid. Please select a Colour");
                                    return false;
                                default:
                                    break;
                            }
                        }

                        exprValue = Convert.ToDouble(value);

                        if (row.Cells["col_mode"].Value != null)
                        {
                            mode = int.Parse(row.Cells["col_mode"].Value.ToString());
                        }

                        // A row the type's options control rejects is dropped from the save
                        // without a message from this method, and saving continues.
                        if (nonGradientCtrlsByCalcType.ContainsKey(ct))
                        {
                            if (!nonGradientCtrlsByCalcType[ct].ValidateInput(exprValue, mode))
                            {
                                continue;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("The Value / Ratio Value should be a number");
                        return false;
                    }

                    LegendColors newLegendColor = new LegendColors(exprColourArgb, exprValue, ratioColourArgb, ratioValue, mode);

                    // Duplicates are detected through list.Contains, so whatever equality
                    // LegendColors defines decides what counts as the same entry within one type.
                    if (!newCalculationTypes.ContainsKey(ct))
                    {
                        var list = new List<LegendColors>() { newLegendColor };
                        newCalculationTypes.Add(ct, list);
                    }
                    else
                    {
                        var list = newCalculationTypes[ct];
                        if (!list.Contains(newLegendColor))
                        {
                            list.Add(newLegendColor);
                        }
                        else
                        {
                            MessageBox.Show("The value already exists. Please try to add different value");
                            return false;
                        }
                    }
                }
            }

            // Settings change only when at least one row was collected. The options controls are
            // saved first, then each type's band list is replaced.
            if (newCalculationTypes.Count > 0)
            {
                // Every registered options control is saved, including those whose type has no
                // rows in this save.
                foreach (var minMaxValue in nonGradientCtrlsByCalcType)
                {
                    minMaxValue.Value.Save();
                }

                // Only types that have rows get their band legend replaced. Types with no rows
                // keep their old bands in settings.
                for (int i = 0; i < newCalculationTypes.Keys.Count; i++)
                {
                    var calcType = newCalculationTypes.Keys.ElementAt(i);
                    // Bands are stored in ascending value order, matching the "value up to the
                    // next value" rule shown in the column tooltips. For example, rows 30, 10, 20
                    // are stored as 10, 20, 30.
                    var values = newCalculationTypes[calcType].OrderBy(v => v.ExPrValue).ToList();

                    var calcLegend = LegendSettings.Instance.GetCalcTypeLegend(calcType);
                    calcLegend.BandLegendColors = new LegendInfo(calcType, values);

                    if (nonGradientCtrlsByCalcType.ContainsKey(calcType))
                    {
                        var temp = nonGradientCtrlsByCalcType[calcType].LegendValues;
                        // The mode picked in the options control is copied into the settings
                        // legend together with the bands.
                        calcLegend.LegendValues.ModeBand = temp.ModeBand;
                    }
                }
            }

            // The combo box position is stored on every call, even when no rows were saved.
            LegendSettings.Instance.BandCalcTypeSelectedIndex = comboBox_NGCalcTypes.SelectedIndex;

            return true;
        }

        #endregion Public methods

        #region Event handlers

        /// <summary>
        /// A click on either image column opens a colour picker for that cell. It also stamps the
        /// cell's row with the selected calculation type, which is how rows the user adds become
        /// part of a type.
        /// </summary>
        private void dgv_nonGradient_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dgv = (DataGridView)sender;
            if (dgv.Columns[e.ColumnIndex] is DataGridViewImageColumn && e.RowIndex >= 0)
            {
                CalculationType ct = (CalculationType)this.comboBox_NGCalcTypes.SelectedItem;
                dgv.Rows[e.RowIndex].Cells["col_calc"].Value = ct.ToString();

                int mode;
                // Only the mode types with a built options control get a mode stamped here. Others
                // keep whatever col_mode holds, which save reads as 0 when null.
                switch (ct)
                {
                    case CalculationType.PenetrationRatio:
                    case CalculationType.FacadeResistance:
                    case CalculationType.AdaptiveComfortFanger:
                    case CalculationType.AdaptiveComfortNick:
                    case CalculationType.CO2:
                        if (nonGradientCtrlsByCalcType.ContainsKey(ct))
                        {
                            mode = nonGradientCtrlsByCalcType[ct].LegendValues.ModeBand;
                            dgv.Rows[e.RowIndex].Cells["col_mode"].Value = mode;
                        }
                        break;
                    default:
                        break;
                }

                // Color.Empty gives 0, so the picker starts from that value when the cell holds no
                // image.
                Color color = Color.Empty;
                var startColorArgb = color.ToArgb();

                Bitmap image = dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].Value as Bitmap;
                if (image != null)
                {
                    Color colour = Color.Empty;
                    colour = image.GetPixel(0, 0);
                    startColorArgb = colour.ToArgb();
                }

                // The picker runs on a background task, so this handler returns at once. The
                // result reaches the grid through SetDataGridImageValue.
                Task.Factory.StartNew(() => ChangeButtonColor(e.RowIndex, e.ColumnIndex, startColorArgb));
            }
        }


        /// <summary>
        /// Runs off the UI thread. An Empty result from the picker leaves the cell unchanged.
        /// </summary>
        private void ChangeButtonColor(int rowIndex, int columnIndex, int startColorArgb)
        {            
            Color colour = uiBase.GetColorByDialog(startColorArgb);

            if (colour != Color.Empty)
                SetDataGridImageValue(dgv_nonGradient, rowIndex, columnIndex, colour);
        }

        private void SetDataGridImageValue(DataGridView dgv, int rowIndex, int columnIndex, Color color)
        {
            
            // Grid cells may only be touched on the UI thread, so calls from the picker task are
            // marshalled back with Invoke and then handled by the branch below.
            if (this.InvokeRequired)
            {                
                this.Invoke(new Action<DataGridView, int, int, Color>(SetDataGridImageValue), dgv, rowIndex, columnIndex, color);
                return;
            }
                // Guards against a row index the grid no longer has by the time the picker
                // returns.
                if (rowIndex < dgv.Rows.Count)
                {
                    Image image = ImageHelper.CreateImage(color, 16, 16);
                    DataGridViewImageCell cell = (DataGridViewImageCell)dgv.Rows[rowIndex].Cells[columnIndex];
                    cell.Value = image;
                    cell.ToolTipText = string.Format("RGB: {0},{1},{2}", color.R, color.G, color.B);
                }


        }
        private void dgv_nonGradient_RowHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Nothing in this class sets the edit mode back, so after any row header click cells
            // stay in keystroke/F2 editing for the control's lifetime.
            this.dgv_nonGradient.EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2;
        }

        private void dgv_nonGradient_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Cancelling suppresses the grid's default error dialog. Malformed values are reported
            // when saving instead.
            e.Cancel = true;
        }

        /// <summary>
        /// Refilters the visible rows when an options control reports a change. For mode types, the
        /// mode comes from the event's LegendMinMaxValues. When that data is missing, mode stays
        /// -1, which hides every row of that type that has a stored mode.
        /// </summary>
        private void MinMaxEvents_Notify(object sender, JobArgs args)
        {
            if (this.comboBox_NGCalcTypes.SelectedItem == null) return;

            CalculationType calcType = (CalculationType)this.comboBox_NGCalcTypes.SelectedItem;

            int mode = -1;
            switch (calcType)
            {
                case CalculationType.PenetrationRatio:
                case CalculationType.FacadeResistance:
                case CalculationType.AdaptiveComfortFanger:
                case CalculationType.AdaptiveComfortNick:
                case CalculationType.CO2:
                    var minMaxValues = args.Data as LegendMinMaxValues;
                    if (minMaxValues != null)
                    {
                        mode = minMaxValues.ModeBand;
                    }
                    break;
                default:
                    mode = -1;
                    break;
            }
            FilterRows(calcType, mode);
        }

        private void comboBox_NGCalcTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.comboBox_NGCalcTypes.SelectedItem == null) return;

            // Only the selected type's options control is shown. A type without a control leaves
            // the group box empty.
            foreach (var kvp in nonGradientCtrlsByCalcType)
            {
                kvp.Value.Visible = false;
            }

            CalculationType calcType = (CalculationType)comboBox_NGCalcTypes.SelectedItem;
            if (nonGradientCtrlsByCalcType.ContainsKey(calcType))
            {
                nonGradientCtrlsByCalcType[calcType].Visible = true;
            }

            int mode;
            switch (calcType)
            {
                case CalculationType.PenetrationRatio:
                case CalculationType.FacadeResistance:
                case CalculationType.AdaptiveComfortFanger:
                case CalculationType.AdaptiveComfortNick:
                case CalculationType.CO2:
                    // Only mode types with a built control supply a mode; every other case uses
                    // -1, which FilterRows ignores for types without mode filtering.
                    mode = nonGradientCtrlsByCalcType.ContainsKey(calcType) ? nonGradientCtrlsByCalcType[calcType].LegendValues.ModeBand : -1;
                    break;
                default:
                    mode = -1;
                    break;
            }

            //turn on/off ratio colour and ratio value columns
            bool showRatioColumns = calcTypesWithRatioColumns.Contains(calcType);
            this.dgv_nonGradient.Columns["col_ratioColour"].Visible = showRatioColumns;
            this.dgv_nonGradient.Columns["col_ratioValue"].Visible = showRatioColumns;

            FilterRows(calcType, mode);
        }

        /// <summary>
        /// Shows rows of calcType and hides rows of other types. For a mode type, a row with a
        /// stored mode stays visible only if it equals mode. For example, with CO2 and mode 1, a
        /// CO2 row with mode "1" shows, a CO2 row with mode "0" hides, and a row with no mode stays
        /// visible.
        /// </summary>
        private void FilterRows(CalculationType calcType, int mode)
        {
            //for calculation types with option

            var showModeOptions = calcTypesWithMode.Contains(calcType);

            // Rows with a null col_calc, including the grid's uncommitted new row, are left alone;
            // WinForms does not allow hiding the new row.
            foreach (DataGridViewRow row in dgv_nonGradient.Rows)
            {
                if (row.Cells["col_calc"].Value != null && row.Cells["col_calc"].Value.ToString() == calcType.ToString())
                {
                    row.Visible = true;

                    if (showModeOptions)
                    {
                        if (row.Cells["col_mode"].Value != null)
                        {
                            int rowMode = int.Parse(row.Cells["col_mode"].Value.ToString());
                            row.Visible = (rowMode == mode);
                        }
                    }
                }
                else if (row.Cells["col_calc"].Value != null)
                {
                    row.Visible = false;
                }
            }
        }

        private void dgv_nonGradient_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // The new row has no images yet. Columns 1 and 3, colour and ratio colour, display the
            // white icon instead.
            if (this.dgv_nonGradient.Rows[e.RowIndex].IsNewRow)
            {
                if (e.ColumnIndex == 1 || e.ColumnIndex == 3)
                    e.Value = this.whiteIcon;
            }
        }

        #region Export / Import

        private void button_Export_NG_Click(object sender, EventArgs e)
        {
            try
            {
                // The save result is ignored. If validation fails, export still goes ahead with
                // the settings as they were.
                SaveBandLegendValues(); // if values are modified and not saved, they will not be saved as is

                LegendSettings.Update();
                using (Form winForm = new Form())
                {
                    NonGradientImportExport ctrl =
                        new NonGradientImportExport("Export",
                        LegendSettings.Instance.CalculationTypeLegends, winForm);
                    // The dialog grows 25 pixels per supported calculation type, plus 100. With 8
                    // types that is the control height plus 300.
                    winForm.Size = new Size(ctrl.Size.Width + 30, ctrl.Height + uiBase.EntityBll.SupportedLegendCalcTypes.Count * 25 + 100);
                    winForm.Controls.Add(ctrl);
                    winForm.ShowDialog(this);
                }
            }
            catch
            {
                MessageBox.Show("Error occurred when opening Export Legend dialog");
            }
        }

        private void button_Import_NG_Click(object sender, EventArgs e)
        {
            try
            {
                // This name is used only as the label of the file type filter and in the message
                // below. The dialog itself accepts any .uinx or .uin file.
                string typeName = "sellarioBandLegendInfo";
                OpenFileDialog fileopenDlg = new OpenFileDialog
                {
                    CheckFileExists = true,
                    CheckPathExists = true,
                    DefaultExt = string.Concat(typeName, "|*.uinx"),
                    Filter = string.Concat(typeName, "|*.uinx;*.uin"),
                    Multiselect = false,
                };
                // Cancelling the dialog also shows the "select a valid file" message.
                if (fileopenDlg.ShowDialog() != DialogResult.OK || string.IsNullOrWhiteSpace(fileopenDlg.FileName))
                {
                    MessageBox.Show("Please select a valid legend file named " + typeName + ".uinx.");
                    return;
                }
                var legendInfos = SerializationHelper.ProtoBufHelper.DeSerializeX<List<LegendInfo>>(fileopenDlg.FileName);
                if (legendInfos == null)
                {
                    MessageBox.Show("The file is not a valid legend info settings");
                    return;
                }

                var calcTypeLegends = new List<CalculationTypeLegend>();
                foreach (var legendInfo in legendInfos)
                {
                    // Null or empty legend entries from the file are skipped.
                    if (legendInfo == null || legendInfo.Values.Count == 0) continue;

                    // Each imported band list is paired with a clone of the current settings
                    // legend for its type, so the import dialog works on copies.
                    var calcTypeLegend = BridaNex.Helper.CloneObject(LegendSettings.Instance.GetCalcTypeLegend(legendInfo.Key));
                    calcTypeLegend.BandLegendColors = legendInfo;

                    calcTypeLegends.Add(calcTypeLegend);
                }

                using (Form winForm = new Form())
                {
                    NonGradientImportExport ctrl = new NonGradientImportExport("Import",
                        calcTypeLegends, winForm);
                    // Height grows 25 pixels per deserialized entry, skipped ones included, plus
                    // 50.
                    winForm.Size = new Size(ctrl.Size.Width + 30, ctrl.Height + legendInfos.Count * 25 + 50);
                    winForm.Controls.Add(ctrl);
                    if (winForm.ShowDialog(this) == DialogResult.OK)
                    {
                        // On OK the grid and options controls are rebuilt from
                        // LegendSettings.Instance, so only what settings hold at that point is
                        // shown.
                        PopulateLegendBandValues();
                        winForm.Close();
                    }
                }
            }
            catch
            {
                MessageBox.Show("Error occurred when open Import Legend dialog");
            }
        }

        #endregion Export / Import

        #endregion
    }
}
