/*
 * Drives a dialog that picks rooms, windows or amenities from the drawing and then adds text
 * labels, solids, calculation points or window normal lines for them, or clears those again by
 * layer. One radio button chooses the entity type; changing it saves the options of the type being
 * left and loads the options of the new type into the same shared controls. Select or Select All
 * fill one of three temporary lists and enable the action buttons. Each add action reads the
 * controls into a LabelDetails object and passes it, with the list, to TextBll or SolidBll inside
 * a transaction on the shared conn field. Load must build the calc-type checkbox dictionaries
 * before it checks the Room radio button, because that button's handler reads them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using BridaNex;
using SerializationHelper;
using static BridaNex.Helper;
using static BridaNex.ListExtensions;

using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.RegisterBlls;
using DrasaVan.BusinessLayer.Settings;

using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;

using DrasaVan.Notification;
using ZENVELOR.GetEntity;
using ZENVELORHelper;

namespace ZENVELOR.CommonForms
{
    /// <summary>
    /// Form for adding labels, solids and calculation points to rooms, windows and amenities
    /// </summary>
    public class LabelFrm : BaseFrm
    {
        #region Private Members
        /// <summary>
        /// One DAL connection, created in the constructor and shared by every transaction-based
        /// action. Each action starts a transaction on it and disposes it in its own finally block.
        /// </summary>
        protected IConnectionDal conn;
        /// <summary>
        /// Register that receives each window after its calculation point is created or removed. It
        /// is fetched in Load, so it is only set once Initialize has succeeded.
        /// </summary>
        protected WindowRegisterBll winRgstBll;
        /// <summary>
        /// Selection for the Room type, filled by Select or Select All. It is cleared when the Room
        /// radio button is unchecked, so it never carries over to another type.
        /// </summary>
        List<Room> tmpRooms = new List<Room>();
        /// <summary>
        /// Selection for the Window type. AddLabels on the Room tab also rebuilds it from the
        /// windows of the selected rooms.
        /// </summary>
        List<Window> tmpWins = new List<Window>();
        /// <summary>
        /// Selection for the Amenity type. The amenity add methods return at once while it is
        /// empty.
        /// </summary>
        List<Amenity> tmpAmnts = new List<Amenity>();
        /// <summary>
        /// Builds the labels and supplies the supported label calc types. It is created in Load,
        /// not in the constructor, so it exists only after Initialize has succeeded.
        /// </summary>
        TextBll txtBll;
        /// <summary>
        /// Builds the solids and supplies the supported solid calc types used by the Clear Solids
        /// handlers and the solid validation.
        /// </summary>
        protected SolidBll solidBll;
        /// <summary>
        /// Session cache of the Window options. It stays null until the Window type is first left,
        /// and a null cache makes LoadDetails read the saved file instead.
        /// </summary>
        private LabelDetails winLabelDetails;
        /// <summary>
        /// Session cache of the Room options, filled by rdbtn_Room_CheckedChanged when Room is
        /// unchecked.
        /// </summary>
        private LabelDetails roomLabelDetails;
        /// <summary>
        /// Session cache of the Amenity options. SaveDetails returns null when saving fails, which
        /// sends the next load back to the file.
        /// </summary>
        private LabelDetails amntLabelDetails;
        /// <summary>
        /// Container that owns the tooltip created in InitializeComponent. It is disposed in
        /// Dispose.
        /// </summary>
        private IContainer components;

        #endregion

        #region Protected Members
        /// <summary>
        /// Offset written into textBox_Offset when no Room options were saved. This class never
        /// assigns it, so it keeps its default of 0 unless a subclass sets it.
        /// </summary>
        protected double roomLabelOffset;
        /// <summary>
        /// Offset written into textBox_Offset when no Window options were saved. It is set the same
        /// way as roomLabelOffset.
        /// </summary>
        protected double windowLabelOffset;
        /// <summary>
        /// When a subclass sets this to false, the offset label and box are hidden on the Room tab.
        /// They stay visible for windows.
        /// </summary>
        protected bool roomLabelOffsetUsed = true;
        /// <summary>
        /// Copied into the Window and Room label details only. The amenity path never sets
        /// viewType.
        /// </summary>
        protected Helper.View viewType = Helper.View.DISPLAYED;
        #endregion

        // Dictionary that maps entity type to a Dictionary of CalculationTypes mapped to CheckBoxes
        Dictionary<EntityType, Dictionary<CalculationType, CheckBox>> calcTypesByEntityType = new Dictionary<EntityType, Dictionary<CalculationType, CheckBox>>();

        // Dictionary that maps entity type to the Group Box containing its calculation type CheckBoxes
        Dictionary<EntityType, GroupBox> groupBoxesByEntityType = new Dictionary<EntityType, GroupBox>();

        /// <summary>
        /// The order of this list is the left-to-right order in which ToggleControlsForEntityType
        /// places the visible property boxes. The first box's current position is the anchor.
        /// Building, floor and entity ref are not in the list, so they keep their designer
        /// positions.
        /// </summary>
        List<CheckBox> propertiesCheckBoxes = new List<CheckBox>();
        /// <summary>
        /// The order of this list is the top-to-bottom order in which ToggleControlsForEntityType
        /// stacks the visible settings boxes. The first box's position is the anchor even when that
        /// box is hidden.
        /// </summary>
        List<CheckBox> settingsCheckBoxes = new List<CheckBox>();

        /// <summary>
        /// Takes the shared UI base that gives access to the entity, room, window and amenity
        /// business layers used throughout the form.
        /// </summary>
        public LabelFrm(UIBase.ZENVELORBase _uiBase)
        {
            // Must run first, because the following lines and every handler use the control fields
            // it creates.
            InitializeComponent();
            uiBase = _uiBase;
            // The "Transaction" key selects the DAL instance from the factory. The cast stores it
            // in conn as the connection interface that starts, commits and disposes transactions.
            conn = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
            formType = FormType.LABEL;
        }

        /// <summary>
        /// Wired to the form's Load event in InitializeComponent. It builds the dynamic controls
        /// and then selects the Room type.
        /// </summary>
        private void LabelFrm_Load(object sender, EventArgs e)
        {
            // When Initialize fails the rest of the setup is skipped, and initError stops options
            // being saved later.
            if(!Initialize()) return;
            // The solids and their legend images take the drawing's legend settings, not another drawing's left loaded.
            LegendSettings.Load();
            // These business objects are created only after Initialize succeeds. The clear, add
            // and calc point handlers rely on them being present.
            txtBll = new TextBll();
            solidBll = new SolidBll();
            winRgstBll = WindowRegisterBll.GetInstance();

            #region Menu Item
            // Adds the Clear Solids and Clear Labels submenus to the base form's Tools menu.
            CreateLabelMenuItems();
            #endregion

            // Disables the action buttons until a selection exists, and applies the base form's
            // visibility rules.
            OnLoadVisibility();
            // Every installed font family name goes into the combo. The combo is owner-drawn, so
            // comboBox_Font_DrawItem paints each entry.
            foreach (System.Drawing.FontFamily fFamily in System.Drawing.FontFamily.Families)
                comboBox_Font.Items.Add(fFamily.Name);

            // Create calculation type CheckBoxes for each entity type
            calcTypesByEntityType[EntityType.Room] = AddCalcTypeCheckBoxes(groupBox_RoomCalcTypes, txtBll.SupportedRoomLabelCalcTypes);
            // The amenity group has a single AMENITY calc type.
            calcTypesByEntityType[EntityType.Window] = AddCalcTypeCheckBoxes(groupBox_WindowCalcTypes, txtBll.SupportedWindowLabelCalcTypes);
            calcTypesByEntityType[EntityType.Amenity] = AddCalcTypeCheckBoxes(groupBox_AmenityCalcTypes, new List<CalculationType> { CalculationType.AMENITY });

            // Add GroupBoxes to entity type to GroupBox dictionary
            groupBoxesByEntityType[EntityType.Room] = groupBox_RoomCalcTypes;
            // ToggleControlsForEntityType walks this map to show only the chosen type's group box.
            // The three boxes share one position and size in the designer, so only one may be
            // visible.
            groupBoxesByEntityType[EntityType.Window] = groupBox_WindowCalcTypes;
            groupBoxesByEntityType[EntityType.Amenity] = groupBox_AmenityCalcTypes;

            // Create list of "Property" CheckBoxes
            propertiesCheckBoxes.Add(checkBox_Attribute);
            // Room Use is shown only for rooms, and Window Room Ref only for windows. The layout
            // pass closes the gap left by the hidden box.
            propertiesCheckBoxes.Add(checkBox_RoomUse);
            propertiesCheckBoxes.Add(checkBox_WinRoomRef);

            // Create list of "Setting" CheckBoxes
            settingsCheckBoxes.Add(checkBox_HorizontalText);
            // Seven of these ten boxes are limited to one entity type in
            // ToggleControlsForEntityType. The rest show for every type unless the base visibility
            // rules hide them.
            settingsCheckBoxes.Add(checkBox_Mask);
            settingsCheckBoxes.Add(checkBox_Annotative);
            settingsCheckBoxes.Add(checkBox_ShowFailures);
            settingsCheckBoxes.Add(checkBox_RoomSolids);
            settingsCheckBoxes.Add(checkBox_HidePrefixes);
            settingsCheckBoxes.Add(checkBox_ShowMedianDFSDA);
            settingsCheckBoxes.Add(checkBox_ShowAreaDFSDA);
            settingsCheckBoxes.Add(checkBox_ExtraRoomRefLabel);
            settingsCheckBoxes.Add(checkBox_ShowAmenityArea);



            // Setting this fires rdbtn_Room_CheckedChanged, which loads the room options and lays
            // out the controls. It must come after the dictionaries and checkbox lists above are
            // filled.
            rdbtn_Room.Checked = true;

            // Add tooltip
            toolTip.SetToolTip(checkBox_ShowAreaDFSDA, "Applies to EN and BSEN 17037 DF and SDA");
            toolTip.SetToolTip(checkBox_ShowMedianDFSDA, "Applies to EN and BSEN 17037 DF and SDA");

        }

        /// <summary>
        /// Dynamically add CalculationType CheckBoxes to a Calc Type GroupBox
        /// </summary>
        /// <param name="calcTypeGroupBox">GroupBox for the calculation type CheckBoxes, e.g. Room, Window, Amenity</param>
        /// <param name="calcTypes">List of calculation types that will be added as CheckBoxes to the GroupBox</param>
        /// <returns>A Dictionary of the newly created CalculationType CheckBoxes, mapped to their Calculationtypes</returns>
        private Dictionary<CalculationType, CheckBox> AddCalcTypeCheckBoxes(GroupBox calcTypeGroupBox, List<CalculationType> calcTypes)
        {
            // Calc X,Y co-ordinates for CheckBoxes within GroupBox
            int x = 10;
            // The first column starts 10 px in from the group box's left edge and 20 px down from
            // its top.
            int y = 20;

            // Each GroupBox will have two columns containing roughly the same number of CheckBoxes
            int columnCounter = 1;
            // Two columns hold roughly equal halves once there are more than eleven types, else
            // the first column takes five. With 14 types: 14/2 = 7 > 5, so (14+1)/2 = 7 per
            // column. With 11: 11/2 = 5, not > 5, so 5 go in the first column and 6 in the second.
            // With 3 types all three stay in the first column.
            int maxNumCheckBoxesInColumn = calcTypes.Count / 2 > 5 ? (calcTypes.Count + 2 - 1) / 2 : 5;

            // Dictionary that maps CalculationTypes to their corresponding CheckBoxes
            Dictionary<CalculationType, CheckBox> calcTypeCheckBoxes = new Dictionary<CalculationType, CheckBox>();

            // calcTypes must not hold duplicates: Dictionary.Add throws ArgumentException on a
            // repeated type, before the second box is added to the group box.
            foreach (CalculationType calcType in calcTypes)
            {
                // Create new CheckBox and store CalculationType as its "Tag" property
                CheckBox checkBox = new CheckBox();
                // The Tag keeps the CalculationType, and the lookups map the type back to its
                // CheckBox.
                checkBox.Tag = calcType;
                // The user sees the enum member name itself as the checkbox caption.
                checkBox.Text = calcType.ToString();

                // Set CheckBox location within GroupBox
                checkBox.Location = new Point(x, y);
                // Height is read before AutoSize is set, so the step uses the default CheckBox
                // height plus a 5 px gap.
                y += checkBox.Height + 5;
                checkBox.AutoSize = true;

                // Add CheckBox to mapping Dictionary of CalcType to CheckBox
                calcTypeCheckBoxes.Add(calcType, checkBox);

                // Add CheckBox to GroupBox
                calcTypeGroupBox.Controls.Add(checkBox);

                // Swtich to the second column for the calc type CheckBoxes when the maximum number needed for the first column has been created
                if (columnCounter++ == maxNumCheckBoxesInColumn)
                {
                    // The second column does not stop at the cap, so with five in the first column
                    // any number after that stacks under it. Labels wider than 70 px may overlap
                    // the second column because AutoSize is set only after placement.
                    x = 80; // second column starts 80 px further over from the left
                    // For example, with 14 types the seventh box moves placement to x 80 and back
                    // to the top, and boxes eight to fourteen stack from there.
                    y = 20;
                }
            }

            // Load stores this map in calcTypesByEntityType under the owning entity type. That map
            // is what every selection lookup reads.
            return calcTypeCheckBoxes;
        }

        /// <summary>
        /// Determines if a calculation type is selected for an entity type
        /// </summary>
        /// <param name="entityType">The selected entity type, e.g. Room, Window, or Amenity</param>
        /// <param name="calcType">The calculation type to see if it is selected</param>
        /// <returns></returns>
        private bool IsCalcTypeSelected(EntityType entityType, CalculationType calcType)
        {
            // An unknown entity type, or a calc type with no checkbox for that entity, counts as
            // not selected rather than throwing. The calc point methods rely on this when they ask
            // about a type the tab may not list.
            if (calcTypesByEntityType.ContainsKey(entityType))
            {
                var checkBoxByCalcType = calcTypesByEntityType[entityType];
                
                if (checkBoxByCalcType.ContainsKey(calcType))
                    return checkBoxByCalcType[calcType].Checked;
            }
            return false;
        }

        /// <summary>
        /// Gets all of the selected calculation types for an entity type
        /// </summary>
        /// <param name="entityType">The selected entity type, e.g. Room, Window, or Amenity</param>
        /// <returns></returns>
        private HashSet<CalculationType> GetSelectedCalcTypes(EntityType entityType)
        {
            // A new set is built on every call, so callers such as the solid methods can
            // IntersectWith it without touching the checkboxes. It is empty when nothing is ticked
            // or the type is unknown.
            HashSet<CalculationType> selectedCalctypes = new HashSet<CalculationType>();


            if (calcTypesByEntityType.ContainsKey(entityType))
            {
                foreach (var calcTypeCheckBoxPair in calcTypesByEntityType[entityType])
                    if (calcTypeCheckBoxPair.Value.Checked)
                        selectedCalctypes.Add(calcTypeCheckBoxPair.Key);
            }

            return selectedCalctypes;
        }

        /// <summary>
        /// Virtual so subclasses can add their own visibility rules when the form loads.
        /// </summary>
        protected virtual void OnLoadVisibility()
        {
            // Action buttons stay disabled until Select or Select All finds at least one entity.
            button_AddLabels.Enabled =
                button_AddSolids.Enabled =
                button_ShowCalcPoints.Enabled =
                button_ShowWinNormals.Enabled =
                false;

            // Each control passed here is also registered in AddToVisibleControls, which is where
            // the base form's visibility decision gets its list.
            SetControlVisibility(checkBox_Annotative);
            SetControlVisibility(checkBox_ShowFailures);
            SetControlVisibility(checkBox_HorizontalText);
            SetControlVisibility(checkBox_Mask);
            SetControlVisibility(checkBox_ExtraRoomRefLabel);
            SetControlVisibility(groupBox_Properties);

            // Existing only applies when the project has neighbour analysis.
            checkBox_Existing.Visible = ProjectDetails.Instance.NeighbourAnalysis;
        }

        /// <summary>
        /// Other code depends on this list: button_AddLabels_Click validates the name fields only
        /// when groupBox_Properties is listed, and ToggleControlsForEntityType shows horizontal
        /// text only when it is listed.
        /// </summary>
        protected override void AddToVisibleControls()
        {
            VisibleControls.Add(checkBox_Mask);
            VisibleControls.Add(checkBox_Annotative);
            VisibleControls.Add(checkBox_ShowFailures);
            VisibleControls.Add(checkBox_HorizontalText);
            VisibleControls.Add(groupBox_Properties);
            VisibleControls.Add(checkBox_ExtraRoomRefLabel);
            VisibleControls.Add(label2);
            VisibleControls.Add(textBox_TextHeight);
            VisibleControls.Add(label3);
            VisibleControls.Add(comboBox_Font);
        }

        /// <summary>
        /// Keeps the Existing checkbox in step with the project's neighbour analysis flag when the
        /// project settings change, by the same rule as OnLoadVisibility.
        /// </summary>
        public override void ProjectSettingsChange_Notified(object sender, string message)
        {
            checkBox_Existing.Visible = ProjectDetails.Instance.NeighbourAnalysis;
            // The base handler is called with nulls whatever arguments arrived.
            base.ProjectSettingsChange_Notified(null, null);
        }
        
        /// <summary>
        /// Wired to FormClosing in InitializeComponent. Closing is never cancelled here.
        /// </summary>
        private void LabelFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try 
            {
                // After an init failure the controls hold no loaded options, so nothing is saved.
                if (initError) return;

                // Only the current tab is saved here; the other tabs were saved when the user left
                // them.
                if (rdbtn_Amnt.Checked)
                    SaveDetails(EntityType.Amenity);
                else if (rdbtn_Room.Checked)
                    SaveDetails(EntityType.Room);
                else if (rdbtn_Win.Checked)
                    SaveDetails(EntityType.Window);

                // Removes the highlight left by Select or Select All. SaveDetails catches its own
                // errors, so this runs even when saving failed.
                uiBase.EntityBll.UnHighLight();
            }
            catch (Exception ex)
            {
                // Errors are only shown. e.Cancel is never set, so the form still closes.
                MessageBox.Show(this, ex.Message);
            }
        }

        /// <summary>
        /// Builds the two submenus. Each "All" item calls the window, room and amenity handlers in
        /// turn, and the parent items have no click handler of their own.
        /// </summary>
        private void CreateLabelMenuItems()
        {
            tsmItem_ClearAllSolids = UIHelper.CreateToolStripMenuItem(tsmItem_ClearAllSolids_Click, "All");
            tsmItem_ClearWinSolids = UIHelper.CreateToolStripMenuItem(tsmItem_ClearWinSolids_Click, "&Window Solids");
            tsmItem_ClearRoomSolids = UIHelper.CreateToolStripMenuItem(tsmItem_ClearRoomSolids_Click, "&Room Solids");
            tsmItem_ClearAmnSolids = UIHelper.CreateToolStripMenuItem(tsmItem_ClearAmnSolids_Click, "&Amenity Solids");
            tsmItem_ClearSolids = UIHelper.CreateToolStripMenuItem(null, "&Clear Solids");

            // The submenu order here is the order the user sees: All first, then window, room and
            // amenity.
            tsmItem_ClearSolids.DropDownItems.AddRange(new ToolStripItem[] { tsmItem_ClearAllSolids, tsmItem_ClearWinSolids, tsmItem_ClearRoomSolids, tsmItem_ClearAmnSolids });

            tsmItem_ClearAllLabels = UIHelper.CreateToolStripMenuItem(tsmItem_ClearAllLabels_Click, "All");
            tsmItem_ClearWinLabels = UIHelper.CreateToolStripMenuItem(tsmItem_ClearWinLabels_Click, "&Window Labels");
            tsmItem_ClearRoomLabels = UIHelper.CreateToolStripMenuItem(tsmItem_ClearRoomLabels_Click, "&Room Labels");
            tsmItem_ClearAmnLabels = UIHelper.CreateToolStripMenuItem(tsmItem_ClearAmnLabels_Click, "&Amenity Labels");
            tsmItem_ClearLabels = UIHelper.CreateToolStripMenuItem(null, "&Clear Labels");

            tsmItem_ClearLabels.DropDownItems.AddRange(new ToolStripItem[] { tsmItem_ClearAllLabels, tsmItem_ClearWinLabels, tsmItem_ClearRoomLabels, tsmItem_ClearAmnLabels });

            // The separator goes before the two new submenus in the Tools menu.
            tsmItem_ToolsMain.DropDownItems.Add(new ToolStripSeparator());
            tsmItem_ToolsMain.DropDownItems.Add(tsmItem_ClearSolids);
            tsmItem_ToolsMain.DropDownItems.Add(tsmItem_ClearLabels);
        }
         
        /// <summary>
        /// Assigned in CreateLabelMenuItems and protected so that subclasses can reach the items.
        /// </summary>
        protected ToolStripMenuItem tsmItem_ClearSolids, tsmItem_ClearWinSolids, tsmItem_ClearRoomSolids, tsmItem_ClearAmnSolids, tsmItem_ClearAllSolids, tsmItem_ClearLabels, tsmItem_ClearWinLabels, tsmItem_ClearRoomLabels, tsmItem_ClearAmnLabels, tsmItem_ClearAllLabels, tsmItem_SolidColours;

        protected virtual void tsmItem_ClearWinSolids_Click(object sender, EventArgs e)
        {
            // Window solid layers are the bare enum names of the supported window solid types,
            // deleted only on an exact name match, unlike the label handlers' substring match.
            List<string> layerNames = solidBll.SupportedWinSolidCalcTypes.Select(ct => ct.ToString()).ToList();
            DeleteLayersWithEntities(layerNames, "Window Solids");
        }

        protected virtual void tsmItem_ClearRoomSolids_Click(object sender, EventArgs e)
        {
            // For each supported room solid type T, the list gets both "T" and "T_HZ", even when
            // no _HZ layer was ever created.
            List<string> layerNames = new List<string>();

            foreach(CalculationType calcType in solidBll.SupportedRoomSolidCalcTypes)
            {
                layerNames.Add(string.Format("{0}", calcType));
                // Each room solid type may also have a "_HZ" layer, which is created when the Room
                // Solids option (room_hz) is on.
                layerNames.Add(string.Format("{0}_HZ", calcType));
            }

            DeleteLayersWithEntities(layerNames, "Room Solids");
        }

        private void tsmItem_ClearAmnSolids_Click(object sender, EventArgs e)
        {
            // Amenity solids are cleared by this one fixed layer name.
            List<string> layerNames = new List<string>() { "AMENITY" };
            // Unlike the window and room handlers, this one ignores the supported types and uses
            // the literal layer "AMENITY".
            DeleteLayersWithEntities(layerNames, "Amenity Solids");
        }

        private void tsmItem_ClearAllSolids_Click(object sender, EventArgs e)
        {
            // Each handler runs its own transaction, so one group can fail while the others are
            // still cleared.
            tsmItem_ClearWinSolids_Click(sender, e);
            tsmItem_ClearRoomSolids_Click(sender, e);
            tsmItem_ClearAmnSolids_Click(sender, e);
        }

        protected virtual void tsmItem_ClearWinLabels_Click(object sender, EventArgs e)
        {
            // Unlike the solid handlers, labels are found by scanning the drawing's current layer
            // names, so only layers that exist are passed on.
            var layersToDelete = new List<string>();

            // When nothing matches, DeleteLayersWithEntities still runs with an empty list and
            // reports zero jobs.
            List<string> currLayerNames = uiBase.EntityBll.GetAllLayerNames();
            List<string> winLayerNames = new List<string>() { "_Window_Label" };
            foreach (CalculationType ct in txtBll.SupportedWindowLabelCalcTypes)
                winLayerNames.Add($"_{ct.ToString()}_Label");

            // This is a substring match, so any layer whose name contains a pattern such as
            // "_VSC_Label" is deleted, including layers with a prefix or suffix around it.
            foreach (var layerName in currLayerNames)
            {
                if (winLayerNames.Any(layerName.Contains))
                    layersToDelete.Add(layerName);                    
            }

            DeleteLayersWithEntities(layersToDelete, "Window Labels");
        }

        protected virtual void tsmItem_ClearRoomLabels_Click(object sender, EventArgs e)
        {
            var layersToDelete = new List<string>();

            List<string> currLayerNames = uiBase.EntityBll.GetAllLayerNames();
            // "_Room_Label" is the base pattern. Every supported room label type adds one more
            // pattern.
            List<string> roomLayerNames = new List<string>() { "_Room_Label" };
            foreach (CalculationType ct in txtBll.SupportedRoomLabelCalcTypes)
            {
                // APSHSub room labels live on a layer named with "APSH_Room" rather than the enum
                // name, so the pattern has to match that layer name.
                string labelCalcType = ct == CalculationType.APSHSub ? "APSH_Room" : ct.ToString();
                roomLayerNames.Add($"_{labelCalcType}_Label");
            }

            foreach (var layerName in currLayerNames)
            {
                if (roomLayerNames.Any(layerName.Contains))
                    layersToDelete.Add(layerName);
            }

            DeleteLayersWithEntities(layersToDelete, "Room Labels");
        }

        protected virtual void tsmItem_ClearAmnLabels_Click(object sender, EventArgs e)
        {
            var layersToDelete = new List<string>();

            List<string> currLayerNames = uiBase.EntityBll.GetAllLayerNames();
            // "_Amenity_Area_Label" does not contain "_Amenity_Label" as a substring, so both
            // patterns have to be listed.
            List<string> amnLayerNames = new List<string>() { "_Amenity_Label", "_Amenity_Area_Label" };

            foreach (var layerName in currLayerNames)
            {
                if (amnLayerNames.Any(layerName.Contains))
                    layersToDelete.Add(layerName);
            }

            DeleteLayersWithEntities(layersToDelete, "Amenity Labels");
        }

        private void tsmItem_ClearAllLabels_Click(object sender, EventArgs e)
        {
            // Runs the window, room and amenity label clears in that order. Each one opens and
            // commits its own transaction.
            tsmItem_ClearWinLabels_Click(sender, e);
            tsmItem_ClearRoomLabels_Click(sender, e);
            tsmItem_ClearAmnLabels_Click(sender, e);
        }

        /// <summary>
        /// Gathers the entity ids from every named layer, deletes those entities and then the
        /// layers themselves, all in one transaction. type is the readable group name used in the
        /// progress and error messages.
        /// </summary>
        private void DeleteLayersWithEntities(List<string> layerNames, string type)
        {
            try
            {
                // Every lookup and deletion below passes conn, so all of them belong to this
                // transaction.
                conn.StartTransaction();

                // Each layer counts twice because deleting the entities and then the layers is
                // treated as a second half of the job. Only the first half reports progress here.
                var reportArgs = new ReportArgs { Message = $"Deleting {type}", TotalJobs = layerNames.Count * 2 };

                // For example, three layer names give TotalJobs 6, but the loop below reports
                // progress only three times.
                OnReportStarted(this, reportArgs);
                var entities = new List<ID>();
                foreach (var layerName in layerNames)
                {
                    // An empty or missing result adds nothing, and that layer's name is still
                    // passed to DeleteLayer.
                    var layerEntities = uiBase.EntityBll.GetEntitiesByLayer(layerName, conn);

                    if (layerEntities.HasElement())
                        entities.AddRange(layerEntities);

                    // Progress is reported once per layer, whether or not the layer held any
                    // entities.
                    OnReportProgress(this, reportArgs);
                }

                // Entities are deleted before their layers, since a layer that still holds
                // entities may not be removable. Both steps share one transaction.
                uiBase.EntityBll.DeleteEntity(entities.ToArray(), conn);
                // The whole name list is passed, including layers that held no entities.
                uiBase.EntityBll.DeleteLayer(layerNames, conn);
                // Any exception before this line skips the commit and goes to the message box
                // below.
                conn.CommitTransaction();
            }
            catch (Exception ex)
            {
                // type fills the first placeholder, so clearing window labels fails with "Unable
                // to delete Window Labels".
                string message = string.Format("Unable to delete {0}\nError: {1}", type, ex.Message);
                MessageBox.Show(this, message, "Delete Label", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // The connection is disposed after every call. Each later method starts its own
                // transaction on the same conn field, so a later StartTransaction depends on the
                // DAL being reusable after Dispose.
                conn?.Dispose();

                // Focus goes back to the drawing window whether the delete succeeded or failed.
                Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
                // Ends the progress report started above. It is called with null arguments on both
                // success and failure.
                OnReportCreated(this, null);
            }
        }

        /// <summary>
        /// Any change to an entity makes the current selection stale, so the actions are blocked
        /// until the user selects again.
        /// </summary>
        public void Events_EntityUpdated(object sender, EntityArgs args)
        {
            // Disable button to avoid Recalc clash
            EnableButtons(false);
        }

        /// <summary>
        /// Toggles only the four action buttons. The Select, Clear and Remove buttons are never
        /// disabled by this form.
        /// </summary>
        private void EnableButtons(bool enabled)
        {
            button_AddLabels.Enabled = enabled;
            button_AddSolids.Enabled = enabled;
            button_ShowCalcPoints.Enabled = enabled;
            button_ShowWinNormals.Enabled = enabled;
        }
        #region Control Events
        
        /// <summary>
        /// Select Room and/or Window(s) and Highlight them
        /// </summary>
        private void button_Select_Click(object sender, EventArgs e)
        {
            try
            {
                // Focus moves to the drawing before the prompt, so the user can pick entities
                // there.
                Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
                List<ComputableEntity> cEntities = new List<ComputableEntity>();
                if (rdbtn_Win.Checked)
                {
                    // The returned list replaces any earlier window selection. A null or empty
                    // result leaves cEntities empty, and the count then shows blank.
                    tmpWins = uiBase.WindowBll.GetFromCommand("\nSelect windows", true);

                    if (tmpWins?.Count > 0) cEntities = tmpWins.ToComputableEntity();
                }
                else if (rdbtn_Room.Checked)
                {
                    // The room list replaces the earlier room selection in the same way.
                    tmpRooms = uiBase.RoomBll.GetFromCommand("\nSelect rooms", false, true);

                    if (tmpRooms?.Count > 0) cEntities = tmpRooms.ToComputableEntity();
                }
                else if (rdbtn_Amnt.Checked)
                {
                    tmpAmnts = uiBase.AmenityBll.GetFromCommand("\nSelect amenities", true);

                    if (tmpAmnts?.Count > 0) cEntities = tmpAmnts.ToComputableEntity();
                }

                

                HighlightSelectedEntities(cEntities);
            }
            catch (Exception ex)
            {
                // The caption covers only Room and Window by name, so an amenity error is titled
                // "Select Entity".
                string caption = string.Format("Select {0}", rdbtn_Room.Checked ? "Room" : (rdbtn_Win.Checked ? "Window" : "Entity"));
                MessageBox.Show(this, ex.Message.ToString(), caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Takes every entity of the checked type without a prompt, then uses the same highlight
        /// and button logic as Select.
        /// </summary>
        private void button_SelectAll_Click(object sender, EventArgs e)
        {
            List<ComputableEntity> cEntities = new List<ComputableEntity>();

            if (rdbtn_Win.Checked)
            {
                // Replaces tmpWins with the full list from WindowBll.
                tmpWins = uiBase.WindowBll.GetAll();

                if (tmpWins?.Count > 0) cEntities = tmpWins.ToComputableEntity();
            }
            else if (rdbtn_Room.Checked)
            {
                tmpRooms = uiBase.RoomBll.GetAll();

                if (tmpRooms?.Count > 0) cEntities = tmpRooms.ToComputableEntity();
            }
            else if (rdbtn_Amnt.Checked)
            {
                tmpAmnts = uiBase.AmenityBll.GetAll();

                if (tmpAmnts?.Count > 0) cEntities = tmpAmnts.ToComputableEntity();
            }

            HighlightSelectedEntities(cEntities);
        }

        /// <summary>
        /// Shows the count, highlights the entities, and enables the buttons allowed for the
        /// checked type. The Window type keeps all four.
        /// </summary>
        private void HighlightSelectedEntities(List<ComputableEntity> entities)
        {
            int count = entities.Count;
            // A zero count shows a blank rather than 0, and the buttons stay as they were.
            UpdateStatusBarLabel("Count: " + (count > 0 ? count.ToString() : " "));
            if (count > 0)
            {
                // The highlight stays on until an action or form closing calls UnHighLight.
                uiBase.EntityBll.HighLight(entities);

                // All four buttons are enabled first, and the lines below turn off the ones the
                // current type does not support.
                EnableButtons(true);
                // Rooms cannot show window normals, and amenities support neither normals nor
                // calculation points.
                if ((rdbtn_Room.Checked))
                {
                    button_ShowWinNormals.Enabled = false;
                }
                else if (rdbtn_Amnt.Checked)
                {
                    button_ShowWinNormals.Enabled =
                    button_ShowCalcPoints.Enabled =
                    false;
                }
            }
        }

        /// <summary>
        /// Checks that a label name can be built, runs the label method for the checked type, then
        /// resets the highlight and buttons.
        /// </summary>
        private void button_AddLabels_Click(object sender, EventArgs e)
        {
            

            // For example, with only Room Use ticked, the check below fails and no label is added.
            if (VisibleControls.Contains(groupBox_Properties))
            {
                // This is only enforced when the properties group is shown. Room Use and Window
                // Room Ref do not count toward the required label name.
                if(!checkBox_BuildingRef.Checked && !checkBox_FloorRef.Checked && !checkBox_EntityRef.Checked && !checkBox_Attribute.Checked)
                {
                    string message = "Label name is not valid. Please select any of the building, floor, reference or attribute.";
                    MessageBox.Show(this, message, "Labels", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }
            
            // The button is disabled only for this run. Each add method catches its own errors, so
            // the re-enable at the end always runs.
            button_AddLabels.Enabled = false;
            // The same world-UCS reset comes before adding solids and showing calculation points.
            uiBase.EntityBll.SetUCSToWorld();
            // Label layer colours and cached results are reset so each run starts fresh.
            txtBll.ResetLabelLayerColors();
            txtBll.ResetCalcTypeResultObjects();

            // Exactly one branch runs. Only the Room branch can go on to window labels as a second
            // step.
            if (rdbtn_Win.Checked)
                AddWindowLabels();
            else if (rdbtn_Room.Checked)
            {
                // When APSH is ticked, AddRoomLabels loads each room's windows inside its
                // transaction, which the window step below reuses.
                AddRoomLabels();

                // tmpRooms is checked after AddRoomLabels, while Room is still checked, so the
                // list has not yet been cleared by the switch inside AddWindowLabels.
                if (checkBox_AddWindowLabels.Checked && tmpRooms.HasElement())
                {
                    uiBase.EntityBll.UnHighLight();
                    // Room labels unhighlight first, and tmpWins is rebuilt only from the windows
                    // of the selected rooms. Any earlier window selection is dropped.
                    tmpWins = new List<Window>();

                    // When APSH is selected, AddRoomLabels has already loaded each room's windows,
                    // so loading them again is skipped.
                    if (!IsCalcTypeSelected(EntityType.Room, CalculationType.APSH))
                        uiBase.RoomBll.GetWindows(tmpRooms);

                    // Rooms without windows add nothing. If no window is found at all,
                    // AddWindowLabels returns at once.
                    foreach (Room room in tmpRooms)
                    {
                        foreach (Window win in room.Windows) 
                            tmpWins.Add(win);
                    }
                    
                    AddWindowLabels();
                }
            }
            else if(rdbtn_Amnt.Checked)
                AddAmenityLabels();
                
            // Clears the highlight whatever the add methods did, including when they reported an
            // error.
            uiBase.EntityBll.UnHighLight();
            // After a Room run with window labels, the tab switches inside AddWindowLabels have
            // cleared both tmpRooms and tmpWins, so a further action needs a new selection.
            EnableButtons(true);
            
            // This repeats the per-type narrowing from HighlightSelectedEntities. If a window pass
            // failed, the form is still on the Window tab, so all four stay enabled.
            if ((rdbtn_Room.Checked))
            {
                button_ShowWinNormals.Enabled = false;
            }
            else if (rdbtn_Amnt.Checked)
            {
                button_ShowWinNormals.Enabled =
                button_ShowCalcPoints.Enabled =
                false;
            }
        }

        /// <summary>
        /// Virtual so subclasses can change how window labels are built. It is called from the
        /// Window tab, and from the Room tab when Add Window Labels is ticked.
        /// </summary>
        protected virtual void AddWindowLabels()
        {
            // An empty selection returns before any report is started or any transaction is
            // opened.
            if (tmpWins.HasNoElement()) return;

            // One job per window. CurrentJob is advanced after each progress report.
            var reportArgs = new ReportArgs
            {
                Message = "Adding Windows labels",
                TotalJobs = tmpWins.Count,
                DisplayPopupMessage = true
            };

            OnReportStarted(this, reportArgs);

            // Holds the id of the window being labelled, so the error message names the one that
            // failed. It stays empty if the failure happens before the loop.
            var winUniqueId = string.Empty;
            try
            {               
                conn.StartTransaction();

                bool changedToWindow = false;
                // Labels added from the Room tab go through here too. The Window radio button is
                // turned on for the run, which fires rdbtn_Win_CheckedChanged and so loads the
                // saved window options into the shared controls. The labelDetails built below
                // therefore uses the window settings, as the AddWindowLabels tooltip says.
                if (rdbtn_Room.Checked && !rdbtn_Win.Checked)
                {
                    // Remembers the switch, so the Room tab can be restored after a successful
                    // run.
                    changedToWindow = true;
                    // Checking Window unchecks Room, so rdbtn_Room_CheckedChanged saves the room
                    // options and clears tmpRooms. Keep the copy of the windows in tmpWins before
                    // this point.
                    rdbtn_Win.Checked = true;
                }

                // Text height and offset go in as raw text, so any parsing is left to TextBll.
                // Existing needs both its box and the project's neighbour analysis flag.
                var labelDetails = new LabelDetails
                {
                    textHeight = textBox_TextHeight.Text,
                    offset = textBox_Offset.Text,
                    font = comboBox_Font.Text,
                    buildingRef = checkBox_BuildingRef.Checked,
                    floorRef = checkBox_FloorRef.Checked,
                    idRef = checkBox_EntityRef.Checked,
                    flatNo = checkBox_Attribute.Checked,
                    roomRef = checkBox_WinRoomRef.Checked,
                    annotative = checkBox_Annotative.Checked,
                    showFailures = checkBox_ShowFailures.Checked,
                    backMask = checkBox_Mask.Checked,
                    horizontal = checkBox_HorizontalText.Checked,
                    existing = checkBox_Existing.Checked && ProjectDetails.Instance.NeighbourAnalysis,
                    proposed = checkBox_Proposed.Checked,
                    hidePrefixes = checkBox_HidePrefixes.Checked
                };
                
                labelDetails.viewType = viewType;
                // Only the ticked window calc types produce label rows.
                labelDetails.SelectedCalcTypes = GetSelectedCalcTypes(EntityType.Window);

                // ignoreNF is read here but not used in this method.
                bool ignoreNF = ProjectDetails.Instance.IgnoreNorthFace;

                if (labelDetails.roomRef)
                {
                    // Links each window to its room within the transaction, so the room reference
                    // can be printed on the label.
                    uiBase.WindowBll.SetRoom(uiBase.RoomBll, tmpWins, conn, true);
                }
                // A set, so a layer named by many windows is deleted only once.
                var layerNamesToPurge = new HashSet<string>();

                // Calc window label height once rather than for each window
                var refRowsHeight = txtBll.GetRefRowsHeight(labelDetails);

                foreach (var win in tmpWins)
                {
                    winUniqueId = win.UniqueId;
                    // Each window's label is built with the shared details and the precomputed
                    // reference row height.
                    txtBll.CreateWindowLabel(win, labelDetails, refRowsHeight, conn);
                    layerNamesToPurge.UnionWith(win.LayersToPurge);
                    // The names are cleared after copying, so a later run on the same window
                    // objects does not purge them again.
                    win.LayersToPurge.Clear();

                    OnReportProgress(this, reportArgs);
                    reportArgs.CurrentJob++;
                }

                // Focus returns to the drawing before the screen refresh.
                Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
                uiBase.EntityBll.RefreshScreen();
                // Layers are purged only after every label exists and the screen has been
                // refreshed, and the purge runs in the same transaction as the labels.
                uiBase.EntityBll.DeleteLayer(layerNamesToPurge.ToList(), conn);

                UpdateStatusBarLabel("Window labels added successfully.");

                // Switching back loads the room options again and clears tmpWins. This only runs
                // on success; after an exception the dialog stays on the Window tab.
                if (changedToWindow)
                    rdbtn_Room.Checked = true;

                // The commit comes after the switch back, so any save the radio handlers do is
                // part of the successful path.
                conn.CommitTransaction();
                // Closes the progress report only after the commit.
                OnReportCreated(this, reportArgs);
                
            }
            catch (Exception ex)
            {
                // The commit is skipped. The error carries the id of the last window started.
                reportArgs.ErrorMessage = $"Cannot add Window label: {winUniqueId}\nError: {ex.Message}";
                OnReportError(this, reportArgs);
            }
            finally
            {
                // The connection is disposed on both success and failure.
                conn?.Dispose();
            }
        }

        /// <summary>
        /// Virtual. Builds room labels for tmpRooms in one transaction, and the caller may chain
        /// window labels after it.
        /// </summary>
        protected virtual void AddRoomLabels()
        {
            if (tmpRooms.HasNoElement()) return;

            var reportArgs = new ReportArgs
            {
                Message = "Adding Room labels",
                TotalJobs = tmpRooms.Count,
                DisplayPopupMessage = true
            };

            OnReportStarted(this, reportArgs);
            
            // Holds the id of the current room for the error message, like winUniqueId in the
            // window path.
            var roomUniqueId = string.Empty;
            try
            {               
                conn.StartTransaction();

                // Unlike the window details, these carry room use and the DF/SDA median, area and
                // extra room reference options. Horizontal text and window room reference are not
                // set.
                var labelDetails = new LabelDetails
                {
                    textHeight = textBox_TextHeight.Text,
                    offset = textBox_Offset.Text,
                    font = comboBox_Font.Text,
                    buildingRef = checkBox_BuildingRef.Checked,
                    floorRef = checkBox_FloorRef.Checked,
                    idRef = checkBox_EntityRef.Checked,
                    roomUse = checkBox_RoomUse.Checked,
                    flatNo = checkBox_Attribute.Checked,
                    annotative = checkBox_Annotative.Checked,
                    showFailures = checkBox_ShowFailures.Checked,
                    backMask = checkBox_Mask.Checked,
                    existing = checkBox_Existing.Checked && ProjectDetails.Instance.NeighbourAnalysis,
                    proposed = checkBox_Proposed.Checked,
                    hidePrefixes = checkBox_HidePrefixes.Checked,
                    showDFSDAMedian = checkBox_ShowMedianDFSDA.Checked,
                    showDFSDAArea = checkBox_ShowAreaDFSDA.Checked,
                    extraRoomRefLabel = checkBox_ExtraRoomRefLabel.Checked
                };

                labelDetails.viewType = viewType;
                // Only the ticked room calc types produce label rows.
                labelDetails.SelectedCalcTypes = GetSelectedCalcTypes(EntityType.Room);

                // Filled from each room's LayersToPurge and deleted in one call after every label
                // is drawn.
                var layerNamesToPurge = new HashSet<string>();

                // APSH room labels need window data and below-area values. If any window fails,
                // the whole run is aborted before any label is drawn, and the count of failures
                // goes in the message.
                if (labelDetails.IsSelected(CalculationType.APSH))
                {
                    // Uses conn, so the windows are loaded inside this transaction.
                    // button_AddLabels_Click relies on this to skip a second load.
                    uiBase.RoomBll.GetWindows(tmpRooms, conn);

                    // The window business layer is passed in to compute each window's below-area
                    // value. The return value is the number of failures.
                    int windowsBelowArea = uiBase.RoomBll.GetWindowsBelowArea(tmpRooms, uiBase.WindowBll);

                    // The exception is caught below and reported, and the transaction is not
                    // committed.
                    if (windowsBelowArea > 0)
                        throw new Exception(string.Format("Could not get below area for {0} windows. See log file for details.", windowsBelowArea));
                }

                // Calc room label height once rather than for each room
                var refRowsHeight = txtBll.GetRefRowsHeight(labelDetails);

                // The regulation is read once from the project climate settings and passed to
                // every room label.
                var regulation = ProjectDetails.Instance.ClimateDaylighting.Regulation;
                foreach (var room in tmpRooms)
                {
                    roomUniqueId = room.UniqueId;

                    // Each room's label is built with the regulation, the shared details and the
                    // precomputed row height.
                    txtBll.CreateRoomLabel(room, regulation, labelDetails, refRowsHeight, conn);
                    layerNamesToPurge.UnionWith(room.LayersToPurge);
                    // Cleared after copying, as in the window path.
                    room.LayersToPurge.Clear();

                    OnReportProgress(this, reportArgs);
                    reportArgs.CurrentJob++;
                }

                Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
                uiBase.EntityBll.RefreshScreen();
                // Purged in the same transaction as the labels, after the screen refresh.
                uiBase.EntityBll.DeleteLayer(layerNamesToPurge.ToList(), conn);
                UpdateStatusBarLabel("Room labels added successfully.");

                // Reached only when every room was labelled and the purge succeeded.
                conn.CommitTransaction();
                OnReportCreated(this, reportArgs);
            }
            catch (Exception ex)
            {
                reportArgs.ErrorMessage = $"Cannot add Room label: {roomUniqueId}\nError: {ex.Message}";
                OnReportError(this, reportArgs);
            }
            finally
            {
                conn?.Dispose();
            }
        }

        /// <summary>
        /// Virtual. Builds amenity labels for tmpAmnts. Unlike the room and window paths, it sets
        /// no viewType and purges no layers.
        /// </summary>
        protected virtual void AddAmenityLabels()
        {
            if (tmpAmnts.HasNoElement()) return;

            var reportArgs = new ReportArgs
            {
                Message = "Adding Amenity labels",
                TotalJobs = tmpAmnts.Count,
                DisplayPopupMessage = true
            };

            OnReportStarted(this, reportArgs);
     
            var amnUniqueId = string.Empty;
            try
            {
                conn.StartTransaction();

                // The amenity details add showAmenityArea and carry no horizontal, room use or
                // room reference options.
                var labelDetails = new LabelDetails()
                {
                    textHeight = textBox_TextHeight.Text,
                    offset = textBox_Offset.Text,
                    font = comboBox_Font.Text,
                    buildingRef = checkBox_BuildingRef.Checked,
                    floorRef = checkBox_FloorRef.Checked,
                    idRef = checkBox_EntityRef.Checked,
                    annotative = checkBox_Annotative.Checked,
                    showFailures = checkBox_ShowFailures.Checked,
                    backMask = checkBox_Mask.Checked,
                    existing = checkBox_Existing.Checked && ProjectDetails.Instance.NeighbourAnalysis,
                    proposed = checkBox_Proposed.Checked,
                    hidePrefixes = checkBox_HidePrefixes.Checked,
                    showAmenityArea = checkBox_ShowAmenityArea.Checked
                };

                // The amenity group has only the AMENITY box, so this set holds that one type or
                // nothing.
                labelDetails.SelectedCalcTypes = GetSelectedCalcTypes(EntityType.Amenity);

                // Calc amenity label height once rather than for each amenity
                var refRowsHeight = txtBll.GetRefRowsHeight(labelDetails);

                foreach (var amn in tmpAmnts)
                {
                    amnUniqueId = amn.UniqueId;
                    // Each amenity's label is built with the shared details and the row height.
                    txtBll.CreateAmenityLabel(amn, labelDetails, refRowsHeight, conn);

                    OnReportProgress(this, reportArgs);
                    reportArgs.CurrentJob++;
                }
                // The status line is updated before the refresh and the commit.
                UpdateStatusBarLabel("Amenity labels added successfully.");

                Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
                uiBase.EntityBll.RefreshScreen();
                
                // Reached only when every amenity was labelled.
                conn.CommitTransaction();
                OnReportCreated(this, reportArgs);
            }
            catch (Exception ex)
            {
                reportArgs.ErrorMessage = $"Cannot add amenity label: {amnUniqueId}\nError: {ex.Message}";
                OnReportError(this, reportArgs);
            }
            finally
            {
                // Amenity paths call Dispose(false), while the others use Dispose().
                conn?.Dispose(false);
            }
        }

        #endregion

        #region ComboBox

        /// <summary>
        /// Owner-draw handler for the font combo, wired in InitializeComponent.
        /// </summary>
        private void comboBox_Font_DrawItem(object sender, DrawItemEventArgs e)
        {
            // The owner-draw event fires with index -1 while the list is empty, such as during
            // load.
            if (e.Index < 0) return; // if this line is omitted, an error is raised when the form is loaded
            // Draws the normal or selected background, depending on the item state.
            e.DrawBackground();
            // Every item is drawn in black in the control's font, so the entries do not show their
            // own typefaces.
            e.Graphics.DrawString(comboBox_Font.Items[e.Index].ToString(), e.Font, Brushes.Black, e.Bounds);

            // The full font name is also shown in the tooltip beside the highlighted entry,
            // because the drop-down list is wider than the 99 px combo box.
            if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                // Show the Tool Tip beside the selected item
                toolTip.Show(comboBox_Font.Items[e.Index].ToString(), comboBox_Font, e.Bounds.Right + 10, e.Bounds.Bottom + 4);
            }
        }

        private void comboBox_Font_DropDownClosed(object sender, EventArgs e)
        {
            // Hides the tooltip that DrawItem left showing for the last highlighted entry.
            toolTip.Hide(comboBox_Font);
        }
        #endregion

        #region Label Details

        /// <summary>
        /// Options are saved per entity type to "&lt;Type&gt;Lbl.UIN" under the temp folder, using
        /// protobuf. The saved object is returned so the caller can cache it; null means saving
        /// failed.
        /// </summary>
        private LabelDetails SaveDetails(EntityType entityType)
        {
            try
            {
                // Every option control is saved whatever the type, including ones hidden for it.
                // Only SelectedCalcTypes depends on entityType. Existing is stored as ticked even
                // when neighbour analysis is off.
                LabelDetails labelDetails = new LabelDetails
                {
                    buildingRef = checkBox_BuildingRef.Checked,
                    floorRef = checkBox_FloorRef.Checked,
                    roomUse = checkBox_RoomUse.Checked,
                    flatNo = checkBox_Attribute.Checked,
                    idRef = checkBox_EntityRef.Checked,
                    backMask = checkBox_Mask.Checked,
                    horizontal = checkBox_HorizontalText.Checked,
                    annotative = checkBox_Annotative.Checked,
                    textHeight = textBox_TextHeight.Text,
                    offset = textBox_Offset.Text,
                    existing = checkBox_Existing.Checked,
                    proposed = checkBox_Proposed.Checked,
                    font = comboBox_Font.Text,
                    showFailures = checkBox_ShowFailures.Checked,
                    hidePrefixes = checkBox_HidePrefixes.Checked,
                    room_hz = checkBox_RoomSolids.Checked,
                    extraRoomRefLabel = checkBox_ExtraRoomRefLabel.Checked,
                    roomRef = checkBox_WinRoomRef.Checked,
                    showDFSDAMedian = checkBox_ShowMedianDFSDA.Checked,
                    showDFSDAArea = checkBox_ShowAreaDFSDA.Checked,
                    showAmenityArea = checkBox_ShowAmenityArea.Checked,
                    SelectedCalcTypes = GetSelectedCalcTypes(entityType)
                };

                // For example, ROOM becomes "Room", giving "RoomLbl.UIN". LoadDetails builds the
                // same path.
                string className = entityType.ToString().FirstLetterToUpperCase();

                // CreateDirectory does nothing when the folder already exists, so the save can run
                // every time.
                var dir = Path.Combine(Helper.GetTempFolder(), "UserInput", "Labels");
                Directory.CreateDirectory(dir);
                // For example, the Window type gives "WindowLbl.UIN" in the Labels folder.
                string pathToXml = Path.Combine(dir, string.Format("{0}Lbl.UIN", className));

                // The object is written with the ProtoBufHelper serializer and returned to the
                // radio handler for the session cache.
                ProtoBufHelper.SerializeX(labelDetails, pathToXml);
                return labelDetails;
            }
            catch (Exception ex)
            {
                // A failure is shown to the user, and the null return clears that type's cache.
                MessageBox.Show(this, "Saving user input data: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Empty hook called at the end of every LoadDetails, so subclasses can adjust options
        /// after they are loaded.
        /// </summary>
        protected virtual void OnLoadDetailsFixOptions() { }

        /// <summary>
        /// A cached object from earlier in this session is used first, and only a null cache reads
        /// the file. The ref lets the caller keep the result.
        /// </summary>
        private void LoadDetails(EntityType entityType, ref LabelDetails labelDetails)
        {
            try
            {
                // A null result from reading the file means nothing has been saved yet for this
                // type, so the defaults in the else branches apply.
                if (labelDetails == null)
                {
                    string className = entityType.ToString().FirstLetterToUpperCase();
                    string pathToXml = Path.Combine(Helper.GetTempFolder(), "UserInput", "Labels", string.Format("{0}Lbl.UIN", className));
                    // The same folder and file name that SaveDetails writes.
                    labelDetails = ProtoBufHelper.DeSerializeX<LabelDetails>(pathToXml);
                }
                
                if (labelDetails != null)
                {
                    // Pushes every saved value into the shared controls. Controls not assigned
                    // here keep whatever the previous type left in them.
                    checkBox_BuildingRef.Checked = labelDetails.buildingRef;
                    checkBox_FloorRef.Checked = labelDetails.floorRef;
                    checkBox_RoomUse.Checked = labelDetails.roomUse;
                    checkBox_Attribute.Checked = labelDetails.flatNo;
                    checkBox_EntityRef.Checked = labelDetails.idRef;
                    checkBox_Mask.Checked = labelDetails.backMask;
                    textBox_TextHeight.Text = labelDetails.textHeight;
                    textBox_Offset.Text = labelDetails.offset;
                    checkBox_Existing.Checked = labelDetails.existing;
                    checkBox_Proposed.Checked = labelDetails.proposed;
                    comboBox_Font.Text = labelDetails.font;
                    checkBox_RoomSolids.Checked = labelDetails.room_hz;
                    checkBox_WinRoomRef.Checked = labelDetails.roomRef;
                    checkBox_ExtraRoomRefLabel.Checked = labelDetails.extraRoomRefLabel;
                    checkBox_ShowAmenityArea.Checked = labelDetails.showAmenityArea;  

                    // Check all boxes associated with an entity type
                    if (calcTypesByEntityType.ContainsKey(entityType))
                    {
                        foreach (var calcTypeCheckBoxPair in calcTypesByEntityType[entityType])
                        {
                            // Every box of this type is set, so boxes whose type is not in the
                            // saved set are unticked.
                            calcTypeCheckBoxPair.Value.Checked = labelDetails.IsSelected(calcTypeCheckBoxPair.Key);
                        }
                    }

                    // Setting this fires checkBox_Annotative_CheckedChanged, which enables or
                    // disables horizontal text before its saved value is applied below.
                    checkBox_Annotative.Checked = labelDetails.annotative;
                    checkBox_ShowFailures.Checked = labelDetails.showFailures;
                    checkBox_HidePrefixes.Checked = labelDetails.hidePrefixes;

                    checkBox_HorizontalText.Checked = labelDetails.horizontal;
                    checkBox_ShowMedianDFSDA.Checked = labelDetails.showDFSDAMedian;
                    checkBox_ShowAreaDFSDA.Checked = labelDetails.showDFSDAArea;
                }
                else if (entityType == EntityType.Room)
                {
                    // With no saved Room options, both DF/SDA display options default to ticked
                    // and the offset comes from roomLabelOffset. Other controls keep the previous
                    // type's values.
                    checkBox_ShowAreaDFSDA.Checked =
                    checkBox_ShowMedianDFSDA.Checked = true;
                    textBox_Offset.Text = roomLabelOffset.ToString();
                }
                else if (entityType == EntityType.Window)
                {
                    // With no saved Window options, only the offset is reset, from
                    // windowLabelOffset.
                    textBox_Offset.Text = windowLabelOffset.ToString();
                }

                // Subclasses can override options after loading, saved or not, for example to hide
                // ones they do not support.
                OnLoadDetailsFixOptions();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Saving user input data: " + ex.Message);
            }

            // The selection was cleared when the type changed, so the count display is reset.
            UpdateStatusBarLabel("Count: ");
        }
        #endregion

        #region RadioButton

        /// <summary>
        /// Runs both when Window becomes checked and when it is unchecked. Because the types share
        /// controls, the type being left must save its values before the new type loads over them.
        /// </summary>
        private void rdbtn_Win_CheckedChanged(object sender, EventArgs e)
        {
            if (rdbtn_Win.Checked)
            {
                LoadDetails(EntityType.Window, ref winLabelDetails);
                // The newly shown type's list was cleared when it was last left, so the actions
                // wait for a new selection.
                EnableButtons(false);
                ToggleControlsForEntityType(EntityType.Window);
            }
            else
            {
                // Leaving a type drops its selection and saves its options. When the form has
                // failed to initialise nothing is saved, so bad state is not written to file.
                if (tmpWins?.Count > 0) tmpWins.Clear();
                // The cache takes the saved object, or null when saving failed.
                if (!initError) winLabelDetails = SaveDetails(EntityType.Window);
            }
        }

        private void rdbtn_Room_CheckedChanged(object sender, EventArgs e)
        {
            // add windows labels checkbox visible for only room tab
            checkBox_AddWindowLabels.Visible = rdbtn_Room.Checked;

            if (rdbtn_Room.Checked)
            {
                // roomLabelDetails is passed by ref, so a first load from file is kept in the
                // cache.
                LoadDetails(EntityType.Room, ref roomLabelDetails);
                EnableButtons(false);
                ToggleControlsForEntityType(EntityType.Room);
            }
            else
            {
                if (tmpRooms?.Count > 0) tmpRooms.Clear();
                // Also runs when AddWindowLabels switches to the Window tab during a Room run.
                if (!initError) roomLabelDetails = SaveDetails(EntityType.Room);
            }
        }

        private void rdbtn_Amnt_CheckedChanged(object sender, EventArgs e)
        {
            if (rdbtn_Amnt.Checked)
            {
                // Loads the Amenity options from the cache or the file into the shared controls.
                LoadDetails(EntityType.Amenity, ref amntLabelDetails);
                EnableButtons(false);
                ToggleControlsForEntityType(EntityType.Amenity);
            }
            else
            {
                if (tmpAmnts?.Count > 0) tmpAmnts.Clear();
                // Saves the Amenity options when another type is chosen, unless initialisation
                // failed.
                if (!initError) amntLabelDetails = SaveDetails(EntityType.Amenity);
            }
        }

        /// <summary>
        /// Toggles Check Boxes on the form
        /// </summary>
        /// <param name="entityType">The selected entity type</param>
        private void ToggleControlsForEntityType(EntityType entityType)
        {
            // Show only the corresponding group box for the selected entity type, and hide the others
            foreach (var pair in groupBoxesByEntityType)
                pair.Value.Visible = pair.Key == entityType;

            // Only windows can print a room reference.
            checkBox_WinRoomRef.Visible = entityType == EntityType.Window;
            // Horizontal text shows only for windows, and only when the form lists it among
            // VisibleControls.
            checkBox_HorizontalText.Visible = VisibleControls.Contains(checkBox_HorizontalText) && entityType == EntityType.Window;
            checkBox_RoomSolids.Visible = entityType == EntityType.Room;
            checkBox_RoomUse.Visible = entityType == EntityType.Room;
            // The attribute option is hidden only for amenities.
            checkBox_Attribute.Visible = !(entityType == EntityType.Amenity);
            checkBox_ShowMedianDFSDA.Visible = entityType == EntityType.Room;
            checkBox_ShowAreaDFSDA.Visible = entityType == EntityType.Room;
            checkBox_ExtraRoomRefLabel.Visible = entityType == EntityType.Room;
            checkBox_ShowAmenityArea.Visible = entityType == EntityType.Amenity;

            // Offset is shown for windows, and for rooms only when a subclass keeps
            // roomLabelOffsetUsed true.
            label_offset.Visible = textBox_Offset.Visible = (entityType == EntityType.Window || (entityType == EntityType.Room && roomLabelOffsetUsed));
            

            int x, y;

            // The properties are located in a single row to save space, and properties can become visible or hidden
            // depending upon the entity type, so we manually calculate the locations
            x = propertiesCheckBoxes[0].Location.X;
            // For example, on the Room tab the attribute box stays at x 223, and room use moves to
            // 223 + 65 + 3 = 291 when the attribute box is 65 px wide.
            y = propertiesCheckBoxes[0].Location.Y;

            foreach (CheckBox checkBox in propertiesCheckBoxes)
            {
                if(checkBox.Visible)
                {
                    checkBox.Location = new Point(x, y);
                    // Each visible box is placed 3 px after the previous box's width. Hidden boxes
                    // take no space.
                    x += checkBox.Width + 3;
                }
            }

            // Similarly, the settings can also become visible or hidden, so a single column structure is best
            x = settingsCheckBoxes[0].Location.X;
            // The first settings box's y is the starting row, even when that box is hidden on the
            // current tab.
            y = settingsCheckBoxes[0].Location.Y;

            foreach(CheckBox checkBox in settingsCheckBoxes)
            {
                if(checkBox.Visible)
                {
                    checkBox.Location = new Point(x, y);
                    // For example, three visible boxes 17 px tall land at y 19, 41 and 63.
                    y += checkBox.Height + 5;
                }
            }
        }
        #endregion

        #region Solids

        /// <summary>
        /// Checks Existing and Proposed, runs the solid method for the checked type, then clears
        /// the highlight and enables the buttons.
        /// </summary>
        private void button_AddSolids_Click(object sender, EventArgs e)
        {
            uiBase.EntityBll.SetUCSToWorld();
            // Disabled for the run. EnableButtons(true) at the end turns it back on on every path
            // that reaches it.
            button_AddSolids.Enabled = false;

            // Solids need at least one of Existing or Proposed. Existing counts only when
            // neighbour analysis is on, even if its box is ticked.
            if (!(checkBox_Existing.Checked && ProjectDetails.Instance.NeighbourAnalysis) && !checkBox_Proposed.Checked)
            {
                string message = "Please select any of Existing/Proposed Type.";
                MessageBox.Show(this, message, "Solids", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                button_AddSolids.Enabled = true;
                return;
            }

            // Each solid method validates its own calc types and may return early after a warning.
            if (rdbtn_Win.Checked)
                AddWindowSolids();
            else if (rdbtn_Room.Checked)
                AddRoomSolids();
            else if (rdbtn_Amnt.Checked)
                AddAmenitySolids();

            // This also runs when a helper method returned early on a warning, so the success
            // message shows even then.
            uiBase.EntityBll.UnHighLight();
            uiBase.EntityBll.DisplayMessage("\n solids added successfully.\n");

            // Enables all four buttons, without the per-type narrowing used after labels.
            EnableButtons(true);
        }

        /// <summary>
        /// Virtual. Builds solids for tmpWins for the ticked calc types that support window solids,
        /// as one job.
        /// </summary>
        protected virtual void AddWindowSolids()
        {
            if (tmpWins.HasNoElement()) return;
            
            // The whole batch is one progress step, and the report is started with a null sender.
            var reportArgs = new ReportArgs { Message = "Adding Window Solids", TotalJobs = 1 };
            OnReportStarted(null, reportArgs);

            try
            {
                // Solids need only the Existing and Proposed flags, plus the calc types set below.
                var labelDetails = new LabelDetails
                {
                    existing = checkBox_Existing.Checked && ProjectDetails.Instance.NeighbourAnalysis,
                    proposed = checkBox_Proposed.Checked,
                };

                labelDetails.SelectedCalcTypes = GetSelectedCalcTypes(EntityType.Window);
                // Only the selected types that also have window solids are kept. If none are left,
                // the user is warned and no transaction is started.
                labelDetails.SelectedCalcTypes.IntersectWith(solidBll.SupportedWinSolidCalcTypes);

                if (labelDetails.SelectedCalcTypes.HasNoElement())
                {
                    string message = "Please select any of the Window Calculation Types " + string.Join("/", solidBll.SupportedWinSolidCalcTypes.ToArray());
                    MessageBox.Show(this, message, "Solids", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    button_AddSolids.Enabled = true;
                    return;
                }

                // The transaction starts only after validation, so the warning path leaves no
                // transaction open. The finally block still disposes conn.
                conn.StartTransaction();

                // One call builds the solids for every selected window.
                solidBll.AddWindowSolids(tmpWins, labelDetails, conn);
                OnReportProgress(null, reportArgs);

                // Hook that subclasses can override. Here it runs inside the transaction, before
                // the commit.
                ChangeViewDisplayStyle();

                Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
                uiBase.EntityBll.RefreshScreen();
                conn.CommitTransaction();
                OnReportCreated(this, reportArgs);
            }
            catch (Exception ex)
            {
                // Window solid errors are shown in a message box.
                string message = string.Format("Cannot add window solid\nError: {0}", ex.Message);
                MessageBox.Show(this, message, "Solids", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                conn?.Dispose();
            }
        }

        /// <summary>
        /// Virtual. Builds solids for tmpRooms, with the _HZ variant controlled by the Room Solids
        /// option.
        /// </summary>
        protected virtual void AddRoomSolids()
        {
            if (tmpRooms.HasNoElement()) return;
         

            var reportArgs = new ReportArgs
            {
                Message = "Adding Room Solids",
                TotalJobs = 1,
                DisplayPopupMessage = true
            };

            OnReportStarted(this, reportArgs);
            try
            {
                // room_hz carries the Room Solids option, which is what can create the "_HZ"
                // layers that ClearRoomSolids also deletes.
                var labelDetails = new LabelDetails
                {
                    existing = checkBox_Existing.Checked && ProjectDetails.Instance.NeighbourAnalysis,
                    proposed = checkBox_Proposed.Checked,
                    room_hz = checkBox_RoomSolids.Checked
                };

                labelDetails.SelectedCalcTypes = GetSelectedCalcTypes(EntityType.Room);
                // Keeps only the ticked room types that have room solids.
                labelDetails.SelectedCalcTypes.IntersectWith(solidBll.SupportedRoomSolidCalcTypes);

                if (labelDetails.SelectedCalcTypes.HasNoElement())
                {
                    string message = "Please select any of the Room Calculation Types " + string.Join("/", solidBll.SupportedRoomSolidCalcTypes.ToArray());
                    MessageBox.Show(this, message, "Solids", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    button_AddSolids.Enabled = true;
                    return;
                }

                conn.StartTransaction();
                // Room solids need each room's windows loaded inside the same transaction before
                // the solids are built.
                uiBase.RoomBll.GetWindows(tmpRooms, conn);

                // One call builds the solids for every selected room, using the windows loaded
                // above.
                solidBll.AddRoomSolids(tmpRooms, labelDetails, conn);
                OnReportProgress(null, reportArgs);

                // The same display hook as in the window path, inside the transaction.
                ChangeViewDisplayStyle();

                Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
                uiBase.EntityBll.RefreshScreen();
                conn.CommitTransaction();
                OnReportCreated(this, reportArgs);
            }
            catch (Exception ex)
            {
                reportArgs.ErrorMessage = $"Cannot add room solid.\nError: {ex.Message}";
                OnReportError(this, reportArgs);
            }
            finally
            {
                conn?.Dispose();
            }
        }

        /// <summary>
        /// Builds solids for tmpAmnts. Unlike the room and window paths, it does not filter by
        /// supported solid types and does not call ChangeViewDisplayStyle.
        /// </summary>
        private void AddAmenitySolids()
        {
            if (tmpAmnts.HasNoElement()) return;

            var reportArgs = new ReportArgs
            {
                Message = "Adding amenity solids",
                TotalJobs = 1,
                DisplayPopupMessage = true
            };

            OnReportStarted(this, reportArgs);
            try
            {
                var labelDetails = new LabelDetails
                {
                    existing = checkBox_Existing.Checked && ProjectDetails.Instance.NeighbourAnalysis,
                    proposed = checkBox_Proposed.Checked
                };

                // With only the AMENITY box on this tab, the set is either that type or empty.
                labelDetails.SelectedCalcTypes = GetSelectedCalcTypes(EntityType.Amenity);

                if (labelDetails.SelectedCalcTypes.HasNoElement())
                {
                    // This message lists the window solid types, not the amenity types.
                    string message = "Please select any of the Amenity Calculation Types " + string.Join("/", solidBll.SupportedWinSolidCalcTypes.ToArray());
                    MessageBox.Show(this, message, "Solids", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    button_AddSolids.Enabled = true;
                    return;
                }

                conn.StartTransaction();

                // One call builds the solids for every selected amenity.
                solidBll.AddAmenitySolid(tmpAmnts, labelDetails, conn);
                OnReportProgress(null, reportArgs);

                Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
                uiBase.EntityBll.RefreshScreen();

                conn.CommitTransaction();
                OnReportCreated(this, reportArgs);
            }
            catch (Exception ex)
            {
                reportArgs.ErrorMessage = string.Format("Cannot add amenity solid\nError: {0}", ex.Message);
                OnReportError(this, reportArgs);
            }
            finally
            {
                // Disposes the same way as the amenity label path.
                conn?.Dispose(false);
            }
        }

        /// <summary>
        /// Empty virtual hook, called by the window and room solid paths after the solids are
        /// built.
        /// </summary>
        protected virtual void ChangeViewDisplayStyle() { }
        #endregion

        /// <summary>
        /// Shows calculation points on the Window or Room tab. The amenity tab does nothing here,
        /// and its button stays disabled there.
        /// </summary>
        private void button_ShowCalcPoints_Click(object sender, EventArgs e)
        {
            uiBase.EntityBll.SetUCSToWorld();
            // Re-enabled by EnableButtons on success, or directly in the catch block.
            button_ShowCalcPoints.Enabled = false;
            try
            {
                // The Show methods throw "Please select" exceptions for an empty selection or no
                // suitable type. The catch below turns them into a warning.
                if(rdbtn_Win.Checked)
                {
                    ShowWindowCalcPoints();
                }
                else if (rdbtn_Room.Checked)
                {
                    ShowRoomWindowCalcPoints();
                }

                // Runs only when the Show method did not throw. That method reports its own errors
                // during drawing without rethrowing.
                uiBase.EntityBll.UnHighLight();
                uiBase.EntityBll.DisplayMessage("\n calculation points added successfully.\n");

                EnableButtons(true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Window Calculation Points", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                button_ShowCalcPoints.Enabled = true;
            }
        }

        /// <summary>
        /// Creates or updates one window's point for a calc type when isSelectded is true, or
        /// deletes it otherwise. CalcPointId maps keys to drawing ids, so re-running updates rather
        /// than duplicates.
        /// </summary>
        private void CreateWindowCalcPoint(Window w, CalculationType calcType, bool isSelectded, Color layerColor, ReportArgs reportArgs)
        {
            // The enum name is both the key in CalcPointId and part of the layer name.
            var calcTypeStr = calcType.ToString();
            // The layer name embeds the window's LayerId. RemoveCalculationPoints finds these
            // layers by the "Calculation Points" substring, so keep that text in the name.
            var calcPtLayerName = $"{w.LayerId}_{calcTypeStr} Calculation Points";

            if (isSelectded)
            {
                // The layer is requested before each insert or update, using the colour passed in.
                uiBase.EntityBll.CreateLayer(calcPtLayerName, layerColor, false, false, false, conn);

                // The window is tagged onto its point so the entity written to the drawing can be
                // linked back to the window.
                w.CalcPoint.Tag = w;
                // An existing point is reused through UpdatePoint when its id is known. A new
                // point is inserted only when there is no id, or when the update fails, for
                // example because the point was deleted in the drawing.
                if (!w.CalcPointId.ContainsKey(calcTypeStr) || !uiBase.EntityBll.UpdatePoint(w.CalcPointId[calcTypeStr], w.CalcPoint, calcPtLayerName, conn))
                    w.CalcPointId[calcTypeStr] = uiBase.EntityBll.InsertPoint(w.CalcPoint, calcPtLayerName, conn);
            }
            else
            {
                // An unselected type deletes the stored point and forgets its id, so the drawing
                // and the window's map stay in step.
                if (w.CalcPointId.ContainsKey(calcTypeStr))
                {
                    uiBase.EntityBll.DeleteEntity(w.CalcPointId[calcTypeStr], conn);
                    w.CalcPointId.Remove(calcTypeStr);
                }

                // Older points may be stored under the full layer name as the key rather than the
                // calc type, so both keys are removed.
                if (w.CalcPointId.ContainsKey(calcPtLayerName))
                {
                    uiBase.EntityBll.DeleteEntity(w.CalcPointId[calcPtLayerName], conn);
                    w.CalcPointId.Remove(calcPtLayerName);
                }
            }

            // Progress is reported once per call, whether a point was created, updated or deleted.
            OnReportProgress(null, reportArgs);
        }

        /// <summary>
        /// Virtual. Creates, updates or deletes window points for VSC, APSHSub and DFVIEW on
        /// tmpWins in one transaction. The window register is updated after each window.
        /// </summary>
        protected virtual void ShowWindowCalcPoints()
        {
            // Thrown before any report or transaction, and caught by the button handler.
            if (tmpWins.HasNoElement()) throw new Exception("Please select Window(s) and try again.");

            var selectedOptions = new Dictionary<CalculationType, bool>();

            foreach (var kvp in new Dictionary<CalculationType, bool>
                            {
                                { CalculationType.VSC, false },
                                { CalculationType.APSHSub, false },
                                { CalculationType.DFVIEW, false }
                            })
            {
                // Only these three types can show window points. Unselected ones are still looped
                // so their old points get deleted.
                selectedOptions.Add(kvp.Key, IsCalcTypeSelected(EntityType.Window, kvp.Key));
            }

            // When none of the three is ticked, the message lists the allowed type names joined by
            // commas.
            if (selectedOptions.Values.All(v => !v))
                throw new Exception($"Please select any of {string.Join(",", selectedOptions.Keys.Select(k => k.ToString()).ToArray())} Results.\nCalculation Points can be shown for only these calculation types.");

            // For example, 4 windows and 3 types give TotalJobs 12.
            var reportArgs = new ReportArgs
            {
                Message = "Adding Window Calculation Points",
                TotalJobs = tmpWins.Count * selectedOptions.Count,
                DisplayPopupMessage = true
            };

            OnReportStarted(this, reportArgs);
            
            try
            {
                // Every point layer gets the colour configured for window labels.
                var lbColor = Color.FromArgb(Settings.Instance.ConfigSection.Color.LabelWin);

                conn.StartTransaction();

                foreach (var showcalcpts in selectedOptions)
                {
                    // DFVIEW is skipped here because its points are prepared per room, further
                    // down, rather than per window.
                    if(showcalcpts.Key != CalculationType.DFVIEW)
                    {
                        // Points are taken from the windows that PrepareEntity returns for that
                        // calc type, rather than from tmpWins directly.
                        foreach (var win in GetEntityBase.GetInstance(showcalcpts.Key).PrepareEntity(tmpWins, Point3D.Zero))
                        {
                            CreateWindowCalcPoint(win, showcalcpts.Key, showcalcpts.Value, lbColor, reportArgs);
                            // The window's updated CalcPointId map is written to the register
                            // inside the transaction.
                            winRgstBll.Update(win, conn);
                        }
                    }
                }

                // The windows are reloaded after the register updates so the DFVIEW pass works
                // from the stored state. The reloaded list replaces the current selection.
                tmpWins = uiBase.WindowBll.Reload(tmpWins);

                if(selectedOptions[CalculationType.DFVIEW])
                {
                    var roomHashSet = new Dictionary<string, Room>();

                    // Links each window to its room, so the DFVIEW pass can work per room.
                    uiBase.WindowBll.SetRoom(uiBase.RoomBll, tmpWins, conn, true);

                    foreach (var win in tmpWins)
                    {
                        // Rooms are de-duplicated by RoomUniqueId so a room with several selected
                        // windows is prepared once. Windows without a room are skipped for DFVIEW.
                        if(win.Room != null &&!roomHashSet.ContainsKey(win.RoomUniqueId))
                            roomHashSet.Add(win.RoomUniqueId, win.Room);
                    }

                    // Rooms prepared for DFVIEW provide the windows whose points are created
                    // below.
                    foreach(var room in GetEntityBase.GetInstance(CalculationType.DFVIEW).PrepareEntity(roomHashSet.Values.ToList(), Point3D.Zero))
                    {
                        // This covers every window of each room, not only the selected ones.
                        foreach (var win in room.Windows)
                        {
                            // Always true here, because this branch runs only when DFVIEW is
                            // ticked.
                            CreateWindowCalcPoint(win, CalculationType.DFVIEW, true, lbColor, reportArgs);
                            winRgstBll.Update(win, conn);
                        }
                    }
                }
                else
                {
                    // When DFVIEW is not selected, any DFVIEW points left from an earlier run are
                    // removed from the selected windows.
                    foreach (var win in tmpWins)
                    {
                        CreateWindowCalcPoint(win, CalculationType.DFVIEW, false, lbColor, reportArgs);
                        winRgstBll.Update(win, conn);
                    }
                }

                uiBase.EntityBll.RefreshScreen();
                conn.CommitTransaction();
                // Closes the report with null arguments after the commit.
                OnReportCreated(this, null);
            }
            catch (Exception ex)
            {
                reportArgs.ErrorMessage = $"Unable to show Calculation Points\nError: {ex.Message}";
                OnReportError(this, reportArgs);
            }
            finally
            {
                conn?.Dispose();
            }
        }

        /// <summary>
        /// Virtual. Creates or deletes APSH and DFVIEW points on the windows of the selected rooms,
        /// in one transaction.
        /// </summary>
        protected virtual void ShowRoomWindowCalcPoints()
        {
            // Thrown before any report, and shown as a warning by the button handler.
            if (tmpRooms.HasNoElement()) throw new Exception("Please select Room(s) and try again.");

            var selectedOptions = new Dictionary<CalculationType, bool>();

            // For rooms only APSH and DFVIEW points apply, and they are placed on each room's
            // windows.
            foreach (var kvp in new Dictionary<CalculationType, bool> { { CalculationType.APSH, false }, { CalculationType.DFVIEW, false } })
            {
                selectedOptions.Add(kvp.Key, IsCalcTypeSelected(EntityType.Room, kvp.Key));
            }

            if (selectedOptions.Values.All(v => !v))
                throw new Exception($"Please select any of {string.Join(",", selectedOptions.Keys.Select(k => k.ToString()).ToArray())} Results.\nCalculation Points can be shown for only these calculation types.");


            // For example, 3 rooms and the 2 types give TotalJobs 6. Progress is reported per
            // window, so the count can differ.
            var reportArgs = new ReportArgs
            {
                Message = "Adding Room Window Calculation Points",
                TotalJobs = tmpRooms.Count * selectedOptions.Count,
                DisplayPopupMessage = true
            };

            OnReportStarted(this, reportArgs);
            
            try
            {
                var lbColor = Color.FromArgb(Settings.Instance.ConfigSection.Color.LabelWin);

                conn.StartTransaction();

                foreach (var showcalcpts in selectedOptions)
                {
                    // Each type prepares the rooms itself. An unselected type then deletes the
                    // points on every window of each prepared room.
                    foreach (var room in GetEntityBase.GetInstance(showcalcpts.Key).PrepareEntity(tmpRooms, Point3D.Zero))
                    foreach (var win in room.Windows)
                    {
                        CreateWindowCalcPoint(win, showcalcpts.Key, showcalcpts.Value, lbColor, reportArgs);
                        // Each window's point map goes to the register within the transaction.
                        winRgstBll.Update(win, conn);
                    }
                }

                uiBase.EntityBll.RefreshScreen();
                conn.CommitTransaction();
                OnReportCreated(this, null);
            }
            catch (Exception ex)
            {
                reportArgs.ErrorMessage = $"Unable to show Calculation Points\nError: {ex.Message}";
                OnReportError(this, reportArgs);
            }
            finally
            {
                conn?.Dispose();
            }
        }

        private void button_RemoveCalcPoints_Click(object sender, EventArgs e)
        {
            RemoveCalculationPoints();
        }

        /// <summary>
        /// Virtual. Removes every calculation point layer and its entities from the drawing,
        /// whatever the selection.
        /// </summary>
        protected virtual void RemoveCalculationPoints()
        {
            try
            {
                // A set copy of the names, so deleting layers inside the loop does not change the
                // collection being enumerated.
                var layers = new HashSet<string>(uiBase.EntityBll.GetAllLayerNames());

                foreach (var layer in layers)
                {
                    // This is a substring match, so every layer containing "Calculation Points" is
                    // removed, for all windows. It does not use a transaction.
                    if (layer.Contains("Calculation Points"))
                    {
                        // These overloads take no conn, so each deletion stands on its own.
                        uiBase.EntityBll.DeleteEntity(uiBase.EntityBll.GetEntitiesByLayer(layer));
                        uiBase.EntityBll.DeleteLayer(layer);
                    }
                }
            }
            catch (Exception ex)
            {
                string message = string.Format("Unable to delete Calculation Points\nError: {0}", ex.Message);
                MessageBox.Show(this, message, "Calculation Points", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Focus goes back to the drawing whether or not the removal failed.
                Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
            }
        }

        /// <summary>
        /// Draws one red line per selected window, along its face normal, on the WindowNormals
        /// layer.
        /// </summary>
        private void button_ShowWinNormals_Click(object sender, EventArgs e)
        {
            // Returns silently when no window is selected. Only the Window tab enables this
            // button.
            if (tmpWins.HasNoElement()) return;
            button_ShowWinNormals.Enabled = false;
            var lines = new List<Line>();
            foreach (var win in tmpWins)
            {
                // The calculation type is forced to VSC before the point is computed, so the line
                // uses VSC's offset whatever type was set before.
                win.CalculationType = CalculationType.VSC;
                win.CalcCalculationPoint();
                // A clone, so moving the start point does not shift the window's stored
                // calculation point.
                var startPoint = (Point3D)win.CalcPoint.Clone();
                // The line starts just inside the calculation point's offset, 0.001 short of
                // backing it off fully along the normal, and ends 0.5 out along the normal. So it
                // shows the direction the window faces.
                startPoint.Extent(win.Face.Normal, -win.VSCOffset + 0.001); //Small offset
                var endPoint = (Point3D)win.CalcPoint.Clone();
                endPoint.Extent(win.Face.Normal, 0.5);

                // Each line runs from the shifted start point to the end point.
                var l = new Line(startPoint, endPoint);
                // Tagged with its window, so the inserted line can be linked back to it.
                l.Tag = win;
                lines.Add(l);
            }

            // The same layer name that button_RemoveWinNormals_Click clears.
            InsertWinNormals(lines, "WindowNormals");
            // Re-enabled here directly, not through EnableButtons.
            button_ShowWinNormals.Enabled = true;

            uiBase.EntityBll.DisplayMessage("\n Window normals added successfully.\n");
        }

        /// <summary>
        /// Virtual. Replaces the lines on layerName with new ones. It uses the overloads without a
        /// transaction.
        /// </summary>
        protected virtual void InsertWinNormals(List<Line> lines, string layerName)
        {
            // Old normals are cleared first, so running this again replaces the lines rather than
            // adding to them.
            ID[] currentIds = uiBase.EntityBll.GetEntitiesByLayer(layerName);
            uiBase.EntityBll.DeleteEntity(currentIds);
            // The normals layer is created in red before the lines are inserted.
            uiBase.EntityBll.CreateLayer(layerName, Color.Red, false, false, false);
            uiBase.EntityBll.InsertLines(lines, layerName);
            uiBase.EntityBll.RefreshScreen();
        }

        /// <summary>
        /// Virtual. Deletes the window normal lines from the drawing, whatever the current
        /// selection.
        /// </summary>
        protected virtual void button_RemoveWinNormals_Click(object sender, EventArgs e)
        {
            string layerName = "WindowNormals";
            ID[] currentIds = uiBase.EntityBll.GetEntitiesByLayer(layerName);

            // Removing normals deletes the lines but keeps the WindowNormals layer.
            if(currentIds != null)
            {
                uiBase.EntityBll.DeleteEntity(currentIds);
                Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
            }
        }

        private void checkBox_Annotative_CheckedChanged(object sender, EventArgs e)
        {
            // The two options are mutually exclusive: horizontal text is disabled while Align to
            // View is on.
            checkBox_HorizontalText.Enabled = !checkBox_Annotative.Checked;
        }

        /// <summary>
        /// Clears labels only for the checked type. The menu's "All" item clears all three.
        /// </summary>
        private void button_ClearLabels_Click(object sender, EventArgs e)
        {
            if (rdbtn_Room.Checked)
                tsmItem_ClearRoomLabels_Click(sender, e);
            else if (rdbtn_Win.Checked)
                tsmItem_ClearWinLabels_Click(sender, e);
            else if (rdbtn_Amnt.Checked)
                tsmItem_ClearAmnLabels_Click(sender, e);
        }

        /// <summary>
        /// Clears solids only for the checked type, through the same handlers as the menu items.
        /// </summary>
        private void button_ClearSolids_Click(object sender, EventArgs e)
        {
            if (rdbtn_Room.Checked)
                tsmItem_ClearRoomSolids_Click(sender, e);
            else if (rdbtn_Win.Checked)
                tsmItem_ClearWinSolids_Click(sender, e);
            else if (rdbtn_Amnt.Checked)
                tsmItem_ClearAmnSolids_Click(sender, e);
        }

        /// <summary>
        /// Disposes the designer components, such as the tooltip, then the base form. conn is not
        /// touched here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        #region Designer

        /// <summary>
        /// Shows the fixed hints set in Load and the designer, and the font names from the
        /// owner-drawn combo.
        /// </summary>
        private ToolTip toolTip;
        /// <summary>
        /// Protected, like the other option fields marked protected here, so subclasses can read or
        /// change them.
        /// </summary>
        protected CheckBox checkBox_Mask;
        protected Label label_offset;
        protected TextBox textBox_Offset;
        /// <summary>
        /// label2 and label3 sit next to the text height box and the font combo, and all four are
        /// registered in AddToVisibleControls.
        /// </summary>
        private Label label2;
        private TextBox textBox_TextHeight;
        protected CheckBox checkBox_HorizontalText;
        protected CheckBox checkBox_Annotative;
        private ComboBox comboBox_Font;
        private Label label3;
        protected CheckBox checkBox_ShowFailures;
        protected GroupBox groupBox_Settings;
        protected Button button_AddLabels;
        private Button button_Select;
        /// <summary>
        /// The three type radio buttons share groupBox_EntityType, so checking one unchecks the
        /// others.
        /// </summary>
        private RadioButton rdbtn_Win;
        private RadioButton rdbtn_Room;
        /// <summary>
        /// Its visibility follows the project's neighbour analysis flag, and the add methods use
        /// its tick only when that flag is on.
        /// </summary>
        private CheckBox checkBox_Existing;
        private CheckBox checkBox_Proposed;
        private GroupBox groupBox_EntityType;
        protected Button button_AddSolids;
        protected CheckBox checkBox_RoomSolids;
        private CheckBox checkBox_WinRoomRef;
        protected Button button_ShowCalcPoints;
        private Button button_RemoveCalcPoints;
        protected GroupBox groupBox_Properties;
        private CheckBox checkBox_BuildingRef;
        private CheckBox checkBox_FloorRef;
        private CheckBox checkBox_EntityRef;
        private CheckBox checkBox_RoomUse;
        private CheckBox checkBox_Attribute;
        protected RadioButton rdbtn_Amnt;
        protected Button button_ShowWinNormals;
        private Button button_RemoveWinNormals;
        /// <summary>
        /// Placed inside the room results group box and shown only while Room is checked.
        /// </summary>
        private CheckBox checkBox_AddWindowLabels;
        private Button button_SelectAll;
        /// <summary>
        /// All three results group boxes share the same location and size.
        /// ToggleControlsForEntityType keeps just one visible.
        /// </summary>
        protected GroupBox groupBox_WindowCalcTypes;
        protected GroupBox groupBox_RoomCalcTypes;
        protected GroupBox groupBox_AmenityCalcTypes;
        private CheckBox checkBox_HidePrefixes;
        private CheckBox checkBox_ShowAreaDFSDA;
        private CheckBox checkBox_ShowMedianDFSDA;
        protected Button button_ClearLabels;
        protected Button button_ClearSolids;
        protected CheckBox checkBox_ExtraRoomRefLabel;
        private CheckBox checkBox_ShowAmenityArea;

        /// <summary>
        /// Creates and lays out every designer control, and wires the Load, FormClosing, radio,
        /// button, combo and Align to View events. The text height "0.15", offset "0.0" and font
        /// "Arial" set here stay until LoadDetails overwrites them.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LabelFrm));
            toolTip = new ToolTip(components);
            checkBox_RoomSolids = new CheckBox();
            checkBox_WinRoomRef = new CheckBox();
            checkBox_AddWindowLabels = new CheckBox();
            checkBox_ExtraRoomRefLabel = new CheckBox();
            checkBox_ShowAmenityArea = new CheckBox();
            checkBox_Mask = new CheckBox();
            label_offset = new Label();
            textBox_Offset = new TextBox();
            label2 = new Label();
            textBox_TextHeight = new TextBox();
            checkBox_HorizontalText = new CheckBox();
            checkBox_Annotative = new CheckBox();
            comboBox_Font = new ComboBox();
            label3 = new Label();
            checkBox_ShowFailures = new CheckBox();
            groupBox_Settings = new GroupBox();
            checkBox_ShowAreaDFSDA = new CheckBox();
            checkBox_HidePrefixes = new CheckBox();
            checkBox_ShowMedianDFSDA = new CheckBox();
            button_AddLabels = new Button();
            button_Select = new Button();
            rdbtn_Win = new RadioButton();
            rdbtn_Room = new RadioButton();
            rdbtn_Amnt = new RadioButton();
            checkBox_Existing = new CheckBox();
            checkBox_Proposed = new CheckBox();
            groupBox_EntityType = new GroupBox();
            button_AddSolids = new Button();
            button_ShowCalcPoints = new Button();
            button_RemoveCalcPoints = new Button();
            groupBox_Properties = new GroupBox();
            checkBox_BuildingRef = new CheckBox();
            checkBox_FloorRef = new CheckBox();
            checkBox_EntityRef = new CheckBox();
            checkBox_RoomUse = new CheckBox();
            checkBox_Attribute = new CheckBox();
            button_ShowWinNormals = new Button();
            button_RemoveWinNormals = new Button();
            button_SelectAll = new Button();
            groupBox_RoomCalcTypes = new GroupBox();
            groupBox_WindowCalcTypes = new GroupBox();
            groupBox_AmenityCalcTypes = new GroupBox();
            button_ClearLabels = new Button();
            button_ClearSolids = new Button();
            groupBox_Settings.SuspendLayout();
            groupBox_EntityType.SuspendLayout();
            groupBox_Properties.SuspendLayout();
            groupBox_RoomCalcTypes.SuspendLayout();
            SuspendLayout();
            // 
            // checkBox_RoomSolids
            // 
            checkBox_RoomSolids.AutoSize = true;
            checkBox_RoomSolids.Location = new Point(188, 110);
            checkBox_RoomSolids.Name = "checkBox_RoomSolids";
            checkBox_RoomSolids.Size = new Size(85, 17);
            checkBox_RoomSolids.TabIndex = 7;
            checkBox_RoomSolids.Text = "Room Solids";
            toolTip.SetToolTip(checkBox_RoomSolids, "Adds solids to Room polylines");
            checkBox_RoomSolids.UseVisualStyleBackColor = true;
            // 
            // checkBox_WinRoomRef
            // 
            checkBox_WinRoomRef.AutoSize = true;
            checkBox_WinRoomRef.Location = new Point(376, 19);
            checkBox_WinRoomRef.Name = "checkBox_WinRoomRef";
            checkBox_WinRoomRef.Size = new Size(119, 17);
            checkBox_WinRoomRef.TabIndex = 5;
            checkBox_WinRoomRef.Text = "Window Room Ref.";
            toolTip.SetToolTip(checkBox_WinRoomRef, "Adds Room Reference to Window Label");
            checkBox_WinRoomRef.UseVisualStyleBackColor = true;
            // 
            // checkBox_AddWindowLabels
            // 
            checkBox_AddWindowLabels.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            checkBox_AddWindowLabels.AutoSize = true;
            checkBox_AddWindowLabels.Location = new Point(10, 228);
            checkBox_AddWindowLabels.Name = "checkBox_AddWindowLabels";
            checkBox_AddWindowLabels.Size = new Size(121, 17);
            checkBox_AddWindowLabels.TabIndex = 8;
            checkBox_AddWindowLabels.Text = "Add Window Labels";
            toolTip.SetToolTip(checkBox_AddWindowLabels, "Options are read from the window tab");
            checkBox_AddWindowLabels.UseVisualStyleBackColor = true;
            checkBox_AddWindowLabels.Visible = false;
            // 
            // checkBox_ExtraRoomRefLabel
            // 
            checkBox_ExtraRoomRefLabel.AutoSize = true;
            checkBox_ExtraRoomRefLabel.Location = new Point(188, 202);
            checkBox_ExtraRoomRefLabel.Name = "checkBox_ExtraRoomRefLabel";
            checkBox_ExtraRoomRefLabel.Size = new Size(130, 17);
            checkBox_ExtraRoomRefLabel.TabIndex = 16;
            checkBox_ExtraRoomRefLabel.Text = "Extra Room Ref Label";
            toolTip.SetToolTip(checkBox_ExtraRoomRefLabel, "Create Extra Room Ref Label without any calculation results");
            checkBox_ExtraRoomRefLabel.UseVisualStyleBackColor = true;
            // 
            // checkBox_ShowAmenityArea
            // 
            checkBox_ShowAmenityArea.AutoSize = true;
            checkBox_ShowAmenityArea.Location = new Point(188, 225);
            checkBox_ShowAmenityArea.Name = "checkBox_ShowAmenityArea";
            checkBox_ShowAmenityArea.Size = new Size(118, 17);
            checkBox_ShowAmenityArea.TabIndex = 9;
            checkBox_ShowAmenityArea.Text = "Show Amenity Area";
            toolTip.SetToolTip(checkBox_ShowAmenityArea, "\r\n");
            checkBox_ShowAmenityArea.UseVisualStyleBackColor = true;
            checkBox_ShowAmenityArea.Visible = false;
            // 
            // checkBox_Mask
            // 
            checkBox_Mask.AutoSize = true;
            checkBox_Mask.Location = new Point(188, 42);
            checkBox_Mask.Name = "checkBox_Mask";
            checkBox_Mask.Size = new Size(112, 17);
            checkBox_Mask.TabIndex = 4;
            checkBox_Mask.Text = "Background mask";
            checkBox_Mask.UseVisualStyleBackColor = true;
            // 
            // label_offset
            // 
            label_offset.AutoSize = true;
            label_offset.Location = new Point(5, 85);
            label_offset.Name = "label_offset";
            label_offset.Size = new Size(65, 13);
            label_offset.TabIndex = 5;
            label_offset.Text = "Offset         :";
            // 
            // textBox_Offset
            // 
            textBox_Offset.Location = new Point(75, 82);
            textBox_Offset.Name = "textBox_Offset";
            textBox_Offset.Size = new Size(99, 20);
            textBox_Offset.TabIndex = 1;
            textBox_Offset.Text = "0.0";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(3, 28);
            label2.Name = "label2";
            label2.Size = new Size(66, 13);
            label2.TabIndex = 6;
            label2.Text = "Text height :";
            // 
            // textBox_TextHeight
            // 
            textBox_TextHeight.Location = new Point(75, 25);
            textBox_TextHeight.Name = "textBox_TextHeight";
            textBox_TextHeight.Size = new Size(99, 20);
            textBox_TextHeight.TabIndex = 0;
            textBox_TextHeight.Text = "0.15";
            // 
            // checkBox_HorizontalText
            // 
            checkBox_HorizontalText.AutoSize = true;
            checkBox_HorizontalText.Location = new Point(188, 19);
            checkBox_HorizontalText.Name = "checkBox_HorizontalText";
            checkBox_HorizontalText.Size = new Size(93, 17);
            checkBox_HorizontalText.TabIndex = 3;
            checkBox_HorizontalText.Text = "Horizontal text";
            checkBox_HorizontalText.UseVisualStyleBackColor = true;
            // 
            // checkBox_Annotative
            // 
            checkBox_Annotative.AutoSize = true;
            checkBox_Annotative.Location = new Point(188, 65);
            checkBox_Annotative.Name = "checkBox_Annotative";
            checkBox_Annotative.Size = new Size(87, 17);
            checkBox_Annotative.TabIndex = 5;
            checkBox_Annotative.Text = "Align to View";
            checkBox_Annotative.UseVisualStyleBackColor = true;
            checkBox_Annotative.CheckedChanged += new EventHandler(checkBox_Annotative_CheckedChanged);
            // 
            // comboBox_Font
            // 
            comboBox_Font.DrawMode = DrawMode.OwnerDrawFixed;
            comboBox_Font.DropDownWidth = 170;
            comboBox_Font.FormattingEnabled = true;
            comboBox_Font.Location = new Point(75, 53);
            comboBox_Font.Name = "comboBox_Font";
            comboBox_Font.Size = new Size(99, 21);
            comboBox_Font.TabIndex = 2;
            comboBox_Font.Text = "Arial";
            comboBox_Font.DrawItem += new DrawItemEventHandler(comboBox_Font_DrawItem);
            comboBox_Font.DropDownClosed += new EventHandler(comboBox_Font_DropDownClosed);
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(5, 56);
            label3.Name = "label3";
            label3.Size = new Size(64, 13);
            label3.TabIndex = 13;
            label3.Text = "Font           :";
            // 
            // checkBox_ShowFailures
            // 
            checkBox_ShowFailures.AutoSize = true;
            checkBox_ShowFailures.Location = new Point(188, 88);
            checkBox_ShowFailures.Name = "checkBox_ShowFailures";
            checkBox_ShowFailures.Size = new Size(92, 17);
            checkBox_ShowFailures.TabIndex = 6;
            checkBox_ShowFailures.Text = "Show Failures";
            checkBox_ShowFailures.UseVisualStyleBackColor = true;
            // 
            // groupBox_Settings
            // 
            groupBox_Settings.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            groupBox_Settings.Controls.Add(checkBox_ShowAmenityArea);
            groupBox_Settings.Controls.Add(checkBox_ExtraRoomRefLabel);
            groupBox_Settings.Controls.Add(checkBox_ShowAreaDFSDA);
            groupBox_Settings.Controls.Add(checkBox_HidePrefixes);
            groupBox_Settings.Controls.Add(checkBox_RoomSolids);
            groupBox_Settings.Controls.Add(checkBox_ShowFailures);
            groupBox_Settings.Controls.Add(label3);
            groupBox_Settings.Controls.Add(comboBox_Font);
            groupBox_Settings.Controls.Add(checkBox_Annotative);
            groupBox_Settings.Controls.Add(checkBox_HorizontalText);
            groupBox_Settings.Controls.Add(textBox_TextHeight);
            groupBox_Settings.Controls.Add(label2);
            groupBox_Settings.Controls.Add(textBox_Offset);
            groupBox_Settings.Controls.Add(label_offset);
            groupBox_Settings.Controls.Add(checkBox_Mask);
            groupBox_Settings.Controls.Add(checkBox_ShowMedianDFSDA);
            groupBox_Settings.Location = new Point(13, 133);
            groupBox_Settings.Name = "groupBox_Settings";
            groupBox_Settings.Size = new Size(332, 251);
            groupBox_Settings.TabIndex = 3;
            groupBox_Settings.TabStop = false;
            groupBox_Settings.Text = "Settings";
            // 
            // checkBox_ShowAreaDFSDA
            // 
            checkBox_ShowAreaDFSDA.AutoSize = true;
            checkBox_ShowAreaDFSDA.Location = new Point(188, 179);
            checkBox_ShowAreaDFSDA.Name = "checkBox_ShowAreaDFSDA";
            checkBox_ShowAreaDFSDA.Size = new Size(136, 17);
            checkBox_ShowAreaDFSDA.TabIndex = 15;
            checkBox_ShowAreaDFSDA.Text = "Show Area% (DF/SDA)";
            checkBox_ShowAreaDFSDA.UseVisualStyleBackColor = true;
            // 
            // checkBox_HidePrefixes
            // 
            checkBox_HidePrefixes.AutoSize = true;
            checkBox_HidePrefixes.Location = new Point(188, 133);
            checkBox_HidePrefixes.Name = "checkBox_HidePrefixes";
            checkBox_HidePrefixes.Size = new Size(88, 17);
            checkBox_HidePrefixes.TabIndex = 9;
            checkBox_HidePrefixes.Text = "Hide Prefixes";
            checkBox_HidePrefixes.UseVisualStyleBackColor = true;
            // 
            // checkBox_ShowMedianDFSDA
            // 
            checkBox_ShowMedianDFSDA.AutoSize = true;
            checkBox_ShowMedianDFSDA.Location = new Point(188, 156);
            checkBox_ShowMedianDFSDA.Name = "checkBox_ShowMedianDFSDA";
            checkBox_ShowMedianDFSDA.Size = new Size(141, 17);
            checkBox_ShowMedianDFSDA.TabIndex = 14;
            checkBox_ShowMedianDFSDA.Text = "Show Median (DF/SDA)";
            checkBox_ShowMedianDFSDA.UseVisualStyleBackColor = true;
            // 
            // button_AddLabels
            // 
            button_AddLabels.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            button_AddLabels.Location = new Point(119, 395);
            button_AddLabels.Name = "button_AddLabels";
            button_AddLabels.Size = new Size(90, 23);
            button_AddLabels.TabIndex = 1;
            button_AddLabels.Text = "Add Labels";
            button_AddLabels.UseVisualStyleBackColor = true;
            button_AddLabels.Click += new EventHandler(button_AddLabels_Click);
            // 
            // button_Select
            // 
            button_Select.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            button_Select.Location = new Point(13, 394);
            button_Select.Name = "button_Select";
            button_Select.Size = new Size(86, 23);
            button_Select.TabIndex = 0;
            button_Select.Text = "Select";
            button_Select.UseVisualStyleBackColor = true;
            button_Select.Click += new EventHandler(button_Select_Click);
            // 
            // rdbtn_Win
            // 
            rdbtn_Win.AutoSize = true;
            rdbtn_Win.Location = new Point(65, 18);
            rdbtn_Win.Name = "rdbtn_Win";
            rdbtn_Win.Size = new Size(64, 17);
            rdbtn_Win.TabIndex = 0;
            rdbtn_Win.TabStop = true;
            rdbtn_Win.Text = "Window";
            rdbtn_Win.UseVisualStyleBackColor = true;
            rdbtn_Win.CheckedChanged += new EventHandler(rdbtn_Win_CheckedChanged);
            // 
            // rdbtn_Room
            // 
            rdbtn_Room.AutoSize = true;
            rdbtn_Room.Location = new Point(9, 19);
            rdbtn_Room.Name = "rdbtn_Room";
            rdbtn_Room.Size = new Size(53, 17);
            rdbtn_Room.TabIndex = 1;
            rdbtn_Room.TabStop = true;
            rdbtn_Room.Text = "Room";
            rdbtn_Room.UseVisualStyleBackColor = true;
            rdbtn_Room.CheckedChanged += new EventHandler(rdbtn_Room_CheckedChanged);
            // 
            // rdbtn_Amnt
            // 
            rdbtn_Amnt.AutoSize = true;
            rdbtn_Amnt.Location = new Point(135, 19);
            rdbtn_Amnt.Name = "rdbtn_Amnt";
            rdbtn_Amnt.Size = new Size(62, 17);
            rdbtn_Amnt.TabIndex = 2;
            rdbtn_Amnt.TabStop = true;
            rdbtn_Amnt.Text = "Amenity";
            rdbtn_Amnt.UseVisualStyleBackColor = true;
            rdbtn_Amnt.CheckedChanged += new EventHandler(rdbtn_Amnt_CheckedChanged);
            // 
            // checkBox_Existing
            // 
            checkBox_Existing.AutoSize = true;
            checkBox_Existing.Location = new Point(401, 19);
            checkBox_Existing.Name = "checkBox_Existing";
            checkBox_Existing.Size = new Size(62, 17);
            checkBox_Existing.TabIndex = 3;
            checkBox_Existing.Text = "Existing";
            checkBox_Existing.UseVisualStyleBackColor = true;
            // 
            // checkBox_Proposed
            // 
            checkBox_Proposed.AutoSize = true;
            checkBox_Proposed.Location = new Point(469, 19);
            checkBox_Proposed.Name = "checkBox_Proposed";
            checkBox_Proposed.Size = new Size(71, 17);
            checkBox_Proposed.TabIndex = 4;
            checkBox_Proposed.Text = "Proposed";
            checkBox_Proposed.UseVisualStyleBackColor = true;
            // 
            // groupBox_EntityType
            // 
            groupBox_EntityType.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            groupBox_EntityType.Controls.Add(checkBox_Proposed);
            groupBox_EntityType.Controls.Add(checkBox_Existing);
            groupBox_EntityType.Controls.Add(rdbtn_Amnt);
            groupBox_EntityType.Controls.Add(rdbtn_Room);
            groupBox_EntityType.Controls.Add(rdbtn_Win);
            groupBox_EntityType.Location = new Point(12, 27);
            groupBox_EntityType.Name = "groupBox_EntityType";
            groupBox_EntityType.Size = new Size(600, 47);
            groupBox_EntityType.TabIndex = 1;
            groupBox_EntityType.TabStop = false;
            groupBox_EntityType.Text = "Entity Type";
            // 
            // button_AddSolids
            // 
            button_AddSolids.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            button_AddSolids.Location = new Point(217, 394);
            button_AddSolids.Name = "button_AddSolids";
            button_AddSolids.Size = new Size(91, 23);
            button_AddSolids.TabIndex = 2;
            button_AddSolids.Text = "Add Solids";
            button_AddSolids.UseVisualStyleBackColor = true;
            button_AddSolids.Click += new EventHandler(button_AddSolids_Click);
            // 
            // button_ShowCalcPoints
            // 
            button_ShowCalcPoints.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            button_ShowCalcPoints.Location = new Point(315, 394);
            button_ShowCalcPoints.Name = "button_ShowCalcPoints";
            button_ShowCalcPoints.Size = new Size(115, 23);
            button_ShowCalcPoints.TabIndex = 3;
            button_ShowCalcPoints.Text = "Show Calc Points";
            button_ShowCalcPoints.UseVisualStyleBackColor = true;
            button_ShowCalcPoints.Click += new EventHandler(button_ShowCalcPoints_Click);
            // 
            // button_RemoveCalcPoints
            // 
            button_RemoveCalcPoints.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            button_RemoveCalcPoints.Location = new Point(315, 424);
            button_RemoveCalcPoints.Name = "button_RemoveCalcPoints";
            button_RemoveCalcPoints.Size = new Size(115, 23);
            button_RemoveCalcPoints.TabIndex = 4;
            button_RemoveCalcPoints.Text = "Remove Calc Points";
            button_RemoveCalcPoints.UseVisualStyleBackColor = true;
            button_RemoveCalcPoints.Click += new EventHandler(button_RemoveCalcPoints_Click);
            // 
            // groupBox_Properties
            // 
            groupBox_Properties.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            groupBox_Properties.Controls.Add(checkBox_WinRoomRef);
            groupBox_Properties.Controls.Add(checkBox_BuildingRef);
            groupBox_Properties.Controls.Add(checkBox_FloorRef);
            groupBox_Properties.Controls.Add(checkBox_EntityRef);
            groupBox_Properties.Controls.Add(checkBox_RoomUse);
            groupBox_Properties.Controls.Add(checkBox_Attribute);
            groupBox_Properties.Location = new Point(13, 80);
            groupBox_Properties.Name = "groupBox_Properties";
            groupBox_Properties.Size = new Size(599, 47);
            groupBox_Properties.TabIndex = 2;
            groupBox_Properties.TabStop = false;
            groupBox_Properties.Text = "Properties";
            // 
            // checkBox_BuildingRef
            // 
            checkBox_BuildingRef.AutoSize = true;
            checkBox_BuildingRef.Location = new Point(6, 19);
            checkBox_BuildingRef.Name = "checkBox_BuildingRef";
            checkBox_BuildingRef.Size = new Size(81, 17);
            checkBox_BuildingRef.TabIndex = 0;
            checkBox_BuildingRef.Text = "Building ref.";
            checkBox_BuildingRef.UseVisualStyleBackColor = true;
            // 
            // checkBox_FloorRef
            // 
            checkBox_FloorRef.AutoSize = true;
            checkBox_FloorRef.Location = new Point(93, 19);
            checkBox_FloorRef.Name = "checkBox_FloorRef";
            checkBox_FloorRef.Size = new Size(67, 17);
            checkBox_FloorRef.TabIndex = 1;
            checkBox_FloorRef.Text = "Floor ref.";
            checkBox_FloorRef.UseVisualStyleBackColor = true;
            // 
            // checkBox_EntityRef
            // 
            checkBox_EntityRef.AutoSize = true;
            checkBox_EntityRef.Location = new Point(171, 19);
            checkBox_EntityRef.Name = "checkBox_EntityRef";
            checkBox_EntityRef.Size = new Size(46, 17);
            checkBox_EntityRef.TabIndex = 2;
            checkBox_EntityRef.Text = "Ref.";
            checkBox_EntityRef.UseVisualStyleBackColor = true;
            // 
            // checkBox_RoomUse
            // 
            checkBox_RoomUse.AutoSize = true;
            checkBox_RoomUse.Location = new Point(294, 19);
            checkBox_RoomUse.Name = "checkBox_RoomUse";
            checkBox_RoomUse.Size = new Size(76, 17);
            checkBox_RoomUse.TabIndex = 3;
            checkBox_RoomUse.Text = "Room Use";
            checkBox_RoomUse.UseVisualStyleBackColor = true;
            // 
            // checkBox_Attribute
            // 
            checkBox_Attribute.AutoSize = true;
            checkBox_Attribute.Location = new Point(223, 19);
            checkBox_Attribute.Name = "checkBox_Attribute";
            checkBox_Attribute.Size = new Size(65, 17);
            checkBox_Attribute.TabIndex = 4;
            checkBox_Attribute.Text = "Attribute";
            checkBox_Attribute.UseVisualStyleBackColor = true;
            // 
            // button_ShowWinNormals
            // 
            button_ShowWinNormals.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            button_ShowWinNormals.Location = new Point(441, 394);
            button_ShowWinNormals.Margin = new Padding(2);
            button_ShowWinNormals.Name = "button_ShowWinNormals";
            button_ShowWinNormals.Size = new Size(164, 23);
            button_ShowWinNormals.TabIndex = 6;
            button_ShowWinNormals.Text = "Show Windows Orientation";
            button_ShowWinNormals.UseVisualStyleBackColor = true;
            button_ShowWinNormals.Click += new EventHandler(button_ShowWinNormals_Click);
            // 
            // button_RemoveWinNormals
            // 
            button_RemoveWinNormals.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            button_RemoveWinNormals.Location = new Point(441, 424);
            button_RemoveWinNormals.Margin = new Padding(2);
            button_RemoveWinNormals.Name = "button_RemoveWinNormals";
            button_RemoveWinNormals.Size = new Size(164, 23);
            button_RemoveWinNormals.TabIndex = 7;
            button_RemoveWinNormals.Text = "Remove Windows Orientation";
            button_RemoveWinNormals.UseVisualStyleBackColor = true;
            button_RemoveWinNormals.Click += new EventHandler(button_RemoveWinNormals_Click);
            // 
            // button_SelectAll
            // 
            button_SelectAll.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            button_SelectAll.Location = new Point(13, 424);
            button_SelectAll.Name = "button_SelectAll";
            button_SelectAll.Size = new Size(86, 23);
            button_SelectAll.TabIndex = 8;
            button_SelectAll.Text = "Select All";
            button_SelectAll.UseVisualStyleBackColor = true;
            button_SelectAll.Click += new EventHandler(button_SelectAll_Click);
            // 
            // groupBox_RoomCalcTypes
            // 
            groupBox_RoomCalcTypes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBox_RoomCalcTypes.Controls.Add(checkBox_AddWindowLabels);
            groupBox_RoomCalcTypes.Location = new Point(351, 133);
            groupBox_RoomCalcTypes.Name = "groupBox_RoomCalcTypes";
            groupBox_RoomCalcTypes.Size = new Size(264, 251);
            groupBox_RoomCalcTypes.TabIndex = 9;
            groupBox_RoomCalcTypes.TabStop = false;
            groupBox_RoomCalcTypes.Text = "Results";
            // 
            // groupBox_WindowCalcTypes
            // 
            groupBox_WindowCalcTypes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBox_WindowCalcTypes.Location = new Point(351, 133);
            groupBox_WindowCalcTypes.Name = "groupBox_WindowCalcTypes";
            groupBox_WindowCalcTypes.Size = new Size(264, 251);
            groupBox_WindowCalcTypes.TabIndex = 9;
            groupBox_WindowCalcTypes.TabStop = false;
            groupBox_WindowCalcTypes.Text = "Results";
            // 
            // groupBox_AmenityCalcTypes
            // 
            groupBox_AmenityCalcTypes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBox_AmenityCalcTypes.Location = new Point(351, 133);
            groupBox_AmenityCalcTypes.Name = "groupBox_AmenityCalcTypes";
            groupBox_AmenityCalcTypes.Size = new Size(264, 251);
            groupBox_AmenityCalcTypes.TabIndex = 14;
            groupBox_AmenityCalcTypes.TabStop = false;
            groupBox_AmenityCalcTypes.Text = "Results";
            // 
            // button_ClearLabels
            // 
            button_ClearLabels.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            button_ClearLabels.Location = new Point(119, 424);
            button_ClearLabels.Name = "button_ClearLabels";
            button_ClearLabels.Size = new Size(92, 23);
            button_ClearLabels.TabIndex = 15;
            button_ClearLabels.Text = "Clear All Labels";
            button_ClearLabels.UseVisualStyleBackColor = true;
            button_ClearLabels.Click += new EventHandler(button_ClearLabels_Click);
            // 
            // button_ClearSolids
            // 
            button_ClearSolids.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            button_ClearSolids.Location = new Point(217, 424);
            button_ClearSolids.Name = "button_ClearSolids";
            button_ClearSolids.Size = new Size(91, 23);
            button_ClearSolids.TabIndex = 16;
            button_ClearSolids.Text = "Clear All Solids";
            button_ClearSolids.UseVisualStyleBackColor = true;
            button_ClearSolids.Click += new EventHandler(button_ClearSolids_Click);
            // 
            // LabelFrm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            ClientSize = new Size(624, 481);
            Controls.Add(button_ClearSolids);
            Controls.Add(button_ClearLabels);
            Controls.Add(groupBox_Settings);
            Controls.Add(groupBox_RoomCalcTypes);
            Controls.Add(groupBox_WindowCalcTypes);
            Controls.Add(groupBox_AmenityCalcTypes);
            Controls.Add(button_SelectAll);
            Controls.Add(button_RemoveWinNormals);
            Controls.Add(button_ShowWinNormals);
            Controls.Add(groupBox_Properties);
            Controls.Add(button_RemoveCalcPoints);
            Controls.Add(button_ShowCalcPoints);
            Controls.Add(button_AddSolids);
            Controls.Add(groupBox_EntityType);
            Controls.Add(button_Select);
            Controls.Add(button_AddLabels);
            Icon = (Icon)resources.GetObject("$this.Icon");
            Margin = new Padding(4);
            Name = "LabelFrm";
            Text = "Labels";
            FormClosing += new FormClosingEventHandler(LabelFrm_FormClosing);
            Load += new EventHandler(LabelFrm_Load);
            Controls.SetChildIndex(button_AddLabels, 0);
            Controls.SetChildIndex(button_Select, 0);
            Controls.SetChildIndex(groupBox_EntityType, 0);
            Controls.SetChildIndex(button_AddSolids, 0);
            Controls.SetChildIndex(button_ShowCalcPoints, 0);
            Controls.SetChildIndex(button_RemoveCalcPoints, 0);
            Controls.SetChildIndex(groupBox_Properties, 0);
            Controls.SetChildIndex(button_ShowWinNormals, 0);
            Controls.SetChildIndex(button_RemoveWinNormals, 0);
            Controls.SetChildIndex(button_SelectAll, 0);
            Controls.SetChildIndex(groupBox_AmenityCalcTypes, 0);
            Controls.SetChildIndex(groupBox_WindowCalcTypes, 0);
            Controls.SetChildIndex(groupBox_RoomCalcTypes, 0);
            Controls.SetChildIndex(groupBox_Settings, 0);
            Controls.SetChildIndex(button_ClearLabels, 0);
            Controls.SetChildIndex(button_ClearSolids, 0);
            groupBox_Settings.ResumeLayout(false);
            groupBox_Settings.PerformLayout();
            groupBox_EntityType.ResumeLayout(false);
            groupBox_EntityType.PerformLayout();
            groupBox_Properties.ResumeLayout(false);
            groupBox_Properties.PerformLayout();
            groupBox_RoomCalcTypes.ResumeLayout(false);
            groupBox_RoomCalcTypes.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
