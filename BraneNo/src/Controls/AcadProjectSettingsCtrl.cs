/*
 * Project settings control whose only change from the base is an empty model translation tab step.
 */
using ZENVELOR.UIBase;

namespace BraneNo.Controls
{
    class AcadProjectSettingsCtrl : ZENVELOR.Controls.ProjectSettingsCtrl
    {
        public AcadProjectSettingsCtrl(ZENVELORBase _uiBase): base(_uiBase)
        {
        }

        protected override void AddModelTranslationTab(ZENVELORBase _uiBase)
        {
        }
    }
}
