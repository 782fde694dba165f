using System;
using System.Drawing;
using System.Windows.Forms;
using BridaNex;
using ZENVELOR.UIBase;
using DrasaVan.BusinessLayer.Settings;

namespace ZENVELOR.Controls.LegendsControls
{
    /// <summary>
    /// The pass/fail legend colours (pass, fail, near pass, loss, gain): one colour button each.
    /// LegendsCtrl shows it in pass/fail mode and calls SaveLegendPassFailColors on save.
    /// </summary>
    public class PassFailCtrl : UserControl
    {
        private readonly ZENVELORBase uiBase;
        private readonly Button button_Pass = new Button(), button_Fail = new Button(), button_NearPass = new Button(),
                                button_Loss = new Button(), button_Gain = new Button();

        public PassFailCtrl(ZENVELORBase _uiBase)
        {
            uiBase = _uiBase;
            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };
            AddRow(table, "Pass", button_Pass);
            AddRow(table, "Fail", button_Fail);
            AddRow(table, "Near Pass", button_NearPass);
            AddRow(table, "Loss", button_Loss);
            AddRow(table, "Gain", button_Gain);
            Controls.Add(table);
            Populate();
        }

        private void AddRow(TableLayoutPanel table, string text, Button button)
        {
            button.Size = new Size(60, 22);
            button.Click += (s, e) => uiBase.SetButtonColorFromDialog(button);
            table.Controls.Add(new Label { Text = text, AutoSize = true, Anchor = AnchorStyles.Left });
            table.Controls.Add(button);
        }

        public void Populate()
        {
            var colors = LegendSettings.Instance.PassFailSourceColors;
            if (colors.PassColor == null)
                colors.LoadDefault();
            uiBase.SetButtonColor(button_Pass, colors.PassColor.ArgbColor);
            uiBase.SetButtonColor(button_Fail, colors.FailColor.ArgbColor);
            uiBase.SetButtonColor(button_NearPass, colors.NearPassColor.ArgbColor);
            uiBase.SetButtonColor(button_Loss, colors.LossColor.ArgbColor);
            uiBase.SetButtonColor(button_Gain, colors.GainColor.ArgbColor);
        }

        /// <summary>
        /// Stores the button colours and rebuilds the pass/fail legend of every calculation type
        /// from them (LegendSettings.Update, called by LegendsCtrl, writes the file).
        /// </summary>
        public void SaveLegendPassFailColors()
        {
            var colors = LegendSettings.Instance.PassFailSourceColors;
            colors.PassColor.ArgbColor = uiBase.GetButtonColor(button_Pass);
            colors.FailColor.ArgbColor = uiBase.GetButtonColor(button_Fail);
            colors.NearPassColor.ArgbColor = uiBase.GetButtonColor(button_NearPass);
            colors.LossColor.ArgbColor = uiBase.GetButtonColor(button_Loss);
            colors.GainColor.ArgbColor = uiBase.GetButtonColor(button_Gain);
            foreach (var calcTypeLegend in LegendSettings.Instance.CalculationTypeLegends)
                calcTypeLegend.CreatePassFailLegendColors(colors);
        }
    }
}
