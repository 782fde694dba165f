namespace ZENVELOR.Controls.MaterialControls
{
    partial class MaterialCtrl
    {
        /// <summary>
        /// Designer variable used to keep track of non-visual components.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes resources used by the control.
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MaterialCtrl));
            this.dataGridView_Materials = new System.Windows.Forms.DataGridView();
            this.listBox_mat_allias = new System.Windows.Forms.ListBox();
            this.checkBox_UseMaterialSettings = new System.Windows.Forms.CheckBox();
            this.comboBox_MatFilter = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.button_UpdateMaterial = new System.Windows.Forms.Button();
            this.btn_Library = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.checkBox_DetectInteriorSurfaces = new System.Windows.Forms.CheckBox();
            this.button_Import = new System.Windows.Forms.Button();
            this.checkBox_DetectWindowFrames = new System.Windows.Forms.CheckBox();
            this.txt_matDetails = new System.Windows.Forms.TextBox();
            this.label_info = new System.Windows.Forms.Label();
            this.btn_ClearAll = new System.Windows.Forms.Button();
            this.btn_Apply = new System.Windows.Forms.Button();
            this.button_ExportList = new System.Windows.Forms.Button();
            this.button_Help = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_Materials)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView_Materials
            // 
            this.dataGridView_Materials.AllowUserToAddRows = false;
            this.dataGridView_Materials.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView_Materials.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView_Materials.Location = new System.Drawing.Point(6, 32);
            this.dataGridView_Materials.Name = "dataGridView_Materials";
            this.dataGridView_Materials.ReadOnly = true;
            this.dataGridView_Materials.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView_Materials.ShowCellToolTips = false;
            this.dataGridView_Materials.Size = new System.Drawing.Size(456, 530);
            this.dataGridView_Materials.TabIndex = 35;
            this.toolTip1.SetToolTip(this.dataGridView_Materials, "Double Click to open the material in the Library");
            this.dataGridView_Materials.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_Materials_CellClick);
            this.dataGridView_Materials.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_Materials_CellDoubleClick);
            this.dataGridView_Materials.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dataGridView_Materials_CellFormatting);
            this.dataGridView_Materials.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_Materials_CellMouseClick);
            // 
            // listBox_mat_allias
            // 
            this.listBox_mat_allias.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listBox_mat_allias.FormattingEnabled = true;
            this.listBox_mat_allias.Location = new System.Drawing.Point(468, 32);
            this.listBox_mat_allias.Name = "listBox_mat_allias";
            this.listBox_mat_allias.Size = new System.Drawing.Size(248, 381);
            this.listBox_mat_allias.TabIndex = 32;
            this.toolTip1.SetToolTip(this.listBox_mat_allias, "Double Click to open the material in the Library");
            this.listBox_mat_allias.SelectedIndexChanged += new System.EventHandler(this.listBox_mat_allias_SelectedIndexChanged);
            this.listBox_mat_allias.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listBox_mat_allias_MouseDoubleClick);
            // 
            // checkBox_UseMaterialSettings
            // 
            this.checkBox_UseMaterialSettings.AutoSize = true;
            this.checkBox_UseMaterialSettings.Location = new System.Drawing.Point(6, 7);
            this.checkBox_UseMaterialSettings.Name = "checkBox_UseMaterialSettings";
            this.checkBox_UseMaterialSettings.Size = new System.Drawing.Size(115, 17);
            this.checkBox_UseMaterialSettings.TabIndex = 57;
            this.checkBox_UseMaterialSettings.Text = "Use Material Table";
            this.toolTip1.SetToolTip(this.checkBox_UseMaterialSettings, "*Re-Conversion is required to apply this change");
            this.checkBox_UseMaterialSettings.UseVisualStyleBackColor = true;
            this.checkBox_UseMaterialSettings.CheckedChanged += new System.EventHandler(this.checkBox_UseMaterialSettings_CheckedChanged);
            // 
            // comboBox_MatFilter
            // 
            this.comboBox_MatFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_MatFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_MatFilter.FormattingEnabled = true;
            this.comboBox_MatFilter.Location = new System.Drawing.Point(503, 3);
            this.comboBox_MatFilter.Name = "comboBox_MatFilter";
            this.comboBox_MatFilter.Size = new System.Drawing.Size(174, 21);
            this.comboBox_MatFilter.TabIndex = 58;
            this.comboBox_MatFilter.SelectedIndexChanged += new System.EventHandler(this.comboBox_MatFilter_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(465, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(32, 13);
            this.label1.TabIndex = 59;
            this.label1.Text = "Filter:";
            // 
            // button_UpdateMaterial
            // 
            this.button_UpdateMaterial.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_UpdateMaterial.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.button_UpdateMaterial.Location = new System.Drawing.Point(318, 568);
            this.button_UpdateMaterial.Name = "button_UpdateMaterial";
            this.button_UpdateMaterial.Size = new System.Drawing.Size(144, 23);
            this.button_UpdateMaterial.TabIndex = 61;
            this.button_UpdateMaterial.Text = "Update Layer Material";
            this.button_UpdateMaterial.UseVisualStyleBackColor = true;
            this.button_UpdateMaterial.Click += new System.EventHandler(this.button_UpdateMaterial_Click);
            // 
            // btn_Library
            // 
            this.btn_Library.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_Library.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_Library.Location = new System.Drawing.Point(468, 568);
            this.btn_Library.Name = "btn_Library";
            this.btn_Library.Size = new System.Drawing.Size(248, 23);
            this.btn_Library.TabIndex = 62;
            this.btn_Library.Text = "Open Library";
            this.btn_Library.UseVisualStyleBackColor = true;
            this.btn_Library.Click += new System.EventHandler(this.btn_Library_Click);
            // 
            // checkBox_DetectInteriorSurfaces
            // 
            this.checkBox_DetectInteriorSurfaces.AutoSize = true;
            this.checkBox_DetectInteriorSurfaces.Location = new System.Drawing.Point(127, 7);
            this.checkBox_DetectInteriorSurfaces.Name = "checkBox_DetectInteriorSurfaces";
            this.checkBox_DetectInteriorSurfaces.Size = new System.Drawing.Size(138, 17);
            this.checkBox_DetectInteriorSurfaces.TabIndex = 68;
            this.checkBox_DetectInteriorSurfaces.Text = "Detect Interior Surfaces";
            this.toolTip1.SetToolTip(this.checkBox_DetectInteriorSurfaces, resources.GetString("checkBox_DetectInteriorSurfaces.ToolTip"));
            this.checkBox_DetectInteriorSurfaces.UseVisualStyleBackColor = true;
            this.checkBox_DetectInteriorSurfaces.CheckedChanged += new System.EventHandler(this.checkBox_DetectInteriorSurfaces_CheckedChanged);
            // 
            // button_Import
            // 
            this.button_Import.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_Import.Location = new System.Drawing.Point(245, 568);
            this.button_Import.Name = "button_Import";
            this.button_Import.Size = new System.Drawing.Size(67, 23);
            this.button_Import.TabIndex = 70;
            this.button_Import.Text = "Import";
            this.toolTip1.SetToolTip(this.button_Import, "Import Material Library from another Project");
            this.button_Import.UseVisualStyleBackColor = true;
            this.button_Import.Click += new System.EventHandler(this.button_Import_Click);
            // 
            // checkBox_DetectWindowFrames
            // 
            this.checkBox_DetectWindowFrames.AutoSize = true;
            this.checkBox_DetectWindowFrames.Location = new System.Drawing.Point(271, 7);
            this.checkBox_DetectWindowFrames.Name = "checkBox_DetectWindowFrames";
            this.checkBox_DetectWindowFrames.Size = new System.Drawing.Size(137, 17);
            this.checkBox_DetectWindowFrames.TabIndex = 71;
            this.checkBox_DetectWindowFrames.Text = "Detect Window Frames";
            this.toolTip1.SetToolTip(this.checkBox_DetectWindowFrames, "Frames of Registered windows will be detected and placed on sellario_windowframe.\r\n\r\n*Re-Conversion is required to apply this change.");
            this.checkBox_DetectWindowFrames.UseVisualStyleBackColor = true;
            this.checkBox_DetectWindowFrames.CheckedChanged += new System.EventHandler(this.checkBox_DetectWindowFrames_CheckedChanged);
            // 
            // txt_matDetails
            // 
            this.txt_matDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_matDetails.Location = new System.Drawing.Point(468, 419);
            this.txt_matDetails.Multiline = true;
            this.txt_matDetails.Name = "txt_matDetails";
            this.txt_matDetails.ReadOnly = true;
            this.txt_matDetails.Size = new System.Drawing.Size(248, 143);
            this.txt_matDetails.TabIndex = 64;
            // 
            // label_info
            // 
            this.label_info.AutoSize = true;
            this.label_info.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_info.ForeColor = System.Drawing.Color.Red;
            this.label_info.Location = new System.Drawing.Point(12, 64);
            this.label_info.Name = "label_info";
            this.label_info.Size = new System.Drawing.Size(405, 24);
            this.label_info.TabIndex = 65;
            this.label_info.Text = "Please convert the model to fill in the table";
            // 
            // btn_ClearAll
            // 
            this.btn_ClearAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_ClearAll.Location = new System.Drawing.Point(88, 568);
            this.btn_ClearAll.Name = "btn_ClearAll";
            this.btn_ClearAll.Size = new System.Drawing.Size(70, 23);
            this.btn_ClearAll.TabIndex = 66;
            this.btn_ClearAll.Text = "Clear All";
            this.btn_ClearAll.UseVisualStyleBackColor = true;
            this.btn_ClearAll.Click += new System.EventHandler(this.btn_ClearAll_Click);
            // 
            // btn_Apply
            // 
            this.btn_Apply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_Apply.Location = new System.Drawing.Point(6, 568);
            this.btn_Apply.Name = "btn_Apply";
            this.btn_Apply.Size = new System.Drawing.Size(73, 23);
            this.btn_Apply.TabIndex = 67;
            this.btn_Apply.Text = "Apply";
            this.btn_Apply.UseVisualStyleBackColor = true;
            this.btn_Apply.Click += new System.EventHandler(this.btn_Apply_Click);
            // 
            // button_ExportList
            // 
            this.button_ExportList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_ExportList.Location = new System.Drawing.Point(164, 568);
            this.button_ExportList.Name = "button_ExportList";
            this.button_ExportList.Size = new System.Drawing.Size(75, 23);
            this.button_ExportList.TabIndex = 69;
            this.button_ExportList.Text = "Export List";
            this.button_ExportList.UseVisualStyleBackColor = true;
            this.button_ExportList.Click += new System.EventHandler(this.button_ExportList_Click);
            // 
            // button_Help
            // 
            this.button_Help.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Help.BackgroundImage = global::ZENVELOR.Properties.Resources.help;
            this.button_Help.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.button_Help.Location = new System.Drawing.Point(682, -1);
            this.button_Help.Name = "button_Help";
            this.button_Help.Size = new System.Drawing.Size(32, 32);
            this.button_Help.TabIndex = 72;
            this.button_Help.UseVisualStyleBackColor = true;
            this.button_Help.Click += new System.EventHandler(this.button_Help_Click);
            // 
            // MaterialCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.button_Help);
            this.Controls.Add(this.checkBox_DetectWindowFrames);
            this.Controls.Add(this.button_Import);
            this.Controls.Add(this.button_ExportList);
            this.Controls.Add(this.checkBox_DetectInteriorSurfaces);
            this.Controls.Add(this.btn_Apply);
            this.Controls.Add(this.btn_ClearAll);
            this.Controls.Add(this.label_info);
            this.Controls.Add(this.txt_matDetails);
            this.Controls.Add(this.button_UpdateMaterial);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBox_MatFilter);
            this.Controls.Add(this.checkBox_UseMaterialSettings);
            this.Controls.Add(this.dataGridView_Materials);
            this.Controls.Add(this.listBox_mat_allias);
            this.Controls.Add(this.btn_Library);
            this.Name = "MaterialCtrl";
            this.Size = new System.Drawing.Size(719, 594);
            this.Load += new System.EventHandler(this.MaterialCtrl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_Materials)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.DataGridView dataGridView_Materials;
        private System.Windows.Forms.ListBox listBox_mat_allias;
        private System.Windows.Forms.CheckBox checkBox_UseMaterialSettings;
        private System.Windows.Forms.ComboBox comboBox_MatFilter;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button_UpdateMaterial;
        private System.Windows.Forms.Button btn_Library;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.TextBox txt_matDetails;
        private System.Windows.Forms.Label label_info;
        private System.Windows.Forms.Button btn_ClearAll;
        private System.Windows.Forms.Button btn_Apply;
        private System.Windows.Forms.CheckBox checkBox_DetectInteriorSurfaces;
        private System.Windows.Forms.Button button_ExportList;
        private System.Windows.Forms.Button button_Import;
        private System.Windows.Forms.CheckBox checkBox_DetectWindowFrames;
        private System.Windows.Forms.Button button_Help;
    }
}
