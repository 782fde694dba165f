namespace ZENVELOR.Controls.LegendsControls
{
    partial class GradientCtrl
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
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.button_max = new System.Windows.Forms.Button();
            this.button_mid = new System.Windows.Forms.Button();
            this.button_min = new System.Windows.Forms.Button();
            this.button_maxColor = new System.Windows.Forms.Button();
            this.button_minColor = new System.Windows.Forms.Button();
            this.button_CustomColor1 = new System.Windows.Forms.Button();
            this.button_CustomColor2 = new System.Windows.Forms.Button();
            this.button_CustomColor3 = new System.Windows.Forms.Button();
            this.button_CustomColor4 = new System.Windows.Forms.Button();
            this.button_CustomColor5 = new System.Windows.Forms.Button();
            this.button_CustomColor6 = new System.Windows.Forms.Button();
            this.button_CustomColor7 = new System.Windows.Forms.Button();
            this.button_CustomColor8 = new System.Windows.Forms.Button();
            this.button_CustomColor9 = new System.Windows.Forms.Button();
            this.button_CustomColor10 = new System.Windows.Forms.Button();
            this.button_CustomColor11 = new System.Windows.Forms.Button();
            this.button_SELLARIOColor1 = new System.Windows.Forms.Button();
            this.button_SELLARIOColor2 = new System.Windows.Forms.Button();
            this.button_SELLARIOColor3 = new System.Windows.Forms.Button();
            this.button_SELLARIOColor4 = new System.Windows.Forms.Button();
            this.button_SELLARIOColor5 = new System.Windows.Forms.Button();
            this.button_SELLARIOColor6 = new System.Windows.Forms.Button();
            this.button_SELLARIOColor7 = new System.Windows.Forms.Button();
            this.button_SELLARIOColor8 = new System.Windows.Forms.Button();
            this.button_SELLARIOColor9 = new System.Windows.Forms.Button();
            this.button_SELLARIOColor10 = new System.Windows.Forms.Button();
            this.button_SELLARIOColor11 = new System.Windows.Forms.Button();
            this.button_RainbowColor1 = new System.Windows.Forms.Button();
            this.button_RainbowColor2 = new System.Windows.Forms.Button();
            this.button_RainbowColor3 = new System.Windows.Forms.Button();
            this.button_RainbowColor4 = new System.Windows.Forms.Button();
            this.button_RainbowColor5 = new System.Windows.Forms.Button();
            this.button_RainbowColor6 = new System.Windows.Forms.Button();
            this.button_RainbowColor7 = new System.Windows.Forms.Button();
            this.radioButton_CustomColors = new System.Windows.Forms.RadioButton();
            this.radioButton_RainbowColors = new System.Windows.Forms.RadioButton();
            this.radioButton_SELLARIOColors = new System.Windows.Forms.RadioButton();
            this.radioButton_ThreeColors = new System.Windows.Forms.RadioButton();
            this.radioButton_TwoColors = new System.Windows.Forms.RadioButton();
            this.ColorBanding = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox_SellarioColors = new System.Windows.Forms.GroupBox();
            this.label_SELLARIOColorInt = new System.Windows.Forms.Label();
            this.textBox_SELLARIOInt = new System.Windows.Forms.TextBox();
            this.groupBox_CustomColors = new System.Windows.Forms.GroupBox();
            this.label_CustomColorInt = new System.Windows.Forms.Label();
            this.textBox_CustomInt = new System.Windows.Forms.TextBox();
            this.groupBox_RainbowColors = new System.Windows.Forms.GroupBox();
            this.label_RainbowColorInt = new System.Windows.Forms.Label();
            this.textBox_RainbowInt = new System.Windows.Forms.TextBox();
            this.groupBox_ThreeColors = new System.Windows.Forms.GroupBox();
            this.label_ThreeColorInt = new System.Windows.Forms.Label();
            this.textBox_ThreeColorInt = new System.Windows.Forms.TextBox();
            this.groupBox_TwoColors = new System.Windows.Forms.GroupBox();
            this.textBox_TwoColorInt = new System.Windows.Forms.TextBox();
            this.label_TwoColorInt = new System.Windows.Forms.Label();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.panel_MinMax = new System.Windows.Forms.Panel();
            this.ColorBanding.SuspendLayout();
            this.groupBox_SellarioColors.SuspendLayout();
            this.groupBox_CustomColors.SuspendLayout();
            this.groupBox_RainbowColors.SuspendLayout();
            this.groupBox_ThreeColors.SuspendLayout();
            this.groupBox_TwoColors.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_max
            // 
            this.button_max.BackColor = System.Drawing.Color.Transparent;
            this.button_max.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.button_max.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_max.Location = new System.Drawing.Point(248, 12);
            this.button_max.Name = "button_max";
            this.button_max.Size = new System.Drawing.Size(66, 23);
            this.button_max.TabIndex = 20;
            this.toolTip1.SetToolTip(this.button_max, "Three Color Max");
            this.button_max.UseVisualStyleBackColor = false;
            this.button_max.Click += new System.EventHandler(this.SetButtonColor_Click);
            // 
            // button_mid
            // 
            this.button_mid.BackColor = System.Drawing.Color.Transparent;
            this.button_mid.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.button_mid.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_mid.Location = new System.Drawing.Point(171, 12);
            this.button_mid.Name = "button_mid";
            this.button_mid.Size = new System.Drawing.Size(66, 23);
            this.button_mid.TabIndex = 19;
            this.toolTip1.SetToolTip(this.button_mid, "Three Color Mid");
            this.button_mid.UseVisualStyleBackColor = false;
            this.button_mid.Click += new System.EventHandler(this.SetButtonColor_Click);
            // 
            // button_min
            // 
            this.button_min.BackColor = System.Drawing.Color.Transparent;
            this.button_min.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.button_min.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_min.Location = new System.Drawing.Point(95, 12);
            this.button_min.Name = "button_min";
            this.button_min.Size = new System.Drawing.Size(66, 23);
            this.button_min.TabIndex = 18;
            this.toolTip1.SetToolTip(this.button_min, "Three Color Min");
            this.button_min.UseVisualStyleBackColor = false;
            this.button_min.Click += new System.EventHandler(this.SetButtonColor_Click);
            // 
            // button_maxColor
            // 
            this.button_maxColor.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.button_maxColor.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_maxColor.Location = new System.Drawing.Point(168, 12);
            this.button_maxColor.Name = "button_maxColor";
            this.button_maxColor.Size = new System.Drawing.Size(66, 23);
            this.button_maxColor.TabIndex = 4;
            this.toolTip1.SetToolTip(this.button_maxColor, "Two Color Max");
            this.button_maxColor.UseVisualStyleBackColor = true;
            this.button_maxColor.Click += new System.EventHandler(this.SetButtonColor_Click);
            // 
            // button_minColor
            // 
            this.button_minColor.BackColor = System.Drawing.Color.Transparent;
            this.button_minColor.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.button_minColor.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_minColor.Location = new System.Drawing.Point(95, 12);
            this.button_minColor.Name = "button_minColor";
            this.button_minColor.Size = new System.Drawing.Size(65, 23);
            this.button_minColor.TabIndex = 3;
            this.toolTip1.SetToolTip(this.button_minColor, "Two Color Min");
            this.button_minColor.UseVisualStyleBackColor = false;
            this.button_minColor.Click += new System.EventHandler(this.SetButtonColor_Click);
            // 
            // button_CustomColor1
            // 
            this.button_CustomColor1.BackColor = System.Drawing.Color.Transparent;
            this.button_CustomColor1.Location = new System.Drawing.Point(95, 12);
            this.button_CustomColor1.Name = "button_CustomColor1";
            this.button_CustomColor1.Size = new System.Drawing.Size(18, 23);
            this.button_CustomColor1.TabIndex = 17;
            this.toolTip1.SetToolTip(this.button_CustomColor1, "Custom Color Range");
            this.button_CustomColor1.UseVisualStyleBackColor = false;
            this.button_CustomColor1.Click += new System.EventHandler(this.SetButtonColor_Click);
            // 
            // button_CustomColor2
            // 
            this.button_CustomColor2.BackColor = System.Drawing.Color.Transparent;
            this.button_CustomColor2.Location = new System.Drawing.Point(116, 12);
            this.button_CustomColor2.Name = "button_CustomColor2";
            this.button_CustomColor2.Size = new System.Drawing.Size(18, 23);
            this.button_CustomColor2.TabIndex = 16;
            this.toolTip1.SetToolTip(this.button_CustomColor2, "Custom Color Range");
            this.button_CustomColor2.UseVisualStyleBackColor = false;
            this.button_CustomColor2.Click += new System.EventHandler(this.SetButtonColor_Click);
            // 
            // button_CustomColor3
            // 
            this.button_CustomColor3.BackColor = System.Drawing.Color.Transparent;
            this.button_CustomColor3.Location = new System.Drawing.Point(136, 12);
            this.button_CustomColor3.Name = "button_CustomColor3";
            this.button_CustomColor3.Size = new System.Drawing.Size(18, 23);
            this.button_CustomColor3.TabIndex = 15;
            this.toolTip1.SetToolTip(this.button_CustomColor3, "Custom Color Range");
            this.button_CustomColor3.UseVisualStyleBackColor = false;
            this.button_CustomColor3.Click += new System.EventHandler(this.SetButtonColor_Click);
            // 
            // button_CustomColor4
            // 
            this.button_CustomColor4.BackColor = System.Drawing.Color.Transparent;
            this.button_CustomColor4.Location = new System.Drawing.Point(156, 12);
            this.button_CustomColor4.Name = "button_CustomColor4";
            this.button_CustomColor4.Size = new System.Drawing.Size(18, 23);
            this.button_CustomColor4.TabIndex = 14;
            this.toolTip1.SetToolTip(this.button_CustomColor4, "Custom Color Range");
            this.button_CustomColor4.UseVisualStyleBackColor = false;
            this.button_CustomColor4.Click += new System.EventHandler(this.SetButtonColor_Click);
            // 
            // button_CustomColor5
            // 
            this.button_CustomColor5.BackColor = System.Drawing.Color.Transparent;
            this.button_CustomColor5.Location = new System.Drawing.Point(176, 12);
            this.button_CustomColor5.Name = "button_CustomColor5";
            this.button_CustomColor5.Size = new System.Drawing.Size(18, 23);
            this.button_CustomColor5.TabIndex = 13;
            this.toolTip1.SetToolTip(this.button_CustomColor5, "Custom Color Range");
            this.button_CustomColor5.UseVisualStyleBackColor = false;
            this.button_CustomColor5.Click += new System.EventHandler(this.SetButtonColor_Click);
            // 
            // button_CustomColor6
            // 
            this.button_CustomColor6.BackColor = System.Drawing.Color.Transparent;
            this.button_CustomColor6.Location = new System.Drawing.Point(196, 12);
            this.button_CustomColor6.Name = "button_CustomColor6";
            this.button_CustomColor6.Size = new System.Drawing.Size(18, 23);
            this.button_CustomColor6.TabIndex = 12;
            this.toolTip1.SetToolTip(this.button_CustomColor6, "Custom Color Range");
            this.button_CustomColor6.UseVisualStyleBackColor = false;
            this.button_CustomColor6.Click += new System.EventHandler(this.SetButtonColor_Click);
            // 
            // button_CustomColor7
            // 
            this.button_CustomColor7.BackColor = System.Drawing.Color.Transparent;
            this.button_CustomColor7.Location = new System.Drawing.Point(216, 12);
            this.button_CustomColor7.Name = "button_CustomColor7";
            this.button_CustomColor7.Size = new System.Drawing.Size(18, 23);
            this.button_CustomColor7.TabIndex = 11;
            this.toolTip1.SetToolTip(this.button_CustomColor7, "Custom Color Range");
            this.button_CustomColor7.UseVisualStyleBackColor = false;
            this.button_CustomColor7.Click += new System.EventHandler(this.SetButtonColor_Click);
            // 
            // button_CustomColor8
            // 
            this.button_CustomColor8.BackColor = System.Drawing.Color.Transparent;
            this.button_CustomColor8.Location = new System.Drawing.Point(236, 12);
            this.button_CustomColor8.Name = "button_CustomColor8";
            this.button_CustomColor8.Size = new System.Drawing.Size(18, 23);
            this.button_CustomColor8.TabIndex = 10;
            this.toolTip1.SetToolTip(this.button_CustomColor8, "Custom Color Range");
            this.button_CustomColor8.UseVisualStyleBackColor = false;
            this.button_CustomColor8.Click += new System.EventHandler(this.SetButtonColor_Click);
            // 
            // button_CustomColor9
            // 
            this.button_CustomColor9.BackColor = System.Drawing.Color.Transparent;
            this.button_CustomColor9.Location = new System.Drawing.Point(256, 12);
            this.button_CustomColor9.Name = "button_CustomColor9";
            this.button_CustomColor9.Size = new System.Drawing.Size(18, 23);
            this.button_CustomColor9.TabIndex = 9;
            this.toolTip1.SetToolTip(this.button_CustomColor9, "Custom Color Range");
            this.button_CustomColor9.UseVisualStyleBackColor = false;
            this.button_CustomColor9.Click += new System.EventHandler(this.SetButtonColor_Click);
            // 
            // button_CustomColor10
            // 
            this.button_CustomColor10.BackColor = System.Drawing.Color.Transparent;
            this.button_CustomColor10.Location = new System.Drawing.Point(276, 12);
            this.button_CustomColor10.Name = "button_CustomColor10";
            this.button_CustomColor10.Size = new System.Drawing.Size(18, 23);
            this.button_CustomColor10.TabIndex = 8;
            this.toolTip1.SetToolTip(this.button_CustomColor10, "Custom Color Range");
            this.button_CustomColor10.UseVisualStyleBackColor = false;
            this.button_CustomColor10.Click += new System.EventHandler(this.SetButtonColor_Click);
            // 
            // button_CustomColor11
            // 
            this.button_CustomColor11.BackColor = System.Drawing.Color.Transparent;
            this.button_CustomColor11.Location = new System.Drawing.Point(296, 12);
            this.button_CustomColor11.Name = "button_CustomColor11";
            this.button_CustomColor11.Size = new System.Drawing.Size(18, 23);
            this.button_CustomColor11.TabIndex = 7;
            this.toolTip1.SetToolTip(this.button_CustomColor11, "Custom Color Range");
            this.button_CustomColor11.UseVisualStyleBackColor = false;
            this.button_CustomColor11.Click += new System.EventHandler(this.SetButtonColor_Click);
            // 
            // button_SELLARIOColor1
            // 
            this.button_SELLARIOColor1.BackColor = System.Drawing.Color.Transparent;
            this.button_SELLARIOColor1.Location = new System.Drawing.Point(95, 12);
            this.button_SELLARIOColor1.Name = "button_SELLARIOColor1";
            this.button_SELLARIOColor1.Size = new System.Drawing.Size(18, 23);
            this.button_SELLARIOColor1.TabIndex = 33;
            this.toolTip1.SetToolTip(this.button_SELLARIOColor1, "SELLARIO Color Range (Not Customizable)");
            this.button_SELLARIOColor1.UseVisualStyleBackColor = false;
            // 
            // button_SELLARIOColor2
            // 
            this.button_SELLARIOColor2.BackColor = System.Drawing.Color.Transparent;
            this.button_SELLARIOColor2.Location = new System.Drawing.Point(115, 13);
            this.button_SELLARIOColor2.Name = "button_SELLARIOColor2";
            this.button_SELLARIOColor2.Size = new System.Drawing.Size(18, 23);
            this.button_SELLARIOColor2.TabIndex = 32;
            this.toolTip1.SetToolTip(this.button_SELLARIOColor2, "SELLARIO Color Range (Not Customizable)");
            this.button_SELLARIOColor2.UseVisualStyleBackColor = false;
            // 
            // button_SELLARIOColor3
            // 
            this.button_SELLARIOColor3.BackColor = System.Drawing.Color.Transparent;
            this.button_SELLARIOColor3.Location = new System.Drawing.Point(134, 12);
            this.button_SELLARIOColor3.Name = "button_SELLARIOColor3";
            this.button_SELLARIOColor3.Size = new System.Drawing.Size(18, 23);
            this.button_SELLARIOColor3.TabIndex = 31;
            this.toolTip1.SetToolTip(this.button_SELLARIOColor3, "SELLARIO Color Range (Not Customizable)");
            this.button_SELLARIOColor3.UseVisualStyleBackColor = false;
            // 
            // button_SELLARIOColor4
            // 
            this.button_SELLARIOColor4.BackColor = System.Drawing.Color.Transparent;
            this.button_SELLARIOColor4.Location = new System.Drawing.Point(154, 12);
            this.button_SELLARIOColor4.Name = "button_SELLARIOColor4";
            this.button_SELLARIOColor4.Size = new System.Drawing.Size(18, 23);
            this.button_SELLARIOColor4.TabIndex = 30;
            this.toolTip1.SetToolTip(this.button_SELLARIOColor4, "SELLARIO Color Range (Not Customizable)");
            this.button_SELLARIOColor4.UseVisualStyleBackColor = false;
            // 
            // button_SELLARIOColor5
            // 
            this.button_SELLARIOColor5.BackColor = System.Drawing.Color.Transparent;
            this.button_SELLARIOColor5.Location = new System.Drawing.Point(174, 12);
            this.button_SELLARIOColor5.Name = "button_SELLARIOColor5";
            this.button_SELLARIOColor5.Size = new System.Drawing.Size(18, 23);
            this.button_SELLARIOColor5.TabIndex = 29;
            this.toolTip1.SetToolTip(this.button_SELLARIOColor5, "SELLARIO Color Range (Not Customizable)");
            this.button_SELLARIOColor5.UseVisualStyleBackColor = false;
            // 
            // button_SELLARIOColor6
            // 
            this.button_SELLARIOColor6.BackColor = System.Drawing.Color.Transparent;
            this.button_SELLARIOColor6.Location = new System.Drawing.Point(194, 12);
            this.button_SELLARIOColor6.Name = "button_SELLARIOColor6";
            this.button_SELLARIOColor6.Size = new System.Drawing.Size(18, 23);
            this.button_SELLARIOColor6.TabIndex = 28;
            this.toolTip1.SetToolTip(this.button_SELLARIOColor6, "SELLARIO Color Range (Not Customizable)");
            this.button_SELLARIOColor6.UseVisualStyleBackColor = false;
            // 
            // button_SELLARIOColor7
            // 
            this.button_SELLARIOColor7.BackColor = System.Drawing.Color.Transparent;
            this.button_SELLARIOColor7.Location = new System.Drawing.Point(214, 12);
            this.button_SELLARIOColor7.Name = "button_SELLARIOColor7";
            this.button_SELLARIOColor7.Size = new System.Drawing.Size(18, 23);
            this.button_SELLARIOColor7.TabIndex = 27;
            this.toolTip1.SetToolTip(this.button_SELLARIOColor7, "SELLARIO Color Range (Not Customizable)");
            this.button_SELLARIOColor7.UseVisualStyleBackColor = false;
            // 
            // button_SELLARIOColor8
            // 
            this.button_SELLARIOColor8.BackColor = System.Drawing.Color.Transparent;
            this.button_SELLARIOColor8.Location = new System.Drawing.Point(234, 12);
            this.button_SELLARIOColor8.Name = "button_SELLARIOColor8";
            this.button_SELLARIOColor8.Size = new System.Drawing.Size(18, 23);
            this.button_SELLARIOColor8.TabIndex = 26;
            this.toolTip1.SetToolTip(this.button_SELLARIOColor8, "SELLARIO Color Range (Not Customizable)");
            this.button_SELLARIOColor8.UseVisualStyleBackColor = false;
            // 
            // button_SELLARIOColor9
            // 
            this.button_SELLARIOColor9.BackColor = System.Drawing.Color.Transparent;
            this.button_SELLARIOColor9.Location = new System.Drawing.Point(254, 12);
            this.button_SELLARIOColor9.Name = "button_SELLARIOColor9";
            this.button_SELLARIOColor9.Size = new System.Drawing.Size(18, 23);
            this.button_SELLARIOColor9.TabIndex = 25;
            this.toolTip1.SetToolTip(this.button_SELLARIOColor9, "SELLARIO Color Range (Not Customizable)");
            this.button_SELLARIOColor9.UseVisualStyleBackColor = false;
            // 
            // button_SELLARIOColor10
            // 
            this.button_SELLARIOColor10.BackColor = System.Drawing.Color.Transparent;
            this.button_SELLARIOColor10.Location = new System.Drawing.Point(274, 12);
            this.button_SELLARIOColor10.Name = "button_SELLARIOColor10";
            this.button_SELLARIOColor10.Size = new System.Drawing.Size(18, 23);
            this.button_SELLARIOColor10.TabIndex = 24;
            this.toolTip1.SetToolTip(this.button_SELLARIOColor10, "SELLARIO Color Range (Not Customizable)");
            this.button_SELLARIOColor10.UseVisualStyleBackColor = false;
            // 
            // button_SELLARIOColor11
            // 
            this.button_SELLARIOColor11.BackColor = System.Drawing.Color.Transparent;
            this.button_SELLARIOColor11.Location = new System.Drawing.Point(294, 12);
            this.button_SELLARIOColor11.Name = "button_SELLARIOColor11";
            this.button_SELLARIOColor11.Size = new System.Drawing.Size(18, 23);
            this.button_SELLARIOColor11.TabIndex = 23;
            this.toolTip1.SetToolTip(this.button_SELLARIOColor11, "SELLARIO Color Range (Not Customizable)");
            this.button_SELLARIOColor11.UseVisualStyleBackColor = false;
            // 
            // button_RainbowColor1
            // 
            this.button_RainbowColor1.BackColor = System.Drawing.Color.Transparent;
            this.button_RainbowColor1.Location = new System.Drawing.Point(95, 12);
            this.button_RainbowColor1.Name = "button_RainbowColor1";
            this.button_RainbowColor1.Size = new System.Drawing.Size(25, 23);
            this.button_RainbowColor1.TabIndex = 40;
            this.toolTip1.SetToolTip(this.button_RainbowColor1, "Rainbow Color Range (Not Customizable)");
            this.button_RainbowColor1.UseVisualStyleBackColor = false;
            // 
            // button_RainbowColor2
            // 
            this.button_RainbowColor2.BackColor = System.Drawing.Color.Transparent;
            this.button_RainbowColor2.Location = new System.Drawing.Point(128, 12);
            this.button_RainbowColor2.Name = "button_RainbowColor2";
            this.button_RainbowColor2.Size = new System.Drawing.Size(25, 23);
            this.button_RainbowColor2.TabIndex = 39;
            this.toolTip1.SetToolTip(this.button_RainbowColor2, "Rainbow Color Range (Not Customizable)");
            this.button_RainbowColor2.UseVisualStyleBackColor = false;
            // 
            // button_RainbowColor3
            // 
            this.button_RainbowColor3.BackColor = System.Drawing.Color.Transparent;
            this.button_RainbowColor3.Location = new System.Drawing.Point(160, 12);
            this.button_RainbowColor3.Name = "button_RainbowColor3";
            this.button_RainbowColor3.Size = new System.Drawing.Size(25, 23);
            this.button_RainbowColor3.TabIndex = 38;
            this.toolTip1.SetToolTip(this.button_RainbowColor3, "Rainbow Color Range (Not Customizable)");
            this.button_RainbowColor3.UseVisualStyleBackColor = false;
            // 
            // button_RainbowColor4
            // 
            this.button_RainbowColor4.BackColor = System.Drawing.Color.Transparent;
            this.button_RainbowColor4.Location = new System.Drawing.Point(192, 12);
            this.button_RainbowColor4.Name = "button_RainbowColor4";
            this.button_RainbowColor4.Size = new System.Drawing.Size(25, 23);
            this.button_RainbowColor4.TabIndex = 37;
            this.toolTip1.SetToolTip(this.button_RainbowColor4, "Rainbow Color Range (Not Customizable)");
            this.button_RainbowColor4.UseVisualStyleBackColor = false;
            // 
            // button_RainbowColor5
            // 
            this.button_RainbowColor5.BackColor = System.Drawing.Color.Transparent;
            this.button_RainbowColor5.Location = new System.Drawing.Point(224, 12);
            this.button_RainbowColor5.Name = "button_RainbowColor5";
            this.button_RainbowColor5.Size = new System.Drawing.Size(25, 23);
            this.button_RainbowColor5.TabIndex = 36;
            this.toolTip1.SetToolTip(this.button_RainbowColor5, "Rainbow Color Range (Not Customizable)");
            this.button_RainbowColor5.UseVisualStyleBackColor = false;
            // 
            // button_RainbowColor6
            // 
            this.button_RainbowColor6.BackColor = System.Drawing.Color.Transparent;
            this.button_RainbowColor6.Location = new System.Drawing.Point(256, 12);
            this.button_RainbowColor6.Name = "button_RainbowColor6";
            this.button_RainbowColor6.Size = new System.Drawing.Size(25, 23);
            this.button_RainbowColor6.TabIndex = 35;
            this.toolTip1.SetToolTip(this.button_RainbowColor6, "Rainbow Color Range (Not Customizable)");
            this.button_RainbowColor6.UseVisualStyleBackColor = false;
            // 
            // button_RainbowColor7
            // 
            this.button_RainbowColor7.BackColor = System.Drawing.Color.Transparent;
            this.button_RainbowColor7.Location = new System.Drawing.Point(290, 12);
            this.button_RainbowColor7.Name = "button_RainbowColor7";
            this.button_RainbowColor7.Size = new System.Drawing.Size(25, 23);
            this.button_RainbowColor7.TabIndex = 34;
            this.toolTip1.SetToolTip(this.button_RainbowColor7, "Rainbow Color Range (Not Customizable)");
            this.button_RainbowColor7.UseVisualStyleBackColor = false;
            // 
            // radioButton_CustomColors
            // 
            this.radioButton_CustomColors.AutoSize = true;
            this.radioButton_CustomColors.Location = new System.Drawing.Point(10, 15);
            this.radioButton_CustomColors.Name = "radioButton_CustomColors";
            this.radioButton_CustomColors.Size = new System.Drawing.Size(60, 17);
            this.radioButton_CustomColors.TabIndex = 3;
            this.radioButton_CustomColors.TabStop = true;
            this.radioButton_CustomColors.Text = "Custom";
            this.radioButton_CustomColors.UseVisualStyleBackColor = true;
            // 
            // radioButton_RainbowColors
            // 
            this.radioButton_RainbowColors.AutoSize = true;
            this.radioButton_RainbowColors.Location = new System.Drawing.Point(10, 15);
            this.radioButton_RainbowColors.Name = "radioButton_RainbowColors";
            this.radioButton_RainbowColors.Size = new System.Drawing.Size(67, 17);
            this.radioButton_RainbowColors.TabIndex = 100;
            this.radioButton_RainbowColors.TabStop = true;
            this.radioButton_RainbowColors.Text = "Rainbow";
            this.radioButton_RainbowColors.UseVisualStyleBackColor = true;
            // 
            // radioButton_SELLARIOColors
            // 
            this.radioButton_SELLARIOColors.AutoSize = true;
            this.radioButton_SELLARIOColors.Location = new System.Drawing.Point(10, 15);
            this.radioButton_SELLARIOColors.Name = "radioButton_SELLARIOColors";
            this.radioButton_SELLARIOColors.Size = new System.Drawing.Size(48, 17);
            this.radioButton_SELLARIOColors.TabIndex = 0;
            this.radioButton_SELLARIOColors.TabStop = true;
            this.radioButton_SELLARIOColors.Text = "SELLARIO";
            this.radioButton_SELLARIOColors.UseVisualStyleBackColor = true;
            // 
            // radioButton_ThreeColors
            // 
            this.radioButton_ThreeColors.AutoSize = true;
            this.radioButton_ThreeColors.Location = new System.Drawing.Point(10, 15);
            this.radioButton_ThreeColors.Name = "radioButton_ThreeColors";
            this.radioButton_ThreeColors.Size = new System.Drawing.Size(85, 17);
            this.radioButton_ThreeColors.TabIndex = 22;
            this.radioButton_ThreeColors.TabStop = true;
            this.radioButton_ThreeColors.Text = "Three Colors";
            this.radioButton_ThreeColors.UseVisualStyleBackColor = true;
            // 
            // radioButton_TwoColors
            // 
            this.radioButton_TwoColors.AutoSize = true;
            this.radioButton_TwoColors.Location = new System.Drawing.Point(10, 15);
            this.radioButton_TwoColors.Name = "radioButton_TwoColors";
            this.radioButton_TwoColors.Size = new System.Drawing.Size(78, 17);
            this.radioButton_TwoColors.TabIndex = 21;
            this.radioButton_TwoColors.TabStop = true;
            this.radioButton_TwoColors.Text = "Two Colors";
            this.radioButton_TwoColors.UseVisualStyleBackColor = true;
            // 
            // ColorBanding
            // 
            this.ColorBanding.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ColorBanding.Controls.Add(this.label2);
            this.ColorBanding.Controls.Add(this.label1);
            this.ColorBanding.Controls.Add(this.groupBox_SellarioColors);
            this.ColorBanding.Controls.Add(this.groupBox_CustomColors);
            this.ColorBanding.Controls.Add(this.groupBox_RainbowColors);
            this.ColorBanding.Controls.Add(this.groupBox_ThreeColors);
            this.ColorBanding.Controls.Add(this.groupBox_TwoColors);
            this.ColorBanding.Location = new System.Drawing.Point(3, 3);
            this.ColorBanding.Name = "ColorBanding";
            this.ColorBanding.Size = new System.Drawing.Size(565, 248);
            this.ColorBanding.TabIndex = 58;
            this.ColorBanding.TabStop = false;
            this.ColorBanding.Text = "Color Palettes";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(447, 7);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(63, 13);
            this.label2.TabIndex = 47;
            this.label2.Text = "Total Colors";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(327, 7);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(95, 13);
            this.label1.TabIndex = 46;
            this.label1.Text = "Interpolated Colors";
            // 
            // groupBox_SellarioColors
            // 
            this.groupBox_SellarioColors.Controls.Add(this.radioButton_SELLARIOColors);
            this.groupBox_SellarioColors.Controls.Add(this.label_SELLARIOColorInt);
            this.groupBox_SellarioColors.Controls.Add(this.textBox_SELLARIOInt);
            this.groupBox_SellarioColors.Controls.Add(this.button_SELLARIOColor1);
            this.groupBox_SellarioColors.Controls.Add(this.button_SELLARIOColor11);
            this.groupBox_SellarioColors.Controls.Add(this.button_SELLARIOColor10);
            this.groupBox_SellarioColors.Controls.Add(this.button_SELLARIOColor9);
            this.groupBox_SellarioColors.Controls.Add(this.button_SELLARIOColor8);
            this.groupBox_SellarioColors.Controls.Add(this.button_SELLARIOColor2);
            this.groupBox_SellarioColors.Controls.Add(this.button_SELLARIOColor7);
            this.groupBox_SellarioColors.Controls.Add(this.button_SELLARIOColor3);
            this.groupBox_SellarioColors.Controls.Add(this.button_SELLARIOColor6);
            this.groupBox_SellarioColors.Controls.Add(this.button_SELLARIOColor4);
            this.groupBox_SellarioColors.Controls.Add(this.button_SELLARIOColor5);
            this.groupBox_SellarioColors.Location = new System.Drawing.Point(5, 195);
            this.groupBox_SellarioColors.Name = "groupBox_SellarioColors";
            this.groupBox_SellarioColors.Size = new System.Drawing.Size(555, 40);
            this.groupBox_SellarioColors.TabIndex = 45;
            this.groupBox_SellarioColors.TabStop = false;
            // 
            // label_SELLARIOColorInt
            // 
            this.label_SELLARIOColorInt.AutoSize = true;
            this.label_SELLARIOColorInt.Location = new System.Drawing.Point(440, 18);
            this.label_SELLARIOColorInt.Name = "label_SELLARIOColorInt";
            this.label_SELLARIOColorInt.Size = new System.Drawing.Size(62, 13);
            this.label_SELLARIOColorInt.TabIndex = 4;
            this.label_SELLARIOColorInt.Text = "SELLARIO Colors";
            // 
            // textBox_SELLARIOInt
            // 
            this.textBox_SELLARIOInt.Location = new System.Drawing.Point(345, 12);
            this.textBox_SELLARIOInt.Name = "textBox_SELLARIOInt";
            this.textBox_SELLARIOInt.Size = new System.Drawing.Size(39, 20);
            this.textBox_SELLARIOInt.TabIndex = 3;
            this.textBox_SELLARIOInt.TextChanged += new System.EventHandler(this.textBox_SELLARIOInt_TextChanged);
            // 
            // groupBox_CustomColors
            // 
            this.groupBox_CustomColors.Controls.Add(this.label_CustomColorInt);
            this.groupBox_CustomColors.Controls.Add(this.textBox_CustomInt);
            this.groupBox_CustomColors.Controls.Add(this.radioButton_CustomColors);
            this.groupBox_CustomColors.Controls.Add(this.button_CustomColor1);
            this.groupBox_CustomColors.Controls.Add(this.button_CustomColor11);
            this.groupBox_CustomColors.Controls.Add(this.button_CustomColor10);
            this.groupBox_CustomColors.Controls.Add(this.button_CustomColor9);
            this.groupBox_CustomColors.Controls.Add(this.button_CustomColor8);
            this.groupBox_CustomColors.Controls.Add(this.button_CustomColor2);
            this.groupBox_CustomColors.Controls.Add(this.button_CustomColor7);
            this.groupBox_CustomColors.Controls.Add(this.button_CustomColor3);
            this.groupBox_CustomColors.Controls.Add(this.button_CustomColor6);
            this.groupBox_CustomColors.Controls.Add(this.button_CustomColor4);
            this.groupBox_CustomColors.Controls.Add(this.button_CustomColor5);
            this.groupBox_CustomColors.Location = new System.Drawing.Point(5, 115);
            this.groupBox_CustomColors.Name = "groupBox_CustomColors";
            this.groupBox_CustomColors.Size = new System.Drawing.Size(555, 40);
            this.groupBox_CustomColors.TabIndex = 45;
            this.groupBox_CustomColors.TabStop = false;
            // 
            // label_CustomColorInt
            // 
            this.label_CustomColorInt.AutoSize = true;
            this.label_CustomColorInt.Location = new System.Drawing.Point(440, 14);
            this.label_CustomColorInt.Name = "label_CustomColorInt";
            this.label_CustomColorInt.Size = new System.Drawing.Size(74, 13);
            this.label_CustomColorInt.TabIndex = 5;
            this.label_CustomColorInt.Text = "Custom Colors";
            // 
            // textBox_CustomInt
            // 
            this.textBox_CustomInt.Location = new System.Drawing.Point(345, 12);
            this.textBox_CustomInt.Name = "textBox_CustomInt";
            this.textBox_CustomInt.Size = new System.Drawing.Size(39, 20);
            this.textBox_CustomInt.TabIndex = 4;
            this.textBox_CustomInt.TextChanged += new System.EventHandler(this.textBox_CustomInt_TextChanged);
            // 
            // groupBox_RainbowColors
            // 
            this.groupBox_RainbowColors.Controls.Add(this.radioButton_RainbowColors);
            this.groupBox_RainbowColors.Controls.Add(this.button_RainbowColor1);
            this.groupBox_RainbowColors.Controls.Add(this.label_RainbowColorInt);
            this.groupBox_RainbowColors.Controls.Add(this.textBox_RainbowInt);
            this.groupBox_RainbowColors.Controls.Add(this.button_RainbowColor7);
            this.groupBox_RainbowColors.Controls.Add(this.button_RainbowColor6);
            this.groupBox_RainbowColors.Controls.Add(this.button_RainbowColor5);
            this.groupBox_RainbowColors.Controls.Add(this.button_RainbowColor2);
            this.groupBox_RainbowColors.Controls.Add(this.button_RainbowColor4);
            this.groupBox_RainbowColors.Controls.Add(this.button_RainbowColor3);
            this.groupBox_RainbowColors.Location = new System.Drawing.Point(5, 155);
            this.groupBox_RainbowColors.Name = "groupBox_RainbowColors";
            this.groupBox_RainbowColors.Size = new System.Drawing.Size(555, 40);
            this.groupBox_RainbowColors.TabIndex = 0;
            this.groupBox_RainbowColors.TabStop = false;
            // 
            // label_RainbowColorInt
            // 
            this.label_RainbowColorInt.AutoSize = true;
            this.label_RainbowColorInt.Location = new System.Drawing.Point(440, 18);
            this.label_RainbowColorInt.Name = "label_RainbowColorInt";
            this.label_RainbowColorInt.Size = new System.Drawing.Size(81, 13);
            this.label_RainbowColorInt.TabIndex = 3;
            this.label_RainbowColorInt.Text = "Rainbow Colors";
            // 
            // textBox_RainbowInt
            // 
            this.textBox_RainbowInt.Location = new System.Drawing.Point(345, 12);
            this.textBox_RainbowInt.Name = "textBox_RainbowInt";
            this.textBox_RainbowInt.Size = new System.Drawing.Size(39, 20);
            this.textBox_RainbowInt.TabIndex = 2;
            this.textBox_RainbowInt.TextChanged += new System.EventHandler(this.textBox_RainbowInt_TextChanged);
            // 
            // groupBox_ThreeColors
            // 
            this.groupBox_ThreeColors.Controls.Add(this.radioButton_ThreeColors);
            this.groupBox_ThreeColors.Controls.Add(this.button_min);
            this.groupBox_ThreeColors.Controls.Add(this.button_mid);
            this.groupBox_ThreeColors.Controls.Add(this.label_ThreeColorInt);
            this.groupBox_ThreeColors.Controls.Add(this.textBox_ThreeColorInt);
            this.groupBox_ThreeColors.Controls.Add(this.button_max);
            this.groupBox_ThreeColors.Location = new System.Drawing.Point(5, 70);
            this.groupBox_ThreeColors.Name = "groupBox_ThreeColors";
            this.groupBox_ThreeColors.Size = new System.Drawing.Size(555, 40);
            this.groupBox_ThreeColors.TabIndex = 44;
            this.groupBox_ThreeColors.TabStop = false;
            // 
            // label_ThreeColorInt
            // 
            this.label_ThreeColorInt.AutoSize = true;
            this.label_ThreeColorInt.Location = new System.Drawing.Point(440, 16);
            this.label_ThreeColorInt.Name = "label_ThreeColorInt";
            this.label_ThreeColorInt.Size = new System.Drawing.Size(67, 13);
            this.label_ThreeColorInt.TabIndex = 2;
            this.label_ThreeColorInt.Text = "Three Colors";
            // 
            // textBox_ThreeColorInt
            // 
            this.textBox_ThreeColorInt.Location = new System.Drawing.Point(345, 12);
            this.textBox_ThreeColorInt.Name = "textBox_ThreeColorInt";
            this.textBox_ThreeColorInt.Size = new System.Drawing.Size(39, 20);
            this.textBox_ThreeColorInt.TabIndex = 1;
            this.textBox_ThreeColorInt.TextChanged += new System.EventHandler(this.textBox_ThreeColorInt_TextChanged);
            // 
            // groupBox_TwoColors
            // 
            this.groupBox_TwoColors.Controls.Add(this.radioButton_TwoColors);
            this.groupBox_TwoColors.Controls.Add(this.button_minColor);
            this.groupBox_TwoColors.Controls.Add(this.button_maxColor);
            this.groupBox_TwoColors.Controls.Add(this.textBox_TwoColorInt);
            this.groupBox_TwoColors.Controls.Add(this.label_TwoColorInt);
            this.groupBox_TwoColors.Location = new System.Drawing.Point(5, 25);
            this.groupBox_TwoColors.Name = "groupBox_TwoColors";
            this.groupBox_TwoColors.Size = new System.Drawing.Size(555, 40);
            this.groupBox_TwoColors.TabIndex = 43;
            this.groupBox_TwoColors.TabStop = false;
            // 
            // textBox_TwoColorInt
            // 
            this.textBox_TwoColorInt.Location = new System.Drawing.Point(345, 12);
            this.textBox_TwoColorInt.Name = "textBox_TwoColorInt";
            this.textBox_TwoColorInt.Size = new System.Drawing.Size(39, 20);
            this.textBox_TwoColorInt.TabIndex = 0;
            this.textBox_TwoColorInt.TextChanged += new System.EventHandler(this.textBox_TwoColorInt_TextChanged);
            // 
            // label_TwoColorInt
            // 
            this.label_TwoColorInt.AutoSize = true;
            this.label_TwoColorInt.Location = new System.Drawing.Point(440, 15);
            this.label_TwoColorInt.Name = "label_TwoColorInt";
            this.label_TwoColorInt.Size = new System.Drawing.Size(60, 13);
            this.label_TwoColorInt.TabIndex = 1;
            this.label_TwoColorInt.Text = "Two Colors";
            // 
            // listBox1
            // 
            this.listBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Location = new System.Drawing.Point(3, 257);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(120, 303);
            this.listBox1.TabIndex = 61;
            this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
            // 
            // panel_MinMax
            // 
            this.panel_MinMax.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel_MinMax.Location = new System.Drawing.Point(129, 257);
            this.panel_MinMax.Name = "panel_MinMax";
            this.panel_MinMax.Size = new System.Drawing.Size(439, 303);
            this.panel_MinMax.TabIndex = 62;
            // 
            // GradientCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.panel_MinMax);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.ColorBanding);
            this.Name = "GradientCtrl";
            this.Size = new System.Drawing.Size(578, 574);
            this.ColorBanding.ResumeLayout(false);
            this.ColorBanding.PerformLayout();
            this.groupBox_SellarioColors.ResumeLayout(false);
            this.groupBox_SellarioColors.PerformLayout();
            this.groupBox_CustomColors.ResumeLayout(false);
            this.groupBox_CustomColors.PerformLayout();
            this.groupBox_RainbowColors.ResumeLayout(false);
            this.groupBox_RainbowColors.PerformLayout();
            this.groupBox_ThreeColors.ResumeLayout(false);
            this.groupBox_ThreeColors.PerformLayout();
            this.groupBox_TwoColors.ResumeLayout(false);
            this.groupBox_TwoColors.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ColorDialog colorDialog1;
        private System.Windows.Forms.GroupBox ColorBanding;
        private System.Windows.Forms.RadioButton radioButton_ThreeColors;
        private System.Windows.Forms.RadioButton radioButton_TwoColors;
        private System.Windows.Forms.Button button_max;
        private System.Windows.Forms.Button button_mid;
        private System.Windows.Forms.Button button_min;
        private System.Windows.Forms.Button button_CustomColor1;
        private System.Windows.Forms.Button button_CustomColor2;
        private System.Windows.Forms.Button button_CustomColor3;
        private System.Windows.Forms.Button button_CustomColor4;
        private System.Windows.Forms.Button button_CustomColor5;
        private System.Windows.Forms.Button button_CustomColor6;
        private System.Windows.Forms.Button button_CustomColor7;
        private System.Windows.Forms.Button button_CustomColor8;
        private System.Windows.Forms.Button button_CustomColor9;
        private System.Windows.Forms.Button button_CustomColor10;
        private System.Windows.Forms.Button button_CustomColor11;
        private System.Windows.Forms.Button button_maxColor;
        private System.Windows.Forms.Button button_minColor;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.RadioButton radioButton_RainbowColors;
        private System.Windows.Forms.RadioButton radioButton_SELLARIOColors;
        private System.Windows.Forms.RadioButton radioButton_CustomColors;
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.Panel panel_MinMax;
        private System.Windows.Forms.Button button_SELLARIOColor1;
        private System.Windows.Forms.Button button_SELLARIOColor2;
        private System.Windows.Forms.Button button_SELLARIOColor3;
        private System.Windows.Forms.Button button_SELLARIOColor4;
        private System.Windows.Forms.Button button_SELLARIOColor5;
        private System.Windows.Forms.Button button_SELLARIOColor6;
        private System.Windows.Forms.Button button_SELLARIOColor7;
        private System.Windows.Forms.Button button_SELLARIOColor8;
        private System.Windows.Forms.Button button_SELLARIOColor9;
        private System.Windows.Forms.Button button_SELLARIOColor10;
        private System.Windows.Forms.Button button_SELLARIOColor11;
        private System.Windows.Forms.Button button_RainbowColor1;
        private System.Windows.Forms.Button button_RainbowColor2;
        private System.Windows.Forms.Button button_RainbowColor3;
        private System.Windows.Forms.Button button_RainbowColor4;
        private System.Windows.Forms.Button button_RainbowColor5;
        private System.Windows.Forms.Button button_RainbowColor6;
        private System.Windows.Forms.Button button_RainbowColor7;
        private System.Windows.Forms.Label label_TwoColorInt;
        private System.Windows.Forms.TextBox textBox_TwoColorInt;
        private System.Windows.Forms.Label label_CustomColorInt;
        private System.Windows.Forms.Label label_SELLARIOColorInt;
        private System.Windows.Forms.Label label_RainbowColorInt;
        private System.Windows.Forms.Label label_ThreeColorInt;
        private System.Windows.Forms.TextBox textBox_CustomInt;
        private System.Windows.Forms.TextBox textBox_SELLARIOInt;
        private System.Windows.Forms.TextBox textBox_RainbowInt;
        private System.Windows.Forms.TextBox textBox_ThreeColorInt;
        private System.Windows.Forms.GroupBox groupBox_TwoColors;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox_SellarioColors;
        private System.Windows.Forms.GroupBox groupBox_CustomColors;
        private System.Windows.Forms.GroupBox groupBox_RainbowColors;
        private System.Windows.Forms.GroupBox groupBox_ThreeColors;
    }
}
