/*
 * Adapts the window-editing view model to Revit. Window updates, group operations, pane texts and
 * name refresh pass their base implementations to RevitContextHandler.Raise. Plan view opening,
 * orientation lines and calculation points pass private methods of this class instead. Orientation
 * lines live in the normalLayerName group and calculation points in one group per calculation type
 * named "<type> Calculation Points". Each show method deletes a group's old entities before
 * inserting, and RemoveCalculationPoints deletes those same groups by name.
 */
using System;
using System.Collections.Generic;

using BridaNex;
using ZENVELOR.CommonForms.ViewModel;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Materials;
using ZENVELOR.WPFControls.ViewModel;

using ZENVELOR.UIBase;
using static SelreVel.UIBase.RevitUI;
using ZENVELOR.Info;

namespace SelreVel.ViewModel
{
    public class ModifyWindowRevitVM : ModifyWindowVM
    {
        public ModifyWindowRevitVM(ZENVELORBase uiBase) : base(uiBase)
        {
        }

        public override void AddToVisibleControls()
        {
            // Seven named controls are shown, among them the offset recalculation panel and the
            // plan-view menu item.
            SetControlVisibility("ReCalculateOffsetPanel");
            SetControlVisibility("OverrideFloorNamePanel");
            SetControlVisibility("PreSelectedCtrl");
            SetControlVisibility("DesignOptionMenu");
            SetControlVisibility("DesignOptionPanel");
            SetControlVisibility("PartOControl");
            SetControlVisibility("Menu_OpenPlanView");
        }

        public override void UpdateWindows(object _windowsToBeUpdated)
        {
            RevitContextHandler.Raise(_windowsToBeUpdated, base.UpdateWindows, false);
        }

        public override void UnregisterWindows(object _windowsToBeUnregistered)
        {
            RevitContextHandler.Raise(_windowsToBeUnregistered, base.UnregisterWindows, false);
        }

        /// <summary>
        /// Empty override: whatever the base class does in this step is not run for Revit windows.
        /// </summary>
        protected override void RemoveWindowRefFromRoom(Window window)  { }


        public override void CreateGroups(object _groupByFunc)
        {
            // Group calls pass true to Raise; updates, unregistering, name refresh and pane texts
            // pass false.
            RevitContextHandler.Raise(_groupByFunc, base.CreateGroups, true);
        }

        public override void CreateWGAllGroup()
        {
            RevitContextHandler.Raise(base.CreateWGAllGroup, true);
        }

        public override void ClearAllWindowGroups()
        {
            RevitContextHandler.Raise(base.ClearAllWindowGroups, true);
        }

        public override void CreateGroupByWindowSelected(object _selectedWindows)
        {
            RevitContextHandler.Raise(_selectedWindows, base.CreateGroupByWindowSelected, true);
        }

        public override void RefreshWindowNames()
        {
            RevitContextHandler.Raise(base.RefreshWindowNames, false);
        }

        public override void CreatePaneTexts(object _paneTexts)
        {
            RevitContextHandler.Raise(_paneTexts, base.CreatePaneTexts, false);
        }

        public override void ClearPaneTexts(object _paneTextsLayer)
        {
            RevitContextHandler.Raise(_paneTextsLayer, base.ClearPaneTexts, false);
        }

        public override FilterInfo CreateGlazedAreaFilter(int filterIndex)
        {
            return new FilterInfo(filterIndex, "Glazed Area Bigger than Window Area?");
        }

        public override FilterInfo CreateDesignOptionFilter(int filterIndex)
        {
            return new FilterInfo(filterIndex, "Design Option Name");
        }


        public override void OpenPlanView(object window)
        {
            RevitContextHandler.Raise(window, OpenWindowPlanView, false);
        }

        private void OpenWindowPlanView(object window)
        {
            // Arguments that are not a Window are ignored without a message.
            if (!(window is Window m))
            {
                return;
            }

            if (uiBase.EntityBll.GetViewForEntity(m) is MBSView view)
            {
                // The view is activated only when its native object is a Revit DB View; a found
                // view of any other kind is left without a status message.
                if(view.NativeObject is Autodesk.Revit.DB.View)
                {
                    uiBase.EntityBll.SetActivePlanView(view);
                }
            }
            else
            {
                // Windows from a linked model get a hint to create a named plan view, and other
                // windows get a plain not-found status.
                if(m.IsFromLinkedModel)
                {
                    ZENVELOR.CommonForms.View.ModifyDialogBase.StatusMessageChangedEvent?.Invoke(null, "Create a named plan view first");
                }
                else
                {
                    ZENVELOR.CommonForms.View.ModifyDialogBase.StatusMessageChangedEvent?.Invoke(null, "Plan view not found");
                }
            }
        }

        public override void ShowWindowOrientation(object _lines)
        {
            RevitContextHandler.Raise(_lines, ShowWindowNormalLine, true);
        }

        private void ShowWindowNormalLine(object _lines)
        {
            // A non-List<Line> argument gives null here, which is then passed on to InsertLines.
            var lines = _lines as List<Line>;
           

            var existingIds = uiBase.GroupBll.GetEntities(normalLayerName);
            // Old orientation lines are deleted first, so repeated calls replace the layer
            // contents rather than adding to them.
            if (existingIds.HasElement())
            {
                uiBase.EntityBll.DeleteEntity(existingIds);
            }

            uiBase.GroupBll.Update(normalLayerName, uiBase.EntityBll.InsertLines(lines, normalLayerName), true);
            // After inserting, focus is returned to the main window handle and then the screen is
            // refreshed.
            BridaNex.Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
            uiBase.EntityBll.RefreshScreen();
        }

        public override void ShowCalculationPoints(object _calculationPoints)
        {
            RevitContextHandler.Raise(_calculationPoints, ShowWindowCalculationPoints, true);
        }

        private void ShowWindowCalculationPoints(object _calculationPoints)
        {
            var resultPointsDict = _calculationPoints as Dictionary<BridaNex.Helper.CalculationType, List<Point3D>>;

            foreach(KeyValuePair<BridaNex.Helper.CalculationType, List<Point3D>> pair in resultPointsDict)
            {
                // The key's name forms the group name, so a key named VSC gives "VSC Calculation
                // Points", one of the names RemoveCalculationPoints deletes.
                string groupName = $"{pair.Key} Calculation Points";

                var existingIds = uiBase.GroupBll.GetEntities(groupName);
                if (existingIds.HasElement())
                {
                    uiBase.EntityBll.DeleteEntity(existingIds);
                }
                
                // Each type's points replace its previous group contents, as with the lines above;
                // types absent from the dictionary keep their existing points.
                var ids = uiBase.EntityBll.InsertPoints(pair.Value, groupName);
                uiBase.GroupBll.Update(groupName, ids, true);
            }
        }

        public override void RemoveNormalAndCalculationPoints()
        {
            RevitContextHandler.Raise(RemoveCalculationPoints, true);
        }

        protected void RemoveCalculationPoints()
        {
            // One try wraps the whole loop, so an exception stops the remaining groups from being
            // removed and is reported in a message box.
            try
            {
                // These names must match those built by ShowWindowCalculationPoints; a calculation
                // type not listed here keeps its group.
                var groupNames = new List<string>()
                {
                    normalLayerName,
                    "VSC Calculation Points",
                    "APSH Calculation Points",
                    "SE Calculation Points"

                };

                foreach (var n in groupNames)
                {
                    var existingIds = uiBase.GroupBll.GetEntities(n);
                    if (existingIds.HasElement())
                    {
                        uiBase.EntityBll.DeleteEntity(existingIds);
                    }

                    // The group itself is deleted after its entities, whether or not it held any.
                    uiBase.GroupBll.Delete(n);
                }
            }
            catch (Exception ex)
            {
                ZENVELOR.WPFControls.View.SELLARIOMessageBox.Show("Calculation Points", $"Error occurred when deleting Calculation Points: {ex.Message}");
            }
        }
    }
}
