namespace ZENVELOR.Controls
{
    partial class ProjectSettingsCtrl
    {
        private System.ComponentModel.IContainer components;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProjectSettingsCtrl));
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.checkBox_AutoCorrectWindowOrientation = new System.Windows.Forms.CheckBox();
            this.checkBox_AllowEntitiesFromLinks = new System.Windows.Forms.CheckBox();
            this.checkBox_EnableSelectEntitiesFromLinks = new System.Windows.Forms.CheckBox();
            this.tab_ClimateDaylight = new System.Windows.Forms.TabPage();
            this.tab_Criteria = new System.Windows.Forms.TabPage();
            this.tab_General = new System.Windows.Forms.TabPage();
            this.groupBox_MiscGeneral = new System.Windows.Forms.GroupBox();
            this.checkBox_IgnoreNorth = new System.Windows.Forms.CheckBox();
            this.num_Celldim = new System.Windows.Forms.NumericUpDown();
            this.checkBox_NestedGrid = new System.Windows.Forms.CheckBox();
            this.label32 = new System.Windows.Forms.Label();
            this.checkBox_AutoCubeSize = new System.Windows.Forms.CheckBox();
            this.groupBox_ProjectType = new System.Windows.Forms.GroupBox();
            this.rdbtn_ProposedScheme = new System.Windows.Forms.RadioButton();
            this.rdbtn_Neighbour = new System.Windows.Forms.RadioButton();
            this.groupBox_Location = new System.Windows.Forms.GroupBox();
            this.groupBox_Tags = new System.Windows.Forms.GroupBox();
            this.label49 = new System.Windows.Forms.Label();
            this.dataGridView_ProjectDetails = new System.Windows.Forms.DataGridView();
            this.TagName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TagValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dateTime_AnalyzeDate = new System.Windows.Forms.DateTimePicker();
            this.button_AddDate = new System.Windows.Forms.Button();
            this.checkBox_CurrentDate = new System.Windows.Forms.CheckBox();
            this.txtFilepath = new System.Windows.Forms.TextBox();
            this.tab_projectTabs = new System.Windows.Forms.TabControl();
            this.tab_calc = new System.Windows.Forms.TabPage();
            this.groupBox_Misc = new System.Windows.Forms.GroupBox();
            this.checkBox_UseUniformGridPointsForRoom = new System.Windows.Forms.CheckBox();
            this.groupBox_PointInTime = new System.Windows.Forms.GroupBox();
            this.textBox_PointInTimeTargetLux = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.dateTime_PinT = new System.Windows.Forms.DateTimePicker();
            this.label34 = new System.Windows.Forms.Label();
            this.label43 = new System.Windows.Forms.Label();
            this.num_PinTHr = new System.Windows.Forms.NumericUpDown();
            this.num_PinTMin = new System.Windows.Forms.NumericUpDown();
            this.label44 = new System.Windows.Forms.Label();
            this.label45 = new System.Windows.Forms.Label();
            this.comboBox_PinTSky = new System.Windows.Forms.ComboBox();
            this.groupBox_DF_Sky = new System.Windows.Forms.GroupBox();
            this.textBox_ROLDFBounces = new System.Windows.Forms.TextBox();
            this.label_ROLDFBounces = new System.Windows.Forms.Label();
            this.label_ROLDFTarget = new System.Windows.Forms.Label();
            this.textBox_ROLDFTarget = new System.Windows.Forms.TextBox();
            this.label_dfSky = new System.Windows.Forms.Label();
            this.label31 = new System.Windows.Forms.Label();
            this.comboBox_DayfactSky = new System.Windows.Forms.ComboBox();
            this.groupBox_Sunpath = new System.Windows.Forms.GroupBox();
            this.numericUpDown_SunpathMinuteInterval = new System.Windows.Forms.NumericUpDown();
            this.checkBox_SunpathDefaultDates = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.dateTimePicker_SunpathEnd = new System.Windows.Forms.DateTimePicker();
            this.label3 = new System.Windows.Forms.Label();
            this.dateTimePicker_SunpathStart = new System.Windows.Forms.DateTimePicker();
            this.tab_PartO = new System.Windows.Forms.TabPage();
            this.tab_ModelTransla = new System.Windows.Forms.TabPage();
            this.button_AddBespokeTags = new System.Windows.Forms.Button();
            this.tab_General.SuspendLayout();
            this.groupBox_MiscGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.num_Celldim)).BeginInit();
            this.groupBox_ProjectType.SuspendLayout();
            this.groupBox_Tags.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_ProjectDetails)).BeginInit();
            this.tab_projectTabs.SuspendLayout();
            this.tab_calc.SuspendLayout();
            this.groupBox_Misc.SuspendLayout();
            this.groupBox_PointInTime.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.num_PinTHr)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_PinTMin)).BeginInit();
            this.groupBox_DF_Sky.SuspendLayout();
            this.groupBox_Sunpath.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SunpathMinuteInterval)).BeginInit();
            this.SuspendLayout();
            // 
            // checkBox_AutoCorrectWindowOrientation
            // 
            this.checkBox_AutoCorrectWindowOrientation.AutoSize = true;
            this.checkBox_AutoCorrectWindowOrientation.Location = new System.Drawing.Point(15, 76);
            this.checkBox_AutoCorrectWindowOrientation.Name = "checkBox_AutoCorrectWindowOrientation";
            this.checkBox_AutoCorrectWindowOrientation.Size = new System.Drawing.Size(181, 17);
            this.checkBox_AutoCorrectWindowOrientation.TabIndex = 47;
            this.checkBox_AutoCorrectWindowOrientation.Text = "Auto Correct Window Orientation";
            this.toolTip1.SetToolTip(this.checkBox_AutoCorrectWindowOrientation, "Check and Correct if the current window orienation faces towards the room");
            this.checkBox_AutoCorrectWindowOrientation.UseVisualStyleBackColor = true;
            this.checkBox_AutoCorrectWindowOrientation.Visible = false;
            // 
            // checkBox_AllowEntitiesFromLinks
            // 
            this.checkBox_AllowEntitiesFromLinks.AutoSize = true;
            this.checkBox_AllowEntitiesFromLinks.Location = new System.Drawing.Point(15, 110);
            this.checkBox_AllowEntitiesFromLinks.Name = "checkBox_AllowEntitiesFromLinks";
            this.checkBox_AllowEntitiesFromLinks.Size = new System.Drawing.Size(194, 17);
            this.checkBox_AllowEntitiesFromLinks.TabIndex = 48;
            this.checkBox_AllowEntitiesFromLinks.Text = "Allow Rooms && Windows from Links";
            this.toolTip1.SetToolTip(this.checkBox_AllowEntitiesFromLinks, "Tick this option to work with Rooms and Windows from Revit Links and Instances");
            this.checkBox_AllowEntitiesFromLinks.UseVisualStyleBackColor = true;
            this.checkBox_AllowEntitiesFromLinks.Visible = false;
            // 
            // checkBox_EnableSelectEntitiesFromLinks
            // 
            this.checkBox_EnableSelectEntitiesFromLinks.AutoSize = true;
            this.checkBox_EnableSelectEntitiesFromLinks.Location = new System.Drawing.Point(15, 144);
            this.checkBox_EnableSelectEntitiesFromLinks.Name = "checkBox_EnableSelectEntitiesFromLinks";
            this.checkBox_EnableSelectEntitiesFromLinks.Size = new System.Drawing.Size(199, 17);
            this.checkBox_EnableSelectEntitiesFromLinks.TabIndex = 49;
            this.checkBox_EnableSelectEntitiesFromLinks.Text = "Select Rooms && Windows from Links";
            this.toolTip1.SetToolTip(this.checkBox_EnableSelectEntitiesFromLinks, resources.GetString("checkBox_EnableSelectEntitiesFromLinks.ToolTip"));
            this.checkBox_EnableSelectEntitiesFromLinks.UseVisualStyleBackColor = true;
            this.checkBox_EnableSelectEntitiesFromLinks.Visible = false;
            // 
            // tab_ClimateDaylight
            // 
            this.tab_ClimateDaylight.AutoScroll = true;
            this.tab_ClimateDaylight.Location = new System.Drawing.Point(4, 22);
            this.tab_ClimateDaylight.Name = "tab_ClimateDaylight";
            this.tab_ClimateDaylight.Padding = new System.Windows.Forms.Padding(3);
            this.tab_ClimateDaylight.Size = new System.Drawing.Size(678, 684);
            this.tab_ClimateDaylight.TabIndex = 5;
            this.tab_ClimateDaylight.Text = "Climate Daylighting";
            this.tab_ClimateDaylight.UseVisualStyleBackColor = true;
            // 
            // tab_Criteria
            // 
            this.tab_Criteria.AutoScroll = true;
            this.tab_Criteria.Location = new System.Drawing.Point(4, 22);
            this.tab_Criteria.Name = "tab_Criteria";
            this.tab_Criteria.Padding = new System.Windows.Forms.Padding(3);
            this.tab_Criteria.Size = new System.Drawing.Size(678, 684);
            this.tab_Criteria.TabIndex = 1;
            this.tab_Criteria.Text = "Assessments Criteria";
            this.tab_Criteria.UseVisualStyleBackColor = true;
            // 
            // tab_General
            // 
            this.tab_General.Controls.Add(this.groupBox_MiscGeneral);
            this.tab_General.Controls.Add(this.groupBox_ProjectType);
            this.tab_General.Controls.Add(this.groupBox_Location);
            this.tab_General.Controls.Add(this.groupBox_Tags);
            this.tab_General.Controls.Add(this.txtFilepath);
            this.tab_General.Location = new System.Drawing.Point(4, 22);
            this.tab_General.Name = "tab_General";
            this.tab_General.Padding = new System.Windows.Forms.Padding(3);
            this.tab_General.Size = new System.Drawing.Size(678, 684);
            this.tab_General.TabIndex = 0;
            this.tab_General.Text = "General";
            this.tab_General.UseVisualStyleBackColor = true;
            // 
            // groupBox_MiscGeneral
            // 
            this.groupBox_MiscGeneral.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_MiscGeneral.Controls.Add(this.checkBox_EnableSelectEntitiesFromLinks);
            this.groupBox_MiscGeneral.Controls.Add(this.checkBox_AllowEntitiesFromLinks);
            this.groupBox_MiscGeneral.Controls.Add(this.checkBox_IgnoreNorth);
            this.groupBox_MiscGeneral.Controls.Add(this.num_Celldim);
            this.groupBox_MiscGeneral.Controls.Add(this.checkBox_NestedGrid);
            this.groupBox_MiscGeneral.Controls.Add(this.label32);
            this.groupBox_MiscGeneral.Controls.Add(this.checkBox_AutoCubeSize);
            this.groupBox_MiscGeneral.Controls.Add(this.checkBox_AutoCorrectWindowOrientation);
            this.groupBox_MiscGeneral.Location = new System.Drawing.Point(434, 384);
            this.groupBox_MiscGeneral.Name = "groupBox_MiscGeneral";
            this.groupBox_MiscGeneral.Size = new System.Drawing.Size(238, 294);
            this.groupBox_MiscGeneral.TabIndex = 49;
            this.groupBox_MiscGeneral.TabStop = false;
            this.groupBox_MiscGeneral.Text = "Misc";
            // 
            // checkBox_IgnoreNorth
            // 
            this.checkBox_IgnoreNorth.AutoSize = true;
            this.checkBox_IgnoreNorth.Location = new System.Drawing.Point(15, 26);
            this.checkBox_IgnoreNorth.Name = "checkBox_IgnoreNorth";
            this.checkBox_IgnoreNorth.Size = new System.Drawing.Size(228, 30);
            this.checkBox_IgnoreNorth.TabIndex = 46;
            this.checkBox_IgnoreNorth.Text = "Ignore North Facing Windows\r\n(Applies only to APSH Neighbour Analysis) ";
            this.checkBox_IgnoreNorth.UseVisualStyleBackColor = true;
            // 
            // num_Celldim
            // 
            this.num_Celldim.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.num_Celldim.DecimalPlaces = 1;
            this.num_Celldim.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this.num_Celldim.Location = new System.Drawing.Point(173, 242);
            this.num_Celldim.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.num_Celldim.Name = "num_Celldim";
            this.num_Celldim.Size = new System.Drawing.Size(40, 20);
            this.num_Celldim.TabIndex = 42;
            this.num_Celldim.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.num_Celldim.Visible = false;
            // 
            // checkBox_NestedGrid
            // 
            this.checkBox_NestedGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBox_NestedGrid.AutoSize = true;
            this.checkBox_NestedGrid.Checked = true;
            this.checkBox_NestedGrid.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_NestedGrid.Location = new System.Drawing.Point(6, 268);
            this.checkBox_NestedGrid.Name = "checkBox_NestedGrid";
            this.checkBox_NestedGrid.Size = new System.Drawing.Size(82, 17);
            this.checkBox_NestedGrid.TabIndex = 45;
            this.checkBox_NestedGrid.Text = "Nested Grid";
            this.checkBox_NestedGrid.UseVisualStyleBackColor = true;
            this.checkBox_NestedGrid.Visible = false;
            // 
            // label32
            // 
            this.label32.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label32.AutoSize = true;
            this.label32.Location = new System.Drawing.Point(111, 244);
            this.label32.Name = "label32";
            this.label32.Size = new System.Drawing.Size(56, 13);
            this.label32.TabIndex = 43;
            this.label32.Text = "Cube size:";
            this.label32.Visible = false;
            // 
            // checkBox_AutoCubeSize
            // 
            this.checkBox_AutoCubeSize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBox_AutoCubeSize.AutoSize = true;
            this.checkBox_AutoCubeSize.Checked = true;
            this.checkBox_AutoCubeSize.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_AutoCubeSize.Location = new System.Drawing.Point(6, 241);
            this.checkBox_AutoCubeSize.Name = "checkBox_AutoCubeSize";
            this.checkBox_AutoCubeSize.Size = new System.Drawing.Size(99, 17);
            this.checkBox_AutoCubeSize.TabIndex = 44;
            this.checkBox_AutoCubeSize.Text = "Auto Cube Size";
            this.checkBox_AutoCubeSize.UseVisualStyleBackColor = true;
            this.checkBox_AutoCubeSize.Visible = false;
            this.checkBox_AutoCubeSize.CheckedChanged += new System.EventHandler(this.checkBox_AutoCubeSize_CheckedChanged);
            // 
            // groupBox_ProjectType
            // 
            this.groupBox_ProjectType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_ProjectType.Controls.Add(this.rdbtn_ProposedScheme);
            this.groupBox_ProjectType.Controls.Add(this.rdbtn_Neighbour);
            this.groupBox_ProjectType.Location = new System.Drawing.Point(6, 12);
            this.groupBox_ProjectType.Name = "groupBox_ProjectType";
            this.groupBox_ProjectType.Size = new System.Drawing.Size(666, 54);
            this.groupBox_ProjectType.TabIndex = 48;
            this.groupBox_ProjectType.TabStop = false;
            this.groupBox_ProjectType.Text = "Analysis Type";
            // 
            // rdbtn_ProposedScheme
            // 
            this.rdbtn_ProposedScheme.AutoSize = true;
            this.rdbtn_ProposedScheme.Location = new System.Drawing.Point(127, 21);
            this.rdbtn_ProposedScheme.Name = "rdbtn_ProposedScheme";
            this.rdbtn_ProposedScheme.Size = new System.Drawing.Size(153, 17);
            this.rdbtn_ProposedScheme.TabIndex = 1;
            this.rdbtn_ProposedScheme.Text = "Proposed Scheme Analysis";
            this.rdbtn_ProposedScheme.UseVisualStyleBackColor = true;
            this.rdbtn_ProposedScheme.CheckedChanged += new System.EventHandler(this.rdbtn_AnalysisType_CheckedChanged);
            // 
            // rdbtn_Neighbour
            // 
            this.rdbtn_Neighbour.AutoSize = true;
            this.rdbtn_Neighbour.Location = new System.Drawing.Point(7, 21);
            this.rdbtn_Neighbour.Name = "rdbtn_Neighbour";
            this.rdbtn_Neighbour.Size = new System.Drawing.Size(115, 17);
            this.rdbtn_Neighbour.TabIndex = 0;
            this.rdbtn_Neighbour.Text = "Neighbour Analysis";
            this.rdbtn_Neighbour.UseVisualStyleBackColor = true;
            this.rdbtn_Neighbour.CheckedChanged += new System.EventHandler(this.rdbtn_AnalysisType_CheckedChanged);
            // 
            // groupBox_Location
            // 
            this.groupBox_Location.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_Location.Location = new System.Drawing.Point(6, 72);
            this.groupBox_Location.Name = "groupBox_Location";
            this.groupBox_Location.Size = new System.Drawing.Size(666, 306);
            this.groupBox_Location.TabIndex = 47;
            this.groupBox_Location.TabStop = false;
            this.groupBox_Location.Text = "Location";
            // 
            // groupBox_Tags
            // 
            this.groupBox_Tags.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.groupBox_Tags.Controls.Add(this.button_AddBespokeTags);
            this.groupBox_Tags.Controls.Add(this.label49);
            this.groupBox_Tags.Controls.Add(this.dataGridView_ProjectDetails);
            this.groupBox_Tags.Controls.Add(this.dateTime_AnalyzeDate);
            this.groupBox_Tags.Controls.Add(this.button_AddDate);
            this.groupBox_Tags.Controls.Add(this.checkBox_CurrentDate);
            this.groupBox_Tags.Location = new System.Drawing.Point(6, 384);
            this.groupBox_Tags.Name = "groupBox_Tags";
            this.groupBox_Tags.Size = new System.Drawing.Size(422, 294);
            this.groupBox_Tags.TabIndex = 46;
            this.groupBox_Tags.TabStop = false;
            this.groupBox_Tags.Text = "Tags";
            // 
            // label49
            // 
            this.label49.AutoSize = true;
            this.label49.Location = new System.Drawing.Point(32, 19);
            this.label49.Name = "label49";
            this.label49.Size = new System.Drawing.Size(89, 13);
            this.label49.TabIndex = 47;
            this.label49.Text = "Date of Analysis :";
            // 
            // dataGridView_ProjectDetails
            // 
            this.dataGridView_ProjectDetails.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.dataGridView_ProjectDetails.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView_ProjectDetails.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.TagName,
            this.TagValue});
            this.dataGridView_ProjectDetails.Location = new System.Drawing.Point(6, 91);
            this.dataGridView_ProjectDetails.Name = "dataGridView_ProjectDetails";
            this.dataGridView_ProjectDetails.Size = new System.Drawing.Size(410, 194);
            this.dataGridView_ProjectDetails.TabIndex = 26;
            // 
            // TagName
            // 
            this.TagName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.TagName.HeaderText = "Tag Name";
            this.TagName.Name = "TagName";
            this.TagName.Width = 82;
            // 
            // TagValue
            // 
            this.TagValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.TagValue.HeaderText = "Tag Value";
            this.TagValue.Name = "TagValue";
            // 
            // dateTime_AnalyzeDate
            // 
            this.dateTime_AnalyzeDate.Location = new System.Drawing.Point(127, 19);
            this.dateTime_AnalyzeDate.Name = "dateTime_AnalyzeDate";
            this.dateTime_AnalyzeDate.Size = new System.Drawing.Size(161, 20);
            this.dateTime_AnalyzeDate.TabIndex = 26;
            this.dateTime_AnalyzeDate.Value = new System.DateTime(2016, 9, 29, 0, 0, 0, 0);
            // 
            // button_AddDate
            // 
            this.button_AddDate.Location = new System.Drawing.Point(311, 14);
            this.button_AddDate.Name = "button_AddDate";
            this.button_AddDate.Size = new System.Drawing.Size(88, 23);
            this.button_AddDate.TabIndex = 39;
            this.button_AddDate.Text = "Add Date";
            this.button_AddDate.UseVisualStyleBackColor = true;
            this.button_AddDate.Click += new System.EventHandler(this.button_AddDate_Click);
            // 
            // checkBox_CurrentDate
            // 
            this.checkBox_CurrentDate.AutoSize = true;
            this.checkBox_CurrentDate.Location = new System.Drawing.Point(311, 46);
            this.checkBox_CurrentDate.Name = "checkBox_CurrentDate";
            this.checkBox_CurrentDate.Size = new System.Drawing.Size(86, 17);
            this.checkBox_CurrentDate.TabIndex = 40;
            this.checkBox_CurrentDate.Text = "Current Date";
            this.checkBox_CurrentDate.UseVisualStyleBackColor = true;
            // 
            // txtFilepath
            // 
            this.txtFilepath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFilepath.Enabled = false;
            this.txtFilepath.Location = new System.Drawing.Point(6, 1060);
            this.txtFilepath.Multiline = true;
            this.txtFilepath.Name = "txtFilepath";
            this.txtFilepath.Size = new System.Drawing.Size(465, 29);
            this.txtFilepath.TabIndex = 22;
            // 
            // tab_projectTabs
            // 
            this.tab_projectTabs.Controls.Add(this.tab_General);
            this.tab_projectTabs.Controls.Add(this.tab_calc);
            this.tab_projectTabs.Controls.Add(this.tab_Criteria);
            this.tab_projectTabs.Controls.Add(this.tab_ClimateDaylight);
            this.tab_projectTabs.Controls.Add(this.tab_PartO);
            this.tab_projectTabs.Controls.Add(this.tab_ModelTransla);
            this.tab_projectTabs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tab_projectTabs.Location = new System.Drawing.Point(0, 0);
            this.tab_projectTabs.Name = "tab_projectTabs";
            this.tab_projectTabs.SelectedIndex = 0;
            this.tab_projectTabs.Size = new System.Drawing.Size(686, 710);
            this.tab_projectTabs.TabIndex = 15;
            this.tab_projectTabs.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tab_calc
            // 
            this.tab_calc.Controls.Add(this.groupBox_Misc);
            this.tab_calc.Controls.Add(this.groupBox_PointInTime);
            this.tab_calc.Controls.Add(this.groupBox_DF_Sky);
            this.tab_calc.Controls.Add(this.groupBox_Sunpath);
            this.tab_calc.Location = new System.Drawing.Point(4, 22);
            this.tab_calc.Name = "tab_calc";
            this.tab_calc.Padding = new System.Windows.Forms.Padding(3);
            this.tab_calc.Size = new System.Drawing.Size(678, 684);
            this.tab_calc.TabIndex = 8;
            this.tab_calc.Text = "Calculation";
            this.tab_calc.UseVisualStyleBackColor = true;
            // 
            // groupBox_Misc
            // 
            this.groupBox_Misc.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_Misc.Controls.Add(this.checkBox_UseUniformGridPointsForRoom);
            this.groupBox_Misc.Location = new System.Drawing.Point(6, 337);
            this.groupBox_Misc.Name = "groupBox_Misc";
            this.groupBox_Misc.Size = new System.Drawing.Size(651, 100);
            this.groupBox_Misc.TabIndex = 146;
            this.groupBox_Misc.TabStop = false;
            this.groupBox_Misc.Text = "Misc";
            // 
            // checkBox_UseUniformGridPointsForRoom
            // 
            this.checkBox_UseUniformGridPointsForRoom.AutoSize = true;
            this.checkBox_UseUniformGridPointsForRoom.Location = new System.Drawing.Point(9, 19);
            this.checkBox_UseUniformGridPointsForRoom.Name = "checkBox_UseUniformGridPointsForRoom";
            this.checkBox_UseUniformGridPointsForRoom.Size = new System.Drawing.Size(215, 30);
            this.checkBox_UseUniformGridPointsForRoom.TabIndex = 49;
            this.checkBox_UseUniformGridPointsForRoom.Text = "Use Uniform Grid Points For Room\r\n(Applies to DF and Climate calculations.)\r\n";
            this.checkBox_UseUniformGridPointsForRoom.UseVisualStyleBackColor = true;
            // 
            // groupBox_PointInTime
            // 
            this.groupBox_PointInTime.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_PointInTime.Controls.Add(this.textBox_PointInTimeTargetLux);
            this.groupBox_PointInTime.Controls.Add(this.label4);
            this.groupBox_PointInTime.Controls.Add(this.dateTime_PinT);
            this.groupBox_PointInTime.Controls.Add(this.label34);
            this.groupBox_PointInTime.Controls.Add(this.label43);
            this.groupBox_PointInTime.Controls.Add(this.num_PinTHr);
            this.groupBox_PointInTime.Controls.Add(this.num_PinTMin);
            this.groupBox_PointInTime.Controls.Add(this.label44);
            this.groupBox_PointInTime.Controls.Add(this.label45);
            this.groupBox_PointInTime.Controls.Add(this.comboBox_PinTSky);
            this.groupBox_PointInTime.Location = new System.Drawing.Point(6, 94);
            this.groupBox_PointInTime.Name = "groupBox_PointInTime";
            this.groupBox_PointInTime.Size = new System.Drawing.Size(651, 80);
            this.groupBox_PointInTime.TabIndex = 145;
            this.groupBox_PointInTime.TabStop = false;
            this.groupBox_PointInTime.Text = "Point in Time Sky";
            // 
            // textBox_PointInTimeTargetLux
            // 
            this.textBox_PointInTimeTargetLux.BackColor = System.Drawing.Color.White;
            this.textBox_PointInTimeTargetLux.Location = new System.Drawing.Point(545, 34);
            this.textBox_PointInTimeTargetLux.Name = "textBox_PointInTimeTargetLux";
            this.textBox_PointInTimeTargetLux.Size = new System.Drawing.Size(52, 20);
            this.textBox_PointInTimeTargetLux.TabIndex = 5;
            this.textBox_PointInTimeTargetLux.Text = "500";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(478, 36);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(61, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "Target Lux:";
            // 
            // dateTime_PinT
            // 
            this.dateTime_PinT.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTime_PinT.Location = new System.Drawing.Point(217, 33);
            this.dateTime_PinT.Name = "dateTime_PinT";
            this.dateTime_PinT.Size = new System.Drawing.Size(121, 20);
            this.dateTime_PinT.TabIndex = 138;
            // 
            // label34
            // 
            this.label34.AutoSize = true;
            this.label34.Location = new System.Drawing.Point(351, 15);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(23, 13);
            this.label34.TabIndex = 139;
            this.label34.Text = "Hrs";
            // 
            // label43
            // 
            this.label43.AutoSize = true;
            this.label43.Location = new System.Drawing.Point(410, 15);
            this.label43.Name = "label43";
            this.label43.Size = new System.Drawing.Size(29, 13);
            this.label43.TabIndex = 140;
            this.label43.Text = "Mins";
            // 
            // num_PinTHr
            // 
            this.num_PinTHr.Location = new System.Drawing.Point(344, 33);
            this.num_PinTHr.Maximum = new decimal(new int[] {
            23,
            0,
            0,
            0});
            this.num_PinTHr.Name = "num_PinTHr";
            this.num_PinTHr.Size = new System.Drawing.Size(55, 20);
            this.num_PinTHr.TabIndex = 141;
            this.num_PinTHr.Value = new decimal(new int[] {
            12,
            0,
            0,
            0});
            // 
            // num_PinTMin
            // 
            this.num_PinTMin.Location = new System.Drawing.Point(405, 33);
            this.num_PinTMin.Maximum = new decimal(new int[] {
            59,
            0,
            0,
            0});
            this.num_PinTMin.Name = "num_PinTMin";
            this.num_PinTMin.Size = new System.Drawing.Size(55, 20);
            this.num_PinTMin.TabIndex = 142;
            // 
            // label44
            // 
            this.label44.AutoSize = true;
            this.label44.Location = new System.Drawing.Point(214, 36);
            this.label44.Name = "label44";
            this.label44.Size = new System.Drawing.Size(0, 13);
            this.label44.TabIndex = 137;
            // 
            // label45
            // 
            this.label45.AutoSize = true;
            this.label45.Location = new System.Drawing.Point(19, 36);
            this.label45.Name = "label45";
            this.label45.Size = new System.Drawing.Size(28, 13);
            this.label45.TabIndex = 136;
            this.label45.Text = "Sky:";
            // 
            // comboBox_PinTSky
            // 
            this.comboBox_PinTSky.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_PinTSky.FormattingEnabled = true;
            this.comboBox_PinTSky.Location = new System.Drawing.Point(53, 33);
            this.comboBox_PinTSky.Name = "comboBox_PinTSky";
            this.comboBox_PinTSky.Size = new System.Drawing.Size(138, 21);
            this.comboBox_PinTSky.TabIndex = 135;
            this.comboBox_PinTSky.SelectedIndexChanged += new System.EventHandler(this.comboBox_PinTSky_SelectedIndexChanged);
            // 
            // groupBox_DF_Sky
            // 
            this.groupBox_DF_Sky.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_DF_Sky.Controls.Add(this.textBox_ROLDFBounces);
            this.groupBox_DF_Sky.Controls.Add(this.label_ROLDFBounces);
            this.groupBox_DF_Sky.Controls.Add(this.label_ROLDFTarget);
            this.groupBox_DF_Sky.Controls.Add(this.textBox_ROLDFTarget);
            this.groupBox_DF_Sky.Controls.Add(this.label_dfSky);
            this.groupBox_DF_Sky.Controls.Add(this.label31);
            this.groupBox_DF_Sky.Controls.Add(this.comboBox_DayfactSky);
            this.groupBox_DF_Sky.Location = new System.Drawing.Point(6, 16);
            this.groupBox_DF_Sky.Name = "groupBox_DF_Sky";
            this.groupBox_DF_Sky.Size = new System.Drawing.Size(651, 72);
            this.groupBox_DF_Sky.TabIndex = 51;
            this.groupBox_DF_Sky.TabStop = false;
            this.groupBox_DF_Sky.Text = "Daylight Factor";
            // 
            // textBox_ROLDFBounces
            // 
            this.textBox_ROLDFBounces.Location = new System.Drawing.Point(517, 32);
            this.textBox_ROLDFBounces.Name = "textBox_ROLDFBounces";
            this.textBox_ROLDFBounces.Size = new System.Drawing.Size(69, 20);
            this.textBox_ROLDFBounces.TabIndex = 141;
            // 
            // label_ROLDFBounces
            // 
            this.label_ROLDFBounces.AutoSize = true;
            this.label_ROLDFBounces.Location = new System.Drawing.Point(420, 36);
            this.label_ROLDFBounces.Name = "label_ROLDFBounces";
            this.label_ROLDFBounces.Size = new System.Drawing.Size(91, 13);
            this.label_ROLDFBounces.TabIndex = 140;
            this.label_ROLDFBounces.Text = "ROL DF Bounces";
            // 
            // label_ROLDFTarget
            // 
            this.label_ROLDFTarget.AutoSize = true;
            this.label_ROLDFTarget.Location = new System.Drawing.Point(245, 36);
            this.label_ROLDFTarget.Name = "label_ROLDFTarget";
            this.label_ROLDFTarget.Size = new System.Drawing.Size(80, 13);
            this.label_ROLDFTarget.TabIndex = 139;
            this.label_ROLDFTarget.Text = "ROL DF Target";
            // 
            // textBox_ROLDFTarget
            // 
            this.textBox_ROLDFTarget.Location = new System.Drawing.Point(330, 32);
            this.textBox_ROLDFTarget.Name = "textBox_ROLDFTarget";
            this.textBox_ROLDFTarget.Size = new System.Drawing.Size(69, 20);
            this.textBox_ROLDFTarget.TabIndex = 138;
            // 
            // label_dfSky
            // 
            this.label_dfSky.AutoSize = true;
            this.label_dfSky.Location = new System.Drawing.Point(214, 36);
            this.label_dfSky.Name = "label_dfSky";
            this.label_dfSky.Size = new System.Drawing.Size(0, 13);
            this.label_dfSky.TabIndex = 137;
            // 
            // label31
            // 
            this.label31.AutoSize = true;
            this.label31.Location = new System.Drawing.Point(19, 36);
            this.label31.Name = "label31";
            this.label31.Size = new System.Drawing.Size(28, 13);
            this.label31.TabIndex = 136;
            this.label31.Text = "Sky:";
            // 
            // comboBox_DayfactSky
            // 
            this.comboBox_DayfactSky.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_DayfactSky.FormattingEnabled = true;
            this.comboBox_DayfactSky.Location = new System.Drawing.Point(53, 33);
            this.comboBox_DayfactSky.Name = "comboBox_DayfactSky";
            this.comboBox_DayfactSky.Size = new System.Drawing.Size(138, 21);
            this.comboBox_DayfactSky.TabIndex = 135;
            // 
            // groupBox_Sunpath
            // 
            this.groupBox_Sunpath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_Sunpath.Controls.Add(this.numericUpDown_SunpathMinuteInterval);
            this.groupBox_Sunpath.Controls.Add(this.checkBox_SunpathDefaultDates);
            this.groupBox_Sunpath.Controls.Add(this.label1);
            this.groupBox_Sunpath.Controls.Add(this.label2);
            this.groupBox_Sunpath.Controls.Add(this.dateTimePicker_SunpathEnd);
            this.groupBox_Sunpath.Controls.Add(this.label3);
            this.groupBox_Sunpath.Controls.Add(this.dateTimePicker_SunpathStart);
            this.groupBox_Sunpath.Location = new System.Drawing.Point(6, 192);
            this.groupBox_Sunpath.Name = "groupBox_Sunpath";
            this.groupBox_Sunpath.Size = new System.Drawing.Size(651, 139);
            this.groupBox_Sunpath.TabIndex = 67;
            this.groupBox_Sunpath.TabStop = false;
            this.groupBox_Sunpath.Text = "Sunpath Diagram";
            // 
            // numericUpDown_SunpathMinuteInterval
            // 
            this.numericUpDown_SunpathMinuteInterval.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numericUpDown_SunpathMinuteInterval.Location = new System.Drawing.Point(97, 96);
            this.numericUpDown_SunpathMinuteInterval.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.numericUpDown_SunpathMinuteInterval.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numericUpDown_SunpathMinuteInterval.Name = "numericUpDown_SunpathMinuteInterval";
            this.numericUpDown_SunpathMinuteInterval.Size = new System.Drawing.Size(62, 20);
            this.numericUpDown_SunpathMinuteInterval.TabIndex = 70;
            this.numericUpDown_SunpathMinuteInterval.Value = new decimal(new int[] {
            60,
            0,
            0,
            0});
            // 
            // checkBox_SunpathDefaultDates
            // 
            this.checkBox_SunpathDefaultDates.AutoSize = true;
            this.checkBox_SunpathDefaultDates.Location = new System.Drawing.Point(6, 25);
            this.checkBox_SunpathDefaultDates.Name = "checkBox_SunpathDefaultDates";
            this.checkBox_SunpathDefaultDates.Size = new System.Drawing.Size(208, 17);
            this.checkBox_SunpathDefaultDates.TabIndex = 69;
            this.checkBox_SunpathDefaultDates.Text = "Default Days (Mar-21, Jun-21, Dec-21)";
            this.checkBox_SunpathDefaultDates.UseVisualStyleBackColor = true;
            this.checkBox_SunpathDefaultDates.CheckedChanged += new System.EventHandler(this.checkBox_SunpathDefaultDates_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 98);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(85, 13);
            this.label1.TabIndex = 63;
            this.label1.Text = "Minutes Interval:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(221, 64);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 13);
            this.label2.TabIndex = 68;
            this.label2.Text = "End date:";
            // 
            // dateTimePicker_SunpathEnd
            // 
            this.dateTimePicker_SunpathEnd.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePicker_SunpathEnd.Location = new System.Drawing.Point(283, 58);
            this.dateTimePicker_SunpathEnd.Name = "dateTimePicker_SunpathEnd";
            this.dateTimePicker_SunpathEnd.Size = new System.Drawing.Size(146, 20);
            this.dateTimePicker_SunpathEnd.TabIndex = 67;
            this.dateTimePicker_SunpathEnd.Value = new System.DateTime(2016, 9, 29, 0, 0, 0, 0);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 65);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(56, 13);
            this.label3.TabIndex = 66;
            this.label3.Text = "Start date:";
            // 
            // dateTimePicker_SunpathStart
            // 
            this.dateTimePicker_SunpathStart.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePicker_SunpathStart.Location = new System.Drawing.Point(68, 59);
            this.dateTimePicker_SunpathStart.Name = "dateTimePicker_SunpathStart";
            this.dateTimePicker_SunpathStart.Size = new System.Drawing.Size(146, 20);
            this.dateTimePicker_SunpathStart.TabIndex = 65;
            this.dateTimePicker_SunpathStart.Value = new System.DateTime(2016, 9, 29, 0, 0, 0, 0);
            // 
            // tab_PartO
            // 
            this.tab_PartO.Location = new System.Drawing.Point(4, 22);
            this.tab_PartO.Name = "tab_PartO";
            this.tab_PartO.Padding = new System.Windows.Forms.Padding(3);
            this.tab_PartO.Size = new System.Drawing.Size(678, 684);
            this.tab_PartO.TabIndex = 9;
            this.tab_PartO.Text = "Part O";
            this.tab_PartO.UseVisualStyleBackColor = true;
            // 
            // tab_ModelTransla
            // 
            this.tab_ModelTransla.Location = new System.Drawing.Point(4, 22);
            this.tab_ModelTransla.Name = "tab_ModelTransla";
            this.tab_ModelTransla.Padding = new System.Windows.Forms.Padding(3);
            this.tab_ModelTransla.Size = new System.Drawing.Size(678, 684);
            this.tab_ModelTransla.TabIndex = 7;
            this.tab_ModelTransla.Text = "Model Translations";
            this.tab_ModelTransla.UseVisualStyleBackColor = true;
            // 
            // button_AddBespokeTags
            // 
            this.button_AddBespokeTags.Location = new System.Drawing.Point(35, 62);
            this.button_AddBespokeTags.Name = "button_AddBespokeTags";
            this.button_AddBespokeTags.Size = new System.Drawing.Size(111, 23);
            this.button_AddBespokeTags.TabIndex = 48;
            this.button_AddBespokeTags.Text = "Add Bespoke Tags";
            this.button_AddBespokeTags.UseVisualStyleBackColor = true;
            this.button_AddBespokeTags.Click += new System.EventHandler(this.button_AddBespokeTags_Click);
            // 
            // ProjectSettingsCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tab_projectTabs);
            this.Name = "ProjectSettingsCtrl";
            this.Size = new System.Drawing.Size(686, 710);
            this.tab_General.ResumeLayout(false);
            this.tab_General.PerformLayout();
            this.groupBox_MiscGeneral.ResumeLayout(false);
            this.groupBox_MiscGeneral.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.num_Celldim)).EndInit();
            this.groupBox_ProjectType.ResumeLayout(false);
            this.groupBox_ProjectType.PerformLayout();
            this.groupBox_Tags.ResumeLayout(false);
            this.groupBox_Tags.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_ProjectDetails)).EndInit();
            this.tab_projectTabs.ResumeLayout(false);
            this.tab_calc.ResumeLayout(false);
            this.groupBox_Misc.ResumeLayout(false);
            this.groupBox_Misc.PerformLayout();
            this.groupBox_PointInTime.ResumeLayout(false);
            this.groupBox_PointInTime.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.num_PinTHr)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_PinTMin)).EndInit();
            this.groupBox_DF_Sky.ResumeLayout(false);
            this.groupBox_DF_Sky.PerformLayout();
            this.groupBox_Sunpath.ResumeLayout(false);
            this.groupBox_Sunpath.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SunpathMinuteInterval)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.TabPage tab_ClimateDaylight;
        private System.Windows.Forms.TabPage tab_Criteria;
        private System.Windows.Forms.TabPage tab_General;
        private System.Windows.Forms.GroupBox groupBox_MiscGeneral;
        private System.Windows.Forms.CheckBox checkBox_IgnoreNorth;
        private System.Windows.Forms.NumericUpDown num_Celldim;
        private System.Windows.Forms.CheckBox checkBox_NestedGrid;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.CheckBox checkBox_AutoCubeSize;
        private System.Windows.Forms.GroupBox groupBox_ProjectType;
        private System.Windows.Forms.RadioButton rdbtn_ProposedScheme;
        private System.Windows.Forms.RadioButton rdbtn_Neighbour;
        private System.Windows.Forms.GroupBox groupBox_Location;
        private System.Windows.Forms.GroupBox groupBox_Tags;
        private System.Windows.Forms.Label label49;
        private System.Windows.Forms.DataGridView dataGridView_ProjectDetails;
        private System.Windows.Forms.DateTimePicker dateTime_AnalyzeDate;
        private System.Windows.Forms.Button button_AddDate;
        private System.Windows.Forms.CheckBox checkBox_CurrentDate;
        private System.Windows.Forms.TextBox txtFilepath;
        private System.Windows.Forms.TabControl tab_projectTabs;
        protected System.Windows.Forms.TabPage tab_ModelTransla;
        private System.Windows.Forms.DataGridViewTextBoxColumn TagName;
        private System.Windows.Forms.DataGridViewTextBoxColumn TagValue;
        private System.Windows.Forms.TabPage tab_calc;
        private System.Windows.Forms.GroupBox groupBox_PointInTime;
        private System.Windows.Forms.DateTimePicker dateTime_PinT;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.Label label43;
        private System.Windows.Forms.NumericUpDown num_PinTHr;
        private System.Windows.Forms.NumericUpDown num_PinTMin;
        private System.Windows.Forms.Label label44;
        private System.Windows.Forms.Label label45;
        private System.Windows.Forms.ComboBox comboBox_PinTSky;
        private System.Windows.Forms.GroupBox groupBox_DF_Sky;
        private System.Windows.Forms.Label label_dfSky;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.ComboBox comboBox_DayfactSky;
        protected System.Windows.Forms.CheckBox checkBox_AutoCorrectWindowOrientation;
        private System.Windows.Forms.TabPage tab_PartO;
        private System.Windows.Forms.GroupBox groupBox_Sunpath;
        private System.Windows.Forms.NumericUpDown numericUpDown_SunpathMinuteInterval;
        private System.Windows.Forms.CheckBox checkBox_SunpathDefaultDates;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.DateTimePicker dateTimePicker_SunpathEnd;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.DateTimePicker dateTimePicker_SunpathStart;
        private System.Windows.Forms.TextBox textBox_PointInTimeTargetLux;
        private System.Windows.Forms.Label label4;
        protected System.Windows.Forms.Label label_ROLDFTarget;
        protected System.Windows.Forms.TextBox textBox_ROLDFTarget;
        private System.Windows.Forms.CheckBox checkBox_UseUniformGridPointsForRoom;
        protected System.Windows.Forms.GroupBox groupBox_Misc;
        protected System.Windows.Forms.TextBox textBox_ROLDFBounces;
        protected System.Windows.Forms.Label label_ROLDFBounces;
        protected System.Windows.Forms.CheckBox checkBox_EnableSelectEntitiesFromLinks;
        protected System.Windows.Forms.CheckBox checkBox_AllowEntitiesFromLinks;
        private System.Windows.Forms.Button button_AddBespokeTags;
    }
}
