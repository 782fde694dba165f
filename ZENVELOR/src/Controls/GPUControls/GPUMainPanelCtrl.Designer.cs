namespace ZENVELOR.Controls.GPUControls
{
    partial class GPUMainPanelCtrl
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
            this.btn_back = new System.Windows.Forms.Button();
            this.btn_Start = new System.Windows.Forms.Button();
            this.label_info2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btn_back
            // 
            this.btn_back.BackgroundImage = global::ZENVELOR.Properties.Resources.back_arrow;
            this.btn_back.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.btn_back.Location = new System.Drawing.Point(3, 3);
            this.btn_back.Name = "btn_back";
            this.btn_back.Size = new System.Drawing.Size(40, 40);
            this.btn_back.TabIndex = 0;
            this.btn_back.UseVisualStyleBackColor = true;
            this.btn_back.Visible = false;
            this.btn_back.Click += new System.EventHandler(this.btn_back_Click);
            // 
            // btn_Start
            // 
            this.btn_Start.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_Start.BackColor = System.Drawing.Color.White;
            this.btn_Start.BackgroundImage = global::ZENVELOR.Properties.Resources.play;
            this.btn_Start.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.btn_Start.FlatAppearance.BorderColor = System.Drawing.Color.DimGray;
            this.btn_Start.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_Start.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_Start.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_Start.Location = new System.Drawing.Point(7, 485);
            this.btn_Start.Name = "btn_Start";
            this.btn_Start.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.btn_Start.Size = new System.Drawing.Size(36, 36);
            this.btn_Start.TabIndex = 8;
            this.btn_Start.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_Start.UseVisualStyleBackColor = false;
            this.btn_Start.Click += new System.EventHandler(this.btn_Start_Click);
            // 
            // label_info2
            // 
            this.label_info2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label_info2.AutoSize = true;
            this.label_info2.Font = new System.Drawing.Font("Times New Roman", 9F, (System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic));
            this.label_info2.ForeColor = System.Drawing.Color.White;
            this.label_info2.Location = new System.Drawing.Point(49, 496);
            this.label_info2.Name = "label_info2";
            this.label_info2.Size = new System.Drawing.Size(0, 15);
            this.label_info2.TabIndex = 50;
            // 
            // GPUMainPanelCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(75, 145, 173);
            this.Controls.Add(this.label_info2);
            this.Controls.Add(this.btn_Start);
            this.Controls.Add(this.btn_back);
            this.Name = "GPUMainPanelCtrl";
            this.Size = new System.Drawing.Size(299, 524);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button btn_back;
        public System.Windows.Forms.Button btn_Start;
        protected System.Windows.Forms.Label label_info2;
    }
}
