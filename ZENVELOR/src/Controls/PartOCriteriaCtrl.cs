using System.ComponentModel;
using System.Windows.Forms;
using ZENVELOR.UIBase;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Settings;
using static BridaNex.Helper;

namespace ZENVELOR.Controls
{
    /// <summary>
    /// Part O tab of the project settings: the glazing limits per facade orientation and risk
    /// location (the criteria of the Part O criterion), edited in place.
    /// </summary>
    public class PartOCriteriaCtrl : UserControl
    {
        protected ZENVELORBase uiBase;
        private readonly DataGridView dataGridView_PartO = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, RowHeadersVisible = false };

        public PartOCriteriaCtrl(ZENVELORBase _uiBase)
        {
            uiBase = _uiBase;
            Controls.Add(dataGridView_PartO);
            Load += (s, e) => Populate();
        }

        private PartOCriterion Criterion =>
            ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.PartO, Regulations.PartO) as PartOCriterion;

        public void Populate()
        {
            var criteria = Criterion?.Criteria;
            dataGridView_PartO.DataSource = criteria == null ? null : new BindingList<PartOCriterion>(criteria);
        }

        /// <summary>
        /// The grid edits the criteria themselves; this ends the edit in progress.
        /// </summary>
        public bool Save()
        {
            dataGridView_PartO.EndEdit();
            return true;
        }
    }
}
