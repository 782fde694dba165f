using System.Windows.Forms;
using BridaNex;
using ZENVELOR.UIBase;

namespace ZENVELOR.Controls
{
    /// <summary>
    /// Climate daylighting tab of the project settings: pick a regulation, and its criteria are
    /// edited in a ClimateAssesmentsCriteriaCtrl.
    /// </summary>
    public class ClimateSettingsCtrl : UserControl
    {
        private static readonly Helper.Regulations[] regulations =
        {
            Helper.Regulations.BREEAM, Helper.Regulations.LEED, Helper.Regulations.BS_EN17037,
            Helper.Regulations.EN1, Helper.Regulations.EFA,
        };

        private readonly ZENVELORBase uiBase;
        private readonly ComboBox comboBox_Regulation = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        private ClimateAssesmentsCriteriaCtrl criteriaCtrl;

        public ClimateSettingsCtrl(ZENVELORBase _uiBase)
        {
            uiBase = _uiBase;
            foreach (var reg in regulations)
                comboBox_Regulation.Items.Add(reg);
            comboBox_Regulation.SelectedIndexChanged += (s, e) => ShowCriteria();
            Controls.Add(comboBox_Regulation);
            comboBox_Regulation.SelectedIndex = 0;
        }

        private void ShowCriteria()
        {
            // The criteria control branches on its regulation from Load on, so a new one is made
            // for each regulation; the current one keeps its edits in ProjectDetails.
            if (criteriaCtrl != null)
            {
                Controls.Remove(criteriaCtrl);
                criteriaCtrl.Dispose();
            }
            criteriaCtrl = new ClimateAssesmentsCriteriaCtrl(uiBase) { Dock = DockStyle.Fill };
            criteriaCtrl.SetActiveRegulation((Helper.Regulations)comboBox_Regulation.SelectedItem);
            Controls.Add(criteriaCtrl);
            criteriaCtrl.BringToFront();
        }

        public void PopulateCtrls()
        {
            if (criteriaCtrl != null && criteriaCtrl.IsHandleCreated)
                criteriaCtrl.Populate();
        }

        public bool Save()
        {
            return criteriaCtrl == null || criteriaCtrl.Save();
        }
    }
}
