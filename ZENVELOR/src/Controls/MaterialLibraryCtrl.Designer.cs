namespace ZENVELOR.Controls
{
    partial class MaterialLibraryCtrl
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
            this.button_del = new System.Windows.Forms.Button();
            this.label31 = new System.Windows.Forms.Label();
            this.textBox_Name = new System.Windows.Forms.TextBox();
            this.btn_BSDFXmlpath = new System.Windows.Forms.Button();
            this.label_Transmissivity = new System.Windows.Forms.Label();
            this.textBox_Transmissivity = new System.Windows.Forms.TextBox();
            this.button_UpdateMaterial = new System.Windows.Forms.Button();
            this.label_Specularity = new System.Windows.Forms.Label();
            this.textBox_Specularity = new System.Windows.Forms.TextBox();
            this.label_TransmittedSpecularity = new System.Windows.Forms.Label();
            this.textBox_TransmittedSpecularity = new System.Windows.Forms.TextBox();
            this.label_Roughness = new System.Windows.Forms.Label();
            this.textBox_Roughness = new System.Windows.Forms.TextBox();
            this.label_Transmittance = new System.Windows.Forms.Label();
            this.textBox_Transmittance = new System.Windows.Forms.TextBox();
            this.button_AddMaterial = new System.Windows.Forms.Button();
            this.label_RefractiveIndex = new System.Windows.Forms.Label();
            this.textBox_RefractiveIndex = new System.Windows.Forms.TextBox();
            this.label_Reflectivity = new System.Windows.Forms.Label();
            this.textBox_Reflectivity = new System.Windows.Forms.TextBox();
            this.comboBox_MaterialTypes = new System.Windows.Forms.ComboBox();
            this.label33 = new System.Windows.Forms.Label();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.label_RenderingStatus = new System.Windows.Forms.Label();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox_AnnualTree = new System.Windows.Forms.GroupBox();
            this.label_WinterReflectance = new System.Windows.Forms.Label();
            this.label_SummerReflectance = new System.Windows.Forms.Label();
            this.comboBox_SummerMaterial = new System.Windows.Forms.ComboBox();
            this.comboBox_WinterMaterial = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label_DiffuseTransmittance = new System.Windows.Forms.Label();
            this.textBox_DiffuseTransmittance = new System.Windows.Forms.TextBox();
            this.button_export = new System.Windows.Forms.Button();
            this.comboBox_group = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.picturebox_image = new System.Windows.Forms.PictureBox();
            this.materialDetailsBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.label_SummerTransmittance = new System.Windows.Forms.Label();
            this.label_WinterTransmittance = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox_AnnualTree.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picturebox_image)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.materialDetailsBindingSource)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_del
            // 
            this.button_del.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_del.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.button_del.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_del.Location = new System.Drawing.Point(97, 562);
            this.button_del.Name = "button_del";
            this.button_del.Size = new System.Drawing.Size(76, 23);
            this.button_del.TabIndex = 62;
            this.button_del.Text = "Delete";
            this.button_del.UseVisualStyleBackColor = true;
            this.button_del.Click += new System.EventHandler(this.button_del_Click);
            // 
            // label31
            // 
            this.label31.AutoSize = true;
            this.label31.Location = new System.Drawing.Point(3, 54);
            this.label31.Name = "label31";
            this.label31.Size = new System.Drawing.Size(78, 13);
            this.label31.TabIndex = 59;
            this.label31.Text = "Material Name:";
            // 
            // textBox_Name
            // 
            this.textBox_Name.Location = new System.Drawing.Point(87, 51);
            this.textBox_Name.Name = "textBox_Name";
            this.textBox_Name.Size = new System.Drawing.Size(180, 20);
            this.textBox_Name.TabIndex = 58;
            // 
            // btn_BSDFXmlpath
            // 
            this.btn_BSDFXmlpath.Location = new System.Drawing.Point(276, 209);
            this.btn_BSDFXmlpath.Name = "btn_BSDFXmlpath";
            this.btn_BSDFXmlpath.Size = new System.Drawing.Size(76, 23);
            this.btn_BSDFXmlpath.TabIndex = 55;
            this.btn_BSDFXmlpath.Text = "Browse XML";
            this.btn_BSDFXmlpath.UseVisualStyleBackColor = true;
            this.btn_BSDFXmlpath.Visible = false;
            this.btn_BSDFXmlpath.Click += new System.EventHandler(this.btn_BSDFXmlpath_Click);
            // 
            // label_Transmissivity
            // 
            this.label_Transmissivity.AutoSize = true;
            this.label_Transmissivity.Location = new System.Drawing.Point(6, 210);
            this.label_Transmissivity.Name = "label_Transmissivity";
            this.label_Transmissivity.Size = new System.Drawing.Size(75, 13);
            this.label_Transmissivity.TabIndex = 54;
            this.label_Transmissivity.Text = "Transmissivity:";
            // 
            // textBox_Transmissivity
            // 
            this.textBox_Transmissivity.Enabled = false;
            this.textBox_Transmissivity.Location = new System.Drawing.Point(132, 207);
            this.textBox_Transmissivity.Name = "textBox_Transmissivity";
            this.textBox_Transmissivity.Size = new System.Drawing.Size(114, 20);
            this.textBox_Transmissivity.TabIndex = 53;
            // 
            // button_UpdateMaterial
            // 
            this.button_UpdateMaterial.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_UpdateMaterial.FlatAppearance.BorderColor = System.Drawing.Color.Green;
            this.button_UpdateMaterial.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_UpdateMaterial.Location = new System.Drawing.Point(179, 562);
            this.button_UpdateMaterial.Name = "button_UpdateMaterial";
            this.button_UpdateMaterial.Size = new System.Drawing.Size(76, 23);
            this.button_UpdateMaterial.TabIndex = 50;
            this.button_UpdateMaterial.Text = "Update";
            this.button_UpdateMaterial.UseVisualStyleBackColor = true;
            this.button_UpdateMaterial.Click += new System.EventHandler(this.button_UpdateMaterial_Click);
            // 
            // label_Specularity
            // 
            this.label_Specularity.AutoSize = true;
            this.label_Specularity.Location = new System.Drawing.Point(6, 122);
            this.label_Specularity.Name = "label_Specularity";
            this.label_Specularity.Size = new System.Drawing.Size(62, 13);
            this.label_Specularity.TabIndex = 49;
            this.label_Specularity.Text = "Specularity:";
            // 
            // textBox_Specularity
            // 
            this.textBox_Specularity.Location = new System.Drawing.Point(132, 119);
            this.textBox_Specularity.Name = "textBox_Specularity";
            this.textBox_Specularity.Size = new System.Drawing.Size(114, 20);
            this.textBox_Specularity.TabIndex = 48;
            // 
            // label_TransmittedSpecularity
            // 
            this.label_TransmittedSpecularity.AutoSize = true;
            this.label_TransmittedSpecularity.Location = new System.Drawing.Point(6, 179);
            this.label_TransmittedSpecularity.Name = "label_TransmittedSpecularity";
            this.label_TransmittedSpecularity.Size = new System.Drawing.Size(120, 13);
            this.label_TransmittedSpecularity.TabIndex = 47;
            this.label_TransmittedSpecularity.Text = "Transmitted Specularity:";
            // 
            // textBox_TransmittedSpecularity
            // 
            this.textBox_TransmittedSpecularity.Location = new System.Drawing.Point(132, 176);
            this.textBox_TransmittedSpecularity.Name = "textBox_TransmittedSpecularity";
            this.textBox_TransmittedSpecularity.Size = new System.Drawing.Size(114, 20);
            this.textBox_TransmittedSpecularity.TabIndex = 46;
            // 
            // label_Roughness
            // 
            this.label_Roughness.AutoSize = true;
            this.label_Roughness.Location = new System.Drawing.Point(6, 98);
            this.label_Roughness.Name = "label_Roughness";
            this.label_Roughness.Size = new System.Drawing.Size(64, 13);
            this.label_Roughness.TabIndex = 45;
            this.label_Roughness.Text = "Roughness:";
            // 
            // textBox_Roughness
            // 
            this.textBox_Roughness.Location = new System.Drawing.Point(132, 93);
            this.textBox_Roughness.Name = "textBox_Roughness";
            this.textBox_Roughness.Size = new System.Drawing.Size(114, 20);
            this.textBox_Roughness.TabIndex = 44;
            // 
            // label_Transmittance
            // 
            this.label_Transmittance.AutoSize = true;
            this.label_Transmittance.Location = new System.Drawing.Point(6, 44);
            this.label_Transmittance.Name = "label_Transmittance";
            this.label_Transmittance.Size = new System.Drawing.Size(77, 13);
            this.label_Transmittance.TabIndex = 43;
            this.label_Transmittance.Text = "Transmittance:";
            // 
            // textBox_Transmittance
            // 
            this.textBox_Transmittance.Location = new System.Drawing.Point(132, 41);
            this.textBox_Transmittance.Name = "textBox_Transmittance";
            this.textBox_Transmittance.Size = new System.Drawing.Size(114, 20);
            this.textBox_Transmittance.TabIndex = 42;
            this.textBox_Transmittance.TextChanged += new System.EventHandler(this.txt_trans_TextChanged);
            // 
            // button_AddMaterial
            // 
            this.button_AddMaterial.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_AddMaterial.FlatAppearance.BorderColor = System.Drawing.Color.Blue;
            this.button_AddMaterial.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_AddMaterial.Location = new System.Drawing.Point(15, 562);
            this.button_AddMaterial.Name = "button_AddMaterial";
            this.button_AddMaterial.Size = new System.Drawing.Size(76, 23);
            this.button_AddMaterial.TabIndex = 40;
            this.button_AddMaterial.Text = "Add";
            this.button_AddMaterial.UseVisualStyleBackColor = true;
            this.button_AddMaterial.Click += new System.EventHandler(this.button_AddMaterial_Click);
            // 
            // label_RefractiveIndex
            // 
            this.label_RefractiveIndex.AutoSize = true;
            this.label_RefractiveIndex.Location = new System.Drawing.Point(6, 70);
            this.label_RefractiveIndex.Name = "label_RefractiveIndex";
            this.label_RefractiveIndex.Size = new System.Drawing.Size(87, 13);
            this.label_RefractiveIndex.TabIndex = 39;
            this.label_RefractiveIndex.Text = "Refractive index:";
            // 
            // textBox_RefractiveIndex
            // 
            this.textBox_RefractiveIndex.Location = new System.Drawing.Point(132, 67);
            this.textBox_RefractiveIndex.Name = "textBox_RefractiveIndex";
            this.textBox_RefractiveIndex.Size = new System.Drawing.Size(114, 20);
            this.textBox_RefractiveIndex.TabIndex = 38;
            this.textBox_RefractiveIndex.TextChanged += new System.EventHandler(this.txt_RefractIndx_TextChanged);
            // 
            // label_Reflectivity
            // 
            this.label_Reflectivity.AutoSize = true;
            this.label_Reflectivity.Location = new System.Drawing.Point(6, 16);
            this.label_Reflectivity.Name = "label_Reflectivity";
            this.label_Reflectivity.Size = new System.Drawing.Size(112, 13);
            this.label_Reflectivity.TabIndex = 35;
            this.label_Reflectivity.Text = "Reflectance (R, G, B):";
            // 
            // textBox_Reflectivity
            // 
            this.textBox_Reflectivity.Location = new System.Drawing.Point(132, 13);
            this.textBox_Reflectivity.Name = "textBox_Reflectivity";
            this.textBox_Reflectivity.Size = new System.Drawing.Size(114, 20);
            this.textBox_Reflectivity.TabIndex = 34;
            this.textBox_Reflectivity.TextChanged += new System.EventHandler(this.txt_refl_TextChanged);
            // 
            // comboBox_MaterialTypes
            // 
            this.comboBox_MaterialTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_MaterialTypes.FormattingEnabled = true;
            this.comboBox_MaterialTypes.Location = new System.Drawing.Point(144, 86);
            this.comboBox_MaterialTypes.Name = "comboBox_MaterialTypes";
            this.comboBox_MaterialTypes.Size = new System.Drawing.Size(123, 21);
            this.comboBox_MaterialTypes.TabIndex = 31;
            this.comboBox_MaterialTypes.SelectedIndexChanged += new System.EventHandler(this.comboBox_MaterialTypes_SelectedIndexChanged);
            // 
            // label33
            // 
            this.label33.AutoSize = true;
            this.label33.Location = new System.Drawing.Point(104, 89);
            this.label33.Name = "label33";
            this.label33.Size = new System.Drawing.Size(34, 13);
            this.label33.TabIndex = 30;
            this.label33.Text = "Type:";
            // 
            // richTextBox1
            // 
            this.richTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.richTextBox1.Location = new System.Drawing.Point(6, 357);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.Size = new System.Drawing.Size(470, 193);
            this.richTextBox1.TabIndex = 35;
            this.richTextBox1.Text = "";
            // 
            // label_RenderingStatus
            // 
            this.label_RenderingStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label_RenderingStatus.AutoSize = true;
            this.label_RenderingStatus.Location = new System.Drawing.Point(544, 245);
            this.label_RenderingStatus.Name = "label_RenderingStatus";
            this.label_RenderingStatus.Size = new System.Drawing.Size(0, 13);
            this.label_RenderingStatus.TabIndex = 63;
            // 
            // treeView1
            // 
            this.treeView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeView1.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeView1.ItemHeight = 24;
            this.treeView1.Location = new System.Drawing.Point(3, 3);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(251, 603);
            this.treeView1.TabIndex = 64;
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.treeView1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(742, 609);
            this.panel1.TabIndex = 65;
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel2.Controls.Add(this.groupBox1);
            this.panel2.Controls.Add(this.button_export);
            this.panel2.Controls.Add(this.btn_BSDFXmlpath);
            this.panel2.Controls.Add(this.comboBox_group);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.button_del);
            this.panel2.Controls.Add(this.picturebox_image);
            this.panel2.Controls.Add(this.richTextBox1);
            this.panel2.Controls.Add(this.label31);
            this.panel2.Controls.Add(this.comboBox_MaterialTypes);
            this.panel2.Controls.Add(this.textBox_Name);
            this.panel2.Controls.Add(this.label33);
            this.panel2.Controls.Add(this.button_UpdateMaterial);
            this.panel2.Controls.Add(this.button_AddMaterial);
            this.panel2.Location = new System.Drawing.Point(260, 3);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(479, 603);
            this.panel2.TabIndex = 65;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.groupBox_AnnualTree);
            this.groupBox1.Controls.Add(this.label_DiffuseTransmittance);
            this.groupBox1.Controls.Add(this.textBox_DiffuseTransmittance);
            this.groupBox1.Controls.Add(this.textBox_Transmittance);
            this.groupBox1.Controls.Add(this.label_TransmittedSpecularity);
            this.groupBox1.Controls.Add(this.label_Transmissivity);
            this.groupBox1.Controls.Add(this.textBox_TransmittedSpecularity);
            this.groupBox1.Controls.Add(this.textBox_Transmissivity);
            this.groupBox1.Controls.Add(this.textBox_Specularity);
            this.groupBox1.Controls.Add(this.label_Roughness);
            this.groupBox1.Controls.Add(this.label_Specularity);
            this.groupBox1.Controls.Add(this.textBox_Roughness);
            this.groupBox1.Controls.Add(this.label_Transmittance);
            this.groupBox1.Controls.Add(this.label_RefractiveIndex);
            this.groupBox1.Controls.Add(this.textBox_RefractiveIndex);
            this.groupBox1.Controls.Add(this.label_Reflectivity);
            this.groupBox1.Controls.Add(this.textBox_Reflectivity);
            this.groupBox1.Location = new System.Drawing.Point(9, 113);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(261, 238);
            this.groupBox1.TabIndex = 67;
            this.groupBox1.TabStop = false;
            // 
            // groupBox_AnnualTree
            // 
            this.groupBox_AnnualTree.Controls.Add(this.groupBox3);
            this.groupBox_AnnualTree.Controls.Add(this.groupBox2);
            this.groupBox_AnnualTree.Controls.Add(this.label3);
            this.groupBox_AnnualTree.Location = new System.Drawing.Point(3, 9);
            this.groupBox_AnnualTree.Name = "groupBox_AnnualTree";
            this.groupBox_AnnualTree.Size = new System.Drawing.Size(255, 214);
            this.groupBox_AnnualTree.TabIndex = 74;
            this.groupBox_AnnualTree.TabStop = false;
            this.groupBox_AnnualTree.Text = "Annual";
            // 
            // label_WinterReflectance
            // 
            this.label_WinterReflectance.AutoSize = true;
            this.label_WinterReflectance.Location = new System.Drawing.Point(16, 81);
            this.label_WinterReflectance.Name = "label_WinterReflectance";
            this.label_WinterReflectance.Size = new System.Drawing.Size(38, 13);
            this.label_WinterReflectance.TabIndex = 73;
            this.label_WinterReflectance.Text = "Winter";
            // 
            // label_SummerReflectance
            // 
            this.label_SummerReflectance.AutoSize = true;
            this.label_SummerReflectance.Location = new System.Drawing.Point(16, 64);
            this.label_SummerReflectance.Name = "label_SummerReflectance";
            this.label_SummerReflectance.Size = new System.Drawing.Size(45, 13);
            this.label_SummerReflectance.TabIndex = 72;
            this.label_SummerReflectance.Text = "Summer";
            // 
            // comboBox_SummerMaterial
            // 
            this.comboBox_SummerMaterial.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_SummerMaterial.FormattingEnabled = true;
            this.comboBox_SummerMaterial.Location = new System.Drawing.Point(17, 16);
            this.comboBox_SummerMaterial.Name = "comboBox_SummerMaterial";
            this.comboBox_SummerMaterial.Size = new System.Drawing.Size(168, 21);
            this.comboBox_SummerMaterial.TabIndex = 68;
            this.comboBox_SummerMaterial.SelectedIndexChanged += new System.EventHandler(this.comboBox_SummerMaterial_SelectedIndexChanged);
            // 
            // comboBox_WinterMaterial
            // 
            this.comboBox_WinterMaterial.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_WinterMaterial.FormattingEnabled = true;
            this.comboBox_WinterMaterial.Location = new System.Drawing.Point(17, 23);
            this.comboBox_WinterMaterial.Name = "comboBox_WinterMaterial";
            this.comboBox_WinterMaterial.Size = new System.Drawing.Size(168, 21);
            this.comboBox_WinterMaterial.TabIndex = 70;
            this.comboBox_WinterMaterial.SelectedIndexChanged += new System.EventHandler(this.comboBox_WinterMaterial_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(10, 91);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(38, 13);
            this.label3.TabIndex = 71;
            this.label3.Text = "Winter";
            // 
            // label_DiffuseTransmittance
            // 
            this.label_DiffuseTransmittance.AutoSize = true;
            this.label_DiffuseTransmittance.Location = new System.Drawing.Point(6, 153);
            this.label_DiffuseTransmittance.Name = "label_DiffuseTransmittance";
            this.label_DiffuseTransmittance.Size = new System.Drawing.Size(113, 13);
            this.label_DiffuseTransmittance.TabIndex = 51;
            this.label_DiffuseTransmittance.Text = "Diffuse Transmittance:";
            // 
            // textBox_DiffuseTransmittance
            // 
            this.textBox_DiffuseTransmittance.Location = new System.Drawing.Point(132, 150);
            this.textBox_DiffuseTransmittance.Name = "textBox_DiffuseTransmittance";
            this.textBox_DiffuseTransmittance.Size = new System.Drawing.Size(114, 20);
            this.textBox_DiffuseTransmittance.TabIndex = 50;
            // 
            // button_export
            // 
            this.button_export.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_export.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_export.Location = new System.Drawing.Point(390, 560);
            this.button_export.Name = "button_export";
            this.button_export.Size = new System.Drawing.Size(75, 23);
            this.button_export.TabIndex = 66;
            this.button_export.Text = "Export";
            this.button_export.UseVisualStyleBackColor = true;
            this.button_export.Click += new System.EventHandler(this.button_export_Click);
            // 
            // comboBox_group
            // 
            this.comboBox_group.FormattingEnabled = true;
            this.comboBox_group.Location = new System.Drawing.Point(87, 15);
            this.comboBox_group.Name = "comboBox_group";
            this.comboBox_group.Size = new System.Drawing.Size(180, 21);
            this.comboBox_group.TabIndex = 61;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(42, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(39, 13);
            this.label1.TabIndex = 60;
            this.label1.Text = "Group:";
            // 
            // picturebox_image
            // 
            this.picturebox_image.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.picturebox_image.Location = new System.Drawing.Point(276, 3);
            this.picturebox_image.Name = "picturebox_image";
            this.picturebox_image.Size = new System.Drawing.Size(200, 200);
            this.picturebox_image.TabIndex = 34;
            this.picturebox_image.TabStop = false;
            // 
            // materialDetailsBindingSource
            // 
            this.materialDetailsBindingSource.DataSource = typeof(DrasaVan.DataAccessLayer.Framework.Materials.MaterialDetails);
            // 
            // label_SummerTransmittance
            // 
            this.label_SummerTransmittance.AutoSize = true;
            this.label_SummerTransmittance.Location = new System.Drawing.Point(17, 44);
            this.label_SummerTransmittance.Name = "label_SummerTransmittance";
            this.label_SummerTransmittance.Size = new System.Drawing.Size(45, 13);
            this.label_SummerTransmittance.TabIndex = 74;
            this.label_SummerTransmittance.Text = "Summer";
            // 
            // label_WinterTransmittance
            // 
            this.label_WinterTransmittance.AutoSize = true;
            this.label_WinterTransmittance.Location = new System.Drawing.Point(16, 57);
            this.label_WinterTransmittance.Name = "label_WinterTransmittance";
            this.label_WinterTransmittance.Size = new System.Drawing.Size(38, 13);
            this.label_WinterTransmittance.TabIndex = 75;
            this.label_WinterTransmittance.Text = "Winter";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.comboBox_SummerMaterial);
            this.groupBox2.Controls.Add(this.label_SummerReflectance);
            this.groupBox2.Controls.Add(this.label_SummerTransmittance);
            this.groupBox2.Location = new System.Drawing.Point(13, 14);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(230, 90);
            this.groupBox2.TabIndex = 76;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Summer";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.comboBox_WinterMaterial);
            this.groupBox3.Controls.Add(this.label_WinterReflectance);
            this.groupBox3.Controls.Add(this.label_WinterTransmittance);
            this.groupBox3.Location = new System.Drawing.Point(13, 107);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(230, 101);
            this.groupBox3.TabIndex = 77;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Winter";
            // 
            // MaterialLibraryCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label_RenderingStatus);
            this.Name = "MaterialLibraryCtrl";
            this.Size = new System.Drawing.Size(742, 609);
            this.Load += new System.EventHandler(this.MaterialLibraryCtrl_Load);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox_AnnualTree.ResumeLayout(false);
            this.groupBox_AnnualTree.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picturebox_image)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.materialDetailsBindingSource)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.TextBox textBox_Name;
        private System.Windows.Forms.Button btn_BSDFXmlpath;
        private System.Windows.Forms.Label label_Transmissivity;
        private System.Windows.Forms.TextBox textBox_Transmissivity;
        private System.Windows.Forms.Button button_UpdateMaterial;
        private System.Windows.Forms.Label label_Specularity;
        private System.Windows.Forms.TextBox textBox_Specularity;
        private System.Windows.Forms.Label label_TransmittedSpecularity;
        private System.Windows.Forms.TextBox textBox_TransmittedSpecularity;
        private System.Windows.Forms.Label label_Roughness;
        private System.Windows.Forms.TextBox textBox_Roughness;
        private System.Windows.Forms.Label label_Transmittance;
        private System.Windows.Forms.TextBox textBox_Transmittance;
        private System.Windows.Forms.Button button_AddMaterial;
        private System.Windows.Forms.Label label_RefractiveIndex;
        private System.Windows.Forms.TextBox textBox_RefractiveIndex;
        private System.Windows.Forms.Label label_Reflectivity;
        private System.Windows.Forms.TextBox textBox_Reflectivity;
        private System.Windows.Forms.ComboBox comboBox_MaterialTypes;
        private System.Windows.Forms.Label label33;
        private System.Windows.Forms.BindingSource materialDetailsBindingSource;
        private System.Windows.Forms.Button button_del;
        private System.Windows.Forms.PictureBox picturebox_image;
        private System.Windows.Forms.RichTextBox richTextBox1;
        private System.Windows.Forms.Label label_RenderingStatus;
        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.ComboBox comboBox_group;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button_export;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label_DiffuseTransmittance;
        private System.Windows.Forms.TextBox textBox_DiffuseTransmittance;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox comboBox_WinterMaterial;
        private System.Windows.Forms.ComboBox comboBox_SummerMaterial;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.GroupBox groupBox_AnnualTree;
        private System.Windows.Forms.Label label_WinterReflectance;
        private System.Windows.Forms.Label label_SummerReflectance;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label_WinterTransmittance;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label_SummerTransmittance;

    }
}
