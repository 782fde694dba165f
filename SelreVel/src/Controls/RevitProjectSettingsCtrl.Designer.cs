namespace SelreVel.Controls
{

    class RevitProjectSettingsCtrl : ZENVELOR.Controls.ProjectSettingsCtrl
    {
        public RevitProjectSettingsCtrl(ZENVELOR.UIBase.ZENVELORBase _uiBase)
            : base(_uiBase)
        {
            label_ROLDFTarget.Visible = false;
            textBox_ROLDFTarget.Visible = false;
            label_ROLDFBounces.Visible = false;
            textBox_ROLDFBounces.Visible = false;

            groupBox_Misc.Visible = false;
            checkBox_AutoCorrectWindowOrientation.Visible = true;
            checkBox_AllowEntitiesFromLinks.Visible = true;
            checkBox_EnableSelectEntitiesFromLinks.Visible = true;
        }

        protected override ZENVELOR.Controls.AssesmentsCriteriaCtrl GetAssesmentCriteriaCtrlInstance()
        {
            return new RevitAssesmentCriteriaCtrl(uiBase);
        }

        protected override void AddModelTranslationTab(ZENVELOR.UIBase.ZENVELORBase _uiBase)
        {
        }
    }
}
