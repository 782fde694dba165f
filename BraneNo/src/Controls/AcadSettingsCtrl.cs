/*
 * Application settings control that overrides AddToVisibleControls to put checkBox_Highplot,
 * button_ROLExt and checkBox_ClimateResultAsImage into the base class's VisibleControls list, in
 * that order, leaving everything else to the base.
 */
using ZENVELOR.UIBase;
using DrasaVan.DataAccessLayer.Framework;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace BraneNo.Controls
{
    class AcadSettingsCtrl : ZENVELOR.Controls.ApplicationSettingsCtrl
    {
        public AcadSettingsCtrl(ZENVELORBase _uiBase): base(_uiBase)
        {

        }
        protected override void AddToVisibleControls()
        {
            this.VisibleControls.Add(checkBox_Highplot);
            this.VisibleControls.Add(button_ROLExt);
            this.VisibleControls.Add(checkBox_ClimateResultAsImage);
        }
    }
}
