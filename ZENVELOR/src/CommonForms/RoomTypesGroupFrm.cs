/*
 * Builds a named group of rooms by filtering them on four text fields. On load it reads all rooms
 * once and, for each of the four labels in the combo box, stores a case-insensitive map from each
 * distinct value to a checked flag; room type values start unchecked and the others start checked.
 * Choosing a label refills the checked list from its map, and each check change writes back into
 * that map and rebuilds the tree summary. Creating the group keeps rooms whose four values all
 * pass, can drop rooms whose windows all face north, and replaces any group of the same name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using BridaNex;
using ZENVELOR.UIBase;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;

namespace ZENVELOR.CommonForms
{
    public partial class RoomTypesGroupFrm : Form
    {
        #region  ****Fields and Properties ***

        /// <summary>
        /// Outer key is a combo box label, inner map is field value to checked flag; filled on
        /// load, changed by item checks, read when the group is created.
        /// </summary>
        private Dictionary<string, Dictionary<string, bool>> typesToFilterByField = new Dictionary<string, Dictionary<string, bool>>();

        private ZENVELORBase uiBase;
        private List<Room> allRooms;
        /// <summary>
        /// Set while the checked list is refilled so that adding items with their stored state does
        /// not write back into the maps or rebuild the tree.
        /// </summary>
        private bool isLoadingValues;


        #endregion

        #region ***Constructors***

        public RoomTypesGroupFrm(ZENVELORBase uiBase)
        {
            InitializeComponent();
            this.uiBase = uiBase;

        }
        public RoomTypesGroupFrm()
        {
            InitializeComponent();
        }

        #endregion

        private void RoomTypesGroup_Load(object sender, EventArgs e)
        {
            comboBox_FieldTypes.Items.Add("Room Type");
            comboBox_FieldTypes.Items.Add("Property Type");
            comboBox_FieldTypes.Items.Add("Building Name");
            comboBox_FieldTypes.Items.Add("Attribute");

            allRooms = uiBase.RoomBll.GetAll();

            // With no rooms the maps are never added, so selecting a label shows an empty list and
            // Create reports that there are no rooms.
            if (allRooms.HasElement())
            {
                foreach (string type in comboBox_FieldTypes.Items)
                {
                    typesToFilterByField.Add(type, AddFieldTypeValuesByChecked(type));
                }
            }
            // Setting the index raises SelectedIndexChanged, which fills the checked list with the
            // room type values.
            comboBox_FieldTypes.SelectedIndex = 0;

        }

        /// <summary>
        /// Blank or whitespace values collapse to "Undefined", and the case-insensitive map merges
        /// "Office" and "office" into one key. Room types start unchecked, so a fresh form matches
        /// no room until at least one type is checked.
        /// </summary>
        private Dictionary<string, bool> AddFieldTypeValuesByChecked(string fieldType)
        {
            var isChecked = true;
            var fieldValues = new List<string>();
            var roomTypes = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
            if (fieldType == "Room Type")
            {
                isChecked = false;
                fieldValues = allRooms.Select(r => r.RoomType).Distinct().ToList();
            }
            else if (fieldType == "Property Type")
            {
                fieldValues = allRooms.Select(r => r.PropertyType).Distinct().ToList();
            }
            else if (fieldType == "Building Name")
            {
                fieldValues = allRooms.Select(r => r.BuildingName).Distinct().ToList();
            }
            else if (fieldType == "Attribute")
            {
                fieldValues = allRooms.Select(r => r.Description).Distinct().ToList();
            }

            if (fieldValues != null)
            {
                foreach (string value in fieldValues)
                {
                    var roomType = string.IsNullOrWhiteSpace(value) ? "Undefined" : value;
                    roomTypes[roomType] = isChecked;
                }
            }

            return roomTypes;
        }

        private void button_Create_Click(object sender, EventArgs e)
        {
            CreateRoomTypeGroups();
        }

        private void CreateRoomTypeGroups()
        {
            if (allRooms.HasNoElement())
            {
                MessageBox.Show("No rooms to create group.");
                return;
            }

            List<ID> roomIds = new List<ID>();

            if (checkBox_SouthFacingOnly.Checked)
            {
                // Windows are requested for all rooms before the loop below reads room.Windows.
                uiBase.RoomBll.GetWindows(allRooms, null);
            }

            foreach (Room room in allRooms)
            {
                if (checkBox_SouthFacingOnly.Checked)
                {
                    if (room.Windows != null)
                    {
                        // Example: windows [north, south] clear the flag at the second window and
                        // the room is kept; [north, null] or an empty list leave it set and the
                        // room is skipped. A room whose Windows is null is kept.
                        var isNorthfacing = true;

                        foreach (var window in room.Windows)
                        {
                            if (window == null)
                                continue;
                            isNorthfacing &= window.IsNorthFacing;
                            if (!isNorthfacing)
                                break;
                        }

                        if (isNorthfacing)
                            continue;

                    }
                }

                // A room must pass all four fields; each value is normalized to "Undefined" inside
                // IsFieldValueChecked when blank.
                if (IsFieldValueChecked("Room Type", room.RoomType) &&
                    IsFieldValueChecked("Property Type", room.PropertyType) &&
                    IsFieldValueChecked("Building Name", room.BuildingName)
                    && IsFieldValueChecked("Attribute", room.Description))
                {
                    roomIds.Add(room.Face.Id);
                }
            }

            if (roomIds.Count > 0)
            {
                // Examples: "rg_lobby" and "lobby" both become "RG_LOBBY"; blank or bare "RG_" is
                // rejected. The name is only checked once at least one room has matched.
                var groupName = txt_GroupName.Text.Trim().ToUpper();
                var prefix = "RG_";
                if (string.IsNullOrWhiteSpace(groupName) || groupName == prefix)
                {
                    MessageBox.Show("Group name is not valid.");
                    return;
                }
                if (!groupName.StartsWith(prefix))
                {
                    groupName = prefix + groupName;
                }

                // Deleting first makes Create replace an existing group of the same name rather
                // than add to it.
                uiBase.GroupBll.Delete(groupName);
                uiBase.GroupBll.Add(groupName, roomIds, false);
                MessageBox.Show($"{groupName} group has been created with {roomIds.Count} rooms");
            }
            else
            {
                MessageBox.Show("No room has any of the selected room types.");
            }
        }

        private void button_ClearAll_Click(object sender, EventArgs e)
        {
            foreach (int i in checkedListBox_AllOptions.CheckedIndices)
            {
                // Each uncheck raises ItemCheck, which records false in the current label's map
                // and rebuilds the tree.
                checkedListBox_AllOptions.SetItemChecked(i, false);
            }

            checkedListBox_AllOptions.ClearSelected();
            checkedListBox_AllOptions.SelectedIndex = -1;
            checkedListBox_AllOptions.Refresh();
        }

        private void checkedListBox_AllOptions_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck fires before the item's state changes, so the new state is taken from
            // e.NewValue, not from the list.
            if (isLoadingValues || e.Index < 0 || e.Index >= checkedListBox_AllOptions.Items.Count)
            {
                return;
            }
            // The combo box text is the outer key and the item text the inner key, matching the
            // strings stored on load.
            SetFieldValueCheckedStatus(comboBox_FieldTypes.Text, checkedListBox_AllOptions.Items[e.Index].ToString(),
                e.NewValue == CheckState.Checked);
            SetFilteredTreeView();
        }

        private void SetFilteredTreeView()
        {
            treeView_FilteredList.Nodes.Clear();
            foreach (var filter in typesToFilterByField)
            {
                var values = filter.Value;
                var node = treeView_FilteredList.Nodes.Add(filter.Key, filter.Key);
                // A field with every value checked shows one "ALL" node, as does a field with an
                // empty map; otherwise only checked values are listed, so a field with none
                // checked shows just its heading.
                if (values.Values.All(v => v))
                {
                    node.Nodes.Add("ALL");
                }
                else
                {
                    foreach (var kvp in values)
                    {
                        if(kvp.Value)
                            node.Nodes.Add(kvp.Key);
                    }
                }

            }
            treeView_FilteredList.ExpandAll();
        }

        private void comboBox_FieldTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboBox_FieldTypes.SelectedIndex == -1)
            {
                return;
            }
            // A label with no map, as when no rooms were loaded, leaves the list unchanged.
            if (typesToFilterByField.ContainsKey(comboBox_FieldTypes.Text))
            {
                isLoadingValues = true;
                checkedListBox_AllOptions.Items.Clear();
                foreach (KeyValuePair<string, bool> kvp in typesToFilterByField[comboBox_FieldTypes.Text])
                {
                    checkedListBox_AllOptions.Items.Add(kvp.Key, kvp.Value);
                }
                isLoadingValues = false;
            }
        }

        private void SetFieldValueCheckedStatus(string fieldType, string fieldValue, bool isChecked)
        {
            if (typesToFilterByField.ContainsKey(fieldType))
            {
                var roomTypes = typesToFilterByField[fieldType];
                if (roomTypes.ContainsKey(fieldValue))
                {
                    roomTypes[fieldValue] = isChecked;
                }
            }
        }
        /// <summary>
        /// A value absent from the map passes only if every value of that field is checked; an
        /// unknown label fails. Example: Building Name {A: true, B: false} rejects a room in
        /// building "C", while {A: true, B: true} accepts it.
        /// </summary>
        private bool IsFieldValueChecked(string fieldType, string fieldValue)
        {
            if (typesToFilterByField.ContainsKey(fieldType))
            {
                var roomTypes = typesToFilterByField[fieldType];
                var roomType = string.IsNullOrWhiteSpace(fieldValue) ? "Undefined" : fieldValue;
                if (roomTypes.ContainsKey(roomType))
                {
                    return roomTypes[roomType];
                }
                if (roomTypes.All(kvp => kvp.Value))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
