/*
 * Edits the assessment criteria and ROL pass values held in ProjectDetails.Instance through two
 * grids. Populate fills the criteria grid from the calculation-then-regulation dictionary and
 * stores each criterion in its row's Tag. It then sets the ratio column's lock and fills the ROL
 * grid. Save writes the grids back into those same criteria and into the ROL dictionary by key.
 * Populate has to run before Save, because Save finds criteria only through row tags, and both
 * grids' cells are looked up by the column names given in the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ZENVELOR.UIBase;
using DrasaVan.BusinessLayer.Settings;

namespace ZENVELOR.Controls
{
    /// <summary>
    /// Criteria tab of the project settings: the pass target, ratio target and tolerance of each
    /// calculation's assessment criterion, and the ROL pass value of each property type. In a self
    /// test (no neighbour analysis) there is no existing case to compare with, so the ratio targets
    /// are read-only.
    /// </summary>
    public class AssesmentsCriteriaCtrl : UserControl
    {
        protected ZENVELORBase uiBase;
        private readonly DataGridView dataGridView_Criteria = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false };
        private readonly DataGridView dataGridView_RolPassValues = new DataGridView { Dock = DockStyle.Bottom, Height = 150, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false };

        public AssesmentsCriteriaCtrl(ZENVELORBase _uiBase)
        {
            uiBase = _uiBase;
            dataGridView_Criteria.Columns.Add("Calculation", "Calculation");
            dataGridView_Criteria.Columns.Add("Regulation", "Regulation");
            dataGridView_Criteria.Columns.Add("PassTarget", "Pass Target");
            dataGridView_Criteria.Columns.Add("RatioTarget", "Ratio Target");
            dataGridView_Criteria.Columns.Add("PassTolerance", "Tolerance");
            // The identifying columns are read-only because Save finds each criterion through the
            // row's Tag, not through these cells.
            dataGridView_Criteria.Columns[0].ReadOnly = dataGridView_Criteria.Columns[1].ReadOnly = true;
            dataGridView_RolPassValues.Columns.Add("PropertyType", "Property Type");
            dataGridView_RolPassValues.Columns.Add("PassValue", "ROL Pass Value");
            // Property type is the dictionary key that Save looks up, so it cannot be edited.
            dataGridView_RolPassValues.Columns[0].ReadOnly = true;
            Controls.Add(dataGridView_Criteria);
            Controls.Add(dataGridView_RolPassValues);
        }

        public void Populate()
        {
            // Rows are cleared first so that calling Populate again does not duplicate them.
            dataGridView_Criteria.Rows.Clear();
            foreach (var byCalc in ProjectDetails.Instance.AssessmentCriteria)
            {
                foreach (var byReg in byCalc.Value)
                {
                    // The point-in-time target has its own box, which the project settings save first.
                    if (byCalc.Key == BridaNex.Helper.CalculationType.PointInTime && byReg.Key == BridaNex.Helper.Regulations.BREEAM)
                        continue;
                    var c = byReg.Value;
                    // Values go in column order: calculation, regulation, pass target, ratio
                    // target, tolerance. Add returns the new row's index, which is used for the
                    // Tag.
                    var row = dataGridView_Criteria.Rows.Add(byCalc.Key, byReg.Key, c.PassTarget, c.RatioTarget, c.PassTolerance);
                    dataGridView_Criteria.Rows[row].Tag = c;
                }
            }
            // The ratio lock is set from the stored neighbour setting each time the grid is
            // refilled.
            SetAnalysisType(ProjectDetails.Instance.NeighbourAnalysis);
            BindRolPassValues();
        }

        public void BindRolPassValues()
        {
            dataGridView_RolPassValues.Rows.Clear();
            foreach (var pair in ProjectDetails.Instance.ROLPassValues)
                dataGridView_RolPassValues.Rows.Add(pair.Key, pair.Value);
        }

        public void SetAnalysisType(bool neighbourAnalysis)
        {
            // Read-only is set on the column, so it covers every row at once.
            dataGridView_Criteria.Columns["RatioTarget"].ReadOnly = !neighbourAnalysis;
        }

        /// <summary>
        /// Writes the edited values back; a cell that is not a number keeps the stored value.
        /// </summary>
        public bool Save()
        {
            // EndEdit commits a cell that is still being edited, so its text is in Value when the
            // loops below read it.
            dataGridView_Criteria.EndEdit();
            dataGridView_RolPassValues.EndEdit();
            foreach (DataGridViewRow row in dataGridView_Criteria.Rows)
            {
                // Rows without a criterion in Tag are skipped.
                if (!(row.Tag is DrasaVan.BusinessLayer.AssessmentsCriterion.AssessmentCriterion c))
                    continue;
                c.PassTarget = ZENVELORHelper.UIHelper.Parse(row.Cells["PassTarget"].Value?.ToString(), c.PassTarget);
                c.RatioTarget = ZENVELORHelper.UIHelper.Parse(row.Cells["RatioTarget"].Value?.ToString(), c.RatioTarget);
                c.PassTolerance = ZENVELORHelper.UIHelper.Parse(row.Cells["PassTolerance"].Value?.ToString(), c.PassTolerance);
            }
            var rolValues = ProjectDetails.Instance.ROLPassValues;
            foreach (DataGridViewRow row in dataGridView_RolPassValues.Rows)
            {
                var key = row.Cells["PropertyType"].Value?.ToString();
                // Only keys already in the dictionary are updated, and a null property type is
                // skipped, so Save never adds entries.
                if (key != null && rolValues.ContainsKey(key))
                    rolValues[key] = ZENVELORHelper.UIHelper.Parse(row.Cells["PassValue"].Value?.ToString(), rolValues[key]);
            }
            // Always true; nothing here rejects input.
            return true;
        }
    }
}
