namespace ZENVELOR.Controls.LegendsControls
{
    partial class NonGradientImportExport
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
            this.components = new System.ComponentModel.Container();
            this.button_ExportLegendValues = new System.Windows.Forms.Button();
            this.checkBox_All = new System.Windows.Forms.CheckBox();
            this.button_ExportRGBValues = new System.Windows.Forms.Button();
            this.checkBox_Version6 = new System.Windows.Forms.CheckBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // button_ExportLegendValues
            // 
            this.button_ExportLegendValues.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_ExportLegendValues.Location = new System.Drawing.Point(30, 65);
            this.button_ExportLegendValues.Name = "button_ExportLegendValues";
            this.button_ExportLegendValues.Size = new System.Drawing.Size(128, 24);
            this.button_ExportLegendValues.TabIndex = 0;
            this.button_ExportLegendValues.Text = "Export Legend Values";
            this.button_ExportLegendValues.UseVisualStyleBackColor = true;
            this.button_ExportLegendValues.Click += new System.EventHandler(this.button_ExportLegendValues_Click);
            // 
            // checkBox_All
            // 
            this.checkBox_All.AutoSize = true;
            this.checkBox_All.Checked = true;
            this.checkBox_All.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_All.Location = new System.Drawing.Point(32, 19);
            this.checkBox_All.Name = "checkBox_All";
            this.checkBox_All.Size = new System.Drawing.Size(37, 17);
            this.checkBox_All.TabIndex = 1;
            this.checkBox_All.Text = "All";
            this.checkBox_All.UseVisualStyleBackColor = true;
            this.checkBox_All.CheckedChanged += new System.EventHandler(this.checkBox_All_CheckedChanged);
            // 
            // button_ExportRGBValues
            // 
            this.button_ExportRGBValues.Location = new System.Drawing.Point(30, 95);
            this.button_ExportRGBValues.Name = "button_ExportRGBValues";
            this.button_ExportRGBValues.Size = new System.Drawing.Size(128, 23);
            this.button_ExportRGBValues.TabIndex = 2;
            this.button_ExportRGBValues.Text = "Export RGB Values";
            this.button_ExportRGBValues.UseVisualStyleBackColor = true;
            this.button_ExportRGBValues.Click += new System.EventHandler(this.button_ExportRGBValues_Click);
            // 
            // checkBox_Version6
            // 
            this.checkBox_Version6.AutoSize = true;
            this.checkBox_Version6.Location = new System.Drawing.Point(32, 42);
            this.checkBox_Version6.Name = "checkBox_Version6";
            this.checkBox_Version6.Size = new System.Drawing.Size(111, 17);
            this.checkBox_Version6.TabIndex = 3;
            this.checkBox_Version6.Text = "Version6 Legends";
            this.toolTip1.SetToolTip(this.checkBox_Version6, "Tick this option if the Legends were exported from Version 6 or older");
            this.checkBox_Version6.UseVisualStyleBackColor = true;
            this.checkBox_Version6.Visible = false;
            // 
            // NonGradientImportExport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkBox_Version6);
            this.Controls.Add(this.button_ExportRGBValues);
            this.Controls.Add(this.checkBox_All);
            this.Controls.Add(this.button_ExportLegendValues);
            this.Name = "NonGradientImportExport";
            this.Size = new System.Drawing.Size(205, 130);
            this.Load += new System.EventHandler(this.NonGradientImportExport_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        internal System.Windows.Forms.Button button_ExportLegendValues;
        private System.Windows.Forms.CheckBox checkBox_All;
        private System.Windows.Forms.Button button_ExportRGBValues;
        private System.Windows.Forms.CheckBox checkBox_Version6;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
