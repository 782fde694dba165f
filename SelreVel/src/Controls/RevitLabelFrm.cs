/*
 * Hands each action that changes the model to RevitUI.RevitContextHandler.Raise as a delegate
 * instead of running it directly in the override or click handler. These actions add labels,
 * solids and calculation points, clear them, and insert or remove window normals. Some delegates
 * are base-class implementations. Others are private methods here that delete elements by name and
 * category, or through named groups in GroupBll. The private label and solid clear methods disable
 * button_AddLabels or button_AddSolids once they run. OnLoadVisibility trims the clear menus and
 * lines the calculation-type and settings boxes up with groupBox_Properties.
 */
namespace SelreVel.Controls
{
    using BridaNex;
    using SelreVel.UIBase;
    using ZENVELOR.Controls;
    using DrasaVan.DataAccessLayer.Framework;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using System.Drawing;
    using ZENVELOR.UIBase;
    using ZENVELOR.CommonForms;
    using DrasaVan.BusinessLayer.Settings;
    using SelreVel.Events;

    class RevitLabelFrm : LabelFrm
    {
        public RevitLabelFrm(ZENVELORBase _uiBase) : base(_uiBase)
        {
            // Sets base-class options for this form: window labels are offset by 0.5, the room
            // label offset is not used, and the view type is 3D.
            windowLabelOffset = 0.5;
            roomLabelOffsetUsed = false;
            viewType = BridaNex.Helper.View.View3D;
        }

        #region Override
        protected override void AddWindowLabels()
        {
            RevitUI.RevitContextHandler.Raise(new RevitEventWrapper<object>.NoParamOperationDelegate(base.AddWindowLabels));
        }
        protected override void AddRoomLabels()
        {
            RevitUI.RevitContextHandler.Raise(new RevitEventWrapper<object>.NoParamOperationDelegate(base.AddRoomLabels));
        }
        protected override void AddAmenityLabels()
        {
            RevitUI.RevitContextHandler.Raise(new RevitEventWrapper<object>.NoParamOperationDelegate(base.AddAmenityLabels));
        }
        protected override void ShowWindowCalcPoints()
        {
            RevitUI.RevitContextHandler.Raise(new RevitEventWrapper<object>.NoParamOperationDelegate(base.ShowWindowCalcPoints));
        }
        protected override void ShowRoomWindowCalcPoints()
        {
            RevitUI.RevitContextHandler.Raise(new RevitEventWrapper<object>.NoParamOperationDelegate(base.ShowRoomWindowCalcPoints));
        }
        protected override void RemoveCalculationPoints()
        {
            // Raises the local RemoveCalculationPointsRevit rather than the base method, so the
            // base version does not run for this form.
            RevitUI.RevitContextHandler.Raise(new RevitEventWrapper<object>.NoParamOperationDelegate(RemoveCalculationPointsRevit), true);
        }
        protected override void AddWindowSolids()
        {
            // Changeto3DView is called before Raise, in the current call itself, not inside the
            // raised operation.
            this.uiBase.EntityBll.Changeto3DView();
            RevitUI.RevitContextHandler.Raise(new RevitEventWrapper<object>.NoParamOperationDelegate(base.AddWindowSolids));
        }
        protected override void AddRoomSolids()
        {
            this.uiBase.EntityBll.Changeto3DView();
            RevitUI.RevitContextHandler.Raise(new RevitEventWrapper<object>.NoParamOperationDelegate(base.AddRoomSolids), true);
        }

        /// <summary>
        /// Each clear click hands a private clear method to Raise, so the deletion happens in the
        /// raised operation rather than inside the click handler.
        /// </summary>
        protected override void tsmItem_ClearWinLabels_Click(object sender, EventArgs e)
        {
            RevitUI.RevitContextHandler.Raise(new RevitEventWrapper<object>.NoParamOperationDelegate(ClearWindowLabels), true);
        }

        protected override void tsmItem_ClearRoomLabels_Click(object sender, EventArgs e)
        {
            RevitUI.RevitContextHandler.Raise(new RevitEventWrapper<object>.NoParamOperationDelegate(ClearRoomLabels), true);
        }

        protected override void tsmItem_ClearAmnLabels_Click(object sender, EventArgs e)
        {
            RevitUI.RevitContextHandler.Raise(new RevitEventWrapper<object>.NoParamOperationDelegate(ClearAmenityLabels), true);
        }
        protected override void tsmItem_ClearWinSolids_Click(object sender, EventArgs e)
        {
            RevitUI.RevitContextHandler.Raise(new RevitEventWrapper<object>.NoParamOperationDelegate(ClearWindowSolids), true);
        }

        protected override void tsmItem_ClearRoomSolids_Click(object sender, EventArgs e)
        {
            RevitUI.RevitContextHandler.Raise(new RevitEventWrapper<object>.NoParamOperationDelegate(ClearRoomSolids), true);
        }
        protected override void InsertWinNormals(List<Line> lines, string layername)
        {
            // Raise carries a single argument object, so the lines and the layer name are packed
            // into an object[] in this order. InsertLines unpacks them by index 0 and 1, and the
            // two orders must match.
            RevitUI.RevitContextHandler.Raise(new object[] { lines, layername }, new RevitEventWrapper<object>.OperationDelegate(InsertLines), true);
        }

        protected override void button_RemoveWinNormals_Click(object sender, EventArgs e)
        {
            RevitUI.RevitContextHandler.Raise(new RevitEventWrapper<object>.NoParamOperationDelegate(DeleteNormals), true);
        }
        protected override void OnLoadDetailsFixOptions()
        {
            checkBox_Annotative.Checked = true;
            checkBox_ShowFailures.Checked = false;
            checkBox_HorizontalText.Checked = false;
        }
        /// <summary>
        /// An empty body with no base call, so the base implementation does not run for this form.
        /// </summary>
        protected override void AddToVisibleControls()
        {
        }

        protected override void OnLoadVisibility()
        {
            base.OnLoadVisibility();
            // Runs after base.OnLoadVisibility, so these removals act on the menus as the base
            // left them.
            this.tsmItem_ClearSolids.DropDownItems.Remove(tsmItem_ClearAmnSolids);
            this.tsmItem_ClearSolids.DropDownItems.Remove(tsmItem_ClearAllSolids);
            this.tsmItem_ClearLabels.DropDownItems.Remove(tsmItem_ClearAmnLabels);


            // Each box keeps its own X but takes the Y of groupBox_Properties, so all four share
            // its top edge.
            this.groupBox_RoomCalcTypes.Location = new System.Drawing.Point(groupBox_RoomCalcTypes.Location.X, groupBox_Properties.Location.Y);
            this.groupBox_WindowCalcTypes.Location = new System.Drawing.Point(groupBox_WindowCalcTypes.Location.X, groupBox_Properties.Location.Y);
            this.groupBox_AmenityCalcTypes.Location = new System.Drawing.Point(groupBox_AmenityCalcTypes.Location.X, groupBox_Properties.Location.Y);
            this.groupBox_Settings.Location = new System.Drawing.Point(groupBox_Settings.Location.X, groupBox_Properties.Location.Y);
        }

        private void InsertLines(object args)
        {
            // args is the object[] packed by InsertWinNormals, with the lines at index 0 and the
            // layer name at index 1. Any other shape fails with a cast or index exception.
            var lines = (List<Line>)((object[])args)[0];
            var layername = (string)((object[])args)[1];
                
            // Deletes whatever entities the group already holds under this layer name, then stores
            // the new line ids under the same name. Repeated calls therefore replace the normals
            // instead of piling them up.
            this.uiBase.EntityBll.DeleteEntity(this.uiBase.GroupBll.GetEntities(layername),null);
            this.uiBase.GroupBll.Update(layername, this.uiBase.EntityBll.InsertLines(lines, layername),true);
        }
        private void DeleteNormals()
        {
            // The group name is fixed, so this only removes what InsertLines created when
            // InsertWinNormals was called with this same layer name.
            var layername = "WindowNormals";
            this.uiBase.EntityBll.DeleteEntity(this.uiBase.GroupBll.GetEntities(layername), null);
            // Unlike InsertLines, this deletes the group itself rather than just emptying it.
            this.uiBase.GroupBll.Delete(layername);
        }
        protected override void ChangeViewDisplayStyle()
        {
            // Sets the display style by the fixed name "Shading", directly and without going
            // through Raise.
            this.uiBase.EntityBll.ChangeViewDisplayStyle("Shading");
        }

        private void RemoveCalculationPointsRevit()
        {
            try
            {
                // Windows whose CalcPointId has no elements are skipped, so their records are not
                // written back.
                foreach (var win in this.uiBase.WindowBll.GetAll())
                {
                    if (win.CalcPointId.HasElement())
                    {
                        foreach (var kv in win.CalcPointId)
                        {
                            // Each value in CalcPointId is deleted as an entity. Clear comes only
                            // after the loop, so the collection is not changed while it is being
                            // enumerated.
                            this.uiBase.EntityBll.DeleteEntity(kv.Value, null);
                        }
                        win.CalcPointId.Clear();
                        // Writes the emptied window back through winRgstBll, so the stored record
                        // no longer lists the deleted points.
                        winRgstBll.Update(win, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception stops the walk. Windows already processed stay cleared, and the
                // message is shown with this form as its owner.
                MessageBox.Show(this, "Error occurred when deleting Calculation Points: " + ex.Message);
            }
        }

        private void ClearWindowSolids()
        {
            try
            {
                // The element names are the ToString of each supported window solid calculation
                // type. Entities with those names in the Generic Models category are deleted.
                var winSolidCalcTypeStrgs = solidBll.SupportedWinSolidCalcTypes.Select(ct => ct.ToString()).ToList();
                this.uiBase.EntityBll.DeleteEntitiesByNames(winSolidCalcTypeStrgs, true, "Generic Models");
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error occurred when deleting Window Solids: " + ex.Message);
            }
            finally
            {
                // This is in finally, so button_AddSolids is disabled whether or not the deletion
                // succeeded.
                button_AddSolids.Enabled = false;
            }
        }

        private void ClearRoomSolids()
        {
            try
            {
                // Keeps only calculation types supported for both window and room solids. The set
                // starts with the window types and IntersectWith drops any missing from the room
                // list, so window {A, B} and room {B, C} leave {B}.
                var nameHashSet = new HashSet<BridaNex.Helper.CalculationType>(solidBll.SupportedWinSolidCalcTypes);
                nameHashSet.IntersectWith(solidBll.SupportedRoomSolidCalcTypes);
               
                var nameList = new List<string>();
                foreach (var ct in nameHashSet)
                {
                    // Each kept type yields two names, the plain one and one ending in "_hz", so
                    // type B gives "B" and "B_hz".
                    var name = ct.ToString();
                    nameList.Add(name);
                    nameList.Add(name + "_hz");
                }
                this.uiBase.EntityBll.DeleteEntitiesByNames(nameList, true, "Generic Models");
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error occurred when deleting Window Solids: " + ex.Message);
            }
            finally
            {
                // This is in finally, so the button is disabled even when the deletion throws.
                button_AddSolids.Enabled = false;
            }
        }

        private void ClearRoomLabels()
        {
            // Room tags and room result labels are removed in separate calls because each pair
            // passes a different category name.
            this.uiBase.EntityBll.DeleteEntitiesByName("SELLARIO_RoomTag", true, "SELLARIORoomTags");
            this.uiBase.EntityBll.DeleteEntitiesByName("SELLARIO_Room_ResultLabel", true, "TextNotes");
            button_AddLabels.Enabled = false;
        }
        private void ClearWindowLabels()
        {
            // All four tag names share the SELLARIOWindowTags category, so one call removes them
            // together.
            var nameList = new List<string>
            {
                "SELLARIO_WindowTag",
                "SELLARIO_CurtainPanelTag",
                "SELLARIO_DoorTag",
                "SELLARIO_GenericWindowTag"
            };
            
            this.uiBase.EntityBll.DeleteEntitiesByNames(nameList, true, "SELLARIOWindowTags");
            this.uiBase.EntityBll.DeleteEntitiesByName("SELLARIO_Window_ResultLabel", true, "TextNotes");
            button_AddLabels.Enabled = false;
        }
        private void ClearAmenityLabels()
        {
            // Only amenity result labels are removed here; there is no separate tag step as there
            // is for rooms and windows.
            this.uiBase.EntityBll.DeleteEntitiesByName("SELLARIO_Amenity_ResultLabel", true, "Text Notes");
            button_AddLabels.Enabled = false;

        }
        #endregion
    }
}
