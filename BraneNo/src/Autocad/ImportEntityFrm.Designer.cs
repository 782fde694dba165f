namespace BraneNo.Autocad
{
    partial class ImportEntityFrm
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
            this.btn_browse = new System.Windows.Forms.Button();
            this.checkedListBox1 = new System.Windows.Forms.CheckedListBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btn_AdjustGlazings = new System.Windows.Forms.Button();
            this.lbl_roomsCount = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btn_browse
            // 
            this.btn_browse.Location = new System.Drawing.Point(12, 36);
            this.btn_browse.Name = "btn_browse";
            this.btn_browse.Size = new System.Drawing.Size(278, 27);
            this.btn_browse.TabIndex = 0;
            this.btn_browse.Text = "Import Revit rooms && windows ";
            this.btn_browse.UseVisualStyleBackColor = true;
            this.btn_browse.Click += new System.EventHandler(this.btn_browse_Click);
            // 
            // checkedListBox1
            // 
            this.checkedListBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.checkedListBox1.FormattingEnabled = true;
            this.checkedListBox1.Location = new System.Drawing.Point(12, 148);
            this.checkedListBox1.Name = "checkedListBox1";
            this.checkedListBox1.Size = new System.Drawing.Size(278, 199);
            this.checkedListBox1.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 126);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(197, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Select layers that contain Revit Glazings";
            // 
            // btn_AdjustGlazings
            // 
            this.btn_AdjustGlazings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_AdjustGlazings.Location = new System.Drawing.Point(12, 353);
            this.btn_AdjustGlazings.Name = "btn_AdjustGlazings";
            this.btn_AdjustGlazings.Size = new System.Drawing.Size(153, 23);
            this.btn_AdjustGlazings.TabIndex = 5;
            this.btn_AdjustGlazings.Text = "Adjust Revit Glazings";
            this.btn_AdjustGlazings.UseVisualStyleBackColor = true;
            this.btn_AdjustGlazings.Click += new System.EventHandler(this.btn_AdjustGlazings_Click);
            // 
            // lbl_roomsCount
            // 
            this.lbl_roomsCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbl_roomsCount.AutoSize = true;
            this.lbl_roomsCount.Location = new System.Drawing.Point(309, 50);
            this.lbl_roomsCount.Name = "lbl_roomsCount";
            this.lbl_roomsCount.Size = new System.Drawing.Size(171, 13);
            this.lbl_roomsCount.TabIndex = 7;
            this.lbl_roomsCount.Text = "No. imported Rooms and Windows";
            // 
            // ImportEntityFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(532, 401);
            this.Controls.Add(this.lbl_roomsCount);
            this.Controls.Add(this.btn_AdjustGlazings);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.checkedListBox1);
            this.Controls.Add(this.btn_browse);
            this.Name = "ImportEntityFrm";
            this.Text = "Import Rooms & Windows";
            this.Load += new System.EventHandler(this.ImportEntityFrm_Load);
            this.Controls.SetChildIndex(this.btn_browse, 0);
            this.Controls.SetChildIndex(this.checkedListBox1, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.btn_AdjustGlazings, 0);
            this.Controls.SetChildIndex(this.lbl_roomsCount, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button btn_browse;
        private System.Windows.Forms.CheckedListBox checkedListBox1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btn_AdjustGlazings;
        private System.Windows.Forms.Label lbl_roomsCount;
    }
}
