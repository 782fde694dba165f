namespace ZENVELOR.Controls
{
    partial class MaterialHighlightCtrl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.gridview = new System.Windows.Forms.DataGridView();
            this.highlight = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.layer = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.color = new System.Windows.Forms.DataGridViewImageColumn();
            this.count = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.layerName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.gridview)).BeginInit();
            this.SuspendLayout();
            // 
            // gridview
            // 
            this.gridview.AllowUserToAddRows = false;
            this.gridview.AllowUserToDeleteRows = false;
            this.gridview.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.gridview.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridview.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.highlight,
            this.layer,
            this.color,
            this.count,
            this.layerName});
            this.gridview.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.gridview.Location = new System.Drawing.Point(4, 3);
            this.gridview.MultiSelect = false;
            this.gridview.Name = "gridview";
            this.gridview.Size = new System.Drawing.Size(393, 473);
            this.gridview.TabIndex = 5;
            this.gridview.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.gridview_CellContentClick);
            // 
            // highlight
            // 
            this.highlight.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.highlight.FillWeight = 50F;
            this.highlight.HeaderText = "Highlight";
            this.highlight.Name = "highlight";
            this.highlight.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.highlight.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.highlight.Width = 73;
            // 
            // layer
            // 
            this.layer.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.layer.HeaderText = "Layer";
            this.layer.Name = "layer";
            this.layer.ReadOnly = true;
            this.layer.Width = 58;
            // 
            // color
            // 
            this.color.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.White;
            this.color.DefaultCellStyle = dataGridViewCellStyle1;
            this.color.FillWeight = 104.2702F;
            this.color.HeaderText = "Colour";
            this.color.Name = "color";
            this.color.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.color.Width = 43;
            // 
            // count
            // 
            this.count.HeaderText = "Count";
            this.count.Name = "count";
            this.count.ReadOnly = true;
            // 
            // layerName
            // 
            this.layerName.HeaderText = "LayerName";
            this.layerName.Name = "layerName";
            this.layerName.Visible = false;
            // 
            // MaterialHighlightCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gridview);
            this.Name = "MaterialHighlightCtrl";
            this.Size = new System.Drawing.Size(400, 479);
            this.Load += new System.EventHandler(this.MaterialHighlightCtrl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.gridview)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView gridview;
        private System.Windows.Forms.DataGridViewCheckBoxColumn highlight;
        private System.Windows.Forms.DataGridViewTextBoxColumn layer;
        private System.Windows.Forms.DataGridViewImageColumn color;
        private System.Windows.Forms.DataGridViewTextBoxColumn count;
        private System.Windows.Forms.DataGridViewTextBoxColumn layerName;
    }
}
