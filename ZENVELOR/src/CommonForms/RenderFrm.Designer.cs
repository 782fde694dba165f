namespace ZENVELOR.CommonForms
{
    partial class RenderFrm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RenderFrm));
            this.btnStartStop = new System.Windows.Forms.Button();
            this.num_noRaypPx = new System.Windows.Forms.NumericUpDown();
            this.lbl_subPixel = new System.Windows.Forms.Label();
            this.txt_Viewpos = new System.Windows.Forms.TextBox();
            this.lbl_viewPos = new System.Windows.Forms.Label();
            this.txt_Viewdir = new System.Windows.Forms.TextBox();
            this.lbl_dir = new System.Windows.Forms.Label();
            this.txt_viewAng = new System.Windows.Forms.TextBox();
            this.lbl_viewAng = new System.Windows.Forms.Label();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.button_CameraPos = new System.Windows.Forms.Button();
            this.button_CameraDir = new System.Windows.Forms.Button();
            this.grp_camSettings = new System.Windows.Forms.GroupBox();
            this.button_MultipleCameras = new System.Windows.Forms.Button();
            this.checkBox_SetResolutionToDialogSize = new System.Windows.Forms.CheckBox();
            this.checkBox_RenderMultipleCameras = new System.Windows.Forms.CheckBox();
            this.button_cameraRefresh = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.cmb_cadCams = new System.Windows.Forms.ComboBox();
            this.lbl_cam = new System.Windows.Forms.Label();
            this.cmb_CameraType = new System.Windows.Forms.ComboBox();
            this.button_Resize = new System.Windows.Forms.Button();
            this.lbl_resol = new System.Windows.Forms.Label();
            this.txt_Res = new System.Windows.Forms.TextBox();
            this.chk_PickCamFromModel = new System.Windows.Forms.CheckBox();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.tabControl_settings = new System.Windows.Forms.TabControl();
            this.tabGeneral = new System.Windows.Forms.TabPage();
            this.groupBoxRaytracing = new System.Windows.Forms.GroupBox();
            this.label14 = new System.Windows.Forms.Label();
            this.num_bounces = new System.Windows.Forms.NumericUpDown();
            this.groupBox_Walkthrough = new System.Windows.Forms.GroupBox();
            this.label_PathStartEnd = new System.Windows.Forms.Label();
            this.chk_Walkthrough = new System.Windows.Forms.CheckBox();
            this.txt_StepSize = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.button_WalkthorughFace = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.chk_FixedLookat = new System.Windows.Forms.CheckBox();
            this.groupBox_Misc = new System.Windows.Forms.GroupBox();
            this.chk_AddHeader = new System.Windows.Forms.CheckBox();
            this.chk_RemoveFalseground = new System.Windows.Forms.CheckBox();
            this.chk_Interactive = new System.Windows.Forms.CheckBox();
            this.chk_ShowProgress = new System.Windows.Forms.CheckBox();
            this.groupBox_Location = new System.Windows.Forms.GroupBox();
            this.lbl_locName = new System.Windows.Forms.Label();
            this.chk_skytext = new System.Windows.Forms.CheckBox();
            this.lblLatLong = new System.Windows.Forms.Label();
            this.lbl_skyimage = new System.Windows.Forms.Label();
            this.comboBox_Sky = new System.Windows.Forms.ComboBox();
            this.label_solInfo = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.dateTimePicker1 = new System.Windows.Forms.DateTimePicker();
            this.button_skytext = new System.Windows.Forms.Button();
            this.label12 = new System.Windows.Forms.Label();
            this.num_Min = new System.Windows.Forms.NumericUpDown();
            this.label13 = new System.Windows.Forms.Label();
            this.num_Hr = new System.Windows.Forms.NumericUpDown();
            this.groupBox_Shading = new System.Windows.Forms.GroupBox();
            this.radioButton_LocalShading = new System.Windows.Forms.RadioButton();
            this.radioButton_AmbientOccl = new System.Windows.Forms.RadioButton();
            this.radioButton_GlobalIllum = new System.Windows.Forms.RadioButton();
            this.tabShadow = new System.Windows.Forms.TabPage();
            this.button_ShadowProposedColor = new System.Windows.Forms.Button();
            this.checkBox_UseFixedColorForProposed = new System.Windows.Forms.CheckBox();
            this.chk_shadowFalsecolor = new System.Windows.Forms.CheckBox();
            this.label21 = new System.Windows.Forms.Label();
            this.chk_combinedShadows = new System.Windows.Forms.CheckBox();
            this.label18 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.txt_ShadowIntensity = new System.Windows.Forms.TextBox();
            this.chk_NewShadowOnly = new System.Windows.Forms.CheckBox();
            this.tabPotentialGlare = new System.Windows.Forms.TabPage();
            this.grp_glare = new System.Windows.Forms.GroupBox();
            this.groupBox_ImageOptions = new System.Windows.Forms.GroupBox();
            this.checkBox_DirectGlareFromSunImage = new System.Windows.Forms.CheckBox();
            this.groupBox_DegreeLines = new System.Windows.Forms.GroupBox();
            this.checkBox_ShowVisorLine = new System.Windows.Forms.CheckBox();
            this.label10 = new System.Windows.Forms.Label();
            this.comboBox_DegreeTextLocation = new System.Windows.Forms.ComboBox();
            this.checkBox_ShowDegreeTexts = new System.Windows.Forms.CheckBox();
            this.textBox_DegreeInterval = new System.Windows.Forms.TextBox();
            this.label_DegreeInterval = new System.Windows.Forms.Label();
            this.checkBox_ShowThreeDegreeLine = new System.Windows.Forms.CheckBox();
            this.checkBox_ShowDegreeLines = new System.Windows.Forms.CheckBox();
            this.chk_glarehours = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.num_GlareHr = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.checkBox_DirectGlareFromSunReport = new System.Windows.Forms.CheckBox();
            this.groupBox_VeilingOptions = new System.Windows.Forms.GroupBox();
            this.label_VeilingThreshold = new System.Windows.Forms.Label();
            this.txt_glareAge = new System.Windows.Forms.TextBox();
            this.label23 = new System.Windows.Forms.Label();
            this.textBox_VeilingThreshold = new System.Windows.Forms.TextBox();
            this.chk_taldetecGlareWeights = new System.Windows.Forms.CheckBox();
            this.tabGlareDGP = new System.Windows.Forms.TabPage();
            this.groupBox_GlareDGP = new System.Windows.Forms.GroupBox();
            this.label15 = new System.Windows.Forms.Label();
            this.chk_DGPDefault = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.txt_DGPFact = new System.Windows.Forms.TextBox();
            this.tabFalsecolor = new System.Windows.Forms.TabPage();
            this.label_NoOfContours = new System.Windows.Forms.Label();
            this.textBox_NoOfContours = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label_MaxScale = new System.Windows.Forms.Label();
            this.txt_falsecolorMax = new System.Windows.Forms.TextBox();
            this.radioButton_IrradContourGrad = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.radioButton_IrradContourLine = new System.Windows.Forms.RadioButton();
            this.radioButton_IrradContourBand = new System.Windows.Forms.RadioButton();
            this.tabRad = new System.Windows.Forms.TabPage();
            this.lbl_amb = new System.Windows.Forms.Label();
            this.groupBox_Ambient = new System.Windows.Forms.GroupBox();
            this.label19 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.num_IndirectSS = new System.Windows.Forms.NumericUpDown();
            this.num_IndirectBounces = new System.Windows.Forms.NumericUpDown();
            this.label35 = new System.Windows.Forms.Label();
            this.num_IndirRays = new System.Windows.Forms.NumericUpDown();
            this.num_IndirectRes = new System.Windows.Forms.NumericUpDown();
            this.label33 = new System.Windows.Forms.Label();
            this.label34 = new System.Windows.Forms.Label();
            this.num_IndirectAcc = new System.Windows.Forms.NumericUpDown();
            this.chk_RadViewer = new System.Windows.Forms.CheckBox();
            this.checkBox_AddDegreeLinesRad = new System.Windows.Forms.CheckBox();
            this.checkBox_IgnoreGlareAngle = new System.Windows.Forms.CheckBox();
            this.label22 = new System.Windows.Forms.Label();
            this.comboBox_ImageToShow = new System.Windows.Forms.ComboBox();
            this.comboBox_ShadowDates = new System.Windows.Forms.ComboBox();
            this.label48 = new System.Windows.Forms.Label();
            this.num_SolarEndMins = new System.Windows.Forms.NumericUpDown();
            this.label20 = new System.Windows.Forms.Label();
            this.num_SolarEndHrs = new System.Windows.Forms.NumericUpDown();
            this.label32 = new System.Windows.Forms.Label();
            this.datetime_SolarEnd = new System.Windows.Forms.DateTimePicker();
            this.num_ShadowStep = new System.Windows.Forms.NumericUpDown();
            this.label49 = new System.Windows.Forms.Label();
            this.datetime_SolarSt = new System.Windows.Forms.DateTimePicker();
            this.num_SolarStMins = new System.Windows.Forms.NumericUpDown();
            this.label46 = new System.Windows.Forms.Label();
            this.label50 = new System.Windows.Forms.Label();
            this.label47 = new System.Windows.Forms.Label();
            this.num_SolarStHrs = new System.Windows.Forms.NumericUpDown();
            this.groupBox_PotentialGlareMainOptions = new System.Windows.Forms.GroupBox();
            this.label28 = new System.Windows.Forms.Label();
            this.checkBox_GlareUseRecommendedSettings = new System.Windows.Forms.CheckBox();
            this.comboBox_GlareReportMode = new System.Windows.Forms.ComboBox();
            this.groupBox_ImageMainOptions = new System.Windows.Forms.GroupBox();
            this.label_SkyType = new System.Windows.Forms.Label();
            this.label30 = new System.Windows.Forms.Label();
            this.comboBox_RaytracingMethod = new System.Windows.Forms.ComboBox();
            this.groupBox_DgpMainOptions = new System.Windows.Forms.GroupBox();
            this.checkBox_UseRecommendedSettingsDGP = new System.Windows.Forms.CheckBox();
            this.label_DgpStartDate = new System.Windows.Forms.Label();
            this.dateTimePicker_DGP_StartDate = new System.Windows.Forms.DateTimePicker();
            this.label29 = new System.Windows.Forms.Label();
            this.label31 = new System.Windows.Forms.Label();
            this.numericUpDown_DGP_StartHour = new System.Windows.Forms.NumericUpDown();
            this.numericUpDown_DGP_StartMinute = new System.Windows.Forms.NumericUpDown();
            this.label25 = new System.Windows.Forms.Label();
            this.numericUpDown_DGP_MinuteStep = new System.Windows.Forms.NumericUpDown();
            this.checkBox_MultipleRenderDGP = new System.Windows.Forms.CheckBox();
            this.numericUpDown_DGP_EndHour = new System.Windows.Forms.NumericUpDown();
            this.label_DgpEndDate = new System.Windows.Forms.Label();
            this.numericUpDown_DGP_EndMinute = new System.Windows.Forms.NumericUpDown();
            this.dateTimePicker_DGP_EndDate = new System.Windows.Forms.DateTimePicker();
            this.label26 = new System.Windows.Forms.Label();
            this.label27 = new System.Windows.Forms.Label();
            this.chk_GlareRpt = new System.Windows.Forms.CheckBox();
            this.trackBar_Exposure = new System.Windows.Forms.TrackBar();
            this.lbl_Exposure = new System.Windows.Forms.Label();
            this.lbl_model = new System.Windows.Forms.Label();
            this.comboBox_RenderGroup = new System.Windows.Forms.ComboBox();
            this.groupBox_Imagetype = new System.Windows.Forms.GroupBox();
            this.radioButton_GlareDGP = new System.Windows.Forms.RadioButton();
            this.radioButton_PotenialGlare = new System.Windows.Forms.RadioButton();
            this.button_settings = new System.Windows.Forms.Button();
            this.radioButton_Image = new System.Windows.Forms.RadioButton();
            this.radioButton_Irradiance = new System.Windows.Forms.RadioButton();
            this.radioButton_FullShadow = new System.Windows.Forms.RadioButton();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panel_CameraSettings = new System.Windows.Forms.Panel();
            this.groupBox_Tonemapper = new System.Windows.Forms.GroupBox();
            this.comboBox_Tonemapper = new System.Windows.Forms.ComboBox();
            this.groupBox_Exposure = new System.Windows.Forms.GroupBox();
            this.groupBox_ShadowMainOptions = new System.Windows.Forms.GroupBox();
            this.groupBox_ImageZoom = new System.Windows.Forms.GroupBox();
            this.button_ResetZoom = new System.Windows.Forms.Button();
            this.label_ZoomPercent = new System.Windows.Forms.Label();
            this.button_BestFit = new System.Windows.Forms.Button();
            this.button_ZoomIn = new System.Windows.Forms.Button();
            this.button_ZoomOut = new System.Windows.Forms.Button();
            this.panel_PictureBoxHolder = new System.Windows.Forms.Panel();
            this.checkBox_ShowVeilingByMinute = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.num_noRaypPx)).BeginInit();
            this.menuStrip1.SuspendLayout();
            this.grp_camSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.tabControl_settings.SuspendLayout();
            this.tabGeneral.SuspendLayout();
            this.groupBoxRaytracing.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.num_bounces)).BeginInit();
            this.groupBox_Walkthrough.SuspendLayout();
            this.groupBox_Misc.SuspendLayout();
            this.groupBox_Location.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.num_Min)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_Hr)).BeginInit();
            this.groupBox_Shading.SuspendLayout();
            this.tabShadow.SuspendLayout();
            this.tabPotentialGlare.SuspendLayout();
            this.grp_glare.SuspendLayout();
            this.groupBox_ImageOptions.SuspendLayout();
            this.groupBox_DegreeLines.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.num_GlareHr)).BeginInit();
            this.groupBox_VeilingOptions.SuspendLayout();
            this.tabGlareDGP.SuspendLayout();
            this.groupBox_GlareDGP.SuspendLayout();
            this.tabFalsecolor.SuspendLayout();
            this.tabRad.SuspendLayout();
            this.groupBox_Ambient.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.num_IndirectSS)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_IndirectBounces)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_IndirRays)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_IndirectRes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_IndirectAcc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_SolarEndMins)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_SolarEndHrs)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_ShadowStep)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_SolarStMins)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_SolarStHrs)).BeginInit();
            this.groupBox_PotentialGlareMainOptions.SuspendLayout();
            this.groupBox_ImageMainOptions.SuspendLayout();
            this.groupBox_DgpMainOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_DGP_StartHour)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_DGP_StartMinute)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_DGP_MinuteStep)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_DGP_EndHour)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_DGP_EndMinute)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_Exposure)).BeginInit();
            this.groupBox_Imagetype.SuspendLayout();
            this.panel_CameraSettings.SuspendLayout();
            this.groupBox_Tonemapper.SuspendLayout();
            this.groupBox_Exposure.SuspendLayout();
            this.groupBox_ShadowMainOptions.SuspendLayout();
            this.groupBox_ImageZoom.SuspendLayout();
            this.panel_PictureBoxHolder.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnStartStop
            // 
            this.btnStartStop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnStartStop.Location = new System.Drawing.Point(1076, 741);
            this.btnStartStop.Name = "btnStartStop";
            this.btnStartStop.Size = new System.Drawing.Size(100, 25);
            this.btnStartStop.TabIndex = 0;
            this.btnStartStop.Text = "Render";
            this.btnStartStop.UseVisualStyleBackColor = true;
            this.btnStartStop.Click += new System.EventHandler(this.btnStartStop_Click);
            // 
            // num_noRaypPx
            // 
            this.num_noRaypPx.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.num_noRaypPx.Location = new System.Drawing.Point(987, 741);
            this.num_noRaypPx.Maximum = new decimal(new int[] {
            1000000000,
            0,
            0,
            0});
            this.num_noRaypPx.Name = "num_noRaypPx";
            this.num_noRaypPx.Size = new System.Drawing.Size(54, 20);
            this.num_noRaypPx.TabIndex = 24;
            this.num_noRaypPx.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // lbl_subPixel
            // 
            this.lbl_subPixel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lbl_subPixel.AutoSize = true;
            this.lbl_subPixel.Location = new System.Drawing.Point(926, 743);
            this.lbl_subPixel.Name = "lbl_subPixel";
            this.lbl_subPixel.Size = new System.Drawing.Size(50, 13);
            this.lbl_subPixel.TabIndex = 25;
            this.lbl_subPixel.Text = "Iterations";
            // 
            // txt_Viewpos
            // 
            this.txt_Viewpos.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_Viewpos.Location = new System.Drawing.Point(94, 140);
            this.txt_Viewpos.Name = "txt_Viewpos";
            this.txt_Viewpos.Size = new System.Drawing.Size(107, 20);
            this.txt_Viewpos.TabIndex = 33;
            this.txt_Viewpos.Text = "0.28, -0.79, 0.28";
            // 
            // lbl_viewPos
            // 
            this.lbl_viewPos.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbl_viewPos.AutoSize = true;
            this.lbl_viewPos.Location = new System.Drawing.Point(6, 143);
            this.lbl_viewPos.Name = "lbl_viewPos";
            this.lbl_viewPos.Size = new System.Drawing.Size(72, 13);
            this.lbl_viewPos.TabIndex = 32;
            this.lbl_viewPos.Text = "View position:";
            // 
            // txt_Viewdir
            // 
            this.txt_Viewdir.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_Viewdir.Location = new System.Drawing.Point(94, 167);
            this.txt_Viewdir.Name = "txt_Viewdir";
            this.txt_Viewdir.Size = new System.Drawing.Size(107, 20);
            this.txt_Viewdir.TabIndex = 35;
            this.txt_Viewdir.Text = "0.28, -0.66, 0.28";
            // 
            // lbl_dir
            // 
            this.lbl_dir.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbl_dir.AutoSize = true;
            this.lbl_dir.Location = new System.Drawing.Point(6, 171);
            this.lbl_dir.Name = "lbl_dir";
            this.lbl_dir.Size = new System.Drawing.Size(46, 13);
            this.lbl_dir.TabIndex = 34;
            this.lbl_dir.Text = "Look at:";
            // 
            // txt_viewAng
            // 
            this.txt_viewAng.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_viewAng.Location = new System.Drawing.Point(94, 197);
            this.txt_viewAng.Name = "txt_viewAng";
            this.txt_viewAng.Size = new System.Drawing.Size(56, 20);
            this.txt_viewAng.TabIndex = 37;
            this.txt_viewAng.Text = "40";
            // 
            // lbl_viewAng
            // 
            this.lbl_viewAng.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbl_viewAng.AutoSize = true;
            this.lbl_viewAng.Location = new System.Drawing.Point(6, 200);
            this.lbl_viewAng.Name = "lbl_viewAng";
            this.lbl_viewAng.Size = new System.Drawing.Size(62, 13);
            this.lbl_viewAng.TabIndex = 36;
            this.lbl_viewAng.Text = "View angle:";
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // menuStrip1
            // 
            this.menuStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 24);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(735, 24);
            this.menuStrip1.TabIndex = 40;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(82, 20);
            this.fileToolStripMenuItem.Text = "Load model";
            // 
            // button_CameraPos
            // 
            this.button_CameraPos.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_CameraPos.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.button_CameraPos.Location = new System.Drawing.Point(207, 141);
            this.button_CameraPos.Name = "button_CameraPos";
            this.button_CameraPos.Size = new System.Drawing.Size(22, 19);
            this.button_CameraPos.TabIndex = 47;
            this.button_CameraPos.UseVisualStyleBackColor = true;
            this.button_CameraPos.Click += new System.EventHandler(this.button_CameraPos_Click);
            // 
            // button_CameraDir
            // 
            this.button_CameraDir.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_CameraDir.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.button_CameraDir.Location = new System.Drawing.Point(207, 168);
            this.button_CameraDir.Name = "button_CameraDir";
            this.button_CameraDir.Size = new System.Drawing.Size(22, 19);
            this.button_CameraDir.TabIndex = 48;
            this.button_CameraDir.UseVisualStyleBackColor = true;
            this.button_CameraDir.Click += new System.EventHandler(this.button_CameraDir_Click);
            // 
            // grp_camSettings
            // 
            this.grp_camSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.grp_camSettings.Controls.Add(this.button_MultipleCameras);
            this.grp_camSettings.Controls.Add(this.checkBox_SetResolutionToDialogSize);
            this.grp_camSettings.Controls.Add(this.checkBox_RenderMultipleCameras);
            this.grp_camSettings.Controls.Add(this.button_cameraRefresh);
            this.grp_camSettings.Controls.Add(this.label1);
            this.grp_camSettings.Controls.Add(this.cmb_cadCams);
            this.grp_camSettings.Controls.Add(this.lbl_cam);
            this.grp_camSettings.Controls.Add(this.cmb_CameraType);
            this.grp_camSettings.Controls.Add(this.button_Resize);
            this.grp_camSettings.Controls.Add(this.lbl_resol);
            this.grp_camSettings.Controls.Add(this.txt_Res);
            this.grp_camSettings.Controls.Add(this.chk_PickCamFromModel);
            this.grp_camSettings.Controls.Add(this.lbl_viewPos);
            this.grp_camSettings.Controls.Add(this.button_CameraDir);
            this.grp_camSettings.Controls.Add(this.button_CameraPos);
            this.grp_camSettings.Controls.Add(this.txt_Viewpos);
            this.grp_camSettings.Controls.Add(this.lbl_dir);
            this.grp_camSettings.Controls.Add(this.txt_Viewdir);
            this.grp_camSettings.Controls.Add(this.lbl_viewAng);
            this.grp_camSettings.Controls.Add(this.txt_viewAng);
            this.grp_camSettings.Location = new System.Drawing.Point(3, 55);
            this.grp_camSettings.Name = "grp_camSettings";
            this.grp_camSettings.Size = new System.Drawing.Size(253, 291);
            this.grp_camSettings.TabIndex = 1;
            this.grp_camSettings.TabStop = false;
            this.grp_camSettings.Text = "Camera Settings";
            // 
            // button_MultipleCameras
            // 
            this.button_MultipleCameras.BackgroundImage = global::ZENVELOR.Properties.Resources.Modify;
            this.button_MultipleCameras.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.button_MultipleCameras.Location = new System.Drawing.Point(195, 49);
            this.button_MultipleCameras.Name = "button_MultipleCameras";
            this.button_MultipleCameras.Size = new System.Drawing.Size(30, 25);
            this.button_MultipleCameras.TabIndex = 121;
            this.button_MultipleCameras.UseVisualStyleBackColor = true;
            this.button_MultipleCameras.Click += new System.EventHandler(this.button_MultipleCameras_Click);
            // 
            // checkBox_SetResolutionToDialogSize
            // 
            this.checkBox_SetResolutionToDialogSize.AutoSize = true;
            this.checkBox_SetResolutionToDialogSize.Location = new System.Drawing.Point(6, 255);
            this.checkBox_SetResolutionToDialogSize.Name = "checkBox_SetResolutionToDialogSize";
            this.checkBox_SetResolutionToDialogSize.Size = new System.Drawing.Size(159, 17);
            this.checkBox_SetResolutionToDialogSize.TabIndex = 120;
            this.checkBox_SetResolutionToDialogSize.Text = "Set Resolution to dialog size";
            this.checkBox_SetResolutionToDialogSize.UseVisualStyleBackColor = true;
            // 
            // checkBox_RenderMultipleCameras
            // 
            this.checkBox_RenderMultipleCameras.AutoSize = true;
            this.checkBox_RenderMultipleCameras.Location = new System.Drawing.Point(10, 53);
            this.checkBox_RenderMultipleCameras.Name = "checkBox_RenderMultipleCameras";
            this.checkBox_RenderMultipleCameras.Size = new System.Drawing.Size(144, 17);
            this.checkBox_RenderMultipleCameras.TabIndex = 118;
            this.checkBox_RenderMultipleCameras.Text = "Render Multiple Cameras";
            this.checkBox_RenderMultipleCameras.UseVisualStyleBackColor = true;
            this.checkBox_RenderMultipleCameras.CheckedChanged += new System.EventHandler(this.checkBox_RenderAllCameras_CheckedChanged);
            // 
            // button_cameraRefresh
            // 
            this.button_cameraRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_cameraRefresh.BackgroundImage = global::ZENVELOR.Properties.Resources.refresh;
            this.button_cameraRefresh.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.button_cameraRefresh.Location = new System.Drawing.Point(207, 108);
            this.button_cameraRefresh.Name = "button_cameraRefresh";
            this.button_cameraRefresh.Size = new System.Drawing.Size(22, 19);
            this.button_cameraRefresh.TabIndex = 108;
            this.button_cameraRefresh.UseVisualStyleBackColor = true;
            this.button_cameraRefresh.Click += new System.EventHandler(this.button_cameraRefresh_Click);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 110);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(51, 13);
            this.label1.TabIndex = 107;
            this.label1.Text = "Cameras:";
            // 
            // cmb_cadCams
            // 
            this.cmb_cadCams.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmb_cadCams.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_cadCams.FormattingEnabled = true;
            this.cmb_cadCams.Items.AddRange(new object[] {
            "EXISTING",
            "PROPOSED"});
            this.cmb_cadCams.Location = new System.Drawing.Point(94, 107);
            this.cmb_cadCams.Name = "cmb_cadCams";
            this.cmb_cadCams.Size = new System.Drawing.Size(107, 21);
            this.cmb_cadCams.TabIndex = 106;
            // 
            // lbl_cam
            // 
            this.lbl_cam.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbl_cam.AutoSize = true;
            this.lbl_cam.Location = new System.Drawing.Point(6, 25);
            this.lbl_cam.Name = "lbl_cam";
            this.lbl_cam.Size = new System.Drawing.Size(69, 13);
            this.lbl_cam.TabIndex = 59;
            this.lbl_cam.Text = "Camera type:";
            // 
            // cmb_CameraType
            // 
            this.cmb_CameraType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmb_CameraType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_CameraType.FormattingEnabled = true;
            this.cmb_CameraType.Items.AddRange(new object[] {
            "EXISTING",
            "PROPOSED"});
            this.cmb_CameraType.Location = new System.Drawing.Point(98, 22);
            this.cmb_CameraType.Name = "cmb_CameraType";
            this.cmb_CameraType.Size = new System.Drawing.Size(131, 21);
            this.cmb_CameraType.TabIndex = 58;
            this.cmb_CameraType.SelectedIndexChanged += new System.EventHandler(this.cmb_CameraType_SelectedIndexChanged);
            // 
            // button_Resize
            // 
            this.button_Resize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Resize.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.button_Resize.Location = new System.Drawing.Point(171, 223);
            this.button_Resize.Name = "button_Resize";
            this.button_Resize.Size = new System.Drawing.Size(58, 22);
            this.button_Resize.TabIndex = 53;
            this.button_Resize.Text = "Resize";
            this.button_Resize.UseVisualStyleBackColor = true;
            this.button_Resize.Click += new System.EventHandler(this.button_Resize_Click);
            // 
            // lbl_resol
            // 
            this.lbl_resol.AutoSize = true;
            this.lbl_resol.Location = new System.Drawing.Point(6, 227);
            this.lbl_resol.Name = "lbl_resol";
            this.lbl_resol.Size = new System.Drawing.Size(60, 13);
            this.lbl_resol.TabIndex = 52;
            this.lbl_resol.Text = "Resolution:";
            // 
            // txt_Res
            // 
            this.txt_Res.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_Res.Location = new System.Drawing.Point(94, 223);
            this.txt_Res.Name = "txt_Res";
            this.txt_Res.Size = new System.Drawing.Size(71, 20);
            this.txt_Res.TabIndex = 51;
            this.txt_Res.Text = "400, 400";
            // 
            // chk_PickCamFromModel
            // 
            this.chk_PickCamFromModel.AutoSize = true;
            this.chk_PickCamFromModel.Location = new System.Drawing.Point(10, 84);
            this.chk_PickCamFromModel.Name = "chk_PickCamFromModel";
            this.chk_PickCamFromModel.Size = new System.Drawing.Size(196, 17);
            this.chk_PickCamFromModel.TabIndex = 50;
            this.chk_PickCamFromModel.Text = "Override settings from CAD cameras";
            this.chk_PickCamFromModel.UseVisualStyleBackColor = true;
            this.chk_PickCamFromModel.CheckedChanged += new System.EventHandler(this.chk_PickCamFromModel_CheckedChanged);
            // 
            // pictureBox
            // 
            this.pictureBox.BackColor = System.Drawing.Color.Black;
            this.pictureBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pictureBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureBox.Location = new System.Drawing.Point(5, 9);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(918, 512);
            this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox.TabIndex = 18;
            this.pictureBox.TabStop = false;
            this.pictureBox.ClientSizeChanged += new System.EventHandler(this.pictureBox_ClientSizeChanged);
            this.pictureBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseMove);
            this.pictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseUp);
            // 
            // tabControl_settings
            // 
            this.tabControl_settings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl_settings.Controls.Add(this.tabGeneral);
            this.tabControl_settings.Controls.Add(this.tabShadow);
            this.tabControl_settings.Controls.Add(this.tabPotentialGlare);
            this.tabControl_settings.Controls.Add(this.tabGlareDGP);
            this.tabControl_settings.Controls.Add(this.tabFalsecolor);
            this.tabControl_settings.Controls.Add(this.tabRad);
            this.tabControl_settings.Location = new System.Drawing.Point(12, 84);
            this.tabControl_settings.Margin = new System.Windows.Forms.Padding(2);
            this.tabControl_settings.Name = "tabControl_settings";
            this.tabControl_settings.SelectedIndex = 0;
            this.tabControl_settings.Size = new System.Drawing.Size(910, 685);
            this.tabControl_settings.TabIndex = 122;
            // 
            // tabGeneral
            // 
            this.tabGeneral.BackColor = System.Drawing.SystemColors.Control;
            this.tabGeneral.Controls.Add(this.groupBoxRaytracing);
            this.tabGeneral.Controls.Add(this.groupBox_Walkthrough);
            this.tabGeneral.Controls.Add(this.groupBox_Misc);
            this.tabGeneral.Controls.Add(this.groupBox_Location);
            this.tabGeneral.Controls.Add(this.groupBox_Shading);
            this.tabGeneral.Location = new System.Drawing.Point(4, 22);
            this.tabGeneral.Margin = new System.Windows.Forms.Padding(2);
            this.tabGeneral.Name = "tabGeneral";
            this.tabGeneral.Padding = new System.Windows.Forms.Padding(2);
            this.tabGeneral.Size = new System.Drawing.Size(902, 659);
            this.tabGeneral.TabIndex = 0;
            this.tabGeneral.Text = "General";
            // 
            // groupBoxRaytracing
            // 
            this.groupBoxRaytracing.Controls.Add(this.label14);
            this.groupBoxRaytracing.Controls.Add(this.num_bounces);
            this.groupBoxRaytracing.Location = new System.Drawing.Point(17, 5);
            this.groupBoxRaytracing.Name = "groupBoxRaytracing";
            this.groupBoxRaytracing.Size = new System.Drawing.Size(435, 72);
            this.groupBoxRaytracing.TabIndex = 204;
            this.groupBoxRaytracing.TabStop = false;
            this.groupBoxRaytracing.Text = "Raytracing";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(6, 25);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(87, 13);
            this.label14.TabIndex = 196;
            this.label14.Text = "Indirect Bounces";
            // 
            // num_bounces
            // 
            this.num_bounces.Location = new System.Drawing.Point(115, 23);
            this.num_bounces.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.num_bounces.Name = "num_bounces";
            this.num_bounces.Size = new System.Drawing.Size(44, 20);
            this.num_bounces.TabIndex = 195;
            this.toolTip1.SetToolTip(this.num_bounces, "No. of Bounces (-ab for Radiance)");
            this.num_bounces.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            // 
            // groupBox_Walkthrough
            // 
            this.groupBox_Walkthrough.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_Walkthrough.Controls.Add(this.label_PathStartEnd);
            this.groupBox_Walkthrough.Controls.Add(this.chk_Walkthrough);
            this.groupBox_Walkthrough.Controls.Add(this.txt_StepSize);
            this.groupBox_Walkthrough.Controls.Add(this.label7);
            this.groupBox_Walkthrough.Controls.Add(this.button_WalkthorughFace);
            this.groupBox_Walkthrough.Controls.Add(this.label5);
            this.groupBox_Walkthrough.Controls.Add(this.chk_FixedLookat);
            this.groupBox_Walkthrough.Location = new System.Drawing.Point(458, 85);
            this.groupBox_Walkthrough.Name = "groupBox_Walkthrough";
            this.groupBox_Walkthrough.Size = new System.Drawing.Size(430, 163);
            this.groupBox_Walkthrough.TabIndex = 203;
            this.groupBox_Walkthrough.TabStop = false;
            this.groupBox_Walkthrough.Text = "Walkthrough";
            // 
            // label_PathStartEnd
            // 
            this.label_PathStartEnd.AutoSize = true;
            this.label_PathStartEnd.Location = new System.Drawing.Point(106, 91);
            this.label_PathStartEnd.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label_PathStartEnd.Name = "label_PathStartEnd";
            this.label_PathStartEnd.Size = new System.Drawing.Size(0, 13);
            this.label_PathStartEnd.TabIndex = 117;
            // 
            // chk_Walkthrough
            // 
            this.chk_Walkthrough.AutoSize = true;
            this.chk_Walkthrough.Location = new System.Drawing.Point(9, 23);
            this.chk_Walkthrough.Name = "chk_Walkthrough";
            this.chk_Walkthrough.Size = new System.Drawing.Size(123, 17);
            this.chk_Walkthrough.TabIndex = 111;
            this.chk_Walkthrough.Text = "Enable Walkthrough";
            this.chk_Walkthrough.UseVisualStyleBackColor = true;
            this.chk_Walkthrough.CheckedChanged += new System.EventHandler(this.chk_Walkthrough_CheckedChanged);
            // 
            // txt_StepSize
            // 
            this.txt_StepSize.Enabled = false;
            this.txt_StepSize.Location = new System.Drawing.Point(114, 51);
            this.txt_StepSize.Name = "txt_StepSize";
            this.txt_StepSize.Size = new System.Drawing.Size(46, 20);
            this.txt_StepSize.TabIndex = 113;
            this.txt_StepSize.Text = "1";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(6, 139);
            this.label7.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(304, 13);
            this.label7.TabIndex = 116;
            this.label7.Text = "*The value from \"Look at\"  box is used for the fix camera target";
            // 
            // button_WalkthorughFace
            // 
            this.button_WalkthorughFace.Enabled = false;
            this.button_WalkthorughFace.Location = new System.Drawing.Point(9, 81);
            this.button_WalkthorughFace.Name = "button_WalkthorughFace";
            this.button_WalkthorughFace.Size = new System.Drawing.Size(83, 23);
            this.button_WalkthorughFace.TabIndex = 112;
            this.button_WalkthorughFace.Text = "Pick path";
            this.button_WalkthorughFace.UseVisualStyleBackColor = true;
            this.button_WalkthorughFace.Click += new System.EventHandler(this.button_WalkthorughFace_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(10, 54);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(97, 13);
            this.label5.TabIndex = 114;
            this.label5.Text = "step length (meter):";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // chk_FixedLookat
            // 
            this.chk_FixedLookat.AutoSize = true;
            this.chk_FixedLookat.Enabled = false;
            this.chk_FixedLookat.Location = new System.Drawing.Point(9, 114);
            this.chk_FixedLookat.Name = "chk_FixedLookat";
            this.chk_FixedLookat.Size = new System.Drawing.Size(97, 17);
            this.chk_FixedLookat.TabIndex = 115;
            this.chk_FixedLookat.Text = "Use fix Look at";
            this.chk_FixedLookat.UseVisualStyleBackColor = true;
            // 
            // groupBox_Misc
            // 
            this.groupBox_Misc.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_Misc.Controls.Add(this.chk_AddHeader);
            this.groupBox_Misc.Controls.Add(this.chk_RemoveFalseground);
            this.groupBox_Misc.Controls.Add(this.chk_Interactive);
            this.groupBox_Misc.Controls.Add(this.chk_ShowProgress);
            this.groupBox_Misc.Location = new System.Drawing.Point(458, 254);
            this.groupBox_Misc.Name = "groupBox_Misc";
            this.groupBox_Misc.Size = new System.Drawing.Size(433, 132);
            this.groupBox_Misc.TabIndex = 202;
            this.groupBox_Misc.TabStop = false;
            this.groupBox_Misc.Text = "Misc";
            // 
            // chk_AddHeader
            // 
            this.chk_AddHeader.AutoSize = true;
            this.chk_AddHeader.Location = new System.Drawing.Point(6, 54);
            this.chk_AddHeader.Name = "chk_AddHeader";
            this.chk_AddHeader.Size = new System.Drawing.Size(142, 17);
            this.chk_AddHeader.TabIndex = 105;
            this.chk_AddHeader.Text = "Add header to the image";
            this.chk_AddHeader.UseVisualStyleBackColor = true;
            // 
            // chk_RemoveFalseground
            // 
            this.chk_RemoveFalseground.AutoSize = true;
            this.chk_RemoveFalseground.Location = new System.Drawing.Point(6, 25);
            this.chk_RemoveFalseground.Margin = new System.Windows.Forms.Padding(2);
            this.chk_RemoveFalseground.Name = "chk_RemoveFalseground";
            this.chk_RemoveFalseground.Size = new System.Drawing.Size(127, 17);
            this.chk_RemoveFalseground.TabIndex = 185;
            this.chk_RemoveFalseground.Text = "Remove false ground";
            this.chk_RemoveFalseground.UseVisualStyleBackColor = true;
            // 
            // chk_Interactive
            // 
            this.chk_Interactive.AutoSize = true;
            this.chk_Interactive.Location = new System.Drawing.Point(6, 80);
            this.chk_Interactive.Name = "chk_Interactive";
            this.chk_Interactive.Size = new System.Drawing.Size(128, 17);
            this.chk_Interactive.TabIndex = 183;
            this.chk_Interactive.Text = "Interactive Rendering";
            this.chk_Interactive.UseVisualStyleBackColor = true;
            // 
            // chk_ShowProgress
            // 
            this.chk_ShowProgress.AutoSize = true;
            this.chk_ShowProgress.Location = new System.Drawing.Point(6, 103);
            this.chk_ShowProgress.Name = "chk_ShowProgress";
            this.chk_ShowProgress.Size = new System.Drawing.Size(97, 17);
            this.chk_ShowProgress.TabIndex = 181;
            this.chk_ShowProgress.Text = "Show Progress";
            this.chk_ShowProgress.UseVisualStyleBackColor = true;
            // 
            // groupBox_Location
            // 
            this.groupBox_Location.Controls.Add(this.lbl_locName);
            this.groupBox_Location.Controls.Add(this.chk_skytext);
            this.groupBox_Location.Controls.Add(this.lblLatLong);
            this.groupBox_Location.Controls.Add(this.lbl_skyimage);
            this.groupBox_Location.Controls.Add(this.comboBox_Sky);
            this.groupBox_Location.Controls.Add(this.label_solInfo);
            this.groupBox_Location.Controls.Add(this.label9);
            this.groupBox_Location.Controls.Add(this.label11);
            this.groupBox_Location.Controls.Add(this.dateTimePicker1);
            this.groupBox_Location.Controls.Add(this.button_skytext);
            this.groupBox_Location.Controls.Add(this.label12);
            this.groupBox_Location.Controls.Add(this.num_Min);
            this.groupBox_Location.Controls.Add(this.label13);
            this.groupBox_Location.Controls.Add(this.num_Hr);
            this.groupBox_Location.Location = new System.Drawing.Point(5, 85);
            this.groupBox_Location.Name = "groupBox_Location";
            this.groupBox_Location.Size = new System.Drawing.Size(447, 300);
            this.groupBox_Location.TabIndex = 200;
            this.groupBox_Location.TabStop = false;
            this.groupBox_Location.Text = "Location, Datetime, Sky && Ground";
            // 
            // lbl_locName
            // 
            this.lbl_locName.AutoSize = true;
            this.lbl_locName.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_locName.Location = new System.Drawing.Point(6, 26);
            this.lbl_locName.Name = "lbl_locName";
            this.lbl_locName.Size = new System.Drawing.Size(60, 13);
            this.lbl_locName.TabIndex = 178;
            this.lbl_locName.Text = "Location:";
            // 
            // chk_skytext
            // 
            this.chk_skytext.AutoSize = true;
            this.chk_skytext.Location = new System.Drawing.Point(12, 122);
            this.chk_skytext.Name = "chk_skytext";
            this.chk_skytext.Size = new System.Drawing.Size(15, 14);
            this.chk_skytext.TabIndex = 199;
            this.chk_skytext.UseVisualStyleBackColor = true;
            this.chk_skytext.CheckedChanged += new System.EventHandler(this.chk_skytext_CheckedChanged);
            // 
            // lblLatLong
            // 
            this.lblLatLong.AutoSize = true;
            this.lblLatLong.Location = new System.Drawing.Point(6, 49);
            this.lblLatLong.Name = "lblLatLong";
            this.lblLatLong.Size = new System.Drawing.Size(103, 13);
            this.lblLatLong.TabIndex = 179;
            this.lblLatLong.Text = "Latitude/Longtitude:";
            // 
            // lbl_skyimage
            // 
            this.lbl_skyimage.AutoSize = true;
            this.lbl_skyimage.Enabled = false;
            this.lbl_skyimage.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_skyimage.Location = new System.Drawing.Point(33, 142);
            this.lbl_skyimage.Name = "lbl_skyimage";
            this.lbl_skyimage.Size = new System.Drawing.Size(140, 13);
            this.lbl_skyimage.TabIndex = 198;
            this.lbl_skyimage.Text = "no image has been selected";
            // 
            // comboBox_Sky
            // 
            this.comboBox_Sky.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_Sky.FormattingEnabled = true;
            this.comboBox_Sky.Location = new System.Drawing.Point(43, 77);
            this.comboBox_Sky.Name = "comboBox_Sky";
            this.comboBox_Sky.Size = new System.Drawing.Size(130, 21);
            this.comboBox_Sky.TabIndex = 186;
            this.comboBox_Sky.SelectedIndexChanged += new System.EventHandler(this.comboBox_Sky_SelectedIndexChanged);
            // 
            // label_solInfo
            // 
            this.label_solInfo.AutoSize = true;
            this.label_solInfo.Location = new System.Drawing.Point(11, 227);
            this.label_solInfo.Name = "label_solInfo";
            this.label_solInfo.Size = new System.Drawing.Size(72, 13);
            this.label_solInfo.TabIndex = 194;
            this.label_solInfo.Text = "solar radiation";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(9, 80);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(28, 13);
            this.label9.TabIndex = 187;
            this.label9.Text = "Sky:";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(11, 189);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(55, 13);
            this.label11.TabIndex = 189;
            this.label11.Text = "Date time:";
            // 
            // dateTimePicker1
            // 
            this.dateTimePicker1.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePicker1.Location = new System.Drawing.Point(72, 186);
            this.dateTimePicker1.Name = "dateTimePicker1";
            this.dateTimePicker1.Size = new System.Drawing.Size(121, 20);
            this.dateTimePicker1.TabIndex = 188;
            this.dateTimePicker1.Value = new System.DateTime(2020, 1, 15, 0, 0, 0, 0);
            this.dateTimePicker1.ValueChanged += new System.EventHandler(this.comboBox_Sky_SelectedIndexChanged);
            // 
            // button_skytext
            // 
            this.button_skytext.Enabled = false;
            this.button_skytext.Location = new System.Drawing.Point(43, 116);
            this.button_skytext.Name = "button_skytext";
            this.button_skytext.Size = new System.Drawing.Size(130, 23);
            this.button_skytext.TabIndex = 197;
            this.button_skytext.Text = "Browse Sky image";
            this.button_skytext.UseVisualStyleBackColor = true;
            this.button_skytext.Click += new System.EventHandler(this.button2_Click);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(206, 168);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(23, 13);
            this.label12.TabIndex = 190;
            this.label12.Text = "Hrs";
            // 
            // num_Min
            // 
            this.num_Min.Location = new System.Drawing.Point(260, 186);
            this.num_Min.Maximum = new decimal(new int[] {
            59,
            0,
            0,
            0});
            this.num_Min.Name = "num_Min";
            this.num_Min.Size = new System.Drawing.Size(55, 20);
            this.num_Min.TabIndex = 193;
            this.num_Min.ValueChanged += new System.EventHandler(this.comboBox_Sky_SelectedIndexChanged);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(265, 168);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(29, 13);
            this.label13.TabIndex = 191;
            this.label13.Text = "Mins";
            // 
            // num_Hr
            // 
            this.num_Hr.Location = new System.Drawing.Point(199, 186);
            this.num_Hr.Maximum = new decimal(new int[] {
            23,
            0,
            0,
            0});
            this.num_Hr.Name = "num_Hr";
            this.num_Hr.Size = new System.Drawing.Size(55, 20);
            this.num_Hr.TabIndex = 192;
            this.num_Hr.Value = new decimal(new int[] {
            12,
            0,
            0,
            0});
            this.num_Hr.ValueChanged += new System.EventHandler(this.comboBox_Sky_SelectedIndexChanged);
            // 
            // groupBox_Shading
            // 
            this.groupBox_Shading.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_Shading.Controls.Add(this.radioButton_LocalShading);
            this.groupBox_Shading.Controls.Add(this.radioButton_AmbientOccl);
            this.groupBox_Shading.Controls.Add(this.radioButton_GlobalIllum);
            this.groupBox_Shading.Location = new System.Drawing.Point(458, 5);
            this.groupBox_Shading.Name = "groupBox_Shading";
            this.groupBox_Shading.Size = new System.Drawing.Size(433, 72);
            this.groupBox_Shading.TabIndex = 184;
            this.groupBox_Shading.TabStop = false;
            this.groupBox_Shading.Text = "Shading Mode";
            // 
            // radioButton_LocalShading
            // 
            this.radioButton_LocalShading.AutoSize = true;
            this.radioButton_LocalShading.Location = new System.Drawing.Point(136, 28);
            this.radioButton_LocalShading.Name = "radioButton_LocalShading";
            this.radioButton_LocalShading.Size = new System.Drawing.Size(93, 17);
            this.radioButton_LocalShading.TabIndex = 2;
            this.radioButton_LocalShading.Text = "Local Shading";
            this.radioButton_LocalShading.UseVisualStyleBackColor = true;
            // 
            // radioButton_AmbientOccl
            // 
            this.radioButton_AmbientOccl.AutoSize = true;
            this.radioButton_AmbientOccl.Location = new System.Drawing.Point(251, 28);
            this.radioButton_AmbientOccl.Name = "radioButton_AmbientOccl";
            this.radioButton_AmbientOccl.Size = new System.Drawing.Size(113, 17);
            this.radioButton_AmbientOccl.TabIndex = 1;
            this.radioButton_AmbientOccl.Text = "Ambient Occlusion";
            this.radioButton_AmbientOccl.UseVisualStyleBackColor = true;
            // 
            // radioButton_GlobalIllum
            // 
            this.radioButton_GlobalIllum.AutoSize = true;
            this.radioButton_GlobalIllum.Checked = true;
            this.radioButton_GlobalIllum.Location = new System.Drawing.Point(6, 29);
            this.radioButton_GlobalIllum.Name = "radioButton_GlobalIllum";
            this.radioButton_GlobalIllum.Size = new System.Drawing.Size(110, 17);
            this.radioButton_GlobalIllum.TabIndex = 0;
            this.radioButton_GlobalIllum.TabStop = true;
            this.radioButton_GlobalIllum.Text = "Global Illumination";
            this.radioButton_GlobalIllum.UseVisualStyleBackColor = true;
            // 
            // tabShadow
            // 
            this.tabShadow.BackColor = System.Drawing.SystemColors.Control;
            this.tabShadow.Controls.Add(this.button_ShadowProposedColor);
            this.tabShadow.Controls.Add(this.checkBox_UseFixedColorForProposed);
            this.tabShadow.Controls.Add(this.chk_shadowFalsecolor);
            this.tabShadow.Controls.Add(this.label21);
            this.tabShadow.Controls.Add(this.chk_combinedShadows);
            this.tabShadow.Controls.Add(this.label18);
            this.tabShadow.Controls.Add(this.label17);
            this.tabShadow.Controls.Add(this.txt_ShadowIntensity);
            this.tabShadow.Controls.Add(this.chk_NewShadowOnly);
            this.tabShadow.Location = new System.Drawing.Point(4, 22);
            this.tabShadow.Margin = new System.Windows.Forms.Padding(2);
            this.tabShadow.Name = "tabShadow";
            this.tabShadow.Padding = new System.Windows.Forms.Padding(2);
            this.tabShadow.Size = new System.Drawing.Size(902, 659);
            this.tabShadow.TabIndex = 1;
            this.tabShadow.Text = "Transient Shadow";
            // 
            // button_ShadowProposedColor
            // 
            this.button_ShadowProposedColor.Location = new System.Drawing.Point(271, 25);
            this.button_ShadowProposedColor.Name = "button_ShadowProposedColor";
            this.button_ShadowProposedColor.Size = new System.Drawing.Size(49, 23);
            this.button_ShadowProposedColor.TabIndex = 156;
            this.button_ShadowProposedColor.UseVisualStyleBackColor = true;
            this.button_ShadowProposedColor.Click += new System.EventHandler(this.button_ShadowProposedColor_Click);
            // 
            // checkBox_UseFixedColorForProposed
            // 
            this.checkBox_UseFixedColorForProposed.AutoSize = true;
            this.checkBox_UseFixedColorForProposed.Location = new System.Drawing.Point(12, 25);
            this.checkBox_UseFixedColorForProposed.Name = "checkBox_UseFixedColorForProposed";
            this.checkBox_UseFixedColorForProposed.Size = new System.Drawing.Size(239, 17);
            this.checkBox_UseFixedColorForProposed.TabIndex = 155;
            this.checkBox_UseFixedColorForProposed.Text = "Use Fixed Color For Proposed/Existing Group";
            this.checkBox_UseFixedColorForProposed.UseVisualStyleBackColor = true;
            // 
            // chk_shadowFalsecolor
            // 
            this.chk_shadowFalsecolor.AutoSize = true;
            this.chk_shadowFalsecolor.Location = new System.Drawing.Point(9, 155);
            this.chk_shadowFalsecolor.Name = "chk_shadowFalsecolor";
            this.chk_shadowFalsecolor.Size = new System.Drawing.Size(78, 17);
            this.chk_shadowFalsecolor.TabIndex = 153;
            this.chk_shadowFalsecolor.Text = "Falsecolor*";
            this.chk_shadowFalsecolor.UseVisualStyleBackColor = true;
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label21.Location = new System.Drawing.Point(9, 176);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(525, 30);
            this.label21.TabIndex = 152;
            this.label21.Text = "* The false colours are set in Settings dialogue > Legend > Non-Gradient > Combine" +
    "d Shadows\r\n   Default set of colours are used if no colours has been set up on" +
    " the table.";
            // 
            // chk_combinedShadows
            // 
            this.chk_combinedShadows.AutoSize = true;
            this.chk_combinedShadows.Location = new System.Drawing.Point(12, 60);
            this.chk_combinedShadows.Name = "chk_combinedShadows";
            this.chk_combinedShadows.Size = new System.Drawing.Size(128, 17);
            this.chk_combinedShadows.TabIndex = 151;
            this.chk_combinedShadows.Text = "Combine All Shadows";
            this.chk_combinedShadows.UseVisualStyleBackColor = true;
            this.chk_combinedShadows.CheckedChanged += new System.EventHandler(this.chk_combinedShadows_CheckedChanged);
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(229, 117);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(74, 13);
            this.label18.TabIndex = 150;
            this.label18.Text = "times as bright";
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(12, 117);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(145, 13);
            this.label17.TabIndex = 149;
            this.label17.Text = "Shadow Brightness Multiplier:";
            // 
            // txt_ShadowIntensity
            // 
            this.txt_ShadowIntensity.Location = new System.Drawing.Point(166, 114);
            this.txt_ShadowIntensity.Name = "txt_ShadowIntensity";
            this.txt_ShadowIntensity.Size = new System.Drawing.Size(58, 20);
            this.txt_ShadowIntensity.TabIndex = 148;
            this.txt_ShadowIntensity.Text = "1";
            // 
            // chk_NewShadowOnly
            // 
            this.chk_NewShadowOnly.AutoSize = true;
            this.chk_NewShadowOnly.Location = new System.Drawing.Point(12, 87);
            this.chk_NewShadowOnly.Name = "chk_NewShadowOnly";
            this.chk_NewShadowOnly.Size = new System.Drawing.Size(110, 17);
            this.chk_NewShadowOnly.TabIndex = 129;
            this.chk_NewShadowOnly.Text = "New shadow only";
            this.chk_NewShadowOnly.UseVisualStyleBackColor = true;
            // 
            // tabPotentialGlare
            // 
            this.tabPotentialGlare.BackColor = System.Drawing.SystemColors.Control;
            this.tabPotentialGlare.Controls.Add(this.grp_glare);
            this.tabPotentialGlare.Location = new System.Drawing.Point(4, 22);
            this.tabPotentialGlare.Margin = new System.Windows.Forms.Padding(2);
            this.tabPotentialGlare.Name = "tabPotentialGlare";
            this.tabPotentialGlare.Size = new System.Drawing.Size(902, 659);
            this.tabPotentialGlare.TabIndex = 2;
            this.tabPotentialGlare.Text = "Potential Glare";
            // 
            // grp_glare
            // 
            this.grp_glare.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grp_glare.Controls.Add(this.groupBox_ImageOptions);
            this.grp_glare.Controls.Add(this.checkBox_DirectGlareFromSunReport);
            this.grp_glare.Controls.Add(this.groupBox_VeilingOptions);
            this.grp_glare.Controls.Add(this.chk_taldetecGlareWeights);
            this.grp_glare.Location = new System.Drawing.Point(3, 9);
            this.grp_glare.Name = "grp_glare";
            this.grp_glare.Size = new System.Drawing.Size(916, 274);
            this.grp_glare.TabIndex = 104;
            this.grp_glare.TabStop = false;
            this.grp_glare.Text = "Potential Glare Settings";
            // 
            // groupBox_ImageOptions
            // 
            this.groupBox_ImageOptions.Controls.Add(this.checkBox_DirectGlareFromSunImage);
            this.groupBox_ImageOptions.Controls.Add(this.groupBox_DegreeLines);
            this.groupBox_ImageOptions.Controls.Add(this.chk_glarehours);
            this.groupBox_ImageOptions.Controls.Add(this.label3);
            this.groupBox_ImageOptions.Controls.Add(this.num_GlareHr);
            this.groupBox_ImageOptions.Controls.Add(this.label4);
            this.groupBox_ImageOptions.Location = new System.Drawing.Point(373, 19);
            this.groupBox_ImageOptions.Name = "groupBox_ImageOptions";
            this.groupBox_ImageOptions.Size = new System.Drawing.Size(537, 248);
            this.groupBox_ImageOptions.TabIndex = 150;
            this.groupBox_ImageOptions.TabStop = false;
            this.groupBox_ImageOptions.Text = "Image Options";
            // 
            // checkBox_DirectGlareFromSunImage
            // 
            this.checkBox_DirectGlareFromSunImage.AutoSize = true;
            this.checkBox_DirectGlareFromSunImage.Location = new System.Drawing.Point(19, 19);
            this.checkBox_DirectGlareFromSunImage.Name = "checkBox_DirectGlareFromSunImage";
            this.checkBox_DirectGlareFromSunImage.Size = new System.Drawing.Size(200, 17);
            this.checkBox_DirectGlareFromSunImage.TabIndex = 144;
            this.checkBox_DirectGlareFromSunImage.Text = "Show Sun path on the Sky on Image";
            this.checkBox_DirectGlareFromSunImage.UseVisualStyleBackColor = true;
            this.checkBox_DirectGlareFromSunImage.CheckedChanged += new System.EventHandler(this.chk_GlareDirSun_CheckedChanged);
            // 
            // groupBox_DegreeLines
            // 
            this.groupBox_DegreeLines.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_DegreeLines.Controls.Add(this.checkBox_ShowVisorLine);
            this.groupBox_DegreeLines.Controls.Add(this.label10);
            this.groupBox_DegreeLines.Controls.Add(this.comboBox_DegreeTextLocation);
            this.groupBox_DegreeLines.Controls.Add(this.checkBox_ShowDegreeTexts);
            this.groupBox_DegreeLines.Controls.Add(this.textBox_DegreeInterval);
            this.groupBox_DegreeLines.Controls.Add(this.label_DegreeInterval);
            this.groupBox_DegreeLines.Controls.Add(this.checkBox_ShowThreeDegreeLine);
            this.groupBox_DegreeLines.Controls.Add(this.checkBox_ShowDegreeLines);
            this.groupBox_DegreeLines.Location = new System.Drawing.Point(10, 91);
            this.groupBox_DegreeLines.Name = "groupBox_DegreeLines";
            this.groupBox_DegreeLines.Size = new System.Drawing.Size(513, 151);
            this.groupBox_DegreeLines.TabIndex = 149;
            this.groupBox_DegreeLines.TabStop = false;
            this.groupBox_DegreeLines.Text = "Degree Lines";
            // 
            // checkBox_ShowVisorLine
            // 
            this.checkBox_ShowVisorLine.AutoSize = true;
            this.checkBox_ShowVisorLine.Location = new System.Drawing.Point(135, 51);
            this.checkBox_ShowVisorLine.Name = "checkBox_ShowVisorLine";
            this.checkBox_ShowVisorLine.Size = new System.Drawing.Size(149, 17);
            this.checkBox_ShowVisorLine.TabIndex = 156;
            this.checkBox_ShowVisorLine.Text = "Show 5 Degree Visor Line";
            this.checkBox_ShowVisorLine.UseVisualStyleBackColor = true;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(132, 86);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(51, 13);
            this.label10.TabIndex = 154;
            this.label10.Text = "Location:";
            // 
            // comboBox_DegreeTextLocation
            // 
            this.comboBox_DegreeTextLocation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_DegreeTextLocation.FormattingEnabled = true;
            this.comboBox_DegreeTextLocation.Items.AddRange(new object[] {
            "Up",
            "Down",
            "Left",
            "Right"});
            this.comboBox_DegreeTextLocation.Location = new System.Drawing.Point(189, 82);
            this.comboBox_DegreeTextLocation.Name = "comboBox_DegreeTextLocation";
            this.comboBox_DegreeTextLocation.Size = new System.Drawing.Size(71, 21);
            this.comboBox_DegreeTextLocation.TabIndex = 153;
            // 
            // checkBox_ShowDegreeTexts
            // 
            this.checkBox_ShowDegreeTexts.AutoSize = true;
            this.checkBox_ShowDegreeTexts.Location = new System.Drawing.Point(6, 86);
            this.checkBox_ShowDegreeTexts.Name = "checkBox_ShowDegreeTexts";
            this.checkBox_ShowDegreeTexts.Size = new System.Drawing.Size(120, 17);
            this.checkBox_ShowDegreeTexts.TabIndex = 152;
            this.checkBox_ShowDegreeTexts.Text = "Show Degree Texts";
            this.checkBox_ShowDegreeTexts.UseVisualStyleBackColor = true;
            // 
            // textBox_DegreeInterval
            // 
            this.textBox_DegreeInterval.Location = new System.Drawing.Point(57, 110);
            this.textBox_DegreeInterval.Name = "textBox_DegreeInterval";
            this.textBox_DegreeInterval.Size = new System.Drawing.Size(49, 20);
            this.textBox_DegreeInterval.TabIndex = 150;
            this.textBox_DegreeInterval.Text = "30";
            // 
            // label_DegreeInterval
            // 
            this.label_DegreeInterval.AutoSize = true;
            this.label_DegreeInterval.Location = new System.Drawing.Point(6, 113);
            this.label_DegreeInterval.Name = "label_DegreeInterval";
            this.label_DegreeInterval.Size = new System.Drawing.Size(45, 13);
            this.label_DegreeInterval.TabIndex = 151;
            this.label_DegreeInterval.Text = "Interval:";
            // 
            // checkBox_ShowThreeDegreeLine
            // 
            this.checkBox_ShowThreeDegreeLine.AutoSize = true;
            this.checkBox_ShowThreeDegreeLine.Location = new System.Drawing.Point(6, 51);
            this.checkBox_ShowThreeDegreeLine.Name = "checkBox_ShowThreeDegreeLine";
            this.checkBox_ShowThreeDegreeLine.Size = new System.Drawing.Size(123, 17);
            this.checkBox_ShowThreeDegreeLine.TabIndex = 1;
            this.checkBox_ShowThreeDegreeLine.Text = "Show 3 Degree Line";
            this.checkBox_ShowThreeDegreeLine.UseVisualStyleBackColor = true;
            // 
            // checkBox_ShowDegreeLines
            // 
            this.checkBox_ShowDegreeLines.AutoSize = true;
            this.checkBox_ShowDegreeLines.Location = new System.Drawing.Point(6, 23);
            this.checkBox_ShowDegreeLines.Name = "checkBox_ShowDegreeLines";
            this.checkBox_ShowDegreeLines.Size = new System.Drawing.Size(119, 17);
            this.checkBox_ShowDegreeLines.TabIndex = 0;
            this.checkBox_ShowDegreeLines.Text = "Show Degree Lines";
            this.checkBox_ShowDegreeLines.UseVisualStyleBackColor = true;
            this.checkBox_ShowDegreeLines.CheckedChanged += new System.EventHandler(this.checkBox_ShowDegreeLines_CheckedChanged);
            // 
            // chk_glarehours
            // 
            this.chk_glarehours.AutoSize = true;
            this.chk_glarehours.Checked = true;
            this.chk_glarehours.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chk_glarehours.Location = new System.Drawing.Point(19, 59);
            this.chk_glarehours.Name = "chk_glarehours";
            this.chk_glarehours.Size = new System.Drawing.Size(91, 17);
            this.chk_glarehours.TabIndex = 147;
            this.chk_glarehours.Text = "Display Hours";
            this.toolTip1.SetToolTip(this.chk_glarehours, "Show the time text on the Month image.\r\n0 is special value to show hour text e.g" +
        ". 09:00\r\nUsing smaller minute interval slows the image creation");
            this.chk_glarehours.UseVisualStyleBackColor = true;
            this.chk_glarehours.CheckedChanged += new System.EventHandler(this.chk_glarehours_CheckedChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(117, 61);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(102, 13);
            this.label3.TabIndex = 136;
            this.label3.Text = "Display hours every:";
            // 
            // num_GlareHr
            // 
            this.num_GlareHr.Location = new System.Drawing.Point(225, 59);
            this.num_GlareHr.Maximum = new decimal(new int[] {
            59,
            0,
            0,
            0});
            this.num_GlareHr.Name = "num_GlareHr";
            this.num_GlareHr.Size = new System.Drawing.Size(55, 20);
            this.num_GlareHr.TabIndex = 137;
            this.toolTip1.SetToolTip(this.num_GlareHr, "Display Hour text e.g. 08:00 on the image.\r\nUse 0 to display just the hours\r\nUse" +
        " minutes to display by minute interval e.g. 30");
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(297, 63);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(43, 13);
            this.label4.TabIndex = 138;
            this.label4.Text = "minutes";
            // 
            // checkBox_DirectGlareFromSunReport
            // 
            this.checkBox_DirectGlareFromSunReport.AutoSize = true;
            this.checkBox_DirectGlareFromSunReport.Location = new System.Drawing.Point(19, 38);
            this.checkBox_DirectGlareFromSunReport.Name = "checkBox_DirectGlareFromSunReport";
            this.checkBox_DirectGlareFromSunReport.Size = new System.Drawing.Size(223, 17);
            this.checkBox_DirectGlareFromSunReport.TabIndex = 148;
            this.checkBox_DirectGlareFromSunReport.Text = "Include direct glare from the Sun in report.\r\n";
            this.toolTip1.SetToolTip(this.checkBox_DirectGlareFromSunReport, "\'Show Sun path on the Sky on Image\' option must be ticked for this option to be " +
        "effective");
            this.checkBox_DirectGlareFromSunReport.UseVisualStyleBackColor = true;
            // 
            // groupBox_VeilingOptions
            // 
            this.groupBox_VeilingOptions.Controls.Add(this.checkBox_ShowVeilingByMinute);
            this.groupBox_VeilingOptions.Controls.Add(this.label_VeilingThreshold);
            this.groupBox_VeilingOptions.Controls.Add(this.txt_glareAge);
            this.groupBox_VeilingOptions.Controls.Add(this.label23);
            this.groupBox_VeilingOptions.Controls.Add(this.textBox_VeilingThreshold);
            this.groupBox_VeilingOptions.Location = new System.Drawing.Point(16, 110);
            this.groupBox_VeilingOptions.Name = "groupBox_VeilingOptions";
            this.groupBox_VeilingOptions.Size = new System.Drawing.Size(351, 157);
            this.groupBox_VeilingOptions.TabIndex = 122;
            this.groupBox_VeilingOptions.TabStop = false;
            this.groupBox_VeilingOptions.Text = "Veiling Luminance";
            // 
            // label_VeilingThreshold
            // 
            this.label_VeilingThreshold.AutoSize = true;
            this.label_VeilingThreshold.Location = new System.Drawing.Point(9, 51);
            this.label_VeilingThreshold.Name = "label_VeilingThreshold";
            this.label_VeilingThreshold.Size = new System.Drawing.Size(146, 13);
            this.label_VeilingThreshold.TabIndex = 146;
            this.label_VeilingThreshold.Text = "Veiling Luminance Threshold:";
            // 
            // txt_glareAge
            // 
            this.txt_glareAge.Location = new System.Drawing.Point(51, 21);
            this.txt_glareAge.Name = "txt_glareAge";
            this.txt_glareAge.Size = new System.Drawing.Size(49, 20);
            this.txt_glareAge.TabIndex = 148;
            this.txt_glareAge.Text = "65";
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(9, 24);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(29, 13);
            this.label23.TabIndex = 149;
            this.label23.Text = "Age:";
            // 
            // textBox_VeilingThreshold
            // 
            this.textBox_VeilingThreshold.Location = new System.Drawing.Point(165, 46);
            this.textBox_VeilingThreshold.Name = "textBox_VeilingThreshold";
            this.textBox_VeilingThreshold.Size = new System.Drawing.Size(54, 20);
            this.textBox_VeilingThreshold.TabIndex = 147;
            this.textBox_VeilingThreshold.Text = "0";
            this.toolTip1.SetToolTip(this.textBox_VeilingThreshold, "Ignore Veiling Luminance below this threshold");
            // 
            // chk_taldetecGlareWeights
            // 
            this.chk_taldetecGlareWeights.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chk_taldetecGlareWeights.AutoSize = true;
            this.chk_taldetecGlareWeights.Location = new System.Drawing.Point(19, 65);
            this.chk_taldetecGlareWeights.Name = "chk_taldetecGlareWeights";
            this.chk_taldetecGlareWeights.Size = new System.Drawing.Size(220, 30);
            this.chk_taldetecGlareWeights.TabIndex = 146;
            this.chk_taldetecGlareWeights.Text = "Use TALDETEC Sunlight Availability chart \r\n(Tick this option for London location only)" +
    "";
            this.chk_taldetecGlareWeights.UseVisualStyleBackColor = true;
            // 
            // tabGlareDGP
            // 
            this.tabGlareDGP.Controls.Add(this.groupBox_GlareDGP);
            this.tabGlareDGP.Location = new System.Drawing.Point(4, 22);
            this.tabGlareDGP.Name = "tabGlareDGP";
            this.tabGlareDGP.Size = new System.Drawing.Size(902, 659);
            this.tabGlareDGP.TabIndex = 6;
            this.tabGlareDGP.Text = "Glare DGP";
            this.tabGlareDGP.UseVisualStyleBackColor = true;
            // 
            // groupBox_GlareDGP
            // 
            this.groupBox_GlareDGP.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_GlareDGP.Controls.Add(this.label15);
            this.groupBox_GlareDGP.Controls.Add(this.chk_DGPDefault);
            this.groupBox_GlareDGP.Controls.Add(this.label6);
            this.groupBox_GlareDGP.Controls.Add(this.txt_DGPFact);
            this.groupBox_GlareDGP.Location = new System.Drawing.Point(17, 19);
            this.groupBox_GlareDGP.Margin = new System.Windows.Forms.Padding(2);
            this.groupBox_GlareDGP.Name = "groupBox_GlareDGP";
            this.groupBox_GlareDGP.Padding = new System.Windows.Forms.Padding(2);
            this.groupBox_GlareDGP.Size = new System.Drawing.Size(394, 167);
            this.groupBox_GlareDGP.TabIndex = 121;
            this.groupBox_GlareDGP.TabStop = false;
            this.groupBox_GlareDGP.Text = "Glare DGP";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(5, 87);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(357, 39);
            this.label15.TabIndex = 141;
            this.label15.Text = "over 100: it is used as constant threshold in cd/m2; \r\nLess than 100: this factor" +
    " multiplied by the average luminance in the image\r\n\r\n";
            // 
            // chk_DGPDefault
            // 
            this.chk_DGPDefault.AutoSize = true;
            this.chk_DGPDefault.Checked = true;
            this.chk_DGPDefault.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chk_DGPDefault.Location = new System.Drawing.Point(161, 43);
            this.chk_DGPDefault.Name = "chk_DGPDefault";
            this.chk_DGPDefault.Size = new System.Drawing.Size(58, 17);
            this.chk_DGPDefault.TabIndex = 140;
            this.chk_DGPDefault.Text = "default";
            this.toolTip1.SetToolTip(this.chk_DGPDefault, "default 5 multiplied by the average luminance in the entire picture will be used " +
        "as threshold for detecting the glare sources.");
            this.chk_DGPDefault.UseVisualStyleBackColor = true;
            this.chk_DGPDefault.CheckedChanged += new System.EventHandler(this.chk_DGPDefault_CheckedChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(8, 46);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(87, 13);
            this.label6.TabIndex = 122;
            this.label6.Text = "Threshold factor:";
            // 
            // txt_DGPFact
            // 
            this.txt_DGPFact.Location = new System.Drawing.Point(101, 43);
            this.txt_DGPFact.Name = "txt_DGPFact";
            this.txt_DGPFact.Size = new System.Drawing.Size(54, 20);
            this.txt_DGPFact.TabIndex = 123;
            this.txt_DGPFact.Text = "5";
            this.toolTip1.SetToolTip(this.txt_DGPFact, "over 100: it is used as constant threshold in cd/m2; Less than 100: this factor m" +
        "ultiplied by the average luminance in the\r\nentire picture will be used as thres" +
        "hold for detecting glare sources.");
            // 
            // tabFalsecolor
            // 
            this.tabFalsecolor.BackColor = System.Drawing.SystemColors.Control;
            this.tabFalsecolor.Controls.Add(this.label_NoOfContours);
            this.tabFalsecolor.Controls.Add(this.textBox_NoOfContours);
            this.tabFalsecolor.Controls.Add(this.label8);
            this.tabFalsecolor.Controls.Add(this.label_MaxScale);
            this.tabFalsecolor.Controls.Add(this.txt_falsecolorMax);
            this.tabFalsecolor.Controls.Add(this.radioButton_IrradContourGrad);
            this.tabFalsecolor.Controls.Add(this.label2);
            this.tabFalsecolor.Controls.Add(this.radioButton_IrradContourLine);
            this.tabFalsecolor.Controls.Add(this.radioButton_IrradContourBand);
            this.tabFalsecolor.Location = new System.Drawing.Point(4, 22);
            this.tabFalsecolor.Name = "tabFalsecolor";
            this.tabFalsecolor.Padding = new System.Windows.Forms.Padding(3);
            this.tabFalsecolor.Size = new System.Drawing.Size(902, 659);
            this.tabFalsecolor.TabIndex = 5;
            this.tabFalsecolor.Text = "Irradiance Colours";
            // 
            // label_NoOfContours
            // 
            this.label_NoOfContours.AutoSize = true;
            this.label_NoOfContours.Location = new System.Drawing.Point(24, 114);
            this.label_NoOfContours.Name = "label_NoOfContours";
            this.label_NoOfContours.Size = new System.Drawing.Size(86, 13);
            this.label_NoOfContours.TabIndex = 139;
            this.label_NoOfContours.Text = "No. Of Contours:";
            // 
            // textBox_NoOfContours
            // 
            this.textBox_NoOfContours.Enabled = false;
            this.textBox_NoOfContours.Location = new System.Drawing.Point(142, 114);
            this.textBox_NoOfContours.Name = "textBox_NoOfContours";
            this.textBox_NoOfContours.Size = new System.Drawing.Size(59, 20);
            this.textBox_NoOfContours.TabIndex = 138;
            this.textBox_NoOfContours.Text = "8";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(24, 154);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(302, 26);
            this.label8.TabIndex = 133;
            this.label8.Text = "over 100: it is used as constant threshold in lux; \r\nLess than 100 this factor is" +
    " used as Daylight Factor or SC ratio.";
            // 
            // label_MaxScale
            // 
            this.label_MaxScale.AutoSize = true;
            this.label_MaxScale.Location = new System.Drawing.Point(24, 83);
            this.label_MaxScale.Name = "label_MaxScale";
            this.label_MaxScale.Size = new System.Drawing.Size(60, 13);
            this.label_MaxScale.TabIndex = 136;
            this.label_MaxScale.Text = "Max Scale:";
            // 
            // txt_falsecolorMax
            // 
            this.txt_falsecolorMax.Enabled = false;
            this.txt_falsecolorMax.Location = new System.Drawing.Point(142, 83);
            this.txt_falsecolorMax.Name = "txt_falsecolorMax";
            this.txt_falsecolorMax.Size = new System.Drawing.Size(59, 20);
            this.txt_falsecolorMax.TabIndex = 135;
            this.txt_falsecolorMax.Text = "100";
            // 
            // radioButton_IrradContourGrad
            // 
            this.radioButton_IrradContourGrad.AutoSize = true;
            this.radioButton_IrradContourGrad.Checked = true;
            this.radioButton_IrradContourGrad.Location = new System.Drawing.Point(27, 45);
            this.radioButton_IrradContourGrad.Name = "radioButton_IrradContourGrad";
            this.radioButton_IrradContourGrad.Size = new System.Drawing.Size(65, 17);
            this.radioButton_IrradContourGrad.TabIndex = 134;
            this.radioButton_IrradContourGrad.TabStop = true;
            this.radioButton_IrradContourGrad.Text = "Gradient";
            this.radioButton_IrradContourGrad.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(29, 13);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(159, 13);
            this.label2.TabIndex = 132;
            this.label2.Text = "Irradiance Image Contour Mode:";
            // 
            // radioButton_IrradContourLine
            // 
            this.radioButton_IrradContourLine.AutoSize = true;
            this.radioButton_IrradContourLine.Location = new System.Drawing.Point(98, 45);
            this.radioButton_IrradContourLine.Name = "radioButton_IrradContourLine";
            this.radioButton_IrradContourLine.Size = new System.Drawing.Size(90, 17);
            this.radioButton_IrradContourLine.TabIndex = 130;
            this.radioButton_IrradContourLine.Text = "Contour Lines";
            this.radioButton_IrradContourLine.UseVisualStyleBackColor = true;
            // 
            // radioButton_IrradContourBand
            // 
            this.radioButton_IrradContourBand.AutoSize = true;
            this.radioButton_IrradContourBand.Location = new System.Drawing.Point(194, 45);
            this.radioButton_IrradContourBand.Name = "radioButton_IrradContourBand";
            this.radioButton_IrradContourBand.Size = new System.Drawing.Size(95, 17);
            this.radioButton_IrradContourBand.TabIndex = 131;
            this.radioButton_IrradContourBand.Text = "Contour Bands";
            this.radioButton_IrradContourBand.UseVisualStyleBackColor = true;
            // 
            // tabRad
            // 
            this.tabRad.BackColor = System.Drawing.SystemColors.Control;
            this.tabRad.Controls.Add(this.lbl_amb);
            this.tabRad.Controls.Add(this.groupBox_Ambient);
            this.tabRad.Controls.Add(this.chk_RadViewer);
            this.tabRad.Location = new System.Drawing.Point(4, 22);
            this.tabRad.Name = "tabRad";
            this.tabRad.Padding = new System.Windows.Forms.Padding(3);
            this.tabRad.Size = new System.Drawing.Size(902, 659);
            this.tabRad.TabIndex = 4;
            this.tabRad.Text = "Radiance Specific";
            // 
            // lbl_amb
            // 
            this.lbl_amb.AutoSize = true;
            this.lbl_amb.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_amb.Location = new System.Drawing.Point(6, 188);
            this.lbl_amb.Name = "lbl_amb";
            this.lbl_amb.Size = new System.Drawing.Size(460, 13);
            this.lbl_amb.TabIndex = 99;
            this.lbl_amb.Text = "Pick \"Options from Settings\" in Image Quality box to enable the ambient options";
            this.toolTip1.SetToolTip(this.lbl_amb, "Number branches at each surface hit.");
            this.lbl_amb.Visible = false;
            // 
            // groupBox_Ambient
            // 
            this.groupBox_Ambient.Controls.Add(this.label19);
            this.groupBox_Ambient.Controls.Add(this.label16);
            this.groupBox_Ambient.Controls.Add(this.num_IndirectSS);
            this.groupBox_Ambient.Controls.Add(this.num_IndirectBounces);
            this.groupBox_Ambient.Controls.Add(this.label35);
            this.groupBox_Ambient.Controls.Add(this.num_IndirRays);
            this.groupBox_Ambient.Controls.Add(this.num_IndirectRes);
            this.groupBox_Ambient.Controls.Add(this.label33);
            this.groupBox_Ambient.Controls.Add(this.label34);
            this.groupBox_Ambient.Controls.Add(this.num_IndirectAcc);
            this.groupBox_Ambient.Location = new System.Drawing.Point(9, 216);
            this.groupBox_Ambient.Name = "groupBox_Ambient";
            this.groupBox_Ambient.Size = new System.Drawing.Size(408, 94);
            this.groupBox_Ambient.TabIndex = 121;
            this.groupBox_Ambient.TabStop = false;
            this.groupBox_Ambient.Text = "Ambient Options";
            this.groupBox_Ambient.Visible = false;
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(15, 16);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(100, 13);
            this.label19.TabIndex = 76;
            this.label19.Text = "# Ambient Divisions";
            this.toolTip1.SetToolTip(this.label19, "Number branches at each surface hit.\r\nZero turns off the indirect illumination.\r" +
        "\nBranches set to one is standard path tracing.");
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(15, 42);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(100, 13);
            this.label16.TabIndex = 68;
            this.label16.Text = "# Ambient Bounces";
            this.toolTip1.SetToolTip(this.label16, "Minimum indirect bounces. Russian Roulette is applied after minimum depth is rea" +
        "ched.");
            // 
            // num_IndirectSS
            // 
            this.num_IndirectSS.Location = new System.Drawing.Point(323, 14);
            this.num_IndirectSS.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.num_IndirectSS.Name = "num_IndirectSS";
            this.num_IndirectSS.Size = new System.Drawing.Size(68, 20);
            this.num_IndirectSS.TabIndex = 97;
            this.toolTip1.SetToolTip(this.num_IndirectSS, "Super-samples are applied only to the ambient divisions which show a significant" +
        " change");
            this.num_IndirectSS.Value = new decimal(new int[] {
            60,
            0,
            0,
            0});
            // 
            // num_IndirectBounces
            // 
            this.num_IndirectBounces.Location = new System.Drawing.Point(121, 40);
            this.num_IndirectBounces.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.num_IndirectBounces.Name = "num_IndirectBounces";
            this.num_IndirectBounces.Size = new System.Drawing.Size(61, 20);
            this.num_IndirectBounces.TabIndex = 67;
            this.toolTip1.SetToolTip(this.num_IndirectBounces, "Minimum indirect bounces. Russian Roulette is applied after minimum depth is rea" +
        "ched.");
            this.num_IndirectBounces.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            // 
            // label35
            // 
            this.label35.AutoSize = true;
            this.label35.Location = new System.Drawing.Point(226, 16);
            this.label35.Name = "label35";
            this.label35.Size = new System.Drawing.Size(91, 13);
            this.label35.TabIndex = 98;
            this.label35.Text = "# Super Sampling";
            this.toolTip1.SetToolTip(this.label35, "Super-samples are applied only to the ambient divisions which show a significant" +
        " change");
            // 
            // num_IndirRays
            // 
            this.num_IndirRays.Location = new System.Drawing.Point(121, 14);
            this.num_IndirRays.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.num_IndirRays.Name = "num_IndirRays";
            this.num_IndirRays.Size = new System.Drawing.Size(61, 20);
            this.num_IndirRays.TabIndex = 75;
            this.toolTip1.SetToolTip(this.num_IndirRays, "Number branches at each surface hit. \r\nZero turns off the indirect illumination." +
        "\r\nBranches set to one is standard path tracing.");
            this.num_IndirRays.Value = new decimal(new int[] {
            1024,
            0,
            0,
            0});
            // 
            // num_IndirectRes
            // 
            this.num_IndirectRes.Location = new System.Drawing.Point(323, 66);
            this.num_IndirectRes.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.num_IndirectRes.Name = "num_IndirectRes";
            this.num_IndirectRes.Size = new System.Drawing.Size(68, 20);
            this.num_IndirectRes.TabIndex = 95;
            this.toolTip1.SetToolTip(this.num_IndirectRes, resources.GetString("num_IndirectRes.ToolTip"));
            this.num_IndirectRes.Value = new decimal(new int[] {
            64,
            0,
            0,
            0});
            // 
            // label33
            // 
            this.label33.AutoSize = true;
            this.label33.Location = new System.Drawing.Point(217, 42);
            this.label33.Name = "label33";
            this.label33.Size = new System.Drawing.Size(103, 13);
            this.label33.TabIndex = 94;
            this.label33.Text = "# Ambient Accuracy";
            this.toolTip1.SetToolTip(this.label33, "This value will approximately equal the error from indirect illuminance interpol" +
        "ation. \r\nA value of zero implies no interpolation.");
            // 
            // label34
            // 
            this.label34.AutoSize = true;
            this.label34.Location = new System.Drawing.Point(209, 68);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(108, 13);
            this.label34.TabIndex = 96;
            this.label34.Text = "# Ambient Resolution";
            this.toolTip1.SetToolTip(this.label34, resources.GetString("label34.ToolTip"));
            // 
            // num_IndirectAcc
            // 
            this.num_IndirectAcc.DecimalPlaces = 2;
            this.num_IndirectAcc.Location = new System.Drawing.Point(323, 40);
            this.num_IndirectAcc.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.num_IndirectAcc.Name = "num_IndirectAcc";
            this.num_IndirectAcc.Size = new System.Drawing.Size(68, 20);
            this.num_IndirectAcc.TabIndex = 93;
            this.toolTip1.SetToolTip(this.num_IndirectAcc, "This value will approximately equal the error from indirect illuminance interpola" +
        "tion. \r\nA value of zero implies no interpolation.");
            this.num_IndirectAcc.Value = new decimal(new int[] {
            2,
            0,
            0,
            65536});
            // 
            // chk_RadViewer
            // 
            this.chk_RadViewer.AutoSize = true;
            this.chk_RadViewer.Checked = true;
            this.chk_RadViewer.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chk_RadViewer.Location = new System.Drawing.Point(9, 30);
            this.chk_RadViewer.Name = "chk_RadViewer";
            this.chk_RadViewer.Size = new System.Drawing.Size(215, 17);
            this.chk_RadViewer.TabIndex = 120;
            this.chk_RadViewer.Text = "Open Radiance image with wxfalsecolor";
            this.chk_RadViewer.UseVisualStyleBackColor = true;
            // 
            // checkBox_AddDegreeLinesRad
            // 
            this.checkBox_AddDegreeLinesRad.AutoSize = true;
            this.checkBox_AddDegreeLinesRad.Location = new System.Drawing.Point(9, 55);
            this.checkBox_AddDegreeLinesRad.Name = "checkBox_AddDegreeLinesRad";
            this.checkBox_AddDegreeLinesRad.Size = new System.Drawing.Size(111, 17);
            this.checkBox_AddDegreeLinesRad.TabIndex = 123;
            this.checkBox_AddDegreeLinesRad.Text = "Add Degree Lines";
            this.checkBox_AddDegreeLinesRad.UseVisualStyleBackColor = true;
            // 
            // checkBox_IgnoreGlareAngle
            // 
            this.checkBox_IgnoreGlareAngle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBox_IgnoreGlareAngle.AutoSize = true;
            this.checkBox_IgnoreGlareAngle.Location = new System.Drawing.Point(17, 63);
            this.checkBox_IgnoreGlareAngle.Name = "checkBox_IgnoreGlareAngle";
            this.checkBox_IgnoreGlareAngle.Size = new System.Drawing.Size(181, 17);
            this.checkBox_IgnoreGlareAngle.TabIndex = 151;
            this.checkBox_IgnoreGlareAngle.Text = "Ignore Glare Outside 30 Degrees";
            this.checkBox_IgnoreGlareAngle.UseVisualStyleBackColor = true;
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(14, 100);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(82, 13);
            this.label22.TabIndex = 155;
            this.label22.Text = "Image To Show";
            // 
            // comboBox_ImageToShow
            // 
            this.comboBox_ImageToShow.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_ImageToShow.FormattingEnabled = true;
            this.comboBox_ImageToShow.Items.AddRange(new object[] {
            "Month",
            "Hour",
            "Lveil"});
            this.comboBox_ImageToShow.Location = new System.Drawing.Point(116, 97);
            this.comboBox_ImageToShow.Name = "comboBox_ImageToShow";
            this.comboBox_ImageToShow.Size = new System.Drawing.Size(99, 21);
            this.comboBox_ImageToShow.TabIndex = 154;
            // 
            // comboBox_ShadowDates
            // 
            this.comboBox_ShadowDates.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_ShadowDates.FormattingEnabled = true;
            this.comboBox_ShadowDates.Items.AddRange(new object[] {
            "21 March",
            "21 June",
            "21 December",
            "All Three"});
            this.comboBox_ShadowDates.Location = new System.Drawing.Point(10, 36);
            this.comboBox_ShadowDates.Name = "comboBox_ShadowDates";
            this.comboBox_ShadowDates.Size = new System.Drawing.Size(116, 21);
            this.comboBox_ShadowDates.TabIndex = 145;
            this.comboBox_ShadowDates.SelectedIndexChanged += new System.EventHandler(this.comboBox_ShadowDates_SelectionIndexChanged);
            // 
            // label48
            // 
            this.label48.AutoSize = true;
            this.label48.Location = new System.Drawing.Point(7, 144);
            this.label48.Name = "label48";
            this.label48.Size = new System.Drawing.Size(29, 13);
            this.label48.TabIndex = 139;
            this.label48.Text = "End:";
            // 
            // num_SolarEndMins
            // 
            this.num_SolarEndMins.Location = new System.Drawing.Point(199, 137);
            this.num_SolarEndMins.Maximum = new decimal(new int[] {
            59,
            0,
            0,
            0});
            this.num_SolarEndMins.Name = "num_SolarEndMins";
            this.num_SolarEndMins.Size = new System.Drawing.Size(39, 20);
            this.num_SolarEndMins.TabIndex = 143;
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(4, 90);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(32, 13);
            this.label20.TabIndex = 133;
            this.label20.Text = "Start:";
            // 
            // num_SolarEndHrs
            // 
            this.num_SolarEndHrs.Location = new System.Drawing.Point(155, 137);
            this.num_SolarEndHrs.Maximum = new decimal(new int[] {
            23,
            0,
            0,
            0});
            this.num_SolarEndHrs.Name = "num_SolarEndHrs";
            this.num_SolarEndHrs.Size = new System.Drawing.Size(35, 20);
            this.num_SolarEndHrs.TabIndex = 142;
            this.num_SolarEndHrs.Value = new decimal(new int[] {
            12,
            0,
            0,
            0});
            // 
            // label32
            // 
            this.label32.AutoSize = true;
            this.label32.Location = new System.Drawing.Point(6, 181);
            this.label32.Name = "label32";
            this.label32.Size = new System.Drawing.Size(85, 13);
            this.label32.TabIndex = 130;
            this.label32.Text = "Minutes Interval:";
            // 
            // datetime_SolarEnd
            // 
            this.datetime_SolarEnd.CustomFormat = "dd MMM yyyy";
            this.datetime_SolarEnd.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.datetime_SolarEnd.Location = new System.Drawing.Point(37, 137);
            this.datetime_SolarEnd.Name = "datetime_SolarEnd";
            this.datetime_SolarEnd.Size = new System.Drawing.Size(109, 20);
            this.datetime_SolarEnd.TabIndex = 138;
            // 
            // num_ShadowStep
            // 
            this.num_ShadowStep.Location = new System.Drawing.Point(101, 178);
            this.num_ShadowStep.Name = "num_ShadowStep";
            this.num_ShadowStep.Size = new System.Drawing.Size(50, 20);
            this.num_ShadowStep.TabIndex = 131;
            this.num_ShadowStep.Value = new decimal(new int[] {
            60,
            0,
            0,
            0});
            // 
            // label49
            // 
            this.label49.AutoSize = true;
            this.label49.Location = new System.Drawing.Point(167, 119);
            this.label49.Name = "label49";
            this.label49.Size = new System.Drawing.Size(23, 13);
            this.label49.TabIndex = 140;
            this.label49.Text = "Hrs";
            // 
            // datetime_SolarSt
            // 
            this.datetime_SolarSt.CustomFormat = "dd MMM yyyy";
            this.datetime_SolarSt.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.datetime_SolarSt.Location = new System.Drawing.Point(37, 84);
            this.datetime_SolarSt.Name = "datetime_SolarSt";
            this.datetime_SolarSt.Size = new System.Drawing.Size(109, 20);
            this.datetime_SolarSt.TabIndex = 132;
            // 
            // num_SolarStMins
            // 
            this.num_SolarStMins.Location = new System.Drawing.Point(199, 85);
            this.num_SolarStMins.Maximum = new decimal(new int[] {
            59,
            0,
            0,
            0});
            this.num_SolarStMins.Name = "num_SolarStMins";
            this.num_SolarStMins.Size = new System.Drawing.Size(39, 20);
            this.num_SolarStMins.TabIndex = 137;
            // 
            // label46
            // 
            this.label46.AutoSize = true;
            this.label46.Location = new System.Drawing.Point(162, 67);
            this.label46.Name = "label46";
            this.label46.Size = new System.Drawing.Size(23, 13);
            this.label46.TabIndex = 134;
            this.label46.Text = "Hrs";
            // 
            // label50
            // 
            this.label50.AutoSize = true;
            this.label50.Location = new System.Drawing.Point(209, 119);
            this.label50.Name = "label50";
            this.label50.Size = new System.Drawing.Size(29, 13);
            this.label50.TabIndex = 141;
            this.label50.Text = "Mins";
            // 
            // label47
            // 
            this.label47.AutoSize = true;
            this.label47.Location = new System.Drawing.Point(203, 67);
            this.label47.Name = "label47";
            this.label47.Size = new System.Drawing.Size(29, 13);
            this.label47.TabIndex = 135;
            this.label47.Text = "Mins";
            // 
            // num_SolarStHrs
            // 
            this.num_SolarStHrs.Location = new System.Drawing.Point(155, 85);
            this.num_SolarStHrs.Maximum = new decimal(new int[] {
            23,
            0,
            0,
            0});
            this.num_SolarStHrs.Name = "num_SolarStHrs";
            this.num_SolarStHrs.Size = new System.Drawing.Size(35, 20);
            this.num_SolarStHrs.TabIndex = 136;
            this.num_SolarStHrs.Value = new decimal(new int[] {
            12,
            0,
            0,
            0});
            // 
            // groupBox_PotentialGlareMainOptions
            // 
            this.groupBox_PotentialGlareMainOptions.Controls.Add(this.label22);
            this.groupBox_PotentialGlareMainOptions.Controls.Add(this.comboBox_ImageToShow);
            this.groupBox_PotentialGlareMainOptions.Controls.Add(this.checkBox_IgnoreGlareAngle);
            this.groupBox_PotentialGlareMainOptions.Controls.Add(this.label28);
            this.groupBox_PotentialGlareMainOptions.Controls.Add(this.checkBox_GlareUseRecommendedSettings);
            this.groupBox_PotentialGlareMainOptions.Controls.Add(this.comboBox_GlareReportMode);
            this.groupBox_PotentialGlareMainOptions.Location = new System.Drawing.Point(3, 350);
            this.groupBox_PotentialGlareMainOptions.Name = "groupBox_PotentialGlareMainOptions";
            this.groupBox_PotentialGlareMainOptions.Size = new System.Drawing.Size(253, 189);
            this.groupBox_PotentialGlareMainOptions.TabIndex = 105;
            this.groupBox_PotentialGlareMainOptions.TabStop = false;
            this.groupBox_PotentialGlareMainOptions.Text = "Potential Glare Options";
            this.groupBox_PotentialGlareMainOptions.Visible = false;
            // 
            // label28
            // 
            this.label28.AutoSize = true;
            this.label28.Location = new System.Drawing.Point(12, 131);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(39, 13);
            this.label28.TabIndex = 156;
            this.label28.Text = "Report";
            // 
            // checkBox_GlareUseRecommendedSettings
            // 
            this.checkBox_GlareUseRecommendedSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBox_GlareUseRecommendedSettings.AutoSize = true;
            this.checkBox_GlareUseRecommendedSettings.Checked = true;
            this.checkBox_GlareUseRecommendedSettings.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_GlareUseRecommendedSettings.Location = new System.Drawing.Point(17, 32);
            this.checkBox_GlareUseRecommendedSettings.Name = "checkBox_GlareUseRecommendedSettings";
            this.checkBox_GlareUseRecommendedSettings.Size = new System.Drawing.Size(161, 17);
            this.checkBox_GlareUseRecommendedSettings.TabIndex = 152;
            this.checkBox_GlareUseRecommendedSettings.Text = "Use Recommended Settings";
            this.toolTip1.SetToolTip(this.checkBox_GlareUseRecommendedSettings, "Below settings apply automatically\r\nFish Eye Camera\r\nResolution: 1000 x 1000\r\nVie" +
        "w Angle: 180\r\n*Also applies to Glare DGP");
            this.checkBox_GlareUseRecommendedSettings.UseVisualStyleBackColor = true;
            this.checkBox_GlareUseRecommendedSettings.CheckedChanged += new System.EventHandler(this.SetGlareUseRecommendedSettings);
            // 
            // comboBox_GlareReportMode
            // 
            this.comboBox_GlareReportMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_GlareReportMode.FormattingEnabled = true;
            this.comboBox_GlareReportMode.Items.AddRange(new object[] {
            "Excel",
            "Csv",
            "None"});
            this.comboBox_GlareReportMode.Location = new System.Drawing.Point(116, 128);
            this.comboBox_GlareReportMode.Name = "comboBox_GlareReportMode";
            this.comboBox_GlareReportMode.Size = new System.Drawing.Size(99, 21);
            this.comboBox_GlareReportMode.TabIndex = 155;
            // 
            // groupBox_ImageMainOptions
            // 
            this.groupBox_ImageMainOptions.Controls.Add(this.label_SkyType);
            this.groupBox_ImageMainOptions.Controls.Add(this.label30);
            this.groupBox_ImageMainOptions.Controls.Add(this.comboBox_RaytracingMethod);
            this.groupBox_ImageMainOptions.Location = new System.Drawing.Point(3, 350);
            this.groupBox_ImageMainOptions.Name = "groupBox_ImageMainOptions";
            this.groupBox_ImageMainOptions.Size = new System.Drawing.Size(253, 88);
            this.groupBox_ImageMainOptions.TabIndex = 201;
            this.groupBox_ImageMainOptions.TabStop = false;
            this.groupBox_ImageMainOptions.Text = "Image Options";
            this.groupBox_ImageMainOptions.Visible = false;
            // 
            // label_SkyType
            // 
            this.label_SkyType.AutoSize = true;
            this.label_SkyType.Location = new System.Drawing.Point(7, 58);
            this.label_SkyType.Name = "label_SkyType";
            this.label_SkyType.Size = new System.Drawing.Size(28, 13);
            this.label_SkyType.TabIndex = 209;
            this.label_SkyType.Text = "Sky:";
            this.toolTip1.SetToolTip(this.label_SkyType, "Sky can be changed on More Options > General tab");
            // 
            // label30
            // 
            this.label30.AutoSize = true;
            this.label30.Location = new System.Drawing.Point(6, 32);
            this.label30.Name = "label30";
            this.label30.Size = new System.Drawing.Size(53, 13);
            this.label30.TabIndex = 88;
            this.label30.Text = "Raytracer";
            // 
            // comboBox_RaytracingMethod
            // 
            this.comboBox_RaytracingMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_RaytracingMethod.FormattingEnabled = true;
            this.comboBox_RaytracingMethod.Location = new System.Drawing.Point(94, 28);
            this.comboBox_RaytracingMethod.Name = "comboBox_RaytracingMethod";
            this.comboBox_RaytracingMethod.Size = new System.Drawing.Size(135, 21);
            this.comboBox_RaytracingMethod.TabIndex = 89;
            this.comboBox_RaytracingMethod.SelectedIndexChanged += new System.EventHandler(this.comboBox_RaytracingMethod_SelectedIndexChanged);
            // 
            // groupBox_DgpMainOptions
            // 
            this.groupBox_DgpMainOptions.Controls.Add(this.checkBox_AddDegreeLinesRad);
            this.groupBox_DgpMainOptions.Controls.Add(this.checkBox_UseRecommendedSettingsDGP);
            this.groupBox_DgpMainOptions.Controls.Add(this.label_DgpStartDate);
            this.groupBox_DgpMainOptions.Controls.Add(this.dateTimePicker_DGP_StartDate);
            this.groupBox_DgpMainOptions.Controls.Add(this.label29);
            this.groupBox_DgpMainOptions.Controls.Add(this.label31);
            this.groupBox_DgpMainOptions.Controls.Add(this.numericUpDown_DGP_StartHour);
            this.groupBox_DgpMainOptions.Controls.Add(this.numericUpDown_DGP_StartMinute);
            this.groupBox_DgpMainOptions.Controls.Add(this.label25);
            this.groupBox_DgpMainOptions.Controls.Add(this.numericUpDown_DGP_MinuteStep);
            this.groupBox_DgpMainOptions.Controls.Add(this.checkBox_MultipleRenderDGP);
            this.groupBox_DgpMainOptions.Controls.Add(this.numericUpDown_DGP_EndHour);
            this.groupBox_DgpMainOptions.Controls.Add(this.label_DgpEndDate);
            this.groupBox_DgpMainOptions.Controls.Add(this.numericUpDown_DGP_EndMinute);
            this.groupBox_DgpMainOptions.Controls.Add(this.dateTimePicker_DGP_EndDate);
            this.groupBox_DgpMainOptions.Controls.Add(this.label26);
            this.groupBox_DgpMainOptions.Controls.Add(this.label27);
            this.groupBox_DgpMainOptions.Location = new System.Drawing.Point(3, 350);
            this.groupBox_DgpMainOptions.Name = "groupBox_DgpMainOptions";
            this.groupBox_DgpMainOptions.Size = new System.Drawing.Size(253, 233);
            this.groupBox_DgpMainOptions.TabIndex = 207;
            this.groupBox_DgpMainOptions.TabStop = false;
            this.groupBox_DgpMainOptions.Text = "Glare DGP Options";
            this.groupBox_DgpMainOptions.Visible = false;
            // 
            // checkBox_UseRecommendedSettingsDGP
            // 
            this.checkBox_UseRecommendedSettingsDGP.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBox_UseRecommendedSettingsDGP.AutoSize = true;
            this.checkBox_UseRecommendedSettingsDGP.Checked = true;
            this.checkBox_UseRecommendedSettingsDGP.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_UseRecommendedSettingsDGP.Location = new System.Drawing.Point(8, 28);
            this.checkBox_UseRecommendedSettingsDGP.Name = "checkBox_UseRecommendedSettingsDGP";
            this.checkBox_UseRecommendedSettingsDGP.Size = new System.Drawing.Size(161, 17);
            this.checkBox_UseRecommendedSettingsDGP.TabIndex = 215;
            this.checkBox_UseRecommendedSettingsDGP.Text = "Use Recommended Settings";
            this.toolTip1.SetToolTip(this.checkBox_UseRecommendedSettingsDGP, "Below settings apply automatically\r\nFish Eye Camera\r\nResolution: 1000 x 1000\r\nVie" +
        "w Angle: 180\r\n*Also applies to Potential Glare");
            this.checkBox_UseRecommendedSettingsDGP.UseVisualStyleBackColor = true;
            this.checkBox_UseRecommendedSettingsDGP.CheckedChanged += new System.EventHandler(this.checkBox_UseRecommendedSettingsDGP_CheckedChanged);
            // 
            // label_DgpStartDate
            // 
            this.label_DgpStartDate.AutoSize = true;
            this.label_DgpStartDate.Location = new System.Drawing.Point(3, 86);
            this.label_DgpStartDate.Name = "label_DgpStartDate";
            this.label_DgpStartDate.Size = new System.Drawing.Size(56, 13);
            this.label_DgpStartDate.TabIndex = 210;
            this.label_DgpStartDate.Text = "DateTime:";
            // 
            // dateTimePicker_DGP_StartDate
            // 
            this.dateTimePicker_DGP_StartDate.CustomFormat = "dd MMM yyyy";
            this.dateTimePicker_DGP_StartDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePicker_DGP_StartDate.Location = new System.Drawing.Point(60, 82);
            this.dateTimePicker_DGP_StartDate.Name = "dateTimePicker_DGP_StartDate";
            this.dateTimePicker_DGP_StartDate.Size = new System.Drawing.Size(87, 20);
            this.dateTimePicker_DGP_StartDate.TabIndex = 209;
            this.dateTimePicker_DGP_StartDate.Value = new System.DateTime(2020, 1, 15, 0, 0, 0, 0);
            // 
            // label29
            // 
            this.label29.AutoSize = true;
            this.label29.Location = new System.Drawing.Point(165, 65);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(23, 13);
            this.label29.TabIndex = 211;
            this.label29.Text = "Hrs";
            // 
            // label31
            // 
            this.label31.AutoSize = true;
            this.label31.Location = new System.Drawing.Point(208, 66);
            this.label31.Name = "label31";
            this.label31.Size = new System.Drawing.Size(29, 13);
            this.label31.TabIndex = 212;
            this.label31.Text = "Mins";
            // 
            // numericUpDown_DGP_StartHour
            // 
            this.numericUpDown_DGP_StartHour.Location = new System.Drawing.Point(158, 83);
            this.numericUpDown_DGP_StartHour.Maximum = new decimal(new int[] {
            23,
            0,
            0,
            0});
            this.numericUpDown_DGP_StartHour.Name = "numericUpDown_DGP_StartHour";
            this.numericUpDown_DGP_StartHour.Size = new System.Drawing.Size(39, 20);
            this.numericUpDown_DGP_StartHour.TabIndex = 213;
            this.numericUpDown_DGP_StartHour.Value = new decimal(new int[] {
            12,
            0,
            0,
            0});
            // 
            // numericUpDown_DGP_StartMinute
            // 
            this.numericUpDown_DGP_StartMinute.Location = new System.Drawing.Point(203, 83);
            this.numericUpDown_DGP_StartMinute.Maximum = new decimal(new int[] {
            59,
            0,
            0,
            0});
            this.numericUpDown_DGP_StartMinute.Name = "numericUpDown_DGP_StartMinute";
            this.numericUpDown_DGP_StartMinute.Size = new System.Drawing.Size(34, 20);
            this.numericUpDown_DGP_StartMinute.TabIndex = 214;
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(3, 207);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(77, 13);
            this.label25.TabIndex = 208;
            this.label25.Text = "Minute Interval";
            // 
            // numericUpDown_DGP_MinuteStep
            // 
            this.numericUpDown_DGP_MinuteStep.Location = new System.Drawing.Point(102, 202);
            this.numericUpDown_DGP_MinuteStep.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.numericUpDown_DGP_MinuteStep.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown_DGP_MinuteStep.Name = "numericUpDown_DGP_MinuteStep";
            this.numericUpDown_DGP_MinuteStep.Size = new System.Drawing.Size(45, 20);
            this.numericUpDown_DGP_MinuteStep.TabIndex = 207;
            this.numericUpDown_DGP_MinuteStep.Value = new decimal(new int[] {
            60,
            0,
            0,
            0});
            // 
            // checkBox_MultipleRenderDGP
            // 
            this.checkBox_MultipleRenderDGP.AutoSize = true;
            this.checkBox_MultipleRenderDGP.Location = new System.Drawing.Point(6, 129);
            this.checkBox_MultipleRenderDGP.Name = "checkBox_MultipleRenderDGP";
            this.checkBox_MultipleRenderDGP.Size = new System.Drawing.Size(149, 17);
            this.checkBox_MultipleRenderDGP.TabIndex = 206;
            this.checkBox_MultipleRenderDGP.Text = "Render For Multiple Times";
            this.checkBox_MultipleRenderDGP.UseVisualStyleBackColor = true;
            this.checkBox_MultipleRenderDGP.CheckedChanged += new System.EventHandler(this.checkBox_MultipleRenderDGP_CheckedChanged);
            // 
            // numericUpDown_DGP_EndHour
            // 
            this.numericUpDown_DGP_EndHour.Location = new System.Drawing.Point(158, 164);
            this.numericUpDown_DGP_EndHour.Maximum = new decimal(new int[] {
            23,
            0,
            0,
            0});
            this.numericUpDown_DGP_EndHour.Name = "numericUpDown_DGP_EndHour";
            this.numericUpDown_DGP_EndHour.Size = new System.Drawing.Size(39, 20);
            this.numericUpDown_DGP_EndHour.TabIndex = 204;
            this.numericUpDown_DGP_EndHour.Value = new decimal(new int[] {
            12,
            0,
            0,
            0});
            // 
            // label_DgpEndDate
            // 
            this.label_DgpEndDate.AutoSize = true;
            this.label_DgpEndDate.Location = new System.Drawing.Point(3, 168);
            this.label_DgpEndDate.Name = "label_DgpEndDate";
            this.label_DgpEndDate.Size = new System.Drawing.Size(29, 13);
            this.label_DgpEndDate.TabIndex = 201;
            this.label_DgpEndDate.Text = "End:";
            // 
            // numericUpDown_DGP_EndMinute
            // 
            this.numericUpDown_DGP_EndMinute.Location = new System.Drawing.Point(203, 164);
            this.numericUpDown_DGP_EndMinute.Maximum = new decimal(new int[] {
            59,
            0,
            0,
            0});
            this.numericUpDown_DGP_EndMinute.Name = "numericUpDown_DGP_EndMinute";
            this.numericUpDown_DGP_EndMinute.Size = new System.Drawing.Size(34, 20);
            this.numericUpDown_DGP_EndMinute.TabIndex = 205;
            // 
            // dateTimePicker_DGP_EndDate
            // 
            this.dateTimePicker_DGP_EndDate.CustomFormat = "dd MMM yyyy";
            this.dateTimePicker_DGP_EndDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePicker_DGP_EndDate.Location = new System.Drawing.Point(60, 163);
            this.dateTimePicker_DGP_EndDate.Name = "dateTimePicker_DGP_EndDate";
            this.dateTimePicker_DGP_EndDate.Size = new System.Drawing.Size(91, 20);
            this.dateTimePicker_DGP_EndDate.TabIndex = 200;
            this.dateTimePicker_DGP_EndDate.Value = new System.DateTime(2020, 1, 15, 0, 0, 0, 0);
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(208, 146);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(29, 13);
            this.label26.TabIndex = 203;
            this.label26.Text = "Mins";
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.Location = new System.Drawing.Point(165, 146);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(23, 13);
            this.label27.TabIndex = 202;
            this.label27.Text = "Hrs";
            // 
            // chk_GlareRpt
            // 
            this.chk_GlareRpt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chk_GlareRpt.AutoSize = true;
            this.chk_GlareRpt.Checked = true;
            this.chk_GlareRpt.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chk_GlareRpt.Location = new System.Drawing.Point(15, 50);
            this.chk_GlareRpt.Name = "chk_GlareRpt";
            this.chk_GlareRpt.Size = new System.Drawing.Size(92, 17);
            this.chk_GlareRpt.TabIndex = 139;
            this.chk_GlareRpt.Text = "Create Report";
            this.chk_GlareRpt.UseVisualStyleBackColor = true;
            // 
            // trackBar_Exposure
            // 
            this.trackBar_Exposure.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.trackBar_Exposure.AutoSize = false;
            this.trackBar_Exposure.LargeChange = 50;
            this.trackBar_Exposure.Location = new System.Drawing.Point(54, 15);
            this.trackBar_Exposure.Margin = new System.Windows.Forms.Padding(2);
            this.trackBar_Exposure.Maximum = 1000;
            this.trackBar_Exposure.Name = "trackBar_Exposure";
            this.trackBar_Exposure.Size = new System.Drawing.Size(181, 37);
            this.trackBar_Exposure.SmallChange = 10;
            this.trackBar_Exposure.TabIndex = 109;
            this.trackBar_Exposure.TickFrequency = 10;
            this.trackBar_Exposure.Scroll += new System.EventHandler(this.trackBar_Exposure_Scroll);
            // 
            // lbl_Exposure
            // 
            this.lbl_Exposure.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lbl_Exposure.Location = new System.Drawing.Point(12, 15);
            this.lbl_Exposure.Name = "lbl_Exposure";
            this.lbl_Exposure.Size = new System.Drawing.Size(37, 35);
            this.lbl_Exposure.TabIndex = 107;
            this.lbl_Exposure.Text = "exp:";
            this.lbl_Exposure.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lbl_model
            // 
            this.lbl_model.AutoSize = true;
            this.lbl_model.Location = new System.Drawing.Point(10, 19);
            this.lbl_model.Name = "lbl_model";
            this.lbl_model.Size = new System.Drawing.Size(71, 13);
            this.lbl_model.TabIndex = 57;
            this.lbl_model.Text = "Model Group:";
            // 
            // comboBox_RenderGroup
            // 
            this.comboBox_RenderGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_RenderGroup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_RenderGroup.FormattingEnabled = true;
            this.comboBox_RenderGroup.Location = new System.Drawing.Point(101, 15);
            this.comboBox_RenderGroup.Name = "comboBox_RenderGroup";
            this.comboBox_RenderGroup.Size = new System.Drawing.Size(131, 21);
            this.comboBox_RenderGroup.TabIndex = 56;
            this.comboBox_RenderGroup.SelectedIndexChanged += new System.EventHandler(this.comboBox_RenderGroup_SelectedIndexChanged);
            // 
            // groupBox_Imagetype
            // 
            this.groupBox_Imagetype.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_Imagetype.Controls.Add(this.radioButton_GlareDGP);
            this.groupBox_Imagetype.Controls.Add(this.radioButton_PotenialGlare);
            this.groupBox_Imagetype.Controls.Add(this.button_settings);
            this.groupBox_Imagetype.Controls.Add(this.radioButton_Image);
            this.groupBox_Imagetype.Controls.Add(this.radioButton_Irradiance);
            this.groupBox_Imagetype.Controls.Add(this.radioButton_FullShadow);
            this.groupBox_Imagetype.Location = new System.Drawing.Point(12, 27);
            this.groupBox_Imagetype.Name = "groupBox_Imagetype";
            this.groupBox_Imagetype.Size = new System.Drawing.Size(905, 49);
            this.groupBox_Imagetype.TabIndex = 55;
            this.groupBox_Imagetype.TabStop = false;
            this.groupBox_Imagetype.Text = "Image type";
            // 
            // radioButton_GlareDGP
            // 
            this.radioButton_GlareDGP.AutoSize = true;
            this.radioButton_GlareDGP.Location = new System.Drawing.Point(280, 20);
            this.radioButton_GlareDGP.Name = "radioButton_GlareDGP";
            this.radioButton_GlareDGP.Size = new System.Drawing.Size(76, 17);
            this.radioButton_GlareDGP.TabIndex = 5;
            this.radioButton_GlareDGP.Text = "Glare DGP";
            this.radioButton_GlareDGP.UseVisualStyleBackColor = true;
            this.radioButton_GlareDGP.CheckedChanged += new System.EventHandler(this.radioButton_ImageType_CheckedChanged);
            // 
            // radioButton_PotenialGlare
            // 
            this.radioButton_PotenialGlare.AutoSize = true;
            this.radioButton_PotenialGlare.Location = new System.Drawing.Point(180, 20);
            this.radioButton_PotenialGlare.Name = "radioButton_PotenialGlare";
            this.radioButton_PotenialGlare.Size = new System.Drawing.Size(94, 17);
            this.radioButton_PotenialGlare.TabIndex = 4;
            this.radioButton_PotenialGlare.Text = "Potential Glare";
            this.radioButton_PotenialGlare.UseVisualStyleBackColor = true;
            this.radioButton_PotenialGlare.CheckedChanged += new System.EventHandler(this.radioButton_ImageType_CheckedChanged);
            // 
            // button_settings
            // 
            this.button_settings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_settings.BackgroundImage = global::ZENVELOR.Properties.Resources.settings;
            this.button_settings.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.button_settings.Font = new System.Drawing.Font("Microsoft Sans Serif", 3F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_settings.Location = new System.Drawing.Point(859, 9);
            this.button_settings.Name = "button_settings";
            this.button_settings.Size = new System.Drawing.Size(40, 35);
            this.button_settings.TabIndex = 106;
            this.toolTip1.SetToolTip(this.button_settings, "Edit More Options");
            this.button_settings.UseVisualStyleBackColor = true;
            this.button_settings.Click += new System.EventHandler(this.button_settings_Click);
            // 
            // radioButton_Image
            // 
            this.radioButton_Image.AutoSize = true;
            this.radioButton_Image.Checked = true;
            this.radioButton_Image.Location = new System.Drawing.Point(6, 19);
            this.radioButton_Image.Name = "radioButton_Image";
            this.radioButton_Image.Size = new System.Drawing.Size(54, 17);
            this.radioButton_Image.TabIndex = 0;
            this.radioButton_Image.TabStop = true;
            this.radioButton_Image.Text = "Image";
            this.radioButton_Image.UseVisualStyleBackColor = true;
            this.radioButton_Image.CheckedChanged += new System.EventHandler(this.radioButton_ImageType_CheckedChanged);
            // 
            // radioButton_Irradiance
            // 
            this.radioButton_Irradiance.AutoSize = true;
            this.radioButton_Irradiance.Location = new System.Drawing.Point(360, 19);
            this.radioButton_Irradiance.Name = "radioButton_Irradiance";
            this.radioButton_Irradiance.Size = new System.Drawing.Size(110, 17);
            this.radioButton_Irradiance.TabIndex = 1;
            this.radioButton_Irradiance.Text = "Irradiance Colours";
            this.radioButton_Irradiance.UseVisualStyleBackColor = true;
            this.radioButton_Irradiance.CheckedChanged += new System.EventHandler(this.radioButton_ImageType_CheckedChanged);
            // 
            // radioButton_FullShadow
            // 
            this.radioButton_FullShadow.AutoSize = true;
            this.radioButton_FullShadow.Location = new System.Drawing.Point(65, 20);
            this.radioButton_FullShadow.Name = "radioButton_FullShadow";
            this.radioButton_FullShadow.Size = new System.Drawing.Size(111, 17);
            this.radioButton_FullShadow.TabIndex = 3;
            this.radioButton_FullShadow.Text = "Transient Shadow";
            this.radioButton_FullShadow.UseVisualStyleBackColor = true;
            this.radioButton_FullShadow.CheckedChanged += new System.EventHandler(this.radioButton_ImageType_CheckedChanged);
            // 
            // panel_CameraSettings
            // 
            this.panel_CameraSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.panel_CameraSettings.AutoScroll = true;
            this.panel_CameraSettings.AutoScrollMargin = new System.Drawing.Size(0, 10);
            this.panel_CameraSettings.Controls.Add(this.groupBox_Tonemapper);
            this.panel_CameraSettings.Controls.Add(this.lbl_model);
            this.panel_CameraSettings.Controls.Add(this.grp_camSettings);
            this.panel_CameraSettings.Controls.Add(this.comboBox_RenderGroup);
            this.panel_CameraSettings.Controls.Add(this.groupBox_Exposure);
            this.panel_CameraSettings.Controls.Add(this.groupBox_DgpMainOptions);
            this.panel_CameraSettings.Controls.Add(this.groupBox_ImageMainOptions);
            this.panel_CameraSettings.Controls.Add(this.groupBox_ShadowMainOptions);
            this.panel_CameraSettings.Controls.Add(this.groupBox_PotentialGlareMainOptions);
            this.panel_CameraSettings.Location = new System.Drawing.Point(924, 27);
            this.panel_CameraSettings.Name = "panel_CameraSettings";
            this.panel_CameraSettings.Size = new System.Drawing.Size(262, 696);
            this.panel_CameraSettings.TabIndex = 123;
            // 
            // groupBox_Tonemapper
            // 
            this.groupBox_Tonemapper.Controls.Add(this.comboBox_Tonemapper);
            this.groupBox_Tonemapper.Location = new System.Drawing.Point(11, 628);
            this.groupBox_Tonemapper.Name = "groupBox_Tonemapper";
            this.groupBox_Tonemapper.Size = new System.Drawing.Size(241, 57);
            this.groupBox_Tonemapper.TabIndex = 207;
            this.groupBox_Tonemapper.TabStop = false;
            this.groupBox_Tonemapper.Text = "Tonemapper";
            // 
            // comboBox_Tonemapper
            // 
            this.comboBox_Tonemapper.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_Tonemapper.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_Tonemapper.FormattingEnabled = true;
            this.comboBox_Tonemapper.Items.AddRange(new object[] {
            "Linear",
            "Auto",
            "Human"});
            this.comboBox_Tonemapper.Location = new System.Drawing.Point(110, 25);
            this.comboBox_Tonemapper.Name = "comboBox_Tonemapper";
            this.comboBox_Tonemapper.Size = new System.Drawing.Size(121, 21);
            this.comboBox_Tonemapper.TabIndex = 110;
            this.comboBox_Tonemapper.SelectedIndexChanged += new System.EventHandler(this.comboBox_Tonemapper_SelectedIndexChanged);
            // 
            // groupBox_Exposure
            // 
            this.groupBox_Exposure.Controls.Add(this.trackBar_Exposure);
            this.groupBox_Exposure.Controls.Add(this.lbl_Exposure);
            this.groupBox_Exposure.Location = new System.Drawing.Point(11, 628);
            this.groupBox_Exposure.Name = "groupBox_Exposure";
            this.groupBox_Exposure.Size = new System.Drawing.Size(241, 57);
            this.groupBox_Exposure.TabIndex = 206;
            this.groupBox_Exposure.TabStop = false;
            this.groupBox_Exposure.Text = "Exposure";
            // 
            // groupBox_ShadowMainOptions
            // 
            this.groupBox_ShadowMainOptions.Controls.Add(this.datetime_SolarSt);
            this.groupBox_ShadowMainOptions.Controls.Add(this.num_SolarStHrs);
            this.groupBox_ShadowMainOptions.Controls.Add(this.label47);
            this.groupBox_ShadowMainOptions.Controls.Add(this.label50);
            this.groupBox_ShadowMainOptions.Controls.Add(this.label46);
            this.groupBox_ShadowMainOptions.Controls.Add(this.num_SolarStMins);
            this.groupBox_ShadowMainOptions.Controls.Add(this.label49);
            this.groupBox_ShadowMainOptions.Controls.Add(this.datetime_SolarEnd);
            this.groupBox_ShadowMainOptions.Controls.Add(this.num_SolarEndHrs);
            this.groupBox_ShadowMainOptions.Controls.Add(this.label32);
            this.groupBox_ShadowMainOptions.Controls.Add(this.num_ShadowStep);
            this.groupBox_ShadowMainOptions.Controls.Add(this.label20);
            this.groupBox_ShadowMainOptions.Controls.Add(this.num_SolarEndMins);
            this.groupBox_ShadowMainOptions.Controls.Add(this.comboBox_ShadowDates);
            this.groupBox_ShadowMainOptions.Controls.Add(this.label48);
            this.groupBox_ShadowMainOptions.Location = new System.Drawing.Point(3, 350);
            this.groupBox_ShadowMainOptions.Name = "groupBox_ShadowMainOptions";
            this.groupBox_ShadowMainOptions.Size = new System.Drawing.Size(259, 221);
            this.groupBox_ShadowMainOptions.TabIndex = 157;
            this.groupBox_ShadowMainOptions.TabStop = false;
            this.groupBox_ShadowMainOptions.Text = "Transient Shadow Options";
            this.groupBox_ShadowMainOptions.Visible = false;
            // 
            // groupBox_ImageZoom
            // 
            this.groupBox_ImageZoom.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_ImageZoom.Controls.Add(this.button_ResetZoom);
            this.groupBox_ImageZoom.Controls.Add(this.label_ZoomPercent);
            this.groupBox_ImageZoom.Controls.Add(this.button_BestFit);
            this.groupBox_ImageZoom.Controls.Add(this.button_ZoomIn);
            this.groupBox_ImageZoom.Controls.Add(this.button_ZoomOut);
            this.groupBox_ImageZoom.Location = new System.Drawing.Point(11, 82);
            this.groupBox_ImageZoom.Name = "groupBox_ImageZoom";
            this.groupBox_ImageZoom.Size = new System.Drawing.Size(907, 52);
            this.groupBox_ImageZoom.TabIndex = 112;
            this.groupBox_ImageZoom.TabStop = false;
            // 
            // button_ResetZoom
            // 
            this.button_ResetZoom.Location = new System.Drawing.Point(5, 15);
            this.button_ResetZoom.Name = "button_ResetZoom";
            this.button_ResetZoom.Size = new System.Drawing.Size(75, 23);
            this.button_ResetZoom.TabIndex = 23;
            this.button_ResetZoom.Text = "Reset";
            this.button_ResetZoom.UseVisualStyleBackColor = true;
            this.button_ResetZoom.Click += new System.EventHandler(this.button_ResetZoom_Click);
            // 
            // label_ZoomPercent
            // 
            this.label_ZoomPercent.AutoSize = true;
            this.label_ZoomPercent.BackColor = System.Drawing.Color.Transparent;
            this.label_ZoomPercent.Location = new System.Drawing.Point(345, 21);
            this.label_ZoomPercent.Name = "label_ZoomPercent";
            this.label_ZoomPercent.Size = new System.Drawing.Size(45, 13);
            this.label_ZoomPercent.TabIndex = 22;
            this.label_ZoomPercent.Text = "Zoom %";
            // 
            // button_BestFit
            // 
            this.button_BestFit.Location = new System.Drawing.Point(90, 15);
            this.button_BestFit.Name = "button_BestFit";
            this.button_BestFit.Size = new System.Drawing.Size(75, 23);
            this.button_BestFit.TabIndex = 19;
            this.button_BestFit.Text = "Best Fit";
            this.button_BestFit.UseVisualStyleBackColor = true;
            this.button_BestFit.Click += new System.EventHandler(this.button_BestFit_Click);
            // 
            // button_ZoomIn
            // 
            this.button_ZoomIn.Location = new System.Drawing.Point(255, 15);
            this.button_ZoomIn.Name = "button_ZoomIn";
            this.button_ZoomIn.Size = new System.Drawing.Size(75, 23);
            this.button_ZoomIn.TabIndex = 21;
            this.button_ZoomIn.Text = "Zoom In";
            this.button_ZoomIn.UseVisualStyleBackColor = true;
            this.button_ZoomIn.Click += new System.EventHandler(this.button_ZoomIn_Click);
            // 
            // button_ZoomOut
            // 
            this.button_ZoomOut.Location = new System.Drawing.Point(170, 15);
            this.button_ZoomOut.Name = "button_ZoomOut";
            this.button_ZoomOut.Size = new System.Drawing.Size(75, 23);
            this.button_ZoomOut.TabIndex = 20;
            this.button_ZoomOut.Text = "Zoom Out";
            this.button_ZoomOut.UseVisualStyleBackColor = true;
            this.button_ZoomOut.Click += new System.EventHandler(this.button_ZoomOut_Click);
            // 
            // panel_PictureBoxHolder
            // 
            this.panel_PictureBoxHolder.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel_PictureBoxHolder.AutoScroll = true;
            this.panel_PictureBoxHolder.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_PictureBoxHolder.Controls.Add(this.pictureBox);
            this.panel_PictureBoxHolder.Location = new System.Drawing.Point(11, 135);
            this.panel_PictureBoxHolder.Name = "panel_PictureBoxHolder";
            this.panel_PictureBoxHolder.Size = new System.Drawing.Size(905, 620);
            this.panel_PictureBoxHolder.TabIndex = 200;
            // 
            // checkBox_ShowVeilingByMinute
            // 
            this.checkBox_ShowVeilingByMinute.AutoSize = true;
            this.checkBox_ShowVeilingByMinute.Location = new System.Drawing.Point(12, 80);
            this.checkBox_ShowVeilingByMinute.Name = "checkBox_ShowVeilingByMinute";
            this.checkBox_ShowVeilingByMinute.Size = new System.Drawing.Size(209, 17);
            this.checkBox_ShowVeilingByMinute.TabIndex = 150;
            this.checkBox_ShowVeilingByMinute.Text = "Show Veiling For Each Minute In Excel";
            this.toolTip1.SetToolTip(this.checkBox_ShowVeilingByMinute, "Please note this will slow down report creation");
            this.checkBox_ShowVeilingByMinute.UseVisualStyleBackColor = true;
            // 
            // RenderFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1192, 793);
            this.Controls.Add(this.panel_CameraSettings);
            this.Controls.Add(this.groupBox_Imagetype);
            this.Controls.Add(this.btnStartStop);
            this.Controls.Add(this.tabControl_settings);
            this.Controls.Add(this.panel_PictureBoxHolder);
            this.Controls.Add(this.num_noRaypPx);
            this.Controls.Add(this.groupBox_ImageZoom);
            this.Controls.Add(this.lbl_subPixel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "RenderFrm";
            this.Text = "Render";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RenderFrm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.RenderFrm_FormClosed);
            this.Load += new System.EventHandler(this.RenderFrm_Load);
            this.Resize += new System.EventHandler(this.RenderFrm_Resize);
            this.Controls.SetChildIndex(this.lbl_subPixel, 0);
            this.Controls.SetChildIndex(this.groupBox_ImageZoom, 0);
            this.Controls.SetChildIndex(this.num_noRaypPx, 0);
            this.Controls.SetChildIndex(this.panel_PictureBoxHolder, 0);
            this.Controls.SetChildIndex(this.tabControl_settings, 0);
            this.Controls.SetChildIndex(this.btnStartStop, 0);
            this.Controls.SetChildIndex(this.groupBox_Imagetype, 0);
            this.Controls.SetChildIndex(this.panel_CameraSettings, 0);
            ((System.ComponentModel.ISupportInitialize)(this.num_noRaypPx)).EndInit();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.grp_camSettings.ResumeLayout(false);
            this.grp_camSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.tabControl_settings.ResumeLayout(false);
            this.tabGeneral.ResumeLayout(false);
            this.groupBoxRaytracing.ResumeLayout(false);
            this.groupBoxRaytracing.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.num_bounces)).EndInit();
            this.groupBox_Walkthrough.ResumeLayout(false);
            this.groupBox_Walkthrough.PerformLayout();
            this.groupBox_Misc.ResumeLayout(false);
            this.groupBox_Misc.PerformLayout();
            this.groupBox_Location.ResumeLayout(false);
            this.groupBox_Location.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.num_Min)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_Hr)).EndInit();
            this.groupBox_Shading.ResumeLayout(false);
            this.groupBox_Shading.PerformLayout();
            this.tabShadow.ResumeLayout(false);
            this.tabShadow.PerformLayout();
            this.tabPotentialGlare.ResumeLayout(false);
            this.grp_glare.ResumeLayout(false);
            this.grp_glare.PerformLayout();
            this.groupBox_ImageOptions.ResumeLayout(false);
            this.groupBox_ImageOptions.PerformLayout();
            this.groupBox_DegreeLines.ResumeLayout(false);
            this.groupBox_DegreeLines.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.num_GlareHr)).EndInit();
            this.groupBox_VeilingOptions.ResumeLayout(false);
            this.groupBox_VeilingOptions.PerformLayout();
            this.tabGlareDGP.ResumeLayout(false);
            this.groupBox_GlareDGP.ResumeLayout(false);
            this.groupBox_GlareDGP.PerformLayout();
            this.tabFalsecolor.ResumeLayout(false);
            this.tabFalsecolor.PerformLayout();
            this.tabRad.ResumeLayout(false);
            this.tabRad.PerformLayout();
            this.groupBox_Ambient.ResumeLayout(false);
            this.groupBox_Ambient.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.num_IndirectSS)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_IndirectBounces)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_IndirRays)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_IndirectRes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_IndirectAcc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_SolarEndMins)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_SolarEndHrs)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_ShadowStep)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_SolarStMins)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_SolarStHrs)).EndInit();
            this.groupBox_PotentialGlareMainOptions.ResumeLayout(false);
            this.groupBox_PotentialGlareMainOptions.PerformLayout();
            this.groupBox_ImageMainOptions.ResumeLayout(false);
            this.groupBox_ImageMainOptions.PerformLayout();
            this.groupBox_DgpMainOptions.ResumeLayout(false);
            this.groupBox_DgpMainOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_DGP_StartHour)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_DGP_StartMinute)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_DGP_MinuteStep)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_DGP_EndHour)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_DGP_EndMinute)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_Exposure)).EndInit();
            this.groupBox_Imagetype.ResumeLayout(false);
            this.groupBox_Imagetype.PerformLayout();
            this.panel_CameraSettings.ResumeLayout(false);
            this.panel_CameraSettings.PerformLayout();
            this.groupBox_Tonemapper.ResumeLayout(false);
            this.groupBox_Exposure.ResumeLayout(false);
            this.groupBox_ShadowMainOptions.ResumeLayout(false);
            this.groupBox_ShadowMainOptions.PerformLayout();
            this.groupBox_ImageZoom.ResumeLayout(false);
            this.groupBox_ImageZoom.PerformLayout();
            this.panel_PictureBoxHolder.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
