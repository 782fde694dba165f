/*
 * Shows the daylight settings of one or several rooms and writes edited values back into a Room.
 * LoadState and PopulateRoomDetails(Room) fill the fields from a single room.
 * PopulateRoomDetails(List<Room>) shows the first room's values and replaces every value that
 * differs across the selection with ComboClear. SetProperties copies the fields back: it skips
 * combo boxes showing ComboClear and passes the room's current value as the fallback to
 * UIHelper.Parse. SetMode switches between the register and update layouts; update mode adds a
 * window list where windows can be attached from a command selection or detached into
 * WindowsDetachedFromRoom. The reflectance boxes share one handler that recomputes the average
 * reflectance and stores the "calculate using area" preference.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BridaNex;
using ZENVELORHelper;
using ZENVELOR.UIBase;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using SerializationHelper;
using SELLARIOConstants = BridaNex.Helper.Constants;
using DrasaVan.BusinessLayer.Calculation;
using System.Linq;
using CalculationType = BridaNex.Helper.CalculationType;

namespace ZENVELOR.Controls
{
    public partial class RoomPropertyCtrl : EntityPropertyCtrl
    {

        /// <summary>
        /// button_DetachWin_Click appends each window it removes from the list box; it is public so
        /// callers can read which windows were detached.
        /// </summary>
        public List<Window> WindowsDetachedFromRoom = new List<Window>();

        // The Adf required for the above rt type will not be added to the RoomADFCmb list
        // Hence it can't be then selected. so, If a room was a living room, in split ADF, then one cannot mark that only FF Above mark as living
        protected bool addNewReqdAdfToList = true;

        /// <summary>
        /// InitializeComponent creates the child controls and wires their event handlers, but no
        /// list is bound until the Load event runs RoomPropertyCtrl_Load.
        /// </summary>
        public RoomPropertyCtrl(ZENVELORBase uiBase):
        base(uiBase)
        {            
            InitializeComponent();
        }

        /// <summary>
        /// Binds the room type, property type and attribute lists, then sets the initial check
        /// states. The final call to the area handler must come last because it reads the
        /// reflectance boxes and writes txt_AvgSurfR.
        /// </summary>
        private void RoomPropertyCtrl_Load(object sender, EventArgs e)
        {
            // Room types are bound as key/value pairs: the key is the displayed text and the value
            // is what comboBox_RoomType_SelectedIndexChanged copies into txt_ReqADF as the
            // required ADF.
            UIHelper.AddBindingSourceToListControl(comboBox_RoomType, new BindingSource(uiBase.RoomBll.RoomTypeIdsSortRef, null), "Key", "Value");

            UIHelper.AddBindingSourceToListControl(this.comboBox_PropertyType, new BindingSource(ProjectDetails.Instance.ROLPassValues, null), "Key", "Value");
            UIHelper.AddBindingSourceToListControl(this.comboBox_RoomAttr, new BindingSource(uiBase.RoomBll.RoomAttributes, null), "", "");

            // In this chained assignment Enabled is set to false first, and that false is then
            // assigned to Checked, so the surface area override starts unchecked and locked.
            this.checkBox_CHOverride.Checked = checkBox_CHOverride.Enabled = false;
            this.checkBox_RetainCntr.Visible = IsControlVisible(this.checkBox_RetainCntr.Name);
            this.checkBox_UseSplitCalc.Visible = Settings.Instance.ConfigSection.Register.SplitCalcVisibility;
            // When the split-window option is hidden the user can't change it, so it is forced on,
            // and SetProperties then always stores SplitWindowCalc as true.
            if (this.checkBox_UseSplitCalc.Visible == false)
            {
                this.checkBox_UseSplitCalc.Checked = true;
            }

            // Restores the saved preference. Setting Checked raises CheckedChanged only when the
            // value actually changes, so the explicit call below makes sure the average
            // reflectance is computed in either case.
            this.checkBox_CalculateUsingArea.Checked = Settings.Instance.ConfigSection.Register.CalculateAvgReflectanceUsingArea;
            // The checkbox now matches the setting, so the handler skips its settings write-back
            // during load.
            checkBox_CalculateUsingArea_CheckedChanged(null, null);
        }

        public override void SaveState(string filepath)
        {
            // A new Room is created only when no state exists yet, so base.SaveState always
            // receives an entity.
            if (state == null)
            {
                //Call only when creating a new entity
                state = new Room();
            }
            base.SaveState(filepath);
        }

        /// <summary>
        /// Reads the room from the state file through ProtoBufHelper and fills the fields directly
        /// with PopulateRoomDetails.
        /// </summary>
        public override ComputableEntity LoadState(string filepath)
        {
            //Don't call base function which calls PopulateProperties

            state = ProtoBufHelper.DeSerializeX<Room>(GetStateFilepath(filepath));

            // When deserialization returns null, a new Room with its default values is used
            // instead.
            if (state == null)
            {
                //Call only when creating a new entity

                state = new Room();

                state.LoadDefaultValues();
            }

            // The state always gets a new Face, so the area shown afterwards comes from that Face
            // and not from the file.
            state.Face = new Face();
            PopulateRoomDetails(state as Room);

            return state;
        }

        public void RebindWindowlists(List<Window> wins)
        {
            // Windows are listed by UniqueId. listBox_Windows_SelectedIndexChanged and
            // button_DetachWin_Click cast DataSource back to BindingSource, so whatever is bound
            // here must stay a BindingSource.
            UIHelper.AddBindingSourceToListControl(listBox_Windows, new BindingSource(wins, null), "UniqueId", "");
        }

        public void RebindAttributes(List<string> attrs)
        {
            // Replaces the attribute list. Items are plain strings, so no display or value member
            // is given.
            UIHelper.AddBindingSourceToListControl(this.comboBox_RoomAttr, new BindingSource(attrs, null), "", "");
        }

        public void RebindRoomType(Dictionary<string, double> rtypes)
        {
            // Replaces the room type pairs. Each value becomes the required ADF shown when that
            // type is picked.
            UIHelper.AddBindingSourceToListControl(comboBox_RoomType, new BindingSource(rtypes, null), "Key", "Value");
        }

        public void RebindPropertyType()
        {
            // To rebind the property types in case the ProjectDetails.txt or MaterialLibrary.txt is changed via "Change Settings" command
            ProjectDetails.Load();
            MaterialLibrary.Load();
            // The binding has to follow ProjectDetails.Load so that ROLPassValues is the freshly
            // loaded dictionary.
            UIHelper.AddBindingSourceToListControl(this.comboBox_PropertyType, new BindingSource(ProjectDetails.Instance.ROLPassValues, null), "Key", "Value");
        }

        /// <summary>
        /// Hook with an empty body. SetProperties calls it outside register mode, after the floor
        /// name is set, so a derived control can fill the room's window link ids.
        /// </summary>
        protected virtual void SetRoomWindowLinkIds(Room r) { }
        /// <summary>
        /// Writes the panel's values into entity, or into a new Room if entity is null. The cast to
        /// Room throws InvalidCastException for any other entity type. Some fields are written
        /// before the ADF check below, so a thrown exception can leave the room partly updated.
        /// </summary>
        public override void SetProperties(ComputableEntity entity, bool registerMode = false)
        {                                 
            if (entity == null)
            {
                entity = new Room();
            }

            Room r = (Room)entity;
            if (this.ComboBox_Building != null)
            {
                if (registerMode)
                {
                    // In register mode the combo texts are taken as typed, even when they match no
                    // list item.
                    r.BuildingName = ComboBox_Building.Text.Trim();
                    r.FloorName = ComboBox_Floor.Text.Trim();
                    r.Name = ComboBox_Entity.Text.Trim();
                }
                else
                {
                    // The existing name is kept when nothing past index 0 is selected or the combo
                    // shows ComboClear. For example, with three rooms in different buildings the
                    // building combo shows ComboClear, so each room keeps its own BuildingName
                    // instead of every room being renamed.
                    r.BuildingName = ComboBox_Building.SelectedIndex <= 0 || ComboBox_Building.Text == ComboClear ? r.BuildingName :  ComboBox_Building.Text.Trim();
                    r.Name = ComboBox_Entity.SelectedIndex <= 0 || ComboBox_Entity.Text == ComboClear ? r.Name : ComboBox_Entity.Text.Trim();

                    SetFloorname(r);
                    SetRoomWindowLinkIds(r);
                }
            }

            // A negative SelectedIndex means the text matches no list item, so typed text is never
            // stored as the property type.
            if (comboBox_PropertyType.Text != ComboClear && comboBox_PropertyType.SelectedIndex >= 0)
            {
                //Use of SelItem.Key is not working, so using Text
                r.PropertyType = comboBox_PropertyType.Text;
            }

            // Unlike the property type, the room type accepts typed text that isn't in the list,
            // as long as it is neither blank nor ComboClear.
            if (comboBox_RoomType.Text != ComboClear && string.IsNullOrWhiteSpace(comboBox_RoomType.Text) == false)
            {
                r.RoomType = comboBox_RoomType.Text;
            }

            // When the attribute combo is blank or shows ComboClear, the room's attribute flag and
            // description stay as they were. Otherwise the checkbox decides between storing the
            // text and clearing it.
            if (comboBox_RoomAttr.Text != ComboClear && string.IsNullOrWhiteSpace(comboBox_RoomAttr.Text) == false)
            {
                if (checkBox_RoomAttr.Checked)
                {
                    r.RoomAttribute = true;
                    r.Description = comboBox_RoomAttr.Text;
                }
                else
                {
                    r.RoomAttribute = false;
                    r.Description = string.Empty;
                }
            }

            #region Heights

            // Each working plane height uses the room's stored height as the parse fallback, or a
            // fixed default when the key is absent: 0.8382 for ROL, 0.85 for DD and 1.2 for View.
            // Assigning through the indexer adds the key when it is missing.
            double rolHeight = r.WorkingPlaneHeights.ContainsKey(CalculationType.ROL) ? r.WorkingPlaneHeights[CalculationType.ROL] : 0.8382;
            r.WorkingPlaneHeights[CalculationType.ROL] = UIHelper.Parse(txt_ROLWrkPH.Text, rolHeight);

            var DirectHeight = r.WorkingPlaneHeights.ContainsKey(CalculationType.DD) ? r.WorkingPlaneHeights[CalculationType.DD] : 0.85;
            r.WorkingPlaneHeights[CalculationType.DD] = UIHelper.Parse(txt_DDWrkPH.Text, DirectHeight);

            var viewHeight = r.WorkingPlaneHeights.ContainsKey(CalculationType.View) ? r.WorkingPlaneHeights[CalculationType.View] : 1.2;
            r.WorkingPlaneHeights[CalculationType.View] = UIHelper.Parse(txt_ViewWrkPH.Text, viewHeight);

            // Grid spacing, ceiling height and the below-WP factor likewise fall back to the
            // room's current values.
            double spacing = UIHelper.Parse(txt_GrdSpace.Text, r.GridSpacing);
            r.GridSpacing = spacing;


            r.CeilingHeight = UIHelper.Parse(txt_RoomCH.Text, r.CeilingHeight);
            r.BelowWPFactor = UIHelper.Parse(txt_RoomWP.Text, r.BelowWPFactor);
            #endregion

            #region Reflectance
            // A blank required ADF throws here, after the names and heights have already been
            // written into r but before any reflectance is changed.
            if (string.IsNullOrWhiteSpace(txt_ReqADF.Text))
            {
                throw new Exception("No room type is set.");
            }

            r.RequiredADF = UIHelper.Parse(txt_ReqADF.Text, r.RequiredADF);
            r.FloorReflectance = UIHelper.Parse(txt_FloorReflectance.Text, r.FloorReflectance);
            r.WallReflectance = UIHelper.Parse(txt_WallReflectance.Text, r.WallReflectance);
            r.CeilingReflectance = UIHelper.Parse(txt_CeilingReflectance.Text, r.CeilingReflectance);
            // The stored average is computed by the room's own CalculateAvgSurfReflectance from
            // the three values just set; the text in txt_AvgSurfR is not read.
            r.AvgSurfaceReflectance = r.CalculateAvgSurfReflectance();

            // PopulateRoomDetails(List) appends ComboClear to this checkbox's caption when the
            // selected rooms disagree. In that case each room keeps its own
            // AreaWeightedAvgReflectance.
            if (checkBox_CalculateUsingArea.Text.Contains(ComboClear) == false)
            {
                r.AreaWeightedAvgReflectance = checkBox_CalculateUsingArea.Checked;
            }

            // The surface area override is cleared on every save, whatever checkBox_CHOverride
            // shows.
            r.OverideSurfArea = false;
            r.RetainContours = checkBox_RetainCntr.Checked;
            r.SplitWindowCalc = checkBox_UseSplitCalc.Checked;

            #endregion 
        }

        /// <summary>
        /// Refreshes the below-WP factor from the floor reflectance box first. In update mode it
        /// then empties the window list; in any other mode it makes the attribute combo's Enabled
        /// state follow its checkbox.
        /// </summary>
        public void Selelcted_Changed()
        {
            checkBox_UseFloorReflectance_CheckedChanged(null, null);

            // Only change Selected Room Crtl controls  
            if (this.Mode == (int)PropertyCtrl.PropertyCtrlMode.Update)
            {
                this.ClearRoomWindowsListBox();
            }
            else
            {
                this.checkBox_Desc_CheckedChanged(null, null);
            }

        }

        /// <summary>
        /// Stores the mode and shows or hides controls for it. Register mode hides the file version
        /// and shows the windows group only when IsControlVisible allows it; update mode always
        /// shows both. Any other mode value matches neither case and gets only the shared rules
        /// below, where upd and reg are both false.
        /// </summary>
        public override void SetMode(int mode)
        {
            this.Mode = mode;
            var upd = (mode == (int)PropertyCtrl.PropertyCtrlMode.Update);
            var reg = (mode == (int)PropertyCtrl.PropertyCtrlMode.Register);
            switch (mode)
            {
                case (int)PropertyCtrl.PropertyCtrlMode.Register:
                    this.lbl_Fileversion.Visible = false;
                    this.groupBox_RoomWindows.Visible = IsControlVisible(this.groupBox_RoomWindows.Name);
                    break;

                case (int)PropertyCtrl.PropertyCtrlMode.Update:
                    this.lbl_Fileversion.Visible = true;
                    this.groupBox_RoomWindows.Visible = true;
                    break;
            }

            this.checkBox_CalculateUsingArea.Visible = IsControlVisible(this.checkBox_CalculateUsingArea.Name);
            this.checkBox_CHOverride.Visible = IsControlVisible(this.checkBox_CHOverride.Name);
            // One IsControlVisible answer covers a label, its input and, here, the attribute
            // checkbox too. The name of the input control is the one that is checked.
            this.label_Attr.Visible = this.comboBox_RoomAttr.Visible = this.checkBox_RoomAttr.Visible = IsControlVisible(this.comboBox_RoomAttr.Name);

            this.label_SurfaceArea.Visible = this.txt_RoomSurfArea.Visible = IsControlVisible(this.txt_RoomSurfArea.Name);
            this.label_RoomArea.Visible = this.txt_RoomArea.Visible = IsControlVisible(this.txt_RoomArea.Name);
            this.label_VUWP.Visible = this.txt_ViewWrkPH.Visible = IsControlVisible(this.txt_ViewWrkPH.Name);
            this.label_DDWP.Visible = this.txt_DDWrkPH.Visible = IsControlVisible(this.txt_DDWrkPH.Name);
            this.label_ROLWP.Visible = this.txt_ROLWrkPH.Visible = IsControlVisible(this.txt_ROLWrkPH.Name);
            this.comboBox_PropertyType.Visible = this.label_PropertyType.Visible = IsControlVisible(this.comboBox_PropertyType.Name);
            this.comboBox_RoomType.Visible = this.label_roomType.Visible = IsControlVisible(this.comboBox_RoomType.Name);
            this.txt_ReqADF.Visible = this.label_adfReq.Visible = IsControlVisible(this.txt_ReqADF.Name);

            // The registration window options appear only in register mode, and the update window
            // options only in update mode.
            this.groupBox_RegWinOptions.Visible = reg && IsControlVisible(this.groupBox_RegWinOptions.Name);
            this.label_roomWindowsCount.Visible = upd;


            this.groupBox_UpdWinOptions.Visible = upd;
            this.button_AttachWin.Visible = upd && IsControlVisible(this.button_AttachWin.Name);
            this.button_DetachWin.Visible = upd && IsControlVisible(this.button_DetachWin.Name);
            this.checkBox_Unregister_With_Room.Visible = upd && IsControlVisible(this.checkBox_Unregister_With_Room.Name);

            // Dual aspect is shown in update mode without a visibility check. The designer leaves
            // it disabled, so it only displays GeoAspect.
            this.checkBox_DualAspect.Visible = upd ;

            this.checkBox_OverrideRWLink.Visible = upd && IsControlVisible(this.checkBox_OverrideRWLink.Name);

            // When the override checkbox is visible, its handler runs once so that the attach and
            // detach buttons follow its current state. This replaces the visibility just set
            // above.
            if (this.checkBox_OverrideRWLink.Visible)
            {
                checkBox_OverrideRWLink_CheckedChanged(null, null);
            }
        }

        public override void SetVisibleControls()
        {
            // Registers the names of the optional controls in VisibleCtrls. SetMode and Load ask
            // about these same names through IsControlVisible.
            VisibleCtrls.Add(txt_DDWrkPH.Name);
            VisibleCtrls.Add(txt_ROLWrkPH.Name);
            VisibleCtrls.Add(comboBox_RoomAttr.Name);
            VisibleCtrls.Add(checkBox_CalculateUsingArea.Name);
            VisibleCtrls.Add(checkBox_CHOverride.Name);
            VisibleCtrls.Add(txt_RoomArea.Name);
            VisibleCtrls.Add(txt_RoomSurfArea.Name);
            VisibleCtrls.Add(txt_ViewWrkPH.Name);
            VisibleCtrls.Add(comboBox_PropertyType.Name);
            VisibleCtrls.Add(checkBox_RetainCntr.Name);
            VisibleCtrls.Add(groupBox_RoomWindows.Name);
            VisibleCtrls.Add(groupBox_RegWinOptions.Name);
            VisibleCtrls.Add(button_AttachWin.Name);
            VisibleCtrls.Add(button_DetachWin.Name);
            VisibleCtrls.Add(comboBox_RoomType.Name); 
            VisibleCtrls.Add(txt_ReqADF.Name);
            VisibleCtrls.Add(checkBox_Unregister_With_Room.Name);
        }

        /// <summary>
        /// Fills the fields from a single room. First it undoes any multi-room state: ComboClear is
        /// toggled off the building, floor, entity and attribute sources, and the ComboClear pair
        /// is removed from the room type and property type sources.
        /// </summary>
        public void PopulateRoomDetails(Room r)
        {
            var rowriginalAttrValues = comboBox_RoomAttr.DataSource as BindingSource;
            var rowriginalRoomTypeValues = comboBox_RoomType.DataSource as BindingSource;
            var rowriginalPropTypeValues = comboBox_PropertyType.DataSource as BindingSource;
            // This pair has the same key and value as the one PopulateRoomDetails(List) adds.
            // KeyValuePair compares by value, so Remove finds that entry.
            var afterMultipleRooms = new KeyValuePair<string, double>(ComboClear, -1);

            if (ComboBox_Building != null)
            {
                UIHelper.ToggleStringOnBindingSource(this.ComboBox_Building.DataSource as BindingSource, false, ComboClear, -1);
                UIHelper.ToggleStringOnBindingSource(this.ComboBox_Floor.DataSource as BindingSource, false, ComboClear, -1);
                UIHelper.ToggleStringOnBindingSource(this.ComboBox_Entity.DataSource as BindingSource, false, ComboClear, -1);
            }

            UIHelper.ToggleStringOnBindingSource(rowriginalAttrValues, false, ComboClear, -1);
            rowriginalRoomTypeValues?.Remove(afterMultipleRooms);
            rowriginalPropTypeValues?.Remove(afterMultipleRooms);

            // The captions are reset because the multi-room path may have appended ComboClear to
            // them.
            this.checkBox_UseFloorReflectance.Text = "Use Floor Reflectance";
            this.checkBox_CalculateUsingArea.Text = "Calculate Using Area";

            // With a null room the combo sources are restored, but the fields keep their previous
            // values.
            if (r == null)
            {
                return;
            }

            comboBox_RoomType.Text = r.RoomType;
            comboBox_PropertyType.Text = r.PropertyType;
            comboBox_RoomAttr.Text = r.Description;

            // The formats differ by field. F2 gives "1.50" for 1.5, F3 gives "0.300" for 0.3 and
            // F4 gives "0.8382". The format "0.####" drops trailing zeros, giving "0.35" for 0.35
            // and "0.1235" for 0.123456.
            txt_ReqADF.Text = string.Format("{0:F2}", r.RequiredADF);
            txt_GrdSpace.Text = string.Format("{0:F3}", r.GridSpacing);
            // The ROL and DD boxes are left unchanged when the room has no entry for them, while a
            // missing View height shows as 1.2.
            if (r.WorkingPlaneHeights.ContainsKey(CalculationType.ROL))
            {
                txt_ROLWrkPH.Text = string.Format("{0:F4}", r.WorkingPlaneHeights[CalculationType.ROL]);
            }

            if (r.WorkingPlaneHeights.ContainsKey(CalculationType.DD))
            {
                txt_DDWrkPH.Text = string.Format("{0:F4}", r.WorkingPlaneHeights[CalculationType.DD]);
            }

            txt_ViewWrkPH.Text = r.WorkingPlaneHeights.ContainsKey(CalculationType.View) ? string.Format("{0:F2}", r.WorkingPlaneHeights[CalculationType.View]) : "1.2";

            // The surface area override is always shown unchecked here, even when OverideSurfArea
            // is true.
            this.checkBox_CHOverride.Checked = false;

            this.txt_FloorReflectance.Text = string.Format("{0:0.####}", r.FloorReflectance);
            this.txt_CeilingReflectance.Text = string.Format("{0:0.####}", r.CeilingReflectance);
            this.txt_WallReflectance.Text = string.Format("{0:0.####}", r.WallReflectance);
            this.txt_AvgSurfR.Text = string.Format("{0:0.####}", r.AvgSurfaceReflectance);

            this.txt_RoomWP.Text = string.Format("{0:F2}", r.BelowWPFactor);

            if (r.Face != null)
            {
                txt_RoomArea.Text = string.Format("{0:F2}", r.Face.Area);
            }
            txt_RoomCH.Text = string.Format("{0:F2}", r.CeilingHeight);
            
            checkBox_DualAspect.Checked = r.GeoAspect;
            checkBox_RetainCntr.Checked = r.RetainContours;
            this.checkBox_RoomAttr.Checked = r.RoomAttribute;

            // A hidden split-calc checkbox is forced on, as in Load.
            this.checkBox_UseSplitCalc.Checked = this.checkBox_UseSplitCalc.Visible ? r.SplitWindowCalc : true;
            // The floor reflectance box counts as in use whenever the below-WP factor isn't
            // exactly 0.15, the designer default. The comparison is exact, so 0.1500001 also
            // checks the box. Checking it raises its handler, which overwrites txt_RoomWP with the
            // floor reflectance text.
            this.checkBox_UseFloorReflectance.Checked = !(r.BelowWPFactor == 0.15);

            // Must after setting txt_RoomArea and CeilingHeightTxt 
            if (r.OverideSurfArea)
            {
                // Without the override, the surface area box keeps whatever it showed before.
                this.txt_RoomSurfArea.Text = string.Format("{0:F3}", r.SurfaceArea);
            }

            // The attribute text and checkbox are set a second time, after all the other fields.
            comboBox_RoomAttr.Text = r.Description;
            this.checkBox_RoomAttr.Checked = r.RoomAttribute;

            if (comboBox_RoomAttr.DataSource != null && comboBox_RoomAttr.SelectedIndex == -1)
            {
                comboBox_RoomAttr.SelectedIndex = 0;  //0 is  ClearItem, ""
            }
        }

        /// <summary>
        /// Shows rooms[0]'s values. With more than one room it adds ComboClear entries to the combo
        /// sources, clears SelectedEntity, and at the end replaces every field where any room
        /// differs from rooms[0] with ComboClear. Nothing changes when HasNoElement is true.
        /// </summary>
        public void PopulateRoomDetails(List<Room> rooms)
        {
            int InvalidReflectanceRooms;

            if (rooms.HasNoElement())
            {
                return;
            }

            Room selectedRoom = rooms[0];
            this.checkBox_UseFloorReflectance.Checked = !(selectedRoom.BelowWPFactor == 0.15);
            this.checkBox_CalculateUsingArea.Checked = selectedRoom.AreaWeightedAvgReflectance;

            this.checkBox_UseFloorReflectance.Text = "Use Floor Reflectance";
            this.checkBox_CalculateUsingArea.Text = "Calculate Using Area";

            BindingSource rowriginalAttrValues = comboBox_RoomAttr.DataSource as BindingSource;
            BindingSource rowriginalRoomTypeValues = comboBox_RoomType.DataSource as BindingSource;
            BindingSource rowriginalPropTypeValues = comboBox_PropertyType.DataSource as BindingSource;
            var afterMultipleRooms = new KeyValuePair<string, double>(ComboClear, -1);
            // This pair holds rooms[0]'s type with its own required ADF. It is used when that ADF
            // differs from the value the list holds for the type.
            var singleRoom = new KeyValuePair<string, double>(selectedRoom.RoomType, selectedRoom.RequiredADF);
            
            if (ComboBox_Building != null)
            {
                UIHelper.ToggleStringOnBindingSource(this.ComboBox_Building.DataSource as BindingSource, rooms.Count > 1, ComboClear, -1);
                UIHelper.ToggleStringOnBindingSource(this.ComboBox_Floor.DataSource as BindingSource, rooms.Count > 1, ComboClear, -1);
                UIHelper.ToggleStringOnBindingSource(this.ComboBox_Entity.DataSource as BindingSource, rooms.Count > 1, ComboClear, -1);
                UIHelper.ToggleStringOnBindingSource(rowriginalAttrValues, rooms.Count > 1, ComboClear, -1);
            }

            // ComboClear gets its own pair in both key/value lists so the combos can show it as an
            // item; the Contains checks keep it from being added twice.
            if (rooms.Count > 1)
            {
                if (rowriginalRoomTypeValues.Contains(afterMultipleRooms) == false)
                {
                    rowriginalRoomTypeValues.Add(afterMultipleRooms);
                }

                if (rowriginalPropTypeValues.Contains(afterMultipleRooms) == false)
                {
                    rowriginalPropTypeValues.Add(afterMultipleRooms);
                }


                // With several rooms SelectedEntity is null, so
                // checkBox_CalculateUsingArea_CheckedChanged can't weight by area and shows
                // ComboClear instead.
                this.SelectedEntity = null;
            }
            else
            {
                rowriginalRoomTypeValues.Remove(afterMultipleRooms);
                rowriginalPropTypeValues.Remove(afterMultipleRooms);

                this.SelectedEntity = selectedRoom;
            }

            // Chooses the room type index. For example, the list holds ("Bedroom", 1.0) and
            // rooms[0] is a Bedroom needing 1.5. The values differ, so an existing ("Bedroom",
            // 1.5) entry is reused, or a new one is added and its index, returned by Add, is
            // selected. A type that is missing from the list is added the same way.
            int roomTypeIndex = comboBox_RoomType.FindStringExact(selectedRoom.RoomType);
            if (roomTypeIndex > -1)
            {
                var prevSelected = (KeyValuePair<string, double>)comboBox_RoomType.Items[roomTypeIndex];
                double prevVal = prevSelected.Value;
                if (selectedRoom.RequiredADF != prevVal)
                {
                    if (rowriginalRoomTypeValues.Contains(singleRoom))
                    {
                        // IndexOf relies on KeyValuePair equality, so an entry matches only when
                        // both the type and the ADF match.
                        roomTypeIndex = rowriginalRoomTypeValues.IndexOf(singleRoom);
                    }
                    else if(addNewReqdAdfToList == false && selectedRoom.RequiredADF == -1)
                    {
                        // For existing rooms with no Adf set value
                        selectedRoom.RequiredADF = prevVal;
                    }
                    else
                    {
                        roomTypeIndex = rowriginalRoomTypeValues.Add(singleRoom);
                    }
                }
            }
            else
            {
                roomTypeIndex = rowriginalRoomTypeValues.Add(singleRoom);
            }

            // A description that isn't in the attribute list yet is appended, so that
            // FindStringExact below can select it.
            if (string.IsNullOrWhiteSpace(selectedRoom.Description) == false && rowriginalAttrValues.Contains(selectedRoom.Description) == false)
            {
                rowriginalAttrValues.Add(selectedRoom.Description);
            }


            // This may show a modal warning before the fields are filled.
            this.CheckROLPropertyField(selectedRoom);

            if (this.ComboBox_Building != null)
            {
                this.ComboBox_Building.SelectedIndex = ComboBox_Building.FindStringExact(selectedRoom.BuildingName);
                this.ComboBox_Floor.SelectedIndex = ComboBox_Floor.FindStringExact(selectedRoom.FloorName);
                this.ComboBox_Entity.SelectedIndex = ComboBox_Entity.FindStringExact(selectedRoom.Name);
            }

            // Selecting the room type raises comboBox_RoomType_SelectedIndexChanged, which copies
            // the pair's ADF into txt_ReqADF. The explicit assignment below then rewrites that box
            // with three decimals.
            comboBox_RoomType.SelectedIndex = roomTypeIndex;
            // Selecting the property type can overwrite the DD height box through its handler.
            // txt_DDWrkPH is set afterwards, so the room's stored height is what remains.
            comboBox_PropertyType.SelectedIndex = comboBox_PropertyType.FindStringExact(selectedRoom.PropertyType);
            comboBox_RoomAttr.SelectedIndex = comboBox_RoomAttr.FindStringExact(selectedRoom.Description);
            this.checkBox_RoomAttr.Checked = string.IsNullOrWhiteSpace(selectedRoom.Description) == false;

            this.checkBox_CHOverride.Checked = selectedRoom.OverideSurfArea;
            this.checkBox_DualAspect.Checked = selectedRoom.GeoAspect;
            checkBox_RetainCntr.Checked = selectedRoom.RetainContours;
            this.checkBox_UseSplitCalc.Checked = selectedRoom.SplitWindowCalc;

            txt_ReqADF.Text = string.Format("{0:F3}", selectedRoom.RequiredADF);
            txt_GrdSpace.Text = string.Format("{0:F3}", selectedRoom.GridSpacing);
            txt_ROLWrkPH.Text = string.Format("{0:F4}", selectedRoom.WorkingPlaneHeights[CalculationType.ROL]);
            txt_DDWrkPH.Text = string.Format("{0:F4}", selectedRoom.WorkingPlaneHeights[CalculationType.DD]);

            txt_ViewWrkPH.Text = selectedRoom.WorkingPlaneHeights.ContainsKey(CalculationType.View) ? string.Format("{0:F2}", selectedRoom.WorkingPlaneHeights[CalculationType.View]) : "1.2";

            this.txt_FloorReflectance.Text = string.Format("{0:0.####}", selectedRoom.FloorReflectance);
            this.txt_CeilingReflectance.Text = string.Format("{0:0.####}", selectedRoom.CeilingReflectance);
            this.txt_WallReflectance.Text = string.Format("{0:0.####}", selectedRoom.WallReflectance);

            this.txt_AvgSurfR.Text = string.Format("{0:0.####}", selectedRoom.AvgSurfaceReflectance);

            this.txt_RoomWP.Text = string.Format("{0:F2}", selectedRoom.BelowWPFactor);
            
            txt_RoomArea.Text = string.Format("{0:F3}", selectedRoom.Face.Area);
            txt_RoomCH.Text = string.Format("{0:F3}", selectedRoom.CeilingHeight);
            
            // The surface area shown is the stored value when the override is set, and is
            // otherwise computed by CalculateTotalSurfArea.
            txt_RoomSurfArea.Text = string.Format("{0:F3}", selectedRoom.OverideSurfArea? selectedRoom.SurfaceArea : selectedRoom.CalculateTotalSurfArea());

            lbl_Fileversion.Text = string.Format("File Version:{0}", selectedRoom.FileVersion);

            // Counts the rooms that aren't area-weighted and whose stored average differs from
            // CalculateAvgSurfReflectance. Each mismatch is logged by UniqueId, and the label
            // turns red with a tooltip giving the count.
            InvalidReflectanceRooms = 0;
            foreach (var ro in rooms)
            {
                // The comparison is exact, so any difference in the stored digits counts as a
                // mismatch.
                if (ro.AreaWeightedAvgReflectance == false && ro.AvgSurfaceReflectance != ro.CalculateAvgSurfReflectance())
                {
                    InvalidReflectanceRooms++;
                    Helper.Logger.Log("The individual and the average surface reflectance values don't match for room {0}", ro.UniqueId);
                }
            }

            if (InvalidReflectanceRooms > 0)
            {
                string tip = "The individual and the average surface reflectance values don't match for " + InvalidReflectanceRooms +" rooms.\nPlease check log file for details and adjust by updating the individual reflectances";
                label17.ForeColor = Color.Red;
                this.toolTip1.SetToolTip(label17, tip);
            }
            else
            {
                label17.ForeColor = Color.Black;
                this.toolTip1.SetToolTip(label17, "");
            }

            // A single room needs no comparison, so the method returns here.
            if (rooms.Count == 1)
            {
                return;
            }

            // Strings are compared with IsNotSameAs. Numbers count as different at a difference of
            // at least Entity.Tolerance, or more than it for the heights. Differing flags uncheck
            // their box, except the area-weighting and below-WP flags, which mark their captions
            // instead.
            foreach (var r in rooms) // if there is only one room selected, then the following code is not required
            {
                if (r.BuildingName.IsNotSameAs(selectedRoom.BuildingName))
                    ComboBox_Building.Text = ComboClear;

                if (r.FloorName.IsNotSameAs(selectedRoom.FloorName))
                    ComboBox_Floor.Text = ComboClear;

                if (r.Name.IsNotSameAs(selectedRoom.Name))
                    ComboBox_Entity.Text = ComboClear;

                if (r.RoomType.IsNotSameAs(selectedRoom.RoomType))
                    comboBox_RoomType.Text = ComboClear;

                if (r.PropertyType.IsNotSameAs(selectedRoom.PropertyType))
                    comboBox_PropertyType.Text = ComboClear;

                if (r.Description.IsNotSameAs(selectedRoom.Description))
                    comboBox_RoomAttr.Text = ComboClear;

                if (Math.Abs(r.RequiredADF - selectedRoom.RequiredADF) >= Entity.Tolerance)
                    txt_ReqADF.Text = ComboClear;

                if (Math.Abs(r.GridSpacing - selectedRoom.GridSpacing) >= Entity.Tolerance)
                    txt_GrdSpace.Text = ComboClear;

                // These index the dictionary without a key check, so every selected room must have
                // ROL and DD heights; a missing View height is taken as 1.2.
                if (Math.Abs(r.WorkingPlaneHeights[CalculationType.ROL] - selectedRoom.WorkingPlaneHeights[CalculationType.ROL]) > Entity.Tolerance)
                    txt_ROLWrkPH.Text = ComboClear;

                if (Math.Abs(r.WorkingPlaneHeights[CalculationType.DD] - selectedRoom.WorkingPlaneHeights[CalculationType.DD]) > Entity.Tolerance)
                    txt_DDWrkPH.Text = ComboClear;

                if (Math.Abs((r.WorkingPlaneHeights.ContainsKey(CalculationType.View) ? r.WorkingPlaneHeights[CalculationType.View] : 1.2) - (selectedRoom.WorkingPlaneHeights.ContainsKey(CalculationType.View) ? selectedRoom.WorkingPlaneHeights[CalculationType.View] : 1.2)) > Entity.Tolerance)
                    txt_ViewWrkPH.Text = ComboClear;

                if (r.OverideSurfArea != selectedRoom.OverideSurfArea)
                {
                    this.checkBox_CHOverride.Checked = false;
                }

                if (r.GeoAspect != selectedRoom.GeoAspect)
                {
                    checkBox_DualAspect.Checked = false;
                }

                // The split-calc box is only unchecked when it is visible; a hidden box stays
                // forced on.
                if (r.SplitWindowCalc != selectedRoom.SplitWindowCalc && this.checkBox_UseSplitCalc.Visible)
                {
                    this.checkBox_UseSplitCalc.Checked = false;
                }

                if (Math.Abs(r.AvgSurfaceReflectance - selectedRoom.AvgSurfaceReflectance) >= Entity.Tolerance)
                {
                    this.txt_AvgSurfR.Text = ComboClear;
                }

                if (Math.Abs(r.BelowWPFactor - selectedRoom.BelowWPFactor) >= Entity.Tolerance)
                {
                    txt_RoomWP.Text = ComboClear;
                }

                if (Math.Abs(r.FloorReflectance - selectedRoom.FloorReflectance) >= Entity.Tolerance)
                {
                    txt_FloorReflectance.Text = ComboClear;
                }

                if (Math.Abs(r.WallReflectance - selectedRoom.WallReflectance) >= Entity.Tolerance)
                {
                    txt_WallReflectance.Text = ComboClear;
                }

                if (Math.Abs(r.CeilingReflectance - selectedRoom.CeilingReflectance) >= Entity.Tolerance)
                {
                    txt_CeilingReflectance.Text = ComboClear;
                }

                if (Math.Abs(r.Face.Area - selectedRoom.Face.Area) >= Entity.Tolerance)
                {
                    txt_RoomArea.Text = ComboClear;
                }

                if (Math.Abs(r.CeilingHeight - selectedRoom.CeilingHeight) >= Entity.Tolerance)
                {
                    txt_RoomCH.Text = ComboClear;
                }

                // This compares the stored SurfaceArea, although for rooms without the override
                // the box shows the CalculateTotalSurfArea result.
                if (Math.Abs(r.SurfaceArea - selectedRoom.SurfaceArea) >= Entity.Tolerance)
                {
                    txt_RoomSurfArea.Text = ComboClear;
                }

                // A mixed RetainContours shows as unchecked, and SetProperties writes that
                // unchecked state to the room it is applied to.
                if (r.RetainContours != selectedRoom.RetainContours)
                {
                    checkBox_RetainCntr.Checked = false;
                }

                if (r.AreaWeightedAvgReflectance != selectedRoom.AreaWeightedAvgReflectance)
                {
                    this.checkBox_CalculateUsingArea.Text = "Calculate Using Area " + ComboClear;
                }

                if (r.BelowWPFactor != selectedRoom.BelowWPFactor)
                {
                    this.checkBox_UseFloorReflectance.Text = "Use Floor Reflectance " + ComboClear;
                }

                // When the file versions differ, ComboClear replaces the version number in the
                // label.
                if (r.FileVersion != selectedRoom.FileVersion)
                {
                    lbl_Fileversion.Text = "File Version:"+ ComboClear;
                }
            }
        }

        /// <summary>
        /// Attach and detach are enabled only when exactly one room is selected. That room's own
        /// Windows list is bound through a BindingSource, so a detach removes windows from the room
        /// itself.
        /// </summary>
        public void PopulateAndHighlight(List<Room> rooms, List<Window> wins)
        {
            this.button_AttachWin.Enabled = this.button_DetachWin.Enabled = false;

            if (rooms.HasElement())
            {
                PopulateRoomDetails(rooms);
                this.ClearRoomWindowsListBox();

                if (rooms.Count == 1)
                {
                    int winCount = 0;
                    if (rooms[0].Windows.HasElement())
                    {
                        var roomWithWindows = rooms[0];
                        winCount = roomWithWindows.Windows.Count;
                        UIHelper.AddBindingSourceToListControl(this.listBox_Windows, new BindingSource(roomWithWindows.Windows, null), "UniqueId", "");
                    }

                    this.lbl_RoomWinsCount.Text = string.Format("{0}", winCount);
                    this.button_AttachWin.Enabled = this.button_DetachWin.Enabled = true;
                }

                // Rooms and windows are highlighted together in a single HighLight call.
                List<ComputableEntity> els = new List<ComputableEntity>();
                els.AddRange(rooms);
                els.AddRange(wins);
                this.uiBase.EntityBll.HighLight(els);
            }
            else
            {
                // An empty room list only clears the window list; the other fields keep their
                // previous values.
                this.ClearRoomWindowsListBox();
            }
        }

        /// <summary>
        /// Virtual, so a derived control can replace the check. It shows a modal warning when the
        /// property type is null or has no entry in ROLPassValues.
        /// </summary>
        protected virtual void CheckROLPropertyField(Room r)
        {
            if (r.PropertyType == null || ProjectDetails.Instance.ROLPassValues.ContainsKey(r.PropertyType) == false)
            {
                string msg = string.Format("There is no ROL pass value for the room property type {0}.\nAdd the values to PropertyType.txt, Default value of 0.5 will be used otherwise", r.PropertyType);
                MessageBox.Show(this, msg, "Missing ROL Pass Value", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Resets the inputs to fixed values that don't all match the designer defaults: the
        /// below-WP factor becomes "0.0" instead of "0.15". Any exception is shown in a message box
        /// rather than passed on.
        /// </summary>
        public void ClearFields()
        {
            try
            {                
                txt_GrdSpace.Text = "0.300";
                txt_ROLWrkPH.Text = "0.8382";
                this.checkBox_CHOverride.Checked = false;
                txt_RoomWP.Text = "0.0";
                this.checkBox_UseSplitCalc.Checked = true;
                txt_RoomSurfArea.Enabled = false;

                txt_RoomArea.Text = "0.30";
                txt_RoomCH.Text = "2.50";
                txt_RoomSurfArea.Text = "0.30";

                // The room type text is cleared only when the combo is unbound; a bound room type
                // combo keeps its selection.
                if (comboBox_RoomType.DataSource == null)
                {
                    comboBox_RoomType.Text = string.Empty;
                }

                if (comboBox_PropertyType.DataSource != null)
                {
                    // A bound property type combo goes back to its first item.
                    comboBox_PropertyType.SelectedIndex = 0;
                }
                else
                {
                    comboBox_PropertyType.Text = string.Empty;
                }

                if (comboBox_RoomAttr.DataSource != null && comboBox_RoomAttr.SelectedIndex == -1)
                {
                    comboBox_RoomAttr.SelectedIndex = 0;  //0 is  ClearItem, ""
                }

                this.ClearRoomWindowsListBox();
            }
            catch (Exception e)
            {
                MessageBox.Show(this, e.Message);
            }
        }

        /// <summary>
        /// Clears the count label and detaches the data source. The room's Windows list that was
        /// bound is left as it is.
        /// </summary>
        public void ClearRoomWindowsListBox()
        {
            this.lbl_RoomWinsCount.Text = "";
            this.listBox_Windows.DataSource = null;
            this.listBox_Windows.Refresh();
        }

        /// <summary>
        /// This handler also serves the wall and ceiling TextChanged events, and floor TextChanged
        /// forwards to it. It resets the caption, recomputes txt_AvgSurfR, refreshes the below-WP
        /// factor and saves the checkbox state to the settings.
        /// </summary>
        private void checkBox_CalculateUsingArea_CheckedChanged(object sender, EventArgs e)
        {
            this.checkBox_CalculateUsingArea.Text = "Calculate Using Area";
            if (checkBox_CalculateUsingArea.Checked)
            {
                // Area weighting needs the room's face geometry. With no SelectedEntity, as when
                // several rooms are selected, the average shows ComboClear; a SelectedEntity that
                // isn't a Room leaves the box unchanged.
                if (SelectedEntity != null)
                {
                    var r = SelectedEntity as Room;
                    if(r != null)
                        CalculateAverageSurfaceReflectanceUsingArea(r);
                }
                else
                {
                    txt_AvgSurfR.Text = ComboClear;
                }
            }
            else
            {
                CalculateAverageSurfaceReflectanceUsingMean();
            }

            // This runs after the average is computed, so the below-WP factor picks up the current
            // floor reflectance text.
            checkBox_UseFloorReflectance_CheckedChanged(sender, null);

            // The settings are written only when the checkbox differs from the stored preference,
            // so reflectance edits don't rewrite them on every keystroke.
            if(Settings.Instance.ConfigSection.Register.CalculateAvgReflectanceUsingArea != checkBox_CalculateUsingArea.Checked)
            {
                Settings.Instance.ConfigSection.Register.CalculateAvgReflectanceUsingArea = checkBox_CalculateUsingArea.Checked;
                Settings.Update();
            }
            
        }

        /// <summary>
        /// When checked, the below-WP factor mirrors the floor reflectance text and is locked. When
        /// unchecked, it resets to a new Room's DefaultBelowWPFactor and becomes editable, so any
        /// value typed earlier is lost.
        /// </summary>
        private void checkBox_UseFloorReflectance_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox_UseFloorReflectance.Checked)
            {
                txt_RoomWP.Text = this.txt_FloorReflectance.Text;
                txt_RoomWP.Enabled = false;
            }
            else
            {
                txt_RoomWP.Text = new Room().DefaultBelowWPFactor.ToString();
                txt_RoomWP.Enabled = true;
            }
        }

        /// <summary>
        /// The button is disabled while the user picks windows so the command can't start twice.
        /// The finally block turns it back on after success or error; the early return happens
        /// before it is disabled.
        /// </summary>
        private void button_AttachWin_Click(object sender, EventArgs e)
        {
            try
            {
                if (SelectedEntity == null)
                {
                    return;
                }

                this.button_AttachWin.Enabled = false;

                // Focus moves to the main window before the selection prompt is issued.
                Helper.SetFocus(this.uiBase.EntityBll.MainWindowHandlePtr);
                var wins = this.uiBase.WindowBll.GetFromCommand("\nSelect windows");

                var rm = SelectedEntity as Room;
                if (rm != null && wins.HasElement())
                {
                    if (rm.Windows.HasElement())
                    {
                        //Remove the existing windows from the selection because they will be added again from the next statement.
                        //This is preventing duplicates
                        wins.RemoveAll(w => rm.Windows.Exists(w1 => w1.UniqueId.Equals(w.UniqueId, StringComparison.OrdinalIgnoreCase)));
                    }
                    else
                    {
                        // A room with no windows gets a new list so that AddRange below has a
                        // target.
                        rm.Windows = new List<Window>();
                    }

                    rm.Windows.AddRange(wins);

                    // The list box is rebound to rm.Windows so the added windows appear.
                    UIHelper.AddBindingSourceToListControl(this.listBox_Windows, new BindingSource(rm.Windows, null), "UniqueId", "");
                }



            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Attach Window", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                this.button_AttachWin.Enabled = true;
            }
        }

        private void button_DetachWin_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.SelectedEntity == null)
                {
                    return;
                }

                var bs = (BindingSource)(this.listBox_Windows.DataSource);
                if (bs != null && bs.Count > 0)
                {
                    var selectedIndices = new List<int>();
                    foreach (int j in this.listBox_Windows.SelectedIndices)
                    {
                        selectedIndices.Add(j);
                    }
                    // Indices are removed from highest to lowest so that each removal leaves the
                    // lower indices valid. For example, selecting rows 1 and 3 removes row 3 first
                    // and then row 1; in ascending order, the second removal would hit the item
                    // that had shifted into row 3.
                    selectedIndices.Sort();
                    selectedIndices.Reverse();

                    foreach (int j in selectedIndices)
                    {
                        // An index beyond the current list length, or an item that isn't a Window,
                        // is skipped.
                        if (bs.List.Count > j && bs.List[j] is Window)
                        {
                            WindowsDetachedFromRoom.Add(bs.List[j] as Window);
                            bs.RemoveAt(j);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Detach Window", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Plain mean of the three reflectances. An unparseable box uses 0.3, 0.7 or 0.5 as its
        /// fallback. Example: (0.3 + 0.7 + 0.5) / 3 = 0.5.
        /// </summary>
        private void CalculateAverageSurfaceReflectanceUsingMean()
        {
            try
            {
                double floorReflectance = UIHelper.Parse(txt_FloorReflectance.Text, 0.3);
                double ceilReflectance = UIHelper.Parse(txt_CeilingReflectance.Text, 0.7);
                double wallReflectance = UIHelper.Parse(txt_WallReflectance.Text, 0.5);

                double avgReflectance = (floorReflectance + ceilReflectance + wallReflectance) / 3; //Using mean

                txt_AvgSurfR.Text = string.Format("{0:0.####}", avgReflectance);
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex, "Error on CalculateAverageSurfaceReflectanceUsingMean");
            }
        }

        /// <summary>
        /// Floor and ceiling are weighted by floor area, and walls by perimeter times ceiling
        /// height. The height is read from txt_RoomCH, with 2.5 as the fallback. Example: area 20,
        /// perimeter 18, height 2.5 and reflectances 0.3, 0.7 and 0.6 give (6 + 14 + 27) / (45 +
        /// 40) = 47/85 ≈ 0.5529.
        /// </summary>
        private void CalculateAverageSurfaceReflectanceUsingArea(Room room)
        {
            try
            {
                double floorReflectance = UIHelper.Parse(txt_FloorReflectance.Text, 0.3);
                double ceilReflectance = UIHelper.Parse(txt_CeilingReflectance.Text, 0.7);
                double wallReflectance = UIHelper.Parse(txt_WallReflectance.Text, 0.5);

                double ceilHt = UIHelper.Parse(txt_RoomCH.Text, 2.5);
                // A face with zero area and zero perimeter divides zero by zero, which gives NaN
                // in double arithmetic rather than an exception.
                double weightedRefl = (floorReflectance * room.Face.Area + ceilReflectance * room.Face.Area + wallReflectance * room.Face.Primeter * ceilHt) / (room.Face.Primeter * ceilHt + room.Face.Area * 2);

                txt_AvgSurfR.Text = string.Format("{0:0.####}", weightedRefl);
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex, "Error on CalculateAverageSurfaceReflectanceUsingArea");
            }
        }

        /// <summary>
        /// Highlights each selected window in its own HighLight call. Changes made while the list
        /// box lacks focus, such as a rebinding from code, are ignored, and any exception is
        /// swallowed.
        /// </summary>
        private void listBox_Windows_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.listBox_Windows.Focused == false)
                {
                    return;
                }

                if (this.listBox_Windows.SelectedItems.Count == 0)
                {
                    return;
                }

                var bs = (BindingSource)(this.listBox_Windows.DataSource);
                if (bs != null && bs.Count > 0)
                {
                    foreach (int j in this.listBox_Windows.SelectedIndices)
                    {
                        this.uiBase.EntityBll.HighLight(bs.List[j] as Window);
                    }
                }

            }
            catch (Exception)
            {
            }
        }

        private void comboBox_PropertyType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The property type is compared trimmed and in lower case. Types other than the two
            // handled leave the DD height as it is.
            switch (comboBox_PropertyType.Text.Trim().ToLower())
            {
                case "residential":
                {
                        txt_DDWrkPH.Text = "0.850";
                    }
                    break;
                case "commercial":
                    {
                        // For report providers whose name starts with this prefix, commercial
                        // rooms keep 0.850; for all others they get 0.700.
                        if (ReportSettings.Instance.CurrentReportProvider.StartsWith("Qualavik"))
                        {
                            txt_DDWrkPH.Text = "0.850";
                        }
                        else
                        {
                            txt_DDWrkPH.Text = "0.700";
                        }
                    }
                    break;
            }
        }

        private void comboBox_RoomType_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // The cast to KeyValuePair throws when no item is selected; that exception is
                // swallowed and txt_ReqADF keeps its text.
                var itm = (KeyValuePair<string, double>)this.comboBox_RoomType.SelectedItem;
                // Uses the default double formatting, so an ADF of 1.5 shows as "1.5", unlike the
                // fixed decimals used by the populate methods.
                txt_ReqADF.Text = itm.Value.ToString();
            }
            catch(Exception )
            {
            }
        }

        private void checkBox_Desc_CheckedChanged(object sender, EventArgs e)
        {
            this.comboBox_RoomAttr.Enabled = this.checkBox_RoomAttr.Checked;
        }
        
        private void checkBox_CHOverride_CheckedChanged(object sender, EventArgs e)
        {
            // The surface area box is editable only while the override is checked.
            this.txt_RoomSurfArea.Enabled = this.checkBox_CHOverride.Checked ? true : false;
        }

        private void checkBox_OverrideRWLink_CheckedChanged(object sender, EventArgs e)
        {
            // The checkbox changes the attach and detach buttons only when it is itself allowed to
            // show; SetMode also calls this to apply the current state.
            if (this.IsControlVisible(this.checkBox_OverrideRWLink.Name))
            {
                this.button_DetachWin.Visible = this.button_AttachWin.Visible = this.checkBox_OverrideRWLink.Checked;
            }
        }

        private void txt_FloorReflectance_TextChanged(object sender, EventArgs e)
        {
            // Floor reflectance edits go through the shared handler, which also copies the new
            // text into the below-WP factor when that is linked to the floor.
            this.checkBox_CalculateUsingArea_CheckedChanged(null, null);
        }
    }
}
