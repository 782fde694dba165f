/*
 * Adapts the facade-registration view model to Revit. Selection, single-face registration and mesh
 * creation from a group first switch to a 3D view directly, then pass the base implementation to
 * RevitContextHandler.Raise. Highlight colour reset is passed on with no view change.
 */
using Autodesk.Revit.UI.Selection;
using BridaNex;
using ZENVELOR.CommonForms.ViewModel;
using ZENVELOR.Info;
using ZENVELOR.UIBase;
using ZENVELOR.WPFControls.ViewModel;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using System.Collections.Generic;
using static SelreVel.UIBase.RevitUI;

namespace SelreVel.ViewModel
{
    public class RegisterFacadeRevitVM : RegisterFacadeVM
    {
        public double ColorPreviewWidth { get; set; } = 122;

        public RegisterFacadeRevitVM(ZENVELORBase uiBase, SELLARIOProgressBarViewModel pbar) : base(uiBase, pbar)
        {
        }

        protected override List<string> GetGroupNames()
        {
            // Group names containing FG_ follow a leading "Solid Faces" entry, so [FG_North,
            // FG_South] becomes [Solid Faces, FG_North, FG_South].
            var groups = _uiBase.GroupBll.GetNamesContain("FG_");
            groups.Insert(0, "Solid Faces");

            return groups;
        }

        protected override object GetNativebject(Mesh mesh)
        {
            // The mesh's MaterialId is what the base class receives as the native object.
            return mesh.MaterialId;
        }

        protected override void SelectFacades()
        {
            _uiBase.EntityBll.Changeto3DView();
            RevitContextHandler.Raise(base.SelectFacades, false);
        }


        protected override void RegisterSingleFace()
        {
            _uiBase.EntityBll.Changeto3DView();
            RevitContextHandler.Raise(base.RegisterSingleFace, false);
        }


        protected override void ChangeViewDisplayStyle()
        {
            // A failure to set Shading is shown as a message asking for a manual change to Shaded,
            // and is not rethrown.
            try
            {
                _uiBase.EntityBll.ChangeViewDisplayStyle("Shading");
            }
            catch
            {
                _uiBase.EntityBll.DisplayMessage("Please change the Display Style on the View Template manually to Shaded.");
            }
        }

        public override void ResetFacadeHighlightColor(object _meshes)
        {
            RevitContextHandler.Raise(_meshes, base.ResetFacadeHighlightColor, false);
        }


        protected override void CreateMeshesFromGroup()
        {
            _uiBase.EntityBll.Changeto3DView();
            RevitContextHandler.Raise(base.CreateMeshesFromGroup, false);
        }
    }
}
