namespace ZENVELOR.Controls.GPUControls
{
    partial class GPUShadowCtrl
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
            this.components = new System.ComponentModel.Container();
            this.bigCheckBox_NewShadowOnly = new BigCheckBox();
            this.label_ShadowBrightness = new System.Windows.Forms.Label();
            this.label_ShadowBrightnessValue = new System.Windows.Forms.Label();
            this.colorSlider1 = new ColorSlider.ColorSlider();
            this.dateTimePicker_start = new System.Windows.Forms.DateTimePicker();
            this.dateTimePicker_End = new System.Windows.Forms.DateTimePicker();
            this.textBox_ShadowFrames = new System.Windows.Forms.TextBox();
            this.label_ShadowFrames = new System.Windows.Forms.Label();
            this.num_step = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.bigCheckBox_SaveToFile = new BigCheckBox();
            this.comboBox_EquinoxDates = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.hourMinuteCtrl_StartDate = new HourMinuteCtrl();
            this.hourMinuteCtrl_EndDate = new HourMinuteCtrl();
            this.bigCheckBox_AddHeader = new BigCheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.bigCheckBox_CreatePdf = new BigCheckBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.num_step)).BeginInit();
            this.SuspendLayout();
            // 
            // btn_Start
            // 
            this.btn_Start.FlatAppearance.BorderColor = System.Drawing.Color.DimGray;
            this.btn_Start.Location = new System.Drawing.Point(7, 597);
            // 
            // label_info2
            // 
            this.label_info2.Location = new System.Drawing.Point(49, 608);
            // 
            // bigCheckBox_NewShadowOnly
            // 
            this.bigCheckBox_NewShadowOnly.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold);
            this.bigCheckBox_NewShadowOnly.ForeColor = System.Drawing.Color.White;
            this.bigCheckBox_NewShadowOnly.Location = new System.Drawing.Point(10, 315);
            this.bigCheckBox_NewShadowOnly.Name = "bigCheckBox_NewShadowOnly";
            this.bigCheckBox_NewShadowOnly.Size = new System.Drawing.Size(166, 24);
            this.bigCheckBox_NewShadowOnly.TabIndex = 34;
            this.bigCheckBox_NewShadowOnly.Text = "   New Shadow Only";
            this.bigCheckBox_NewShadowOnly.UseVisualStyleBackColor = true;
            this.bigCheckBox_NewShadowOnly.CheckedChanged += new System.EventHandler(this.bigCheckBox_NewShadowOnly_CheckedChanged);
            // 
            // label_ShadowBrightness
            // 
            this.label_ShadowBrightness.AutoSize = true;
            this.label_ShadowBrightness.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_ShadowBrightness.ForeColor = System.Drawing.Color.White;
            this.label_ShadowBrightness.Location = new System.Drawing.Point(7, 466);
            this.label_ShadowBrightness.Name = "label_ShadowBrightness";
            this.label_ShadowBrightness.Size = new System.Drawing.Size(124, 17);
            this.label_ShadowBrightness.TabIndex = 37;
            this.label_ShadowBrightness.Text = "Shadow Brightness";
            // 
            // label_ShadowBrightnessValue
            // 
            this.label_ShadowBrightnessValue.Font = new System.Drawing.Font("Times New Roman", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_ShadowBrightnessValue.ForeColor = System.Drawing.Color.White;
            this.label_ShadowBrightnessValue.Location = new System.Drawing.Point(223, 495);
            this.label_ShadowBrightnessValue.Name = "label_ShadowBrightnessValue";
            this.label_ShadowBrightnessValue.Size = new System.Drawing.Size(41, 32);
            this.label_ShadowBrightnessValue.TabIndex = 36;
            this.label_ShadowBrightnessValue.Text = "1";
            // 
            // colorSlider1
            // 
            this.colorSlider1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(77)))), ((int)(((byte)(95)))));
            this.colorSlider1.BarPenColorBottom = System.Drawing.Color.FromArgb(((int)(((byte)(87)))), ((int)(((byte)(94)))), ((int)(((byte)(110)))));
            this.colorSlider1.BarPenColorTop = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(60)))), ((int)(((byte)(74)))));
            this.colorSlider1.BorderRoundRectSize = new System.Drawing.Size(8, 8);
            this.colorSlider1.DrawFocusRectangle = true;
            this.colorSlider1.ElapsedInnerColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(56)))), ((int)(((byte)(152)))));
            this.colorSlider1.ElapsedPenColorBottom = System.Drawing.Color.FromArgb(((int)(((byte)(99)))), ((int)(((byte)(130)))), ((int)(((byte)(208)))));
            this.colorSlider1.ElapsedPenColorTop = System.Drawing.Color.FromArgb(((int)(((byte)(95)))), ((int)(((byte)(140)))), ((int)(((byte)(180)))));
            this.colorSlider1.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F);
            this.colorSlider1.ForeColor = System.Drawing.Color.White;
            this.colorSlider1.LargeChange = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.colorSlider1.Location = new System.Drawing.Point(6, 495);
            this.colorSlider1.Maximum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.colorSlider1.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.colorSlider1.Name = "colorSlider1";
            this.colorSlider1.ScaleDivisions = new decimal(new int[] {
            9,
            0,
            0,
            0});
            this.colorSlider1.ScaleSubDivisions = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.colorSlider1.ShowDivisionsText = false;
            this.colorSlider1.ShowSmallScale = false;
            this.colorSlider1.Size = new System.Drawing.Size(210, 26);
            this.colorSlider1.SmallChange = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.colorSlider1.TabIndex = 35;
            this.colorSlider1.Text = "colorSlider1";
            this.colorSlider1.ThumbInnerColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(56)))), ((int)(((byte)(152)))));
            this.colorSlider1.ThumbPenColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(56)))), ((int)(((byte)(152)))));
            this.colorSlider1.ThumbRoundRectSize = new System.Drawing.Size(12, 12);
            this.colorSlider1.ThumbSize = new System.Drawing.Size(12, 12);
            this.colorSlider1.TickAdd = 0F;
            this.colorSlider1.TickColor = System.Drawing.Color.White;
            this.colorSlider1.TickDivide = 0F;
            this.colorSlider1.TickStyle = System.Windows.Forms.TickStyle.None;
            this.colorSlider1.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.colorSlider1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.colorSlider1_Scroll);
            // 
            // dateTimePicker_start
            // 
            this.dateTimePicker_start.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold);
            this.dateTimePicker_start.Location = new System.Drawing.Point(28, 71);
            this.dateTimePicker_start.Name = "dateTimePicker_start";
            this.dateTimePicker_start.Size = new System.Drawing.Size(147, 23);
            this.dateTimePicker_start.TabIndex = 38;
            this.dateTimePicker_start.Value = new System.DateTime(2021, 3, 21, 11, 44, 0, 0);
            this.dateTimePicker_start.ValueChanged += new System.EventHandler(this.dateTimePicker_End_ValueChanged);
            // 
            // dateTimePicker_End
            // 
            this.dateTimePicker_End.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold);
            this.dateTimePicker_End.Location = new System.Drawing.Point(28, 134);
            this.dateTimePicker_End.Name = "dateTimePicker_End";
            this.dateTimePicker_End.Size = new System.Drawing.Size(147, 23);
            this.dateTimePicker_End.TabIndex = 41;
            this.dateTimePicker_End.Value = new System.DateTime(2021, 3, 21, 11, 49, 0, 0);
            this.dateTimePicker_End.ValueChanged += new System.EventHandler(this.dateTimePicker_End_ValueChanged);
            // 
            // textBox_ShadowFrames
            // 
            this.textBox_ShadowFrames.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold);
            this.textBox_ShadowFrames.Location = new System.Drawing.Point(131, 547);
            this.textBox_ShadowFrames.Name = "textBox_ShadowFrames";
            this.textBox_ShadowFrames.Size = new System.Drawing.Size(100, 23);
            this.textBox_ShadowFrames.TabIndex = 44;
            this.textBox_ShadowFrames.Text = "200";
            this.textBox_ShadowFrames.TextChanged += new System.EventHandler(this.txt_frames_TextChanged);
            // 
            // label_ShadowFrames
            // 
            this.label_ShadowFrames.AutoSize = true;
            this.label_ShadowFrames.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold);
            this.label_ShadowFrames.ForeColor = System.Drawing.Color.White;
            this.label_ShadowFrames.Location = new System.Drawing.Point(7, 549);
            this.label_ShadowFrames.Name = "label_ShadowFrames";
            this.label_ShadowFrames.Size = new System.Drawing.Size(118, 17);
            this.label_ShadowFrames.TabIndex = 45;
            this.label_ShadowFrames.Text = "Quality(# frames)";
            // 
            // num_step
            // 
            this.num_step.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold);
            this.num_step.Increment = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.num_step.Location = new System.Drawing.Point(72, 245);
            this.num_step.Maximum = new decimal(new int[] {
            480,
            0,
            0,
            0});
            this.num_step.Name = "num_step";
            this.num_step.Size = new System.Drawing.Size(50, 23);
            this.num_step.TabIndex = 46;
            this.num_step.Value = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.num_step.ValueChanged += new System.EventHandler(this.dateTimePicker_End_ValueChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold);
            this.label2.ForeColor = System.Drawing.Color.White;
            this.label2.Location = new System.Drawing.Point(10, 247);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(56, 17);
            this.label2.TabIndex = 47;
            this.label2.Text = "interval";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold);
            this.label4.ForeColor = System.Drawing.Color.White;
            this.label4.Location = new System.Drawing.Point(128, 247);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(58, 17);
            this.label4.TabIndex = 48;
            this.label4.Text = "minutes";
            // 
            // bigCheckBox_SaveToFile
            // 
            this.bigCheckBox_SaveToFile.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold);
            this.bigCheckBox_SaveToFile.ForeColor = System.Drawing.Color.White;
            this.bigCheckBox_SaveToFile.Location = new System.Drawing.Point(10, 420);
            this.bigCheckBox_SaveToFile.Name = "bigCheckBox_SaveToFile";
            this.bigCheckBox_SaveToFile.Size = new System.Drawing.Size(147, 24);
            this.bigCheckBox_SaveToFile.TabIndex = 49;
            this.bigCheckBox_SaveToFile.Text = "   Save To FIle";
            this.bigCheckBox_SaveToFile.UseVisualStyleBackColor = true;
            this.bigCheckBox_SaveToFile.CheckedChanged += new System.EventHandler(this.bigCheckBox_SaveToFile_CheckedChanged);
            // 
            // comboBox_EquinoxDates
            // 
            this.comboBox_EquinoxDates.BackColor = System.Drawing.Color.White;
            this.comboBox_EquinoxDates.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_EquinoxDates.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.comboBox_EquinoxDates.Font = new System.Drawing.Font("Times New Roman", 12F);
            this.comboBox_EquinoxDates.FormattingEnabled = true;
            this.comboBox_EquinoxDates.Items.AddRange(new object[] {
            "21 March",
            "21 June",
            "21 December",
            "All Three"});
            this.comboBox_EquinoxDates.Location = new System.Drawing.Point(10, 210);
            this.comboBox_EquinoxDates.Name = "comboBox_EquinoxDates";
            this.comboBox_EquinoxDates.Size = new System.Drawing.Size(146, 27);
            this.comboBox_EquinoxDates.TabIndex = 59;
            this.comboBox_EquinoxDates.SelectedIndexChanged += new System.EventHandler(this.cmb_equnoxDates_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic);
            this.label5.ForeColor = System.Drawing.Color.White;
            this.label5.Location = new System.Drawing.Point(10, 190);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(194, 17);
            this.label5.TabIndex = 60;
            this.label5.Text = "or set solstice && equionox dates ";
            // 
            // hourMinuteCtrl_StartDate
            // 
            this.hourMinuteCtrl_StartDate.HourLabelText = "Hour:";
            this.hourMinuteCtrl_StartDate.HourValue = 0;
            this.hourMinuteCtrl_StartDate.Location = new System.Drawing.Point(9, 99);
            this.hourMinuteCtrl_StartDate.Margin = new System.Windows.Forms.Padding(2);
            this.hourMinuteCtrl_StartDate.MinuteCtrlText = "Min:";
            this.hourMinuteCtrl_StartDate.MinuteValue = 0;
            this.hourMinuteCtrl_StartDate.Name = "hourMinuteCtrl_StartDate";
            this.hourMinuteCtrl_StartDate.Size = new System.Drawing.Size(196, 31);
            this.hourMinuteCtrl_StartDate.TabIndex = 61;
            // 
            // hourMinuteCtrl_EndDate
            // 
            this.hourMinuteCtrl_EndDate.HourLabelText = "Hour:";
            this.hourMinuteCtrl_EndDate.HourValue = 0;
            this.hourMinuteCtrl_EndDate.Location = new System.Drawing.Point(9, 159);
            this.hourMinuteCtrl_EndDate.Margin = new System.Windows.Forms.Padding(2);
            this.hourMinuteCtrl_EndDate.MinuteCtrlText = "Min:";
            this.hourMinuteCtrl_EndDate.MinuteValue = 0;
            this.hourMinuteCtrl_EndDate.Name = "hourMinuteCtrl_EndDate";
            this.hourMinuteCtrl_EndDate.Size = new System.Drawing.Size(196, 31);
            this.hourMinuteCtrl_EndDate.TabIndex = 62;
            // 
            // bigCheckBox_AddHeader
            // 
            this.bigCheckBox_AddHeader.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bigCheckBox_AddHeader.ForeColor = System.Drawing.Color.White;
            this.bigCheckBox_AddHeader.Location = new System.Drawing.Point(10, 350);
            this.bigCheckBox_AddHeader.Name = "bigCheckBox_AddHeader";
            this.bigCheckBox_AddHeader.Size = new System.Drawing.Size(165, 24);
            this.bigCheckBox_AddHeader.TabIndex = 63;
            this.bigCheckBox_AddHeader.Text = "   Add Header To File";
            this.bigCheckBox_AddHeader.UseVisualStyleBackColor = true;
            this.bigCheckBox_AddHeader.CheckedChanged += new System.EventHandler(this.bigCheckBox_AddHeader_CheckedChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Times New Roman", 9.75F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.ForeColor = System.Drawing.Color.Black;
            this.label6.Location = new System.Drawing.Point(11, 281);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(251, 16);
            this.label6.TabIndex = 64;
            this.label6.Text = "*Times are not adjusted for daylight savings";
            // 
            // bigCheckBox_CreatePdf
            // 
            this.bigCheckBox_CreatePdf.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bigCheckBox_CreatePdf.ForeColor = System.Drawing.Color.White;
            this.bigCheckBox_CreatePdf.Location = new System.Drawing.Point(10, 385);
            this.bigCheckBox_CreatePdf.Name = "bigCheckBox_CreatePdf";
            this.bigCheckBox_CreatePdf.Size = new System.Drawing.Size(165, 24);
            this.bigCheckBox_CreatePdf.TabIndex = 65;
            this.bigCheckBox_CreatePdf.Text = "   Create PDF";
            this.toolTip1.SetToolTip(this.bigCheckBox_CreatePdf, "Width to Height ratio between 1.5 and 1.0 is recommended.\r\nDatetime and group will" +
        " be shown on top of the image when Add Header to File is unticked.");
            this.bigCheckBox_CreatePdf.UseVisualStyleBackColor = true;
            this.bigCheckBox_CreatePdf.CheckedChanged += new System.EventHandler(this.bigCheckBox_CreatePdf_CheckedChanged);
            // 
            // GPUShadowCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.bigCheckBox_CreatePdf);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.bigCheckBox_AddHeader);
            this.Controls.Add(this.hourMinuteCtrl_EndDate);
            this.Controls.Add(this.hourMinuteCtrl_StartDate);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.comboBox_EquinoxDates);
            this.Controls.Add(this.bigCheckBox_SaveToFile);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.num_step);
            this.Controls.Add(this.label_ShadowFrames);
            this.Controls.Add(this.textBox_ShadowFrames);
            this.Controls.Add(this.dateTimePicker_End);
            this.Controls.Add(this.dateTimePicker_start);
            this.Controls.Add(this.label_ShadowBrightness);
            this.Controls.Add(this.label_ShadowBrightnessValue);
            this.Controls.Add(this.colorSlider1);
            this.Controls.Add(this.bigCheckBox_NewShadowOnly);
            this.Name = "GPUShadowCtrl";
            this.Size = new System.Drawing.Size(267, 636);
            this.Controls.SetChildIndex(this.bigCheckBox_NewShadowOnly, 0);
            this.Controls.SetChildIndex(this.colorSlider1, 0);
            this.Controls.SetChildIndex(this.label_ShadowBrightnessValue, 0);
            this.Controls.SetChildIndex(this.label_ShadowBrightness, 0);
            this.Controls.SetChildIndex(this.dateTimePicker_start, 0);
            this.Controls.SetChildIndex(this.dateTimePicker_End, 0);
            this.Controls.SetChildIndex(this.textBox_ShadowFrames, 0);
            this.Controls.SetChildIndex(this.label_ShadowFrames, 0);
            this.Controls.SetChildIndex(this.num_step, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.label4, 0);
            this.Controls.SetChildIndex(this.bigCheckBox_SaveToFile, 0);
            this.Controls.SetChildIndex(this.comboBox_EquinoxDates, 0);
            this.Controls.SetChildIndex(this.label5, 0);
            this.Controls.SetChildIndex(this.label_info2, 0);
            this.Controls.SetChildIndex(this.btn_Start, 0);
            this.Controls.SetChildIndex(this.hourMinuteCtrl_StartDate, 0);
            this.Controls.SetChildIndex(this.hourMinuteCtrl_EndDate, 0);
            this.Controls.SetChildIndex(this.bigCheckBox_AddHeader, 0);
            this.Controls.SetChildIndex(this.label6, 0);
            this.Controls.SetChildIndex(this.bigCheckBox_CreatePdf, 0);
            ((System.ComponentModel.ISupportInitialize)(this.num_step)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private BigCheckBox bigCheckBox_NewShadowOnly;
        private System.Windows.Forms.Label label_ShadowBrightness;
        private System.Windows.Forms.Label label_ShadowBrightnessValue;
        private ColorSlider.ColorSlider colorSlider1;
        private System.Windows.Forms.DateTimePicker dateTimePicker_start;
        private System.Windows.Forms.DateTimePicker dateTimePicker_End;
        private System.Windows.Forms.TextBox textBox_ShadowFrames;
        private System.Windows.Forms.Label label_ShadowFrames;
        private System.Windows.Forms.NumericUpDown num_step;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label4;
        private BigCheckBox bigCheckBox_SaveToFile;
        private System.Windows.Forms.ComboBox comboBox_EquinoxDates;
        private System.Windows.Forms.Label label5;
        private HourMinuteCtrl hourMinuteCtrl_StartDate;
        private HourMinuteCtrl hourMinuteCtrl_EndDate;
        private BigCheckBox bigCheckBox_AddHeader;
        private System.Windows.Forms.Label label6;
        private BigCheckBox bigCheckBox_CreatePdf;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
