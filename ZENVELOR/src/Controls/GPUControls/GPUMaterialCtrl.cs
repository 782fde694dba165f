/*
 * Lets the user edit the material of a chosen layer and pushes the edited parameters to the render
 * object. On load it builds three lists: layers from two material library sections, material
 * types, and the library grouped under header rows. Picking a layer or a library entry calls
 * DisplayMaterial, which parses the material string into materialParams and fills the text boxes;
 * slider and text box handlers then write into materialParams and set the inherited changed flag.
 * ApplyNewUpdates sends materialParams to gpuApp only when it was edited and differs from the last
 * applied copy, then writes the result back into the matching layer entry.
 */
using ColorSlider;
using BridaNex;
using ZENVELOR.UIBase;
using ZENVELORHelper;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Materials;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static BridaNex.Helper;

namespace ZENVELOR.Controls.GPUControls
{
    public partial class GPUMaterialCtrl : GPUMainPanelCtrl
    {
        /// <summary>
        /// Set only while DisplayMaterial fills the controls; ApplyNewUpdates does nothing while it
        /// is true, so half-filled parameters are never pushed.
        /// </summary>
        private bool stopUpdating;
        /// <summary>
        /// Clone of the parameters last sent to gpuApp, compared in ApplyNewUpdates so that
        /// identical parameters are not sent twice.
        /// </summary>
        private MaterialParameters oldMaterialParams;
        /// <summary>
        /// Working parameters that every handler edits; DisplayMaterial replaces the whole object
        /// each time a layer or library material is shown.
        /// </summary>
        private MaterialParameters materialParams = new MaterialParameters();
        /// <summary>
        /// The same dictionary instance bound to cmb_Layer, so writes to its MaterialDetails show
        /// up when a layer is selected again.
        /// </summary>
        private Dictionary<string, Tuple<LayerMaterial, MaterialDetails>> ds;

        public GPUMaterialCtrl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hands the render object and UI base to the base panel, which supplies gpuApp and changed
        /// used below.
        /// </summary>
        public GPUMaterialCtrl(RenderWrapper gpuObj, ZENVELORBase uibase):base(gpuObj, uibase)
        {
            InitializeComponent();
        }

        private void GPUMaterialCtrl_Load(object sender, EventArgs e)
        {
            //Get the ds.
            MaterialSection section = MaterialLibrary.Instance.GetMaterialSection(MaterialIdSection.Section0);
            if (section != null)
            {
                Dictionary<string, Tuple<LayerMaterial, MaterialDetails>> temp = new Dictionary<string, Tuple<LayerMaterial, MaterialDetails>>();
                Dictionary<string, Tuple<LayerMaterial, MaterialDetails>> projectMaterialDS = section.ToDictionary();
                // Section 2 entries get a "Registered Windows" label chosen by LayerID range, e.g.
                // 350000 gives "(Pr)", 250000 or 450000 gives "(Ex)", 150000 gives "(Sur)", and
                // 100000 or less gets no suffix.
                MaterialSection matSection = MaterialLibrary.Instance.GetMaterialSection(2);
                if (matSection != null)
                {
                    foreach (KeyValuePair<string, Tuple<LayerMaterial, MaterialDetails>> pair in matSection.ToDictionary())
                    {
                        string layerName = "Registered Windows ";
                        // GroupNames receives the label before any suffix is added, because
                        // strings are immutable and later concatenation builds new strings.
                        pair.Value.Item1.GroupNames = layerName;
                        if (pair.Value.Item1.LayerID > 300000 && pair.Value.Item1.LayerID < 400000)
                        {
                            layerName += "(Pr)";
                        }
                        else if (pair.Value.Item1.LayerID > 200000)
                        {
                            layerName += "(Ex)";
                        }
                        else if(pair.Value.Item1.LayerID > 100000)
                        {
                            layerName += "(Sur)";
                        }

                        layerName = layerName + " " + pair.Value.Item2.Name;
                        // Dictionary.Add throws on a duplicate key, so labels built here and
                        // project keys added below must all be distinct.
                        temp.Add(layerName, pair.Value);
                    }
                }
                foreach (var project in projectMaterialDS)
                {
                    temp.Add(project.Key, project.Value);
                }   
                // A BindingSource over a dictionary yields KeyValuePair items, which is why the
                // layer handlers cast SelectedItem to KeyValuePair.
                cmb_Layer.DataSource = new BindingSource(temp, null);
                cmb_Layer.DisplayMember = "Key";
                cmb_Layer.ValueMember = "Value";
                cmb_Layer.DropDownHeight = cmb_Layer.ItemHeight * 15;
            }

            //Lets add the materials.
            UIHelper.AddBindingSourceToComboBoxForEnum<Material_Types>(new List<Material_Types>() { Material_Types.LIGHT, Material_Types.PROJECT }, cmb_mat, "Value", "Key");

            //Lets get the main library.
            List<Item<string, MaterialDetails>> ds1 = new List<Item<string, MaterialDetails>>();
            List<MaterialDetails> materials = MaterialLibrary.Instance.GetOrderedListByGroup();
            string oldGroup = "";
            // Expects materials ordered by group; each time the group differs from the previous
            // entry, three rows with a null value are inserted: a separator, the capitalised group
            // name and a blank line.
            for (int i = 0; i < materials.Count; i++)
            {
                MaterialDetails m = materials[i];
                if (m.Group != oldGroup)
                {
                    ds1.Add(new Item<string, MaterialDetails>("----------------------", null));
                    ds1.Add(new Item<string, MaterialDetails>(Helper.FirstLetterToUpperCase(m.Group), null));
                    ds1.Add(new Item<string, MaterialDetails>("", null));
                    oldGroup = m.Group;
                }
                ds1.Add(new Item<string, MaterialDetails>(m.Name, m));
            }
            cmb_libraryMats.DataSource = new BindingSource(ds1, null);
            // Index 0 is a separator row, so its selection handler returns without showing any
            // material.
            cmb_libraryMats.SelectedIndex = 0;
            ds = ((BindingSource)cmb_Layer.DataSource).DataSource as Dictionary<string, Tuple<LayerMaterial, MaterialDetails>>;
            // Clears the flag that selection and text events raised while the lists were being
            // bound, so the first ApplyNewUpdates after load does not count the initial display as
            // an edit.
            changed = false;
        }

        /// <summary>
        /// Returns 0 when parameters were sent and -1 when nothing was sent or an exception
        /// occurred; changed is cleared in every case, so a failed send is not retried until the
        /// next edit.
        /// </summary>
        public override int ApplyNewUpdates()
        {
            int result = -1;
            try
            {
                if ((changed) && (!stopUpdating) && (gpuApp != null) && (materialParams != null) && (!materialParams.Equals(oldMaterialParams)))
                {
                    gpuApp.UpdateMaterial(materialParams);

                    if (ds != null)
                    {
                        foreach (KeyValuePair<string, Tuple<LayerMaterial, MaterialDetails>> item in ds)
                        {
                            // materialParams.id holds the LayerID as a string, set by
                            // DisplayMaterial, so the layer is found by comparing string forms;
                            // only the first match is updated.
                            if (item.Value.Item1.LayerID.ToString() == materialParams.id)
                            {
                                // Rebuilds the material string from the edited parameters and
                                // stores it with the type, so reselecting this layer redisplays
                                // the applied values.
                                var mat = MaterialHelper.CreateMaterial(materialParams);
                                item.Value.Item2.Type = materialParams.Type;
                                item.Value.Item2.MaterialString = mat.ToString();
                                break;
                            }
                        }
                    }

                    // A clone, not a reference, so later slider edits to materialParams cannot
                    // change the snapshot used for comparison.
                    oldMaterialParams = BridaNex.Helper.CloneObject(materialParams);
                    result = 0;
                }
            }
            catch (Exception)
            {
                result = -1;
            }
            finally
            {
                changed = false;
            }
            return result;
        }

        private void cmb_Layer_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedItem is null when the bound list is empty or nothing is selected.
            if (cmb_Layer.SelectedItem != null)
            {
                KeyValuePair<string, Tuple<LayerMaterial, MaterialDetails>> kvp = (KeyValuePair<string, Tuple<LayerMaterial, MaterialDetails>>)cmb_Layer.SelectedItem;
                DisplayMaterial(kvp.Value.Item1.LayerID, kvp.Value.Item2);
            }
        }

        private void cmb_libraryMats_SelectedIndexChanged(object sender, EventArgs e)
        {
            Item<string, MaterialDetails> item = cmb_libraryMats.SelectedItem as Item<string, MaterialDetails>;
            // Header and separator rows carry a null value and are ignored.
            if (item == null || item.Field.Value == null)
            {
                return;
            }

            // The library material is shown under the selected layer's id; it is written into that
            // layer only when ApplyNewUpdates runs.
            if (cmb_Layer.SelectedItem != null)
            {
                KeyValuePair<string, Tuple<LayerMaterial, MaterialDetails>> kvp = (KeyValuePair<string, Tuple<LayerMaterial, MaterialDetails>>)cmb_Layer.SelectedItem;
                DisplayMaterial(kvp.Value.Item1.LayerID, item.Field.Value);
            }
        }

        private void DisplayMaterial(int id, MaterialDetails matDetails)
        {
            try
            {
                // Mirror materials relabel the transmittance row.
                label_Transmittance.Text = (matDetails.Type == Material_Types.MIRROR) ? "Diffuse Transmittance" : "Transmittance";

                stopUpdating = true;
                //Set the material type
                int index = cmb_mat.FindStringExact(matDetails.Type.ToString());
                if (index >= 0)
                {
                    cmb_mat.SelectedIndex = index;
                }

                //Lets get the params.
                int type = 0;
                // The type returned through ref is not used here.
                materialParams = MaterialHelper.ParseParams(matDetails.MaterialString, ref type);
                materialParams.id = id.ToString();

                // Each assignment fires the matching TextChanged handler, which moves the slider
                // and writes the value back into materialParams. Math.Max turns negative values
                // into 0 so they pass the handlers' 0 to 1 range check. Transmittance is shown
                // from the Z component only.
                textBox_ReflectanceRed.Text = Math.Max(0, materialParams.Reflectance.X).ToString("F2");
                textBox_ReflectanceGreen.Text = Math.Max(0, materialParams.Reflectance.Y).ToString("F2");
                textBox_ReflectanceBlue.Text = Math.Max(0, materialParams.Reflectance.Z).ToString("F2");
                textBox_Transmittance.Text = Math.Max(0, materialParams.Transmittance.Z).ToString("F2");
                textBox_Specularity.Text = Math.Max(0, materialParams.Specularity).ToString("F2");
                textBox_Roughness.Text = Math.Max(0, materialParams.RoughnessU).ToString("F6");
                textBox_TransmittedSpecularity.Text = Math.Max(0, materialParams.TransmissionSpecularity).ToString("F2");
            }
            finally
            {
                // Runs even when parsing throws; the exception still propagates to the event that
                // called this method.
                stopUpdating = false;
            }
        }

        private void slider_ReflRed_Scroll(object sender, ScrollEventArgs e)
        {
            // Slider runs 0 to 100, so 40 becomes 0.40; setting the text then fires
            // txt_ReflRed_TextChanged, which sets the slider and parameter again to the same
            // value.
            double value = e.NewValue * 0.01;
            string temp = value.ToString("F2");
            textBox_ReflectanceRed.Text = temp;
            materialParams.Reflectance.X = value;
            changed = true;
        }

        private void slider_ReflGreen_Scroll(object sender, ScrollEventArgs e)
        {
            double value = e.NewValue * 0.01;
            string temp = value.ToString("F2");
            textBox_ReflectanceGreen.Text = temp;
            materialParams.Reflectance.Y = value;
            changed = true;
        }

        private void slider_ReflBlue_Scroll(object sender, ScrollEventArgs e)
        {
            double value = e.NewValue * 0.01;
            string temp = value.ToString("F2");
            textBox_ReflectanceBlue.Text = temp;
            materialParams.Reflectance.Z = value;
            changed = true;
        }

        private void slider_trans_Scroll(object sender, ScrollEventArgs e)
        {
            double value = e.NewValue * 0.01;
            string temp = value.ToString("F2");
            textBox_Transmittance.Text = temp;
            // Transmittance is rebuilt from the single slider value instead of setting one
            // component.
            materialParams.Transmittance = new LightVector(value);
            changed = true;
        }

        private void colorSlider_specular_Scroll(object sender, ScrollEventArgs e)
        {
            double value = e.NewValue * 0.01;
            string temp = value.ToString("F2");
            textBox_Specularity.Text = temp;
            materialParams.Specularity = value;
            changed = true;
        }

        private void colorSlider_roughness_Scroll(object sender, ScrollEventArgs e)
        {
            // Roughness slider runs 0 to 1000 at 0.001 per step, e.g. 250 gives 0.250; U and V are
            // kept equal.
            double value = e.NewValue * 0.001;
            string temp = value.ToString("F3");
            textBox_Roughness.Text = temp;
            materialParams.RoughnessU = materialParams.RoughnessV = value;
            changed = true;
        }

        private void colorSlider_tspec_Scroll(object sender, ScrollEventArgs e)
        {
            double value = e.NewValue * 0.01;
            string temp = value.ToString("F2");
            textBox_TransmittedSpecularity.Text = temp;
            materialParams.TransmissionSpecularity = value;
            changed = true;
        }

        private void txt_trans_TextChanged(object sender, EventArgs e)
        {
            // The parser's result of -1 is treated as rejected input; the slider and parameter
            // then stay unchanged. Accepted values are scaled by 100 for the slider, e.g. "0.7"
            // gives 70.
            double value = UIHelper.ParseAndCheckParameter(textBox_Transmittance.Text, "Transmittence", 0.0, 1.0);
            if (value != -1)
            {
                slider_trans.Value = (decimal)value * 100;
                materialParams.Transmittance = new LightVector(value);
                changed = true;
            }
        }

        private void txt_ReflRed_TextChanged(object sender, EventArgs e)
        {
            double value = UIHelper.ParseAndCheckParameter(textBox_ReflectanceRed.Text, "Reflectance", 0.0, 1.0);
            if (value != -1)
            {
                slider_ReflRed.Value = (decimal)value * 100;
                materialParams.Reflectance.X = value;
                changed = true;
            }
        }

        private void txt_ReflGreen_TextChanged(object sender, EventArgs e)
        {
            double value = UIHelper.ParseAndCheckParameter(textBox_ReflectanceGreen.Text, "Reflectance", 0.0, 1.0);
            if (value != -1)
            {
                slider_ReflGreen.Value = (decimal)value * 100;
                materialParams.Reflectance.Y = value;
                changed = true;
            }
        }

        private void txt_ReflBlue_TextChanged(object sender, EventArgs e)
        {
            double value = UIHelper.ParseAndCheckParameter(textBox_ReflectanceBlue.Text, "Reflectance", 0.0, 1.0);
            if (value != -1)
            {
                slider_ReflBlue.Value = (decimal)value * 100;
                materialParams.Reflectance.Z = value;
                changed = true;
            }
        }

        private void txt_rough_TextChanged(object sender, EventArgs e)
        {
            // Text accepts roughness up to 10, but the slider tops out at 1000 (1.0), so Math.Min
            // pins the slider while the parameter keeps the typed value, e.g. "2.5" gives slider
            // 1000 and RoughnessU 2.5.
            double value = UIHelper.ParseAndCheckParameter(textBox_Roughness.Text, "Roughness", 0.0, 10.0);
            if (value != -1)
            {
                colorSlider_roughness.Value = Math.Min((decimal)value * 1000, colorSlider_roughness.Maximum);
                materialParams.RoughnessU = materialParams.RoughnessV = value;
                changed = true;
            }
        }

        private void txt_spec_TextChanged(object sender, EventArgs e)
        {
            double value = UIHelper.ParseAndCheckParameter(textBox_Specularity.Text, "Specularity", 0.0, 1.0);
            if (value != -1)
            {
                colorSlider_specular.Value = (decimal)value * 100;
                materialParams.Specularity = value;
                changed = true;
            }
        }

        private void txt_tspec_TextChanged(object sender, EventArgs e)
        {
            double value = UIHelper.ParseAndCheckParameter(textBox_TransmittedSpecularity.Text, "Transmittence Specularity", 0.0, 1.0);
            if (value != -1)
            {
                colorSlider_tspec.Value = (decimal)value * 100;
                materialParams.TransmissionSpecularity = value;
                changed = true;
            }
        }

        /// <summary>
        /// Disables every slider and text box, then enables only the ones that the selected type
        /// uses. Metal and Plastic get reflectance; GLASS adds transmittance; PLASTIC1 and PLASTIC2
        /// add roughness and specularity to reflectance; MIRROR enables everything; GLASS2 gets
        /// transmittance only; any other type leaves all of them disabled.
        /// </summary>
        private void cmb_mat_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmb_mat.SelectedItem != null)
            {
                KeyValuePair<Material_Types, string> kvp = (KeyValuePair<Material_Types, string>)cmb_mat.SelectedItem;
                // The enum name is stored as the material name.
                materialParams.Name = kvp.Key.ToString();

                slider_trans.Enabled = slider_ReflBlue.Enabled = slider_ReflGreen.Enabled = slider_ReflRed.Enabled = false;
                colorSlider_roughness.Enabled = colorSlider_specular.Enabled = colorSlider_tspec.Enabled = false;
                textBox_TransmittedSpecularity.Enabled = textBox_Roughness.Enabled = textBox_Specularity.Enabled = textBox_Transmittance.Enabled = false;
                textBox_ReflectanceRed.Enabled = textBox_ReflectanceGreen.Enabled = textBox_ReflectanceBlue.Enabled = false;

                if (kvp.Key == Material_Types.Metal || kvp.Key == Material_Types.Plastic)
                {
                    slider_ReflRed.Enabled = slider_ReflGreen.Enabled = slider_ReflBlue.Enabled = true;
                    textBox_ReflectanceRed.Enabled = textBox_ReflectanceGreen.Enabled = textBox_ReflectanceBlue.Enabled = true;
                }

                if (kvp.Key == Material_Types.GLASS)
                {
                    slider_trans.Enabled = slider_ReflRed.Enabled = slider_ReflGreen.Enabled = slider_ReflBlue.Enabled = true;
                    textBox_Transmittance.Enabled = textBox_ReflectanceRed.Enabled = textBox_ReflectanceGreen.Enabled = textBox_ReflectanceBlue.Enabled = true;
                }

                if (kvp.Key == Material_Types.PLASTIC1 || kvp.Key == Material_Types.PLASTIC2)
                {
                    slider_ReflRed.Enabled = slider_ReflGreen.Enabled = slider_ReflBlue.Enabled = colorSlider_roughness.Enabled = colorSlider_specular.Enabled = true;
                    textBox_ReflectanceRed.Enabled = textBox_ReflectanceGreen.Enabled = textBox_ReflectanceBlue.Enabled = true;
                    textBox_Roughness.Enabled = textBox_Specularity.Enabled = true;
                }

                if (kvp.Key == Material_Types.MIRROR)
                {
                    slider_ReflRed.Enabled = slider_ReflGreen.Enabled = slider_ReflBlue.Enabled = slider_trans.Enabled = colorSlider_roughness.Enabled = colorSlider_specular.Enabled = colorSlider_tspec.Enabled = true;
                    textBox_ReflectanceRed.Enabled = textBox_ReflectanceGreen.Enabled = textBox_ReflectanceBlue.Enabled = true;
                    textBox_Transmittance.Enabled = textBox_Roughness.Enabled = textBox_Specularity.Enabled = textBox_TransmittedSpecularity.Enabled = true;
                }

                if (kvp.Key == Material_Types.GLASS2)
                {
                    slider_trans.Enabled = textBox_Transmittance.Enabled = true;
                }

                // Also set when DisplayMaterial changes the type; ApplyNewUpdates ignores it while
                // stopUpdating is true, but the flag stays set afterwards.
                changed = true;
            }
        }
    }
}
