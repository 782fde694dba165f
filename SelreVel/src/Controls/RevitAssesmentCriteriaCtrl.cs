namespace SelreVel.Controls
{
    /// <summary>
    /// The assessment criteria tab of the Revit project settings (RevitProjectSettingsCtrl).
    /// </summary>
    class RevitAssesmentCriteriaCtrl : ZENVELOR.Controls.AssesmentsCriteriaCtrl
    {
        public RevitAssesmentCriteriaCtrl(ZENVELOR.UIBase.ZENVELORBase _uiBase)
            : base(_uiBase)
        {
        }
    }
}
