namespace ZENVELOR.CommonForms
{
    partial class EditParametersFrm
    {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditParametersFrm));
            this.dgv_EditParameters = new System.Windows.Forms.DataGridView();
            this.button_SaveChanges = new System.Windows.Forms.Button();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.button_ExportToFile = new System.Windows.Forms.Button();
            this.button_ImportFromFile = new System.Windows.Forms.Button();
            this.button_UndoChanges = new System.Windows.Forms.Button();
            this.button_RecreateFromModel = new System.Windows.Forms.Button();
            this.button_LoadDefault = new System.Windows.Forms.Button();
            this.button_InsertAbove = new System.Windows.Forms.Button();
            this.button_DeleteSelected = new System.Windows.Forms.Button();
            this.button_MoveUp = new System.Windows.Forms.Button();
            this.button_MoveDown = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_EditParameters)).BeginInit();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgv_EditParameters
            // 
            this.dgv_EditParameters.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgv_EditParameters.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_EditParameters.Location = new System.Drawing.Point(10, 60);
            this.dgv_EditParameters.Name = "dgv_EditParameters";
            this.dgv_EditParameters.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv_EditParameters.Size = new System.Drawing.Size(664, 564);
            this.dgv_EditParameters.TabIndex = 0;
            // 
            // button_SaveChanges
            // 
            this.button_SaveChanges.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_SaveChanges.Location = new System.Drawing.Point(5, 10);
            this.button_SaveChanges.Name = "button_SaveChanges";
            this.button_SaveChanges.Size = new System.Drawing.Size(95, 23);
            this.button_SaveChanges.TabIndex = 1;
            this.button_SaveChanges.Text = "Save Changes";
            this.button_SaveChanges.UseVisualStyleBackColor = true;
            this.button_SaveChanges.Click += new System.EventHandler(this.button_SaveChanges_Click);
            // 
            // button_Cancel
            // 
            this.button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(742, 10);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(69, 23);
            this.button_Cancel.TabIndex = 2;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.button_ExportToFile);
            this.panel1.Controls.Add(this.button_ImportFromFile);
            this.panel1.Controls.Add(this.button_UndoChanges);
            this.panel1.Controls.Add(this.button_RecreateFromModel);
            this.panel1.Controls.Add(this.button_LoadDefault);
            this.panel1.Controls.Add(this.button_SaveChanges);
            this.panel1.Controls.Add(this.button_Cancel);
            this.panel1.Location = new System.Drawing.Point(12, 9);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(824, 45);
            this.panel1.TabIndex = 3;
            // 
            // button_ExportToFile
            // 
            this.button_ExportToFile.Location = new System.Drawing.Point(458, 10);
            this.button_ExportToFile.Name = "button_ExportToFile";
            this.button_ExportToFile.Size = new System.Drawing.Size(100, 23);
            this.button_ExportToFile.TabIndex = 7;
            this.button_ExportToFile.Text = "Export To File";
            this.button_ExportToFile.UseVisualStyleBackColor = true;
            this.button_ExportToFile.Click += new System.EventHandler(this.button_ExportToFile_Click);
            // 
            // button_ImportFromFile
            // 
            this.button_ImportFromFile.Location = new System.Drawing.Point(353, 10);
            this.button_ImportFromFile.Name = "button_ImportFromFile";
            this.button_ImportFromFile.Size = new System.Drawing.Size(100, 23);
            this.button_ImportFromFile.TabIndex = 6;
            this.button_ImportFromFile.Text = "Import From File";
            this.button_ImportFromFile.UseVisualStyleBackColor = true;
            this.button_ImportFromFile.Click += new System.EventHandler(this.button_ImportFromFile_Click);
            // 
            // button_UndoChanges
            // 
            this.button_UndoChanges.Location = new System.Drawing.Point(648, 10);
            this.button_UndoChanges.Name = "button_UndoChanges";
            this.button_UndoChanges.Size = new System.Drawing.Size(88, 23);
            this.button_UndoChanges.TabIndex = 5;
            this.button_UndoChanges.Text = "Undo Changes";
            this.button_UndoChanges.UseVisualStyleBackColor = true;
            this.button_UndoChanges.Click += new System.EventHandler(this.button_UndoChanges_Click);
            // 
            // button_RecreateFromModel
            // 
            this.button_RecreateFromModel.Location = new System.Drawing.Point(205, 10);
            this.button_RecreateFromModel.Name = "button_RecreateFromModel";
            this.button_RecreateFromModel.Size = new System.Drawing.Size(123, 23);
            this.button_RecreateFromModel.TabIndex = 4;
            this.button_RecreateFromModel.Text = "Recreate From Model";
            this.button_RecreateFromModel.UseVisualStyleBackColor = true;
            this.button_RecreateFromModel.Visible = false;
            this.button_RecreateFromModel.Click += new System.EventHandler(this.button_RecreateFromModel_Click);
            // 
            // button_LoadDefault
            // 
            this.button_LoadDefault.Location = new System.Drawing.Point(106, 10);
            this.button_LoadDefault.Name = "button_LoadDefault";
            this.button_LoadDefault.Size = new System.Drawing.Size(93, 23);
            this.button_LoadDefault.TabIndex = 3;
            this.button_LoadDefault.Text = "Load Default";
            this.button_LoadDefault.UseVisualStyleBackColor = true;
            this.button_LoadDefault.Click += new System.EventHandler(this.button_LoadDefault_Click);
            // 
            // button_InsertAbove
            // 
            this.button_InsertAbove.Location = new System.Drawing.Point(27, 33);
            this.button_InsertAbove.Name = "button_InsertAbove";
            this.button_InsertAbove.Size = new System.Drawing.Size(101, 25);
            this.button_InsertAbove.TabIndex = 0;
            this.button_InsertAbove.Text = "Insert Above";
            this.button_InsertAbove.UseVisualStyleBackColor = true;
            this.button_InsertAbove.Click += new System.EventHandler(this.button_InsertAbove_Click);
            // 
            // button_DeleteSelected
            // 
            this.button_DeleteSelected.Location = new System.Drawing.Point(27, 75);
            this.button_DeleteSelected.Name = "button_DeleteSelected";
            this.button_DeleteSelected.Size = new System.Drawing.Size(101, 23);
            this.button_DeleteSelected.TabIndex = 1;
            this.button_DeleteSelected.Text = "Delete";
            this.button_DeleteSelected.UseVisualStyleBackColor = true;
            this.button_DeleteSelected.Click += new System.EventHandler(this.button_DeleteSelected_Click);
            // 
            // button_MoveUp
            // 
            this.button_MoveUp.Location = new System.Drawing.Point(27, 116);
            this.button_MoveUp.Name = "button_MoveUp";
            this.button_MoveUp.Size = new System.Drawing.Size(101, 23);
            this.button_MoveUp.TabIndex = 2;
            this.button_MoveUp.Text = "Move Up";
            this.button_MoveUp.UseVisualStyleBackColor = true;
            this.button_MoveUp.Click += new System.EventHandler(this.button_MoveUp_Click);
            // 
            // button_MoveDown
            // 
            this.button_MoveDown.Location = new System.Drawing.Point(27, 154);
            this.button_MoveDown.Name = "button_MoveDown";
            this.button_MoveDown.Size = new System.Drawing.Size(101, 23);
            this.button_MoveDown.TabIndex = 3;
            this.button_MoveDown.Text = "Move Down";
            this.button_MoveDown.UseVisualStyleBackColor = true;
            this.button_MoveDown.Click += new System.EventHandler(this.button_MoveDown_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.button_MoveDown);
            this.groupBox1.Controls.Add(this.button_InsertAbove);
            this.groupBox1.Controls.Add(this.button_MoveUp);
            this.groupBox1.Controls.Add(this.button_DeleteSelected);
            this.groupBox1.Location = new System.Drawing.Point(680, 55);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(156, 564);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Actions For Selected Rows";
            // 
            // EditParametersFrm
            // 
            this.AcceptButton = this.button_SaveChanges;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(848, 626);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.dgv_EditParameters);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "EditParametersFrm";
            this.Text = "Edit";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.EditParametersFrm_FormClosing);
            this.Load += new System.EventHandler(this.EditParametersFrm_Load);
            this.VisibleChanged += new System.EventHandler(this.EditParametersFrm_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.dgv_EditParameters)).EndInit();
            this.panel1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.DataGridView dgv_EditParameters;
        private System.Windows.Forms.Button button_SaveChanges;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button button_LoadDefault;
        private System.Windows.Forms.Button button_RecreateFromModel;
        private System.Windows.Forms.Button button_UndoChanges;
        private System.Windows.Forms.Button button_InsertAbove;
        private System.Windows.Forms.Button button_DeleteSelected;
        private System.Windows.Forms.Button button_MoveDown;
        private System.Windows.Forms.Button button_MoveUp;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button button_ExportToFile;
        private System.Windows.Forms.Button button_ImportFromFile;
    }
}
