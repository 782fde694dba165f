/*
 * A Windows Forms dialog that lists the stored groups with their item counts and lets the user
 * create, rename, delete, highlight and purge groups, and add or remove group members. Create,
 * update, delete, add, remove and purge are each handed to RevitContextHandler.Raise instead of
 * running in the click handler; each then rebuilds the grid through LoadAllGroupNames and
 * reselects the group through SelectGroupName. A name's prefix (RG_, WG_, AG_, FG_) picks which
 * model selection command GetGroupItems runs, and other names use a generic entity pick filtered
 * by the category filter control. The type combo box, the name text box and the grid selection
 * keep each other in step through their change handlers, so setting any one of them in code can
 * fire the others.
 */
using Autodesk.Revit.DB;
using BridaNex;
using SelreVel.Events;
using static SelreVel.UIBase.RevitUI;
using ZENVELOR;
using ZENVELOR.UIBase;
using ZENVELOR.WPFControls.View;
using static ZENVELORHelper.UIHelper;
using DrasaVan.BusinessLayer;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using FormType = BridaNex.Helper.FormType;

namespace SelreVel.Controls
{
    internal class RevitGroupFrm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Used only by UpdateGroup to resolve member ElementIds to elements, so it must be the
        /// document whose element ids the groups hold.
        /// </summary>
        Document document;
        /// <summary>
        /// Supplies GroupBll for the group store and EntityBll for highlighting, category lists and
        /// model picks; every action goes through it.
        /// </summary>
        ZENVELORBase uiBase;

        /// <summary>
        /// Names hidden from the grid only, matched case-insensitively; the groups stay in the
        /// store and are still seen by GroupBll calls.
        /// </summary>
        private List<string> groupNamesToIgnore = new List<string> { "WindowNormals", "LastRegisteredEntityCounter" };

        /// <summary>
        /// InitializeComponent runs first so the controls exist, but the Load handler is what first
        /// reads uiBase, so both fields are set before it is needed.
        /// </summary>
        public RevitGroupFrm(ZENVELORBase _uiBase, Document _document)
        {
            InitializeComponent();
            this.uiBase = _uiBase;
            this.document = _document;
        }

        private void RevitGroupFrm_Load(object sender, EventArgs e)
        {
            // The grid is filled before the combo index is set, because setting the index fires
            // groupNameComboBox_SelectedIndexChanged, which clears and may search the grid rows.
            LoadAllGroupNames();

            // The filter's category list comes from EntityBll; its exclusions are later read by
            // GetGroupItems and UpdateGroup.
            revitConversionFilter1.LoadCategories(uiBase.EntityBll);

            // Index 0 is "Select Group Type"; lowercased it contains "select", so the change
            // handler only enables Create and clears the grid selection, leaving the name box
            // alone.
            groupNameComboBox.SelectedIndex = 0;

            FormHelper.LoadDialogueLocation(this, FormType.GroupForm);
        }

        private void button_DeleteGroup_Click(object sender, EventArgs e)
        {
            RevitContextHandler.Raise(new RevitEventWrapper<object>.NoParamOperationDelegate(DeleteGroup), true);
        }

        private void DeleteGroup()
        {
            try
            {
                // GetSelectedGroupName returns null with no row selected, so the delete is
                // silently skipped in that case.
                string selectedGroupName = GetSelectedGroupName();
                if (!string.IsNullOrWhiteSpace(selectedGroupName))
                {
                    uiBase.GroupBll.Delete(selectedGroupName);

                    // The grid has MultiSelect off, so SelectedRows[0] is the one row whose name
                    // was just deleted; removing that row avoids a full reload.
                    int selectedRowIndex = dataGridView_RevitGroups.SelectedRows[0].Index;
                    dataGridView_RevitGroups.Rows.RemoveAt(selectedRowIndex);
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex, "Failed to delete group");
                MessageBox.Show(this, "Failed to delete group");
            }
        }

        private void button_CreateGroup_Click(object sender, EventArgs e)
        {
            RevitContextHandler.Raise(new RevitEventWrapper<object>.NoParamOperationDelegate(CreateGroup), true);
        }

        private void CreateGroup()
        {
            try
            {
                // Checks run in this order so the user is never asked to pick model items for an
                // empty or duplicate name.
                string groupName = textBox_GroupName.Text;
                if (string.IsNullOrWhiteSpace(groupName))
                {
                    MessageBox.Show(this, "Please enter a valid group name on the text box");
                    this.ActiveControl = textBox_GroupName;
                    return;
                }

                if (uiBase.GroupBll.Exist(groupName))
                {
                    MessageBox.Show(this, groupName + " group already exists");
                    return;
                }

                // GetGroupItems may start an interactive pick in the model; an empty result still
                // reaches Add, so a group with no members can be created.
                List<ID> groupItems = GetGroupItems(groupName);
                uiBase.GroupBll.Add(groupName, groupItems, false);

                // The reload clears the name box, so the name is kept in a local for
                // SelectGroupName.
                LoadAllGroupNames();
                SelectGroupName(groupName);
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex, "Failed to create group");
                MessageBox.Show(this, "Failed to create group");
            }
        }

        private void button_UpdateGroup_Click(object sender, EventArgs e)
        {
            RevitContextHandler.Raise(new RevitEventWrapper<object>.NoParamOperationDelegate(UpdateGroup), true);
        }

        private void UpdateGroup()
        {
            try
            {
                if (dataGridView_RevitGroups.SelectedRows == null || dataGridView_RevitGroups.SelectedRows.Count == 0)
                {
                    MessageBox.Show(this, "Please select one group from the list");
                    return;
                }

                string newName = textBox_GroupName.Text;
                // The grid row holds the current stored name; the text box holds the wanted one.
                string oldName = Convert.ToString(dataGridView_RevitGroups.SelectedRows[0].Cells[0].Value);

                if (string.IsNullOrWhiteSpace(newName))
                {
                    MessageBox.Show(this, "Please enter a valid group name on the text box");
                    this.ActiveControl = textBox_GroupName;
                    return;
                }

                // A change of case only, such as "Existing" to "EXISTING", skips both the Exist
                // check, which would find the group itself, and Rename.
                if (!newName.Equals(oldName, StringComparison.OrdinalIgnoreCase))
                {
                    if (uiBase.GroupBll.Exist(newName))
                    {
                        MessageBox.Show(this, newName + " group already exists");
                        return;
                    }

                    uiBase.GroupBll.Rename(oldName, newName);
                }

                // The prefix test uses oldName while the lookup below uses newName, since after
                // the rename only newName exists in the store.
                if (oldName.StartsWith(Helper.GROUPS.RoomGroup.ToString(), StringComparison.OrdinalIgnoreCase) ||
                    oldName.StartsWith(Helper.GROUPS.EXISTING.ToString(), StringComparison.OrdinalIgnoreCase) ||
                    oldName.StartsWith(Helper.GROUPS.PROPOSED.ToString(), StringComparison.OrdinalIgnoreCase) ||
                    oldName.StartsWith(Helper.GROUPS.SURROUNDING.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    ID[] entities = uiBase.GroupBll.GetEntities(newName);
                    if (entities.HasElement())
                    {
                        // A member is kept only when its SessionId is an ElementId that resolves
                        // to a live element that is not a Revit Group and whose category name is
                        // not excluded; all other members become entitiesToRemove.
                        List<ID> entitiesToKeep = new List<ID>();
                        HashSet<string> categoriesToExclude = revitConversionFilter1.GetCategoriesToExclude();
                        foreach (ID id in entities)
                        {
                            if (id.SessionId is ElementId elementId)
                            {
                                Element element = document.GetElement(elementId);
                                // An element with no category gives a null name, and a
                                // HashSet<string> without a null entry returns false for it, so
                                // such elements are kept.
                                if (element != null && !(element is Autodesk.Revit.DB.Group) && !categoriesToExclude.Contains(element.Category?.Name))
                                {
                                    entitiesToKeep.Add(id);
                                }
                            }
                        }

                        // When no member passes the filter, no Update is made and the group keeps
                        // every member.
                        if (entitiesToKeep.HasElement())
                        {
                            // Example: members [A, B, C] where B resolves to a Revit Group gives
                            // keep [A, C] and entitiesToRemove [B], which is passed to Update with
                            // false, the same form of call RemoveItems uses.
                            ID[] entitiesToRemove = entities.Except(entitiesToKeep).ToArray();
                            if (entitiesToRemove != null && entitiesToRemove.Length > 0)
                            {
                                uiBase.GroupBll.Update(newName, entitiesToRemove.ToList(), false);
                            }
                        }
                    }
                }

                LoadAllGroupNames();

                MessageBox.Show(this, newName + " Group Updated.");

                SelectGroupName(newName);
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex, "Failed to update group");
                MessageBox.Show(this, "Failed to update group");
            }
        }

        private void LoadAllGroupNames()
        {
            // Clears any highlight left from a previous Highlight click before the rows it refers
            // to are rebuilt.
            uiBase.EntityBll.UnHighLight();

            dataGridView_RevitGroups.Rows.Clear();

            List<DrasaVan.DataAccessLayer.Framework.Group> allGroups = uiBase.GroupBll.GetAll();
            // With no groups this returns before the name box is cleared, so its text stays as it
            // was.
            if (allGroups.HasNoElement()) return;

            foreach (DrasaVan.DataAccessLayer.Framework.Group group in allGroups)
            {
                if (groupNamesToIgnore.Contains(group.Name, StringComparer.OrdinalIgnoreCase)) continue;

                // Each count is a separate GroupBll call per listed group; the row's cell order
                // matches the GroupName and ItemCount columns.
                int itemCount = uiBase.GroupBll.GetEntitiesCount(group.Name);
                dataGridView_RevitGroups.Rows.Add(group.Name, itemCount);
            }
            // Setting the text fires textBox_GroupName_TextChanged, which puts "RG_" or "WG_" back
            // when the combo is on a room or window type.
            textBox_GroupName.Text = string.Empty;
        }

        private string GetSelectedGroupName()
        {
            // Returns null with no selection; AddItems and RemoveItems pass that straight into
            // GetGroupItems, where StartsWith on null throws and their catch blocks show the
            // failure message.
            if (dataGridView_RevitGroups.SelectedRows == null || dataGridView_RevitGroups.SelectedRows.Count == 0)
            {
                return null;
            }

            return Convert.ToString(dataGridView_RevitGroups.SelectedRows[0].Cells[0].Value);
        }

        /// <summary>
        /// Matching lowercases both sides, so "RG_Lobby" selects a row shown as "rg_lobby";
        /// selecting a row fires the grid's SelectionChanged handler, which copies the name into
        /// the text box.
        /// </summary>
        private void SelectGroupName(string groupName)
        {
            if (dataGridView_RevitGroups.Rows == null || dataGridView_RevitGroups.Rows.Count == 0) return;

            dataGridView_RevitGroups.ClearSelection();
            groupName = groupName.ToLower();
            foreach (DataGridViewRow row in dataGridView_RevitGroups.Rows)
            {
                if (row.Cells[0].Value != null && row.Cells[0].Value.ToString().ToLower() == groupName.ToLower())
                {
                    row.Selected = true;
                }
            }
        }

        /// <summary>
        /// The prefix check ignores case, so "wg_North" takes the window branch; names with none of
        /// the four prefixes use the generic entity pick, and an empty pick gives an empty list.
        /// </summary>
        private List<ID> GetGroupItems(string groupName, bool addItems = true)
        {
            List<ID> groupIds = new List<ID>();
            // Each typed branch adds the Id of every object the pick returns and does no further
            // filtering.
            if (groupName.StartsWith("RG_", StringComparison.OrdinalIgnoreCase))
            {
                List<Room> rooms = new RoomBll(true).GetFromCommand("\nSelect rooms", false, false);
                if (rooms.HasElement())
                {
                    rooms.ForEach(r => groupIds.Add(r.Id));
                }
            }
            else if (groupName.StartsWith("WG_", StringComparison.OrdinalIgnoreCase))
            {
                List<DrasaVan.DataAccessLayer.Framework.Window> windows = new WindowBll().GetFromCommand("\nSelect windows", false);
                if (windows.HasElement())
                {
                    windows.ForEach(w => groupIds.Add(w.Id));
                }
            }
            else if (groupName.StartsWith("AG_", StringComparison.OrdinalIgnoreCase))
            {
                List<Amenity> amenities = new AmenityBll(true).GetFromCommand("\nSelect amenities", false);
                if (amenities.HasElement())
                {
                    amenities.ForEach(a => groupIds.Add(a.Id));
                }
            }
            else if (groupName.StartsWith("FG_", StringComparison.OrdinalIgnoreCase))
            {
                ID[] ids = uiBase.EntityBll.GetSolidFacesFromCommand("\nSelect solid faces");
                if (ids.HasElement())
                {
                    for (int i = 0; i < ids.Length; i++)
                    {
                        groupIds.Add(ids[i]);
                    }
                }
            }
            else
            {
                // The filter control's current exclusions are passed to the pick, so the
                // categories unticked there are left out of the selection.
                HashSet<string> categoriesToExclude = revitConversionFilter1.GetCategoriesToExclude();
                ID[] ids = uiBase.EntityBll.GetEntitiesFromCommand("Select entities for group " + groupName,
                                                                    DrasaVan.DataAccessLayer.FilterType.Group,
                                                                    categoriesToExclude);
                if (ids != null && ids.Length > 0)
                {
                    bool addResultImages = true;

                    List<int> imageIndices = new List<int>();
                    // Only the add path checks for result images; with addItems false, as in
                    // RemoveItems, every picked id is returned without a prompt.
                    if (addItems)
                    {
                        string prefix = "_{0}_{1}";
                        HashSet<string> imageKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        // Eight calculation types times two groups give sixteen keys of the form
                        // "_{type}_{group}", such as "_FACADE_EXISTING", since formatting an enum
                        // writes its name.
                        List<Helper.CalculationType> calculationTypes = new List<Helper.CalculationType>
                        {
                            Helper.CalculationType.FACADE,
                            Helper.CalculationType.FACADEDAMPER,
                            Helper.CalculationType.FENESTRATIONRESULT,
                            Helper.CalculationType.ROOF,
                            Helper.CalculationType.SKYLIGHT,
                            Helper.CalculationType.ELEMENT,
                            Helper.CalculationType.INOUTPROBE,
                            Helper.CalculationType.RAYGRAPH
                        };
                        List<Helper.GROUPS> groups = new List<Helper.GROUPS> { Helper.GROUPS.EXISTING, Helper.GROUPS.PROPOSED };
                        foreach (Helper.CalculationType calculationType in calculationTypes)
                        {
                            foreach (Helper.GROUPS group in groups)
                            {
                                imageKeys.Add(string.Format(prefix, calculationType, group));
                            }
                        }

                        for (int i = 0; i < ids.Length; i++)
                        {
                            var nativeObject = ids[i].NativeObject;
                            string elementImageName = nativeObject as string;
                            // An id is flagged when its NativeObject is a string containing any
                            // key, ignoring case; for example "img_Roof_Proposed_2" contains
                            // "_ROOF_PROPOSED" and is flagged, while non-string native objects
                            // never are.
                            if (elementImageName != null && imageKeys.Any(n => elementImageName.IndexOf(n, StringComparison.OrdinalIgnoreCase) >= 0))
                            {
                                imageIndices.Add(i);
                            }
                        }

                        if (imageIndices.Count > 0)
                        {
                            string message = string.Format("{0} result image objects are selected to be added to the group\n", imageIndices.Count);
                            message += "They can block room calculation points and should only be added for rendering purposes.\n";
                            // Asks only when at least one id is flagged; when ShowYesNo returns
                            // false the flagged indices are skipped in the loop below, otherwise
                            // every id is added.
                            addResultImages = SELLARIOMessageBox.ShowYesNo("Result Images Warning", message, "Add Images", "Ignore Images");
                        }
                    }

                    for (int i = 0; i < ids.Length; i++)
                    {
                        if (!addResultImages && imageIndices.Contains(i)) continue;

                        groupIds.Add(ids[i]);
                    }
                }
            }

            return groupIds;
        }

        private void button_Highlight_Click(object sender, EventArgs e)
        {
            // Runs directly on the click, not through RevitContextHandler, and always clears the
            // previous highlight even when no group is selected.
            uiBase.EntityBll.UnHighLight();

            string selectedGroupName = GetSelectedGroupName();
            if (!string.IsNullOrWhiteSpace(selectedGroupName))
            {
                var groupItems = uiBase.GroupBll.GetEntities(selectedGroupName);
                uiBase.EntityBll.HighLight(groupItems);
            }
        }

        private void button_Add_Click(object sender, EventArgs e)
        {
            RevitContextHandler.Raise(new RevitEventWrapper<object>.NoParamOperationDelegate(AddItems), true);
        }

        private void AddItems()
        {
            try
            {
                uiBase.EntityBll.UnHighLight();

                string selectedGroupName = GetSelectedGroupName();
                // The pick follows the selected group's prefix, so adding to an "RG_" group asks
                // for rooms; the true flag passed to Update is what separates this call from the
                // one in RemoveItems.
                List<ID> groupItems = GetGroupItems(selectedGroupName);
                uiBase.GroupBll.Update(selectedGroupName, groupItems, true);

                LoadAllGroupNames();

                SelectGroupName(selectedGroupName);
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex, "Failed to add items to group");
                MessageBox.Show(this, "Failed to add items to group");
            }
        }

        private void button_Remove_Click(object sender, EventArgs e)
        {
            RevitContextHandler.Raise(new RevitEventWrapper<object>.NoParamOperationDelegate(RemoveItems), true);
        }

        private void RemoveItems()
        {
            try
            {
                uiBase.EntityBll.UnHighLight();

                // The message is shown before the pick so the user knows the selection is for
                // removal; the image prompt is skipped because addItems is false.
                uiBase.EntityBll.DisplayMessage("Select the items to be removed from the group.");

                string selectedGroupName = GetSelectedGroupName();
                List<ID> groupItems = GetGroupItems(selectedGroupName, addItems: false);
                uiBase.GroupBll.Update(selectedGroupName, groupItems, false);

                LoadAllGroupNames();

                SelectGroupName(selectedGroupName);
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex, "Failed to remove items from group");
                MessageBox.Show(this, "Failed to remove items from group");
            }
        }


        private void groupNameComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Create is re-enabled on every change and only disabled again below when a chosen
            // fixed name already exists.
            button_CreateGroup.Enabled = true;

            dataGridView_RevitGroups.ClearSelection();

            if (groupNameComboBox.SelectedIndex < 0 || string.IsNullOrWhiteSpace(groupNameComboBox.Text)) return;

            string groupName = groupNameComboBox.Text.ToLower();
            // Matches the "Select Group Type" placeholder at index 0.
            if (groupName.Contains("select")) return;

            //Prefix
            if (groupName.Contains("room"))
            {
                textBox_GroupName.Text = "RG_";
            }
            else if (groupName.Contains("window"))
            {
                textBox_GroupName.Text = "WG_";
            }
            else if (groupName.Contains("amenity"))
            {
                textBox_GroupName.Text = "AG_";
            }
            else if (groupName.Contains("facade"))
            {
                textBox_GroupName.Text = "FG_";
            }
            else if (groupName.Equals("new group"))
            {
                textBox_GroupName.Text = string.Empty;
            }
            else
            {
                // Reached for the fixed names EXISTING, PROPOSED, SURROUNDING and GROUND, which
                // are used as the group name itself.
                textBox_GroupName.Text = groupNameComboBox.Text;
                
                // The lowercased name is checked, for example "existing"; when it exists, Create
                // is disabled and the matching grid row is found ignoring case and selected.
                if (uiBase.GroupBll.Exist(groupName))
                {
                    button_CreateGroup.Enabled = false;
                    var row = dataGridView_RevitGroups.Rows
                              .Cast<DataGridViewRow>()
                              .Where(r => r.Cells[0].Value != null && r.Cells[0].Value.ToString().Equals(groupName, StringComparison.OrdinalIgnoreCase))
                              .FirstOrDefault();
                    if (row != null)
                    {
                        row.Selected = true;
                    }
                }
            }
        }

        private void dataGridView_RevitGroups_SelectionChanged(object sender, EventArgs e)
        {
            // With MultiSelect off this skips only the case where the selection was cleared.
            if (dataGridView_RevitGroups.SelectedRows.Count != 1) return;

            DataGridViewRow selectedRow = dataGridView_RevitGroups.SelectedRows[0];
            string groupName = dataGridView_RevitGroups.SelectedRows[0].Cells[0].Value as string;
            if (groupName != null)
            {
                // When the row's name differs from the text box, the combo goes back to the
                // placeholder, which clears the grid selection, so the row is selected again right
                // after; with the placeholder chosen, TextChanged no longer forces an RG_ or WG_
                // prefix onto the copied name.
                if (!groupName.Equals(textBox_GroupName.Text, StringComparison.OrdinalIgnoreCase))
                {
                    groupNameComboBox.SelectedIndex = 0;
                    selectedRow.Selected = true;
                }

                textBox_GroupName.Text = groupName;
            }
            else
            {
                textBox_GroupName.Text = string.Empty;
            }
        }

        private void RevitGroupFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // saveChanges true keeps the filter's category choices for the next time the form
            // opens, before the window position is saved.
            revitConversionFilter1.GetCategoriesToExclude(saveChanges: true);

            FormHelper.SaveDialogueLocation(this, FormType.GroupForm);
        }

        private void button_PurgeGroup_Click(object sender, EventArgs e)
        {
            RevitContextHandler.Raise(new RevitEventWrapper<object>.NoParamOperationDelegate(PurgeGroup), true);
        }

        private void PurgeGroup()
        {
            try
            {
                if (dataGridView_RevitGroups.SelectedRows == null || dataGridView_RevitGroups.SelectedRows.Count == 0)
                {
                    MessageBox.Show(this, "Please select one group from the list");
                    return;
                }

                // Only the stored name is read from the row, since this runs with the grid as it
                // was when the button was clicked.
                string selectedGroupName = Convert.ToString(dataGridView_RevitGroups.SelectedRows[0].Cells[0].Value);

                ID[] entities = uiBase.GroupBll.GetEntities(selectedGroupName);
                // Completes the sentence built at the end, for example "No objects need to be
                // purged from the EXISTING group." or "3 deleted objects are purged from the
                // EXISTING group."
                string purgedItemsMessage = "No objects need to be";

                if (entities != null && entities.Length > 0)
                {
                    List<ID> groupItems = new List<ID>();
                    foreach (ID entity in entities)
                    {
                        // Members whose element no longer exists are the deleted objects removed; a
                        // model group's walls and masses are never registered, so they stay.
                        bool isRegistered = uiBase.EntityBll.IsRegistered(entity, "element");
                        if (!isRegistered)
                        {
                            groupItems.Add(entity);
                        }
                    }

                    if (groupItems.Count > 0)
                    {
                        // Unregistered members are passed to Update with false, the same form of
                        // call RemoveItems uses, and the count goes into the message.
                        uiBase.GroupBll.Update(selectedGroupName, groupItems.ToList(), false);
                        purgedItemsMessage = groupItems.Count + " deleted objects are";
                    }
                }

                LoadAllGroupNames();

                MessageBox.Show(this, string.Format("{0} purged from the {1} group.", purgedItemsMessage, selectedGroupName));

                SelectGroupName(selectedGroupName);
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex, "Failed to purge group");
                MessageBox.Show(this, "Failed to purge group");
            }
        }

        private void textBox_GroupName_TextChanged(object sender, EventArgs e)
        {
            // Only the room and window types force a prefix; amenity, facade and the fixed names
            // leave typed text alone.
            if (groupNameComboBox.SelectedIndex < 0 || string.IsNullOrWhiteSpace(groupNameComboBox.Text)) return;

            string groupName = groupNameComboBox.Text.ToLower();
            if (groupName.Contains("room"))
            {
                // The check is case-sensitive and replaces the whole text: typing "Lobby", or
                // "rg_Lobby", while on a room type resets the box to "RG_"; setting the text fires
                // this handler again, which then stops because the prefix matches.
                if (!textBox_GroupName.Text.StartsWith("RG_")) textBox_GroupName.Text = "RG_";
            }
            else if (groupName.Contains("window"))
            {
                if (!textBox_GroupName.Text.StartsWith("WG_")) textBox_GroupName.Text = "WG_";
            }
        }

        private IContainer components = null;

        private System.Windows.Forms.DataGridView dataGridView_RevitGroups;
        private System.Windows.Forms.DataGridViewTextBoxColumn GroupName;
        private System.Windows.Forms.DataGridViewTextBoxColumn ItemCount;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button button_UpdateGroup;
        private System.Windows.Forms.Button button_DeleteGroup;
        private System.Windows.Forms.Button button_CreateGroup;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button button_Remove;
        private System.Windows.Forms.Button button_Add;
        private System.Windows.Forms.Button button_Highlight;
        private System.Windows.Forms.TextBox textBox_GroupName;
        private System.Windows.Forms.Label nameLabel;
        private System.Windows.Forms.ComboBox groupNameComboBox;
        private System.Windows.Forms.Label typeLabel;
        private RevitConversionFilter revitConversionFilter1;
        private System.Windows.Forms.Button button_PurgeGroup;
        private System.Windows.Forms.Panel panel;

        /// <summary>
        /// Disposes the components container when one exists, then lets the base form dispose its
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls in code; the grid has MultiSelect off with whole-row selection, so
        /// SelectedRows[0] is the only selected row, column 0 holds the name read as Cells[0]
        /// throughout, and the combo's first item is the placeholder that the Load handler selects.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataGridView_RevitGroups = new System.Windows.Forms.DataGridView();
            this.GroupName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ItemCount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.typeLabel = new System.Windows.Forms.Label();
            this.groupNameComboBox = new System.Windows.Forms.ComboBox();
            this.nameLabel = new System.Windows.Forms.Label();
            this.textBox_GroupName = new System.Windows.Forms.TextBox();
            this.button_UpdateGroup = new System.Windows.Forms.Button();
            this.button_DeleteGroup = new System.Windows.Forms.Button();
            this.button_CreateGroup = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.button_PurgeGroup = new System.Windows.Forms.Button();
            this.button_Remove = new System.Windows.Forms.Button();
            this.button_Add = new System.Windows.Forms.Button();
            this.button_Highlight = new System.Windows.Forms.Button();
            this.panel = new System.Windows.Forms.Panel();
            this.revitConversionFilter1 = new RevitConversionFilter();
            ((ISupportInitialize)(this.dataGridView_RevitGroups)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView_RevitGroups
            // 
            this.dataGridView_RevitGroups.AllowUserToDeleteRows = false;
            this.dataGridView_RevitGroups.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.dataGridView_RevitGroups.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView_RevitGroups.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.GroupName, this.ItemCount });
            this.dataGridView_RevitGroups.Location = new System.Drawing.Point(3, 128);
            this.dataGridView_RevitGroups.MultiSelect = false;
            this.dataGridView_RevitGroups.Name = "dataGridView_RevitGroups";
            this.dataGridView_RevitGroups.ReadOnly = true;
            this.dataGridView_RevitGroups.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView_RevitGroups.Size = new System.Drawing.Size(353, 517);
            this.dataGridView_RevitGroups.TabIndex = 0;
            this.dataGridView_RevitGroups.SelectionChanged += new System.EventHandler(this.dataGridView_RevitGroups_SelectionChanged);
            // 
            // GroupName
            // 
            this.GroupName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.GroupName.HeaderText = "Group Name";
            this.GroupName.Name = "GroupName";
            this.GroupName.ReadOnly = true;
            this.GroupName.Width = 92;
            // 
            // ItemCount
            // 
            this.ItemCount.HeaderText = "Item Count";
            this.ItemCount.Name = "ItemCount";
            this.ItemCount.ReadOnly = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.typeLabel);
            this.groupBox1.Controls.Add(this.groupNameComboBox);
            this.groupBox1.Controls.Add(this.nameLabel);
            this.groupBox1.Controls.Add(this.textBox_GroupName);
            this.groupBox1.Controls.Add(this.button_UpdateGroup);
            this.groupBox1.Controls.Add(this.button_DeleteGroup);
            this.groupBox1.Controls.Add(this.button_CreateGroup);
            this.groupBox1.Location = new System.Drawing.Point(3, 13);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(447, 109);
            this.groupBox1.TabIndex = 8;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Group Actions";
            // 
            // typeLabel
            // 
            this.typeLabel.AutoSize = true;
            this.typeLabel.Location = new System.Drawing.Point(23, 23);
            this.typeLabel.Name = "typeLabel";
            this.typeLabel.Size = new System.Drawing.Size(31, 13);
            this.typeLabel.TabIndex = 11;
            this.typeLabel.Text = "Type";
            // 
            // groupNameComboBox
            // 
            this.groupNameComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.groupNameComboBox.FormattingEnabled = true;
            this.groupNameComboBox.Items.AddRange(new object[] {
            "Select Group Type",
            "EXISTING",
            "PROPOSED",
            "SURROUNDING",
            "GROUND",
            "New Group",
            "New Room Group",
            "New Window Group",
            "New Amenity Group",
            "New Facade Group"});
            this.groupNameComboBox.Location = new System.Drawing.Point(59, 20);
            this.groupNameComboBox.Name = "groupNameComboBox";
            this.groupNameComboBox.Size = new System.Drawing.Size(184, 21);
            this.groupNameComboBox.TabIndex = 10;
            this.groupNameComboBox.SelectedIndexChanged += new System.EventHandler(this.groupNameComboBox_SelectedIndexChanged);
            // 
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.Location = new System.Drawing.Point(16, 56);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(38, 13);
            this.nameLabel.TabIndex = 9;
            this.nameLabel.Text = "Name:";
            // 
            // textBox_GroupName
            // 
            this.textBox_GroupName.Location = new System.Drawing.Point(59, 56);
            this.textBox_GroupName.Name = "textBox_GroupName";
            this.textBox_GroupName.Size = new System.Drawing.Size(184, 20);
            this.textBox_GroupName.TabIndex = 8;
            this.textBox_GroupName.TextChanged += new System.EventHandler(this.textBox_GroupName_TextChanged);
            // 
            // button_UpdateGroup
            // 
            this.button_UpdateGroup.Location = new System.Drawing.Point(276, 50);
            this.button_UpdateGroup.Name = "button_UpdateGroup";
            this.button_UpdateGroup.Size = new System.Drawing.Size(77, 25);
            this.button_UpdateGroup.TabIndex = 7;
            this.button_UpdateGroup.Text = "Update";
            this.button_UpdateGroup.UseVisualStyleBackColor = true;
            this.button_UpdateGroup.Click += new System.EventHandler(this.button_UpdateGroup_Click);
            // 
            // button_DeleteGroup
            // 
            this.button_DeleteGroup.Location = new System.Drawing.Point(359, 19);
            this.button_DeleteGroup.Name = "button_DeleteGroup";
            this.button_DeleteGroup.Size = new System.Drawing.Size(79, 25);
            this.button_DeleteGroup.TabIndex = 6;
            this.button_DeleteGroup.Text = "Delete";
            this.button_DeleteGroup.UseVisualStyleBackColor = true;
            this.button_DeleteGroup.Click += new System.EventHandler(this.button_DeleteGroup_Click);
            // 
            // button_CreateGroup
            // 
            this.button_CreateGroup.Location = new System.Drawing.Point(276, 19);
            this.button_CreateGroup.Name = "button_CreateGroup";
            this.button_CreateGroup.Size = new System.Drawing.Size(77, 25);
            this.button_CreateGroup.TabIndex = 5;
            this.button_CreateGroup.Text = "Create";
            this.button_CreateGroup.UseVisualStyleBackColor = true;
            this.button_CreateGroup.Click += new System.EventHandler(this.button_CreateGroup_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.button_PurgeGroup);
            this.groupBox2.Controls.Add(this.button_Remove);
            this.groupBox2.Controls.Add(this.button_Add);
            this.groupBox2.Controls.Add(this.button_Highlight);
            this.groupBox2.Location = new System.Drawing.Point(362, 128);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(88, 210);
            this.groupBox2.TabIndex = 9;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Item Actions";
            // 
            // button_PurgeGroup
            // 
            this.button_PurgeGroup.Location = new System.Drawing.Point(6, 169);
            this.button_PurgeGroup.Name = "button_PurgeGroup";
            this.button_PurgeGroup.Size = new System.Drawing.Size(75, 23);
            this.button_PurgeGroup.TabIndex = 11;
            this.button_PurgeGroup.Text = "Purge";
            this.button_PurgeGroup.UseVisualStyleBackColor = true;
            this.button_PurgeGroup.Click += new System.EventHandler(this.button_PurgeGroup_Click);
            // 
            // button_Remove
            // 
            this.button_Remove.Location = new System.Drawing.Point(7, 128);
            this.button_Remove.Name = "button_Remove";
            this.button_Remove.Size = new System.Drawing.Size(75, 23);
            this.button_Remove.TabIndex = 10;
            this.button_Remove.Text = "Remove";
            this.button_Remove.UseVisualStyleBackColor = true;
            this.button_Remove.Click += new System.EventHandler(this.button_Remove_Click);
            // 
            // button_Add
            // 
            this.button_Add.Location = new System.Drawing.Point(7, 78);
            this.button_Add.Name = "button_Add";
            this.button_Add.Size = new System.Drawing.Size(75, 23);
            this.button_Add.TabIndex = 9;
            this.button_Add.Text = "Add";
            this.button_Add.UseVisualStyleBackColor = true;
            this.button_Add.Click += new System.EventHandler(this.button_Add_Click);
            // 
            // button_Highlight
            // 
            this.button_Highlight.Location = new System.Drawing.Point(7, 29);
            this.button_Highlight.Name = "button_Highlight";
            this.button_Highlight.Size = new System.Drawing.Size(75, 25);
            this.button_Highlight.TabIndex = 8;
            this.button_Highlight.Text = "Highlight";
            this.button_Highlight.UseVisualStyleBackColor = true;
            this.button_Highlight.Click += new System.EventHandler(this.button_Highlight_Click);
            // 
            // panel
            // 
            this.panel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.panel.AutoScroll = true;
            this.panel.Controls.Add(this.groupBox1);
            this.panel.Controls.Add(this.groupBox2);
            this.panel.Controls.Add(this.revitConversionFilter1);
            this.panel.Controls.Add(this.dataGridView_RevitGroups);
            this.panel.Location = new System.Drawing.Point(12, 12);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(726, 672);
            this.panel.TabIndex = 11;
            // 
            // revitConversionFilter1
            // 
            this.revitConversionFilter1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.revitConversionFilter1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.revitConversionFilter1.Location = new System.Drawing.Point(455, 13);
            this.revitConversionFilter1.Margin = new System.Windows.Forms.Padding(2);
            this.revitConversionFilter1.Name = "revitConversionFilter1";
            this.revitConversionFilter1.Size = new System.Drawing.Size(254, 635);
            this.revitConversionFilter1.TabIndex = 10;
            // 
            // RevitGroupFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(749, 699);
            this.Controls.Add(this.panel);
            this.Name = "RevitGroupFrm";
            this.Text = "Groups";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RevitGroupFrm_FormClosing);
            this.Load += new System.EventHandler(this.RevitGroupFrm_Load);
            ((ISupportInitialize)(this.dataGridView_RevitGroups)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.panel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
