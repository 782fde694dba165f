/*
 * Shows the material library as a tree of group folders, edits the selected material in a form
 * whose visible fields depend on its type, writes adds, updates and deletes back to
 * MaterialLibrary.Instance, and renders a preview of the selection. Load binds the type and group
 * combo boxes, builds the preview scene once and selects ActiveMaterialID. Selecting a node parses
 * the stored material string into the fields and queues a render. Add and Update run AddMaterial,
 * which validates the fields into a new material string, updates the library and tree, and raises
 * MaterialGroupEvent. selectedMaterialID links the form to one library entry.
 */
using BridaNex;
using static BridaNex.Helper;
using ZENVELOR.Properties;
using ZENVELOR.WPFControls.View;
using ZENVELORHelper;
using DrasaVan;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure;
using DrasaVan.DataAccessLayer.Framework.Cameras;
using DrasaVan.DataAccessLayer.Framework.GeometryShapes;
using DrasaVan.DataAccessLayer.Framework.Materials;
using DrasaVan.Notification;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZENVELOR.Controls
{
    public partial class MaterialLibraryCtrl : UserControl
    {
        /// <summary>
        /// Host object. The BSDF browse button and BSDF validation read its EntityBll assets
        /// folder, so those paths need an instance made with the first constructor.
        /// </summary>
        private ZENVELOR.UIBase.ZENVELORBase uiBase;
        /// <summary>
        /// Supplied by the host and called by the Delete button to list the layer materials in use.
        /// It must be assigned before a delete, because button_del_Click calls it directly.
        /// </summary>
        public Func<List<LayerMaterial>> GetMaterialsFunc;
        /// <summary>
        /// Library ID of the material shown in the form, or -1 for none. AfterSelect and a
        /// successful Add set it. Populate, Delete and a failed parse reset it. Update refuses to
        /// run unless MaterialLibrary considers it valid.
        /// </summary>
        private int selectedMaterialID = -1;
        /// <summary>
        /// Gate checked in AfterSelect before a preview render is queued. Populate lowers it while
        /// rebuilding, and handle destruction lowers it for good.
        /// </summary>
        private bool RenderPreview = true;
        /// <summary>
        /// Material the host wants selected. Load passes it to SelectNode.
        /// </summary>
        public int ActiveMaterialID;
        /// <summary>
        /// Preview scene built once by CreateMaterialTestScene. RenderMaterial swaps its materials
        /// and shape list on every render.
        /// </summary>
        private AccelarateIntersect scene;
        /// <summary>
        /// Integrator that renders the preview scene into the picture box. CreateMaterialTestScene
        /// configures it.
        /// </summary>
        private DravoVan.Integrator.SurfaceIntegrator intg;
        /// <summary>
        /// Preview shapes. RenderMaterial picks them by index (0 sphere, 1-2 ground, 3-6 light
        /// panel), so their order must not change.
        /// </summary>
        private List<LEntity> ents;
        /// <summary>
        /// Notifies listeners with the tags "materialAdded", "groupAdded", "materialUpdated" and
        /// "materialDeleted".
        /// </summary>
        public Events MaterialGroupEvent = new Events();

        /// <summary>
        /// Stores the host before the designer controls are created.
        /// </summary>
        public MaterialLibraryCtrl(ZENVELOR.UIBase.ZENVELORBase _uiBase)
        {
            this.uiBase = _uiBase;
            this.InitializeComponent();
        }

        /// <summary>
        /// Designer-friendly constructor; uiBase stays unset.
        /// </summary>
        public MaterialLibraryCtrl()
        {
            InitializeComponent();
        }

        #region events
        /// <summary>
        /// Fills the combo boxes, builds the preview scene, then selects ActiveMaterialID so its
        /// render has a scene to draw into.
        /// </summary>
        private void MaterialLibraryCtrl_Load(object sender, EventArgs e)
        {
            // Only these types can be picked. Each item is a KeyValuePair<Material_Types, string>,
            // and the casts elsewhere depend on that. AfterSelect finds a stored type by matching
            // sMat.Type.ToString() against the displayed text.
            UIHelper.AddBindingSourceToComboBoxForEnum(new List<Material_Types>() { Material_Types.Diffuse, Material_Types.Mirror, Material_Types.TRANSLUCENT, Material_Types.ThinMaterial, Material_Types.TransTree, Material_Types.AnnualTree, Material_Types.Dielectric, Material_Types.Metal, Material_Types.Plastic, Material_Types.BSDFRadiance }, comboBox_MaterialTypes, "Value", "Key");
            // Binds the group names. The combo box stays editable, so a typed new name is accepted
            // and later registered by AddMaterial.
            UIHelper.AddBindingSourceToListControl(comboBox_group, new BindingSource(MaterialLibrary.Instance.MaterialGroups, null), "", "");
            // Defaults to the first group so a new material starts with a group.
            comboBox_group.SelectedIndex = 0;

            // Must run before SelectNode, because selecting a node can queue a render that uses
            // scene and intg.
            CreateMaterialTestScene();
            SelectNode(ActiveMaterialID);

            // Balloon tooltip for the Export button.
            ToolTip toolTip1 = new ToolTip() { IsBalloon = true };
            toolTip1.SetToolTip(button_export, "It will append new materials to the material template file in the appdata folder.");
        }
        #endregion
        #region Methods
        /// <summary>
        /// Host-facing save that runs the Update path on the current selection. It does nothing
        /// when no valid material is selected, and the success flag is dropped.
        /// </summary>
        public void Save()
        {
            AddMaterial(1);
        }

        /// <summary>
        /// Rebuilds the tree from the library with previews off and no selection. The finally block
        /// turns previews back on even after a logged failure.
        /// </summary>
        public void Populate()
        {
            try
            {
                // Stops selection events raised during the rebuild from starting renders.
                RenderPreview = false;
                selectedMaterialID = -1;

                BuildTreeView();
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                MessageBox.Show(ex.Message);
            }
            finally
            {
                RenderPreview = true;
            }
        }

        /// <summary>
        /// Keeps renders from being queued after the window handle is gone.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            RenderPreview = false;
        }

        /// <summary>
        /// Rebuilds the tree. Each group becomes a root keyed by its name, holding its materials as
        /// children keyed by name, with the MaterialDetails in Tag. Roots have no Tag, which is how
        /// AfterSelect and Delete tell groups from materials. Image index 0 is the folder and 1 the
        /// material. Materials whose group is not in MaterialGroups are not shown.
        /// </summary>
        private void BuildTreeView()
        {
            treeView1.Nodes.Clear();
            treeView1.ImageList = new ImageList();
            treeView1.ImageList.Images.Add(Resources.folder);
            treeView1.ImageList.Images.Add(Resources.material);
            // An empty group list leaves an empty tree that still has its image list.
            if (MaterialLibrary.Instance.MaterialGroups.HasNoElement()) return;

            foreach (var gr in MaterialLibrary.Instance.MaterialGroups)
            {
                // Keying roots by group name lets InsertTreeNode find them with IndexOfKey.
                var node = treeView1.Nodes.Add(gr, gr);
                var items = MaterialLibrary.Instance.Library.Where(m => m.Group == gr).ToList();
                if (items.HasElement())
                {
                    foreach (var item in items)
                    {
                        var childNode = node.Nodes.Add(item.Name, item.Name);
                        childNode.Tag = item;
                        childNode.ImageIndex = 1;
                        childNode.SelectedImageIndex = 1;
                    }
                }
            }
        }

        /// <summary>
        /// 0 selects the insert path of AddMaterial.
        /// </summary>
        private void button_AddMaterial_Click(object sender, EventArgs e)
        {
            AddMaterial(0);
        }

        /// <summary>
        /// 1 selects the update path, which edits the entry named by selectedMaterialID.
        /// </summary>
        private void button_UpdateMaterial_Click(object sender, EventArgs e)
        {
            AddMaterial(1);
        }

        /// <summary>
        /// Validates the form and builds a MaterialDetails whose material string comes from the
        /// type-specific class's ToString. It then inserts it (insertOrUpdate 0) or replaces
        /// selectedMaterialID (1) in the library, updates the tree and raises events. It returns
        /// false on any failed check, usually after a message; a missing update selection or
        /// missing annual-tree seasons fail silently.
        /// </summary>
        private bool AddMaterial(int insertOrUpdate)
        {
            // An update needs a valid selected library entry; otherwise it returns without a
            // message.
            if ((insertOrUpdate == 1) && !MaterialLibrary.Instance.IsValidID(selectedMaterialID))
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(textBox_Name.Text))
            {
                MessageBox.Show(this, "Material Name is Empty. Please specify a Name.", "Add Material", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }

            // The name is lowercased before the uniqueness lookup and stored lowercased.
            var matName = textBox_Name.Text.ToLower();
            // A name match is allowed only when updating the same entry. Renaming ID 5 to a name
            // owned by ID 7 is rejected, while saving ID 5 under its own name passes.
            MaterialDetails mat = MaterialLibrary.Instance.FindBy(matName);
            if (mat != null)
            {
                //for editing and changing the name to an existing one    
                if ((insertOrUpdate == 0) ||
                    ((insertOrUpdate == 1) && (mat.ID != selectedMaterialID)))
                {
                    MessageBox.Show(this, "Material Name already exists. It must be unique", "Add Material", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return false;
                }
            }

            // Read from Text rather than the selection, so a newly typed group is accepted.
            string groupName = comboBox_group.Text;
            if (string.IsNullOrWhiteSpace(groupName))
            {
                MessageBox.Show("Group name is empty. Please select or specifiy a group name.");
                return false;
            }

            if (comboBox_MaterialTypes.SelectedItem == null)
            {
                MessageBox.Show("No material is selected", "Add Material", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }

            MaterialDetails matDetails = null;
            // Each branch below reads its own subset of the boxes. UIHelper.ParseAndCheckParameter
            // returns -1 on failure, so -1 is tested as the rejection sentinel throughout.
            var matType = ((KeyValuePair<Material_Types, string>)comboBox_MaterialTypes.SelectedItem).Key;
            double eta, specularity, roughnessU, transmissionSpecularity, reflectance;
            // Both vectors start at the -1 sentinel. ValidateMaterialVectorString overwrites them
            // only on success.
            LightVector refl = new LightVector(-1), trans = new LightVector(-1);
            // For Diffuse and Mirror the type test and the reflectance check share one condition.
            // A failed check therefore falls through to the final else, which also shows the
            // wrong-type message and returns false.
            if ((matType == Material_Types.Diffuse) && this.ValidateMaterialVectorString(textBox_Reflectivity.Text, "Reflectance", ref refl))
            {
                matDetails = new MaterialDetails(matName, matType, new Diffuse(refl).ToString(), groupName);
            }
            else if ((matType == Material_Types.Mirror) && this.ValidateMaterialVectorString(textBox_Reflectivity.Text, "Reflectance", ref refl))
            {
                matDetails = new MaterialDetails(matName, matType, new Mirror(refl).ToString(), groupName);
            }
            else if (matType == Material_Types.TRANSLUCENT)
            {
                // Translucent takes its colour from the reflectance box. The diffuse transmittance
                // box is read into the variable named reflectance and passed as the fourth
                // constructor argument. Every scalar must lie in [0, 1].
                if (ValidateMaterialVectorString(textBox_Reflectivity.Text, "Reflectance", ref refl) == false) return false;
                roughnessU = UIHelper.ParseAndCheckParameter(textBox_Roughness.Text.Trim(), "roughness", 0, 1);
                if (roughnessU == -1) return false;
                specularity = UIHelper.ParseAndCheckParameter(textBox_Specularity.Text.Trim(), "specularity", 0, 1);
                if (specularity == -1) return false;
                reflectance = UIHelper.ParseAndCheckParameter(textBox_DiffuseTransmittance.Text.Trim(), "diffuse transmittance", 0, 1);
                if (reflectance == -1) return false;
                transmissionSpecularity = UIHelper.ParseAndCheckParameter(textBox_TransmittedSpecularity.Text.Trim(), "transmission specularity", 0, 1);
                if (transmissionSpecularity == -1) return false;
                matDetails = new MaterialDetails(matName, matType, new Translucent(refl, specularity, roughnessU, reflectance, transmissionSpecularity).ToString(), groupName);
            }
            else if (matType == Material_Types.Dielectric)
            {
                // Dielectric uses an RGB transmittance, a fixed reflectance of LightVector.One and
                // a refractive index. The lower bound double.Epsilon makes any index above zero
                // acceptable.
                roughnessU = UIHelper.ParseAndCheckParameter(textBox_Roughness.Text.Trim(), "roughness", 0, 1);
                if (roughnessU == -1) return false;
                eta = UIHelper.ParseAndCheckParameter(textBox_RefractiveIndex.Text.Trim(), "refractive index", double.Epsilon, double.MaxValue);
                if (eta == -1) return false;
                if (ValidateMaterialVectorString(textBox_Transmittance.Text, "Transmittance", ref trans) == false) return false;
                matDetails = new MaterialDetails(matName, matType, new Dielectric(trans, LightVector.One, eta, roughnessU).ToString(), groupName);
            }
            else if (matType == Material_Types.TransTree)
            {
                // The entered transmittance is stored as its square root, and the display code
                // squares it back. For example, 0.25 is stored as 0.5.
                if (ValidateMaterialVectorString(textBox_Reflectivity.Text, "Reflectance", ref refl) == false) return false;
                var transmit = UIHelper.ParseAndCheckParameter(textBox_Transmittance.Text.Trim(), "transmittance", 0, 1);
                if (transmit == -1) return false;
                matDetails = new MaterialDetails(matName, matType, new TransTree(refl, Math.Sqrt(transmit)).ToString(), groupName);
            }
            else if (matType == Material_Types.AnnualTree)
            {
                // An annual tree references two TransTree library entries chosen in the season
                // combo boxes, and both must be selected. Each stored material string is parsed
                // back into a material. The IDs are kept so AfterSelect can find the entries
                // again.
                var sMat = comboBox_SummerMaterial.SelectedValue as MaterialDetails;
                var wMat = comboBox_WinterMaterial.SelectedValue as MaterialDetails;
                if (sMat == null || wMat == null) return false;
                // Parse advances i as a token cursor, so it is reset to 0 before parsing the
                // second string.
                int i = 0;
                Material sMatParsed = MaterialHelper.Parse(sMat.MaterialString.Split(' '), ref i), wMatParsed = null;
                i = 0;
                wMatParsed = MaterialHelper.Parse(wMat.MaterialString.Split(' '), ref i);
                var matAnnTree = new AnnualTree("Summer", sMat.ID, sMatParsed as TransTree, wMat.ID, wMatParsed as TransTree);
                matDetails = new MaterialDetails(matName, matType, matAnnTree.ToString(), groupName);
            }
            else if (matType == Material_Types.ThinMaterial)
            {
                // Thin glass takes one scalar transmittance and a refractive index above zero. Its
                // reflectance box is disabled and filled by txt_trans_TextChanged, so it is not
                // read here.
                eta = UIHelper.ParseAndCheckParameter(textBox_RefractiveIndex.Text.Trim(), "refractive index", double.Epsilon, double.MaxValue);
                if (eta == -1) return false;
                var transmit = UIHelper.ParseAndCheckParameter(textBox_Transmittance.Text.Trim(), "transmittance", 0, 1);
                if (transmit == -1) return false;
                matDetails = new MaterialDetails(matName, matType, new ThinGlass(transmit, eta).ToString(), groupName);
            }
            else if (matType == Material_Types.Metal)
            {
                // Metal and Plastic read the same three fields. Plastic is also given an empty
                // string as its last argument.
                if (ValidateMaterialVectorString(textBox_Reflectivity.Text, "Reflectance", ref refl) == false) return false;
                roughnessU = UIHelper.ParseAndCheckParameter(textBox_Roughness.Text.Trim(), "roughness", 0, 1);
                if (roughnessU == -1) return false;
                specularity = UIHelper.ParseAndCheckParameter(textBox_Specularity.Text.Trim(), "specularity", 0, 1);
                if (specularity == -1) return false;
                matDetails = new MaterialDetails(matName, matType, new Metal(refl, specularity, roughnessU).ToString(), groupName);
            }
            else if (matType == Material_Types.Plastic)
            {
                if (ValidateMaterialVectorString(textBox_Reflectivity.Text, "Reflectance", ref refl) == false) return false;
                roughnessU = UIHelper.ParseAndCheckParameter(textBox_Roughness.Text.Trim(), "roughness", 0, 1);
                if (roughnessU == -1) return false;
                specularity = UIHelper.ParseAndCheckParameter(textBox_Specularity.Text.Trim(), "specularity", 0, 1);
                if (specularity == -1) return false;
                matDetails = new MaterialDetails(matName, matType, new Plastic(refl, specularity, roughnessU, "").ToString(), groupName);
            }
            else if (matType == Material_Types.BSDFRadiance)
            {
                // For BSDF materials the reflectance box holds the thickness and the transmittance
                // box holds the XML file name, matching the labels set in
                // comboBox_MaterialTypes_SelectedIndexChanged.
                double Thickness = UIHelper.ParseAndCheckParameter(textBox_Reflectivity.Text, "Thickness", Double.MinValue, Double.MaxValue);
                if (Thickness == -1) return false;
                string xmlFilename = textBox_Transmittance.Text;
                // The name must refer to a file already in the assets BSDFs folder, where
                // btn_BSDFXmlpath_Click copies the chosen file.
                if (string.IsNullOrWhiteSpace(xmlFilename) || !File.Exists(Path.Combine(uiBase.EntityBll.DocumentAssetsFolder, "BSDFs", xmlFilename)))
                {
                    MessageBox.Show("The BSDF XML path is not valid.");
                    return false;
                }
                matDetails = new MaterialDetails(matName, matType, new BSDFRadiance(Path.GetFileName(xmlFilename), new LightVector(0, 1, 0), Thickness).ToString(), groupName);
            }
            else
            {
                MessageBox.Show(this, "Wrong material type is selected.", "Add Material", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }

            // Every branch that gets here has built matDetails.
            if (matDetails != null)
            {
                TreeNode selNode = null;
                if (insertOrUpdate == 0)
                {
                    // The new ID is read from matDetails after AddToLibrary and becomes the
                    // selection. The new node is then inserted and selected.
                    MaterialLibrary.Instance.AddToLibrary(matDetails);
                    selectedMaterialID = matDetails.ID;
                    selNode = InsertTreeNode(matDetails);
                    treeView1.SelectedNode = selNode;
                    MaterialGroupEvent.OnEntityAdded(this, new EntityArgs("materialAdded", groupName));
                }
                else
                {
                    // Replaces the stored entry. The ID is copied onto the new object only on
                    // success, so the node Tag and later lookups carry the right ID.
                    var result = MaterialLibrary.Instance.UpdateLibrary(selectedMaterialID, matDetails);
                    if (result == true)
                    {
                        if (matDetails.Type == Material_Types.TransTree)
                        {
                            //update linked annual tree material
                            MaterialLibrary.Instance.UpdateAnnualTreeMaterial(selectedMaterialID);
                        }

                        matDetails.ID = selectedMaterialID;
                        MaterialGroupEvent.OnEntityUpdated(this, new EntityArgs("materialUpdated", selectedMaterialID.ToString()));
                    }
                    else
                    {
                        MessageBox.Show("Failed to update material " + matDetails.Name);
                        return false;
                    }
                    // Swaps the node Tag so that selecting the node again shows the saved values.
                    if (treeView1.SelectedNode != null)
                    {
                        treeView1.SelectedNode.Tag = matDetails;
                        selNode = treeView1.SelectedNode;
                    }
                }

                // Calls AfterSelect directly to refresh the fields and the preview from the saved
                // material.
                treeView1.Focus();

                var index = MaterialLibrary.Instance.FindIndex(selectedMaterialID);
                treeView1_AfterSelect(treeView1, new TreeViewEventArgs(selNode));

                // A group typed into the combo box is registered only after its first material is
                // stored.
                if (!MaterialLibrary.Instance.MaterialGroups.Contains(groupName))
                {
                    //new group added
                    MaterialLibrary.Instance.MaterialGroups.Add(groupName);
                    MaterialGroupEvent.OnEntityAdded(this, new EntityArgs("groupAdded", groupName));
                }
            }

            return true;
        }

        /// <summary>
        /// Adds a material node under its group root and creates the root, with the folder image,
        /// when the group has none yet. An empty group is changed to "Others" on the passed object
        /// first. The node keeps the MaterialDetails in Tag like the nodes from BuildTreeView.
        /// </summary>
        private TreeNode InsertTreeNode(MaterialDetails mat)
        {
            if (string.IsNullOrWhiteSpace(mat.Group))
            {
                mat.Group = "Others";
            }
            var itemIndex = treeView1.Nodes.IndexOfKey(mat.Group);
            TreeNode matNode = null;
            if (itemIndex == -1)
            {
                var node = treeView1.Nodes.Add(mat.Group, mat.Group);
                node.ImageIndex = 0;
                matNode = node.Nodes.Add(mat.Name, mat.Name);
            }
            else
            {
                matNode = treeView1.Nodes[itemIndex].Nodes.Add(mat.Name, mat.Name);
            }
            matNode.ImageIndex = 1;
            matNode.SelectedImageIndex = 1;
            matNode.Tag = mat;
            return matNode;
        }

        /// <summary>
        /// Handles three cases. A group node is removed from the tree only when empty, after a
        /// yes/no prompt. A material still used by any layer material from GetMaterialsFunc is
        /// refused. Any other material is removed from the library, after which the selection is
        /// cleared, the tree rebuilt and listeners notified.
        /// </summary>
        private void button_del_Click(object sender, EventArgs e)
        {
            if (treeView1.SelectedNode == null)
            {
                MessageBox.Show("Please select a material to delete.");
                return;
            }
            var selectedMat = treeView1.SelectedNode.Tag as MaterialDetails;
            if (selectedMat == null)
            {
                if (treeView1.SelectedNode.Nodes.Count == 0)
                {
                    var msg = $"Delete Empty material group?";
                    if (SELLARIOMessageBox.ShowYesNo("Material Library", msg, "Delete", "Cancel"))
                    {
                        treeView1.Nodes.Remove(treeView1.SelectedNode);
                    }
                }
                else
                {
                    MessageBox.Show("Please select a material to delete.");
                }

                return;
            }
            var slMats = GetMaterialsFunc();
            if (slMats.HasElement())
            {
                var find = slMats.Find(kv => kv.MaterialID == selectedMat.ID);
                if (find != null)
                {
                    SELLARIOMessageBox.ShowWarning("Material In Use", $"Cannot delete the record for {selectedMat.Name} as records exist for this material on the Material Table.");
                    return;
                }
            }

            MaterialLibrary.Instance.Remove(selectedMat.ID);
            selectedMaterialID = -1;
            BuildTreeView();
            MaterialGroupEvent.OnEntityUpdated(this, new EntityArgs("materialDeleted", selectedMaterialID.ToString()));
        }

        /// <summary>
        /// Shorthand for a grey value: text that splits into two parts with a blank second part is
        /// expanded, so typing "0.5," becomes "0.5,0.5,0.5". The rewrite fires this handler again,
        /// but three parts end it.
        /// </summary>
        private void txt_refl_TextChanged(object sender, EventArgs e)
        {
            var rgb = textBox_Reflectivity.Text.Split(',');
            if (rgb.Length == 2 && string.IsNullOrWhiteSpace(rgb[1]))
            {
                textBox_Reflectivity.Text = $"{rgb[0]},{rgb[0]},{rgb[0]}";
            }
        }

        /// <summary>
        /// Applies only to Translucent and thin glass. It ignores empty text and the "-"
        /// placeholder, applies the same comma shorthand for Translucent, then takes the first
        /// component as the transmittance. When the refractive index also parses, it writes the
        /// reflectance and transmissivity computed by ThinGlass into their boxes.
        /// </summary>
        private void txt_trans_TextChanged(object sender, EventArgs e)
        {
            if (comboBox_MaterialTypes.SelectedItem == null) return;
            var matType = ((KeyValuePair<Material_Types, string>)comboBox_MaterialTypes.SelectedItem).Key;
            if ((matType == Material_Types.TRANSLUCENT) ||
               (matType == Material_Types.ThinMaterial))
            {
                if (string.IsNullOrWhiteSpace(textBox_Transmittance.Text) || textBox_Transmittance.Text == "-") return;
                if (matType == Material_Types.TRANSLUCENT)
                {
                    var txt = textBox_Transmittance.Text.Split(',');
                    if (txt.Length == 2 && string.IsNullOrWhiteSpace(txt[1]))
                    {
                        textBox_Transmittance.Text = $"{txt[0]},{txt[0]},{txt[0]}";
                    }
                }

                string[] txts = textBox_Transmittance.Text.Split(',');
                if (txts.Length >= 1 && !string.IsNullOrWhiteSpace(txts[0]))
                {
                    double trans, indx;
                    trans = UIHelper.ParseAndCheckParameter(txts[0], "transmittance", 0, 1);
                    if (trans > -1 && double.TryParse(textBox_RefractiveIndex.Text, out indx))
                    {
                        textBox_Reflectivity.Text = new LightVector(ThinGlass.CalcReflectance(indx, trans)).ToString(4, ' ');
                        textBox_Transmissivity.Text = ThinGlass.CalcTransmissivity(trans, indx).X.ToString("F4");
                    }
                }
            }
        }

        /// <summary>
        /// A new index changes the computed reflectance and transmissivity, so the transmittance
        /// handler is rerun. It ignores its arguments, so nulls are passed.
        /// </summary>
        private void txt_RefractIndx_TextChanged(object sender, EventArgs e)
        {
            this.txt_trans_TextChanged(null, null);
        }

        /// <summary>
        /// Formats a vector for the form, showing the -1 sentinel as "-". For example, (0.5, 0.25,
        /// 1) becomes "0.5, 0.25, 1".
        /// </summary>
        private string VectorMinusOneToString(LightVector vec)
        {
            if (vec != new LightVector(-1))
            {
                return string.Format("{0:0.######}, {1:0.######}, {2:0.######}", vec.X, vec.Y, vec.Z);
            }
            return "-";
        }

        /// <summary>
        /// Requires exactly three comma-separated values, each in [0, 1]. The || chain stops at the
        /// first bad component, which ParseAndCheckParameter reports, and vec is written only when
        /// all three pass. For example, "0.2,0.3" fails the count check with the message below.
        /// </summary>
        private bool ValidateMaterialVectorString(string vecstr, string name, ref LightVector vec)
        {
            string[] s = vecstr.Trim().Split(',');
            if (s.Length != 3)
            {
                string msgs = string.Format("{0} values(r g b) must be 3 comma separated numbers between 0 and 1.", name);
                MessageBox.Show(this, msgs, "Material Settings", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            double r = -1, g = -1, b = -1;
            if ((r = UIHelper.ParseAndCheckParameter(s[0], name, 0, 1)) == -1 ||
                (g = UIHelper.ParseAndCheckParameter(s[1], name, 0, 1)) == -1 ||
                (b = UIHelper.ParseAndCheckParameter(s[2], name, 0, 1)) == -1)
            {
                return false;
            }
            vec.X = r;
            vec.Y = g;
            vec.Z = b;
            return true;
        }

        /// <summary>
        /// Resets the form for the chosen type. It restores the default labels, reflectance
        /// enabling and hidden extras, then shows the type's fields through ShowMaterialProperties,
        /// which also clears every box. AfterSelect relies on this order and fills the boxes after
        /// setting the type.
        /// </summary>
        private void comboBox_MaterialTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboBox_MaterialTypes.SelectedItem == null) return;
            Material_Types selectedMaterial = ((KeyValuePair<Material_Types, string>)comboBox_MaterialTypes.SelectedItem).Key;

            textBox_Reflectivity.Enabled = true;
            btn_BSDFXmlpath.Visible = false;
            LoadAnnualTreeOptions(false);
            label_Transmittance.Text = "Transmittance:";
            label_Reflectivity.Text = "Reflectance(R,G,B):";
            switch (selectedMaterial)
            {
                case Material_Types.Diffuse:
                case Material_Types.Mirror:
                    // Arguments in order: reflectance, transmittance, transmissivity, refractive
                    // index, roughness, specularity, diffuse transmittance, transmitted
                    // specularity.
                    ShowMaterialProperties(true, false, false, false, false, false, false, false);
                    break;
                case Material_Types.TRANSLUCENT:
                    ShowMaterialProperties(true, false, false, false, true, true, true, true);
                    label_Reflectivity.Text = "Color:";
                    break;
                case Material_Types.ThinMaterial:
                    ShowMaterialProperties(true, true, true, true, false, false, false, false);
                    // Reflectance for thin glass is computed from transmittance and index, so the
                    // user cannot edit it.
                    textBox_Reflectivity.Enabled = false;
                    // The box was cleared by ShowMaterialProperties just above, so an empty index
                    // is filled with 1.52.
                    textBox_RefractiveIndex.Text = string.IsNullOrWhiteSpace(textBox_RefractiveIndex.Text) ? "1.52" : textBox_RefractiveIndex.Text;
                    break;
                case Material_Types.TransTree:
                    ShowMaterialProperties(true, true, false, false, false, false, false, false);
                    break;
                case Material_Types.AnnualTree:
                    ShowMaterialProperties(true, true, false, false, false, false, false, false);
                    LoadAnnualTreeOptions(true);
                    break;
                case Material_Types.Dielectric:
                    ShowMaterialProperties(true, true, true, true, false, false, false, false);
                    textBox_Reflectivity.Enabled = false;
                    textBox_RefractiveIndex.Text = string.IsNullOrWhiteSpace(textBox_RefractiveIndex.Text) ? "1.52" : textBox_RefractiveIndex.Text;
                    break;
                case Material_Types.Metal:
                case Material_Types.Plastic:
                    ShowMaterialProperties(true, false, false, false, true, true, false, false);
                    break;
                case Material_Types.BSDFRadiance:
                    ShowMaterialProperties(true, true, false, false, false, false, false, false);
                    // BSDF materials reuse two boxes for the XML name and thickness and show the
                    // browse button.
                    label_Transmittance.Text = "XML filename:";
                    label_Reflectivity.Text = "Thickness:";
                    btn_BSDFXmlpath.Visible = true;
                    break;
            }
        }

        /// <summary>
        /// Shows or hides each label/box pair, clears every box, visible or not, and stacks the
        /// visible pairs in rows. Labels sit at x = 6 and boxes at x = 132, starting at y = 16 and
        /// stepping by 26. For Metal the three shown pairs land at y = 16, 42 and 68.
        /// </summary>
        private void ShowMaterialProperties(bool showReflectivity, bool showTransmittance, bool showTransmissivity, bool showRefractiveIndex, bool showRoughness, bool showSpecularity, bool showDiffuseTransmittance, bool showTransmittedSpecularity)
        {
            var fields = new Dictionary<Tuple<Label, TextBox>, bool>();
            fields.Add(Tuple.Create(this.label_Reflectivity, this.textBox_Reflectivity), showReflectivity);
            fields.Add(Tuple.Create(this.label_Transmittance, this.textBox_Transmittance), showTransmittance);
            fields.Add(Tuple.Create(this.label_Transmissivity, this.textBox_Transmissivity), showTransmissivity);
            fields.Add(Tuple.Create(this.label_RefractiveIndex, this.textBox_RefractiveIndex), showRefractiveIndex);
            fields.Add(Tuple.Create(this.label_Roughness, this.textBox_Roughness), showRoughness);
            fields.Add(Tuple.Create(this.label_Specularity, this.textBox_Specularity), showSpecularity);
            fields.Add(Tuple.Create(this.label_DiffuseTransmittance, this.textBox_DiffuseTransmittance), showDiffuseTransmittance);
            fields.Add(Tuple.Create(this.label_TransmittedSpecularity, this.textBox_TransmittedSpecularity), showTransmittedSpecularity);

            int x = 6, y = 132, yoff = 16;
            foreach (var pair in fields)
            {
                (pair.Key.Item1).Visible = (pair.Key.Item2).Visible = pair.Value;
                (pair.Key.Item2).Text = "";
                if (pair.Value)
                {
                    (pair.Key.Item1).Location = new System.Drawing.Point(x, yoff);
                    (pair.Key.Item2).Location = new System.Drawing.Point(y, yoff);
                    yoff = yoff + 26;
                }
            }
        }

        /// <summary>
        /// Shows the annual-tree group and fills both season lists with the library entries whose
        /// material string begins with the TransTree type name. The summer list puts names
        /// containing "full" first and the winter list puts names containing "bare" first. Both
        /// then run their handlers so the labels match the default selections.
        /// </summary>
        private void LoadAnnualTreeOptions(bool showOptions)
        {
            this.groupBox_AnnualTree.Visible = showOptions;
            if (showOptions)
            {
                var tmats = MaterialLibrary.Instance.Library.Where(m => m.MaterialString.StartsWith(Material_Types.TransTree.ToString())).ToList();
                var summerMats = tmats.OrderByDescending(m => m.Name.ToLower().Contains("full")).ToList();
                var winterMats = tmats.OrderByDescending(m => m.Name.ToLower().Contains("bare")).ToList();
                this.comboBox_SummerMaterial.AddBindingSourceToListControl(new BindingSource(summerMats, null), "Name", "");
                this.comboBox_WinterMaterial.AddBindingSourceToListControl(new BindingSource(winterMats, null), "Name", "");

                comboBox_SummerMaterial_SelectedIndexChanged(null, null);
                comboBox_WinterMaterial_SelectedIndexChanged(null, null);
            }
        }

        /// <summary>
        /// Shows the selected summer material's values. The stored transmittance is squared and
        /// rounded to 4 places to undo the square root applied on save, so 0.5 is shown as 0.25.
        /// Entries that do not parse as TransTree leave the labels blank.
        /// </summary>
        private void comboBox_SummerMaterial_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.label_SummerTransmittance.Text = "";
            this.label_SummerReflectance.Text = "";
            var mat = comboBox_SummerMaterial.SelectedValue as MaterialDetails;
            if (mat == null) return;
            int i = 0;
            var tmat = MaterialHelper.Parse(mat.MaterialString.Split(' '), ref i) as TransTree;
            if (tmat == null) return;
            var tra = BridaNex.Helper.Round(Math.Pow(tmat.Transmittance, 2), 4);
            label_SummerTransmittance.Text = $"Transmittance: {tra}";
            label_SummerReflectance.Text = $"Reflectance: {this.VectorMinusOneToString(tmat.Reflectivity)}";
        }

        /// <summary>
        /// Winter counterpart of the summer handler, using the same squaring and the same blank
        /// labels on failure.
        /// </summary>
        private void comboBox_WinterMaterial_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.label_WinterTransmittance.Text = "";
            this.label_WinterReflectance.Text = "";
            var mat = comboBox_WinterMaterial.SelectedValue as MaterialDetails;
            if (mat == null) return;
            int i = 0;
            var tmat = MaterialHelper.Parse(mat.MaterialString.Split(' '), ref i) as TransTree;
            if (tmat == null) return;
            var tra = BridaNex.Helper.Round(Math.Pow(tmat.Transmittance, 2), 4);
            label_WinterTransmittance.Text = $"Transmittance: {tra}";
            label_WinterReflectance.Text = $"Reflectance: {this.VectorMinusOneToString(tmat.Reflectivity)}";
        }

        /// <summary>
        /// Picks a BSDF XML file. It copies the file into the assets BSDFs folder unless it is
        /// already there, comparing folders case-insensitively. Only the bare file name goes into
        /// the transmittance box, which AddMaterial resolves against that folder.
        /// </summary>
        private void btn_BSDFXmlpath_Click(object sender, EventArgs e)
        {
            var fdialogOutput = new OpenFileDialog
            {
                CheckFileExists = true,
                CheckPathExists = true,
                DefaultExt = "XML File|*.xml",
                Filter = "XML File|*.xml",
                InitialDirectory = uiBase.EntityBll.DocumentAssetsFolder,
                Title = "Radiance BSDF XML file",
                Multiselect = false
            };
            // Cleared first, so a cancelled dialog or a failed copy leaves the box empty.
            textBox_Transmittance.Text = string.Empty;
            if (fdialogOutput.ShowDialog() == DialogResult.OK)
            {
                //copy the file to the BSDFs folder in the project assets folder
                string fname = Path.GetFileName(fdialogOutput.FileName);
                var filefolder = Path.GetDirectoryName(fdialogOutput.FileName);
                string desfolder = Path.Combine(uiBase.EntityBll.DocumentAssetsFolder, "BSDFs");
                if(!filefolder.Equals(desfolder, StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        Directory.CreateDirectory(desfolder);
                        // Does not overwrite, so a same-named file already in the folder raises an
                        // error, which is reported before returning.
                        File.Copy(fdialogOutput.FileName, Path.Combine(desfolder, fname));
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                        Logger.Log(ex);
                        return;
                    }
                }
                textBox_Transmittance.Text = fname;
            }
        }

        #endregion
        #region Rendering
        /// <summary>
        /// Builds the reusable preview scene, a sphere over a textured ground quad with a small
        /// vertical panel for translucent previews, then blanks the picture box. Mesh material slot
        /// 0 holds the material under test and slot 1 the checker texture.
        /// </summary>
        private void CreateMaterialTestScene()
        {
            //load checker image
            string checkerfile = Path.Combine(Helper.GetResourceFolder(), "checker.jpg");
            // Writes the checker image to the resource folder when it is missing or when the
            // project file version compares below 1.5.0.3.
            if (File.Exists(checkerfile) == false || Helper.CompareVer(ProjectDetails.Instance.FileVersion, "1.5.0.3") < 0)
            {
                Resources.checker.Save(checkerfile);
            }
            LightMesh mesh = new LightMesh();
            mesh.Materials.Add(0, new Diffuse(new LightVector(1, 0, 0)));
            mesh.Materials.Add(1, new DiffuseTexture(new LightVector(0.7), checkerfile));
            mesh.Materials.Add(2, new Diffuse(new LightVector(0.2)));

            Sphere sph = new Sphere(new LightVector(1, 1, 1), 1);
            sph.Mesh = mesh;
            double size = 10, z = 0;
            // Ground square, 20 by 20 units at z = 0, with texture coordinates spanning 0 to 1.
            mesh.Vertices.Add(new LightVector(size, size, z)); //0
            mesh.Vertices.Add(new LightVector(-size, size, z)); //1
            mesh.Vertices.Add(new LightVector(-size, -size, z)); //2
            mesh.Vertices.Add(new LightVector(size, -size, z)); //3
            mesh.TextureVertices.Add(new LightVector(1, 1, 0));
            mesh.TextureVertices.Add(new LightVector(0, 1, 0));
            mesh.TextureVertices.Add(new LightVector(0, 0, 0));
            mesh.TextureVertices.Add(new LightVector(1, 0, 0));

            //light
            size = 2.0;
            var offz = 0.1;
            // Vertices 4-7 form a 2 by 2 panel in the plane y = 1, spanning x 0.1 to 2.1 and z
            // 0.01 to 2.
            mesh.Vertices.Add(new LightVector(offz + size, 1, 0.01)); //4
            mesh.Vertices.Add(new LightVector(offz + size, 1, size));//5
            mesh.Vertices.Add(new LightVector(offz, 1, size));//6
            mesh.Vertices.Add(new LightVector(offz, 1, 0.01));//7

            // Shape 0 is the sphere and 1-2 the textured ground. Shapes 3-4 draw the panel with
            // material 0, and 5-6 draw the same panel textured with material 1.
            ents = new List<LEntity> { sph,
                new LightTriangleUV(3, 0, 1, 3, 0, 1, mesh, 1),
                new LightTriangleUV(3, 1, 2, 3, 1, 2, mesh, 1),

                new LightTriangle(7,4,5, mesh, 0),
                new LightTriangle(7,5,6, mesh, 0),
                new LightTriangleUV(7,4,5, 3, 0, 1, mesh, 1),
                new LightTriangleUV(7,5,6, 3, 1, 2, mesh, 1),
            };

            // No acceleration structure. The shape list is assigned per render in RenderMaterial.
            scene = new NoAccelStructure(null);
            scene.SkyColor = new LightVector(0.53, 0.81, 0.92);
            scene.Mesh = mesh;
            // Sets a static sky distribution, a clear sky at the current time, which affects every
            // user of SkyIlluminance.
            SkyIlluminance.SkyDistribution = SkyIlluminanceFactory.CreateBySkyType(SkyType.Clear, 0, 0, 0, DateTime.Now, null);
            intg = DravoVan.Integrator.IntegratorFactory.Create(RaytracingMethod.Bidirectional, 1, ImageMode.COLOR, ShadingMode.TOBLER, 1, default(DateTime), default(DateTime), 60, null);
            // Path settings and 100 samples per pixel. RenderMaterial runs one RenderParallel pass
            // per sample.
            intg.PathLength = 2;
            intg.MaxPathLength = 10;
            intg.PixelSamples = 100;
            intg.Scene = scene;
            var eye = new LightVector(1, 5, 2.5);
            var center = sph.Center;
            scene.Camera = Camera.Create(CameraType.Perspective, scene.BoundingBox, eye, center, picturebox_image.Width, picturebox_image.Height, 35, 0, false);

            // Sets up MaterialHelper before AfterSelect parses material strings.
            MaterialHelper.InitFuncs();

            var bgColor = Color.Black.ToArgb();
            // Fills a black image the size of the picture box until the first render.
            int[] pix = new int[picturebox_image.Width * picturebox_image.Height];
            for (int i = 0; i < pix.Length; i++)
            {
                pix[i] = bgColor;
            }
            picturebox_image.Image = new DrasaVan.BusinessLayer.ImageHelper(picturebox_image.Width, picturebox_image.Height).CreateImage(pix, false, PixelFormat.Undefined);
            picturebox_image.Refresh();
        }

        /// <summary>
        /// Marshals onto the UI thread through Invoke, so the render runs there even when queued by
        /// Task.Run. It skips null and BSDF materials. A texture goes into slot 1 and is shown on
        /// the ground alone. Any other material goes into slot 0, and the checker is restored in
        /// slot 1 if an earlier texture replaced it.
        /// </summary>
        private void RenderMaterial(Material mat, string type)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() => this.RenderMaterial(mat, type)));
                return;
            }
            if (mat == null || type == Material_Types.BSDFRadiance.ToString()) return;
            label_RenderingStatus.Text = "Rendering. Please Wait...";
            // Lets the status label paint before the blocking render starts.
            Application.DoEvents();
            if (type == "DiffuseTexture")
            {
                scene.Mesh.Materials[1] = mat;
            }
            else
            {
                scene.Mesh.Materials[0] = mat;
                var tmat = scene.Mesh.Materials[1] as DiffuseTexture;
                if (tmat != null && !tmat.ToString().Contains("checker.jpg"))
                {
                    string checkerfile = Path.Combine(Helper.GetResourceFolder(), "checker.jpg");
                    scene.Mesh.Materials[1] = new DiffuseTexture(new LightVector(0.7), checkerfile);
                }
            }

            if (type == Material_Types.TRANSLUCENT.ToString())
            {
                // Translucent materials are drawn on the panel triangles in front of the ground
                // instead of on the sphere.
                scene.Shapes = new LEntity[] { ents[3], ents[4], ents[1], ents[2] }; //add light
            }
            else if (type == "DiffuseTexture")
            {
                scene.Shapes = new LEntity[] { ents[1], ents[2] };
            }
            else
            {
                scene.Shapes = new LEntity[] { ents[0], ents[1], ents[2] };
            }

            // A fresh film per render, so samples from the previous material are discarded.
            intg.ImageFilm = new DrasaVan.DataAccessLayer.Framework.ImageFilm(picturebox_image.Width, picturebox_image.Height, 0);
            for (int i = 0; i < intg.PixelSamples; i++)
            {
                intg.RenderParallel(new System.Random());
            }
            picturebox_image.Image = intg.ImageFilm.GetImage(intg.PixelSamples, false, 1);
            label_RenderingStatus.Text = "";
        }

        /// <summary>
        /// Depth-first search below rootNode for a node whose Tag is a MaterialDetails with the
        /// given ID. It returns null when none is found.
        /// </summary>
        private TreeNode FindMatID_Treeview(int itemId, TreeNode rootNode)
        {
            foreach (TreeNode node in rootNode.Nodes)
            {
                if (node.Tag != null && node.Tag is MaterialDetails && ((MaterialDetails)node.Tag).ID == itemId)
                {
                    return node;
                }
                TreeNode returnNode = FindMatID_Treeview(itemId, node);
                if (returnNode != null)
                {
                    return returnNode;
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the material's node under any root, expands that root and selects the node, which
        /// fires AfterSelect. n stays at the index of the root where the search stopped. Any
        /// failure is swallowed.
        /// </summary>
        public void SelectNode(int matID)
        {
            try
            {
                int n = 0;
                TreeNode item = null;
                for (; n < treeView1.Nodes.Count; n++)
                {
                    TreeNode rootNode = treeView1.Nodes[n];
                    item = FindMatID_Treeview(matID, rootNode);
                    if (item != null)
                    {
                        break;
                    }
                }
                if (item != null)
                {
                    treeView1.Nodes[n].Expand();
                    treeView1.SelectedNode = item;
                }
            }
            catch { }
        }

        /// <summary>
        /// Loads the selected material into the form. A root click keeps the previous selection,
        /// and a child without a Tag clears it. The type is set first because its change handler
        /// clears all boxes. The stored string is then parsed into parameters and a material
        /// object, the definitions are shown, type-specific fields are filled, and a render is
        /// queued when previews are on.
        /// </summary>
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Parent == null) return;//root node clicked
            if (e.Node.Tag == null)
            {
                selectedMaterialID = -1;
                return;
            }

            try
            {
                var sMat = (MaterialDetails)e.Node.Tag;
                selectedMaterialID = sMat.ID;
                textBox_Name.Text = sMat.Name;
                var idx = comboBox_MaterialTypes.FindStringExact(sMat.Type.ToString());
                if (idx >= 0)
                {
                    comboBox_MaterialTypes.SelectedIndex = idx;
                }
                idx = comboBox_group.FindStringExact(sMat.Group.ToString());
                if (idx >= 0)
                {
                    comboBox_group.SelectedIndex = idx;
                }

                int i = 0;
                // The string is parsed twice, into flat parameters for the boxes and into a
                // material object for display and rendering. i is reset between the two parses.
                var matparams = MaterialHelper.ParseParams(sMat.MaterialString, ref i);
                i = 0;

                var mat = MaterialHelper.Parse(sMat.MaterialString.Split(' '), ref i);
                richTextBox1.Text = $"{Environment.NewLine}- Radiance definition:{Environment.NewLine}{Environment.NewLine}{mat.ToRadString("")}{Environment.NewLine}{Environment.NewLine}- SELLARIO definition:{Environment.NewLine}{Environment.NewLine}{mat.ToString()}";
                // BSDF materials show thickness and XML name in the reused reflectance and
                // transmittance boxes.
                if (matparams.Name == (Material_Types.BSDFRadiance).ToString())
                {
                    this.textBox_Reflectivity.Text = matparams.Thickness.ToString();
                    this.textBox_Transmittance.Text = matparams.Xmlfilename;
                }
                else
                {
                    this.textBox_Reflectivity.Text = VectorMinusOneToString(matparams.Reflectance);
                    if (matparams.Name == (Material_Types.TransTree).ToString())
                    {
                        // TransTree shows the average of the stored RGB transmittance squared to
                        // undo the square root applied on save. For example, a stored (0.5, 0.5,
                        // 0.5) is shown as 0.25.
                        double transmittance = BridaNex.Helper.Round(Math.Pow(matparams.Transmittance.Dot(LightVector.One) / 3, 2), 4);
                        this.textBox_Transmittance.Text = string.Format("{0:0.######}", transmittance);
                    }
                    else if (matparams.Name == (Material_Types.AnnualTree).ToString())
                    {
                        // Finds each season's material by its stored ID, then by its material
                        // string. When neither matches, the combo box selection is cleared.
                        var matAnn = mat as AnnualTree;
                        var somat = MaterialLibrary.Instance.FindBy(matAnn.SummerMaterialId);
                        if (somat == null)
                        {
                            somat = MaterialLibrary.Instance.FindByMaterialString(matAnn.SummerMaterial.ToString());
                        }
                        if (somat == null)
                        {
                            comboBox_SummerMaterial.SelectedIndex = -1;
                        }
                        else
                        {
                            comboBox_SummerMaterial.Text = somat.Name;
                        }

                        var womat = MaterialLibrary.Instance.FindBy(matAnn.WinterMaterialId);
                        if (womat == null)
                        {
                            womat = MaterialLibrary.Instance.FindByMaterialString(matAnn.WinterMaterial.ToString());
                        }
                        if (womat == null)
                        {
                            comboBox_WinterMaterial.SelectedIndex = -1;
                        }
                        else
                        {
                            comboBox_WinterMaterial.Text = womat.Name;
                        }
                    }
                    else if (matparams.Name == (Material_Types.ThinMaterial).ToString())
                    {
                        // Thin glass and translucent materials show the mean of the RGB
                        // transmittance as one number. Translucent writes it to the diffuse
                        // transmittance box.
                        this.textBox_Transmittance.Text = string.Format("{0:0.######}", matparams.Transmittance.Dot(LightVector.One) / 3);
                    }
                    else if (matparams.Name == (Material_Types.TRANSLUCENT).ToString())
                    {
                        this.textBox_DiffuseTransmittance.Text = string.Format("{0:0.######}", matparams.Transmittance.Dot(LightVector.One) / 3);
                    }
                    else
                        this.textBox_Transmittance.Text = VectorMinusOneToString(matparams.Transmittance);
                }
                // Filled for every type. For thin glass, writing the index fires
                // txt_RefractIndx_TextChanged, which recomputes the derived boxes from the loaded
                // values.
                this.textBox_RefractiveIndex.Text = string.Format("{0:0.######}", matparams.RefractiveIndex);
                this.textBox_Specularity.Text = string.Format("{0:0.######}", matparams.Specularity);
                this.textBox_Roughness.Text = string.Format("{0:0.######}", matparams.RoughnessU);
                this.textBox_TransmittedSpecularity.Text = string.Format("{0:0.######}", matparams.TransmissionSpecularity);

                if (RenderPreview)
                {
                    // Rendering is queued off the UI thread, but RenderMaterial marshals back
                    // through Invoke.
                    Task.Run(() => { this.RenderMaterial(mat, matparams.Name); });
                }
            }
            catch (Exception)
            {
                // On a parse failure the form is partly cleared and nothing stays selected.
                textBox_Reflectivity.Text = string.Empty;
                textBox_RefractiveIndex.Text = string.Empty;
                selectedMaterialID = -1;
            }
        }
        #endregion

        /// <summary>
        /// Saves the whole library to the template file and reports success or failure.
        /// </summary>
        private void button_export_Click(object sender, EventArgs e)
        {
            if (MaterialLibrary.SaveToTemplate(MaterialLibrary.Instance))
            {
                MessageBox.Show("Material exported to template successfully.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show("Something went wrong while exporting materials.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
