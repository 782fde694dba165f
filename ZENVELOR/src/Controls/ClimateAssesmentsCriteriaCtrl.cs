/*
 * Edits the daylight assessment criteria kept by ProjectDetails.Instance for the regulation that
 * SetActiveRegulation chose, through one grid and one panel of new-row fields. On Load, Populate
 * shows and enables only the calculation-type radio buttons that the regulation offers, packs them
 * to the left, checks a starting button and calls PopulateCriteria. PopulateCriteria clears the
 * grid and hands it to one Load… method, which adds columns in a fixed order and binds a list cast
 * from the chosen criterion's Criteria. Cell clicks, New Row, Delete Selected Row and Reload From
 * Model change those Criteria lists in place, usually re-sort them, and rebind the grid; the click
 * and paint handlers rely on the column positions the loaders set. Save checks the BREEAM DI and
 * LEED SDA lists for blank type names and reports the first incomplete entry. SetActiveRegulation
 * has to run before Load, since Populate branches on activeReg.
 */
using BridaNex;
using ZENVELORHelper;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using Ookii.Dialogs.Wpf;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace ZENVELOR.Controls
{
    /// <summary>
    /// Keeps no criterion data in fields of its own: each handler asks
    /// ProjectDetails.Instance.GetAssessmentCriteria for the container of the calculation type and
    /// regulation it needs, changes that container's Criteria, and rebinds the grid to a list cast
    /// from it. Under the EN1 regulation the lists are fetched with Regulations.EN17037.
    /// </summary>
    public class ClimateAssesmentsCriteriaCtrl : UserControl
    {
        /// <summary>
        /// uiBase is only stored here. It is first read when Load runs Populate, which takes the
        /// room type names from its RoomBll, so it is set before any handler uses it.
        /// </summary>
        public ClimateAssesmentsCriteriaCtrl(ZENVELOR.UIBase.ZENVELORBase _uiBase)
        {
            InitializeComponent();
            uiBase = _uiBase;
        }

        /// <summary>
        /// The labels for the second area and its credit are hidden before Populate runs. Their
        /// text boxes' VisibleChanged handlers update them only when the box's visibility actually
        /// changes, and without this step they could keep their designer state.
        /// </summary>
        private void ClimateAssesmentsCriteriaCtrl_Load(object sender, EventArgs e)
        {
            label_CreditA2.Visible = false;
            lbl_AreaToComply2.Visible = false;
            Populate();
        }

        /// <summary>
        /// Can be called again after SetActiveRegulation. Each call re-fetches the combo sources,
        /// re-applies which radio buttons are shown and where they sit, and rebuilds the grid
        /// through PopulateCriteria.
        /// </summary>
        public void Populate()
        {
            // The BREEAM DI list is passed through FixSelectedElements on every Populate, whatever
            // regulation is active, and the result replaces its Criteria.
            DIBREEAMCriterion diBreeam = (DIBREEAMCriterion)(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.GetAssessmentCriteria(BridaNex.Helper.CalculationType.DI, BridaNex.Helper.Regulations.BREEAM));
            // Property names come from the keys of ROLPassValues and room names from
            // RoomTypeIdsSortRef. ReloadPropertyAndRoomType repeats these two bindings.
            cmb_CBDMProperty.DataSource = ProjectDetails.Instance.ROLPassValues.Keys.ToList();
            cmb_CBDMRoom.DataSource = this.uiBase.RoomBll.RoomTypeIdsSortRef.Keys.ToList();
            diBreeam.Criteria = ClimateCriterion.FixSelectedElements(diBreeam.Criteria);
            // InitializeComponent already attached this handler. Removing it before adding keeps
            // exactly one subscription, where a repeated Populate would otherwise stack another
            // copy on every call.
            dataGridView_ClimateCriteria.CurrentCellDirtyStateChanged -= DataGridView_ClimateCriteria_CurrentCellDirtyStateChanged;
            dataGridView_ClimateCriteria.CurrentCellDirtyStateChanged += DataGridView_ClimateCriteria_CurrentCellDirtyStateChanged;
            // The reload button sits inside the new-row panel. It is seen only when BS_EN17037 is
            // active and PopulateCriteria has also made that panel visible.
            btn_ReloadFromModel.Visible = activeReg == Helper.Regulations.BS_EN17037;
            // Each button is both shown and enabled only for the regulations that offer its
            // calculation type. The Enabled flag is then reused below to order the layout.
            rdbtn_DI.Enabled = rdbtn_DI.Visible = activeReg == Helper.Regulations.BREEAM;
            rdbtn_DF.Enabled = rdbtn_DF.Visible = activeReg == Helper.Regulations.BREEAM;
            // SDA is the one type offered under every regulation except BREEAM, which is why it is
            // the button checked further down for those regulations.
            rdbtn_SDA.Enabled = rdbtn_SDA.Visible = activeReg != Helper.Regulations.BREEAM;
            rdbtn_SGA.Enabled = rdbtn_SGA.Visible = activeReg == Helper.Regulations.EN1;
            rdbtn_ASE.Enabled = rdbtn_ASE.Visible = activeReg == Helper.Regulations.LEED;
            rdbtn_UDI.Enabled = rdbtn_UDI.Visible = activeReg == Helper.Regulations.EFA;
            // OrderByDescending is a stable sort. Enabled buttons come first, and within each
            // group the buttons keep their Controls order (DF, DI, SGA, UDI, ASE, SDA), which is
            // the order InitializeComponent added them.
            IOrderedEnumerable<System.Windows.Forms.RadioButton> groupBoxRadio = groupBox_ClimateCalculation.Controls.OfType<System.Windows.Forms.RadioButton>().ToList()
                   .OrderByDescending(rb => rb.Enabled);
            // Buttons are placed 50 pixels apart, starting at x = 10. Under LEED only ASE and SDA
            // are enabled, so ASE goes to 10 and SDA to 60. Under BREEAM, DF goes to 10 and DI to
            // 60. The hidden buttons get the later positions.
            int x = 10;
            foreach (System.Windows.Forms.RadioButton button in groupBoxRadio)
            {
                button.Location = new System.Drawing.Point(x, 11);
                x += 50;
            }

            // The checked button is set with its CheckedChanged handler detached, so
            // PopulateCriteria does not run from the event and then again at the end of this
            // method. The button losing its check still raises CheckedChanged, but the handler
            // ignores an unchecked sender.
            if (activeReg == Helper.Regulations.BREEAM)
            {
                rdbtn_DI.CheckedChanged -= rdbtn_ClimateCalcType_CheckedChanged;
                rdbtn_DI.Checked = true;
                rdbtn_DI.CheckedChanged += rdbtn_ClimateCalcType_CheckedChanged;
            }
            else if (!rdbtn_SDA.Checked)
            {
                // Outside BREEAM, SDA is checked unless it already is. A button from an earlier
                // regulation, such as DI after BREEAM, may still be checked although it is now
                // hidden.
                rdbtn_SDA.CheckedChanged -= rdbtn_ClimateCalcType_CheckedChanged;
                rdbtn_SDA.Checked = true;
                rdbtn_SDA.CheckedChanged += rdbtn_ClimateCalcType_CheckedChanged;
            }

            // Runs on every Populate, even when no checked state changed, so the grid and the
            // panel follow the current regulation.
            PopulateCriteria();
        }

        /// <summary>
        /// Shows a message and returns false for the first incomplete entry; otherwise returns
        /// true. It checks only the BREEAM DI list (property and space type) and the LEED SDA list
        /// (property type), whatever regulation is active.
        /// </summary>
        public bool Save()
        {
            DIBREEAMCriterion diBreeam = (DIBREEAMCriterion)(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.GetAssessmentCriteria(BridaNex.Helper.CalculationType.DI, BridaNex.Helper.Regulations.BREEAM));
            SDALEEDCriterion sda = (SDALEEDCriterion)ProjectDetails.Instance.GetAssessmentCriteria(BridaNex.Helper.CalculationType.SDA, BridaNex.Helper.Regulations.LEED);
            // FindIndex returns the first matching position in Criteria, or -1 when there is none.
            // The message shows it one-based: a blank third entry gives i = 2 and "row number: 3".
            int i = -1;
            if ((i = diBreeam.Criteria.FindIndex(c => string.IsNullOrWhiteSpace(c.PropertyType) || string.IsNullOrWhiteSpace(c.SpaceType))) >= 0)
            {
                System.Windows.Forms.MessageBox.Show($"Please complete BREEAM Climate Criterion entry for row number: { (i + 1).ToString() }");
                return false;
            }
            // i is reused. The LEED SDA check runs only when every BREEAM DI entry passed.
            if ((i = sda.Criteria.FindIndex(c => string.IsNullOrWhiteSpace(c.PropertyType))) >= 0)
            {
                System.Windows.Forms.MessageBox.Show($"Please complete LEED Climate Criterion entry for row number: { (i + 1).ToString() }");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reacts to clicks on cell content, mostly the Selected checkbox. BREEAM selects the
        /// clicked row within the rows GetCriteria returns for its property and space type. EN1
        /// selects every row GetCriteria returns for the clicked Level. LEED only rebinds.
        /// </summary>
        private void dataGridView_ClimateCriteria_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header cells report negative indexes, and these bounds stop the row lookup below
            // from running for them.
            if (e.ColumnIndex < 0 || e.ColumnIndex >= this.dataGridView_ClimateCriteria.ColumnCount || e.RowIndex < 0
              || e.RowIndex >= this.dataGridView_ClimateCriteria.RowCount)
            {
                return;
            }

            // The new-row placeholder, and any row not bound to a ClimateCriterion, give null here
            // and are ignored.
            ClimateCriterion criterion = dataGridView_ClimateCriteria.Rows[e.RowIndex].DataBoundItem as ClimateCriterion;
            if (criterion == null)
                return;

            try
            {
                if (activeReg == Helper.Regulations.BREEAM)
                {

                    // Only indexes 0 to 2 trigger reselection; in the BREEAM layouts these are
                    // Selected, Property Type and Space Type. Clicks on the numeric columns fall
                    // through to Invalidate.
                    if (e.ColumnIndex == 0 || e.ColumnIndex == 1 || e.ColumnIndex == 2)
                    {
                        ClimateCriterion diBreeam = null;
                        List<ClimateCriterion> selectedCriterion;
                        if (rdbtn_DF.Checked)
                        {
                            diBreeam = (DFBREEAMCriterion)(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.GetAssessmentCriteria(BridaNex.Helper.CalculationType.DF, BridaNex.Helper.Regulations.BREEAM));
                            // The query is a blank ClimateCriterion that carries only the clicked
                            // row's property and space type. Whatever it returns is unselected
                            // before the clicked row is set, so a click here can only select a row
                            // and never clears the clicked one.
                            selectedCriterion = diBreeam.GetCriteria(new ClimateCriterion() { PropertyType = criterion.PropertyType, SpaceType = criterion.SpaceType });
                            if (selectedCriterion != null)
                                selectedCriterion.ForEach(p => p.IsSelected = false);
                            criterion.IsSelected = true;
                            // Re-sorting by property, then space, and binding a new list makes the
                            // grid show the changed IsSelected values. It also keeps rows grouped
                            // for the separator lines drawn in CellPainting.
                            diBreeam.Criteria = diBreeam.Criteria.OrderBy(c => c.PropertyType).ThenBy(c => c.SpaceType).ToList();
                            this.dataGridView_ClimateCriteria.DataSource = diBreeam.Criteria
                               .Cast<DFBREEAMCriterion>().ToList();
                        }
                        else if (rdbtn_DI.Checked)
                        {
                            // Same steps as the DF branch, applied to the DI list and binding DI
                            // rows.
                            diBreeam = (DIBREEAMCriterion)(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.GetAssessmentCriteria(BridaNex.Helper.CalculationType.DI, BridaNex.Helper.Regulations.BREEAM));
                            selectedCriterion = diBreeam.GetCriteria(new ClimateCriterion() { PropertyType = criterion.PropertyType, SpaceType = criterion.SpaceType });
                            if (selectedCriterion != null)
                                selectedCriterion.ForEach(p => p.IsSelected = false);
                            criterion.IsSelected = true;
                            diBreeam.Criteria = diBreeam.Criteria.OrderBy(c => c.PropertyType).ThenBy(c => c.SpaceType).ToList();
                            this.dataGridView_ClimateCriteria.DataSource = diBreeam.Criteria
                               .Cast<DIBREEAMCriterion>().ToList();
                        }
                    }
                }
                else if (activeReg == Helper.Regulations.EN1)
                {
                    // EN1 rows are chosen by Level: every row is cleared first, then every row
                    // GetCriteria returns for the clicked row's Level is set, so a whole rating
                    // group switches together. The bound list is not replaced; only Invalidate
                    // below redraws it.
                    if (rdbtn_SDA.Checked)
                    {
                        ClimateCriterion sda = (SDAEN17037Criterion)(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.GetAssessmentCriteria(BridaNex.Helper.CalculationType.SDA, BridaNex.Helper.Regulations.EN17037));
                        sda.Criteria.ForEach(c => c.IsSelected = false);
                        List<ClimateCriterion> selectedCriterion = sda.GetCriteria(new SDAEN17037Criterion() { Level = (criterion as SDAEN17037Criterion).Level });
                        if (selectedCriterion != null)
                            selectedCriterion.ForEach(p => p.IsSelected = true);
                    }
                    else if (rdbtn_SGA.Checked)
                    {
                        ClimateCriterion sga = (SGAEN17037Criterion)(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.GetAssessmentCriteria(BridaNex.Helper.CalculationType.SGA, BridaNex.Helper.Regulations.EN17037));
                        sga.Criteria.ForEach(c => c.IsSelected = false);
                        List<ClimateCriterion> selectedCriterion = sga.GetCriteria(new SGAEN17037Criterion() { Level = (criterion as SGAEN17037Criterion).Level });
                        if (selectedCriterion != null)
                            selectedCriterion.ForEach(p => p.IsSelected = true);
                    }
                }
                else if (activeReg == Helper.Regulations.BS_EN17037)
                {
                    // BS_EN17037 uses the same Level-based selection, but only while SGA is
                    // checked; other clicks change nothing here.
                    if (rdbtn_SGA.Checked)
                    {
                        ClimateCriterion sga = (SGABS_EN17037Criterion)(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.GetAssessmentCriteria(BridaNex.Helper.CalculationType.SGA, BridaNex.Helper.Regulations.BS_EN17037));
                        sga.Criteria.ForEach(c => c.IsSelected = false);
                        List<ClimateCriterion> selectedCriterion = sga.GetCriteria(new SGABS_EN17037Criterion() { Level = (criterion as SGABS_EN17037Criterion).Level });
                        if (selectedCriterion != null)
                            selectedCriterion.ForEach(p => p.IsSelected = true);
                    }
                }
                else if (activeReg == Helper.Regulations.LEED)
                {
                    // LEED changes no selection. The grid is rebound to the single ASE criterion
                    // or to the SDA list.
                    if (rdbtn_ASE.Checked)
                    {
                        ASELEEDCriterion ase = (ASELEEDCriterion)(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.GetAssessmentCriteria(BridaNex.Helper.CalculationType.ASE, BridaNex.Helper.Regulations.LEED));
                        // The ASE row is the container criterion itself, wrapped in a one-item
                        // list, not an entry of its Criteria.
                        dataGridView_ClimateCriteria.DataSource = new List<ClimateCriterion>() { ase };
                    }
                    else
                    {
                        SDALEEDCriterion sda = (SDALEEDCriterion)(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.GetAssessmentCriteria(BridaNex.Helper.CalculationType.SDA, BridaNex.Helper.Regulations.LEED));
                        this.dataGridView_ClimateCriteria.DataSource = sda.Criteria
                           .Cast<SDALEEDCriterion>().ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown in the branches above ends here, shows this fixed text, and
                // execution still reaches Invalidate below.
                System.Windows.Forms.MessageBox.Show("Cannot deselect the selected row. To deselect the selected row, Select unselected row.");
            }

            // Invalidate schedules a repaint of the whole grid, so checkbox states and separator
            // lines show the new IsSelected values and row order.
            dataGridView_ClimateCriteria.Invalidate();
        }

        /// <summary>
        /// Only stores the regulation. Nothing is rebuilt until Populate runs, which Load does when
        /// the control is first shown.
        /// </summary>
        public void SetActiveRegulation(Helper.Regulations reg)
        {
            activeReg = reg;
        }

        /// <summary>
        /// Builds a criterion from the new-row fields for the active regulation and calculation
        /// type, refuses duplicates with a message, then adds it to the project list, re-sorts and
        /// rebinds. Every failed check returns before the list is touched.
        /// </summary>
        private void btn_AddCBDMCriterion_Click(object sender, EventArgs e)
        {
            if (this.activeReg == Helper.Regulations.BREEAM)
            {
                // BREEAM rows need both a property and a room type; SelectedIndex is -1 while
                // nothing is chosen.
                if (this.cmb_CBDMProperty.SelectedIndex < 0 || this.cmb_CBDMRoom.SelectedIndex < 0)
                {
                    System.Windows.Forms.MessageBox.Show("Please complete the fields for the new row.");
                    return;
                }


                if (this.rdbtn_DI.Checked)
                {
                    DIBREEAMCriterion diBreemCr = new DIBREEAMCriterion();
                    diBreemCr.PropertyType = this.cmb_CBDMProperty.SelectedItem.ToString();
                    diBreemCr.SpaceType = this.cmb_CBDMRoom.SelectedItem.ToString();
                    // Parse receives 300 and 90 as its second arguments for lux and minimum lux.
                    // ParseAndCheckParameter receives the field name and the bounds 1.001 and
                    // 8760, and a result of -1 ends the add.
                    diBreemCr.TargetLux = ZENVELORHelper.UIHelper.Parse<double>(this.txt_TargetLux.Text, 300);
                    diBreemCr.TargetLuxMin = ZENVELORHelper.UIHelper.Parse<double>(this.txt_TargetLuxMin.Text, 90);
                    diBreemCr.TargetHours = ZENVELORHelper.UIHelper.ParseAndCheckParameter(this.txt_TargetHrs.Text, "Target Hours", 1.001, 8760);
                    if (diBreemCr.TargetHours == -1)
                        return;
                    // Area to Comply is bounded to 0.00–1.00, and a -1 result again ends the add.
                    diBreemCr.AreaToComply = ZENVELORHelper.UIHelper.ParseAndCheckParameter(this.txt_AreaToComply.Text, "Area to Comply", 0.00, 1.00);
                    if (diBreemCr.AreaToComply == -1)
                        return;
                    diBreemCr.CreditForAreaToComply = ZENVELORHelper.UIHelper.Parse<int>(this.txt_CreditForAreaToComply.Text, 1);
                    // New DI and DF rows start unselected; a row is chosen later with the Selected
                    // checkbox.
                    diBreemCr.IsSelected = false;

                    DIBREEAMCriterion diBreeam = (DIBREEAMCriterion)(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.GetAssessmentCriteria(BridaNex.Helper.CalculationType.DI, BridaNex.Helper.Regulations.BREEAM));

                    // A duplicate must match all seven values, using exact == on the doubles and
                    // case-sensitive == on the names. An existing Office/Kitchen row at 300 lux
                    // therefore does not block an Office/Kitchen entry at 250 lux.
                    if (diBreeam.Criteria.Where(c => c.AreaToComply == diBreemCr.AreaToComply
                    && c.CreditForAreaToComply == diBreemCr.CreditForAreaToComply
                    && c.PropertyType == diBreemCr.PropertyType
                    && c.SpaceType == diBreemCr.SpaceType
                    && c.TargetHours == diBreemCr.TargetHours
                    && c.TargetLux == diBreemCr.TargetLux
                    && ((DIBREEAMCriterion)c).TargetLuxMin == diBreemCr.TargetLuxMin
                    ).FirstOrDefault() != null)
                    {
                        System.Windows.Forms.MessageBox.Show($"A record for { diBreemCr.PropertyType } property and { diBreemCr.SpaceType } space type "
                           + "" + $" with specified details already exists.");
                        return;
                    }

                    // Criteria is re-sorted and reassigned after the add, so the new row lands
                    // inside its property/space group instead of at the end.
                    diBreeam.Criteria.Add(diBreemCr);
                    diBreeam.Criteria = diBreeam.Criteria.OrderBy(c => c.PropertyType).ThenBy(c => c.SpaceType).ToList();
                    this.dataGridView_ClimateCriteria.DataSource = diBreeam.Criteria.Cast<DIBREEAMCriterion>().ToList();

                }
                else if (this.rdbtn_DF.Checked)
                {
                    DFBREEAMCriterion dfBreemCr = new DFBREEAMCriterion();
                    dfBreemCr.PropertyType = this.cmb_CBDMProperty.SelectedItem.ToString();
                    dfBreemCr.SpaceType = this.cmb_CBDMRoom.SelectedItem.ToString();
                    // DF has no lux field: TargetAdf is read from the Target Lux box, which
                    // PopulateCriteria relabels Target Adf in DF mode. Parse receives 2 as its
                    // second argument.
                    dfBreemCr.TargetAdf = ZENVELORHelper.UIHelper.Parse<double>(this.txt_TargetLux.Text, 2);
                    dfBreemCr.AreaToComply = ZENVELORHelper.UIHelper.ParseAndCheckParameter(this.txt_AreaToComply.Text, "Area to Comply", 0.00, 1.00);
                    if (dfBreemCr.AreaToComply == -1)
                        return;
                    dfBreemCr.CreditForAreaToComply = ZENVELORHelper.UIHelper.Parse<int>(this.txt_CreditForAreaToComply.Text, 1);
                    dfBreemCr.IsSelected = false;

                    DFBREEAMCriterion diBreeam = (DFBREEAMCriterion)(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.GetAssessmentCriteria(BridaNex.Helper.CalculationType.DF, BridaNex.Helper.Regulations.BREEAM));

                    // A DF duplicate must match area, credit, both type names and TargetAdf
                    // exactly.
                    if (diBreeam.Criteria.Where(c => c.AreaToComply == dfBreemCr.AreaToComply
                    && c.CreditForAreaToComply == dfBreemCr.CreditForAreaToComply
                    && c.PropertyType == dfBreemCr.PropertyType
                    && c.SpaceType == dfBreemCr.SpaceType
                    && ((DFBREEAMCriterion)c).TargetAdf == dfBreemCr.TargetAdf
                    ).FirstOrDefault() != null)
                    {
                        System.Windows.Forms.MessageBox.Show($"A record for { dfBreemCr.PropertyType } property and { dfBreemCr.SpaceType } space type "
                           + "" + $" with specified details already exists.");
                        return;
                    }

                    diBreeam.Criteria.Add(dfBreemCr);
                    diBreeam.Criteria = diBreeam.Criteria.OrderBy(c => c.PropertyType).ThenBy(c => c.SpaceType).ToList();
                    this.dataGridView_ClimateCriteria.DataSource = diBreeam.Criteria.Cast<DFBREEAMCriterion>().ToList();

                }
            }
            else if (activeReg == Helper.Regulations.LEED)
            {
                // LEED rows are keyed by property type alone, so the room combo is not required
                // here.
                if (this.cmb_CBDMProperty.SelectedIndex < 0)
                {
                    System.Windows.Forms.MessageBox.Show("Please complete the fields for the new row.");
                    return;
                }

                string propeertyType = this.cmb_CBDMProperty.SelectedItem.ToString();
                SDALEEDCriterion sda = (SDALEEDCriterion)(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.GetAssessmentCriteria(BridaNex.Helper.CalculationType.SDA, BridaNex.Helper.Regulations.LEED));
                // The existing-row check ignores case, so adding "office" while "Office" exists is
                // refused. No other field is compared, so LEED allows one row per property type.
                SDALEEDCriterion sdaLEED = (SDALEEDCriterion)sda.Criteria.Where(c => c.PropertyType.Equals(propeertyType, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

                if (sdaLEED != null)
                {
                    System.Windows.Forms.MessageBox.Show($"A record for { propeertyType } property already exists.");
                    return;
                }

                sdaLEED = new SDALEEDCriterion();
                sdaLEED.PropertyType = propeertyType;
                sdaLEED.TargetLux = ZENVELORHelper.UIHelper.Parse<double>(this.txt_TargetLux.Text, 300);
                // Under LEED, Target Hours is bounded to 0.00–1.00, not the 1.001 and 8760 used
                // for BREEAM DI.
                sdaLEED.TargetHours = ZENVELORHelper.UIHelper.ParseAndCheckParameter(this.txt_TargetHrs.Text, "Tarhet Hours", 0.00, 1.00);
                if (sdaLEED.TargetHours == -1)
                    return;
                sdaLEED.AreaToComply = ZENVELORHelper.UIHelper.ParseAndCheckParameter(this.txt_AreaToComply.Text, "Area to Comply", 0.00, 1.00);
                if (sdaLEED.AreaToComply == -1)
                    return;
                // LEED has a second area threshold with its own credit. Both areas are checked the
                // same way, and either -1 result ends the add before anything is stored.
                sdaLEED.AreaToComply2 = ZENVELORHelper.UIHelper.ParseAndCheckParameter(this.txt_AreaToComply2.Text, "Area to Comply 2", 0.00, 1.00);
                if (sdaLEED.AreaToComply2 == -1)
                    return;
                sdaLEED.CreditForAreaToComply = ZENVELORHelper.UIHelper.Parse<int>(this.txt_CreditForAreaToComply.Text, 1);
                sdaLEED.CreditForAreaToComply2 = ZENVELORHelper.UIHelper.Parse<int>(this.txt_CreditForAreaToComply2.Text, 1);
                // LEED rows are added already selected, unlike BREEAM rows.
                sdaLEED.IsSelected = true;

                sda.Criteria.Add(sdaLEED);
                // Sorted by property type only, which is the column CellPainting compares under
                // LEED.
                sda.Criteria = sda.Criteria.OrderBy(c => c.PropertyType).ToList();
                this.dataGridView_ClimateCriteria.DataSource = sda.Criteria.Cast<SDALEEDCriterion>().ToList();

            }
            else if (activeReg == Helper.Regulations.EFA)
            {
                // EFA supports UDI rows, keyed by property and room type, and SDA rows, keyed by
                // property type.
                if (this.rdbtn_UDI.Checked)
                {
                    if (this.cmb_CBDMProperty.SelectedIndex < 0 || this.cmb_CBDMRoom.SelectedIndex < 0)
                    {
                        System.Windows.Forms.MessageBox.Show("Please complete the fields for the new row.");
                        return;
                    }

                    string propertyType = this.cmb_CBDMProperty.SelectedItem.ToString();
                    string spaceType = this.cmb_CBDMRoom.SelectedItem.ToString();
                    UDIEFACriterion udi = (UDIEFACriterion)(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.GetAssessmentCriteria(BridaNex.Helper.CalculationType.UDI, BridaNex.Helper.Regulations.EFA));
                    // Both names are matched ignoring case. The new UDI row is refused if that
                    // property and room pair already exists, whatever its numbers.
                    UDIEFACriterion udiEFA = (UDIEFACriterion)udi.Criteria.Where(c => c.PropertyType.Equals(propertyType,
                       StringComparison.OrdinalIgnoreCase) && c.SpaceType.Equals(spaceType, StringComparison.OrdinalIgnoreCase)
                       ).FirstOrDefault();

                    if (udiEFA != null)
                    {
                        System.Windows.Forms.MessageBox.Show($"A record for { propertyType } property and { spaceType } room type already exists.");
                        return;
                    }

                    udiEFA = new UDIEFACriterion();
                    udiEFA.PropertyType = propertyType;
                    udiEFA.SpaceType = spaceType;
                    udiEFA.TargetLux = ZENVELORHelper.UIHelper.Parse<double>(this.txt_TargetLux.Text, 300);
                    // 300 and 3000 are the second arguments for TargetLux and TargetLuxMin.
                    // LoadEFAUDICriteria shows these under Target Lux Max and Target Lux Min.
                    udiEFA.TargetLuxMin = ZENVELORHelper.UIHelper.Parse<double>(this.txt_TargetLuxMin.Text, 3000);
                    udiEFA.TargetHours = ZENVELORHelper.UIHelper.ParseAndCheckParameter(this.txt_TargetHrs.Text, "Tarhet Hours", 0.00, 1.00);
                    // Here a -1 result also shows its own message before returning, on top of
                    // whatever ParseAndCheckParameter reports.
                    if (udiEFA.TargetHours == -1)
                    {
                        System.Windows.Forms.MessageBox.Show("No value is set for Target Hours");
                        return;
                    }
                    // Average UDI is read from the Area to Comply box, which PopulateCriteria
                    // relabels in UDI mode. It is stored as PassTarget and bounded to 0–1.
                    udiEFA.PassTarget = ZENVELORHelper.UIHelper.ParseAndCheckParameter(this.txt_AreaToComply.Text, "Average UDI", 0, 1);

                    if (udiEFA.PassTarget == -1)
                    {
                        System.Windows.Forms.MessageBox.Show("No value is set for Average UDI");
                        return;
                    }

                    udi.Criteria.Add(udiEFA);
                    // Sorted by property only. OrderBy is stable, so the new row goes last within
                    // its property group.
                    udi.Criteria = udi.Criteria.OrderBy(c => c.PropertyType).ToList();
                    this.dataGridView_ClimateCriteria.DataSource = udi.Criteria.Cast<UDIEFACriterion>().ToList();
                }
                else if (this.rdbtn_SDA.Checked)
                {
                    // EFA SDA rows need only a property type, and the duplicate check below
                    // ignores case.
                    if (this.cmb_CBDMProperty.SelectedIndex < 0)
                    {
                        System.Windows.Forms.MessageBox.Show("Please complete the fields for the new row.");
                        return;
                    }
                    string propertyType = this.cmb_CBDMProperty.SelectedItem.ToString();
                    SDAEFACriterion sda = (SDAEFACriterion)(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.GetAssessmentCriteria(BridaNex.Helper.CalculationType.SDA, BridaNex.Helper.Regulations.EFA));
                    SDAEFACriterion sdaEFA = (SDAEFACriterion)sda.Criteria.Where(c => c.PropertyType.Equals(propertyType, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

                    if (sdaEFA != null)
                    {
                        System.Windows.Forms.MessageBox.Show($"A record for { propertyType } property already exists.");
                        return;
                    }

                    sdaEFA = new SDAEFACriterion();
                    sdaEFA.PropertyType = propertyType;
                    sdaEFA.TargetLux = ZENVELORHelper.UIHelper.Parse<double>(this.txt_TargetLux.Text, 300);
                    sdaEFA.TargetHours = ZENVELORHelper.UIHelper.ParseAndCheckParameter(this.txt_TargetHrs.Text, "Tarhet Hours", 0.00, 1.00);
                    if (sdaEFA.TargetHours == -1)
                        return;
                    sdaEFA.AreaToComply = ZENVELORHelper.UIHelper.ParseAndCheckParameter(this.txt_AreaToComply.Text, "Area to Comply", 0.00, 1.00);
                    if (sdaEFA.AreaToComply == -1)
                        return;
                    sdaEFA.CreditForAreaToComply = ZENVELORHelper.UIHelper.Parse<int>(this.txt_CreditForAreaToComply.Text, 1);
                    // Like LEED SDA rows, new EFA SDA rows start selected.
                    sdaEFA.IsSelected = true;
                    sda.Criteria.Add(sdaEFA);
                    sda.Criteria = sda.Criteria.OrderBy(c => c.PropertyType).ToList();
                    this.dataGridView_ClimateCriteria.DataSource = sda.Criteria.Cast<SDAEFACriterion>().ToList();
                }
            }
            else if (activeReg == Helper.Regulations.BS_EN17037)
            {
                // BS_EN17037 SDA rows are keyed by room type alone and carry no property type. For
                // that reason the delete handler checks SpaceType on rows with a blank
                // PropertyType.
                if (this.rdbtn_SDA.Checked)
                {
                    if (this.cmb_CBDMRoom.SelectedIndex < 0)
                    {
                        System.Windows.Forms.MessageBox.Show("Please complete the fields for the new row.");
                        return;
                    }
                    string roomtype = this.cmb_CBDMRoom.SelectedItem.ToString();
                    SDABS_EN17037Criterion sda = (SDABS_EN17037Criterion)(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.GetAssessmentCriteria(BridaNex.Helper.CalculationType.SDA, BridaNex.Helper.Regulations.BS_EN17037));
                    SDABS_EN17037Criterion sdaBS_EN17037 = (SDABS_EN17037Criterion)sda.Criteria.Where(c => c.SpaceType.Equals(roomtype, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

                    if (sdaBS_EN17037 != null)
                    {
                        System.Windows.Forms.MessageBox.Show($"A record for { roomtype } room type already exists.");
                        return;
                    }

                    sdaBS_EN17037 = new SDABS_EN17037Criterion();
                    sdaBS_EN17037.SpaceType = roomtype;
                    // Parse receives 100 as its second argument for lux. This table has no credit
                    // fields.
                    sdaBS_EN17037.TargetLux = ZENVELORHelper.UIHelper.Parse<double>(this.txt_TargetLux.Text, 100);
                    sdaBS_EN17037.TargetHours = ZENVELORHelper.UIHelper.ParseAndCheckParameter(this.txt_TargetHrs.Text, "Tarhet Hours", 0.00, 1.00);
                    if (sdaBS_EN17037.TargetHours == -1)
                        return;
                    sdaBS_EN17037.AreaToComply = ZENVELORHelper.UIHelper.ParseAndCheckParameter(this.txt_AreaToComply.Text, "Area to Comply", 0.00, 1.00);
                    if (sdaBS_EN17037.AreaToComply == -1)
                        return;
                    sda.Criteria.Add(sdaBS_EN17037);
                    // After sorting by room type, the BS_EN17037 DF criterion is given the same
                    // list, so its Criteria follows the SDA table after each add.
                    sda.Criteria = sda.Criteria.OrderBy(c => c.SpaceType).ToList();
                    ((ClimateCriterion)ProjectDetails.Instance.GetAssessmentCriteria(BridaNex.Helper.CalculationType.DF, BridaNex.Helper.Regulations.BS_EN17037))
                        .Criteria = sda.Criteria;

                    this.dataGridView_ClimateCriteria.DataSource = sda.Criteria.Cast<SDABS_EN17037Criterion>().ToList();
                }
            }
            // Refresh repaints at once. Paths that returned early never reach it.
            this.dataGridView_ClimateCriteria.Refresh();
        }

        /// <summary>
        /// Removes the first selected row from the active list, unless it is a default row, then
        /// rebinds. MultiSelect is off, so at most one row is selected. In the grid's default
        /// selection mode a row counts as selected only when picked by its header.
        /// </summary>
        private void btn_DelCBDMRow_Click(object sender, EventArgs e)
        {
            if (this.dataGridView_ClimateCriteria.SelectedRows == null || this.dataGridView_ClimateCriteria.SelectedRows.Count == 0)
            {
                return;
            }
            // The new-row placeholder has no bound item and is skipped.
            ClimateCriterion criterion = this.dataGridView_ClimateCriteria.SelectedRows[0].DataBoundItem as ClimateCriterion;
            if (criterion == null)
                return;
            // Rows without a property type are identified by space type, so the check compares
            // them with DefaultSpaceType and every other row with DefaultPropertyType, ignoring
            // case.
            if (string.IsNullOrWhiteSpace(criterion.PropertyType))
            {
                if (criterion.SpaceType.Equals(ClimateCriterion.DefaultSpaceType, StringComparison.OrdinalIgnoreCase))
                {
                    System.Windows.Forms.MessageBox.Show($"Cannot delete { ClimateCriterion.DefaultSpaceType }");
                    return;
                }
            }
            else
            {
                if (criterion.PropertyType.Equals(ClimateCriterion.DefaultPropertyType, StringComparison.OrdinalIgnoreCase))
                {
                    System.Windows.Forms.MessageBox.Show($"Cannot delete { ClimateCriterion.DefaultPropertyType }");
                    return;
                }
            }



            // Each branch re-fetches its list, removes the row object, re-sorts and binds a new
            // list. EN1 and ASE have no branch here; their tables are shown with the edit panel
            // hidden.
            if (activeReg == Helper.Regulations.BREEAM)
            {
                if (this.rdbtn_DI.Checked)
                {
                    DIBREEAMCriterion diBreeam = (DIBREEAMCriterion)(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.GetAssessmentCriteria(BridaNex.Helper.CalculationType.DI, BridaNex.Helper.Regulations.BREEAM));
                    diBreeam.Criteria.Remove(criterion as DIBREEAMCriterion);
                    // After a BREEAM removal, FixSelectedElements is applied again before sorting,
                    // as Populate does when the control loads.
                    diBreeam.Criteria = ClimateCriterion.FixSelectedElements(diBreeam.Criteria);
                    diBreeam.Criteria = diBreeam.Criteria.OrderBy(c => c.PropertyType).ThenBy(c => c.SpaceType).ToList();
                    this.dataGridView_ClimateCriteria.DataSource = diBreeam.Criteria.Cast<DIBREEAMCriterion>().ToList();
                }
                else if (this.rdbtn_DF.Checked)
                {
                    DFBREEAMCriterion dfBreeam = (DFBREEAMCriterion)(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.GetAssessmentCriteria(BridaNex.Helper.CalculationType.DF, BridaNex.Helper.Regulations.BREEAM));
                    dfBreeam.Criteria.Remove(criterion as DFBREEAMCriterion);
                    dfBreeam.Criteria = ClimateCriterion.FixSelectedElements(dfBreeam.Criteria);
                    dfBreeam.Criteria = dfBreeam.Criteria.OrderBy(c => c.PropertyType).ThenBy(c => c.SpaceType).ToList();
                    this.dataGridView_ClimateCriteria.DataSource = dfBreeam.Criteria.Cast<DFBREEAMCriterion>().ToList();

                }
            }
            else if (activeReg == Helper.Regulations.LEED)
            {
                SDALEEDCriterion sdaLEED = (SDALEEDCriterion)(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.GetAssessmentCriteria(BridaNex.Helper.CalculationType.SDA, BridaNex.Helper.Regulations.LEED));
                // LEED, EFA and BS_EN17037 removals only re-sort by their key column, without
                // FixSelectedElements.
                sdaLEED.Criteria.Remove(criterion as SDALEEDCriterion);
                sdaLEED.Criteria = sdaLEED.Criteria.OrderBy(c => c.PropertyType).ToList();
                this.dataGridView_ClimateCriteria.DataSource = sdaLEED.Criteria.Cast<SDALEEDCriterion>().ToList();
            }
            else if (activeReg == Helper.Regulations.EFA)
            {
                if (this.rdbtn_UDI.Checked)
                {
                    UDIEFACriterion udiEFA = (UDIEFACriterion)(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.GetAssessmentCriteria(BridaNex.Helper.CalculationType.UDI, BridaNex.Helper.Regulations.EFA));
                    udiEFA.Criteria.Remove(criterion as UDIEFACriterion);
                    udiEFA.Criteria = udiEFA.Criteria.OrderBy(c => c.PropertyType).ToList();
                    this.dataGridView_ClimateCriteria.DataSource = udiEFA.Criteria.Cast<UDIEFACriterion>().ToList();

                }
                else if (rdbtn_SDA.Checked)
                {
                    SDAEFACriterion sdaEFA = (SDAEFACriterion)(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.GetAssessmentCriteria(BridaNex.Helper.CalculationType.SDA, BridaNex.Helper.Regulations.EFA));
                    sdaEFA.Criteria.Remove(criterion as SDAEFACriterion);
                    sdaEFA.Criteria = sdaEFA.Criteria.OrderBy(c => c.PropertyType).ToList();
                    this.dataGridView_ClimateCriteria.DataSource = sdaEFA.Criteria.Cast<SDAEFACriterion>().ToList();
                }
            }
            else if (activeReg == Helper.Regulations.BS_EN17037)
            {
                if (this.rdbtn_SDA.Checked)
                {
                    SDABS_EN17037Criterion sdaBS = (SDABS_EN17037Criterion)(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.GetAssessmentCriteria(BridaNex.Helper.CalculationType.SDA, BridaNex.Helper.Regulations.BS_EN17037));
                    sdaBS.Criteria.Remove(criterion as SDABS_EN17037Criterion);
                    sdaBS.Criteria = sdaBS.Criteria.OrderBy(c => c.SpaceType).ToList();
                    this.dataGridView_ClimateCriteria.DataSource = sdaBS.Criteria.Cast<SDABS_EN17037Criterion>().ToList();
                }
            }
        }

        private void button_SelectCriteria_Click(object sender, EventArgs e)
        {
            if (this.dataGridView_ClimateCriteria.SelectedRows == null)
                return;

            int count = this.dataGridView_ClimateCriteria.SelectedRows.Count;

            if (count == 0)
            {
                return;
            }
        }

        /// <summary>
        /// CheckedChanged fires both for the button losing its check and for the one gaining it.
        /// Returning for the unchecked sender keeps PopulateCriteria to one run per switch.
        /// </summary>
        private void rdbtn_ClimateCalcType_CheckedChanged(object sender, EventArgs e)
        {
            System.Windows.Forms.RadioButton rdBtn = sender as System.Windows.Forms.RadioButton;
            if (rdBtn == null || rdBtn.Checked == false)
                return;

            this.PopulateCriteria();
        }

        /// <summary>
        /// Builds a combo column whose items are the given strings and whose value binds to
        /// propertyName. Name is set to the display text here, while CreateDGVColumn names columns
        /// by property; CellPainting reads columns by index, not by name.
        /// </summary>
        private DataGridViewComboBoxColumn CreateDGVComboBoxWithEnums(List<string> datasource, string displayName, string propertyName,
            bool isReadOnly)
        {
            DataGridViewComboBoxColumn dGVComboBoxColumn = new DataGridViewComboBoxColumn();
            dGVComboBoxColumn.DataSource = datasource;
            dGVComboBoxColumn.DataPropertyName = propertyName;
            dGVComboBoxColumn.Name = displayName;
            dGVComboBoxColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            dGVComboBoxColumn.ReadOnly = isReadOnly;
            return dGVComboBoxColumn;
        }

        /// <summary>
        /// Returns a checkbox column when isCheckBox is true, otherwise a text column. It is bound
        /// to propertyName, named by it and headed by displayName, and it sizes to all of its
        /// cells.
        /// </summary>
        private DataGridViewColumn CreateDGVColumn(string displayName, string propertyName, bool isReadOnly, bool isCheckBox)
        {
            DataGridViewColumn dataGridViewColumn = null;

            if (!isCheckBox)
            {
                dataGridViewColumn = new DataGridViewTextBoxColumn();
            }
            else
            {
                dataGridViewColumn = new DataGridViewCheckBoxColumn();
            }

            dataGridViewColumn.DataPropertyName = propertyName;
            dataGridViewColumn.Name = propertyName;
            dataGridViewColumn.HeaderText = displayName;
            dataGridViewColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewColumn.ReadOnly = isReadOnly;
            return dataGridViewColumn;
        }

        /// <summary>
        /// Adds the eight BREEAM DI columns in a fixed order: Selected at 0, Property Type at 1 and
        /// Space Type at 2. The click and paint handlers depend on these positions. It then sorts
        /// the list in place and binds a new list over it.
        /// </summary>
        private void LoadBREEAMDiCriteria(DIBREEAMCriterion diBreeam, DataGridView dgv)
        {

            // Each combo list joins the project's known names with the names already used by the
            // criteria, so every existing row's value is among the combo items. Enumerable.Union
            // compares with the default case-sensitive comparer, not the sets' own comparer:
            // project keys {Office} and criteria {office, School} give Office, office, School.
            HashSet<string> propertyTypes = new HashSet<string>(ProjectDetails.Instance.ROLPassValues.Keys,
                StringComparer.OrdinalIgnoreCase);
            HashSet<string> criteriaPropertyTypes = new HashSet<string>(diBreeam.Criteria.Select(c => c.PropertyType),
                StringComparer.OrdinalIgnoreCase);
            HashSet<string> spaceTypes = new HashSet<string>(this.uiBase.RoomBll.RoomTypeIdsSortRef.Keys,
                StringComparer.OrdinalIgnoreCase);
            HashSet<string> criteriaSpaceTypes = new HashSet<string>(diBreeam.Criteria.Select(c => c.SpaceType),
                StringComparer.OrdinalIgnoreCase);

            dgv.Columns.Add(this.CreateDGVColumn("Selected", "IsSelected", false, true));
            dgv.Columns.Add(this.CreateDGVComboBoxWithEnums(propertyTypes.Union(criteriaPropertyTypes).ToList(),
               "Property Type", "PropertyType", false));
            dgv.Columns.Add(this.CreateDGVComboBoxWithEnums(spaceTypes.Union(criteriaSpaceTypes).ToList(),
               "Space Type", "SpaceType", false));
            dgv.Columns.Add(this.CreateDGVColumn("Target Lux", "TargetLux", false, false));
            dgv.Columns.Add(this.CreateDGVColumn("Target Lux Min", "TargetLuxMin", false, false));
            dgv.Columns.Add(this.CreateDGVColumn("Target Hours", "TargetHours", false, false));
            dgv.Columns.Add(this.CreateDGVColumn("Area To Comply", "AreaToComply", false, false));
            dgv.Columns.Add(this.CreateDGVColumn("Credit For Area", "CreditForAreaToComply", false, false));
            // Sorted before binding, so rows of one property, and within it one space, sit
            // together for the separator lines.
            diBreeam.Criteria = diBreeam.Criteria.OrderBy(c => c.PropertyType).ThenBy(c => c.SpaceType).ToList();
            dgv.DataSource = diBreeam.Criteria.Cast<DIBREEAMCriterion>().ToList();
        }

        /// <summary>
        /// Built the same way as the DI loader, with a single Target Adf column replacing the lux
        /// and hours columns, so Selected, Property Type and Space Type stay at indexes 0 to 2.
        /// </summary>
        private void LoadBREEAMDfCriteria(DFBREEAMCriterion dfBreeam, DataGridView dgv)
        {
            HashSet<string> propertyTypes = new HashSet<string>(ProjectDetails.Instance.ROLPassValues.Keys,
               StringComparer.OrdinalIgnoreCase);
            HashSet<string> criteriaPropertyTypes = new HashSet<string>(dfBreeam.Criteria.Select(c => c.PropertyType),
               StringComparer.OrdinalIgnoreCase);
            HashSet<string> spaceTypes = new HashSet<string>(this.uiBase.RoomBll.RoomTypeIdsSortRef.Keys,
               StringComparer.OrdinalIgnoreCase);
            HashSet<string> criteriaSpaceTypes = new HashSet<string>(dfBreeam.Criteria.Select(c => c.SpaceType),
               StringComparer.OrdinalIgnoreCase);

            dgv.Columns.Add(this.CreateDGVColumn("Selected", "IsSelected", false, true));
            dgv.Columns.Add(this.CreateDGVComboBoxWithEnums(propertyTypes.Union(criteriaPropertyTypes).ToList(),
               "Property Type", "PropertyType", false));
            dgv.Columns.Add(this.CreateDGVComboBoxWithEnums(spaceTypes.Union(criteriaSpaceTypes).ToList(),
               "Space Type", "SpaceType", false));
            dgv.Columns.Add(this.CreateDGVColumn("Target Adf", "TargetAdf", false, false));
            dgv.Columns.Add(this.CreateDGVColumn("Area To Comply", "AreaToComply", false, false));
            dgv.Columns.Add(this.CreateDGVColumn("Credit For Area", "CreditForAreaToComply", false, false));
            dfBreeam.Criteria = dfBreeam.Criteria.OrderBy(c => c.PropertyType).ThenBy(c => c.SpaceType).ToList();
            dgv.DataSource = dfBreeam.Criteria.Cast<DFBREEAMCriterion>().ToList();
        }

        /// <summary>
        /// EN1 SDA rows are bound in their stored order, with Space Type and Rating read-only; the
        /// edit panel stays hidden for this table.
        /// </summary>
        private void LoadENSdaCriteria(SDAEN17037Criterion sda, DataGridView dgv)
        {

            dgv.Columns.Add(this.CreateDGVColumn("Selected", "IsSelected", false, true));
            dgv.Columns.Add(this.CreateDGVColumn("Space Type", "SpaceType", true, false));
            dgv.Columns.Add(this.CreateDGVColumn("Target Lux", "TargetLux", false, false));
            dgv.Columns.Add(this.CreateDGVColumn("Target Lux Min", "TargetLuxMin", false, false));
            dgv.Columns.Add(this.CreateDGVColumn("Target Hours", "TargetHours", false, false));
            dgv.Columns.Add(this.CreateDGVColumn("Area To Comply", "AreaToComply", false, false));
            dgv.Columns.Add(this.CreateDGVColumn("Area To Comply 2", "AreaToComply2", false, false));
            // Rating is the last column, so CellPainting draws a line wherever Level changes
            // between adjacent rows.
            dgv.Columns.Add(this.CreateDGVColumn("Rating", "Level", true, false));
            dgv.DataSource = sda.Criteria.Cast<SDAEN17037Criterion>().ToList();
        }


        /// <summary>
        /// BS_EN17037 SDA has no Selected column: Space Type is column 0, and the list is bound in
        /// its stored order, which the add and delete handlers keep sorted by room type.
        /// </summary>
        private void LoadBS_ENSdaCriteria(SDABS_EN17037Criterion sda, DataGridView dgv)
        {
            // The cast list feeds both the combo-item union and the binding, so the grid rows are
            // the same objects held in sda.Criteria.
            List<SDABS_EN17037Criterion> list = sda.Criteria.Cast<SDABS_EN17037Criterion>().ToList();
            HashSet<string> spaceTypes = new HashSet<string>(this.uiBase.RoomBll.RoomTypeIdsSortRef.Keys,
              StringComparer.OrdinalIgnoreCase);
            HashSet<string> criteriaSpaceTypes = new HashSet<string>(list.Select(c => c.SpaceType),
              StringComparer.OrdinalIgnoreCase);
            dgv.Columns.Add(this.CreateDGVComboBoxWithEnums(spaceTypes.Union(criteriaSpaceTypes).ToList(),
              "Space Type", "SpaceType", false));
            dgv.Columns.Add(this.CreateDGVColumn("Target Lux", "TargetLux", false, false));
            dgv.Columns.Add(this.CreateDGVColumn("Target Hours", "TargetHours", false, false));
            dgv.Columns.Add(this.CreateDGVColumn("Area To Comply", "AreaToComply", false, false));

            dgv.DataSource = list;
        }

        /// <summary>
        /// Target DGP binds to PassTarget. Rating (Level) is last and read-only, so separators fall
        /// between Level groups.
        /// </summary>
        private void LoadENSgaCriteria(SGAEN17037Criterion sga, DataGridView dgv)
        {

            dgv.Columns.Add(this.CreateDGVColumn("Selected", "IsSelected", false, true));
            dgv.Columns.Add(this.CreateDGVColumn("Target DGP", "PassTarget", false, false));
            dgv.Columns.Add(this.CreateDGVColumn("Target Hours", "TargetHours", false, false));
            dgv.Columns.Add(this.CreateDGVColumn("Area To Comply", "AreaToComply", false, false));
            dgv.Columns.Add(this.CreateDGVColumn("Rating", "Level", true, false));
            dgv.DataSource = sga.Criteria.Cast<SGAEN17037Criterion>().ToList();
        }

        private void LoadBSENSgaCriteria(SGABS_EN17037Criterion sga, DataGridView dgv)
        {

            dgv.Columns.Add(this.CreateDGVColumn("Selected", "IsSelected", false, true));
            dgv.Columns.Add(this.CreateDGVColumn("Target DGP", "PassTarget", false, false));
            dgv.Columns.Add(this.CreateDGVColumn("Target Hours", "TargetHours", false, false));
            dgv.Columns.Add(this.CreateDGVColumn("Area To Comply", "AreaToComply", false, false));
            dgv.Columns.Add(this.CreateDGVColumn("Rating", "Level", true, false));
            dgv.DataSource = sga.Criteria.Cast<SGABS_EN17037Criterion>().ToList();
        }


        /// <summary>
        /// Property Type is column 0, the column CellPainting compares under LEED. It is followed
        /// by lux, hours and two area/credit pairs; there is no Selected column.
        /// </summary>
        private void LoadLEEDSdaCriteria(SDALEEDCriterion sda, DataGridView dgv)
        {
            HashSet<string> propertyTypes = new HashSet<string>(ProjectDetails.Instance.ROLPassValues.Keys,
                StringComparer.OrdinalIgnoreCase);
            HashSet<string> criteriaPropertyTypes = new HashSet<string>(sda.Criteria.Select(c => c.PropertyType),
                StringComparer.OrdinalIgnoreCase);
            dgv.Columns.Add(this.CreateDGVComboBoxWithEnums(propertyTypes.Union(criteriaPropertyTypes).ToList(),
               "Property Type", "PropertyType", false));
            dgv.Columns.Add(this.CreateDGVColumn("Target Lux", "TargetLux", false, false));
            dgv.Columns.Add(this.CreateDGVColumn("Target Hours", "TargetHours", false, false));
            dgv.Columns.Add(this.CreateDGVColumn("Area To Comply", "AreaToComply", false, false));
            dgv.Columns.Add(this.CreateDGVColumn("Credit For Area", "CreditForAreaToComply", false, false));
            dgv.Columns.Add(this.CreateDGVColumn("Area To Comply 2", "AreaToComply2", false, false));
            dgv.Columns.Add(this.CreateDGVColumn("Credit For Area 2", "CreditForAreaToComply2", false, false));
            // Sorted by property type and written back before binding.
            sda.Criteria = sda.Criteria.OrderBy(c => c.PropertyType).ToList();
            dgv.DataSource = sda.Criteria.Cast<SDALEEDCriterion>().ToList();
        }

        /// <summary>
        /// Shows a property combo plus lux, hours and area. There is no credit column, although new
        /// EFA SDA rows store a credit value.
        /// </summary>
        private void LoadEFASdaCriteria(SDAEFACriterion sda, DataGridView dgv)
        {
            HashSet<string> propertyTypes = new HashSet<string>(ProjectDetails.Instance.ROLPassValues.Keys,
                StringComparer.OrdinalIgnoreCase);
            HashSet<string> criteriaPropertyTypes = new HashSet<string>(sda.Criteria.Select(c => c.PropertyType),
                StringComparer.OrdinalIgnoreCase);
            dgv.Columns.Add(this.CreateDGVComboBoxWithEnums(propertyTypes.Union(criteriaPropertyTypes).ToList(),
               "Property Type", "PropertyType", false));
            dgv.Columns.Add(this.CreateDGVColumn("Target Lux", "TargetLux", false, false));
            dgv.Columns.Add(this.CreateDGVColumn("Target Hours", "TargetHours", false, false));
            dgv.Columns.Add(this.CreateDGVColumn("Area To Comply", "AreaToComply", false, false));
            sda.Criteria = sda.Criteria.OrderBy(c => c.PropertyType).ToList();
            dgv.DataSource = sda.Criteria.Cast<SDAEFACriterion>().ToList();
        }

        /// <summary>
        /// ASE has no list of its own. The ASE container criterion is fetched here and bound as a
        /// one-item list with three columns.
        /// </summary>
        private void LoadLEEDAseCriteria(DataGridView dgv)
        {
            dgv.Columns.Add(this.CreateDGVColumn("Target Lux", "TargetLux", false, false));
            dgv.Columns.Add(this.CreateDGVColumn("Target Hours", "TargetHours", false, false));
            dgv.Columns.Add(this.CreateDGVColumn("Area To Comply", "AreaToComply", false, false));
            ASELEEDCriterion ase = (ASELEEDCriterion)(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.GetAssessmentCriteria(BridaNex.Helper.CalculationType.ASE, BridaNex.Helper.Regulations.LEED));
            dgv.DataSource = new List<ASELEEDCriterion>() { ase };
        }

        /// <summary>
        /// Property and space combos sit at 0 and 1. They are followed by TargetLuxMin under
        /// "Target Lux Min", TargetLux under "Target Lux Max", hours, and PassTarget under "Average
        /// UDI".
        /// </summary>
        private void LoadEFAUDICriteria(UDIEFACriterion udi, DataGridView dgv)
        {
            HashSet<string> propertyTypes = new HashSet<string>(ProjectDetails.Instance.ROLPassValues.Keys,
               StringComparer.OrdinalIgnoreCase);
            HashSet<string> criteriaPropertyTypes = new HashSet<string>(udi.Criteria.Select(c => c.PropertyType),
               StringComparer.OrdinalIgnoreCase);
            HashSet<string> spaceTypes = new HashSet<string>(this.uiBase.RoomBll.RoomTypeIdsSortRef.Keys,
               StringComparer.OrdinalIgnoreCase);
            HashSet<string> criteriaSpaceTypes = new HashSet<string>(udi.Criteria.Select(c => c.SpaceType),
               StringComparer.OrdinalIgnoreCase);
            dgv.Columns.Add(this.CreateDGVComboBoxWithEnums(propertyTypes.Union(criteriaPropertyTypes).ToList(),
               "Property Type", "PropertyType", false));
            dgv.Columns.Add(this.CreateDGVComboBoxWithEnums(spaceTypes.Union(criteriaSpaceTypes).ToList(),
               "Space Type", "SpaceType", false));
            dgv.Columns.Add(this.CreateDGVColumn("Target Lux Min", "TargetLuxMin", false, false));
            dgv.Columns.Add(this.CreateDGVColumn("Target Lux Max", "TargetLux", false, false));
            dgv.Columns.Add(this.CreateDGVColumn("Target Hours", "TargetHours", false, false));
            dgv.Columns.Add(this.CreateDGVColumn("Average UDI", "PassTarget", false, false));
            // Sorted by property only. OrderBy is stable, so rooms keep their stored order within
            // each property.
            udi.Criteria = udi.Criteria.OrderBy(c => c.PropertyType).ToList();
            dgv.DataSource = udi.Criteria.Cast<UDIEFACriterion>().ToList();
        }


        /// <summary>
        /// Rebuilds the grid for the checked radio button and the active regulation, then shows the
        /// edit panel only for editable tables and fills its fields from the container criterion's
        /// own values. A combination with no branch, such as SDA under BREEAM, leaves an empty grid
        /// and shows the panel without changing its fields.
        /// </summary>
        private void PopulateCriteria()
        {
            // Auto-generation is off, so only the loaders' columns appear. Columns and binding are
            // cleared first because every loader appends columns without removing old ones.
            this.dataGridView_ClimateCriteria.AutoGenerateColumns = false;
            this.dataGridView_ClimateCriteria.AutoSize = true;
            this.dataGridView_ClimateCriteria.Columns.Clear();
            this.dataGridView_ClimateCriteria.DataSource = null;

            // The labels are reset each time because the UDI and DF branches rename them, and the
            // names would otherwise carry over to the next table.
            this.lbl_AreaToComply.Text = "AreaToComply:";
            this.label_TargetMain.Text = "Target Lux";

            // Both lists hold nine entries, one per new-row control, in the order
            // CustomizeNewRowControls uses: property combo, room combo, target, lux min, hours,
            // area, credit, area 2, credit 2. Left null, they make CustomizeNewRowControls return
            // without changes.
            List<bool> enabledFlags = null;
            List<string> newRowTexts = null;
            bool editable = true;
            if (this.rdbtn_SDA.Checked)
            {

                if (activeReg == Helper.Regulations.EN1)
                {
                    SDAEN17037Criterion sda = (SDAEN17037Criterion)(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance
                       .GetAssessmentCriteria(BridaNex.Helper.CalculationType.SDA, BridaNex.Helper.Regulations.EN17037));
                    this.LoadENSdaCriteria(sda, this.dataGridView_ClimateCriteria);
                    // EN1 tables are not editable: the panel is hidden and its fields are left as
                    // they were.
                    editable = false;
                }
                else if (activeReg == Helper.Regulations.LEED)
                {
                    SDALEEDCriterion sdaLEED = (SDALEEDCriterion)(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.
                       GetAssessmentCriteria(BridaNex.Helper.CalculationType.SDA, BridaNex.Helper.Regulations.LEED));
                    this.LoadLEEDSdaCriteria(sdaLEED, this.dataGridView_ClimateCriteria);
                    // Under LEED the room combo is disabled and the lux-min box hidden; every
                    // other field is active, including the second area and its credit. The texts
                    // come from the LEED container criterion's own values, with the combos
                    // cleared.
                    enabledFlags = new List<bool>() { true, false, true, false, true, true, true, true, true, };
                    newRowTexts = new List<string>() { "", "", sdaLEED.TargetLux.ToString(), "",  sdaLEED.TargetHours.ToString(),
                        sdaLEED.AreaToComply.ToString(), sdaLEED.CreditForAreaToComply.ToString(),sdaLEED.AreaToComply2.ToString(),
                        sdaLEED.CreditForAreaToComply2.ToString() };
                }
                else if (activeReg == Helper.Regulations.EFA)
                {
                    SDAEFACriterion sdaEFA = (SDAEFACriterion)(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.GetAssessmentCriteria(
                       BridaNex.Helper.CalculationType.SDA, BridaNex.Helper.Regulations.EFA));
                    this.LoadEFASdaCriteria(sdaEFA, this.dataGridView_ClimateCriteria);
                    // EFA SDA turns off the room combo and lux min as LEED does, and also the
                    // credit and both second-area fields.
                    enabledFlags = new List<bool>() { true, false, true, false, true, true, false, false, false };
                    newRowTexts = new List<string>() { "", "", sdaEFA.TargetLux.ToString(), "", sdaEFA.TargetHours.ToString(),
                        sdaEFA.AreaToComply.ToString(), "", "", "" };

                }
                else if (activeReg == Helper.Regulations.BS_EN17037)
                {
                    SDABS_EN17037Criterion sdaBS = (SDABS_EN17037Criterion)(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.
                       GetAssessmentCriteria(BridaNex.Helper.CalculationType.SDA, BridaNex.Helper.Regulations.BS_EN17037));
                    this.LoadBS_ENSdaCriteria(sdaBS, this.dataGridView_ClimateCriteria);
                    // BS_EN17037 SDA enables both combos, including room type, the only key for
                    // its rows. Credit is disabled, and lux min and the second pair are hidden.
                    enabledFlags = new List<bool>() { true, true, true, false, true, true, false, false, false };
                    newRowTexts = new List<string>() { "", "", sdaBS.TargetLux.ToString(), "", sdaBS.TargetHours.ToString(), sdaBS.AreaToComply.ToString(),
                        "", "", ""
                    };
                }
            }
            else if (this.rdbtn_ASE.Checked)
            {
                // ASE is read-only here whatever the regulation; its one row comes from the LEED
                // ASE criterion.
                editable = false;
                if (activeReg == Helper.Regulations.LEED)
                {
                    this.LoadLEEDAseCriteria(this.dataGridView_ClimateCriteria);
                }
            }
            else if (this.rdbtn_UDI.Checked)
            {
                if (activeReg == Helper.Regulations.EFA)
                {
                    UDIEFACriterion udi = (UDIEFACriterion)(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.
                       GetAssessmentCriteria(BridaNex.Helper.CalculationType.UDI, BridaNex.Helper.Regulations.EFA));
                    this.LoadEFAUDICriteria(udi, this.dataGridView_ClimateCriteria);
                    // UDI enables both combos and shows lux min and hours. Credit is disabled and
                    // the second pair hidden. The target box is filled from TargetLux and the
                    // lux-min box from TargetLuxMin.
                    enabledFlags = new List<bool>() { true, true, true, true, true, true, false, false, false };
                    newRowTexts = new List<string>() { "", "", udi.TargetLux.ToString(), udi.TargetLuxMin.ToString(),
                        udi.TargetHours.ToString(), udi.PassTarget.ToString(), "", "", ""
                    };
                    // The area box now carries Average UDI, which matches what the add handler
                    // reads into PassTarget.
                    this.lbl_AreaToComply.Text = "Average UDI:";
                }
            }
            else if (this.rdbtn_SGA.Checked)
            {
                if (activeReg == Helper.Regulations.EN1)
                {
                    SGAEN17037Criterion sga = (SGAEN17037Criterion)(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.GetAssessmentCriteria(
                       BridaNex.Helper.CalculationType.SGA, BridaNex.Helper.Regulations.EN17037));
                    this.LoadENSgaCriteria(sga, this.dataGridView_ClimateCriteria);
                    editable = false;
                }
            }
            else if (this.rdbtn_DI.Checked)
            {
                if (activeReg == Helper.Regulations.BREEAM)
                {
                    DIBREEAMCriterion diBreeam = (DIBREEAMCriterion)(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.
                       GetAssessmentCriteria(BridaNex.Helper.CalculationType.DI, BridaNex.Helper.Regulations.BREEAM));
                    this.LoadBREEAMDiCriteria(diBreeam, this.dataGridView_ClimateCriteria);
                    // DI keeps the first seven controls active and hides the second area pair.
                    enabledFlags = new List<bool>() { true, true, true, true, true, true, true, false, false };
                    newRowTexts = new List<string>() { "", "", diBreeam.TargetLux.ToString(), diBreeam.TargetLuxMin.ToString(),
                        diBreeam.TargetHours.ToString(), diBreeam.AreaToComply.ToString(), diBreeam.CreditForAreaToComply.ToString(),
                        "", ""
                    };
                }
            }
            else if (this.rdbtn_DF.Checked)
            {
                if (activeReg == Helper.Regulations.BREEAM)
                {
                    DFBREEAMCriterion dfBreeam = (DFBREEAMCriterion)(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.
                       GetAssessmentCriteria(BridaNex.Helper.CalculationType.DF, BridaNex.Helper.Regulations.BREEAM));
                    this.LoadBREEAMDfCriteria(dfBreeam, this.dataGridView_ClimateCriteria);
                    // DF hides lux min and hours as well as the second pair. The target box,
                    // relabelled below, carries TargetAdf.
                    enabledFlags = new List<bool>() { true, true, true, false, false, true, true, false, false };
                    newRowTexts = new List<string>() { "", "", dfBreeam.TargetAdf.ToString(), "", "", dfBreeam.AreaToComply.ToString(),
                        dfBreeam.CreditForAreaToComply.ToString(), "", ""
                    };
                    this.label_TargetMain.Text = "Target Adf";
                }
            }
            // The panel is made visible before CustomizeNewRowControls runs. A control's Visible
            // reads false while its parent is hidden, so this order lets the VisibleChanged
            // handlers see each box's own setting.
            this.groupBox_ModifyClimateCriteria.Visible = editable;

            // Read-only tables skip this step, so the hidden panel keeps the values from the last
            // editable table.
            if (editable)
                this.CustomizeNewRowControls(enabledFlags, newRowTexts);

            this.dataGridView_ClimateCriteria.Refresh();
        }

        /// <summary>
        /// Applies the flags and texts to the new-row controls by position. A null list, or one
        /// whose length differs from the nine controls, leaves everything as it is.
        /// </summary>
        private void CustomizeNewRowControls(List<bool> enabled, List<string> texts)
        {
            Control[] controls = new Control[] { this.cmb_CBDMProperty, this.cmb_CBDMRoom, this.txt_TargetLux, this.txt_TargetLuxMin,
            this.txt_TargetHrs, this.txt_AreaToComply, this.txt_CreditForAreaToComply, this.txt_AreaToComply2, this.txt_CreditForAreaToComply2};
            if (enabled == null || texts == null || enabled.Count != controls.Length || texts.Count != controls.Length)
                return;
            // Indexes 3, 4, 7 and 8 (lux min, hours, area 2, credit 2) are shown or hidden; the
            // others are enabled or disabled and stay visible. With the DF flags {true, true,
            // true, false, false, true, true, false, false}, both combos, target, area and credit
            // stay enabled, while those four boxes are hidden along with their labels.
            HashSet<int> newRowCtrlIndicesNotOfCbxType = new HashSet<int>() { 3, 4, 7, 8 };
            for (int i = 0; i < controls.Length; i++)
            {
                Control ctrl = controls[i];

                // Text is set on every control, the two combos included, before its flag is
                // applied.
                ctrl.Text = texts[i];

                if (newRowCtrlIndicesNotOfCbxType.Contains(i))
                    ctrl.Visible = enabled[i];
                else
                    ctrl.Enabled = enabled[i];
            }
        }

        /// <summary>
        /// By default the grid commits a checkbox or combo edit only when the cell is left.
        /// Committing as soon as the cell turns dirty writes IsSelected or the chosen name into the
        /// bound object straight away.
        /// </summary>
        private void DataGridView_ClimateCriteria_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (this.dataGridView_ClimateCriteria.IsCurrentCellDirty)
            {
                this.dataGridView_ClimateCriteria.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// Rebinds the two name combos from the same sources Populate uses, without touching the
        /// grid.
        /// </summary>
        public void ReloadPropertyAndRoomType()
        {
            this.cmb_CBDMProperty.DataSource = ProjectDetails.Instance.ROLPassValues.Keys.ToList();
            this.cmb_CBDMRoom.DataSource = this.uiBase.RoomBll.RoomTypeIdsSortRef.Keys.ToList();
        }

        private void datagrid_ClimateCriteria_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // The separator line is drawn where the compared column changes between two adjacent
            // rows. For BREEAM, column 1 is Property Type, which matches the property-then-space
            // sort. For LEED, column 0 is Property Type. Otherwise the last column is used. For
            // EN1 tables that is Rating, so each Level group gets its own line.
            int comparisionColumnIdx = this.dataGridView_ClimateCriteria.ColumnCount - 1;
            if (activeReg == Helper.Regulations.BREEAM)
            {
                comparisionColumnIdx = 1;
            }
            else if (activeReg == Helper.Regulations.LEED)
            {
                comparisionColumnIdx = 0;
            }


            // Header cells have RowIndex -1, and the last row has no row below it, so only rows
            // with a successor are compared. With the grid's default new-row placeholder, the last
            // data row is compared against that empty row.
            if (e.RowIndex >= 0 && e.RowIndex != this.dataGridView_ClimateCriteria.Rows.Count - 1
                && e.RowIndex + 1 < this.dataGridView_ClimateCriteria.Rows.Count)
            {
                DataGridViewRow firstRow = this.dataGridView_ClimateCriteria.Rows[e.RowIndex];
                DataGridViewRow secondRow = this.dataGridView_ClimateCriteria.Rows[e.RowIndex + 1];

                // FormattedValue is compared as text, case-sensitively. Under LEED, with rows
                // Office, Office, School, rows 0 and 1 match, so only row 1 gets a line,
                // separating it from School.
                if (firstRow.Cells[comparisionColumnIdx].FormattedValue.ToString()
                   != secondRow.Cells[comparisionColumnIdx].FormattedValue.ToString())
                {
                    // The cell is painted normally first, then a 2-pixel black bar is drawn along
                    // its bottom edge. Setting Handled stops the grid from painting over it.
                    e.Paint(e.ClipBounds, DataGridViewPaintParts.All);

                    Rectangle border = new Rectangle(e.CellBounds.X, e.CellBounds.Y + e.CellBounds.Height - 2, e.CellBounds.Width, 2);
                    e.Graphics.FillRectangle(Brushes.Black, border);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// An empty handler still counts as handling the event, so the grid shows no default error
        /// dialog for a value it cannot parse or a combo value missing from its items.
        /// </summary>
        private void dataGridView_ClimateCriteria_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds the BS_EN17037 SDA table from the model's rooms. One RequiredADF per room type
        /// is collected and passed to the SDA criterion and to the DaylightFactorSDA_EN17037
        /// parameter map, then the grid is rebuilt with the BS_EN17037 SDA columns.
        /// </summary>
        private void btn_ReloadFromModel_Click(object sender, EventArgs e)
        {
            List<Room> modelRooms = uiBase.RoomBll.GetAll();
            // With no rooms, nothing is changed.
            if (modelRooms.HasNoElement())
                return;
            Dictionary<string, double> roomTypeMinADFDict = new Dictionary<string, double>();

            foreach (Room r in modelRooms)
            {
                if (string.IsNullOrWhiteSpace(r.RoomType))
                    continue;

                // The first room of each type sets its value, and later rooms of that type are
                // skipped: rooms Bedroom 1.0, Bedroom 1.5 and Kitchen 2.0 give Bedroom 1.0 and
                // Kitchen 2.0. The dictionary compares keys case-sensitively, and rooms with a
                // blank type are left out.
                if (roomTypeMinADFDict.ContainsKey(r.RoomType))
                    continue;

                roomTypeMinADFDict[r.RoomType] = r.RequiredADF;
            }

            SDABS_EN17037Criterion sda = (SDABS_EN17037Criterion)(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.GetAssessmentCriteria(
                   BridaNex.Helper.CalculationType.SDA, BridaNex.Helper.Regulations.BS_EN17037));
            sda.UpdateByRoomTypes(roomTypeMinADFDict);
            this.uiBase.EntityBll.UpdateParameterMap(BridaNex.Helper.ParameterMapName.DaylightFactorSDA_EN17037, roomTypeMinADFDict);

            // The same reset as in PopulateCriteria, needed because LoadBS_ENSdaCriteria only
            // appends columns. The panel fields are not refilled here.
            this.dataGridView_ClimateCriteria.AutoGenerateColumns = false;
            this.dataGridView_ClimateCriteria.AutoSize = true;
            this.dataGridView_ClimateCriteria.Columns.Clear();
            this.dataGridView_ClimateCriteria.DataSource = null;

            this.LoadBS_ENSdaCriteria(sda, this.dataGridView_ClimateCriteria);
        }

        /// <summary>
        /// This handler and the three below keep a label's visibility in step with its text box,
        /// which CustomizeNewRowControls shows or hides.
        /// </summary>
        private void txt_TargetLuxMin_VisibleChanged(object sender, EventArgs e)
        {
            this.lbl_TargetLuxMin.Visible = this.txt_TargetLuxMin.Visible;
        }

        private void txt_TargetHrs_VisibleChanged(object sender, EventArgs e)
        {
            this.label_TargetHours.Visible = this.txt_TargetHrs.Visible;
        }

        /// <summary>
        /// Runs only when the box's visibility actually changes, which is why Load hides
        /// label_CreditA2 first.
        /// </summary>
        private void txt_CreditForAreaToComply2_VisibleChanged(object sender, EventArgs e)
        {
            this.label_CreditA2.Visible = this.txt_CreditForAreaToComply2.Visible;
        }

        private void txt_AreaToComply2_VisibleChanged(object sender, EventArgs e)
        {
            this.lbl_AreaToComply2.Visible = this.txt_AreaToComply2.Visible;
        }

        #region Component Designer generated code

        /// <summary>
        /// Supplies RoomBll for room type names and model rooms, and EntityBll for the parameter
        /// map update. It is set once, in the constructor.
        /// </summary>
        private ZENVELOR.UIBase.ZENVELORBase uiBase = null;
        /// <summary>
        /// Set only through SetActiveRegulation. Populate and the click, add, delete and paint
        /// handlers all branch on it, and until then it holds the enum's default value.
        /// </summary>
        private BridaNex.Helper.Regulations activeReg;



        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Holds the six calculation-type radio buttons. Populate repositions every RadioButton in
        /// this box, so any button added here would be moved too.
        /// </summary>
        private System.Windows.Forms.GroupBox groupBox_ClimateCalculation;
        private System.Windows.Forms.RadioButton rdbtn_UDI;
        private System.Windows.Forms.RadioButton rdbtn_ASE;
        private System.Windows.Forms.RadioButton rdbtn_SDA;
        /// <summary>
        /// Holds the new-row fields and the New Row, Delete and Reload buttons. It is hidden in the
        /// designer and shown by PopulateCriteria only for editable tables.
        /// </summary>
        private System.Windows.Forms.GroupBox groupBox_ModifyClimateCriteria;
        private System.Windows.Forms.Label label_CreditA2;
        private System.Windows.Forms.TextBox txt_CreditForAreaToComply2;
        private System.Windows.Forms.Label lbl_Property;
        private System.Windows.Forms.Button btn_DelCBDMRow;
        private System.Windows.Forms.Button btn_AddCBDMCriterion;
        private System.Windows.Forms.Label lbl_AreaToComply2;
        private System.Windows.Forms.TextBox txt_TargetLux;
        private System.Windows.Forms.TextBox txt_AreaToComply2;
        private System.Windows.Forms.ComboBox cmb_CBDMProperty;
        private System.Windows.Forms.Label lbl_TargetLuxMin;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.TextBox txt_TargetLuxMin;
        private System.Windows.Forms.ComboBox cmb_CBDMRoom;
        private System.Windows.Forms.Label label_CreditA1;
        private System.Windows.Forms.Label label_TargetMain;
        private System.Windows.Forms.TextBox txt_CreditForAreaToComply;
        private System.Windows.Forms.TextBox txt_TargetHrs;
        private System.Windows.Forms.Label lbl_AreaToComply;
        private System.Windows.Forms.Label label_TargetHours;
        private System.Windows.Forms.TextBox txt_AreaToComply;
        /// <summary>
        /// Its columns and binding are built in code on every PopulateCriteria. The designer sets
        /// only layout, EditOnEnter, single selection and the event hookups.
        /// </summary>
        private System.Windows.Forms.DataGridView dataGridView_ClimateCriteria;
        private System.Windows.Forms.RadioButton rdbtn_SGA;
        private System.Windows.Forms.Button btn_ReloadFromModel;
        private System.Windows.Forms.RadioButton rdbtn_DI;
        private System.Windows.Forms.RadioButton rdbtn_DF;

        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only when disposing is true; base.Dispose then releases the
            // control and its child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox_ClimateCalculation = new System.Windows.Forms.GroupBox();
            this.rdbtn_DF = new System.Windows.Forms.RadioButton();
            this.rdbtn_DI = new System.Windows.Forms.RadioButton();
            this.rdbtn_SGA = new System.Windows.Forms.RadioButton();
            this.rdbtn_UDI = new System.Windows.Forms.RadioButton();
            this.rdbtn_ASE = new System.Windows.Forms.RadioButton();
            this.rdbtn_SDA = new System.Windows.Forms.RadioButton();
            this.groupBox_ModifyClimateCriteria = new System.Windows.Forms.GroupBox();
            this.btn_ReloadFromModel = new System.Windows.Forms.Button();
            this.label_CreditA2 = new System.Windows.Forms.Label();
            this.txt_CreditForAreaToComply2 = new System.Windows.Forms.TextBox();
            this.lbl_Property = new System.Windows.Forms.Label();
            this.btn_DelCBDMRow = new System.Windows.Forms.Button();
            this.btn_AddCBDMCriterion = new System.Windows.Forms.Button();
            this.lbl_AreaToComply2 = new System.Windows.Forms.Label();
            this.txt_TargetLux = new System.Windows.Forms.TextBox();
            this.txt_AreaToComply2 = new System.Windows.Forms.TextBox();
            this.cmb_CBDMProperty = new System.Windows.Forms.ComboBox();
            this.lbl_TargetLuxMin = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.txt_TargetLuxMin = new System.Windows.Forms.TextBox();
            this.cmb_CBDMRoom = new System.Windows.Forms.ComboBox();
            this.label_CreditA1 = new System.Windows.Forms.Label();
            this.label_TargetMain = new System.Windows.Forms.Label();
            this.txt_CreditForAreaToComply = new System.Windows.Forms.TextBox();
            this.txt_TargetHrs = new System.Windows.Forms.TextBox();
            this.lbl_AreaToComply = new System.Windows.Forms.Label();
            this.label_TargetHours = new System.Windows.Forms.Label();
            this.txt_AreaToComply = new System.Windows.Forms.TextBox();
            this.dataGridView_ClimateCriteria = new System.Windows.Forms.DataGridView();
            this.groupBox_ClimateCalculation.SuspendLayout();
            this.groupBox_ModifyClimateCriteria.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_ClimateCriteria)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox_ClimateCalculation
            // 
            this.groupBox_ClimateCalculation.Controls.Add(this.rdbtn_DF);
            this.groupBox_ClimateCalculation.Controls.Add(this.rdbtn_DI);
            this.groupBox_ClimateCalculation.Controls.Add(this.rdbtn_SGA);
            this.groupBox_ClimateCalculation.Controls.Add(this.rdbtn_UDI);
            this.groupBox_ClimateCalculation.Controls.Add(this.rdbtn_ASE);
            this.groupBox_ClimateCalculation.Controls.Add(this.rdbtn_SDA);
            this.groupBox_ClimateCalculation.Location = new System.Drawing.Point(3, 10);
            this.groupBox_ClimateCalculation.Name = "groupBox_ClimateCalculation";
            this.groupBox_ClimateCalculation.Size = new System.Drawing.Size(295, 32);
            this.groupBox_ClimateCalculation.TabIndex = 27;
            this.groupBox_ClimateCalculation.TabStop = false;
            // 
            // rdbtn_DF
            // 
            this.rdbtn_DF.AutoSize = true;
            this.rdbtn_DF.Location = new System.Drawing.Point(253, 11);
            this.rdbtn_DF.Name = "rdbtn_DF";
            this.rdbtn_DF.Size = new System.Drawing.Size(39, 17);
            this.rdbtn_DF.TabIndex = 5;
            this.rdbtn_DF.TabStop = true;
            this.rdbtn_DF.Text = "DF";
            this.rdbtn_DF.UseVisualStyleBackColor = true;
            this.rdbtn_DF.CheckedChanged += new System.EventHandler(this.rdbtn_ClimateCalcType_CheckedChanged);
            // 
            // rdbtn_DI
            // 
            this.rdbtn_DI.AutoSize = true;
            this.rdbtn_DI.Location = new System.Drawing.Point(214, 11);
            this.rdbtn_DI.Name = "rdbtn_DI";
            this.rdbtn_DI.Size = new System.Drawing.Size(36, 17);
            this.rdbtn_DI.TabIndex = 4;
            this.rdbtn_DI.TabStop = true;
            this.rdbtn_DI.Text = "DI";
            this.rdbtn_DI.UseVisualStyleBackColor = true;
            this.rdbtn_DI.CheckedChanged += new System.EventHandler(this.rdbtn_ClimateCalcType_CheckedChanged);
            // 
            // rdbtn_SGA
            // 
            this.rdbtn_SGA.AutoSize = true;
            this.rdbtn_SGA.Location = new System.Drawing.Point(164, 11);
            this.rdbtn_SGA.Name = "rdbtn_SGA";
            this.rdbtn_SGA.Size = new System.Drawing.Size(47, 17);
            this.rdbtn_SGA.TabIndex = 3;
            this.rdbtn_SGA.Text = "SGA";
            this.rdbtn_SGA.UseVisualStyleBackColor = true;
            this.rdbtn_SGA.CheckedChanged += new System.EventHandler(this.rdbtn_ClimateCalcType_CheckedChanged);
            // 
            // rdbtn_UDI
            // 
            this.rdbtn_UDI.AutoSize = true;
            this.rdbtn_UDI.Location = new System.Drawing.Point(114, 11);
            this.rdbtn_UDI.Name = "rdbtn_UDI";
            this.rdbtn_UDI.Size = new System.Drawing.Size(44, 17);
            this.rdbtn_UDI.TabIndex = 2;
            this.rdbtn_UDI.Text = "UDI";
            this.rdbtn_UDI.UseVisualStyleBackColor = true;
            this.rdbtn_UDI.CheckedChanged += new System.EventHandler(this.rdbtn_ClimateCalcType_CheckedChanged);
            // 
            // rdbtn_ASE
            // 
            this.rdbtn_ASE.AutoSize = true;
            this.rdbtn_ASE.Location = new System.Drawing.Point(62, 11);
            this.rdbtn_ASE.Name = "rdbtn_ASE";
            this.rdbtn_ASE.Size = new System.Drawing.Size(46, 17);
            this.rdbtn_ASE.TabIndex = 1;
            this.rdbtn_ASE.Text = "ASE";
            this.rdbtn_ASE.UseVisualStyleBackColor = true;
            this.rdbtn_ASE.CheckedChanged += new System.EventHandler(this.rdbtn_ClimateCalcType_CheckedChanged);
            // 
            // rdbtn_SDA
            // 
            this.rdbtn_SDA.AutoSize = true;
            this.rdbtn_SDA.Checked = true;
            this.rdbtn_SDA.Location = new System.Drawing.Point(9, 11);
            this.rdbtn_SDA.Name = "rdbtn_SDA";
            this.rdbtn_SDA.Size = new System.Drawing.Size(47, 17);
            this.rdbtn_SDA.TabIndex = 0;
            this.rdbtn_SDA.TabStop = true;
            this.rdbtn_SDA.Text = "SDA";
            this.rdbtn_SDA.UseVisualStyleBackColor = true;
            this.rdbtn_SDA.CheckedChanged += new System.EventHandler(this.rdbtn_ClimateCalcType_CheckedChanged);
            // 
            // groupBox_ModifyClimateCriteria
            // 
            this.groupBox_ModifyClimateCriteria.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_ModifyClimateCriteria.Controls.Add(this.btn_ReloadFromModel);
            this.groupBox_ModifyClimateCriteria.Controls.Add(this.label_CreditA2);
            this.groupBox_ModifyClimateCriteria.Controls.Add(this.txt_CreditForAreaToComply2);
            this.groupBox_ModifyClimateCriteria.Controls.Add(this.lbl_Property);
            this.groupBox_ModifyClimateCriteria.Controls.Add(this.btn_DelCBDMRow);
            this.groupBox_ModifyClimateCriteria.Controls.Add(this.btn_AddCBDMCriterion);
            this.groupBox_ModifyClimateCriteria.Controls.Add(this.lbl_AreaToComply2);
            this.groupBox_ModifyClimateCriteria.Controls.Add(this.txt_TargetLux);
            this.groupBox_ModifyClimateCriteria.Controls.Add(this.txt_AreaToComply2);
            this.groupBox_ModifyClimateCriteria.Controls.Add(this.cmb_CBDMProperty);
            this.groupBox_ModifyClimateCriteria.Controls.Add(this.lbl_TargetLuxMin);
            this.groupBox_ModifyClimateCriteria.Controls.Add(this.label16);
            this.groupBox_ModifyClimateCriteria.Controls.Add(this.txt_TargetLuxMin);
            this.groupBox_ModifyClimateCriteria.Controls.Add(this.cmb_CBDMRoom);
            this.groupBox_ModifyClimateCriteria.Controls.Add(this.label_CreditA1);
            this.groupBox_ModifyClimateCriteria.Controls.Add(this.label_TargetMain);
            this.groupBox_ModifyClimateCriteria.Controls.Add(this.txt_CreditForAreaToComply);
            this.groupBox_ModifyClimateCriteria.Controls.Add(this.txt_TargetHrs);
            this.groupBox_ModifyClimateCriteria.Controls.Add(this.lbl_AreaToComply);
            this.groupBox_ModifyClimateCriteria.Controls.Add(this.label_TargetHours);
            this.groupBox_ModifyClimateCriteria.Controls.Add(this.txt_AreaToComply);
            this.groupBox_ModifyClimateCriteria.Location = new System.Drawing.Point(3, 412);
            this.groupBox_ModifyClimateCriteria.Name = "groupBox_ModifyClimateCriteria";
            this.groupBox_ModifyClimateCriteria.Size = new System.Drawing.Size(625, 165);
            this.groupBox_ModifyClimateCriteria.TabIndex = 26;
            this.groupBox_ModifyClimateCriteria.TabStop = false;
            this.groupBox_ModifyClimateCriteria.Visible = false;
            // 
            // btn_ReloadFromModel
            // 
            this.btn_ReloadFromModel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_ReloadFromModel.Location = new System.Drawing.Point(283, 136);
            this.btn_ReloadFromModel.Name = "btn_ReloadFromModel";
            this.btn_ReloadFromModel.Size = new System.Drawing.Size(132, 23);
            this.btn_ReloadFromModel.TabIndex = 24;
            this.btn_ReloadFromModel.Text = "Reload From Model";
            this.btn_ReloadFromModel.UseVisualStyleBackColor = true;
            this.btn_ReloadFromModel.Click += new System.EventHandler(this.btn_ReloadFromModel_Click);
            // 
            // label_CreditA2
            // 
            this.label_CreditA2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label_CreditA2.AutoSize = true;
            this.label_CreditA2.Location = new System.Drawing.Point(472, 102);
            this.label_CreditA2.Name = "label_CreditA2";
            this.label_CreditA2.Size = new System.Drawing.Size(37, 13);
            this.label_CreditA2.TabIndex = 23;
            this.label_CreditA2.Text = "Credit:";
            // 
            // txt_CreditForAreaToComply2
            // 
            this.txt_CreditForAreaToComply2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txt_CreditForAreaToComply2.Location = new System.Drawing.Point(515, 101);
            this.txt_CreditForAreaToComply2.Name = "txt_CreditForAreaToComply2";
            this.txt_CreditForAreaToComply2.Size = new System.Drawing.Size(100, 20);
            this.txt_CreditForAreaToComply2.TabIndex = 22;
            this.txt_CreditForAreaToComply2.VisibleChanged += new System.EventHandler(this.txt_CreditForAreaToComply2_VisibleChanged);
            // 
            // lbl_Property
            // 
            this.lbl_Property.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lbl_Property.AutoSize = true;
            this.lbl_Property.Location = new System.Drawing.Point(6, 17);
            this.lbl_Property.Name = "lbl_Property";
            this.lbl_Property.Size = new System.Drawing.Size(76, 13);
            this.lbl_Property.TabIndex = 6;
            this.lbl_Property.Text = "Property Type:";
            // 
            // btn_DelCBDMRow
            // 
            this.btn_DelCBDMRow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_DelCBDMRow.Location = new System.Drawing.Point(118, 136);
            this.btn_DelCBDMRow.Name = "btn_DelCBDMRow";
            this.btn_DelCBDMRow.Size = new System.Drawing.Size(132, 23);
            this.btn_DelCBDMRow.TabIndex = 21;
            this.btn_DelCBDMRow.Text = "Delete Selected Row";
            this.btn_DelCBDMRow.UseVisualStyleBackColor = true;
            this.btn_DelCBDMRow.Click += new System.EventHandler(this.btn_DelCBDMRow_Click);
            // 
            // btn_AddCBDMCriterion
            // 
            this.btn_AddCBDMCriterion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_AddCBDMCriterion.Location = new System.Drawing.Point(6, 136);
            this.btn_AddCBDMCriterion.Name = "btn_AddCBDMCriterion";
            this.btn_AddCBDMCriterion.Size = new System.Drawing.Size(104, 23);
            this.btn_AddCBDMCriterion.TabIndex = 4;
            this.btn_AddCBDMCriterion.Text = "New Row";
            this.btn_AddCBDMCriterion.UseVisualStyleBackColor = true;
            this.btn_AddCBDMCriterion.Click += new System.EventHandler(this.btn_AddCBDMCriterion_Click);
            // 
            // lbl_AreaToComply2
            // 
            this.lbl_AreaToComply2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lbl_AreaToComply2.AutoSize = true;
            this.lbl_AreaToComply2.Location = new System.Drawing.Point(421, 75);
            this.lbl_AreaToComply2.Name = "lbl_AreaToComply2";
            this.lbl_AreaToComply2.Size = new System.Drawing.Size(88, 13);
            this.lbl_AreaToComply2.TabIndex = 20;
            this.lbl_AreaToComply2.Text = "AreaToComply 2:";
            // 
            // txt_TargetLux
            // 
            this.txt_TargetLux.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txt_TargetLux.Location = new System.Drawing.Point(315, 14);
            this.txt_TargetLux.Name = "txt_TargetLux";
            this.txt_TargetLux.Size = new System.Drawing.Size(100, 20);
            this.txt_TargetLux.TabIndex = 5;
            // 
            // txt_AreaToComply2
            // 
            this.txt_AreaToComply2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txt_AreaToComply2.Location = new System.Drawing.Point(515, 73);
            this.txt_AreaToComply2.Name = "txt_AreaToComply2";
            this.txt_AreaToComply2.Size = new System.Drawing.Size(100, 20);
            this.txt_AreaToComply2.TabIndex = 19;
            this.txt_AreaToComply2.VisibleChanged += new System.EventHandler(this.txt_AreaToComply2_VisibleChanged);
            // 
            // cmb_CBDMProperty
            // 
            this.cmb_CBDMProperty.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmb_CBDMProperty.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_CBDMProperty.FormattingEnabled = true;
            this.cmb_CBDMProperty.Location = new System.Drawing.Point(88, 14);
            this.cmb_CBDMProperty.Name = "cmb_CBDMProperty";
            this.cmb_CBDMProperty.Size = new System.Drawing.Size(134, 21);
            this.cmb_CBDMProperty.TabIndex = 7;
            // 
            // lbl_TargetLuxMin
            // 
            this.lbl_TargetLuxMin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lbl_TargetLuxMin.AutoSize = true;
            this.lbl_TargetLuxMin.Location = new System.Drawing.Point(228, 43);
            this.lbl_TargetLuxMin.Name = "lbl_TargetLuxMin";
            this.lbl_TargetLuxMin.Size = new System.Drawing.Size(81, 13);
            this.lbl_TargetLuxMin.TabIndex = 18;
            this.lbl_TargetLuxMin.Text = "Target Lux Min:";
            // 
            // label16
            // 
            this.label16.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(17, 44);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(65, 13);
            this.label16.TabIndex = 8;
            this.label16.Text = "Room Type:";
            // 
            // txt_TargetLuxMin
            // 
            this.txt_TargetLuxMin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txt_TargetLuxMin.Location = new System.Drawing.Point(315, 40);
            this.txt_TargetLuxMin.Name = "txt_TargetLuxMin";
            this.txt_TargetLuxMin.Size = new System.Drawing.Size(100, 20);
            this.txt_TargetLuxMin.TabIndex = 17;
            this.txt_TargetLuxMin.VisibleChanged += new System.EventHandler(this.txt_TargetLuxMin_VisibleChanged);
            // 
            // cmb_CBDMRoom
            // 
            this.cmb_CBDMRoom.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmb_CBDMRoom.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_CBDMRoom.FormattingEnabled = true;
            this.cmb_CBDMRoom.Location = new System.Drawing.Point(88, 41);
            this.cmb_CBDMRoom.Name = "cmb_CBDMRoom";
            this.cmb_CBDMRoom.Size = new System.Drawing.Size(134, 21);
            this.cmb_CBDMRoom.TabIndex = 9;
            // 
            // label_CreditA1
            // 
            this.label_CreditA1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label_CreditA1.AutoSize = true;
            this.label_CreditA1.Location = new System.Drawing.Point(472, 47);
            this.label_CreditA1.Name = "label_CreditA1";
            this.label_CreditA1.Size = new System.Drawing.Size(37, 13);
            this.label_CreditA1.TabIndex = 16;
            this.label_CreditA1.Text = "Credit:";
            // 
            // label_TargetMain
            // 
            this.label_TargetMain.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label_TargetMain.AutoSize = true;
            this.label_TargetMain.Location = new System.Drawing.Point(244, 17);
            this.label_TargetMain.Name = "label_TargetMain";
            this.label_TargetMain.Size = new System.Drawing.Size(61, 13);
            this.label_TargetMain.TabIndex = 10;
            this.label_TargetMain.Text = "Target Lux:";
            // 
            // txt_CreditForAreaToComply
            // 
            this.txt_CreditForAreaToComply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txt_CreditForAreaToComply.Location = new System.Drawing.Point(515, 44);
            this.txt_CreditForAreaToComply.Name = "txt_CreditForAreaToComply";
            this.txt_CreditForAreaToComply.Size = new System.Drawing.Size(100, 20);
            this.txt_CreditForAreaToComply.TabIndex = 15;
            // 
            // txt_TargetHrs
            // 
            this.txt_TargetHrs.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txt_TargetHrs.Location = new System.Drawing.Point(315, 66);
            this.txt_TargetHrs.Name = "txt_TargetHrs";
            this.txt_TargetHrs.Size = new System.Drawing.Size(100, 20);
            this.txt_TargetHrs.TabIndex = 11;
            this.txt_TargetHrs.VisibleChanged += new System.EventHandler(this.txt_TargetHrs_VisibleChanged);
            // 
            // lbl_AreaToComply
            // 
            this.lbl_AreaToComply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lbl_AreaToComply.AutoSize = true;
            this.lbl_AreaToComply.Location = new System.Drawing.Point(430, 17);
            this.lbl_AreaToComply.Name = "lbl_AreaToComply";
            this.lbl_AreaToComply.Size = new System.Drawing.Size(79, 13);
            this.lbl_AreaToComply.TabIndex = 14;
            this.lbl_AreaToComply.Text = "AreaToComply:";
            // 
            // label_TargetHours
            // 
            this.label_TargetHours.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label_TargetHours.AutoSize = true;
            this.label_TargetHours.Location = new System.Drawing.Point(237, 69);
            this.label_TargetHours.Name = "label_TargetHours";
            this.label_TargetHours.Size = new System.Drawing.Size(72, 13);
            this.label_TargetHours.TabIndex = 12;
            this.label_TargetHours.Text = "Target Hours:";
            // 
            // txt_AreaToComply
            // 
            this.txt_AreaToComply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txt_AreaToComply.Location = new System.Drawing.Point(515, 14);
            this.txt_AreaToComply.Name = "txt_AreaToComply";
            this.txt_AreaToComply.Size = new System.Drawing.Size(100, 20);
            this.txt_AreaToComply.TabIndex = 13;
            // 
            // dataGridView_ClimateCriteria
            // 
            this.dataGridView_ClimateCriteria.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView_ClimateCriteria.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView_ClimateCriteria.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dataGridView_ClimateCriteria.Location = new System.Drawing.Point(3, 48);
            this.dataGridView_ClimateCriteria.MultiSelect = false;
            this.dataGridView_ClimateCriteria.Name = "dataGridView_ClimateCriteria";
            this.dataGridView_ClimateCriteria.Size = new System.Drawing.Size(625, 358);
            this.dataGridView_ClimateCriteria.TabIndex = 24;
            this.dataGridView_ClimateCriteria.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_ClimateCriteria_CellContentClick);
            this.dataGridView_ClimateCriteria.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.datagrid_ClimateCriteria_CellPainting);
            this.dataGridView_ClimateCriteria.CurrentCellDirtyStateChanged += new System.EventHandler(this.DataGridView_ClimateCriteria_CurrentCellDirtyStateChanged);
            this.dataGridView_ClimateCriteria.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridView_ClimateCriteria_DataError);
            // 
            // ClimateAssesmentsCriteriaCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox_ClimateCalculation);
            this.Controls.Add(this.groupBox_ModifyClimateCriteria);
            this.Controls.Add(this.dataGridView_ClimateCriteria);
            this.Name = "ClimateAssesmentsCriteriaCtrl";
            this.Size = new System.Drawing.Size(631, 580);
            this.Load += new System.EventHandler(this.ClimateAssesmentsCriteriaCtrl_Load);
            this.groupBox_ClimateCalculation.ResumeLayout(false);
            this.groupBox_ClimateCalculation.PerformLayout();
            this.groupBox_ModifyClimateCriteria.ResumeLayout(false);
            this.groupBox_ModifyClimateCriteria.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_ClimateCriteria)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
