namespace SelreVel.Controls
{
    using ZENVELOR.Controls;
    using ZENVELOR.UIBase;
    using DrasaVan.BusinessLayer.Settings;
    using DrasaVan.DataAccessLayer.Framework;
    using System.Collections.Generic;
    using System.Windows.Forms;

    class RevitSettingsCtrl : ApplicationSettingsCtrl
    {
        public RevitSettingsCtrl(ZENVELOR.UIBase.ZENVELORBase uiBase)
            :base(uiBase)
        {
            this.uiBase = uiBase;
        }
        protected override void AddToVisibleControls()
        {
            this.VisibleControls.Add(checkBox_ResultInDuplicateView);
        }
        protected override void SettingsFrm_Load(object sender, System.EventArgs e)
        {
            this.tab_Colors.Controls.Remove(groupBox_ROLColors);
            this.tab_Colors.Controls.Remove(groupBox_DDColors);
            this.tab_Colors.Controls.Remove(groupBox_LabelColors);
            this.tab_Colors.Controls.Remove(groupBox_RetainContourColors);

            var yPos = this.groupBox_ROLColors.Location.Y + 10;
            this.groupBox_BriroliaImageOptions.Location = new System.Drawing.Point(this.groupBox_BriroliaImageOptions.Location.X, yPos);
            this.groupBox_TextFormatOptions.Location = new System.Drawing.Point(this.groupBox_TextFormatOptions.Location.X, yPos);

            base.SettingsFrm_Load(sender, e);

            this.checkBox_DisplayRoomPointResultTexts.Text = "Display Room sensor points result as text*";
            this.checkBox_TextureResults.Text = "Create Room/Facade Results persistent over Revit sessions. Untick to use Revit Analysis results.";
            this.toolTip1.SetToolTip(this.checkBox_TextureResults, "Revit analysis results are faster to create but are view specific and are lost when Revit is closed.\n");

            this.checkBox_ResultInDuplicateView.Visible = true;
        }


        public override void Populate()
        {
            base.Populate();
            var calcSettings = Settings.Instance.ConfigSection.Calculation as RevitCalculationSection;
            checkBox_ResultInDuplicateView.Checked = calcSettings.ResultInDuplicateView;
        }

        public override bool Save()
        {
            var calcSettings = Settings.Instance.ConfigSection.Calculation as RevitCalculationSection;
            calcSettings.ResultInDuplicateView = checkBox_ResultInDuplicateView.Checked;
            return base.Save();
        }
    }
}
