/*
 * Lists layer materials in a checked list box, records which layers the user shows or hides, and
 * sends those visibility changes to the GPU render object. The full constructor fills the list
 * from material section 0 and places the entries of section 2 in front, all checked. Single
 * toggles are queued per layer in pendingLayers, while the All box checks or clears every entry
 * and flags a bulk update. ApplyNewUpdates sends the queued toggles first, then the bulk update,
 * and clears the queue only when it succeeds. GetHiddenLayers reads the current check states.
 */
using ZENVELOR.UIBase;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework.Materials;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZENVELOR.Controls.GPUControls
{
    public class GPULayerCtrl : GPUMainPanelCtrl
    {
        #region Constructor

        public GPULayerCtrl()
        {
            // Builds the child controls only, so the list keeps the two placeholder strings from
            // the designer.
            InitializeComponent();
        }

        public GPULayerCtrl(RenderWrapper gpuObj, ZENVELORBase uibase)
            : base(gpuObj, uibase)
        {
            InitializeComponent();

            MaterialSection layers = MaterialLibrary.Instance.GetMaterialSection(MaterialIdSection.Section0);

            // If section 0 is missing, the list keeps its designer placeholders and nothing is
            // checked.
            if (layers != null)
            {
                Dictionary<string, Tuple<LayerMaterial, MaterialDetails>> layerDict = layers.ToDictionary();
                List<Item<string, Tuple<LayerMaterial, MaterialDetails>>> items = new List<Item<string, Tuple<LayerMaterial, MaterialDetails>>>();
                foreach (KeyValuePair<string,Tuple< LayerMaterial, MaterialDetails >>kvp in layerDict)
                {
                    // The dictionary key becomes the text shown in the list, through
                    // Item.ToString.
                    items.Add(new Item<string, Tuple<LayerMaterial, MaterialDetails>>(kvp));
                }

                MaterialSection openings = DrasaVan.BusinessLayer.Settings.MaterialLibrary.Instance.GetMaterialSection(2);
                if(openings != null)
                {
                    foreach (KeyValuePair<string, Tuple<LayerMaterial, MaterialDetails>> kvp in openings.ToDictionary())
                    {
                        string name = "Registered Windows ";
                        // The tag depends on the LayerID range: 350000 gives "(Pr)", 250000 or
                        // 450000 gives "(Ex)", 150000 gives "(Sur)", and 50000 gets no tag.
                        if (kvp.Value.Item1.LayerID > 300000 && kvp.Value.Item1.LayerID < 400000)
                            name += "(Pr)";
                        else if (kvp.Value.Item1.LayerID > 200000)
                            name += "(Ex)";
                        else if (kvp.Value.Item1.LayerID > 100000)
                            name += "(Sur)";

                        name += " " + kvp.Value.Item2.Name;
                        // Inserting at index 0 puts the openings ahead of the layers, in reverse
                        // order of enumeration.
                        items.Insert(0, new Item<string, Tuple<LayerMaterial, MaterialDetails>>(name, kvp.Value));
                    }
                }

                checkedList_layers.Items.Clear();
                checkedList_layers.Items.AddRange(items.ToArray());

                for (int i = 0; i < checkedList_layers.Items.Count; i++)
                {
                    // Each SetItemChecked call raises ItemCheck, but that handler records a change
                    // only when an item is selected.
                    checkedList_layers.SetItemChecked(i, true);
                }
            }

            // Leaves no bulk update pending after construction.
            changeAll = false;
        }

        #endregion

        #region Methods

        public override int ApplyNewUpdates()
        {
            int res = -1;

            try
            {
                if (changed && pendingLayers.Count > 0)
                {
                    foreach (KeyValuePair<int, bool> pending in pendingLayers)
                    {
                        gpuApp.UpdateLayerVisibility(pending.Key, pending.Value);
                    }
                    res = 0;
                }

                // The bulk call runs after the per-layer calls, so when both are pending, the All
                // state is sent last for every listed layer.
                if (changeAll)
                {
                    List<int> layerIDs = new List<int>();
                    for (int i = 0; i < checkedList_layers.Items.Count; i++)
                    {
                        Item<string, Tuple<LayerMaterial, MaterialDetails>> item = checkedList_layers.Items[i] as Item<string, Tuple<LayerMaterial, MaterialDetails>>;
                        // Assumes every list entry is an Item; the designer placeholder strings
                        // would give null here.
                        layerIDs.Add(item.Field.Value.Item1.LayerID);
                    }
                    // A successful bulk update sets res to 0, as the single-layer path does.
                    gpuApp.UpdateLayerVisibility(layerIDs, this.allVis);
                    res = 0;
                }
            }
            catch (Exception)
            {
                // The exception is swallowed, and the caller sees only -1.
                res = -1;
            }
            finally
            {
                // Pending changes are cleared only after success, so a failed update is retried
                // on the next call.
                if (res == 0)
                {
                    changed = false;
                    changeAll = false;
                    pendingLayers.Clear();
                }
            }
            return res;
        }

        /// <summary>
        /// Returns the LayerIDs of unchecked entries from the list's current state, whether or not
        /// they have been applied yet.
        /// </summary>
        public List<int> GetHiddenLayers()
        {
            List<int> hiddenLayerIDs = new List<int>();
            for (int i = 0; i < checkedList_layers.Items.Count; i++)
            {
                Item<string, Tuple<LayerMaterial, MaterialDetails>> item = checkedList_layers.Items[i] as Item<string, Tuple<LayerMaterial, MaterialDetails>>;
                bool isChecked = checkedList_layers.GetItemChecked(i);
                if (!isChecked)
                {
                    hiddenLayerIDs.Add(item.Field.Value.Item1.LayerID);
                }
            }
            return hiddenLayerIDs;
        }

        #endregion

        /// <summary>
        /// Holds the layer ID and new visibility of the most recent recorded toggle, or null.
        /// </summary>
        private Tuple<int, bool> selectedLayer = null;        
   
        private void checkedList_layers_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // Every toggle not yet pushed by ApplyNewUpdates is kept in pendingLayers, keyed by
            // layer, with the latest state for each layer.
            selectedLayer = null;
            // ItemCheck fires before the state changes, so e.NewValue is the state being applied.
            // The layer is taken from SelectedItem rather than e.Index, and with CheckOnClick a
            // click both selects and toggles the entry.
            if (checkedList_layers.SelectedItem != null && e.CurrentValue != e.NewValue)
            {
                Item<string, Tuple<LayerMaterial, MaterialDetails>> item = checkedList_layers.SelectedItem as Item<string, Tuple<LayerMaterial, MaterialDetails>>;
                if (item != null)
                {
                    selectedLayer = new Tuple<int, bool>(item.Field.Value.Item1.LayerID, e.NewValue == CheckState.Checked);
                    pendingLayers[selectedLayer.Item1] = selectedLayer.Item2;
                    changed = true;
                }
            }
        }

        // Global SELLARIO check box to hide or show data

        private bool allVis;
        /// <summary>
        /// Keyed by LayerID, so toggling the same layer twice keeps only the last state.
        /// </summary>
        private Dictionary<int, bool> pendingLayers = new Dictionary<int, bool>();
        private bool changeAll;       
       
        private void chk_all_CheckedChanged(object sender, EventArgs e)
        {
            // Stored so ApplyNewUpdates can send the same visibility to every layer.
            allVis = chk_all.Checked;
            for (int i = 0; i < checkedList_layers.Items.Count; i++)
            {
                // These calls also raise ItemCheck, which may add entries to pendingLayers for the
                // selected item.
                checkedList_layers.SetItemChecked(i, allVis);
            }
            changeAll = true;
        }

        #region UI                       

        private BigCheckedListBox checkedList_layers;
        private BigCheckBox chk_all;

        #endregion

        #region Designer
        
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.checkedList_layers = new ZENVELOR.Controls.GPUControls.BigCheckedListBox();
            this.chk_all = new ZENVELOR.Controls.GPUControls.BigCheckBox();
            this.SuspendLayout();
            // 
            // btn_Start
            // 
            this.btn_Start.FlatAppearance.BorderColor = System.Drawing.Color.DimGray;
            this.btn_Start.Location = new System.Drawing.Point(7, 457);
            // 
            // checkedList_layers
            // 
            this.checkedList_layers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.checkedList_layers.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(77)))), ((int)(((byte)(95)))));
            this.checkedList_layers.CheckOnClick = true;
            this.checkedList_layers.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.checkedList_layers.ForeColor = System.Drawing.Color.White;
            this.checkedList_layers.FormattingEnabled = true;
            this.checkedList_layers.Items.AddRange(new object[] {
            "first ",
            "second"});
            this.checkedList_layers.Location = new System.Drawing.Point(3, 60);
            this.checkedList_layers.Name = "checkedList_layers";
            this.checkedList_layers.Size = new System.Drawing.Size(297, 364);
            this.checkedList_layers.TabIndex = 1;
            this.checkedList_layers.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedList_layers_ItemCheck);
            // 
            // chk_all
            // 
            this.chk_all.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chk_all.Checked = true;
            this.chk_all.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chk_all.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold);
            this.chk_all.ForeColor = System.Drawing.Color.White;
            this.chk_all.Location = new System.Drawing.Point(3, 430);
            this.chk_all.Name = "chk_all";
            this.chk_all.Size = new System.Drawing.Size(84, 24);
            this.chk_all.TabIndex = 9;
            this.chk_all.Text = "  All";
            this.chk_all.UseVisualStyleBackColor = true;
            this.chk_all.CheckedChanged += new System.EventHandler(this.chk_all_CheckedChanged);
            // 
            // GPULayerCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chk_all);
            this.Controls.Add(this.checkedList_layers);
            this.Name = "GPULayerCtrl";
            this.Size = new System.Drawing.Size(299, 496);
            this.Controls.SetChildIndex(this.btn_Start, 0);
            this.Controls.SetChildIndex(this.checkedList_layers, 0);
            this.Controls.SetChildIndex(this.chk_all, 0);
            this.ResumeLayout(false);

        }

        #endregion
    }

    /// <summary>
    /// Pairs a display key with its material data so that a plain object can sit in the checked
    /// list box.
    /// </summary>
    class Item<TKey, TValue>
    {
        public KeyValuePair<TKey, TValue> Field { get; set; }

        public Item(KeyValuePair<TKey, TValue> field)
        {
            this.Field = field;
        }

        public Item(TKey key, TValue value)
        {
            this.Field = new KeyValuePair<TKey, TValue>(key, value);
        }

        /// <summary>
        /// The list box shows an entry by its ToString, so the key is the visible label.
        /// </summary>
        public override string ToString()
        {
            return Field.Key.ToString();
        }
    }
}
