/*
 * Adapts the room-editing view model to Revit. Room updates, unregistering, attribute changes and
 * group operations pass their base implementations to RevitContextHandler.Raise, group operations
 * with true and the others with false. Opening a plan view instead passes the private
 * OpenRoomPlanView. That method finds the view for a room and makes it active, or reports why it
 * cannot.
 */
using BridaNex;
using ZENVELOR.CommonForms.ViewModel;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using ZENVELOR.UIBase;
using static SelreVel.UIBase.RevitUI;
using ZENVELOR.WPFControls.ViewModel;
using ZENVELOR.Info;

namespace SelreVel.ViewModel
{
    public class ModifyRoomRevitVM : ModifyRoomVM
    {
        public ModifyRoomRevitVM(ZENVELORBase uiBase) : base(uiBase)
        {
            // Set to an empty string once the base constructor has run.
            propertyTypeValueColumnText = string.Empty;
        }

        public override void AddToVisibleControls()
        {
            // Six named controls are made visible, including the design option menu and panel used
            // alongside CreateDesignOptionFilter.
            SetControlVisibility("OverrideRoomWindowsPanel");
            SetControlVisibility("OverrideFloorNamePanel");
            SetControlVisibility("PreSelectedCtrl");
            SetControlVisibility("DesignOptionMenu");
            SetControlVisibility("DesignOptionPanel");
            SetControlVisibility("Menu_RoomInfo");
        }

        public override void UpdateRooms(object _roomsToBeUpdated)
        {
            RevitContextHandler.Raise(_roomsToBeUpdated, base.UpdateRooms, false);
        }

        public override void UnregisterRooms(object _roomsToBeUnregistered)
        {
            RevitContextHandler.Raise(_roomsToBeUnregistered, base.UnregisterRooms, false);
        }

        public override void OpenPlanView(object window)
        {
            // The argument, named window here, is passed on to OpenRoomPlanView, which expects a
            // Room.
            RevitContextHandler.Raise(window, OpenRoomPlanView, false);
        }

        private void OpenRoomPlanView(object room)
        {
            // Any argument that is not a Room is ignored without a message.
            if (!(room is Room m))
            {
                return;
            }

            if (!(uiBase.EntityBll.GetViewForEntity(m) is MBSView view))
            {
                // With no view found, rooms from a linked model get a hint to create a named plan
                // view, and other rooms get a plain not-found status.
                if (m.IsFromLinkedModel)
                {
                    ZENVELOR.CommonForms.View.ModifyDialogBase.StatusMessageChangedEvent?.Invoke(null, "Create a named plan view first");
                }
                else
                {
                    ZENVELOR.CommonForms.View.ModifyDialogBase.StatusMessageChangedEvent?.Invoke(null, "Plan view not found");
                }
                return;
            }

            // The view is activated only when its native object is a Revit DB View; otherwise the
            // method ends with no status message.
            if (view.NativeObject is Autodesk.Revit.DB.View)
            {
                uiBase.EntityBll.SetActivePlanView(view);
            }
        }

        public override void CreateGroup(object _groupByFunc)
        {
            RevitContextHandler.Raise(_groupByFunc, base.CreateGroup, true);
        }

        public override void CreateRGAllGroup()
        {
            RevitContextHandler.Raise(base.CreateRGAllGroup, true);
        }

        public override void ClearAllRoomGroups()
        {
            RevitContextHandler.Raise(base.ClearAllRoomGroups, true);
        }

        public override void CreateGroupByRoomSelected(object _selectedRooms)
        {
            RevitContextHandler.Raise(_selectedRooms, base.CreateGroupByRoomSelected, true);
        }

        public override FilterInfo CreateDesignOptionFilter(int filterIndex)
        {
            return new FilterInfo(filterIndex, "Design Option Name");
        }

        public override void UpdateRoomAttribute(object rooms)
        {
            RevitContextHandler.Raise(rooms, base.UpdateRoomAttribute, false);
        }
    }
}
