namespace ZENVELOR.CommonForms
{
	partial class RoomTypesLayerFrm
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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoomTypesLayerFrm));
			this.dataGridView1 = new System.Windows.Forms.DataGridView();
			this.Selected = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.LayerName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.LayerColor = new System.Windows.Forms.DataGridViewImageColumn();
			this.button_ClearSelection = new System.Windows.Forms.Button();
			this.button_CreateLayers = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.button_LoadFromTemplate = new System.Windows.Forms.Button();
			this.button_SaveAsTemplate = new System.Windows.Forms.Button();
			this.button_DeleteUnSelectedLayers = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// dataGridView1
			// 
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Selected,
            this.LayerName,
            this.LayerColor});
			this.dataGridView1.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
			this.dataGridView1.Location = new System.Drawing.Point(12, 41);
			this.dataGridView1.MultiSelect = false;
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.ReadOnly = true;
			this.dataGridView1.Size = new System.Drawing.Size(464, 510);
			this.dataGridView1.TabIndex = 0;
			this.dataGridView1.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellContentClick);
			this.dataGridView1.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridView1_DataError);
			// 
			// Selected
			// 
			this.Selected.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
			this.Selected.HeaderText = "Select";
			this.Selected.Name = "Selected";
			this.Selected.ReadOnly = true;
			this.Selected.Width = 43;
			// 
			// LayerName
			// 
			this.LayerName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
			this.LayerName.HeaderText = "Room Type Layer";
			this.LayerName.Name = "LayerName";
			this.LayerName.ReadOnly = true;
			this.LayerName.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.LayerName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.LayerName.Width = 87;
			// 
			// LayerColor
			// 
			this.LayerColor.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
			this.LayerColor.HeaderText = "Layer Color";
			this.LayerColor.Name = "LayerColor";
			this.LayerColor.ReadOnly = true;
			this.LayerColor.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.LayerColor.Width = 60;
			// 
			// button_ClearSelection
			// 
			this.button_ClearSelection.Location = new System.Drawing.Point(12, 7);
			this.button_ClearSelection.Name = "button_ClearSelection";
			this.button_ClearSelection.Size = new System.Drawing.Size(98, 25);
			this.button_ClearSelection.TabIndex = 1;
			this.button_ClearSelection.Text = "Select All";
			this.button_ClearSelection.UseVisualStyleBackColor = true;
			this.button_ClearSelection.Click += new System.EventHandler(this.button_ClearSelection_Click);
			// 
			// button_CreateLayers
			// 
			this.button_CreateLayers.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.button_CreateLayers.Location = new System.Drawing.Point(6, 13);
			this.button_CreateLayers.Name = "button_CreateLayers";
			this.button_CreateLayers.Size = new System.Drawing.Size(100, 25);
			this.button_CreateLayers.TabIndex = 2;
			this.button_CreateLayers.Text = "Create Layers";
			this.button_CreateLayers.UseVisualStyleBackColor = true;
			this.button_CreateLayers.Click += new System.EventHandler(this.button_CreateLayers_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.button_LoadFromTemplate);
			this.groupBox1.Controls.Add(this.button_SaveAsTemplate);
			this.groupBox1.Controls.Add(this.button_DeleteUnSelectedLayers);
			this.groupBox1.Controls.Add(this.button_CreateLayers);
			this.groupBox1.Location = new System.Drawing.Point(12, 557);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(464, 44);
			this.groupBox1.TabIndex = 3;
			this.groupBox1.TabStop = false;
			// 
			// button_LoadFromTemplate
			// 
			this.button_LoadFromTemplate.Location = new System.Drawing.Point(339, 13);
			this.button_LoadFromTemplate.Name = "button_LoadFromTemplate";
			this.button_LoadFromTemplate.Size = new System.Drawing.Size(119, 23);
			this.button_LoadFromTemplate.TabIndex = 5;
			this.button_LoadFromTemplate.Text = "Load From Template";
			this.button_LoadFromTemplate.UseVisualStyleBackColor = true;
			this.button_LoadFromTemplate.Click += new System.EventHandler(this.button_LoadFromTemplate_Click);
			// 
			// button_SaveAsTemplate
			// 
			this.button_SaveAsTemplate.Location = new System.Drawing.Point(230, 13);
			this.button_SaveAsTemplate.Name = "button_SaveAsTemplate";
			this.button_SaveAsTemplate.Size = new System.Drawing.Size(106, 23);
			this.button_SaveAsTemplate.TabIndex = 4;
			this.button_SaveAsTemplate.Text = "Save As Template";
			this.button_SaveAsTemplate.UseVisualStyleBackColor = true;
			this.button_SaveAsTemplate.Click += new System.EventHandler(this.button_SaveAsTemplate_Click);
			// 
			// button_DeleteUnSelectedLayers
			// 
			this.button_DeleteUnSelectedLayers.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.button_DeleteUnSelectedLayers.Location = new System.Drawing.Point(112, 13);
			this.button_DeleteUnSelectedLayers.Name = "button_DeleteUnSelectedLayers";
			this.button_DeleteUnSelectedLayers.Size = new System.Drawing.Size(107, 23);
			this.button_DeleteUnSelectedLayers.TabIndex = 3;
			this.button_DeleteUnSelectedLayers.Text = "Delete UnSelected";
			this.button_DeleteUnSelectedLayers.UseVisualStyleBackColor = true;
			this.button_DeleteUnSelectedLayers.Click += new System.EventHandler(this.button_DeleteUnSelectedLayers_Click);
			// 
			// RoomTypesLayerFrm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(488, 612);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.button_ClearSelection);
			this.Controls.Add(this.dataGridView1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "RoomTypesLayerFrm";
			this.Text = "Room Types Layer Colors";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RoomTypesLayerFrm_FormClosing);
			this.Load += new System.EventHandler(this.RoomTypesLayerFrm_Load);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.DataGridView dataGridView1;
		private System.Windows.Forms.Button button_ClearSelection;
		private System.Windows.Forms.Button button_CreateLayers;
		private System.Windows.Forms.DataGridViewCheckBoxColumn Selected;
		private System.Windows.Forms.DataGridViewTextBoxColumn LayerName;
		private System.Windows.Forms.DataGridViewImageColumn LayerColor;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button button_DeleteUnSelectedLayers;
		private System.Windows.Forms.Button button_LoadFromTemplate;
		private System.Windows.Forms.Button button_SaveAsTemplate;
		private System.Windows.Forms.ToolTip toolTip1;
	}
}
