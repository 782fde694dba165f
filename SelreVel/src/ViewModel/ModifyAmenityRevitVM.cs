/*
 * Adapts the shared amenity-editing view model to Revit by handing each data-changing action to
 * RevitContextHandler.Raise instead of running the base method directly. Update and unregister
 * calls pass false as the final flag, while the group creation and clearing calls pass true. The
 * only other override makes the pre-selection control visible.
 */
using BridaNex;
using ZENVELOR.CommonForms.ViewModel;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using ZENVELOR.UIBase;

using static SelreVel.UIBase.RevitUI;

namespace SelreVel.ViewModel
{
    public class ModifyAmenityRevitVM : ModifyAmenityVM
    {

        public ModifyAmenityRevitVM(ZENVELORBase uiBase) : base(uiBase)
        {
        }

        public override void AddToVisibleControls()
        {
            SetControlVisibility("PreSelectedCtrl");
        }

        public override void UpdateAmenities(object _roomsToBeUpdated)
        {
            // The argument is handed on untouched, so its expected type is whatever
            // base.UpdateAmenities accepts.
            RevitContextHandler.Raise(_roomsToBeUpdated, base.UpdateAmenities, false);
        }

        public override void UnregisterAmenities(object _roomsToBeUnregistered)
        {
            RevitContextHandler.Raise(_roomsToBeUnregistered, base.UnregisterAmenities, false);
        }

        public override void CreateGroup(object _groupByFunc)
        {
            RevitContextHandler.Raise(_groupByFunc, base.CreateGroup, true);
        }

        public override void CreateAGAllGroup()
        {
            RevitContextHandler.Raise(base.CreateAGAllGroup, true);
        }

        public override void ClearAllAmenityGroups()
        {
            RevitContextHandler.Raise(base.ClearAllAmenityGroups, true);
        }

        public override void CreateGroupByAmenitySelected(object _selectedAmenities)
        {
            RevitContextHandler.Raise(_selectedAmenities, base.CreateGroupByAmenitySelected, true);
        }
    }
}
