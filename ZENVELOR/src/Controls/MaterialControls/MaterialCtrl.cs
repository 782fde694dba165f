/*
 * Lets the user assign a library material to each model layer and store that mapping. When the
 * material-table checkbox is on, its handler rebinds the grid to LayerMaterialInfo rows built from
 * a cloned copy of stored section 0, while the list box shows library materials filtered by the
 * group chosen in the combo box. Assignments are made on the grid rows through the Update button
 * or the copy/paste context menu. Save writes the grid rows, plus stored entries of layers hidden
 * from the grid, back into the library's material section, saves the model materials and raises
 * the library change event. Library dialog events and Paste set a dirty flag that is checked when
 * the handle is destroyed.
 */
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Materials;
using DrasaVan.BusinessLayer.Settings;
using ZENVELOR.UIBase;
using BridaNex;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using DravoVan.Integrator.RadianceInterface;

namespace ZENVELOR.Controls.MaterialControls
{
	public partial class MaterialCtrl : UserSettingsBaseControl
	{
        /// <summary>
        /// Library editor shown in a dialog by OpenLibrary. The parameterized constructor creates
        /// it once and it is reused for every open. Its add and update events feed this control,
        /// and its GetMaterialsFunc reads this grid.
        /// </summary>
        MaterialLibraryCtrl materialLibraryCtrl;
        /// <summary>
        /// Built only when EnableCategoryForGridview is true. Each BindLayerMaterialDGV call
        /// rebuilds it or resets it to null.
        /// </summary>
        DataGridViewGrouper grouper;
        /// <summary>
        /// Data source of the grid. BindLayerMaterialDGV swaps in a new empty list,
        /// AddMaterialToList appends rows, and ClearAll empties it. Removing a grid row also
        /// removes its item from here.
        /// </summary>
        private BindingSource dgvBindingSource = new BindingSource();
        /// <summary>
        /// Row index of the last right-click, set in CellMouseClick. copyMaterial_click reads it,
        /// so Copy acts on the row under the mouse and not on the selection.
        /// </summary>
        int _selectedMaterialRow = 0;

        /// <summary>
        /// Library material held by Copy. Paste applies it to every selected row, and it stays set
        /// until the next Copy, so it can be pasted many times.
        /// </summary>
        MaterialDetails _copiedMaterial = null;

        /// <summary>
        /// Set by the library dialog's add and update events and by Paste. On handle destruction, a true value
        /// triggers the save-or-discard prompt. Save resets it to false.
        /// </summary>
        private bool materialLibraryUpdated = false;

        /// <summary>
        /// Layers of the stored material section that have no grid row: skipped by
        /// AddMaterialToList or removed by the detect handlers. Save keeps their stored entries.
        /// </summary>
        private HashSet<string> layersHiddenFromGrid = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Host that supplies the job folder, assets folder, model name and drawing file extension
        /// used by Save, Export and Import.
        /// </summary>
        protected ZENVELORBase uiBase;

        /// <summary>
        /// Builds only the designer controls. The library load, the library editor and the event
        /// subscriptions are set up only by the other constructor.
        /// </summary>
        public MaterialCtrl()
		{
			InitializeComponent();
		}

        public MaterialCtrl(ZENVELORBase _uiBase)
        {
            // The library is loaded before the editor is built, so the editor and the Load handler
            // see the current groups and materials.
            MaterialLibrary.Load();

            uiBase = _uiBase;
            materialLibraryCtrl = new MaterialLibraryCtrl(uiBase);
            materialLibraryCtrl.MaterialGroupEvent.EntityAdded += MaterialLibraryEvents_EntityAdded;
            materialLibraryCtrl.MaterialGroupEvent.EntityUpdated += MaterialLibraryEvents_EntityUpdated;
            // Gives the library editor read access to the current grid assignment through
            // GetMaterials.
            materialLibraryCtrl.GetMaterialsFunc = GetMaterials;

            InitializeComponent();

            // The static MaterialChangedEvent subscription on the next line is removed in this
            // handler. Without that, the static event would keep calling Populate on a destroyed
            // control.
            this.HandleDestroyed += MaterialCtrl_HandleDestroyed;
            MaterialLibrary.MaterialChangedEvent += OnMaterialUpdated;

		}

        /// <summary>
        /// Save raises the event with "materialDialog". Skipping that message stops every open
        /// MaterialCtrl from rebuilding its grid after a save. Any other message repopulates.
        /// </summary>
        public void OnMaterialUpdated(object sender, string msg)
        {
            //If update materialdialog was updated, the update will affect directly to the Updatemenu Material dialog
            if(msg != "materialDialog")
                Populate();
        }

        /// <summary>
        /// Returns the LayerMaterial of each bound row, in grid order. Rows whose DataBoundItem is
        /// not a LayerMaterialInfo are skipped, and an empty grid gives an empty list. Save builds
        /// its list with the same loop.
        /// </summary>
        public List<LayerMaterial> GetMaterials()
        {
            var pairs = new List<LayerMaterial>();
            foreach (DataGridViewRow row in dataGridView_Materials.Rows)
            {
                var lm = row.DataBoundItem as LayerMaterialInfo;
                if (lm != null) pairs.Add(lm.LayerMaterial);
            }

            return pairs;
        }

        /// <summary>
        /// Runs when the handle is torn down. The static event is unsubscribed first. If the dirty
        /// flag is set, a Yes/No prompt follows: Yes calls Save and the other answer leaves the
        /// changes unsaved. The dialog location is stored in either case.
        /// </summary>
        private void MaterialCtrl_HandleDestroyed(object sender, EventArgs e)
        {
            MaterialLibrary.MaterialChangedEvent -= OnMaterialUpdated;

            if(materialLibraryUpdated)
            {
                string msg = "There are unsaved changes in the material library.\n";
                if(ZENVELOR.WPFControls.View.SELLARIOMessageBox.ShowYesNo("Unsaved Changes", msg, "Save and Exit", "Discard Changes"))
                {
                    Save();
                }
            }

            FormHelper.SaveDialogueLocation(this.ParentForm, BridaNex.Helper.FormType.CONTROL_MATERIALS);
        }

        /// <summary>
        /// Apply runs the same Save as the Update button and the exit prompt.
        /// </summary>
        private void btn_Apply_Click(object sender, EventArgs e)
        {
            Save();
        }

        /// <summary>
        /// Lets a host hide Apply, for example when it saves through its own button.
        /// </summary>
        public override void SetApplyButtonVisibility(bool vis)
        {
            btn_Apply.Visible = vis;
        }

        /// <summary>
        /// Every update event marks the library dirty, whatever its Type. For "materialUpdated",
        /// args.Id must parse as an integer. For example, "12" makes each row whose MaterialID is
        /// 12 take the new MaterialString; MaterialName is not changed here. Refresh repaints the
        /// grid with the new values.
        /// </summary>
        private void MaterialLibraryEvents_EntityUpdated(object sender, DrasaVan.Notification.EntityArgs args)
        {
            materialLibraryUpdated = true;
            if(args.Type == "materialUpdated")
            {
                if (!Int32.TryParse(args.Id, out var matID))
                {
                    MessageBox.Show("Material ID must be an integer value.");
                    return;
                }

                // FindBy may return null, for example if the material was removed. Then no row
                // is changed.
                var md = MaterialLibrary.Instance.FindBy(matID);
                if (md == null)
                    return;
                //Update the material name shown in the dataGridView_Materials
                foreach (DataGridViewRow row in dataGridView_Materials.Rows)
                {
                    var layerMat = row.DataBoundItem as LayerMaterialInfo;
                    if(layerMat != null)
                    {
                        if(layerMat.LayerMaterial.MaterialID == md.ID)
                        {
                            layerMat.MaterialString = md.MaterialString;
                        }
                    }
                }
                dataGridView_Materials.Refresh();
            }
        }

        /// <summary>
        /// Every add event marks the library dirty. For "groupAdded", Id is the new group name and
        /// is appended to the filter. For "materialAdded", Id is compared with the selected group,
        /// and the list reloads only if it matches or "All" is shown. The filter handler is called
        /// directly with null arguments because it reads only the combo text.
        /// </summary>
        private void MaterialLibraryEvents_EntityAdded(object sender, DrasaVan.Notification.EntityArgs args)
        {
            materialLibraryUpdated = true;
            if(args.Type == "groupAdded")
            {
                comboBox_MatFilter.Items.Add(args.Id);
                comboBox_MatFilter.Refresh();
            }
            else if(args.Type == "materialAdded")
            {
                //Updating active group or 'ALL' group need to be refresh the material.
                if((string)comboBox_MatFilter.SelectedItem == args.Id || comboBox_MatFilter.Text == "All")
                {
                    comboBox_MatFilter_SelectedIndexChanged(null, null);
                }
            }
        }
        ~MaterialCtrl()
        {
        }

        void MaterialCtrl_Load(object sender, EventArgs e)
		{
            // Items are rebuilt from scratch, so "All" is always index 0, followed by each library
            // group in library order.
            comboBox_MatFilter.Items.Clear();
            comboBox_MatFilter.Items.Add("All");
            // With no groups, only "All" exists and no index is set, so the list box stays empty
            // until the user picks a filter.
            if(MaterialLibrary.Instance.MaterialGroups.HasElement())
            {
                foreach(var group in MaterialLibrary.Instance.MaterialGroups)
                {
                    comboBox_MatFilter.Items.Add(group);
                }

                int countryIndex = 0;
                // FindString is a case-insensitive prefix match that returns -1 when no item
                // starts with the text. Math.Max maps -1 to 0, so an unknown stored group or a
                // missing default group falls back to "All". Setting SelectedIndex from -1 raises
                // SelectedIndexChanged, which fills the list box.
                if(string.IsNullOrWhiteSpace(MaterialLibrary.Instance.ActiveMaterialGroup))
                {
                    //Default after load.
                    countryIndex = Math.Max(0,comboBox_MatFilter.FindString("EN 17037"));
                }
                else
                {
                    countryIndex = Math.Max(0,comboBox_MatFilter.FindString(MaterialLibrary.Instance.ActiveMaterialGroup));
                }
                comboBox_MatFilter.SelectedIndex = countryIndex;
            }
        }

        /// <summary>
        /// Derived controls override this to show the two detect checkboxes. In this base it is
        /// false, so those boxes stay hidden and their handlers never remove rows.
        /// </summary>
        protected virtual bool ShowDetectInteriorSurfaces
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Override to return true to group the grid rows by the "Category" column.
        /// </summary>
        protected virtual bool EnableCategoryForGridview
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Reloads the editor, then syncs the table checkbox with the library. Setting Checked to
        /// its current value raises no CheckedChanged, so the handler is also called directly and
        /// the grid is always rebuilt. When the value differs, the rebuild runs twice.
        /// </summary>
        public override void Populate()
        {
            materialLibraryCtrl.Populate();
            if(checkBox_UseMaterialSettings.Checked != MaterialLibrary.Instance.UseUserMaterialsMap)
            {
                checkBox_UseMaterialSettings.Checked = MaterialLibrary.Instance.UseUserMaterialsMap;
            }
            checkBox_UseMaterialSettings_CheckedChanged(null, null);

            // The detect checkboxes are set after the rebuild. Their handlers run only when
            // Checked actually changes, and unchecking removes the matching rows from the new
            // grid.
            checkBox_DetectInteriorSurfaces.Checked = MaterialLibrary.Instance.DetectInteriorSurfaces;
            checkBox_DetectWindowFrames.Checked = MaterialLibrary.Instance.DetectWindowFrames;
        }

        /// <summary>
        /// The editor saves first. With the table on, grid rows replace the material section.
        /// Example: grid has A and B; stored section 0 holds A, "---x---" (hidden) and C (not
        /// hidden). The result is A and B from the grid plus "---x---"; C is dropped. The settings
        /// and active group are then written whether or not the table is on, the library is
        /// persisted, the change event fires and the dirty flag clears. Always returns true.
        /// </summary>
        public override bool Save()
        {
            materialLibraryCtrl.Save();

            if(checkBox_UseMaterialSettings.Checked)
            {
                //Save Material assignment to the layers on the layers material Map.
                var pairs = new List<LayerMaterial>();
                foreach (DataGridViewRow row in dataGridView_Materials.Rows)
                {
                    var lm = row.DataBoundItem as LayerMaterialInfo;
                    if (lm != null) pairs.Add(lm.LayerMaterial);
                }

                // The grid rows replace their layers in the material section. Layers hidden from
                // the grid, such as "---" layers and removed interior rows, keep their stored entry.
                var shownLayers = new HashSet<string>(pairs.Select(p => p.Layername));
                // Stored entries are read before Replace so the hidden layers can be carried over.
                // With no section 0, only the grid rows are written.
                var storedSection = MaterialLibrary.Instance.GetMaterialSection(MaterialIdSection.Section0);
                if (storedSection != null)
                    pairs.AddRange(storedSection.Map.Where(p => layersHiddenFromGrid.Contains(p.Layername) && !shownLayers.Contains(p.Layername)).ToList());
                MaterialLibrary.Instance.MaterialSection.Replace(pairs);

                //Save the model materials
                ModelDetails model = new ModelDetails(uiBase.EntityBll.DocumentJobFolder,
                                                     BridaNex.Helper.GROUPS.LAYER,
                                                     BridaNex.Helper.AggregateMethod.NoAggregate);

                var creater = new RadOctreeAcceleraterCreater();
                // Writes the section just replaced into the model for the document job folder,
                // with layer grouping and no aggregation.
                creater.SaveModelMaterials(model, MaterialLibrary.Instance.MaterialSection, true);
            }

            MaterialLibrary.Instance.DetectInteriorSurfaces = checkBox_DetectInteriorSurfaces.Checked;
            MaterialLibrary.Instance.DetectWindowFrames = checkBox_DetectWindowFrames.Checked;
            // The combo text, for example "All", becomes the active group that the Load handler
            // selects next time.
            MaterialLibrary.Instance.ActiveMaterialGroup = this.comboBox_MatFilter.Text;
            MaterialLibrary.Update();

            MaterialLibrary.MaterialChangedEvent?.Invoke(null, "materialDialog");
            materialLibraryUpdated = false;
            return true;
        }
		
		/// <summary>
        /// Bind an empty layer material list to the grid view and set up its columns
        /// </summary>
        private void BindLayerMaterialDGV()
        {
            // The hidden set is cleared together with the list, because the caller refills both.
            // AutoGenerateColumns creates one column per public property of LayerMaterialInfo.
            dgvBindingSource.DataSource = new List<DrasaVan.DataAccessLayer.Framework.Materials.LayerMaterialInfo>();
            layersHiddenFromGrid.Clear();

            dataGridView_Materials.AutoGenerateColumns = true;
            dataGridView_Materials.DataSource = dgvBindingSource;
            dataGridView_Materials.Refresh();

            grouper = null;
            if (EnableCategoryForGridview)
            {
                grouper = new DataGridViewGrouper(this.dataGridView_Materials);
                grouper.SetGroupOn(this.dataGridView_Materials.Columns["Category"]);
            }

            // Keys are property names and values are display headers: "LayerName" shows the
            // project's material source name, and "MaterialName" shows "Material Name". A column
            // stays visible if its header matches either side, so headers renamed on an earlier
            // bind still count. Every other column is hidden, and all columns fill the width.
            var headers = new Dictionary<string, string>
            {
                {"LayerName", ProjectDetails.Instance.MaterialSourceName },
                {"MaterialName","Material Name"}
            };

            foreach (DataGridViewColumn column in dataGridView_Materials.Columns)
            {
                var visible = headers.ContainsKey(column.HeaderText) ||
                              headers.ContainsValue(column.HeaderText);
                column.Visible = visible;
                column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                if (visible && headers.ContainsKey(column.HeaderText))
                {
                    column.HeaderText = headers[column.HeaderText];
                }
            }
        }

        /// <summary>
        /// Keeps every library material for "All", otherwise only exact Group matches. The
        /// selection handler is detached while rebinding, so setting DataSource and clearing the
        /// selection shows no details. Afterward no material is selected, and Update reports none.
        /// An empty result only clears DataSource.
        /// </summary>
        void comboBox_MatFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            string activeMaterialGroup = comboBox_MatFilter.Text;
            if (string.IsNullOrWhiteSpace(activeMaterialGroup))
                return;

            List<MaterialDetails> matDetails = new List<MaterialDetails>();
            foreach (var item in MaterialLibrary.Instance.Library)
            {
                if (activeMaterialGroup == "All" || item.Group == activeMaterialGroup)
                {
                    matDetails.Add(item);
                }
            }

            if (matDetails.Count > 0)
            {
                listBox_mat_allias.SelectedIndexChanged -= listBox_mat_allias_SelectedIndexChanged;
                listBox_mat_allias.DataSource = matDetails;
                listBox_mat_allias.DisplayMember = "Name";
                listBox_mat_allias.ValueMember = "ID";
                listBox_mat_allias.SelectedIndex = -1;
                listBox_mat_allias.SelectedIndexChanged += listBox_mat_allias_SelectedIndexChanged;
            }
            else
                listBox_mat_allias.DataSource = null;
        }

        /// <summary>
        /// Assigns the selected library material to every selected grid row and marks each one
        /// user-defined, which drops the gray background. Unlike Paste, it saves right away.
        /// </summary>
        void button_UpdateMaterial_Click(object sender, EventArgs e)
        {
            MaterialDetails md = GetSelectedMaterial();

            if (md == null)
            {
                MessageBox.Show("No Material is selected. Please select a Material name");
                return;
            }

            // Rows that are not LayerMaterialInfo are skipped. With no rows selected, nothing
            // changes but Save still runs.
            foreach (DataGridViewRow row in dataGridView_Materials.SelectedRows)
            {
                var lm = row.DataBoundItem as LayerMaterialInfo;
                if (lm != null)
                {
                    lm.LayerMaterial.MaterialID = md.ID;
                    lm.LayerMaterial.IsUserdefined = true;
                    lm.MaterialName = md.Name;
                    lm.MaterialString = md.MaterialString;
                }
            }
            
            dataGridView_Materials.Refresh();

            Save();
        }

        /// <summary>
        /// SelectedValue is the material ID because ValueMember is "ID". It is null when nothing is
        /// selected, which maps to -1 and returns null. An ID that is no longer in the library also
        /// returns null.
        /// </summary>
        MaterialDetails GetSelectedMaterial()
        {
            var matID = listBox_mat_allias.SelectedValue == null ? -1 : (int)listBox_mat_allias.SelectedValue;
            if (matID < 0) return null;
            var md = MaterialLibrary.Instance.FindBy(matID);
            if (md == null) return null;

            return md;
        }

        /// <summary>
        /// Adds a grid row for one stored entry. Returning false makes the caller record the layer
        /// as hidden. That happens for names that both start and end with "---", such as
        /// "---base---" or just "---", and for IDs not found in the library.
        /// </summary>
        bool AddMaterialToList(LayerMaterial layerMaterial)
        {
            //Do not load LayerMaterial that starts with --- and ends with ---
            if(layerMaterial.Layername.StartsWith("---") && layerMaterial.Layername.EndsWith("---"))
            {
                return false;
            }

            MaterialDetails md = MaterialLibrary.Instance.FindBy(layerMaterial.MaterialID);
            
            if (md != null)
            {
                var lm = new LayerMaterialInfo(layerMaterial, layerMaterial.Layername, md.Name, md.MaterialString);
                dgvBindingSource.Add(lm);
                return true;
            }

            return false;
        }
       
        /// <summary>
        /// A job status change rebuilds the grid the same way as toggling the table checkbox.
        /// </summary>
        public void StatusChangeEvent_Notify(object sender, DrasaVan.Notification.JobArgs args)
        {
            this.checkBox_UseMaterialSettings_CheckedChanged(null, null);
        }
		
		/// <summary>
		/// Rebuild path. It stores the checkbox state in the library and enables or disables the
		/// assignment controls to match. It then rebinds an empty list and, when the table is on,
		/// adds the cloned section 0 entries, recording the rejected ones as hidden.
		/// </summary>
		void checkBox_UseMaterialSettings_CheckedChanged(object sender, EventArgs e)
		{
            MaterialLibrary.Instance.UseUserMaterialsMap = checkBox_UseMaterialSettings.Checked;
            
            this.comboBox_MatFilter.Enabled =
                listBox_mat_allias.Enabled =
                dataGridView_Materials.Enabled =
                txt_matDetails.Enabled =
                button_UpdateMaterial.Enabled = checkBox_UseMaterialSettings.Checked;

            BindLayerMaterialDGV();
            
            if (MaterialLibrary.Instance.UseUserMaterialsMap)
            {
                var matSection = MaterialLibrary.Instance.GetMaterialSection(MaterialIdSection.Section0);
                if (matSection != null)
                {
                    //Clone Map so an update to a material will not update the Values of Map in Radiance Octree creator
                    var map = BridaNex.Helper.CloneObject(matSection.Map.ToList());
                    //Loading the Map with userdefined layers listed last
                    foreach (var layerMaterial in map.AsReadOnly().OrderBy(lm => lm.IsUserdefined).ToList().AsReadOnly())
                    {
                        // OrderBy on a bool puts false first, and the sort is stable. So [U1 user,
                        // A, U2 user, B] loads as A, B, U1, U2. AddMaterialToList returns false
                        // for rows it skips, and those layers go into the hidden set that Save
                        // uses.
                        if (!this.AddMaterialToList(layerMaterial))
                            layersHiddenFromGrid.Add(layerMaterial.Layername);
                    }
                }
            }

            //Reselect Previously selected material information.
            if (dataGridView_Materials.SelectedRows != null &&
                dataGridView_Materials.SelectedRows.Count > 0)
            {
                // After rebinding, if a row is selected, the details box shows its assigned
                // material.
                var layerMatInfo = dataGridView_Materials.SelectedRows[0].DataBoundItem as LayerMaterialInfo;
                var md = MaterialLibrary.Instance.FindBy(layerMatInfo.LayerMaterial.MaterialID);
                if (md != null)
                {
                    this.DisplayMaterialDetails(md);
                }
            }

            //If show DetectInteriorSurfaces = true, show DetectInteriorSurfaces checkbox and DetectWindowFrames
            this.checkBox_DetectInteriorSurfaces.Visible =
                this.ShowDetectInteriorSurfaces && MaterialLibrary.Instance.UseUserMaterialsMap;
            // Both detect checkboxes are shown only when the derived control enables them and the
            // table is on.
            this.checkBox_DetectWindowFrames.Visible =
                this.ShowDetectInteriorSurfaces && MaterialLibrary.Instance.UseUserMaterialsMap;

            // The red hint shows only when the table is on and no rows were loaded, including when
            // every stored layer was hidden.
            this.label_info.Visible = MaterialLibrary.Instance.UseUserMaterialsMap && dgvBindingSource?.Count == 0;
        }

        /// <summary>
        /// Called per cell, so each cell of a row whose assignment is not user-defined gets a light
        /// gray (240,240,240) background. User-defined rows and unbound rows keep their default
        /// style.
        /// </summary>
        private void dataGridView_Materials_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            Color gray = Color.FromArgb(240, 240, 240);

            if(e.RowIndex < dataGridView_Materials.Rows.Count)
            {
                var dataRow = dataGridView_Materials.Rows[e.RowIndex].DataBoundItem as LayerMaterialInfo;
                if(dataRow == null)
                {
                    return;
                }

                if (!dataRow.LayerMaterial.IsUserdefined)
                {
                    e.CellStyle.BackColor = gray;
                }
            }
        }

        /// <summary>
        /// Opens the library at the material of the first selected row. With no selection, initID
        /// stays -1 and nothing is preselected.
        /// </summary>
        private void btn_Library_Click(object sender, EventArgs e)
        {
            int initID = -1;
            if (dataGridView_Materials.SelectedRows.Count > 0)
            {
                var lmInfo = dataGridView_Materials.SelectedRows[0].DataBoundItem as LayerMaterialInfo;
                if (lmInfo != null)
                {
                    initID = lmInfo.LayerMaterial.MaterialID;
                }
            }

            OpenLibrary(initID);
        }

        void listBox_mat_allias_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // IndexFromPoint gives -1 when the double-click misses every item, for example below
            // the last one, and such clicks are ignored. A hit index maps straight into the bound
            // List<MaterialDetails>.
            int index = listBox_mat_allias.IndexFromPoint(e.Location);
            if (index >= 0)
            {
                var libMats = (List < MaterialDetails >) listBox_mat_allias.DataSource;
                OpenLibrary(libMats[index].ID);
            }
        }

        void dataGridView_Materials_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header double-clicks have RowIndex -1 and are ignored. An unbound row opens the
            // library with -1, which means no preselection.
            if(e.RowIndex >= 0 && e.RowIndex < dataGridView_Materials.Rows.Count)
            {
                var lm = dataGridView_Materials.Rows[e.RowIndex].DataBoundItem as LayerMaterialInfo;
                this.OpenLibrary(lm != null ? lm.LayerMaterial.MaterialID : -1);
            }
        }

        /// <summary>
        /// Shows the shared editor through FormHelper with the refresh callback. The lambda
        /// captures matID and preselects that material only when it is 0 or more.
        /// </summary>
        private void OpenLibrary(int matID = -1)
        {
            //Define a refresh function that after the Dialog closed. (Any update to material)
            Action refreshFunc = () =>
            {
                this.materialLibraryCtrl.Populate();

                if (matID >= 0)
                {
                    materialLibraryCtrl.ActiveMaterialID = matID;
                }
            };
            ZENVELOR.FormHelper.CreateCtrlDialogue(materialLibraryCtrl, BridaNex.Helper.FormType.CONTROL_MATERIAL_LIBRARY, this, refreshFunc, true);
        }
        void listBox_mat_allias_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The bounds check against the bound list keeps a stale index from reading past its
            // end.
            if (this.listBox_mat_allias.SelectedIndex >= 0)
            {
                var libMats = (List<MaterialDetails>)this.listBox_mat_allias.DataSource;
                if (this.listBox_mat_allias.SelectedIndex < libMats.Count)
                {
                    this.DisplayMaterialDetails(libMats[this.listBox_mat_allias.SelectedIndex]);
                }
            }
        }

        /// <summary>
        /// A single click shows the details of the row's assigned material. Header clicks are
        /// ignored, and an ID missing from the library leaves the box unchanged.
        /// </summary>
        private void dataGridView_Materials_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if(e.RowIndex >= 0 && e.RowIndex < dataGridView_Materials.Rows.Count)
            {
                var layerMat = dataGridView_Materials.Rows[e.RowIndex].DataBoundItem as LayerMaterialInfo;
                var md = MaterialLibrary.Instance.FindBy(layerMat.LayerMaterial.MaterialID);
                if (md != null)
                {
                    this.DisplayMaterialDetails(md);
                }
            }
        }

        /// <summary>
        /// Parses MaterialString from position 0 and builds the text by material type. Percentages
        /// are Truncate(value, 4) * 100, so a reflectance of 0.5 shows as 50%. A name of
        /// "DiffuseTexture" replaces the type in the first line.
        /// </summary>
        private void DisplayMaterialDetails(MaterialDetails md)
        {
            //Material Parser that go back to parameter that is created from.
            int idx = 0;
            var mp = MaterialHelper.ParseParams(md.MaterialString, ref idx);

            //display information of material
            var info = new List<string>
            {
                //command is DiffuseTexture - Displace.that with Name. Set to name as output to avoid confusion.
                $"{ (mp.Name == "DiffuseTexture" ? "DiffuseTexture" : mp.Type.ToString())}",
                Environment.NewLine,
                Environment.NewLine,
            };
            if (mp.Name == "DiffuseTexture")
            {
                info.Add($"TexturePath: {mp.TexturePath}");

                info.Add(Environment.NewLine + Environment.NewLine);
                info.Add($"Reflectance (R, G, B): ");
                info.Add($"({BridaNex.Helper.Truncate(mp.Reflectance.X, 4) * 100}% {BridaNex.Helper.Truncate(mp.Reflectance.Y, 4) * 100}% {BridaNex.Helper.Truncate(mp.Reflectance.Z, 4) * 100}%)");
            }
            else if (mp.Type == BridaNex.Helper.Material_Types.MATERIAL_WWR_THINGLASS)
            {
                // Thin glass shows only the Y channel. Transmissivity is derived from that
                // transmittance and the refractive index, and the index is shown with two
                // decimals.
                info.Add($"Transmittence : {BridaNex.Helper.Truncate(mp.Transmittance.Y, 4) * 100}%");
                info.Add(Environment.NewLine);
                info.Add($"Transmissivity: {BridaNex.Helper.Truncate(ThinGlass.CalcTransmissivity(mp.Transmittance.Y, mp.RefractiveIndex).Y, 4) * 100}%");

                info.Add(Environment.NewLine + Environment.NewLine);
                info.Add($"Reflectance : {BridaNex.Helper.Truncate(mp.Reflectance.Y, 4) * 100}%");
                info.Add(Environment.NewLine);
                info.Add($"Refractive Index: {mp.RefractiveIndex:F2}");
            }
            else if (mp.Type == BridaNex.Helper.Material_Types.TransTree)
            {
                // The transmittance line is the dot product of Transmittance with LightVector.One,
                // divided by 3, squared and rounded to 4 places.
                double summerTransmittance = BridaNex.Helper.Round(Math.Pow(mp.Transmittance.Dot(LightVector.One) / 3, 2), 4);
                info.Add($"Transmittence : {summerTransmittance:0.######}");
                info.Add(Environment.NewLine);

                info.Add(Environment.NewLine);
                info.Add($"Reflectance : {BridaNex.Helper.Truncate(mp.Reflectance.X, 4) * 100}% {BridaNex.Helper.Truncate(mp.Reflectance.Y, 4) * 100}% {BridaNex.Helper.Truncate(mp.Reflectance.Z, 4) * 100}%");
            }
            else if (mp.Type == BridaNex.Helper.Material_Types.AnnualTree)
            {
                int idxAnnual = 0;
                // Annual trees are parsed again from the whole string, split on single spaces. If
                // the result is not an AnnualTree, only the type line is shown.
                var annualTree = DrasaVan.DataAccessLayer.Framework.Materials.MaterialHelper.Parse(md.MaterialString.Split(' '), ref idxAnnual) as DrasaVan.DataAccessLayer.Framework.Materials.AnnualTree;
                if (annualTree != null)
                {
                    // The stored transmittance is squared and rounded, so 0.8 is shown as 0.64.
                    // Winter below uses the same rule.
                    double SummerTransmittance = BridaNex.Helper.Round(Math.Pow(annualTree.SummerMaterial.Transmittance, 2), 4);
                    info.Add($"Summer :");
                    info.Add(Environment.NewLine);
                    info.Add($"Transmittence : {SummerTransmittance:0.######}");

                    info.Add(Environment.NewLine);
                    info.Add($"Reflectance : {BridaNex.Helper.Truncate(annualTree.SummerMaterial.Reflectivity.X, 4) * 100}% {BridaNex.Helper.Truncate(annualTree.SummerMaterial.Reflectivity.Y, 4) * 100}% {BridaNex.Helper.Truncate(annualTree.SummerMaterial.Reflectivity.Z, 4) * 100}%");

                    info.Add(Environment.NewLine);
                    info.Add(Environment.NewLine);

                    double WinterTransmittance = BridaNex.Helper.Round(Math.Pow(annualTree.WinterMaterial.Transmittance, 2), 4);
                    info.Add($"Winter :");
                    info.Add(Environment.NewLine);
                    info.Add($"Transmittence : {WinterTransmittance:0.######}");

                    info.Add(Environment.NewLine);
                    info.Add($"Reflectance : {BridaNex.Helper.Truncate(annualTree.WinterMaterial.Reflectivity.X, 4) * 100}% {BridaNex.Helper.Truncate(annualTree.WinterMaterial.Reflectivity.Y, 4) * 100}% {BridaNex.Helper.Truncate(annualTree.WinterMaterial.Reflectivity.Z, 4) * 100}%");

                }
            }
            else if (mp.Type == BridaNex.Helper.Material_Types.MATERIAL_ANTIMATTER)
            {
                info.Add($"Reflectance (R, G, B): ");
                info.Add($"({BridaNex.Helper.Truncate(mp.Reflectance.X, 4) * 100}% {BridaNex.Helper.Truncate(mp.Reflectance.Y, 4) * 100}% {BridaNex.Helper.Truncate(mp.Reflectance.Z, 4) * 100}%)");
                info.Add(Environment.NewLine + Environment.NewLine);

                info.Add($"Specularity: {BridaNex.Helper.Truncate(mp.Specularity, 4) * 100}%");
                info.Add(Environment.NewLine);
                info.Add($"Roughness  : {mp.RoughnessU:0.######}");
                info.Add(Environment.NewLine);

                info.Add($"Diffuse Transmittance: {BridaNex.Helper.Truncate(mp.Transmittance.Y, 4) * 100}%");
                info.Add(Environment.NewLine);
                info.Add($"Transmitted Specularity: {BridaNex.Helper.Truncate(mp.TransmissionSpecularity, 4) * 100}%");
                info.Add(Environment.NewLine + Environment.NewLine);
            }
            else
            {
                info.Add($"Reflectance (R, G, B): ");
                info.Add($"({BridaNex.Helper.Truncate(mp.Reflectance.X, 4) * 100}% {BridaNex.Helper.Truncate(mp.Reflectance.Y, 4) * 100}% {BridaNex.Helper.Truncate(mp.Reflectance.Z, 4) * 100}%)");
                info.Add(Environment.NewLine + Environment.NewLine);

                // Plastic and metal skip the specularity and roughness lines; every other type in
                // this branch shows them.
                if (!new HashSet<BridaNex.Helper.Material_Types> { BridaNex.Helper.Material_Types.MATERIAL_PLASTIC, BridaNex.Helper.Material_Types.MATERIAL_METAL }.Contains(mp.Type))
                {
                    info.Add($"Specularity: {BridaNex.Helper.Truncate(mp.Specularity, 4) * 100}%");
                    info.Add(Environment.NewLine);
                    info.Add($"Roughness  : {mp.RoughnessU:0.######}");
                    info.Add(Environment.NewLine);
                }
            }
            // Entries are joined with no separator; line breaks come only from the NewLine
            // entries.
            this.txt_matDetails.Text = string.Join("", info.ToArray());
        }

        /// <summary>
        /// Clears sections 0, 1 and 2 and persists them at once, without asking. Only the grid list
        /// is emptied; the filter, the list box and the details box keep their contents.
        /// </summary>
        private void btn_ClearAll_Click(object sender, EventArgs e)
        {
            MaterialLibrary.Instance.GetMaterialSection(0).Clear();
            MaterialLibrary.Instance.GetMaterialSection(1).Clear();
            MaterialLibrary.Instance.GetMaterialSection(2).Clear();
            MaterialLibrary.Update();

            dgvBindingSource.Clear();
            dataGridView_Materials.Refresh();
        }

        /// <summary>
        /// Acts only when the table is on, the derived control shows the box and the box is being
        /// unchecked. Checking it again does not bring the rows back; that takes a rebuild through
        /// Populate or the table checkbox.
        /// </summary>
        private void checkBox_DetectInteriorSurfaces_CheckedChanged(object sender, EventArgs e)
        {
            if(MaterialLibrary.Instance.UseUserMaterialsMap)
            {
                if (this.ShowDetectInteriorSurfaces && !checkBox_DetectInteriorSurfaces.Checked)
                {
                    //Remove rows that has layer name as SELLARIO_InteriorWalls, SELLARIO_Floors & SELLARIO_Ceilings
                    var matTypesHiddenColour = new HashSet<string>(StringComparer.OrdinalIgnoreCase)//It should ignore case sensitive.
                    {
                        "sellario_interiorwalls", "sellario_floors", "sellario_ceilings"
                    };
                    
                    var rowsToRemove = new List<DataGridViewRow>();
                    foreach (DataGridViewRow dgvRow in dataGridView_Materials.Rows)
                    {
                        var dataRow = dgvRow.DataBoundItem as LayerMaterialInfo;
                        // LayerName is compared without regard to case, so "SELLARIO_Floors" and
                        // "sellario_floors" both match.
                        if (dataRow == null || !matTypesHiddenColour.Contains(dataRow.LayerName))
                        {
                            continue;
                        }

                        rowsToRemove.Add(dgvRow);
                    }

                    if (rowsToRemove.HasElement())
                    {
                        // Removal happens after the loop, because removing rows while enumerating
                        // Rows would change the collection mid-iteration. For a bound grid,
                        // removing a row also removes its item from dgvBindingSource; Save keeps
                        // the layer's stored entry instead.
                        rowsToRemove.ForEach(r => { layersHiddenFromGrid.Add(((LayerMaterialInfo)r.DataBoundItem).LayerName); dataGridView_Materials.Rows.Remove(r); });
                    }
                }
            }
        }

        /// <summary>
        /// Same removal as the interior handler, for the single window-frame layer name, matched
        /// without regard to case.
        /// </summary>
        private void checkBox_DetectWindowFrames_CheckedChanged(object sender, EventArgs e)
        {
            if (MaterialLibrary.Instance.UseUserMaterialsMap)
            {
                if (this.ShowDetectInteriorSurfaces && !checkBox_DetectWindowFrames.Checked)
                {
                    //Remove rows that has layer name SELLARIO_window frame
                    var matTypesHiddenColour = new HashSet<string>(StringComparer.OrdinalIgnoreCase)//It should ignore case sensitive.
                    {
                        "sellario_windowframe",
                    };

                    var rowsToRemove = new List<DataGridViewRow>();
                    foreach (DataGridViewRow dgvRow in dataGridView_Materials.Rows)
                    {
                        var dataRow = dgvRow.DataBoundItem as LayerMaterialInfo;
                        if (dataRow == null || !matTypesHiddenColour.Contains(dataRow.LayerName))
                        {
                            continue;
                        }

                        rowsToRemove.Add(dgvRow);
                    }

                    if (rowsToRemove.HasElement())
                    {
                        rowsToRemove.ForEach(r => { layersHiddenFromGrid.Add(((LayerMaterialInfo)r.DataBoundItem).LayerName); dataGridView_Materials.Rows.Remove(r); });
                    }
                }
            }
        }

        /// <summary>
        /// Header lines hold the timestamp and library file version, then a " , " spacer and the
        /// column names, followed by one line per bound row. Values are written unquoted, with ", "
        /// between them.
        /// </summary>
        private void button_ExportList_Click(object sender, EventArgs e)
        {
            //convert the material list to the string list.
            //convert the grid view to string.
            if (dataGridView_Materials.Rows.Count == 0)
            {
                MessageBox.Show("No materials on the list to export");
                return;
            }

            List<string> materialList = new List<string>();
            materialList.Add($"Date Created: {DateTime.Now}, File version: {MaterialLibrary.Instance.FileVersion}");
            materialList.Add(" , ");
            materialList.Add("Layer Name, Material Name, Material");

            foreach (DataGridViewRow row in dataGridView_Materials.Rows)
            {
                var lm = row.DataBoundItem as LayerMaterialInfo;
                if (lm != null)
                {
                    materialList.Add($"{lm.LayerName}, {lm.MaterialName}, {lm.MaterialString}");
                }
            }

            //Save to job folder.
            var fileName = uiBase.EntityBll.ModelName + "-MaterialList.csv";
            // The file goes to the job folder, named after the model, and WriteAllLines replaces
            // any existing file of that name.
            File.WriteAllLines(Path.Combine(uiBase.EntityBll.DocumentJobFolder, fileName), materialList.ToArray());

            MessageBox.Show($"List of materials exported to the job folder as\n{fileName}");
        }

        /// <summary>
        /// The user picks a drawing file with the current extension. Its library XML is copied over
        /// this project's library file, creating the folder if needed, and then the library is
        /// reloaded and the control repopulated. If the source file does not exist, nothing is
        /// copied, but the reload and the success message still run. Any exception shows one
        /// generic message.
        /// </summary>
        private void button_Import_Click(object sender, EventArgs e)
        {
            try
            {
                var findProject = new OpenFileDialog();
                findProject.CheckFileExists = true;
                findProject.CheckPathExists = true;
                findProject.DefaultExt = "Drawing File|*" + uiBase.EntityBll.FileExtension;
                findProject.Filter = "Drawing File|*" + uiBase.EntityBll.FileExtension;
                findProject.Multiselect = false;
                findProject.Title = $"Open {BridaNex.Helper.GetProductName()} Drawing file";

                if (findProject.ShowDialog() == DialogResult.Cancel)
                    return;

                var fileName = findProject.FileName;
                // An imported drawing keeps its data in a sibling folder named after the file plus
                // "_Brirolia".
                var importedProjectFilePath = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + "_Brirolia");

                var fileList = new Dictionary<string, string>();

                //MaterialLibaryFile sourcePath, targetPath,
                fileList.Add(Path.Combine(importedProjectFilePath, importedProjectFilePath, "Assets","Materials", "MaterialLibrary.xml"), 
                             Path.Combine(uiBase.EntityBll.DocumentAssetsFolder, "Materials", "MaterialLibrary.xml"));

                foreach (var file in fileList)
                {
                    var sourcePath = file.Key;
                    var targetPath = file.Value;

                    // The path check stops a copy of the file onto itself when the chosen drawing
                    // is the current project.
                    if (targetPath != sourcePath && File.Exists(sourcePath))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(targetPath));
                        File.Copy(sourcePath, targetPath, true);
                    }
                }
                MaterialLibrary.Load();
                this.Populate();
                MessageBox.Show($"Material Library has been imported from {importedProjectFilePath} folder.\nPress Apply to save changes.\n\nYou must Re-Convert the model now.");
            }
            catch (Exception)
            {
                MessageBox.Show("Error occurred when importing Project Details and Materials from another file.");
            }
        }

        /// <summary>
        /// Right-click on a data row builds a fresh menu: Copy always, and Paste only once
        /// something has been copied. Copy uses the right-clicked row, while Paste targets the
        /// selected rows, and the two can differ. Example label: "Paste Brick Material to Wall,
        /// Roof".
        /// </summary>
        private void dataGridView_Materials_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if(e.RowIndex == -1)
                {
                    return;
                }
                _selectedMaterialRow = e.RowIndex;

                ContextMenuStrip myMenu = new ContextMenuStrip();

                LayerMaterialInfo layerMatInfo = dataGridView_Materials.Rows[_selectedMaterialRow].DataBoundItem as LayerMaterialInfo;
                string materialName = "";
                if(!string.IsNullOrWhiteSpace(layerMatInfo.MaterialName))
                {
                    materialName = "(" + layerMatInfo.MaterialName + ")";
                }
                //Copy material on a selected row
                string copyMessagge = "Copy " + materialName + " Material";
                myMenu.Items.Add(copyMessagge).Click += copyMaterial_click;
                
                //Paste Material of selected row
                if(_copiedMaterial != null)
                {
                    string pasteMessage = "Paste " + _copiedMaterial.Name + " Material";

                    if(dataGridView_Materials.SelectedRows.Count > 0)
                    {
                        pasteMessage += " to ";

                        List<string> selectedNames = new List<string>();

                        foreach (DataGridViewRow row in dataGridView_Materials.SelectedRows)
                        {
                            var layerMat = row.DataBoundItem as LayerMaterialInfo;
                            selectedNames.Add(layerMat.LayerName);
                        }

                        pasteMessage += string.Join(", ", selectedNames);
                    }

                    myMenu.Items.Add(pasteMessage).Click += pasteMaterial_click;
                }

                // A new menu is built on every right-click and is disposed after it closes.
                myMenu.Closed += (s, args) => BeginInvoke(new Action(myMenu.Dispose));
                myMenu.Show(Cursor.Position);
            }
        }

        /// <summary>
        /// Looks up the library material of the right-clicked row and keeps a reference in
        /// _copiedMaterial; the message says Clipboard, but only that field is set. Any exception,
        /// such as the stored row index no longer existing after a rebuild, shows a generic
        /// message.
        /// </summary>
        private void copyMaterial_click(object sender, EventArgs e)
        {
            try
            {
                LayerMaterialInfo layerMatInfo = dataGridView_Materials.Rows[_selectedMaterialRow].DataBoundItem as LayerMaterialInfo;
                MaterialDetails md = MaterialLibrary.Instance.FindBy(layerMatInfo.LayerMaterial.MaterialID);

                if (md == null)
                {
                    MessageBox.Show("The selected material is not found in material library.");
                    return;
                }
                _copiedMaterial = md;
                MessageBox.Show(_copiedMaterial.Name + " Material of " + layerMatInfo.LayerName + " is copied to the Clipboard.");
            }
            catch(Exception)
            {
                MessageBox.Show("Something went wrong while copying the material.");
            }
        }

        /// <summary>
        /// Sets the same fields as the Update button on every selected row but does not save. It
        /// only marks the library dirty, so Apply or the exit prompt persists it. With nothing
        /// copied, it does nothing.
        /// </summary>
        private void pasteMaterial_click(object sender, EventArgs e)
        {
            if(_copiedMaterial != null)
            {
                if(dataGridView_Materials.SelectedRows.Count < 1)
                {
                    MessageBox.Show("Please select at least one row to paste the material.");
                    return;
                }

                foreach (DataGridViewRow selectedRow in dataGridView_Materials.SelectedRows)
                {
                    var lm = selectedRow.DataBoundItem as LayerMaterialInfo;
                    lm.LayerMaterial.MaterialID = _copiedMaterial.ID;
                    lm.LayerMaterial.IsUserdefined = true;
                    lm.MaterialName = _copiedMaterial.Name;
                    lm.MaterialString = _copiedMaterial.MaterialString;
                }

                materialLibraryUpdated = true;
                dataGridView_Materials.Refresh();
            }
        }

        /// <summary>
        /// Opens the help knowledge base at its material section.
        /// </summary>
        private void button_Help_Click(object sender, EventArgs e)
        {
            BridaNex.Helper.OpenKnowledgeBase(BridaNex.Helper.HelpSections.Material);
        }
    }
}
