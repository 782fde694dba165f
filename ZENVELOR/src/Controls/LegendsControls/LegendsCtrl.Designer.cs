namespace ZENVELOR.Controls.LegendsControls
{
    partial class LegendsCtrl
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
            this.label_Transparency = new System.Windows.Forms.Label();
            this.numericUpDownTransparency = new System.Windows.Forms.NumericUpDown();
            this.panel_legendColors = new System.Windows.Forms.Panel();
            this.checkBox_ApplyRatioVals = new System.Windows.Forms.CheckBox();
            this.radioButton_Band = new System.Windows.Forms.RadioButton();
            this.radioButton_Gradient = new System.Windows.Forms.RadioButton();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.radioButton_PassFail = new System.Windows.Forms.RadioButton();
            this.btn_Apply = new System.Windows.Forms.Button();
            this.checkBox_ApplyTransparency = new System.Windows.Forms.CheckBox();
            this.button_LegendTextColour = new System.Windows.Forms.Button();
            this.label_LegendKeyTextColor = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.button_Help = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTransparency)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // label_Transparency
            // 
            this.label_Transparency.AutoSize = true;
            this.label_Transparency.Location = new System.Drawing.Point(214, 11);
            this.label_Transparency.Name = "label_Transparency";
            this.label_Transparency.Size = new System.Drawing.Size(72, 13);
            this.label_Transparency.TabIndex = 37;
            this.label_Transparency.Text = "Transparency";
            // 
            // numericUpDownTransparency
            // 
            this.numericUpDownTransparency.Location = new System.Drawing.Point(304, 9);
            this.numericUpDownTransparency.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownTransparency.Name = "numericUpDownTransparency";
            this.numericUpDownTransparency.Size = new System.Drawing.Size(46, 20);
            this.numericUpDownTransparency.TabIndex = 36;
            // 
            // panel_legendColors
            // 
            this.panel_legendColors.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel_legendColors.Location = new System.Drawing.Point(2, 104);
            this.panel_legendColors.Margin = new System.Windows.Forms.Padding(2);
            this.panel_legendColors.Name = "panel_legendColors";
            this.panel_legendColors.Size = new System.Drawing.Size(504, 449);
            this.panel_legendColors.TabIndex = 35;
            // 
            // checkBox_ApplyRatioVals
            // 
            this.checkBox_ApplyRatioVals.AutoSize = true;
            this.checkBox_ApplyRatioVals.Location = new System.Drawing.Point(14, 32);
            this.checkBox_ApplyRatioVals.Name = "checkBox_ApplyRatioVals";
            this.checkBox_ApplyRatioVals.Size = new System.Drawing.Size(155, 17);
            this.checkBox_ApplyRatioVals.TabIndex = 32;
            this.checkBox_ApplyRatioVals.Text = "Display % of area for results";
            this.checkBox_ApplyRatioVals.UseVisualStyleBackColor = true;
            // 
            // radioButton_Band
            // 
            this.radioButton_Band.AutoSize = true;
            this.radioButton_Band.Location = new System.Drawing.Point(15, 6);
            this.radioButton_Band.Name = "radioButton_Band";
            this.radioButton_Band.Size = new System.Drawing.Size(50, 17);
            this.radioButton_Band.TabIndex = 34;
            this.radioButton_Band.TabStop = true;
            this.radioButton_Band.Text = "Band";
            this.radioButton_Band.UseVisualStyleBackColor = true;
            this.radioButton_Band.CheckedChanged += new System.EventHandler(this.radioButtonLegendMode_CheckedChanged);
            // 
            // radioButton_Gradient
            // 
            this.radioButton_Gradient.AutoSize = true;
            this.radioButton_Gradient.Location = new System.Drawing.Point(80, 6);
            this.radioButton_Gradient.Name = "radioButton_Gradient";
            this.radioButton_Gradient.Size = new System.Drawing.Size(65, 17);
            this.radioButton_Gradient.TabIndex = 33;
            this.radioButton_Gradient.TabStop = true;
            this.radioButton_Gradient.Text = "Gradient";
            this.radioButton_Gradient.UseVisualStyleBackColor = true;
            this.radioButton_Gradient.CheckedChanged += new System.EventHandler(this.radioButtonLegendMode_CheckedChanged);
            // 
            // radioButton_PassFail
            // 
            this.radioButton_PassFail.AutoSize = true;
            this.radioButton_PassFail.Location = new System.Drawing.Point(160, 6);
            this.radioButton_PassFail.Name = "radioButton_PassFail";
            this.radioButton_PassFail.Size = new System.Drawing.Size(67, 17);
            this.radioButton_PassFail.TabIndex = 35;
            this.radioButton_PassFail.TabStop = true;
            this.radioButton_PassFail.Text = "Pass Fail";
            this.toolTip1.SetToolTip(this.radioButton_PassFail, "Only Applicable to TALDETEC (VSC and APSH calculations)\r\nBand mode will be used for all other calculations when Pass Fail mode is active\r\n");
            this.radioButton_PassFail.UseVisualStyleBackColor = true;
            this.radioButton_PassFail.CheckedChanged += new System.EventHandler(this.radioButtonLegendMode_CheckedChanged);
            // 
            // btn_Apply
            // 
            this.btn_Apply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_Apply.Location = new System.Drawing.Point(430, 561);
            this.btn_Apply.Name = "btn_Apply";
            this.btn_Apply.Size = new System.Drawing.Size(75, 23);
            this.btn_Apply.TabIndex = 38;
            this.btn_Apply.Text = "Apply";
            this.btn_Apply.UseVisualStyleBackColor = true;
            this.btn_Apply.Click += new System.EventHandler(this.btn_Apply_Click);
            // 
            // checkBox_ApplyTransparency
            // 
            this.checkBox_ApplyTransparency.AutoSize = true;
            this.checkBox_ApplyTransparency.Location = new System.Drawing.Point(214, 32);
            this.checkBox_ApplyTransparency.Name = "checkBox_ApplyTransparency";
            this.checkBox_ApplyTransparency.Size = new System.Drawing.Size(152, 17);
            this.checkBox_ApplyTransparency.TabIndex = 39;
            this.checkBox_ApplyTransparency.Text = "Apply Image Transparency";
            this.checkBox_ApplyTransparency.UseVisualStyleBackColor = true;
            // 
            // button_LegendTextColour
            // 
            this.button_LegendTextColour.Location = new System.Drawing.Point(141, 6);
            this.button_LegendTextColour.Name = "button_LegendTextColour";
            this.button_LegendTextColour.Size = new System.Drawing.Size(64, 23);
            this.button_LegendTextColour.TabIndex = 40;
            this.button_LegendTextColour.UseVisualStyleBackColor = true;
            this.button_LegendTextColour.Click += new System.EventHandler(this.SetColourButton_Click);
            // 
            // label_LegendKeyTextColor
            // 
            this.label_LegendKeyTextColor.AutoSize = true;
            this.label_LegendKeyTextColor.Location = new System.Drawing.Point(14, 11);
            this.label_LegendKeyTextColor.Name = "label_LegendKeyTextColor";
            this.label_LegendKeyTextColor.Size = new System.Drawing.Size(115, 13);
            this.label_LegendKeyTextColor.TabIndex = 41;
            this.label_LegendKeyTextColor.Text = "Legend Key Text Color";
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.Controls.Add(this.button_Help);
            this.panel1.Controls.Add(this.radioButton_PassFail);
            this.panel1.Controls.Add(this.radioButton_Gradient);
            this.panel1.Controls.Add(this.radioButton_Band);
            this.panel1.Location = new System.Drawing.Point(3, 4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(501, 37);
            this.panel1.TabIndex = 42;
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.label_LegendKeyTextColor);
            this.panel2.Controls.Add(this.button_LegendTextColour);
            this.panel2.Controls.Add(this.checkBox_ApplyTransparency);
            this.panel2.Controls.Add(this.checkBox_ApplyRatioVals);
            this.panel2.Controls.Add(this.numericUpDownTransparency);
            this.panel2.Controls.Add(this.label_Transparency);
            this.panel2.Location = new System.Drawing.Point(3, 43);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(501, 56);
            this.panel2.TabIndex = 43;
            // 
            // button_Help
            // 
            this.button_Help.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Help.BackgroundImage = global::ZENVELOR.Properties.Resources.help;
            this.button_Help.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.button_Help.Location = new System.Drawing.Point(466, 3);
            this.button_Help.Name = "button_Help";
            this.button_Help.Size = new System.Drawing.Size(32, 32);
            this.button_Help.TabIndex = 73;
            this.button_Help.UseVisualStyleBackColor = true;
            this.button_Help.Click += new System.EventHandler(this.button_Help_Click);
            // 
            // LegendsCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btn_Apply);
            this.Controls.Add(this.panel_legendColors);
            this.Name = "LegendsCtrl";
            this.Size = new System.Drawing.Size(508, 587);
            this.Load += new System.EventHandler(this.LegendsCtrl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTransparency)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);

        }

        protected System.Windows.Forms.Label label_Transparency;
        protected System.Windows.Forms.NumericUpDown numericUpDownTransparency;
        private System.Windows.Forms.Panel panel_legendColors;
        private System.Windows.Forms.CheckBox checkBox_ApplyRatioVals;
        private System.Windows.Forms.RadioButton radioButton_Band;
        private System.Windows.Forms.RadioButton radioButton_Gradient;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button btn_Apply;
        protected System.Windows.Forms.CheckBox checkBox_ApplyTransparency;
        private System.Windows.Forms.Button button_LegendTextColour;
        private System.Windows.Forms.Label label_LegendKeyTextColor;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.RadioButton radioButton_PassFail;
        private System.Windows.Forms.Button button_Help;
    }
}
