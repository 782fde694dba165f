namespace ZENVELOR.CommonForms
{
    partial class SelectCamerasFrm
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
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectCamerasFrm));
			this.dataGrid_Cameras = new System.Windows.Forms.DataGridView();
			this.buttonSave = new System.Windows.Forms.Button();
			this.buildingInfoBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.checkBox_IsSelected = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.CameraName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid_Cameras)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.buildingInfoBindingSource)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGrid_Cameras
			// 
			this.dataGrid_Cameras.AllowUserToAddRows = false;
			this.dataGrid_Cameras.AllowUserToDeleteRows = false;
			this.dataGrid_Cameras.AllowUserToResizeColumns = false;
			this.dataGrid_Cameras.AllowUserToResizeRows = false;
			this.dataGrid_Cameras.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.dataGrid_Cameras.BackgroundColor = System.Drawing.Color.White;
			this.dataGrid_Cameras.BorderStyle = System.Windows.Forms.BorderStyle.None;
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.dataGrid_Cameras.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.dataGrid_Cameras.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGrid_Cameras.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.checkBox_IsSelected,
            this.CameraName});
			dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.dataGrid_Cameras.DefaultCellStyle = dataGridViewCellStyle2;
			this.dataGrid_Cameras.Location = new System.Drawing.Point(-1, 0);
			this.dataGrid_Cameras.Margin = new System.Windows.Forms.Padding(15);
			this.dataGrid_Cameras.Name = "dataGrid_Cameras";
			dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.dataGrid_Cameras.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
			this.dataGrid_Cameras.RowHeadersVisible = false;
			this.dataGrid_Cameras.Size = new System.Drawing.Size(350, 470);
			this.dataGrid_Cameras.TabIndex = 0;
			// 
			// buttonSave
			// 
			this.buttonSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonSave.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.buttonSave.Location = new System.Drawing.Point(287, 485);
			this.buttonSave.Name = "buttonSave";
			this.buttonSave.Size = new System.Drawing.Size(51, 23);
			this.buttonSave.TabIndex = 1;
			this.buttonSave.Text = "Save";
			this.buttonSave.UseVisualStyleBackColor = true;
			this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
			// 
			// buildingInfoBindingSource
			// 
			this.buildingInfoBindingSource.DataSource = typeof(ZENVELOR.Info.BuildingInfo);
			// 
			// checkBox_IsSelected
			// 
			this.checkBox_IsSelected.DataPropertyName = "IsSelected";
			this.checkBox_IsSelected.HeaderText = "";
			this.checkBox_IsSelected.MinimumWidth = 30;
			this.checkBox_IsSelected.Name = "checkBox_IsSelected";
			this.checkBox_IsSelected.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.checkBox_IsSelected.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			this.checkBox_IsSelected.Width = 175;
			// 
			// CameraName
			// 
			this.CameraName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.CameraName.DataPropertyName = "Name";
			this.CameraName.HeaderText = "Camera Name";
			this.CameraName.MinimumWidth = 100;
			this.CameraName.Name = "CameraName";
			// 
			// SelectCamerasFrm
			// 
			this.AcceptButton = this.buttonSave;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(350, 520);
			this.Controls.Add(this.buttonSave);
			this.Controls.Add(this.dataGrid_Cameras);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "SelectCamerasFrm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select Cameras For Multiple Render";
			((System.ComponentModel.ISupportInitialize)(this.dataGrid_Cameras)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.buildingInfoBindingSource)).EndInit();
			this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView dataGrid_Cameras;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.BindingSource buildingInfoBindingSource;
        private System.Windows.Forms.DataGridViewCheckBoxColumn checkBox_IsSelected;
        private System.Windows.Forms.DataGridViewTextBoxColumn CameraName;
    }
}
