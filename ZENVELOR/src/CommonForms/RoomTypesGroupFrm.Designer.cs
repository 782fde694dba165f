namespace ZENVELOR.CommonForms
{
    partial class RoomTypesGroupFrm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoomTypesGroupFrm));
            this.checkedListBox_AllOptions = new System.Windows.Forms.CheckedListBox();
            this.button_Create = new System.Windows.Forms.Button();
            this.txt_GroupName = new System.Windows.Forms.TextBox();
            this.button_ClearAll = new System.Windows.Forms.Button();
            this.checkBox_SouthFacingOnly = new System.Windows.Forms.CheckBox();
            this.comboBox_FieldTypes = new System.Windows.Forms.ComboBox();
            this.treeView_FilteredList = new System.Windows.Forms.TreeView();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // checkedListBox_AllOptions
            // 
            this.checkedListBox_AllOptions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.checkedListBox_AllOptions.CheckOnClick = true;
            this.checkedListBox_AllOptions.FormattingEnabled = true;
            this.checkedListBox_AllOptions.Location = new System.Drawing.Point(9, 53);
            this.checkedListBox_AllOptions.Margin = new System.Windows.Forms.Padding(2);
            this.checkedListBox_AllOptions.Name = "checkedListBox_AllOptions";
            this.checkedListBox_AllOptions.Size = new System.Drawing.Size(265, 514);
            this.checkedListBox_AllOptions.TabIndex = 0;
            this.checkedListBox_AllOptions.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedListBox_AllOptions_ItemCheck);
            // 
            // button_Create
            // 
            this.button_Create.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_Create.Location = new System.Drawing.Point(9, 660);
            this.button_Create.Margin = new System.Windows.Forms.Padding(2);
            this.button_Create.Name = "button_Create";
            this.button_Create.Size = new System.Drawing.Size(94, 25);
            this.button_Create.TabIndex = 1;
            this.button_Create.Text = "Create Group";
            this.button_Create.UseVisualStyleBackColor = true;
            this.button_Create.Click += new System.EventHandler(this.button_Create_Click);
            // 
            // txt_GroupName
            // 
            this.txt_GroupName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_GroupName.Location = new System.Drawing.Point(107, 663);
            this.txt_GroupName.Margin = new System.Windows.Forms.Padding(2);
            this.txt_GroupName.Name = "txt_GroupName";
            this.txt_GroupName.Size = new System.Drawing.Size(443, 20);
            this.txt_GroupName.TabIndex = 3;
            this.txt_GroupName.Text = "RG_";
            // 
            // button_ClearAll
            // 
            this.button_ClearAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_ClearAll.Location = new System.Drawing.Point(9, 581);
            this.button_ClearAll.Margin = new System.Windows.Forms.Padding(2);
            this.button_ClearAll.Name = "button_ClearAll";
            this.button_ClearAll.Size = new System.Drawing.Size(70, 25);
            this.button_ClearAll.TabIndex = 4;
            this.button_ClearAll.Text = "Clear All";
            this.button_ClearAll.UseVisualStyleBackColor = true;
            this.button_ClearAll.Click += new System.EventHandler(this.button_ClearAll_Click);
            // 
            // checkBox_SouthFacingOnly
            // 
            this.checkBox_SouthFacingOnly.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBox_SouthFacingOnly.AutoSize = true;
            this.checkBox_SouthFacingOnly.Location = new System.Drawing.Point(12, 632);
            this.checkBox_SouthFacingOnly.Name = "checkBox_SouthFacingOnly";
            this.checkBox_SouthFacingOnly.Size = new System.Drawing.Size(245, 17);
            this.checkBox_SouthFacingOnly.TabIndex = 5;
            this.checkBox_SouthFacingOnly.Text = "Only include Rooms with south facing Window";
            this.checkBox_SouthFacingOnly.UseVisualStyleBackColor = true;
            // 
            // comboBox_FieldTypes
            // 
            this.comboBox_FieldTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_FieldTypes.FormattingEnabled = true;
            this.comboBox_FieldTypes.Location = new System.Drawing.Point(12, 12);
            this.comboBox_FieldTypes.Name = "comboBox_FieldTypes";
            this.comboBox_FieldTypes.Size = new System.Drawing.Size(148, 21);
            this.comboBox_FieldTypes.TabIndex = 9;
            this.comboBox_FieldTypes.SelectedIndexChanged += new System.EventHandler(this.comboBox_FieldTypes_SelectedIndexChanged);
            // 
            // treeView_FilteredList
            // 
            this.treeView_FilteredList.Enabled = false;
            this.treeView_FilteredList.Location = new System.Drawing.Point(296, 53);
            this.treeView_FilteredList.Name = "treeView_FilteredList";
            this.treeView_FilteredList.Size = new System.Drawing.Size(250, 514);
            this.treeView_FilteredList.TabIndex = 10;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(302, 32);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(125, 13);
            this.label1.TabIndex = 11;
            this.label1.Text = "List of Filtered Properties ";
            // 
            // RoomTypesGroupFrm
            // 
            this.AcceptButton = this.button_Create;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(557, 696);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.treeView_FilteredList);
            this.Controls.Add(this.comboBox_FieldTypes);
            this.Controls.Add(this.checkBox_SouthFacingOnly);
            this.Controls.Add(this.button_ClearAll);
            this.Controls.Add(this.txt_GroupName);
            this.Controls.Add(this.button_Create);
            this.Controls.Add(this.checkedListBox_AllOptions);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "RoomTypesGroupFrm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Room Properties Group";
            this.Load += new System.EventHandler(this.RoomTypesGroup_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckedListBox checkedListBox_AllOptions;
        private System.Windows.Forms.Button button_Create;
        private System.Windows.Forms.TextBox txt_GroupName;
        private System.Windows.Forms.Button button_ClearAll;
        private System.Windows.Forms.CheckBox checkBox_SouthFacingOnly;
        private System.Windows.Forms.ComboBox comboBox_FieldTypes;
        private System.Windows.Forms.TreeView treeView_FilteredList;
        private System.Windows.Forms.Label label1;
    }
}
