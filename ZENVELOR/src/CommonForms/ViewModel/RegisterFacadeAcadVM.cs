/*
 * Builds the AutoCAD facade registration group list from the group names that contain "FG_", with
 * three fixed entity-type entries inserted at the top.
 */
using BridaNex;
using ZENVELOR.UIBase;
using ZENVELOR.WPFControls.ViewModel;
using System.Collections.Generic;

namespace ZENVELOR.CommonForms.ViewModel
{
    /// <summary>
    /// For AutoCAD register
    /// Only difference is group names
    /// </summary>
    public class RegisterFacadeAcadVM : RegisterFacadeVM
    {
        public RegisterFacadeAcadVM(ZENVELORBase uiBase, SELLARIOProgressBarViewModel pbar) : base(uiBase, pbar)
        {
        }

        protected override List<string> GetGroupNames()
        {
            // The fixed entries occupy positions 0 to 2, ahead of every "FG_" name.
            var list = _uiBase.GroupBll.GetNamesContain("FG_");
            list.Insert(0, "Solids/Regions/Polylines");
            list.Insert(1, "Solid Faces");
            list.Insert(2, "PolyFace, Polygon Meshes/3D Faces");
            return list;
        }
    }
}
