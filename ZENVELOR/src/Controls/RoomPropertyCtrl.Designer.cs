namespace ZENVELOR.Controls
{
    partial class RoomPropertyCtrl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public string RoomArea
        {
            set {txt_RoomArea.Text = value;}
            get { return txt_RoomArea.Text; }
        }

        public string RoomSurfaceArea 
        {
            set { txt_RoomSurfArea.Text = value; }
            get { return txt_RoomSurfArea.Text; }
        }

        public bool OverrideCeilingHeight 
        {
            set { checkBox_CHOverride.Checked = value; }
            get { return checkBox_CHOverride.Checked; }
        }

        public bool UnregisterWithRoom
        {
            get
            {
                return checkBox_Unregister_With_Room.Checked;
            }
        }

        public double WinDetectTolerance
        {
            get
            {
                return ZENVELORHelper.UIHelper.Parse(this.txt_WinDetectTolerance.Text, 1.0);
            }
        }

        public bool IsAutoFindWindow
        {
            get
            {
                return this.checkBox_AutoFindWin.Checked;
            }
        }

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

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel_Room = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel_RoomProperties = new System.Windows.Forms.TableLayoutPanel();
            this.checkBox_RoomAttr = new System.Windows.Forms.CheckBox();
            this.label_PropertyType = new System.Windows.Forms.Label();
            this.comboBox_RoomAttr = new System.Windows.Forms.ComboBox();
            this.txt_GrdSpace = new System.Windows.Forms.TextBox();
            this.txt_ViewWrkPH = new System.Windows.Forms.TextBox();
            this.txt_ReqADF = new System.Windows.Forms.TextBox();
            this.label_roomType = new System.Windows.Forms.Label();
            this.label_VUWP = new System.Windows.Forms.Label();
            this.label_ROLWP = new System.Windows.Forms.Label();
            this.label_DDWP = new System.Windows.Forms.Label();
            this.comboBox_PropertyType = new System.Windows.Forms.ComboBox();
            this.label_spacing = new System.Windows.Forms.Label();
            this.comboBox_RoomType = new System.Windows.Forms.ComboBox();
            this.label_Attr = new System.Windows.Forms.Label();
            this.label_adfReq = new System.Windows.Forms.Label();
            this.txt_ROLWrkPH = new System.Windows.Forms.TextBox();
            this.txt_DDWrkPH = new System.Windows.Forms.TextBox();
            this.checkBox_RetainCntr = new System.Windows.Forms.CheckBox();
            this.lbl_Fileversion = new System.Windows.Forms.Label();
            this.tabControl_ADF = new System.Windows.Forms.TabControl();
            this.tab_ADF = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel_RoomAdf = new System.Windows.Forms.TableLayoutPanel();
            this.checkBox_DualAspect = new System.Windows.Forms.CheckBox();
            this.txt_FloorReflectance = new System.Windows.Forms.TextBox();
            this.txt_WallReflectance = new System.Windows.Forms.TextBox();
            this.txt_CeilingReflectance = new System.Windows.Forms.TextBox();
            this.checkBox_CalculateUsingArea = new System.Windows.Forms.CheckBox();
            this.label30 = new System.Windows.Forms.Label();
            this.checkBox_UseFloorReflectance = new System.Windows.Forms.CheckBox();
            this.label31 = new System.Windows.Forms.Label();
            this.label32 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.txt_AvgSurfR = new System.Windows.Forms.TextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.label_SurfaceArea = new System.Windows.Forms.Label();
            this.checkBox_CHOverride = new System.Windows.Forms.CheckBox();
            this.txt_RoomWP = new System.Windows.Forms.TextBox();
            this.txt_RoomSurfArea = new System.Windows.Forms.TextBox();
            this.label_RoomArea = new System.Windows.Forms.Label();
            this.txt_RoomCH = new System.Windows.Forms.TextBox();
            this.label19 = new System.Windows.Forms.Label();
            this.txt_RoomArea = new System.Windows.Forms.TextBox();
            this.checkBox_UseSplitCalc = new System.Windows.Forms.CheckBox();
            this.groupBox_RoomWindows = new System.Windows.Forms.GroupBox();
            this.checkBox_OverrideRWLink = new System.Windows.Forms.CheckBox();
            this.listBox_Windows = new System.Windows.Forms.ListBox();
            this.groupBox_UpdWinOptions = new System.Windows.Forms.GroupBox();
            this.lbl_RoomWinsCount = new System.Windows.Forms.Label();
            this.label_roomWindowsCount = new System.Windows.Forms.Label();
            this.checkBox_Unregister_With_Room = new System.Windows.Forms.CheckBox();
            this.button_AttachWin = new System.Windows.Forms.Button();
            this.button_DetachWin = new System.Windows.Forms.Button();
            this.groupBox_RegWinOptions = new System.Windows.Forms.GroupBox();
            this.checkBox_AutoFindWin = new System.Windows.Forms.CheckBox();
            this.label_SearchTol = new System.Windows.Forms.Label();
            this.txt_WinDetectTolerance = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel_Room.SuspendLayout();
            this.tableLayoutPanel_RoomProperties.SuspendLayout();
            this.tabControl_ADF.SuspendLayout();
            this.tab_ADF.SuspendLayout();
            this.tableLayoutPanel_RoomAdf.SuspendLayout();
            this.groupBox_RoomWindows.SuspendLayout();
            this.groupBox_UpdWinOptions.SuspendLayout();
            this.groupBox_RegWinOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel_Room
            // 
            this.tableLayoutPanel_Room.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel_Room.ColumnCount = 1;
            this.tableLayoutPanel_Room.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel_Room.Controls.Add(this.tableLayoutPanel_RoomProperties, 0, 0);
            this.tableLayoutPanel_Room.Controls.Add(this.tabControl_ADF, 0, 2);
            this.tableLayoutPanel_Room.Controls.Add(this.groupBox_RoomWindows, 0, 1);
            this.tableLayoutPanel_Room.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel_Room.Name = "tableLayoutPanel_Room";
            this.tableLayoutPanel_Room.RowCount = 5;
            this.tableLayoutPanel_Room.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Room.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Room.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Room.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Room.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Room.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Room.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel_Room.Size = new System.Drawing.Size(524, 639);
            this.tableLayoutPanel_Room.TabIndex = 1;
            // 
            // tableLayoutPanel_RoomProperties
            // 
            this.tableLayoutPanel_RoomProperties.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel_RoomProperties.ColumnCount = 5;
            this.tableLayoutPanel_RoomProperties.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel_RoomProperties.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel_RoomProperties.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel_RoomProperties.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel_RoomProperties.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel_RoomProperties.Controls.Add(this.checkBox_RoomAttr, 4, 0);
            this.tableLayoutPanel_RoomProperties.Controls.Add(this.label_PropertyType, 0, 0);
            this.tableLayoutPanel_RoomProperties.Controls.Add(this.comboBox_RoomAttr, 3, 0);
            this.tableLayoutPanel_RoomProperties.Controls.Add(this.txt_GrdSpace, 3, 2);
            this.tableLayoutPanel_RoomProperties.Controls.Add(this.txt_ViewWrkPH, 1, 4);
            this.tableLayoutPanel_RoomProperties.Controls.Add(this.txt_ReqADF, 3, 1);
            this.tableLayoutPanel_RoomProperties.Controls.Add(this.label_roomType, 0, 1);
            this.tableLayoutPanel_RoomProperties.Controls.Add(this.label_VUWP, 0, 4);
            this.tableLayoutPanel_RoomProperties.Controls.Add(this.label_ROLWP, 0, 2);
            this.tableLayoutPanel_RoomProperties.Controls.Add(this.label_DDWP, 0, 3);
            this.tableLayoutPanel_RoomProperties.Controls.Add(this.comboBox_PropertyType, 1, 0);
            this.tableLayoutPanel_RoomProperties.Controls.Add(this.label_spacing, 2, 2);
            this.tableLayoutPanel_RoomProperties.Controls.Add(this.comboBox_RoomType, 1, 1);
            this.tableLayoutPanel_RoomProperties.Controls.Add(this.label_Attr, 2, 0);
            this.tableLayoutPanel_RoomProperties.Controls.Add(this.label_adfReq, 2, 1);
            this.tableLayoutPanel_RoomProperties.Controls.Add(this.txt_ROLWrkPH, 1, 2);
            this.tableLayoutPanel_RoomProperties.Controls.Add(this.txt_DDWrkPH, 1, 3);
            this.tableLayoutPanel_RoomProperties.Controls.Add(this.checkBox_RetainCntr, 3, 3);
            this.tableLayoutPanel_RoomProperties.Controls.Add(this.lbl_Fileversion, 3, 4);
            this.tableLayoutPanel_RoomProperties.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel_RoomProperties.Name = "tableLayoutPanel_RoomProperties";
            this.tableLayoutPanel_RoomProperties.RowCount = 5;
            this.tableLayoutPanel_RoomProperties.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_RoomProperties.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_RoomProperties.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_RoomProperties.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_RoomProperties.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_RoomProperties.Size = new System.Drawing.Size(518, 132);
            this.tableLayoutPanel_RoomProperties.TabIndex = 29;
            // 
            // checkBox_RoomAttr
            // 
            this.checkBox_RoomAttr.AutoSize = true;
            this.checkBox_RoomAttr.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkBox_RoomAttr.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBox_RoomAttr.Location = new System.Drawing.Point(464, 3);
            this.checkBox_RoomAttr.Name = "checkBox_RoomAttr";
            this.checkBox_RoomAttr.Size = new System.Drawing.Size(51, 21);
            this.checkBox_RoomAttr.TabIndex = 13;
            this.checkBox_RoomAttr.UseVisualStyleBackColor = true;
            this.checkBox_RoomAttr.CheckedChanged += new System.EventHandler(this.checkBox_Desc_CheckedChanged);
            // 
            // label_PropertyType
            // 
            this.label_PropertyType.AutoSize = true;
            this.label_PropertyType.Dock = System.Windows.Forms.DockStyle.Right;
            this.label_PropertyType.Location = new System.Drawing.Point(47, 0);
            this.label_PropertyType.Name = "label_PropertyType";
            this.label_PropertyType.Size = new System.Drawing.Size(72, 27);
            this.label_PropertyType.TabIndex = 0;
            this.label_PropertyType.Text = "Property type:";
            this.label_PropertyType.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // comboBox_RoomAttr
            // 
            this.comboBox_RoomAttr.Dock = System.Windows.Forms.DockStyle.Fill;
            this.comboBox_RoomAttr.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.comboBox_RoomAttr.FormattingEnabled = true;
            this.comboBox_RoomAttr.Location = new System.Drawing.Point(332, 3);
            this.comboBox_RoomAttr.Name = "comboBox_RoomAttr";
            this.comboBox_RoomAttr.Size = new System.Drawing.Size(126, 21);
            this.comboBox_RoomAttr.TabIndex = 12;
            // 
            // txt_GrdSpace
            // 
            this.txt_GrdSpace.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txt_GrdSpace.Location = new System.Drawing.Point(332, 57);
            this.txt_GrdSpace.Name = "txt_GrdSpace";
            this.txt_GrdSpace.Size = new System.Drawing.Size(126, 20);
            this.txt_GrdSpace.TabIndex = 3;
            this.txt_GrdSpace.Text = "0.3";
            // 
            // txt_ViewWrkPH
            // 
            this.txt_ViewWrkPH.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txt_ViewWrkPH.Location = new System.Drawing.Point(125, 109);
            this.txt_ViewWrkPH.Name = "txt_ViewWrkPH";
            this.txt_ViewWrkPH.Size = new System.Drawing.Size(123, 20);
            this.txt_ViewWrkPH.TabIndex = 15;
            this.txt_ViewWrkPH.Text = "1.2";
            // 
            // txt_ReqADF
            // 
            this.txt_ReqADF.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txt_ReqADF.Location = new System.Drawing.Point(332, 30);
            this.txt_ReqADF.Name = "txt_ReqADF";
            this.txt_ReqADF.Size = new System.Drawing.Size(126, 20);
            this.txt_ReqADF.TabIndex = 1;
            this.txt_ReqADF.Text = "1";
            // 
            // label_roomType
            // 
            this.label_roomType.AutoSize = true;
            this.label_roomType.Dock = System.Windows.Forms.DockStyle.Right;
            this.label_roomType.Location = new System.Drawing.Point(58, 27);
            this.label_roomType.Name = "label_roomType";
            this.label_roomType.Size = new System.Drawing.Size(61, 27);
            this.label_roomType.TabIndex = 6;
            this.label_roomType.Text = "Room type:";
            this.label_roomType.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label_VUWP
            // 
            this.label_VUWP.AutoSize = true;
            this.label_VUWP.Dock = System.Windows.Forms.DockStyle.Right;
            this.label_VUWP.Location = new System.Drawing.Point(3, 106);
            this.label_VUWP.Name = "label_VUWP";
            this.label_VUWP.Size = new System.Drawing.Size(116, 26);
            this.label_VUWP.TabIndex = 16;
            this.label_VUWP.Text = "View working plane Ht:";
            this.label_VUWP.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label_ROLWP
            // 
            this.label_ROLWP.AutoSize = true;
            this.label_ROLWP.Dock = System.Windows.Forms.DockStyle.Right;
            this.label_ROLWP.Location = new System.Drawing.Point(4, 54);
            this.label_ROLWP.Name = "label_ROLWP";
            this.label_ROLWP.Size = new System.Drawing.Size(115, 26);
            this.label_ROLWP.TabIndex = 2;
            this.label_ROLWP.Text = "ROL working plane Ht:";
            this.label_ROLWP.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label_DDWP
            // 
            this.label_DDWP.AutoSize = true;
            this.label_DDWP.Dock = System.Windows.Forms.DockStyle.Right;
            this.label_DDWP.Location = new System.Drawing.Point(10, 80);
            this.label_DDWP.Name = "label_DDWP";
            this.label_DDWP.Size = new System.Drawing.Size(109, 26);
            this.label_DDWP.TabIndex = 9;
            this.label_DDWP.Text = "DD working plane Ht:";
            this.label_DDWP.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // comboBox_PropertyType
            // 
            this.comboBox_PropertyType.Dock = System.Windows.Forms.DockStyle.Fill;
            this.comboBox_PropertyType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_PropertyType.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.comboBox_PropertyType.FormattingEnabled = true;
            this.comboBox_PropertyType.Location = new System.Drawing.Point(125, 3);
            this.comboBox_PropertyType.Name = "comboBox_PropertyType";
            this.comboBox_PropertyType.Size = new System.Drawing.Size(123, 21);
            this.comboBox_PropertyType.TabIndex = 7;
            this.comboBox_PropertyType.SelectedIndexChanged += new System.EventHandler(this.comboBox_PropertyType_SelectedIndexChanged);
            // 
            // label_spacing
            // 
            this.label_spacing.AutoSize = true;
            this.label_spacing.Dock = System.Windows.Forms.DockStyle.Right;
            this.label_spacing.Location = new System.Drawing.Point(257, 54);
            this.label_spacing.Name = "label_spacing";
            this.label_spacing.Size = new System.Drawing.Size(69, 26);
            this.label_spacing.TabIndex = 3;
            this.label_spacing.Text = "Grid spacing:";
            this.label_spacing.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // comboBox_RoomType
            // 
            this.comboBox_RoomType.Dock = System.Windows.Forms.DockStyle.Fill;
            this.comboBox_RoomType.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.comboBox_RoomType.FormattingEnabled = true;
            this.comboBox_RoomType.Location = new System.Drawing.Point(125, 30);
            this.comboBox_RoomType.Name = "comboBox_RoomType";
            this.comboBox_RoomType.Size = new System.Drawing.Size(123, 21);
            this.comboBox_RoomType.TabIndex = 0;
            this.comboBox_RoomType.SelectedIndexChanged += new System.EventHandler(this.comboBox_RoomType_SelectedIndexChanged);
            // 
            // label_Attr
            // 
            this.label_Attr.AutoSize = true;
            this.label_Attr.Dock = System.Windows.Forms.DockStyle.Right;
            this.label_Attr.Location = new System.Drawing.Point(277, 0);
            this.label_Attr.Name = "label_Attr";
            this.label_Attr.Size = new System.Drawing.Size(49, 27);
            this.label_Attr.TabIndex = 11;
            this.label_Attr.Text = "Attribute:";
            this.label_Attr.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label_adfReq
            // 
            this.label_adfReq.AutoSize = true;
            this.label_adfReq.Dock = System.Windows.Forms.DockStyle.Right;
            this.label_adfReq.Location = new System.Drawing.Point(254, 27);
            this.label_adfReq.Name = "label_adfReq";
            this.label_adfReq.Size = new System.Drawing.Size(72, 27);
            this.label_adfReq.TabIndex = 1;
            this.label_adfReq.Text = "ADF required:";
            this.label_adfReq.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txt_ROLWrkPH
            // 
            this.txt_ROLWrkPH.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txt_ROLWrkPH.Location = new System.Drawing.Point(125, 57);
            this.txt_ROLWrkPH.Name = "txt_ROLWrkPH";
            this.txt_ROLWrkPH.Size = new System.Drawing.Size(123, 20);
            this.txt_ROLWrkPH.TabIndex = 2;
            this.txt_ROLWrkPH.Text = "0.8382";
            // 
            // txt_DDWrkPH
            // 
            this.txt_DDWrkPH.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txt_DDWrkPH.Location = new System.Drawing.Point(125, 83);
            this.txt_DDWrkPH.Name = "txt_DDWrkPH";
            this.txt_DDWrkPH.Size = new System.Drawing.Size(123, 20);
            this.txt_DDWrkPH.TabIndex = 8;
            this.txt_DDWrkPH.Text = "0.85";
            // 
            // checkBox_RetainCntr
            // 
            this.checkBox_RetainCntr.AutoSize = true;
            this.checkBox_RetainCntr.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkBox_RetainCntr.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBox_RetainCntr.Location = new System.Drawing.Point(332, 83);
            this.checkBox_RetainCntr.Name = "checkBox_RetainCntr";
            this.checkBox_RetainCntr.Size = new System.Drawing.Size(126, 20);
            this.checkBox_RetainCntr.TabIndex = 9;
            this.checkBox_RetainCntr.Text = "Retain contours";
            this.checkBox_RetainCntr.UseVisualStyleBackColor = true;
            // 
            // lbl_Fileversion
            // 
            this.lbl_Fileversion.AutoSize = true;
            this.lbl_Fileversion.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbl_Fileversion.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lbl_Fileversion.Location = new System.Drawing.Point(332, 106);
            this.lbl_Fileversion.Name = "lbl_Fileversion";
            this.lbl_Fileversion.Size = new System.Drawing.Size(126, 26);
            this.lbl_Fileversion.TabIndex = 82;
            this.lbl_Fileversion.Text = "File Version:";
            this.lbl_Fileversion.Visible = false;
            // 
            // tabControl_ADF
            // 
            this.tabControl_ADF.Controls.Add(this.tab_ADF);
            this.tabControl_ADF.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl_ADF.Location = new System.Drawing.Point(3, 284);
            this.tabControl_ADF.Name = "tabControl_ADF";
            this.tabControl_ADF.SelectedIndex = 0;
            this.tabControl_ADF.Size = new System.Drawing.Size(518, 214);
            this.tabControl_ADF.TabIndex = 14;
            // 
            // tab_ADF
            // 
            this.tab_ADF.Controls.Add(this.tableLayoutPanel_RoomAdf);
            this.tab_ADF.Location = new System.Drawing.Point(4, 22);
            this.tab_ADF.Name = "tab_ADF";
            this.tab_ADF.Padding = new System.Windows.Forms.Padding(3);
            this.tab_ADF.Size = new System.Drawing.Size(510, 188);
            this.tab_ADF.TabIndex = 0;
            this.tab_ADF.Text = "ADF";
            this.tab_ADF.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel_RoomAdf
            // 
            this.tableLayoutPanel_RoomAdf.ColumnCount = 4;
            this.tableLayoutPanel_RoomAdf.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel_RoomAdf.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel_RoomAdf.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel_RoomAdf.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel_RoomAdf.Controls.Add(this.checkBox_DualAspect, 2, 0);
            this.tableLayoutPanel_RoomAdf.Controls.Add(this.txt_FloorReflectance, 1, 0);
            this.tableLayoutPanel_RoomAdf.Controls.Add(this.txt_WallReflectance, 1, 1);
            this.tableLayoutPanel_RoomAdf.Controls.Add(this.txt_CeilingReflectance, 1, 2);
            this.tableLayoutPanel_RoomAdf.Controls.Add(this.checkBox_CalculateUsingArea, 2, 3);
            this.tableLayoutPanel_RoomAdf.Controls.Add(this.label30, 0, 0);
            this.tableLayoutPanel_RoomAdf.Controls.Add(this.checkBox_UseFloorReflectance, 2, 4);
            this.tableLayoutPanel_RoomAdf.Controls.Add(this.label31, 0, 1);
            this.tableLayoutPanel_RoomAdf.Controls.Add(this.label32, 0, 2);
            this.tableLayoutPanel_RoomAdf.Controls.Add(this.label17, 0, 3);
            this.tableLayoutPanel_RoomAdf.Controls.Add(this.txt_AvgSurfR, 1, 3);
            this.tableLayoutPanel_RoomAdf.Controls.Add(this.label18, 0, 4);
            this.tableLayoutPanel_RoomAdf.Controls.Add(this.label_SurfaceArea, 0, 5);
            this.tableLayoutPanel_RoomAdf.Controls.Add(this.checkBox_CHOverride, 3, 6);
            this.tableLayoutPanel_RoomAdf.Controls.Add(this.txt_RoomWP, 1, 4);
            this.tableLayoutPanel_RoomAdf.Controls.Add(this.txt_RoomSurfArea, 0, 6);
            this.tableLayoutPanel_RoomAdf.Controls.Add(this.label_RoomArea, 2, 5);
            this.tableLayoutPanel_RoomAdf.Controls.Add(this.txt_RoomCH, 1, 6);
            this.tableLayoutPanel_RoomAdf.Controls.Add(this.label19, 1, 5);
            this.tableLayoutPanel_RoomAdf.Controls.Add(this.txt_RoomArea, 2, 6);
            this.tableLayoutPanel_RoomAdf.Controls.Add(this.checkBox_UseSplitCalc, 2, 2);
            this.tableLayoutPanel_RoomAdf.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel_RoomAdf.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel_RoomAdf.Name = "tableLayoutPanel_RoomAdf";
            this.tableLayoutPanel_RoomAdf.RowCount = 7;
            this.tableLayoutPanel_RoomAdf.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_RoomAdf.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_RoomAdf.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_RoomAdf.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_RoomAdf.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_RoomAdf.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_RoomAdf.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_RoomAdf.Size = new System.Drawing.Size(504, 182);
            this.tableLayoutPanel_RoomAdf.TabIndex = 29;
            // 
            // checkBox_DualAspect
            // 
            this.checkBox_DualAspect.AutoSize = true;
            this.checkBox_DualAspect.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkBox_DualAspect.Enabled = false;
            this.checkBox_DualAspect.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBox_DualAspect.Location = new System.Drawing.Point(263, 3);
            this.checkBox_DualAspect.Name = "checkBox_DualAspect";
            this.checkBox_DualAspect.Size = new System.Drawing.Size(162, 20);
            this.checkBox_DualAspect.TabIndex = 29;
            this.checkBox_DualAspect.Text = "Dual aspect";
            this.checkBox_DualAspect.UseVisualStyleBackColor = true;
            // 
            // txt_FloorReflectance
            // 
            this.txt_FloorReflectance.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txt_FloorReflectance.Location = new System.Drawing.Point(162, 3);
            this.txt_FloorReflectance.Name = "txt_FloorReflectance";
            this.txt_FloorReflectance.Size = new System.Drawing.Size(95, 20);
            this.txt_FloorReflectance.TabIndex = 30;
            this.txt_FloorReflectance.Text = "0.3";
            this.txt_FloorReflectance.TextChanged += new System.EventHandler(this.txt_FloorReflectance_TextChanged);
            // 
            // txt_WallReflectance
            // 
            this.txt_WallReflectance.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txt_WallReflectance.Location = new System.Drawing.Point(162, 29);
            this.txt_WallReflectance.Name = "txt_WallReflectance";
            this.txt_WallReflectance.Size = new System.Drawing.Size(95, 20);
            this.txt_WallReflectance.TabIndex = 32;
            this.txt_WallReflectance.Text = "0.5";
            this.txt_WallReflectance.TextChanged += new System.EventHandler(this.checkBox_CalculateUsingArea_CheckedChanged);
            // 
            // txt_CeilingReflectance
            // 
            this.txt_CeilingReflectance.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txt_CeilingReflectance.Location = new System.Drawing.Point(162, 55);
            this.txt_CeilingReflectance.Name = "txt_CeilingReflectance";
            this.txt_CeilingReflectance.Size = new System.Drawing.Size(95, 20);
            this.txt_CeilingReflectance.TabIndex = 33;
            this.txt_CeilingReflectance.Text = "0.7";
            this.txt_CeilingReflectance.TextChanged += new System.EventHandler(this.checkBox_CalculateUsingArea_CheckedChanged);
            // 
            // checkBox_CalculateUsingArea
            // 
            this.checkBox_CalculateUsingArea.AutoSize = true;
            this.checkBox_CalculateUsingArea.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkBox_CalculateUsingArea.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBox_CalculateUsingArea.Location = new System.Drawing.Point(263, 81);
            this.checkBox_CalculateUsingArea.Name = "checkBox_CalculateUsingArea";
            this.checkBox_CalculateUsingArea.Size = new System.Drawing.Size(162, 20);
            this.checkBox_CalculateUsingArea.TabIndex = 37;
            this.checkBox_CalculateUsingArea.Text = "Calculate using area";
            this.checkBox_CalculateUsingArea.UseVisualStyleBackColor = true;
            this.checkBox_CalculateUsingArea.CheckedChanged += new System.EventHandler(this.checkBox_CalculateUsingArea_CheckedChanged);
            // 
            // label30
            // 
            this.label30.AutoSize = true;
            this.label30.Dock = System.Windows.Forms.DockStyle.Right;
            this.label30.Location = new System.Drawing.Point(62, 0);
            this.label30.Name = "label30";
            this.label30.Size = new System.Drawing.Size(94, 26);
            this.label30.TabIndex = 31;
            this.label30.Text = "Floor Reflectance:";
            this.label30.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // checkBox_UseFloorReflectance
            // 
            this.checkBox_UseFloorReflectance.AutoSize = true;
            this.checkBox_UseFloorReflectance.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkBox_UseFloorReflectance.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBox_UseFloorReflectance.Location = new System.Drawing.Point(263, 107);
            this.checkBox_UseFloorReflectance.Name = "checkBox_UseFloorReflectance";
            this.checkBox_UseFloorReflectance.Size = new System.Drawing.Size(162, 20);
            this.checkBox_UseFloorReflectance.TabIndex = 36;
            this.checkBox_UseFloorReflectance.Text = "Use floor reflectance";
            this.checkBox_UseFloorReflectance.UseVisualStyleBackColor = true;
            this.checkBox_UseFloorReflectance.CheckedChanged += new System.EventHandler(this.checkBox_UseFloorReflectance_CheckedChanged);
            // 
            // label31
            // 
            this.label31.AutoSize = true;
            this.label31.Dock = System.Windows.Forms.DockStyle.Right;
            this.label31.Location = new System.Drawing.Point(64, 26);
            this.label31.Name = "label31";
            this.label31.Size = new System.Drawing.Size(92, 26);
            this.label31.TabIndex = 34;
            this.label31.Text = "Wall Reflectance:";
            this.label31.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label32
            // 
            this.label32.AutoSize = true;
            this.label32.Dock = System.Windows.Forms.DockStyle.Right;
            this.label32.Location = new System.Drawing.Point(54, 52);
            this.label32.Name = "label32";
            this.label32.Size = new System.Drawing.Size(102, 26);
            this.label32.TabIndex = 35;
            this.label32.Text = "Ceiling Reflectance:";
            this.label32.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Dock = System.Windows.Forms.DockStyle.Right;
            this.label17.Location = new System.Drawing.Point(38, 78);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(118, 26);
            this.label17.TabIndex = 17;
            this.label17.Text = "Avg. Surf. Reflectance:";
            this.label17.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txt_AvgSurfR
            // 
            this.txt_AvgSurfR.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txt_AvgSurfR.Enabled = false;
            this.txt_AvgSurfR.Location = new System.Drawing.Point(162, 81);
            this.txt_AvgSurfR.Name = "txt_AvgSurfR";
            this.txt_AvgSurfR.Size = new System.Drawing.Size(95, 20);
            this.txt_AvgSurfR.TabIndex = 18;
            this.txt_AvgSurfR.Text = "0.5";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Dock = System.Windows.Forms.DockStyle.Right;
            this.label18.Location = new System.Drawing.Point(63, 104);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(93, 26);
            this.label18.TabIndex = 20;
            this.label18.Text = "Below WP Factor:";
            this.label18.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label_SurfaceArea
            // 
            this.label_SurfaceArea.AutoSize = true;
            this.label_SurfaceArea.Dock = System.Windows.Forms.DockStyle.Right;
            this.label_SurfaceArea.Location = new System.Drawing.Point(60, 130);
            this.label_SurfaceArea.Name = "label_SurfaceArea";
            this.label_SurfaceArea.Size = new System.Drawing.Size(96, 13);
            this.label_SurfaceArea.TabIndex = 22;
            this.label_SurfaceArea.Text = "Total Surface Area";
            this.label_SurfaceArea.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // checkBox_CHOverride
            // 
            this.checkBox_CHOverride.AutoSize = true;
            this.checkBox_CHOverride.Dock = System.Windows.Forms.DockStyle.Top;
            this.checkBox_CHOverride.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBox_CHOverride.Location = new System.Drawing.Point(431, 146);
            this.checkBox_CHOverride.Name = "checkBox_CHOverride";
            this.checkBox_CHOverride.Size = new System.Drawing.Size(70, 17);
            this.checkBox_CHOverride.TabIndex = 28;
            this.checkBox_CHOverride.Text = "Override";
            this.checkBox_CHOverride.UseVisualStyleBackColor = true;
            this.checkBox_CHOverride.CheckedChanged += new System.EventHandler(this.checkBox_CHOverride_CheckedChanged);
            // 
            // txt_RoomWP
            // 
            this.txt_RoomWP.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txt_RoomWP.Location = new System.Drawing.Point(162, 107);
            this.txt_RoomWP.Name = "txt_RoomWP";
            this.txt_RoomWP.Size = new System.Drawing.Size(95, 20);
            this.txt_RoomWP.TabIndex = 19;
            this.txt_RoomWP.Text = "0.15";
            // 
            // txt_RoomSurfArea
            // 
            this.txt_RoomSurfArea.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txt_RoomSurfArea.Enabled = false;
            this.txt_RoomSurfArea.Location = new System.Drawing.Point(3, 146);
            this.txt_RoomSurfArea.Name = "txt_RoomSurfArea";
            this.txt_RoomSurfArea.Size = new System.Drawing.Size(153, 20);
            this.txt_RoomSurfArea.TabIndex = 23;
            this.txt_RoomSurfArea.Text = "4";
            // 
            // label_RoomArea
            // 
            this.label_RoomArea.AutoSize = true;
            this.label_RoomArea.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label_RoomArea.Location = new System.Drawing.Point(263, 130);
            this.label_RoomArea.Name = "label_RoomArea";
            this.label_RoomArea.Size = new System.Drawing.Size(162, 13);
            this.label_RoomArea.TabIndex = 26;
            this.label_RoomArea.Text = "Area";
            this.label_RoomArea.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txt_RoomCH
            // 
            this.txt_RoomCH.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txt_RoomCH.Location = new System.Drawing.Point(162, 146);
            this.txt_RoomCH.Name = "txt_RoomCH";
            this.txt_RoomCH.Size = new System.Drawing.Size(95, 20);
            this.txt_RoomCH.TabIndex = 24;
            this.txt_RoomCH.Text = "4";
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label19.Location = new System.Drawing.Point(162, 130);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(95, 13);
            this.label19.TabIndex = 25;
            this.label19.Text = "Ceiling Height";
            this.label19.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txt_RoomArea
            // 
            this.txt_RoomArea.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txt_RoomArea.Location = new System.Drawing.Point(263, 146);
            this.txt_RoomArea.Name = "txt_RoomArea";
            this.txt_RoomArea.Size = new System.Drawing.Size(162, 20);
            this.txt_RoomArea.TabIndex = 27;
            this.txt_RoomArea.Text = "4";
            // 
            // checkBox_UseSplitCalc
            // 
            this.checkBox_UseSplitCalc.AutoSize = true;
            this.checkBox_UseSplitCalc.Checked = true;
            this.checkBox_UseSplitCalc.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_UseSplitCalc.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBox_UseSplitCalc.Location = new System.Drawing.Point(263, 55);
            this.checkBox_UseSplitCalc.Name = "checkBox_UseSplitCalc";
            this.checkBox_UseSplitCalc.Size = new System.Drawing.Size(128, 17);
            this.checkBox_UseSplitCalc.TabIndex = 21;
            this.checkBox_UseSplitCalc.Text = "Use split window calc.";
            this.checkBox_UseSplitCalc.UseVisualStyleBackColor = true;
            // 
            // groupBox_RoomWindows
            // 
            this.groupBox_RoomWindows.Controls.Add(this.checkBox_OverrideRWLink);
            this.groupBox_RoomWindows.Controls.Add(this.listBox_Windows);
            this.groupBox_RoomWindows.Controls.Add(this.groupBox_UpdWinOptions);
            this.groupBox_RoomWindows.Controls.Add(this.groupBox_RegWinOptions);
            this.groupBox_RoomWindows.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox_RoomWindows.Location = new System.Drawing.Point(3, 141);
            this.groupBox_RoomWindows.Name = "groupBox_RoomWindows";
            this.groupBox_RoomWindows.Size = new System.Drawing.Size(518, 137);
            this.groupBox_RoomWindows.TabIndex = 4;
            this.groupBox_RoomWindows.TabStop = false;
            this.groupBox_RoomWindows.Text = "Windows";
            // 
            // checkBox_OverrideRWLink
            // 
            this.checkBox_OverrideRWLink.AutoSize = true;
            this.checkBox_OverrideRWLink.Location = new System.Drawing.Point(4, 118);
            this.checkBox_OverrideRWLink.Name = "checkBox_OverrideRWLink";
            this.checkBox_OverrideRWLink.Size = new System.Drawing.Size(162, 17);
            this.checkBox_OverrideRWLink.TabIndex = 90;
            this.checkBox_OverrideRWLink.Text = "Override Room-Window Link";
            this.checkBox_OverrideRWLink.UseVisualStyleBackColor = true;
            this.checkBox_OverrideRWLink.CheckedChanged += new System.EventHandler(this.checkBox_OverrideRWLink_CheckedChanged);
            // 
            // listBox_Windows
            // 
            this.listBox_Windows.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listBox_Windows.FormattingEnabled = true;
            this.listBox_Windows.HorizontalScrollbar = true;
            this.listBox_Windows.IntegralHeight = false;
            this.listBox_Windows.Location = new System.Drawing.Point(3, 16);
            this.listBox_Windows.Name = "listBox_Windows";
            this.listBox_Windows.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listBox_Windows.Size = new System.Drawing.Size(349, 98);
            this.listBox_Windows.TabIndex = 81;
            this.listBox_Windows.SelectedIndexChanged += new System.EventHandler(this.listBox_Windows_SelectedIndexChanged);
            // 
            // groupBox_UpdWinOptions
            // 
            this.groupBox_UpdWinOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_UpdWinOptions.Controls.Add(this.lbl_RoomWinsCount);
            this.groupBox_UpdWinOptions.Controls.Add(this.label_roomWindowsCount);
            this.groupBox_UpdWinOptions.Controls.Add(this.checkBox_Unregister_With_Room);
            this.groupBox_UpdWinOptions.Controls.Add(this.button_AttachWin);
            this.groupBox_UpdWinOptions.Controls.Add(this.button_DetachWin);
            this.groupBox_UpdWinOptions.Location = new System.Drawing.Point(359, 8);
            this.groupBox_UpdWinOptions.Name = "groupBox_UpdWinOptions";
            this.groupBox_UpdWinOptions.Size = new System.Drawing.Size(154, 121);
            this.groupBox_UpdWinOptions.TabIndex = 87;
            this.groupBox_UpdWinOptions.TabStop = false;
            // 
            // lbl_RoomWinsCount
            // 
            this.lbl_RoomWinsCount.AutoSize = true;
            this.lbl_RoomWinsCount.Location = new System.Drawing.Point(56, 8);
            this.lbl_RoomWinsCount.Name = "lbl_RoomWinsCount";
            this.lbl_RoomWinsCount.Size = new System.Drawing.Size(13, 13);
            this.lbl_RoomWinsCount.TabIndex = 82;
            this.lbl_RoomWinsCount.Text = "0";
            // 
            // label_roomWindowsCount
            // 
            this.label_roomWindowsCount.AutoSize = true;
            this.label_roomWindowsCount.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.label_roomWindowsCount.Location = new System.Drawing.Point(11, 8);
            this.label_roomWindowsCount.Name = "label_roomWindowsCount";
            this.label_roomWindowsCount.Size = new System.Drawing.Size(38, 13);
            this.label_roomWindowsCount.TabIndex = 81;
            this.label_roomWindowsCount.Text = "Count:";
            this.label_roomWindowsCount.Visible = false;
            // 
            // checkBox_Unregister_With_Room
            // 
            this.checkBox_Unregister_With_Room.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBox_Unregister_With_Room.Location = new System.Drawing.Point(11, 23);
            this.checkBox_Unregister_With_Room.Name = "checkBox_Unregister_With_Room";
            this.checkBox_Unregister_With_Room.Size = new System.Drawing.Size(84, 30);
            this.checkBox_Unregister_With_Room.TabIndex = 37;
            this.checkBox_Unregister_With_Room.Text = "UnRegister With Room";
            this.checkBox_Unregister_With_Room.UseVisualStyleBackColor = true;
            // 
            // button_AttachWin
            // 
            this.button_AttachWin.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_AttachWin.Location = new System.Drawing.Point(11, 56);
            this.button_AttachWin.Name = "button_AttachWin";
            this.button_AttachWin.Size = new System.Drawing.Size(81, 23);
            this.button_AttachWin.TabIndex = 2;
            this.button_AttachWin.Text = "Attach";
            this.button_AttachWin.UseVisualStyleBackColor = true;
            this.button_AttachWin.Click += new System.EventHandler(this.button_AttachWin_Click);
            // 
            // button_DetachWin
            // 
            this.button_DetachWin.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_DetachWin.Location = new System.Drawing.Point(11, 82);
            this.button_DetachWin.Name = "button_DetachWin";
            this.button_DetachWin.Size = new System.Drawing.Size(81, 23);
            this.button_DetachWin.TabIndex = 3;
            this.button_DetachWin.Text = "Detach";
            this.button_DetachWin.UseVisualStyleBackColor = true;
            this.button_DetachWin.Click += new System.EventHandler(this.button_DetachWin_Click);
            // 
            // groupBox_RegWinOptions
            // 
            this.groupBox_RegWinOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_RegWinOptions.Controls.Add(this.checkBox_AutoFindWin);
            this.groupBox_RegWinOptions.Controls.Add(this.label_SearchTol);
            this.groupBox_RegWinOptions.Controls.Add(this.txt_WinDetectTolerance);
            this.groupBox_RegWinOptions.Location = new System.Drawing.Point(361, 16);
            this.groupBox_RegWinOptions.Name = "groupBox_RegWinOptions";
            this.groupBox_RegWinOptions.Size = new System.Drawing.Size(151, 118);
            this.groupBox_RegWinOptions.TabIndex = 89;
            this.groupBox_RegWinOptions.TabStop = false;
            // 
            // checkBox_AutoFindWin
            // 
            this.checkBox_AutoFindWin.AutoSize = true;
            this.checkBox_AutoFindWin.Checked = true;
            this.checkBox_AutoFindWin.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_AutoFindWin.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBox_AutoFindWin.Location = new System.Drawing.Point(3, 19);
            this.checkBox_AutoFindWin.Name = "checkBox_AutoFindWin";
            this.checkBox_AutoFindWin.Size = new System.Drawing.Size(65, 17);
            this.checkBox_AutoFindWin.TabIndex = 0;
            this.checkBox_AutoFindWin.Text = "Auto find";
            this.checkBox_AutoFindWin.UseVisualStyleBackColor = true;
            // 
            // label_SearchTol
            // 
            this.label_SearchTol.AutoSize = true;
            this.label_SearchTol.Location = new System.Drawing.Point(4, 64);
            this.label_SearchTol.Name = "label_SearchTol";
            this.label_SearchTol.Size = new System.Drawing.Size(91, 13);
            this.label_SearchTol.TabIndex = 86;
            this.label_SearchTol.Text = "Search tolerance:";
            // 
            // txt_WinDetectTolerance
            // 
            this.txt_WinDetectTolerance.Location = new System.Drawing.Point(7, 84);
            this.txt_WinDetectTolerance.Name = "txt_WinDetectTolerance";
            this.txt_WinDetectTolerance.Size = new System.Drawing.Size(35, 20);
            this.txt_WinDetectTolerance.TabIndex = 4;
            this.txt_WinDetectTolerance.Text = "1.0";
            // 
            // RoomPropertyCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel_Room);
            this.Name = "RoomPropertyCtrl";
            this.Size = new System.Drawing.Size(527, 642);
            this.Load += new System.EventHandler(this.RoomPropertyCtrl_Load);
            this.tableLayoutPanel_Room.ResumeLayout(false);
            this.tableLayoutPanel_RoomProperties.ResumeLayout(false);
            this.tableLayoutPanel_RoomProperties.PerformLayout();
            this.tabControl_ADF.ResumeLayout(false);
            this.tab_ADF.ResumeLayout(false);
            this.tableLayoutPanel_RoomAdf.ResumeLayout(false);
            this.tableLayoutPanel_RoomAdf.PerformLayout();
            this.groupBox_RoomWindows.ResumeLayout(false);
            this.groupBox_RoomWindows.PerformLayout();
            this.groupBox_UpdWinOptions.ResumeLayout(false);
            this.groupBox_UpdWinOptions.PerformLayout();
            this.groupBox_RegWinOptions.ResumeLayout(false);
            this.groupBox_RegWinOptions.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel_Room;
        protected System.Windows.Forms.TableLayoutPanel tableLayoutPanel_RoomProperties;
        private System.Windows.Forms.CheckBox checkBox_RoomAttr;
        private System.Windows.Forms.Label label_PropertyType;
        protected System.Windows.Forms.ComboBox comboBox_RoomAttr;
        protected System.Windows.Forms.TextBox txt_GrdSpace;
        protected System.Windows.Forms.TextBox txt_ViewWrkPH;
        protected System.Windows.Forms.TextBox txt_ReqADF;
        private System.Windows.Forms.Label label_roomType;
        private System.Windows.Forms.Label label_VUWP;
        private System.Windows.Forms.Label label_ROLWP;
        protected System.Windows.Forms.Label label_DDWP;
        protected System.Windows.Forms.ComboBox comboBox_PropertyType;
        protected System.Windows.Forms.Label label_spacing;
        protected System.Windows.Forms.ComboBox comboBox_RoomType;
        private System.Windows.Forms.Label label_Attr;
        private System.Windows.Forms.Label label_adfReq;
        protected System.Windows.Forms.TextBox txt_ROLWrkPH;
        protected System.Windows.Forms.TextBox txt_DDWrkPH;
        protected System.Windows.Forms.CheckBox checkBox_RetainCntr;
        private System.Windows.Forms.Label lbl_Fileversion;
        private System.Windows.Forms.TabControl tabControl_ADF;
        private System.Windows.Forms.TabPage tab_ADF;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel_RoomAdf;
        private System.Windows.Forms.CheckBox checkBox_DualAspect;
        private System.Windows.Forms.TextBox txt_FloorReflectance;
        private System.Windows.Forms.TextBox txt_WallReflectance;
        private System.Windows.Forms.TextBox txt_CeilingReflectance;
        protected System.Windows.Forms.CheckBox checkBox_CalculateUsingArea;
        private System.Windows.Forms.Label label30;
        private System.Windows.Forms.CheckBox checkBox_UseFloorReflectance;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.TextBox txt_AvgSurfR;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label_SurfaceArea;
        protected System.Windows.Forms.CheckBox checkBox_CHOverride;
        private System.Windows.Forms.TextBox txt_RoomWP;
        protected System.Windows.Forms.TextBox txt_RoomSurfArea;
        private System.Windows.Forms.Label label_RoomArea;
        private System.Windows.Forms.TextBox txt_RoomCH;
        private System.Windows.Forms.Label label19;
        protected System.Windows.Forms.TextBox txt_RoomArea;
        private System.Windows.Forms.CheckBox checkBox_UseSplitCalc;
        protected System.Windows.Forms.GroupBox groupBox_RoomWindows;
        private System.Windows.Forms.ListBox listBox_Windows;
        private System.Windows.Forms.GroupBox groupBox_UpdWinOptions;
        private System.Windows.Forms.Label lbl_RoomWinsCount;
        private System.Windows.Forms.Label label_roomWindowsCount;
        protected System.Windows.Forms.CheckBox checkBox_Unregister_With_Room;
        protected System.Windows.Forms.Button button_AttachWin;
        protected System.Windows.Forms.Button button_DetachWin;
        protected System.Windows.Forms.GroupBox groupBox_RegWinOptions;
        private System.Windows.Forms.CheckBox checkBox_AutoFindWin;
        private System.Windows.Forms.Label label_SearchTol;
        private System.Windows.Forms.TextBox txt_WinDetectTolerance;
        protected System.Windows.Forms.CheckBox checkBox_OverrideRWLink;
    }
}
