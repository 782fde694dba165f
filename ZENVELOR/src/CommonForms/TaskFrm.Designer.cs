namespace ZENVELOR.CommonForms
{
    partial class TaskFrm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.tabAsset = new System.Windows.Forms.TabPage();
            this.button_CancelConversion = new System.Windows.Forms.Button();
            this.comboBox_ServiceNodeType = new System.Windows.Forms.ComboBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.checkBox_ConvertGPU = new System.Windows.Forms.CheckBox();
            this.textBox_log = new System.Windows.Forms.RichTextBox();
            this.checkBox_ModelPlanview = new System.Windows.Forms.CheckBox();
            this.checkBox_ConvertRadiance = new System.Windows.Forms.CheckBox();
            this.checkBox_CreateProposed = new System.Windows.Forms.CheckBox();
            this.button_Convert = new System.Windows.Forms.Button();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.dgvAsset = new System.Windows.Forms.DataGridView();
            this.status = new System.Windows.Forms.DataGridViewImageColumn();
            this.group = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.convert = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.auto = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.filename = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.convertDetailsBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.tabTask = new System.Windows.Forms.TabPage();
            this.label11 = new System.Windows.Forms.Label();
            this.comboBox_RenderingMethod = new System.Windows.Forms.ComboBox();
            this.button_AddAllFacadeGroups = new System.Windows.Forms.Button();
            this.button_deleteRow = new System.Windows.Forms.Button();
            this.grpGrps = new System.Windows.Forms.GroupBox();
            this.comboBox_RenderGroup = new System.Windows.Forms.ComboBox();
            this.label_ModelGroups = new System.Windows.Forms.Label();
            this.label_RenderingGroups = new System.Windows.Forms.Label();
            this.comboBox_ModelGroup = new System.Windows.Forms.ComboBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.button_Run = new System.Windows.Forms.Button();
            this.dgvTasks = new System.Windows.Forms.DataGridView();
            this.imgStatus = new System.Windows.Forms.DataGridViewImageColumn();
            this.Calculation = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ModelGroup = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.RenderingGroup = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Regulation1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.RenderingMethod = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Count = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Progress = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CalcElapsedtime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TaskGridStatus = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AddedDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.taskDetailsBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.button_AddToList = new System.Windows.Forms.Button();
            this.groupBox_Calculation = new System.Windows.Forms.GroupBox();
            this.rdbtn_DI = new System.Windows.Forms.RadioButton();
            this.rdbtn_SGA = new System.Windows.Forms.RadioButton();
            this.rdbtn_PointInTime = new System.Windows.Forms.RadioButton();
            this.rdbtn_UDI = new System.Windows.Forms.RadioButton();
            this.rdbtn_SE = new System.Windows.Forms.RadioButton();
            this.rdbtn_View = new System.Windows.Forms.RadioButton();
            this.rdbtn_ASE = new System.Windows.Forms.RadioButton();
            this.rdbtn_DF = new System.Windows.Forms.RadioButton();
            this.rdbtn_APSH = new System.Windows.Forms.RadioButton();
            this.rdbtn_VSC = new System.Windows.Forms.RadioButton();
            this.rdbtn_SDA = new System.Windows.Forms.RadioButton();
            this.rdbtn_Solar = new System.Windows.Forms.RadioButton();
            this.rdbtn_DD = new System.Windows.Forms.RadioButton();
            this.rdbtn_SUNPATH = new System.Windows.Forms.RadioButton();
            this.rdbtn_Spot = new System.Windows.Forms.RadioButton();
            this.rdbtn_AMENITY = new System.Windows.Forms.RadioButton();
            this.rdbtn_ROL = new System.Windows.Forms.RadioButton();
            this.rdbtn_ADF = new System.Windows.Forms.RadioButton();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.dataGridViewImageColumn1 = new System.Windows.Forms.DataGridViewImageColumn();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tabAsset.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvAsset)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.convertDetailsBindingSource)).BeginInit();
            this.tabTask.SuspendLayout();
            this.grpGrps.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvTasks)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.taskDetailsBindingSource)).BeginInit();
            this.groupBox_Calculation.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // tabAsset
            // 
            this.tabAsset.Controls.Add(this.button_CancelConversion);
            this.tabAsset.Controls.Add(this.comboBox_ServiceNodeType);
            this.tabAsset.Controls.Add(this.groupBox2);
            this.tabAsset.Controls.Add(this.button_Convert);
            this.tabAsset.Controls.Add(this.groupBox4);
            this.tabAsset.Location = new System.Drawing.Point(4, 22);
            this.tabAsset.Name = "tabAsset";
            this.tabAsset.Padding = new System.Windows.Forms.Padding(3);
            this.tabAsset.Size = new System.Drawing.Size(725, 590);
            this.tabAsset.TabIndex = 1;
            this.tabAsset.Text = "Asset";
            this.tabAsset.UseVisualStyleBackColor = true;
            // 
            // button_CancelConversion
            // 
            this.button_CancelConversion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_CancelConversion.Location = new System.Drawing.Point(515, 561);
            this.button_CancelConversion.Name = "button_CancelConversion";
            this.button_CancelConversion.Size = new System.Drawing.Size(108, 23);
            this.button_CancelConversion.TabIndex = 43;
            this.button_CancelConversion.Text = "Cancel Conversion";
            this.button_CancelConversion.UseVisualStyleBackColor = true;
            this.button_CancelConversion.Visible = false;
            this.button_CancelConversion.Click += new System.EventHandler(this.button_CancelConversion_Click);
            // 
            // comboBox_ServiceNodeType
            // 
            this.comboBox_ServiceNodeType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.comboBox_ServiceNodeType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_ServiceNodeType.FormattingEnabled = true;
            this.comboBox_ServiceNodeType.Location = new System.Drawing.Point(6, 562);
            this.comboBox_ServiceNodeType.Name = "comboBox_ServiceNodeType";
            this.comboBox_ServiceNodeType.Size = new System.Drawing.Size(100, 21);
            this.comboBox_ServiceNodeType.TabIndex = 42;
            this.comboBox_ServiceNodeType.Visible = false;
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.checkBox_ConvertGPU);
            this.groupBox2.Controls.Add(this.textBox_log);
            this.groupBox2.Controls.Add(this.checkBox_ModelPlanview);
            this.groupBox2.Controls.Add(this.checkBox_ConvertRadiance);
            this.groupBox2.Controls.Add(this.checkBox_CreateProposed);
            this.groupBox2.Location = new System.Drawing.Point(6, 270);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(713, 286);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Conversion Options";
            // 
            // checkBox_ConvertGPU
            // 
            this.checkBox_ConvertGPU.AutoSize = true;
            this.checkBox_ConvertGPU.Location = new System.Drawing.Point(180, 28);
            this.checkBox_ConvertGPU.Name = "checkBox_ConvertGPU";
            this.checkBox_ConvertGPU.Size = new System.Drawing.Size(133, 17);
            this.checkBox_ConvertGPU.TabIndex = 17;
            this.checkBox_ConvertGPU.Text = "Convert to GPU format";
            this.checkBox_ConvertGPU.UseVisualStyleBackColor = true;
            this.checkBox_ConvertGPU.CheckedChanged += new System.EventHandler(this.checkBox_ConvertGPU_CheckedChanged);
            // 
            // textBox_log
            // 
            this.textBox_log.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_log.Location = new System.Drawing.Point(6, 50);
            this.textBox_log.Name = "textBox_log";
            this.textBox_log.ReadOnly = true;
            this.textBox_log.Size = new System.Drawing.Size(701, 230);
            this.textBox_log.TabIndex = 16;
            this.textBox_log.Text = "";
            // 
            // checkBox_ModelPlanview
            // 
            this.checkBox_ModelPlanview.AutoSize = true;
            this.checkBox_ModelPlanview.Location = new System.Drawing.Point(353, 28);
            this.checkBox_ModelPlanview.Name = "checkBox_ModelPlanview";
            this.checkBox_ModelPlanview.Size = new System.Drawing.Size(137, 17);
            this.checkBox_ModelPlanview.TabIndex = 15;
            this.checkBox_ModelPlanview.Text = "Model plan view image ";
            this.checkBox_ModelPlanview.UseVisualStyleBackColor = true;
            this.checkBox_ModelPlanview.CheckedChanged += new System.EventHandler(this.checkBox_ModelPlanview_CheckedChanged);
            // 
            // checkBox_ConvertRadiance
            // 
            this.checkBox_ConvertRadiance.AutoSize = true;
            this.checkBox_ConvertRadiance.Location = new System.Drawing.Point(19, 28);
            this.checkBox_ConvertRadiance.Margin = new System.Windows.Forms.Padding(2);
            this.checkBox_ConvertRadiance.Name = "checkBox_ConvertRadiance";
            this.checkBox_ConvertRadiance.Size = new System.Drawing.Size(156, 17);
            this.checkBox_ConvertRadiance.TabIndex = 14;
            this.checkBox_ConvertRadiance.Text = "Convert to Radiance format";
            this.checkBox_ConvertRadiance.UseVisualStyleBackColor = true;
            this.checkBox_ConvertRadiance.CheckedChanged += new System.EventHandler(this.checkBox_ConvertRadiance_CheckedChanged);
            // 
            // checkBox_CreateProposed
            // 
            this.checkBox_CreateProposed.AutoSize = true;
            this.checkBox_CreateProposed.Location = new System.Drawing.Point(495, 28);
            this.checkBox_CreateProposed.Margin = new System.Windows.Forms.Padding(2);
            this.checkBox_CreateProposed.Name = "checkBox_CreateProposed";
            this.checkBox_CreateProposed.Size = new System.Drawing.Size(174, 17);
            this.checkBox_CreateProposed.TabIndex = 9;
            this.checkBox_CreateProposed.Text = "Auto create PROPOSED group";
            this.checkBox_CreateProposed.UseVisualStyleBackColor = true;
            this.checkBox_CreateProposed.CheckedChanged += new System.EventHandler(this.checkBox_CreateProposed_CheckedChanged);
            // 
            // button_Convert
            // 
            this.button_Convert.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Convert.Location = new System.Drawing.Point(637, 561);
            this.button_Convert.Margin = new System.Windows.Forms.Padding(2);
            this.button_Convert.Name = "button_Convert";
            this.button_Convert.Size = new System.Drawing.Size(82, 23);
            this.button_Convert.TabIndex = 2;
            this.button_Convert.Text = "Convert";
            this.button_Convert.UseVisualStyleBackColor = true;
            this.button_Convert.Click += new System.EventHandler(this.button_Convert_Click);
            // 
            // groupBox4
            // 
            this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox4.Controls.Add(this.dgvAsset);
            this.groupBox4.Location = new System.Drawing.Point(6, 6);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(713, 258);
            this.groupBox4.TabIndex = 1;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Details";
            // 
            // dgvAsset
            // 
            this.dgvAsset.AllowUserToAddRows = false;
            this.dgvAsset.AllowUserToDeleteRows = false;
            this.dgvAsset.AllowUserToResizeRows = false;
            this.dgvAsset.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvAsset.AutoGenerateColumns = false;
            this.dgvAsset.BackgroundColor = System.Drawing.SystemColors.Info;
            this.dgvAsset.CausesValidation = false;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvAsset.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dgvAsset.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvAsset.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.status,
            this.group,
            this.convert,
            this.auto,
            this.filename});
            this.dgvAsset.DataSource = this.convertDetailsBindingSource;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvAsset.DefaultCellStyle = dataGridViewCellStyle2;
            this.dgvAsset.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dgvAsset.Location = new System.Drawing.Point(6, 16);
            this.dgvAsset.Name = "dgvAsset";
            this.dgvAsset.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvAsset.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dgvAsset.RowHeadersVisible = false;
            this.dgvAsset.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvAsset.Size = new System.Drawing.Size(701, 236);
            this.dgvAsset.TabIndex = 0;
            this.dgvAsset.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGrdAsst_CellContentClick);
            this.dgvAsset.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGrdAsst_CellValueChanged);
            // 
            // status
            // 
            this.status.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.status.DataPropertyName = "Status";
            this.status.HeaderText = "";
            this.status.Name = "status";
            this.status.Width = 20;
            // 
            // group
            // 
            this.group.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.group.DataPropertyName = "Group";
            this.group.HeaderText = "Group";
            this.group.Name = "group";
            this.group.ReadOnly = true;
            this.group.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // convert
            // 
            this.convert.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.convert.DataPropertyName = "Convert";
            this.convert.FillWeight = 25F;
            this.convert.HeaderText = "Convert";
            this.convert.Name = "convert";
            this.convert.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.convert.Width = 50;
            // 
            // auto
            // 
            this.auto.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.auto.DataPropertyName = "Auto";
            this.auto.FillWeight = 25F;
            this.auto.HeaderText = "Auto";
            this.auto.Name = "auto";
            this.auto.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.auto.Width = 50;
            // 
            // filename
            // 
            this.filename.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.filename.DataPropertyName = "Filename";
            this.filename.HeaderText = "Filename";
            this.filename.Name = "filename";
            this.filename.ReadOnly = true;
            this.filename.Visible = false;
            // 
            // convertDetailsBindingSource
            // 
            this.convertDetailsBindingSource.DataSource = typeof(DrasaVan.DataAccessLayer.Framework.ConvertDetails);
            // 
            // tabTask
            // 
            this.tabTask.Controls.Add(this.label11);
            this.tabTask.Controls.Add(this.comboBox_RenderingMethod);
            this.tabTask.Controls.Add(this.button_AddAllFacadeGroups);
            this.tabTask.Controls.Add(this.button_deleteRow);
            this.tabTask.Controls.Add(this.grpGrps);
            this.tabTask.Controls.Add(this.groupBox3);
            this.tabTask.Controls.Add(this.button_AddToList);
            this.tabTask.Controls.Add(this.groupBox_Calculation);
            this.tabTask.Location = new System.Drawing.Point(4, 22);
            this.tabTask.Name = "tabTask";
            this.tabTask.Padding = new System.Windows.Forms.Padding(3);
            this.tabTask.Size = new System.Drawing.Size(725, 590);
            this.tabTask.TabIndex = 0;
            this.tabTask.Text = "Tasks";
            this.tabTask.UseVisualStyleBackColor = true;
            // 
            // label11
            // 
            this.label11.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(491, 211);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(95, 13);
            this.label11.TabIndex = 74;
            this.label11.Text = "Rendering Method";
            // 
            // comboBox_RenderingMethod
            // 
            this.comboBox_RenderingMethod.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_RenderingMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_RenderingMethod.FormattingEnabled = true;
            this.comboBox_RenderingMethod.Location = new System.Drawing.Point(592, 208);
            this.comboBox_RenderingMethod.Name = "comboBox_RenderingMethod";
            this.comboBox_RenderingMethod.Size = new System.Drawing.Size(121, 21);
            this.comboBox_RenderingMethod.TabIndex = 73;
            this.comboBox_RenderingMethod.SelectedIndexChanged += new System.EventHandler(this.comboBox_RenderingMethod_SelectedIndexChanged);
            // 
            // button_AddAllFacadeGroups
            // 
            this.button_AddAllFacadeGroups.Location = new System.Drawing.Point(98, 208);
            this.button_AddAllFacadeGroups.Name = "button_AddAllFacadeGroups";
            this.button_AddAllFacadeGroups.Size = new System.Drawing.Size(135, 23);
            this.button_AddAllFacadeGroups.TabIndex = 5;
            this.button_AddAllFacadeGroups.Text = "Add All Facade Groups";
            this.button_AddAllFacadeGroups.UseVisualStyleBackColor = true;
            this.button_AddAllFacadeGroups.Click += new System.EventHandler(this.button_AddAllFacadeGroups_Click);
            // 
            // button_deleteRow
            // 
            this.button_deleteRow.Location = new System.Drawing.Point(243, 208);
            this.button_deleteRow.Name = "button_deleteRow";
            this.button_deleteRow.Size = new System.Drawing.Size(118, 23);
            this.button_deleteRow.TabIndex = 4;
            this.button_deleteRow.Text = "Delete Selected";
            this.button_deleteRow.UseVisualStyleBackColor = true;
            this.button_deleteRow.Click += new System.EventHandler(this.button_deleteRow_Click);
            // 
            // grpGrps
            // 
            this.grpGrps.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpGrps.Controls.Add(this.comboBox_RenderGroup);
            this.grpGrps.Controls.Add(this.label_ModelGroups);
            this.grpGrps.Controls.Add(this.label_RenderingGroups);
            this.grpGrps.Controls.Add(this.comboBox_ModelGroup);
            this.grpGrps.Location = new System.Drawing.Point(6, 93);
            this.grpGrps.Name = "grpGrps";
            this.grpGrps.Size = new System.Drawing.Size(713, 50);
            this.grpGrps.TabIndex = 1;
            this.grpGrps.TabStop = false;
            this.grpGrps.Text = "Groups";
            // 
            // comboBox_RenderGroup
            // 
            this.comboBox_RenderGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_RenderGroup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_RenderGroup.FormattingEnabled = true;
            this.comboBox_RenderGroup.Location = new System.Drawing.Point(591, 19);
            this.comboBox_RenderGroup.Name = "comboBox_RenderGroup";
            this.comboBox_RenderGroup.Size = new System.Drawing.Size(115, 21);
            this.comboBox_RenderGroup.TabIndex = 1;
            this.comboBox_RenderGroup.SelectedIndexChanged += new System.EventHandler(this.comboBox_RenderGroup_SelectedIndexChanged);
            // 
            // label_ModelGroups
            // 
            this.label_ModelGroups.AutoSize = true;
            this.label_ModelGroups.Location = new System.Drawing.Point(6, 22);
            this.label_ModelGroups.Name = "label_ModelGroups";
            this.label_ModelGroups.Size = new System.Drawing.Size(71, 13);
            this.label_ModelGroups.TabIndex = 0;
            this.label_ModelGroups.Text = "Model groups";
            // 
            // label_RenderingGroups
            // 
            this.label_RenderingGroups.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label_RenderingGroups.AutoSize = true;
            this.label_RenderingGroups.Location = new System.Drawing.Point(494, 22);
            this.label_RenderingGroups.Name = "label_RenderingGroups";
            this.label_RenderingGroups.Size = new System.Drawing.Size(91, 13);
            this.label_RenderingGroups.TabIndex = 1;
            this.label_RenderingGroups.Text = "Rendering groups";
            // 
            // comboBox_ModelGroup
            // 
            this.comboBox_ModelGroup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_ModelGroup.FormattingEnabled = true;
            this.comboBox_ModelGroup.Location = new System.Drawing.Point(83, 19);
            this.comboBox_ModelGroup.Name = "comboBox_ModelGroup";
            this.comboBox_ModelGroup.Size = new System.Drawing.Size(189, 21);
            this.comboBox_ModelGroup.TabIndex = 0;
            // 
            // groupBox3
            // 
            this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox3.Controls.Add(this.button_Run);
            this.groupBox3.Controls.Add(this.dgvTasks);
            this.groupBox3.Location = new System.Drawing.Point(6, 237);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(714, 347);
            this.groupBox3.TabIndex = 3;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Task List";
            // 
            // button_Run
            // 
            this.button_Run.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Run.Location = new System.Drawing.Point(632, 318);
            this.button_Run.Name = "button_Run";
            this.button_Run.Size = new System.Drawing.Size(75, 23);
            this.button_Run.TabIndex = 1;
            this.button_Run.Text = "Run";
            this.button_Run.UseVisualStyleBackColor = true;
            this.button_Run.Click += new System.EventHandler(this.button_Run_Click);
            // 
            // dgvTasks
            // 
            this.dgvTasks.AllowUserToAddRows = false;
            this.dgvTasks.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvTasks.AutoGenerateColumns = false;
            this.dgvTasks.BackgroundColor = System.Drawing.SystemColors.Info;
            this.dgvTasks.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvTasks.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle4;
            this.dgvTasks.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvTasks.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.imgStatus,
            this.Calculation,
            this.ModelGroup,
            this.RenderingGroup,
            this.Regulation1,
            this.RenderingMethod,
            this.Count,
            this.Progress,
            this.CalcElapsedtime,
            this.TaskGridStatus,
            this.AddedDate});
            this.dgvTasks.DataSource = this.taskDetailsBindingSource;
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle5.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle5.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle5.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle5.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle5.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvTasks.DefaultCellStyle = dataGridViewCellStyle5;
            this.dgvTasks.Location = new System.Drawing.Point(7, 15);
            this.dgvTasks.Margin = new System.Windows.Forms.Padding(2);
            this.dgvTasks.Name = "dgvTasks";
            this.dgvTasks.ReadOnly = true;
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle6.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle6.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle6.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle6.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle6.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvTasks.RowHeadersDefaultCellStyle = dataGridViewCellStyle6;
            this.dgvTasks.RowHeadersWidth = 15;
            this.dgvTasks.Size = new System.Drawing.Size(698, 293);
            this.dgvTasks.TabIndex = 0;
            // 
            // imgStatus
            // 
            this.imgStatus.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.imgStatus.DataPropertyName = "StatusImage";
            this.imgStatus.HeaderText = "";
            this.imgStatus.Name = "imgStatus";
            this.imgStatus.ReadOnly = true;
            this.imgStatus.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.imgStatus.Width = 5;
            // 
            // Calculation
            // 
            this.Calculation.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.Calculation.DataPropertyName = "CalculationType";
            this.Calculation.HeaderText = "Calculation";
            this.Calculation.Name = "Calculation";
            this.Calculation.ReadOnly = true;
            this.Calculation.Width = 84;
            // 
            // ModelGroup
            // 
            this.ModelGroup.DataPropertyName = "ModelGroup";
            this.ModelGroup.HeaderText = "Model Group";
            this.ModelGroup.Name = "ModelGroup";
            this.ModelGroup.ReadOnly = true;
            this.ModelGroup.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ModelGroup.Width = 95;
            // 
            // RenderingGroup
            // 
            this.RenderingGroup.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.RenderingGroup.DataPropertyName = "RenderingGroup";
            this.RenderingGroup.HeaderText = "Render Group";
            this.RenderingGroup.Name = "RenderingGroup";
            this.RenderingGroup.ReadOnly = true;
            this.RenderingGroup.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.RenderingGroup.Width = 99;
            // 
            // Regulation1
            // 
            this.Regulation1.DataPropertyName = "RegulationName";
            this.Regulation1.HeaderText = "Regulation";
            this.Regulation1.Name = "Regulation1";
            this.Regulation1.ReadOnly = true;
            this.Regulation1.Width = 90;
            // 
            // RenderingMethod
            // 
            this.RenderingMethod.DataPropertyName = "RenderingMethodName";
            this.RenderingMethod.HeaderText = "RenderingMethod";
            this.RenderingMethod.Name = "RenderingMethod";
            this.RenderingMethod.ReadOnly = true;
            // 
            // Count
            // 
            this.Count.DataPropertyName = "Count";
            this.Count.HeaderText = "Count";
            this.Count.Name = "Count";
            this.Count.ReadOnly = true;
            this.Count.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.Count.Width = 50;
            // 
            // Progress
            // 
            this.Progress.DataPropertyName = "Progress";
            this.Progress.HeaderText = "Progress";
            this.Progress.Name = "Progress";
            this.Progress.ReadOnly = true;
            this.Progress.Visible = false;
            this.Progress.Width = 65;
            // 
            // CalcElapsedtime
            // 
            this.CalcElapsedtime.DataPropertyName = "CalcElapsedtime";
            this.CalcElapsedtime.HeaderText = "Calc Time";
            this.CalcElapsedtime.Name = "CalcElapsedtime";
            this.CalcElapsedtime.ReadOnly = true;
            this.CalcElapsedtime.Width = 78;
            // 
            // TaskGridStatus
            // 
            this.TaskGridStatus.DataPropertyName = "Status";
            this.TaskGridStatus.HeaderText = "Status";
            this.TaskGridStatus.Name = "TaskGridStatus";
            this.TaskGridStatus.ReadOnly = true;
            this.TaskGridStatus.Width = 75;
            // 
            // AddedDate
            // 
            this.AddedDate.DataPropertyName = "AddedDate";
            this.AddedDate.HeaderText = "Added at";
            this.AddedDate.Name = "AddedDate";
            this.AddedDate.ReadOnly = true;
            // 
            // taskDetailsBindingSource
            // 
            this.taskDetailsBindingSource.DataSource = typeof(DrasaVan.DataAccessLayer.Framework.TaskDetails);
            // 
            // button_AddToList
            // 
            this.button_AddToList.Location = new System.Drawing.Point(15, 208);
            this.button_AddToList.Name = "button_AddToList";
            this.button_AddToList.Size = new System.Drawing.Size(75, 23);
            this.button_AddToList.TabIndex = 2;
            this.button_AddToList.Text = "Add to List";
            this.button_AddToList.UseVisualStyleBackColor = true;
            this.button_AddToList.Click += new System.EventHandler(this.button_AddToList_Click);
            // 
            // groupBox_Calculation
            // 
            this.groupBox_Calculation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_Calculation.Controls.Add(this.rdbtn_DI);
            this.groupBox_Calculation.Controls.Add(this.rdbtn_SGA);
            this.groupBox_Calculation.Controls.Add(this.rdbtn_PointInTime);
            this.groupBox_Calculation.Controls.Add(this.rdbtn_UDI);
            this.groupBox_Calculation.Controls.Add(this.rdbtn_SE);
            this.groupBox_Calculation.Controls.Add(this.rdbtn_View);
            this.groupBox_Calculation.Controls.Add(this.rdbtn_ASE);
            this.groupBox_Calculation.Controls.Add(this.rdbtn_DF);
            this.groupBox_Calculation.Controls.Add(this.rdbtn_APSH);
            this.groupBox_Calculation.Controls.Add(this.rdbtn_VSC);
            this.groupBox_Calculation.Controls.Add(this.rdbtn_SDA);
            this.groupBox_Calculation.Controls.Add(this.rdbtn_Solar);
            this.groupBox_Calculation.Controls.Add(this.rdbtn_DD);
            this.groupBox_Calculation.Controls.Add(this.rdbtn_SUNPATH);
            this.groupBox_Calculation.Controls.Add(this.rdbtn_Spot);
            this.groupBox_Calculation.Controls.Add(this.rdbtn_AMENITY);
            this.groupBox_Calculation.Controls.Add(this.rdbtn_ROL);
            this.groupBox_Calculation.Controls.Add(this.rdbtn_ADF);
            this.groupBox_Calculation.Location = new System.Drawing.Point(6, 6);
            this.groupBox_Calculation.Name = "groupBox_Calculation";
            this.groupBox_Calculation.Size = new System.Drawing.Size(713, 81);
            this.groupBox_Calculation.TabIndex = 0;
            this.groupBox_Calculation.TabStop = false;
            this.groupBox_Calculation.Text = "Calculation";
            // 
            // rdbtn_DI
            // 
            this.rdbtn_DI.AutoSize = true;
            this.rdbtn_DI.Location = new System.Drawing.Point(597, 47);
            this.rdbtn_DI.Name = "rdbtn_DI";
            this.rdbtn_DI.Size = new System.Drawing.Size(36, 17);
            this.rdbtn_DI.TabIndex = 21;
            this.rdbtn_DI.TabStop = true;
            this.rdbtn_DI.Text = "DI";
            this.rdbtn_DI.UseVisualStyleBackColor = true;
            this.rdbtn_DI.CheckedChanged += new System.EventHandler(this.rdbtn_CalcType_CheckedChanged);
            // 
            // rdbtn_SGA
            // 
            this.rdbtn_SGA.AutoSize = true;
            this.rdbtn_SGA.Location = new System.Drawing.Point(211, 47);
            this.rdbtn_SGA.Name = "rdbtn_SGA";
            this.rdbtn_SGA.Size = new System.Drawing.Size(110, 17);
            this.rdbtn_SGA.TabIndex = 20;
            this.rdbtn_SGA.Text = "S Glare Autonomy";
            this.rdbtn_SGA.UseVisualStyleBackColor = true;
            this.rdbtn_SGA.CheckedChanged += new System.EventHandler(this.rdbtn_CalcType_CheckedChanged);
            // 
            // rdbtn_PointInTime
            // 
            this.rdbtn_PointInTime.AutoSize = true;
            this.rdbtn_PointInTime.Location = new System.Drawing.Point(464, 19);
            this.rdbtn_PointInTime.Name = "rdbtn_PointInTime";
            this.rdbtn_PointInTime.Size = new System.Drawing.Size(86, 17);
            this.rdbtn_PointInTime.TabIndex = 19;
            this.rdbtn_PointInTime.Text = "Point in Time";
            this.rdbtn_PointInTime.UseVisualStyleBackColor = true;
            // 
            // rdbtn_UDI
            // 
            this.rdbtn_UDI.AutoSize = true;
            this.rdbtn_UDI.Location = new System.Drawing.Point(109, 47);
            this.rdbtn_UDI.Name = "rdbtn_UDI";
            this.rdbtn_UDI.Size = new System.Drawing.Size(44, 17);
            this.rdbtn_UDI.TabIndex = 18;
            this.rdbtn_UDI.TabStop = true;
            this.rdbtn_UDI.Text = "UDI";
            this.rdbtn_UDI.UseVisualStyleBackColor = true;
            this.rdbtn_UDI.CheckedChanged += new System.EventHandler(this.rdbtn_CalcType_CheckedChanged);
            // 
            // rdbtn_SE
            // 
            this.rdbtn_SE.AutoSize = true;
            this.rdbtn_SE.Location = new System.Drawing.Point(327, 47);
            this.rdbtn_SE.Name = "rdbtn_SE";
            this.rdbtn_SE.Size = new System.Drawing.Size(110, 17);
            this.rdbtn_SE.TabIndex = 17;
            this.rdbtn_SE.Text = "Sunlight Exposure";
            this.rdbtn_SE.UseVisualStyleBackColor = true;
            this.rdbtn_SE.CheckedChanged += new System.EventHandler(this.rdbtn_CalcType_CheckedChanged);
            // 
            // rdbtn_View
            // 
            this.rdbtn_View.AutoSize = true;
            this.rdbtn_View.Location = new System.Drawing.Point(542, 47);
            this.rdbtn_View.Name = "rdbtn_View";
            this.rdbtn_View.Size = new System.Drawing.Size(48, 17);
            this.rdbtn_View.TabIndex = 16;
            this.rdbtn_View.Text = "View";
            this.rdbtn_View.UseVisualStyleBackColor = true;
            this.rdbtn_View.CheckedChanged += new System.EventHandler(this.rdbtn_CalcType_CheckedChanged);
            // 
            // rdbtn_ASE
            // 
            this.rdbtn_ASE.AutoSize = true;
            this.rdbtn_ASE.Location = new System.Drawing.Point(159, 47);
            this.rdbtn_ASE.Name = "rdbtn_ASE";
            this.rdbtn_ASE.Size = new System.Drawing.Size(46, 17);
            this.rdbtn_ASE.TabIndex = 15;
            this.rdbtn_ASE.Text = "ASE";
            this.rdbtn_ASE.UseVisualStyleBackColor = true;
            this.rdbtn_ASE.CheckedChanged += new System.EventHandler(this.rdbtn_CalcType_CheckedChanged);
            // 
            // rdbtn_DF
            // 
            this.rdbtn_DF.AutoSize = true;
            this.rdbtn_DF.Location = new System.Drawing.Point(6, 47);
            this.rdbtn_DF.Name = "rdbtn_DF";
            this.rdbtn_DF.Size = new System.Drawing.Size(39, 17);
            this.rdbtn_DF.TabIndex = 12;
            this.rdbtn_DF.Text = "DF";
            this.rdbtn_DF.UseVisualStyleBackColor = true;
            this.rdbtn_DF.CheckedChanged += new System.EventHandler(this.rdbtn_CalcType_CheckedChanged);
            // 
            // rdbtn_APSH
            // 
            this.rdbtn_APSH.AutoSize = true;
            this.rdbtn_APSH.Location = new System.Drawing.Point(260, 19);
            this.rdbtn_APSH.Name = "rdbtn_APSH";
            this.rdbtn_APSH.Size = new System.Drawing.Size(54, 17);
            this.rdbtn_APSH.TabIndex = 5;
            this.rdbtn_APSH.Text = "APSH";
            this.rdbtn_APSH.UseVisualStyleBackColor = true;
            this.rdbtn_APSH.CheckedChanged += new System.EventHandler(this.rdbtn_CalcType_CheckedChanged);
            // 
            // rdbtn_VSC
            // 
            this.rdbtn_VSC.AutoSize = true;
            this.rdbtn_VSC.Location = new System.Drawing.Point(212, 19);
            this.rdbtn_VSC.Name = "rdbtn_VSC";
            this.rdbtn_VSC.Size = new System.Drawing.Size(46, 17);
            this.rdbtn_VSC.TabIndex = 3;
            this.rdbtn_VSC.Text = "VSC";
            this.rdbtn_VSC.UseVisualStyleBackColor = true;
            this.rdbtn_VSC.CheckedChanged += new System.EventHandler(this.rdbtn_CalcType_CheckedChanged);
            // 
            // rdbtn_SDA
            // 
            this.rdbtn_SDA.AutoSize = true;
            this.rdbtn_SDA.Location = new System.Drawing.Point(56, 47);
            this.rdbtn_SDA.Name = "rdbtn_SDA";
            this.rdbtn_SDA.Size = new System.Drawing.Size(47, 17);
            this.rdbtn_SDA.TabIndex = 14;
            this.rdbtn_SDA.Text = "SDA";
            this.rdbtn_SDA.UseVisualStyleBackColor = true;
            this.rdbtn_SDA.CheckedChanged += new System.EventHandler(this.rdbtn_CalcType_CheckedChanged);
            // 
            // rdbtn_Solar
            // 
            this.rdbtn_Solar.AutoSize = true;
            this.rdbtn_Solar.Location = new System.Drawing.Point(439, 47);
            this.rdbtn_Solar.Name = "rdbtn_Solar";
            this.rdbtn_Solar.Size = new System.Drawing.Size(97, 17);
            this.rdbtn_Solar.TabIndex = 13;
            this.rdbtn_Solar.Text = "Solar Radiation";
            this.rdbtn_Solar.UseVisualStyleBackColor = true;
            this.rdbtn_Solar.CheckedChanged += new System.EventHandler(this.rdbtn_CalcType_CheckedChanged);
            // 
            // rdbtn_DD
            // 
            this.rdbtn_DD.AutoSize = true;
            this.rdbtn_DD.Location = new System.Drawing.Point(56, 19);
            this.rdbtn_DD.Name = "rdbtn_DD";
            this.rdbtn_DD.Size = new System.Drawing.Size(41, 17);
            this.rdbtn_DD.TabIndex = 7;
            this.rdbtn_DD.Text = "DD";
            this.rdbtn_DD.UseVisualStyleBackColor = true;
            this.rdbtn_DD.CheckedChanged += new System.EventHandler(this.rdbtn_CalcType_CheckedChanged);
            // 
            // rdbtn_SUNPATH
            // 
            this.rdbtn_SUNPATH.AutoSize = true;
            this.rdbtn_SUNPATH.Location = new System.Drawing.Point(315, 19);
            this.rdbtn_SUNPATH.Name = "rdbtn_SUNPATH";
            this.rdbtn_SUNPATH.Size = new System.Drawing.Size(69, 17);
            this.rdbtn_SUNPATH.TabIndex = 6;
            this.rdbtn_SUNPATH.Text = "Sun Path";
            this.rdbtn_SUNPATH.UseVisualStyleBackColor = true;
            this.rdbtn_SUNPATH.CheckedChanged += new System.EventHandler(this.rdbtn_CalcType_CheckedChanged);
            // 
            // rdbtn_Spot
            // 
            this.rdbtn_Spot.AutoSize = true;
            this.rdbtn_Spot.Location = new System.Drawing.Point(386, 19);
            this.rdbtn_Spot.Name = "rdbtn_Spot";
            this.rdbtn_Spot.Size = new System.Drawing.Size(72, 17);
            this.rdbtn_Spot.TabIndex = 4;
            this.rdbtn_Spot.Text = "ROL Spot";
            this.rdbtn_Spot.UseVisualStyleBackColor = true;
            this.rdbtn_Spot.CheckedChanged += new System.EventHandler(this.rdbtn_CalcType_CheckedChanged);
            // 
            // rdbtn_AMENITY
            // 
            this.rdbtn_AMENITY.AutoSize = true;
            this.rdbtn_AMENITY.Location = new System.Drawing.Point(146, 19);
            this.rdbtn_AMENITY.Name = "rdbtn_AMENITY";
            this.rdbtn_AMENITY.Size = new System.Drawing.Size(62, 17);
            this.rdbtn_AMENITY.TabIndex = 2;
            this.rdbtn_AMENITY.Text = "Amenity";
            this.rdbtn_AMENITY.UseVisualStyleBackColor = true;
            this.rdbtn_AMENITY.CheckedChanged += new System.EventHandler(this.rdbtn_CalcType_CheckedChanged);
            // 
            // rdbtn_ROL
            // 
            this.rdbtn_ROL.AutoSize = true;
            this.rdbtn_ROL.Location = new System.Drawing.Point(6, 19);
            this.rdbtn_ROL.Name = "rdbtn_ROL";
            this.rdbtn_ROL.Size = new System.Drawing.Size(47, 17);
            this.rdbtn_ROL.TabIndex = 0;
            this.rdbtn_ROL.Text = "ROL";
            this.rdbtn_ROL.UseVisualStyleBackColor = true;
            this.rdbtn_ROL.CheckedChanged += new System.EventHandler(this.rdbtn_CalcType_CheckedChanged);
            // 
            // rdbtn_ADF
            // 
            this.rdbtn_ADF.AutoSize = true;
            this.rdbtn_ADF.Location = new System.Drawing.Point(98, 19);
            this.rdbtn_ADF.Name = "rdbtn_ADF";
            this.rdbtn_ADF.Size = new System.Drawing.Size(46, 17);
            this.rdbtn_ADF.TabIndex = 1;
            this.rdbtn_ADF.Text = "ADF";
            this.rdbtn_ADF.UseVisualStyleBackColor = true;
            this.rdbtn_ADF.CheckedChanged += new System.EventHandler(this.rdbtn_CalcType_CheckedChanged);
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabAsset);
            this.tabControl1.Controls.Add(this.tabTask);
            this.tabControl1.Location = new System.Drawing.Point(12, 26);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(733, 616);
            this.tabControl1.TabIndex = 1;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // dataGridViewImageColumn1
            // 
            this.dataGridViewImageColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.dataGridViewImageColumn1.DataPropertyName = "StatusImage";
            this.dataGridViewImageColumn1.HeaderText = "";
            this.dataGridViewImageColumn1.Name = "dataGridViewImageColumn1";
            this.dataGridViewImageColumn1.ReadOnly = true;
            // 
            // TaskFrm
            // 
            this.AcceptButton = this.button_Run;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(757, 669);
            this.Controls.Add(this.tabControl1);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "TaskFrm";
            this.Text = "Calculations";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TaskFrm_FormClosing);
            this.Load += new System.EventHandler(this.TaskFrm_Load);
            this.Controls.SetChildIndex(this.tabControl1, 0);
            this.tabAsset.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvAsset)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.convertDetailsBindingSource)).EndInit();
            this.tabTask.ResumeLayout(false);
            this.tabTask.PerformLayout();
            this.grpGrps.ResumeLayout(false);
            this.grpGrps.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvTasks)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.taskDetailsBindingSource)).EndInit();
            this.groupBox_Calculation.ResumeLayout(false);
            this.groupBox_Calculation.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.TabPage tabAsset;
        private System.Windows.Forms.Button button_Convert;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.TabPage tabTask;
        private System.Windows.Forms.GroupBox grpGrps;
        private System.Windows.Forms.ComboBox comboBox_RenderGroup;
        private System.Windows.Forms.Label label_ModelGroups;
        private System.Windows.Forms.Label label_RenderingGroups;
        private System.Windows.Forms.ComboBox comboBox_ModelGroup;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Button button_Run;
        protected System.Windows.Forms.DataGridView dgvTasks;
        private System.Windows.Forms.Button button_AddToList;
        private System.Windows.Forms.GroupBox groupBox_Calculation;
        private System.Windows.Forms.RadioButton rdbtn_SUNPATH;
        private System.Windows.Forms.RadioButton rdbtn_APSH;
        private System.Windows.Forms.RadioButton rdbtn_Spot;
        private System.Windows.Forms.RadioButton rdbtn_AMENITY;
        private System.Windows.Forms.RadioButton rdbtn_ROL;
        private System.Windows.Forms.RadioButton rdbtn_ADF;
        private System.Windows.Forms.RadioButton rdbtn_VSC;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.DataGridView dgvAsset;
        private System.Windows.Forms.DataGridViewImageColumn dataGridViewImageColumn1;
        private System.Windows.Forms.BindingSource taskDetailsBindingSource;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.ComboBox comboBox_ServiceNodeType;
        private System.Windows.Forms.BindingSource convertDetailsBindingSource;
        private System.Windows.Forms.CheckBox checkBox_CreateProposed;
        private System.Windows.Forms.CheckBox checkBox_ConvertRadiance;
        private System.Windows.Forms.RadioButton rdbtn_ASE;
        private System.Windows.Forms.RadioButton rdbtn_DF;
        private System.Windows.Forms.RadioButton rdbtn_SDA;
        private System.Windows.Forms.RadioButton rdbtn_Solar;
        private System.Windows.Forms.RadioButton rdbtn_View;
        private System.Windows.Forms.RadioButton rdbtn_SE;
        protected System.Windows.Forms.RadioButton rdbtn_DD;
        private System.Windows.Forms.RadioButton rdbtn_UDI;
        protected System.Windows.Forms.Button button_deleteRow;
        private System.Windows.Forms.CheckBox checkBox_ModelPlanview;
        private System.Windows.Forms.DataGridViewImageColumn status;
        private System.Windows.Forms.DataGridViewTextBoxColumn group;
        private System.Windows.Forms.DataGridViewCheckBoxColumn convert;
        private System.Windows.Forms.DataGridViewCheckBoxColumn auto;
        private System.Windows.Forms.DataGridViewTextBoxColumn filename;
        private System.Windows.Forms.RichTextBox textBox_log;
        private System.Windows.Forms.RadioButton rdbtn_PointInTime;
        private System.Windows.Forms.Button button_AddAllFacadeGroups;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.CheckBox checkBox_ConvertGPU;
        private System.Windows.Forms.RadioButton rdbtn_SGA;
        private System.Windows.Forms.DataGridViewImageColumn imgStatus;
        private System.Windows.Forms.DataGridViewTextBoxColumn Calculation;
        private System.Windows.Forms.DataGridViewTextBoxColumn ModelGroup;
        private System.Windows.Forms.DataGridViewTextBoxColumn RenderingGroup;
        private System.Windows.Forms.DataGridViewTextBoxColumn Regulation1;
        private System.Windows.Forms.DataGridViewTextBoxColumn RenderingMethod;
        private System.Windows.Forms.DataGridViewTextBoxColumn Count;
        private System.Windows.Forms.DataGridViewTextBoxColumn Progress;
        private System.Windows.Forms.DataGridViewTextBoxColumn CalcElapsedtime;
        private System.Windows.Forms.DataGridViewTextBoxColumn TaskGridStatus;
        private System.Windows.Forms.DataGridViewTextBoxColumn AddedDate;
        private System.Windows.Forms.RadioButton rdbtn_DI;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.ComboBox comboBox_RenderingMethod;
        private System.Windows.Forms.Button button_CancelConversion;
    }
}
