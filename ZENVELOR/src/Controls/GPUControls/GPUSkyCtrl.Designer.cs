namespace ZENVELOR.Controls.GPUControls
{
    partial class GPUSkyCtrl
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
            this.cmb_env = new System.Windows.Forms.ComboBox();
            this.rdbtn_env = new BigRadioButton();
            this.chk_addGround = new BigCheckBox();
            this.colorSlider_day = new ColorSlider.ColorSlider();
            this.colorSlider_month = new ColorSlider.ColorSlider();
            this.label_day = new System.Windows.Forms.Label();
            this.label_month = new System.Windows.Forms.Label();
            this.groupBox_sunsky = new System.Windows.Forms.GroupBox();
            this.hourMinuteCtrl = new HourMinuteCtrl();
            this.label8 = new System.Windows.Forms.Label();
            this.label_skyrad = new System.Windows.Forms.Label();
            this.colorSlider_skyrad = new ColorSlider.ColorSlider();
            this.cmb_sky = new System.Windows.Forms.ComboBox();
            this.groupBox_sunsky.SuspendLayout();
            this.SuspendLayout();
            // 
            // btn_Start
            // 
            this.btn_Start.FlatAppearance.BorderColor = System.Drawing.Color.DimGray;
            this.btn_Start.Location = new System.Drawing.Point(7, 524);
            // 
            // label_info2
            // 
            this.label_info2.Location = new System.Drawing.Point(49, 513);
            // 
            // cmb_env
            // 
            this.cmb_env.BackColor = System.Drawing.Color.White;
            this.cmb_env.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_env.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmb_env.Font = new System.Drawing.Font("Times New Roman", 12F);
            this.cmb_env.FormattingEnabled = true;
            this.cmb_env.Location = new System.Drawing.Point(55, 517);
            this.cmb_env.Name = "cmb_env";
            this.cmb_env.Size = new System.Drawing.Size(178, 27);
            this.cmb_env.TabIndex = 4;
            this.cmb_env.Visible = false;
            this.cmb_env.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // rdbtn_env
            // 
            this.rdbtn_env.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.rdbtn_env.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold);
            this.rdbtn_env.ForeColor = System.Drawing.Color.White;
            this.rdbtn_env.Location = new System.Drawing.Point(24, 486);
            this.rdbtn_env.Name = "rdbtn_env";
            this.rdbtn_env.Size = new System.Drawing.Size(200, 24);
            this.rdbtn_env.TabIndex = 5;
            this.rdbtn_env.Text = "  Enviroment Map";
            this.rdbtn_env.UseVisualStyleBackColor = true;
            this.rdbtn_env.Visible = false;
            // 
            // chk_addGround
            // 
            this.chk_addGround.Checked = true;
            this.chk_addGround.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chk_addGround.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold);
            this.chk_addGround.ForeColor = System.Drawing.Color.White;
            this.chk_addGround.Location = new System.Drawing.Point(7, 334);
            this.chk_addGround.Name = "chk_addGround";
            this.chk_addGround.Size = new System.Drawing.Size(208, 24);
            this.chk_addGround.TabIndex = 7;
            this.chk_addGround.Text = "  Show Virtual Ground";
            this.chk_addGround.UseVisualStyleBackColor = true;
            this.chk_addGround.CheckedChanged += new System.EventHandler(this.chk_addGround_CheckedChanged);
            // 
            // colorSlider_day
            // 
            this.colorSlider_day.BackColor = System.Drawing.Color.FromArgb(70, 77, 95);
            this.colorSlider_day.BarPenColorBottom = System.Drawing.Color.FromArgb(87, 94, 110);
            this.colorSlider_day.BarPenColorTop = System.Drawing.Color.FromArgb(55, 60, 74);
            this.colorSlider_day.BorderRoundRectSize = new System.Drawing.Size(8, 8);
            this.colorSlider_day.DrawFocusRectangle = true;
            this.colorSlider_day.ElapsedInnerColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.colorSlider_day.ElapsedPenColorBottom = System.Drawing.Color.FromArgb(99, 130, 208);
            this.colorSlider_day.ElapsedPenColorTop = System.Drawing.Color.FromArgb(95, 140, 180);
            this.colorSlider_day.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F);
            this.colorSlider_day.ForeColor = System.Drawing.Color.White;
            this.colorSlider_day.LargeChange = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.colorSlider_day.Location = new System.Drawing.Point(67, 38);
            this.colorSlider_day.Maximum = new decimal(new int[] {
            31,
            0,
            0,
            0});
            this.colorSlider_day.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.colorSlider_day.Name = "colorSlider_day";
            this.colorSlider_day.ScaleDivisions = new decimal(new int[] {
            9,
            0,
            0,
            0});
            this.colorSlider_day.ScaleSubDivisions = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.colorSlider_day.ShowDivisionsText = false;
            this.colorSlider_day.ShowSmallScale = false;
            this.colorSlider_day.Size = new System.Drawing.Size(135, 23);
            this.colorSlider_day.SmallChange = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.colorSlider_day.TabIndex = 17;
            this.colorSlider_day.Text = "colorSlider1";
            this.colorSlider_day.ThumbInnerColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.colorSlider_day.ThumbPenColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.colorSlider_day.ThumbRoundRectSize = new System.Drawing.Size(12, 12);
            this.colorSlider_day.ThumbSize = new System.Drawing.Size(12, 12);
            this.colorSlider_day.TickAdd = 0F;
            this.colorSlider_day.TickColor = System.Drawing.Color.White;
            this.colorSlider_day.TickDivide = 0F;
            this.colorSlider_day.TickStyle = System.Windows.Forms.TickStyle.None;
            this.colorSlider_day.Value = new decimal(new int[] {
            12,
            0,
            0,
            0});
            this.colorSlider_day.Scroll += new System.Windows.Forms.ScrollEventHandler(this.colorSlider_day_Scroll);
            // 
            // colorSlider_month
            // 
            this.colorSlider_month.BackColor = System.Drawing.Color.FromArgb(70, 77, 95);
            this.colorSlider_month.BarPenColorBottom = System.Drawing.Color.FromArgb(87, 94, 110);
            this.colorSlider_month.BarPenColorTop = System.Drawing.Color.FromArgb(55, 60, 74);
            this.colorSlider_month.BorderRoundRectSize = new System.Drawing.Size(8, 8);
            this.colorSlider_month.DrawFocusRectangle = true;
            this.colorSlider_month.ElapsedInnerColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.colorSlider_month.ElapsedPenColorBottom = System.Drawing.Color.FromArgb(99, 130, 208);
            this.colorSlider_month.ElapsedPenColorTop = System.Drawing.Color.FromArgb(95, 140, 180);
            this.colorSlider_month.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F);
            this.colorSlider_month.ForeColor = System.Drawing.Color.White;
            this.colorSlider_month.LargeChange = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.colorSlider_month.Location = new System.Drawing.Point(67, 15);
            this.colorSlider_month.Maximum = new decimal(new int[] {
            12,
            0,
            0,
            0});
            this.colorSlider_month.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.colorSlider_month.Name = "colorSlider_month";
            this.colorSlider_month.ScaleDivisions = new decimal(new int[] {
            9,
            0,
            0,
            0});
            this.colorSlider_month.ScaleSubDivisions = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.colorSlider_month.ShowDivisionsText = false;
            this.colorSlider_month.ShowSmallScale = false;
            this.colorSlider_month.Size = new System.Drawing.Size(135, 23);
            this.colorSlider_month.SmallChange = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.colorSlider_month.TabIndex = 16;
            this.colorSlider_month.Text = "colorSlider1";
            this.colorSlider_month.ThumbInnerColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.colorSlider_month.ThumbPenColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.colorSlider_month.ThumbRoundRectSize = new System.Drawing.Size(12, 12);
            this.colorSlider_month.ThumbSize = new System.Drawing.Size(12, 12);
            this.colorSlider_month.TickAdd = 0F;
            this.colorSlider_month.TickColor = System.Drawing.Color.White;
            this.colorSlider_month.TickDivide = 0F;
            this.colorSlider_month.TickStyle = System.Windows.Forms.TickStyle.None;
            this.colorSlider_month.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.colorSlider_month.Scroll += new System.Windows.Forms.ScrollEventHandler(this.colorSlider_month_Scroll);
            // 
            // label_day
            // 
            this.label_day.AutoSize = true;
            this.label_day.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold);
            this.label_day.ForeColor = System.Drawing.Color.White;
            this.label_day.Location = new System.Drawing.Point(14, 41);
            this.label_day.Name = "label_day";
            this.label_day.Size = new System.Drawing.Size(35, 17);
            this.label_day.TabIndex = 23;
            this.label_day.Text = "23rd";
            // 
            // label_month
            // 
            this.label_month.AutoSize = true;
            this.label_month.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold);
            this.label_month.ForeColor = System.Drawing.Color.White;
            this.label_month.Location = new System.Drawing.Point(14, 16);
            this.label_month.Name = "label_month";
            this.label_month.Size = new System.Drawing.Size(33, 17);
            this.label_month.TabIndex = 22;
            this.label_month.Text = "Mar";
            // 
            // groupBox_sunsky
            // 
            this.groupBox_sunsky.Controls.Add(this.hourMinuteCtrl);
            this.groupBox_sunsky.Controls.Add(this.label_day);
            this.groupBox_sunsky.Controls.Add(this.label_month);
            this.groupBox_sunsky.Controls.Add(this.colorSlider_day);
            this.groupBox_sunsky.Controls.Add(this.colorSlider_month);
            this.groupBox_sunsky.Location = new System.Drawing.Point(7, 118);
            this.groupBox_sunsky.Name = "groupBox_sunsky";
            this.groupBox_sunsky.Size = new System.Drawing.Size(226, 107);
            this.groupBox_sunsky.TabIndex = 25;
            this.groupBox_sunsky.TabStop = false;
            // 
            // hourMinuteCtrl
            // 
            this.hourMinuteCtrl.HourLabelText = "Hour:";
            this.hourMinuteCtrl.HourValue = 0;
            this.hourMinuteCtrl.Location = new System.Drawing.Point(17, 66);
            this.hourMinuteCtrl.Margin = new System.Windows.Forms.Padding(2);
            this.hourMinuteCtrl.MinuteCtrlText = "Min:";
            this.hourMinuteCtrl.MinuteValue = 0;
            this.hourMinuteCtrl.Name = "hourMinuteCtrl";
            this.hourMinuteCtrl.Size = new System.Drawing.Size(185, 26);
            this.hourMinuteCtrl.TabIndex = 25;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label8.ForeColor = System.Drawing.Color.White;
            this.label8.Location = new System.Drawing.Point(8, 244);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(102, 17);
            this.label8.TabIndex = 53;
            this.label8.Text = "Sky Brightness";
            // 
            // label_skyrad
            // 
            this.label_skyrad.Font = new System.Drawing.Font("Times New Roman", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_skyrad.ForeColor = System.Drawing.Color.White;
            this.label_skyrad.Location = new System.Drawing.Point(223, 279);
            this.label_skyrad.Name = "label_skyrad";
            this.label_skyrad.Size = new System.Drawing.Size(45, 32);
            this.label_skyrad.TabIndex = 52;
            this.label_skyrad.Text = "1";
            // 
            // colorSlider_skyrad
            // 
            this.colorSlider_skyrad.BackColor = System.Drawing.Color.FromArgb(70, 77, 95);
            this.colorSlider_skyrad.BarPenColorBottom = System.Drawing.Color.FromArgb(87, 94, 110);
            this.colorSlider_skyrad.BarPenColorTop = System.Drawing.Color.FromArgb(55, 60, 74);
            this.colorSlider_skyrad.BorderRoundRectSize = new System.Drawing.Size(8, 8);
            this.colorSlider_skyrad.DrawFocusRectangle = true;
            this.colorSlider_skyrad.ElapsedInnerColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.colorSlider_skyrad.ElapsedPenColorBottom = System.Drawing.Color.FromArgb(99, 130, 208);
            this.colorSlider_skyrad.ElapsedPenColorTop = System.Drawing.Color.FromArgb(95, 140, 180);
            this.colorSlider_skyrad.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F);
            this.colorSlider_skyrad.ForeColor = System.Drawing.Color.White;
            this.colorSlider_skyrad.LargeChange = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.colorSlider_skyrad.Location = new System.Drawing.Point(11, 273);
            this.colorSlider_skyrad.Maximum = new decimal(new int[] {
            400,
            0,
            0,
            0});
            this.colorSlider_skyrad.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.colorSlider_skyrad.Name = "colorSlider_skyrad";
            this.colorSlider_skyrad.ScaleDivisions = new decimal(new int[] {
            9,
            0,
            0,
            0});
            this.colorSlider_skyrad.ScaleSubDivisions = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.colorSlider_skyrad.ShowDivisionsText = false;
            this.colorSlider_skyrad.ShowSmallScale = false;
            this.colorSlider_skyrad.Size = new System.Drawing.Size(202, 24);
            this.colorSlider_skyrad.SmallChange = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.colorSlider_skyrad.TabIndex = 51;
            this.colorSlider_skyrad.Text = "colorSlider2";
            this.colorSlider_skyrad.ThumbInnerColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.colorSlider_skyrad.ThumbPenColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.colorSlider_skyrad.ThumbRoundRectSize = new System.Drawing.Size(12, 12);
            this.colorSlider_skyrad.ThumbSize = new System.Drawing.Size(12, 12);
            this.colorSlider_skyrad.TickAdd = 0F;
            this.colorSlider_skyrad.TickColor = System.Drawing.Color.White;
            this.colorSlider_skyrad.TickDivide = 0F;
            this.colorSlider_skyrad.TickStyle = System.Windows.Forms.TickStyle.None;
            this.colorSlider_skyrad.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.colorSlider_skyrad.Scroll += new System.Windows.Forms.ScrollEventHandler(this.colorSlider_skyrad_Scroll);
            // 
            // cmb_sky
            // 
            this.cmb_sky.BackColor = System.Drawing.Color.White;
            this.cmb_sky.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_sky.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmb_sky.Font = new System.Drawing.Font("Times New Roman", 12F);
            this.cmb_sky.FormattingEnabled = true;
            this.cmb_sky.Location = new System.Drawing.Point(7, 87);
            this.cmb_sky.Name = "cmb_sky";
            this.cmb_sky.Size = new System.Drawing.Size(226, 27);
            this.cmb_sky.TabIndex = 54;
            this.cmb_sky.SelectedIndexChanged += new System.EventHandler(this.cmb_sky_SelectedIndexChanged);
            // 
            // GPUSkyCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cmb_sky);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label_skyrad);
            this.Controls.Add(this.colorSlider_skyrad);
            this.Controls.Add(this.groupBox_sunsky);
            this.Controls.Add(this.chk_addGround);
            this.Controls.Add(this.rdbtn_env);
            this.Controls.Add(this.cmb_env);
            this.Name = "GPUSkyCtrl";
            this.Size = new System.Drawing.Size(271, 563);
            this.Controls.SetChildIndex(this.cmb_env, 0);
            this.Controls.SetChildIndex(this.rdbtn_env, 0);
            this.Controls.SetChildIndex(this.chk_addGround, 0);
            this.Controls.SetChildIndex(this.groupBox_sunsky, 0);
            this.Controls.SetChildIndex(this.colorSlider_skyrad, 0);
            this.Controls.SetChildIndex(this.label_skyrad, 0);
            this.Controls.SetChildIndex(this.label8, 0);
            this.Controls.SetChildIndex(this.cmb_sky, 0);
            this.Controls.SetChildIndex(this.label_info2, 0);
            this.Controls.SetChildIndex(this.btn_Start, 0);
            this.groupBox_sunsky.ResumeLayout(false);
            this.groupBox_sunsky.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.ComboBox cmb_env;
        private BigRadioButton rdbtn_env;
        private BigCheckBox chk_addGround;
        private ColorSlider.ColorSlider colorSlider_day;
        private ColorSlider.ColorSlider colorSlider_month;
        private System.Windows.Forms.Label label_day;
        private System.Windows.Forms.Label label_month;
        private System.Windows.Forms.GroupBox groupBox_sunsky;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label_skyrad;
        private ColorSlider.ColorSlider colorSlider_skyrad;
        private System.Windows.Forms.ComboBox cmb_sky;
        private HourMinuteCtrl hourMinuteCtrl;
    }
}
