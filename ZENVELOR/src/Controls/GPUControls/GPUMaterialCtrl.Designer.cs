namespace ZENVELOR.Controls.GPUControls
{
    partial class GPUMaterialCtrl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.cmb_Layer = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cmb_mat = new System.Windows.Forms.ComboBox();
            this.label_Reflectance = new System.Windows.Forms.Label();
            this.slider_ReflRed = new ColorSlider.ColorSlider();
            this.slider_ReflGreen = new ColorSlider.ColorSlider();
            this.slider_ReflBlue = new ColorSlider.ColorSlider();
            this.textBox_ReflectanceRed = new System.Windows.Forms.TextBox();
            this.textBox_ReflectanceBlue = new System.Windows.Forms.TextBox();
            this.textBox_ReflectanceGreen = new System.Windows.Forms.TextBox();
            this.groupBox_mat = new System.Windows.Forms.GroupBox();
            this.label_TransmittedSpecularity = new System.Windows.Forms.Label();
            this.textBox_TransmittedSpecularity = new System.Windows.Forms.TextBox();
            this.colorSlider_tspec = new ColorSlider.ColorSlider();
            this.label6 = new System.Windows.Forms.Label();
            this.cmb_libraryMats = new System.Windows.Forms.ComboBox();
            this.label_Roughness = new System.Windows.Forms.Label();
            this.textBox_Roughness = new System.Windows.Forms.TextBox();
            this.colorSlider_roughness = new ColorSlider.ColorSlider();
            this.label_Specularity = new System.Windows.Forms.Label();
            this.textBox_Specularity = new System.Windows.Forms.TextBox();
            this.colorSlider_specular = new ColorSlider.ColorSlider();
            this.label_Transmittance = new System.Windows.Forms.Label();
            this.textBox_Transmittance = new System.Windows.Forms.TextBox();
            this.slider_trans = new ColorSlider.ColorSlider();
            this.groupBox_mat.SuspendLayout();
            this.SuspendLayout();
            // 
            // btn_Start
            // 
            this.btn_Start.FlatAppearance.BorderColor = System.Drawing.Color.DimGray;
            this.btn_Start.Location = new System.Drawing.Point(7, 558);
            // 
            // label_info2
            // 
            this.label_info2.Location = new System.Drawing.Point(49, 569);
            // 
            // cmb_Layer
            // 
            this.cmb_Layer.BackColor = System.Drawing.Color.White;
            this.cmb_Layer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_Layer.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmb_Layer.Font = new System.Drawing.Font("Times New Roman", 12F);
            this.cmb_Layer.FormattingEnabled = true;
            this.cmb_Layer.Location = new System.Drawing.Point(5, 89);
            this.cmb_Layer.Name = "cmb_Layer";
            this.cmb_Layer.Size = new System.Drawing.Size(214, 27);
            this.cmb_Layer.TabIndex = 3;
            this.cmb_Layer.SelectedIndexChanged += new System.EventHandler(this.cmb_Layer_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(5, 63);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(44, 16);
            this.label1.TabIndex = 4;
            this.label1.Text = "Layer";
            // 
            // cmb_mat
            // 
            this.cmb_mat.BackColor = System.Drawing.Color.White;
            this.cmb_mat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_mat.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmb_mat.Font = new System.Drawing.Font("Times New Roman", 12F);
            this.cmb_mat.FormattingEnabled = true;
            this.cmb_mat.Location = new System.Drawing.Point(6, 29);
            this.cmb_mat.Name = "cmb_mat";
            this.cmb_mat.Size = new System.Drawing.Size(210, 27);
            this.cmb_mat.TabIndex = 5;
            this.cmb_mat.SelectedIndexChanged += new System.EventHandler(this.cmb_mat_SelectedIndexChanged);
            // 
            // label_Reflectance
            // 
            this.label_Reflectance.AutoSize = true;
            this.label_Reflectance.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Reflectance.ForeColor = System.Drawing.Color.White;
            this.label_Reflectance.Location = new System.Drawing.Point(6, 159);
            this.label_Reflectance.Name = "label_Reflectance";
            this.label_Reflectance.Size = new System.Drawing.Size(83, 16);
            this.label_Reflectance.TabIndex = 7;
            this.label_Reflectance.Text = "Reflectance";
            // 
            // slider_ReflRed
            // 
            this.slider_ReflRed.BackColor = System.Drawing.Color.FromArgb(70, 77, 95);
            this.slider_ReflRed.BarPenColorBottom = System.Drawing.Color.FromArgb(87, 94, 110);
            this.slider_ReflRed.BarPenColorTop = System.Drawing.Color.FromArgb(55, 60, 74);
            this.slider_ReflRed.BorderRoundRectSize = new System.Drawing.Size(8, 8);
            this.slider_ReflRed.DrawFocusRectangle = true;
            this.slider_ReflRed.ElapsedInnerColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.slider_ReflRed.ElapsedPenColorBottom = System.Drawing.Color.FromArgb(99, 130, 208);
            this.slider_ReflRed.ElapsedPenColorTop = System.Drawing.Color.FromArgb(95, 140, 180);
            this.slider_ReflRed.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F);
            this.slider_ReflRed.ForeColor = System.Drawing.Color.White;
            this.slider_ReflRed.LargeChange = new decimal(new int[] { 10, 0, 0, 0 });
            this.slider_ReflRed.Location = new System.Drawing.Point(6, 184);
            this.slider_ReflRed.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            this.slider_ReflRed.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.slider_ReflRed.Name = "slider_ReflRed";
            this.slider_ReflRed.ScaleDivisions = new decimal(new int[] { 9, 0, 0, 0 });
            this.slider_ReflRed.ScaleSubDivisions = new decimal(new int[] { 10, 0, 0, 0 });
            this.slider_ReflRed.ShowDivisionsText = false;
            this.slider_ReflRed.ShowSmallScale = false;
            this.slider_ReflRed.Size = new System.Drawing.Size(164, 21);
            this.slider_ReflRed.SmallChange = new decimal(new int[] { 1, 0, 0, 0 });
            this.slider_ReflRed.TabIndex = 8;
            this.slider_ReflRed.Text = "colorSlider1";
            this.slider_ReflRed.ThumbInnerColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.slider_ReflRed.ThumbPenColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.slider_ReflRed.ThumbRoundRectSize = new System.Drawing.Size(16, 16);
            this.slider_ReflRed.ThumbSize = new System.Drawing.Size(12, 12);
            this.slider_ReflRed.TickAdd = 0F;
            this.slider_ReflRed.TickColor = System.Drawing.Color.White;
            this.slider_ReflRed.TickDivide = 0F;
            this.slider_ReflRed.TickStyle = System.Windows.Forms.TickStyle.None;
            this.slider_ReflRed.Value = new decimal(new int[] { 40, 0, 0, 0 });
            this.slider_ReflRed.Scroll += new System.Windows.Forms.ScrollEventHandler(this.slider_ReflRed_Scroll);
            // 
            // slider_ReflGreen
            // 
            this.slider_ReflGreen.BackColor = System.Drawing.Color.FromArgb(70, 77, 95);
            this.slider_ReflGreen.BarPenColorBottom = System.Drawing.Color.FromArgb(87, 94, 110);
            this.slider_ReflGreen.BarPenColorTop = System.Drawing.Color.FromArgb(55, 60, 74);
            this.slider_ReflGreen.BorderRoundRectSize = new System.Drawing.Size(8, 8);
            this.slider_ReflGreen.DrawFocusRectangle = true;
            this.slider_ReflGreen.ElapsedInnerColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.slider_ReflGreen.ElapsedPenColorBottom = System.Drawing.Color.FromArgb(99, 130, 208);
            this.slider_ReflGreen.ElapsedPenColorTop = System.Drawing.Color.FromArgb(95, 140, 180);
            this.slider_ReflGreen.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F);
            this.slider_ReflGreen.ForeColor = System.Drawing.Color.White;
            this.slider_ReflGreen.LargeChange = new decimal(new int[] { 10, 0, 0, 0 });
            this.slider_ReflGreen.Location = new System.Drawing.Point(6, 211);
            this.slider_ReflGreen.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            this.slider_ReflGreen.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.slider_ReflGreen.Name = "slider_ReflGreen";
            this.slider_ReflGreen.ScaleDivisions = new decimal(new int[] { 9, 0, 0, 0 });
            this.slider_ReflGreen.ScaleSubDivisions = new decimal(new int[] { 10, 0, 0, 0 });
            this.slider_ReflGreen.ShowDivisionsText = false;
            this.slider_ReflGreen.ShowSmallScale = false;
            this.slider_ReflGreen.Size = new System.Drawing.Size(164, 21);
            this.slider_ReflGreen.SmallChange = new decimal(new int[] { 1, 0, 0, 0 });
            this.slider_ReflGreen.TabIndex = 11;
            this.slider_ReflGreen.Text = "colorSlider2";
            this.slider_ReflGreen.ThumbInnerColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.slider_ReflGreen.ThumbPenColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.slider_ReflGreen.ThumbRoundRectSize = new System.Drawing.Size(16, 16);
            this.slider_ReflGreen.ThumbSize = new System.Drawing.Size(12, 12);
            this.slider_ReflGreen.TickAdd = 0F;
            this.slider_ReflGreen.TickColor = System.Drawing.Color.White;
            this.slider_ReflGreen.TickDivide = 0F;
            this.slider_ReflGreen.TickStyle = System.Windows.Forms.TickStyle.None;
            this.slider_ReflGreen.Value = new decimal(new int[] { 40, 0, 0, 0 });
            this.slider_ReflGreen.Scroll += new System.Windows.Forms.ScrollEventHandler(this.slider_ReflGreen_Scroll);
            // 
            // slider_ReflBlue
            // 
            this.slider_ReflBlue.BackColor = System.Drawing.Color.FromArgb(70, 77, 95);
            this.slider_ReflBlue.BarPenColorBottom = System.Drawing.Color.FromArgb(87, 94, 110);
            this.slider_ReflBlue.BarPenColorTop = System.Drawing.Color.FromArgb(55, 60, 74);
            this.slider_ReflBlue.BorderRoundRectSize = new System.Drawing.Size(8, 8);
            this.slider_ReflBlue.DrawFocusRectangle = true;
            this.slider_ReflBlue.ElapsedInnerColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.slider_ReflBlue.ElapsedPenColorBottom = System.Drawing.Color.FromArgb(99, 130, 208);
            this.slider_ReflBlue.ElapsedPenColorTop = System.Drawing.Color.FromArgb(95, 140, 180);
            this.slider_ReflBlue.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F);
            this.slider_ReflBlue.ForeColor = System.Drawing.Color.White;
            this.slider_ReflBlue.LargeChange = new decimal(new int[] { 10, 0, 0, 0 });
            this.slider_ReflBlue.Location = new System.Drawing.Point(6, 238);
            this.slider_ReflBlue.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            this.slider_ReflBlue.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.slider_ReflBlue.Name = "slider_ReflBlue";
            this.slider_ReflBlue.ScaleDivisions = new decimal(new int[] { 9, 0, 0, 0 });
            this.slider_ReflBlue.ScaleSubDivisions = new decimal(new int[] { 10, 0, 0, 0 });
            this.slider_ReflBlue.ShowDivisionsText = false;
            this.slider_ReflBlue.ShowSmallScale = false;
            this.slider_ReflBlue.Size = new System.Drawing.Size(164, 21);
            this.slider_ReflBlue.SmallChange = new decimal(new int[] { 1, 0, 0, 0 });
            this.slider_ReflBlue.TabIndex = 14;
            this.slider_ReflBlue.Text = "colorSlider3";
            this.slider_ReflBlue.ThumbInnerColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.slider_ReflBlue.ThumbPenColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.slider_ReflBlue.ThumbRoundRectSize = new System.Drawing.Size(16, 16);
            this.slider_ReflBlue.ThumbSize = new System.Drawing.Size(12, 12);
            this.slider_ReflBlue.TickAdd = 0F;
            this.slider_ReflBlue.TickColor = System.Drawing.Color.White;
            this.slider_ReflBlue.TickDivide = 0F;
            this.slider_ReflBlue.TickStyle = System.Windows.Forms.TickStyle.None;
            this.slider_ReflBlue.Value = new decimal(new int[] { 40, 0, 0, 0 });
            this.slider_ReflBlue.Scroll += new System.Windows.Forms.ScrollEventHandler(this.slider_ReflBlue_Scroll);
            // 
            // textBox_ReflectanceRed
            // 
            this.textBox_ReflectanceRed.Font = new System.Drawing.Font("Times New Roman", 9.1F, System.Drawing.FontStyle.Bold);
            this.textBox_ReflectanceRed.Location = new System.Drawing.Point(176, 184);
            this.textBox_ReflectanceRed.Name = "textBox_ReflectanceRed";
            this.textBox_ReflectanceRed.Size = new System.Drawing.Size(40, 21);
            this.textBox_ReflectanceRed.TabIndex = 15;
            this.textBox_ReflectanceRed.Text = "0.4";
            this.textBox_ReflectanceRed.TextChanged += new System.EventHandler(this.txt_ReflRed_TextChanged);
            // 
            // textBox_ReflectanceBlue
            // 
            this.textBox_ReflectanceBlue.Font = new System.Drawing.Font("Times New Roman", 9.1F, System.Drawing.FontStyle.Bold);
            this.textBox_ReflectanceBlue.Location = new System.Drawing.Point(176, 238);
            this.textBox_ReflectanceBlue.Name = "textBox_ReflectanceBlue";
            this.textBox_ReflectanceBlue.Size = new System.Drawing.Size(40, 21);
            this.textBox_ReflectanceBlue.TabIndex = 16;
            this.textBox_ReflectanceBlue.Text = "0.4";
            this.textBox_ReflectanceBlue.TextChanged += new System.EventHandler(this.txt_ReflBlue_TextChanged);
            // 
            // textBox_ReflectanceGreen
            // 
            this.textBox_ReflectanceGreen.Font = new System.Drawing.Font("Times New Roman", 9.1F, System.Drawing.FontStyle.Bold);
            this.textBox_ReflectanceGreen.Location = new System.Drawing.Point(176, 211);
            this.textBox_ReflectanceGreen.Name = "textBox_ReflectanceGreen";
            this.textBox_ReflectanceGreen.Size = new System.Drawing.Size(40, 21);
            this.textBox_ReflectanceGreen.TabIndex = 17;
            this.textBox_ReflectanceGreen.Text = "0.4";
            this.textBox_ReflectanceGreen.TextChanged += new System.EventHandler(this.txt_ReflGreen_TextChanged);
            // 
            // groupBox_mat
            // 
            this.groupBox_mat.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_mat.Controls.Add(this.label_TransmittedSpecularity);
            this.groupBox_mat.Controls.Add(this.textBox_TransmittedSpecularity);
            this.groupBox_mat.Controls.Add(this.colorSlider_tspec);
            this.groupBox_mat.Controls.Add(this.label6);
            this.groupBox_mat.Controls.Add(this.cmb_libraryMats);
            this.groupBox_mat.Controls.Add(this.label_Roughness);
            this.groupBox_mat.Controls.Add(this.textBox_Roughness);
            this.groupBox_mat.Controls.Add(this.colorSlider_roughness);
            this.groupBox_mat.Controls.Add(this.label_Specularity);
            this.groupBox_mat.Controls.Add(this.textBox_Specularity);
            this.groupBox_mat.Controls.Add(this.colorSlider_specular);
            this.groupBox_mat.Controls.Add(this.label_Transmittance);
            this.groupBox_mat.Controls.Add(this.textBox_Transmittance);
            this.groupBox_mat.Controls.Add(this.slider_trans);
            this.groupBox_mat.Controls.Add(this.textBox_ReflectanceGreen);
            this.groupBox_mat.Controls.Add(this.cmb_mat);
            this.groupBox_mat.Controls.Add(this.textBox_ReflectanceBlue);
            this.groupBox_mat.Controls.Add(this.label_Reflectance);
            this.groupBox_mat.Controls.Add(this.textBox_ReflectanceRed);
            this.groupBox_mat.Controls.Add(this.slider_ReflRed);
            this.groupBox_mat.Controls.Add(this.slider_ReflBlue);
            this.groupBox_mat.Controls.Add(this.slider_ReflGreen);
            this.groupBox_mat.Font = new System.Drawing.Font("Times New Roman", 12F, System.Drawing.FontStyle.Bold);
            this.groupBox_mat.ForeColor = System.Drawing.Color.White;
            this.groupBox_mat.Location = new System.Drawing.Point(3, 140);
            this.groupBox_mat.Name = "groupBox_mat";
            this.groupBox_mat.Size = new System.Drawing.Size(256, 521);
            this.groupBox_mat.TabIndex = 18;
            this.groupBox_mat.TabStop = false;
            this.groupBox_mat.Text = "Material";
            // 
            // label_TransmittedSpecularity
            // 
            this.label_TransmittedSpecularity.AutoSize = true;
            this.label_TransmittedSpecularity.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_TransmittedSpecularity.ForeColor = System.Drawing.Color.White;
            this.label_TransmittedSpecularity.Location = new System.Drawing.Point(6, 435);
            this.label_TransmittedSpecularity.Name = "label_TransmittedSpecularity";
            this.label_TransmittedSpecularity.Size = new System.Drawing.Size(158, 16);
            this.label_TransmittedSpecularity.TabIndex = 30;
            this.label_TransmittedSpecularity.Text = "Transmitted Specularity";
            // 
            // textBox_TransmittedSpecularity
            // 
            this.textBox_TransmittedSpecularity.Font = new System.Drawing.Font("Times New Roman", 9.1F, System.Drawing.FontStyle.Bold);
            this.textBox_TransmittedSpecularity.Location = new System.Drawing.Point(176, 460);
            this.textBox_TransmittedSpecularity.Name = "textBox_TransmittedSpecularity";
            this.textBox_TransmittedSpecularity.Size = new System.Drawing.Size(40, 21);
            this.textBox_TransmittedSpecularity.TabIndex = 32;
            this.textBox_TransmittedSpecularity.Text = "0";
            this.textBox_TransmittedSpecularity.TextChanged += new System.EventHandler(this.txt_tspec_TextChanged);
            // 
            // colorSlider_tspec
            // 
            this.colorSlider_tspec.BackColor = System.Drawing.Color.FromArgb(70, 77, 95);
            this.colorSlider_tspec.BarPenColorBottom = System.Drawing.Color.FromArgb(87, 94, 110);
            this.colorSlider_tspec.BarPenColorTop = System.Drawing.Color.FromArgb(55, 60, 74);
            this.colorSlider_tspec.BorderRoundRectSize = new System.Drawing.Size(8, 8);
            this.colorSlider_tspec.DrawFocusRectangle = true;
            this.colorSlider_tspec.ElapsedInnerColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.colorSlider_tspec.ElapsedPenColorBottom = System.Drawing.Color.FromArgb(99, 130, 208);
            this.colorSlider_tspec.ElapsedPenColorTop = System.Drawing.Color.FromArgb(95, 140, 180);
            this.colorSlider_tspec.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F);
            this.colorSlider_tspec.ForeColor = System.Drawing.Color.White;
            this.colorSlider_tspec.LargeChange = new decimal(new int[] { 10, 0, 0, 0 });
            this.colorSlider_tspec.Location = new System.Drawing.Point(6, 460);
            this.colorSlider_tspec.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            this.colorSlider_tspec.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.colorSlider_tspec.Name = "colorSlider_tspec";
            this.colorSlider_tspec.ScaleDivisions = new decimal(new int[] { 9, 0, 0, 0 });
            this.colorSlider_tspec.ScaleSubDivisions = new decimal(new int[] { 10, 0, 0, 0 });
            this.colorSlider_tspec.ShowDivisionsText = false;
            this.colorSlider_tspec.ShowSmallScale = false;
            this.colorSlider_tspec.Size = new System.Drawing.Size(164, 21);
            this.colorSlider_tspec.SmallChange = new decimal(new int[] { 1, 0, 0, 0 });
            this.colorSlider_tspec.TabIndex = 31;
            this.colorSlider_tspec.Text = "colorSlider1";
            this.colorSlider_tspec.ThumbInnerColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.colorSlider_tspec.ThumbPenColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.colorSlider_tspec.ThumbRoundRectSize = new System.Drawing.Size(16, 16);
            this.colorSlider_tspec.ThumbSize = new System.Drawing.Size(12, 12);
            this.colorSlider_tspec.TickAdd = 0F;
            this.colorSlider_tspec.TickColor = System.Drawing.Color.White;
            this.colorSlider_tspec.TickDivide = 0F;
            this.colorSlider_tspec.TickStyle = System.Windows.Forms.TickStyle.None;
            this.colorSlider_tspec.Value = new decimal(new int[] { 0, 0, 0, 0 });
            this.colorSlider_tspec.Scroll += new System.Windows.Forms.ScrollEventHandler(this.colorSlider_tspec_Scroll);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.ForeColor = System.Drawing.Color.White;
            this.label6.Location = new System.Drawing.Point(6, 74);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(153, 16);
            this.label6.TabIndex = 19;
            this.label6.Text = "or pick from the library";
            // 
            // cmb_libraryMats
            // 
            this.cmb_libraryMats.BackColor = System.Drawing.Color.White;
            this.cmb_libraryMats.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_libraryMats.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmb_libraryMats.Font = new System.Drawing.Font("Times New Roman", 12F);
            this.cmb_libraryMats.FormattingEnabled = true;
            this.cmb_libraryMats.Location = new System.Drawing.Point(5, 97);
            this.cmb_libraryMats.Name = "cmb_libraryMats";
            this.cmb_libraryMats.Size = new System.Drawing.Size(210, 27);
            this.cmb_libraryMats.TabIndex = 29;
            this.cmb_libraryMats.SelectedIndexChanged += new System.EventHandler(this.cmb_libraryMats_SelectedIndexChanged);
            // 
            // label_Roughness
            // 
            this.label_Roughness.AutoSize = true;
            this.label_Roughness.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Roughness.ForeColor = System.Drawing.Color.White;
            this.label_Roughness.Location = new System.Drawing.Point(6, 377);
            this.label_Roughness.Name = "label_Roughness";
            this.label_Roughness.Size = new System.Drawing.Size(77, 16);
            this.label_Roughness.TabIndex = 26;
            this.label_Roughness.Text = "Roughness";
            // 
            // textBox_Roughness
            // 
            this.textBox_Roughness.Font = new System.Drawing.Font("Times New Roman", 9.1F, System.Drawing.FontStyle.Bold);
            this.textBox_Roughness.Location = new System.Drawing.Point(176, 402);
            this.textBox_Roughness.Name = "textBox_Roughness";
            this.textBox_Roughness.Size = new System.Drawing.Size(40, 21);
            this.textBox_Roughness.TabIndex = 28;
            this.textBox_Roughness.Text = "0.0";
            this.textBox_Roughness.TextChanged += new System.EventHandler(this.txt_rough_TextChanged);
            // 
            // colorSlider_roughness
            // 
            this.colorSlider_roughness.BackColor = System.Drawing.Color.FromArgb(70, 77, 95);
            this.colorSlider_roughness.BarPenColorBottom = System.Drawing.Color.FromArgb(87, 94, 110);
            this.colorSlider_roughness.BarPenColorTop = System.Drawing.Color.FromArgb(55, 60, 74);
            this.colorSlider_roughness.BorderRoundRectSize = new System.Drawing.Size(8, 8);
            this.colorSlider_roughness.DrawFocusRectangle = true;
            this.colorSlider_roughness.ElapsedInnerColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.colorSlider_roughness.ElapsedPenColorBottom = System.Drawing.Color.FromArgb(99, 130, 208);
            this.colorSlider_roughness.ElapsedPenColorTop = System.Drawing.Color.FromArgb(95, 140, 180);
            this.colorSlider_roughness.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F);
            this.colorSlider_roughness.ForeColor = System.Drawing.Color.White;
            this.colorSlider_roughness.LargeChange = new decimal(new int[] { 10, 0, 0, 0 });
            this.colorSlider_roughness.Location = new System.Drawing.Point(6, 402);
            this.colorSlider_roughness.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.colorSlider_roughness.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.colorSlider_roughness.Name = "colorSlider_roughness";
            this.colorSlider_roughness.ScaleDivisions = new decimal(new int[] { 9, 0, 0, 0 });
            this.colorSlider_roughness.ScaleSubDivisions = new decimal(new int[] { 10, 0, 0, 0 });
            this.colorSlider_roughness.ShowDivisionsText = false;
            this.colorSlider_roughness.ShowSmallScale = false;
            this.colorSlider_roughness.Size = new System.Drawing.Size(164, 21);
            this.colorSlider_roughness.SmallChange = new decimal(new int[] { 1, 0, 0, 0 });
            this.colorSlider_roughness.TabIndex = 27;
            this.colorSlider_roughness.Text = "colorSlider2";
            this.colorSlider_roughness.ThumbInnerColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.colorSlider_roughness.ThumbPenColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.colorSlider_roughness.ThumbRoundRectSize = new System.Drawing.Size(16, 16);
            this.colorSlider_roughness.ThumbSize = new System.Drawing.Size(12, 12);
            this.colorSlider_roughness.TickAdd = 0F;
            this.colorSlider_roughness.TickColor = System.Drawing.Color.White;
            this.colorSlider_roughness.TickDivide = 0F;
            this.colorSlider_roughness.TickStyle = System.Windows.Forms.TickStyle.None;
            this.colorSlider_roughness.Value = new decimal(new int[] { 0, 0, 0, 0 });
            this.colorSlider_roughness.Scroll += new System.Windows.Forms.ScrollEventHandler(this.colorSlider_roughness_Scroll);
            // 
            // label_Specularity
            // 
            this.label_Specularity.AutoSize = true;
            this.label_Specularity.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Specularity.ForeColor = System.Drawing.Color.White;
            this.label_Specularity.Location = new System.Drawing.Point(6, 325);
            this.label_Specularity.Name = "label_Specularity";
            this.label_Specularity.Size = new System.Drawing.Size(80, 16);
            this.label_Specularity.TabIndex = 23;
            this.label_Specularity.Text = "Specularity";
            // 
            // textBox_Specularity
            // 
            this.textBox_Specularity.Font = new System.Drawing.Font("Times New Roman", 9.1F, System.Drawing.FontStyle.Bold);
            this.textBox_Specularity.Location = new System.Drawing.Point(176, 350);
            this.textBox_Specularity.Name = "textBox_Specularity";
            this.textBox_Specularity.Size = new System.Drawing.Size(40, 21);
            this.textBox_Specularity.TabIndex = 25;
            this.textBox_Specularity.Text = "0";
            this.textBox_Specularity.TextChanged += new System.EventHandler(this.txt_spec_TextChanged);
            // 
            // colorSlider_specular
            // 
            this.colorSlider_specular.BackColor = System.Drawing.Color.FromArgb(70, 77, 95);
            this.colorSlider_specular.BarPenColorBottom = System.Drawing.Color.FromArgb(87, 94, 110);
            this.colorSlider_specular.BarPenColorTop = System.Drawing.Color.FromArgb(55, 60, 74);
            this.colorSlider_specular.BorderRoundRectSize = new System.Drawing.Size(8, 8);
            this.colorSlider_specular.DrawFocusRectangle = true;
            this.colorSlider_specular.ElapsedInnerColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.colorSlider_specular.ElapsedPenColorBottom = System.Drawing.Color.FromArgb(99, 130, 208);
            this.colorSlider_specular.ElapsedPenColorTop = System.Drawing.Color.FromArgb(95, 140, 180);
            this.colorSlider_specular.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F);
            this.colorSlider_specular.ForeColor = System.Drawing.Color.White;
            this.colorSlider_specular.LargeChange = new decimal(new int[] { 10, 0, 0, 0 });
            this.colorSlider_specular.Location = new System.Drawing.Point(6, 350);
            this.colorSlider_specular.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            this.colorSlider_specular.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.colorSlider_specular.Name = "colorSlider_specular";
            this.colorSlider_specular.ScaleDivisions = new decimal(new int[] { 9, 0, 0, 0 });
            this.colorSlider_specular.ScaleSubDivisions = new decimal(new int[] { 10, 0, 0, 0 });
            this.colorSlider_specular.ShowDivisionsText = false;
            this.colorSlider_specular.ShowSmallScale = false;
            this.colorSlider_specular.Size = new System.Drawing.Size(164, 21);
            this.colorSlider_specular.SmallChange = new decimal(new int[] { 1, 0, 0, 0 });
            this.colorSlider_specular.TabIndex = 24;
            this.colorSlider_specular.Text = "colorSlider1";
            this.colorSlider_specular.ThumbInnerColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.colorSlider_specular.ThumbPenColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.colorSlider_specular.ThumbRoundRectSize = new System.Drawing.Size(16, 16);
            this.colorSlider_specular.ThumbSize = new System.Drawing.Size(12, 12);
            this.colorSlider_specular.TickAdd = 0F;
            this.colorSlider_specular.TickColor = System.Drawing.Color.White;
            this.colorSlider_specular.TickDivide = 0F;
            this.colorSlider_specular.TickStyle = System.Windows.Forms.TickStyle.None;
            this.colorSlider_specular.Value = new decimal(new int[] { 0, 0, 0, 0 });
            this.colorSlider_specular.Scroll += new System.Windows.Forms.ScrollEventHandler(this.colorSlider_specular_Scroll);
            // 
            // label_Transmittance
            // 
            this.label_Transmittance.AutoSize = true;
            this.label_Transmittance.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Transmittance.ForeColor = System.Drawing.Color.White;
            this.label_Transmittance.Location = new System.Drawing.Point(6, 273);
            this.label_Transmittance.Name = "label_Transmittance";
            this.label_Transmittance.Size = new System.Drawing.Size(97, 16);
            this.label_Transmittance.TabIndex = 18;
            this.label_Transmittance.Text = "Transmittence";
            // 
            // textBox_Transmittance
            // 
            this.textBox_Transmittance.Font = new System.Drawing.Font("Times New Roman", 9.1F, System.Drawing.FontStyle.Bold);
            this.textBox_Transmittance.Location = new System.Drawing.Point(176, 298);
            this.textBox_Transmittance.Name = "textBox_Transmittance";
            this.textBox_Transmittance.Size = new System.Drawing.Size(40, 21);
            this.textBox_Transmittance.TabIndex = 22;
            this.textBox_Transmittance.Text = "0.7";
            this.textBox_Transmittance.TextChanged += new System.EventHandler(this.txt_trans_TextChanged);
            // 
            // slider_trans
            // 
            this.slider_trans.BackColor = System.Drawing.Color.FromArgb(70, 77, 95);
            this.slider_trans.BarPenColorBottom = System.Drawing.Color.FromArgb(87, 94, 110);
            this.slider_trans.BarPenColorTop = System.Drawing.Color.FromArgb(55, 60, 74);
            this.slider_trans.BorderRoundRectSize = new System.Drawing.Size(8, 8);
            this.slider_trans.DrawFocusRectangle = true;
            this.slider_trans.ElapsedInnerColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.slider_trans.ElapsedPenColorBottom = System.Drawing.Color.FromArgb(99, 130, 208);
            this.slider_trans.ElapsedPenColorTop = System.Drawing.Color.FromArgb(95, 140, 180);
            this.slider_trans.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F);
            this.slider_trans.ForeColor = System.Drawing.Color.White;
            this.slider_trans.LargeChange = new decimal(new int[] { 10, 0, 0, 0 });
            this.slider_trans.Location = new System.Drawing.Point(6, 298);
            this.slider_trans.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            this.slider_trans.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.slider_trans.Name = "slider_trans";
            this.slider_trans.ScaleDivisions = new decimal(new int[] { 9, 0, 0, 0 });
            this.slider_trans.ScaleSubDivisions = new decimal(new int[] { 10, 0, 0, 0 });
            this.slider_trans.ShowDivisionsText = false;
            this.slider_trans.ShowSmallScale = false;
            this.slider_trans.Size = new System.Drawing.Size(164, 21);
            this.slider_trans.SmallChange = new decimal(new int[] { 1, 0, 0, 0 });
            this.slider_trans.TabIndex = 19;
            this.slider_trans.Text = "colorSlider1";
            this.slider_trans.ThumbInnerColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.slider_trans.ThumbPenColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.slider_trans.ThumbRoundRectSize = new System.Drawing.Size(16, 16);
            this.slider_trans.ThumbSize = new System.Drawing.Size(12, 12);
            this.slider_trans.TickAdd = 0F;
            this.slider_trans.TickColor = System.Drawing.Color.White;
            this.slider_trans.TickDivide = 0F;
            this.slider_trans.TickStyle = System.Windows.Forms.TickStyle.None;
            this.slider_trans.Value = new decimal(new int[] { 70, 0, 0, 0 });
            this.slider_trans.Scroll += new System.Windows.Forms.ScrollEventHandler(this.slider_trans_Scroll);
            // 
            // GPUMaterialCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox_mat);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cmb_Layer);
            this.Name = "GPUMaterialCtrl";
            this.Size = new System.Drawing.Size(266, 664);
            this.Load += new System.EventHandler(this.GPUMaterialCtrl_Load);
            this.Controls.SetChildIndex(this.label_info2, 0);
            this.Controls.SetChildIndex(this.btn_Start, 0);
            this.Controls.SetChildIndex(this.cmb_Layer, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.groupBox_mat, 0);
            this.groupBox_mat.ResumeLayout(false);
            this.groupBox_mat.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ComboBox cmb_Layer;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cmb_mat;
        private System.Windows.Forms.Label label_Reflectance;
        private ColorSlider.ColorSlider slider_ReflRed;
        private ColorSlider.ColorSlider slider_ReflGreen;
        private ColorSlider.ColorSlider slider_ReflBlue;
        private System.Windows.Forms.TextBox textBox_ReflectanceRed;
        private System.Windows.Forms.TextBox textBox_ReflectanceBlue;
        private System.Windows.Forms.TextBox textBox_ReflectanceGreen;
        private System.Windows.Forms.GroupBox groupBox_mat;
        private System.Windows.Forms.Label label_Transmittance;
        private System.Windows.Forms.TextBox textBox_Transmittance;
        private ColorSlider.ColorSlider slider_trans;
        private System.Windows.Forms.Label label_Roughness;
        private System.Windows.Forms.TextBox textBox_Roughness;
        private ColorSlider.ColorSlider colorSlider_roughness;
        private System.Windows.Forms.Label label_Specularity;
        private System.Windows.Forms.TextBox textBox_Specularity;
        private ColorSlider.ColorSlider colorSlider_specular;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox cmb_libraryMats;
        private System.Windows.Forms.Label label_TransmittedSpecularity;
        private System.Windows.Forms.TextBox textBox_TransmittedSpecularity;
        private ColorSlider.ColorSlider colorSlider_tspec;
    }
}
