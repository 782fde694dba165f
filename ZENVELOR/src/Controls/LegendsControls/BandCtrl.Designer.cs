namespace ZENVELOR.Controls.LegendsControls
{
    partial class BandCtrl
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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.comboBox_NGCalcTypes = new System.Windows.Forms.ComboBox();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.panel_NG_NonTALDETEC = new System.Windows.Forms.Panel();
            this.grp_calcOpt = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label29 = new System.Windows.Forms.Label();
            this.dgv_nonGradient = new System.Windows.Forms.DataGridView();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.button_Import_NG = new System.Windows.Forms.Button();
            this.button_Export_NG = new System.Windows.Forms.Button();
            this.col_calc = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.col_colour = new System.Windows.Forms.DataGridViewImageColumn();
            this.col_value = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_ratioColour = new System.Windows.Forms.DataGridViewImageColumn();
            this.col_ratioValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_mode = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel_NG_NonTALDETEC.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_nonGradient)).BeginInit();
            this.SuspendLayout();
            // 
            // comboBox_NGCalcTypes
            // 
            this.comboBox_NGCalcTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_NGCalcTypes.FormattingEnabled = true;
            this.comboBox_NGCalcTypes.Location = new System.Drawing.Point(72, 16);
            this.comboBox_NGCalcTypes.Name = "comboBox_NGCalcTypes";
            this.comboBox_NGCalcTypes.Size = new System.Drawing.Size(159, 21);
            this.comboBox_NGCalcTypes.TabIndex = 1;
            this.comboBox_NGCalcTypes.SelectedIndexChanged += new System.EventHandler(this.comboBox_NGCalcTypes_SelectedIndexChanged);
            // 
            // panel_NG_NonTALDETEC
            // 
            this.panel_NG_NonTALDETEC.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel_NG_NonTALDETEC.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_NG_NonTALDETEC.Controls.Add(this.button_Export_NG);
            this.panel_NG_NonTALDETEC.Controls.Add(this.button_Import_NG);
            this.panel_NG_NonTALDETEC.Controls.Add(this.grp_calcOpt);
            this.panel_NG_NonTALDETEC.Controls.Add(this.label1);
            this.panel_NG_NonTALDETEC.Controls.Add(this.label29);
            this.panel_NG_NonTALDETEC.Controls.Add(this.comboBox_NGCalcTypes);
            this.panel_NG_NonTALDETEC.Controls.Add(this.dgv_nonGradient);
            this.panel_NG_NonTALDETEC.Location = new System.Drawing.Point(6, 3);
            this.panel_NG_NonTALDETEC.Name = "panel_NG_NonTALDETEC";
            this.panel_NG_NonTALDETEC.Size = new System.Drawing.Size(510, 590);
            this.panel_NG_NonTALDETEC.TabIndex = 5;
            // 
            // grp_calcOpt
            // 
            this.grp_calcOpt.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grp_calcOpt.Location = new System.Drawing.Point(349, 47);
            this.grp_calcOpt.Name = "grp_calcOpt";
            this.grp_calcOpt.Size = new System.Drawing.Size(156, 476);
            this.grp_calcOpt.TabIndex = 8;
            this.grp_calcOpt.TabStop = false;
            this.grp_calcOpt.Text = "Options";
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 536);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(344, 26);
            this.label1.TabIndex = 7;
            this.label1.Text = "*Ratio columns refer to the ratio of Proposed to Existing.  \r\nThey can be left em" +
    "pty if Analysis Type is not Both(existing && proposed).";
            // 
            // label29
            // 
            this.label29.AutoSize = true;
            this.label29.Location = new System.Drawing.Point(4, 16);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(65, 13);
            this.label29.TabIndex = 3;
            this.label29.Text = "Calculation :";
            // 
            // dgv_nonGradient
            // 
            this.dgv_nonGradient.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.dgv_nonGradient.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_nonGradient.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.col_calc,
            this.col_colour,
            this.col_value,
            this.col_ratioColour,
            this.col_ratioValue,
            this.col_mode});
            this.dgv_nonGradient.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dgv_nonGradient.Location = new System.Drawing.Point(2, 52);
            this.dgv_nonGradient.MultiSelect = false;
            this.dgv_nonGradient.Name = "dgv_nonGradient";
            this.dgv_nonGradient.Size = new System.Drawing.Size(341, 476);
            this.dgv_nonGradient.TabIndex = 4;
            this.dgv_nonGradient.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_nonGradient_CellContentClick);
            this.dgv_nonGradient.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dgv_nonGradient_CellFormatting);
            this.dgv_nonGradient.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgv_nonGradient_DataError);
            this.dgv_nonGradient.RowHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgv_nonGradient_RowHeaderMouseClick);
            // 
            // button_Import_NG
            // 
            this.button_Import_NG.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Import_NG.Location = new System.Drawing.Point(421, 16);
            this.button_Import_NG.Name = "button_Import_NG";
            this.button_Import_NG.Size = new System.Drawing.Size(75, 23);
            this.button_Import_NG.TabIndex = 10;
            this.button_Import_NG.Text = "Import";
            this.button_Import_NG.UseVisualStyleBackColor = true;
            this.button_Import_NG.Click += new System.EventHandler(this.button_Import_NG_Click);
            // 
            // button_Export_NG
            // 
            this.button_Export_NG.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Export_NG.Location = new System.Drawing.Point(340, 16);
            this.button_Export_NG.Name = "button_Export_NG";
            this.button_Export_NG.Size = new System.Drawing.Size(75, 23);
            this.button_Export_NG.TabIndex = 11;
            this.button_Export_NG.Text = "Export";
            this.button_Export_NG.UseVisualStyleBackColor = true;
            this.button_Export_NG.Click += new System.EventHandler(this.button_Export_NG_Click);
            // 
            // col_calc
            // 
            this.col_calc.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.col_calc.FillWeight = 110.6535F;
            this.col_calc.HeaderText = "Calculation";
            this.col_calc.Name = "col_calc";
            this.col_calc.Visible = false;
            // 
            // col_colour
            // 
            this.col_colour.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.White;
            this.col_colour.DefaultCellStyle = dataGridViewCellStyle1;
            this.col_colour.FillWeight = 104.2702F;
            this.col_colour.HeaderText = "Colour";
            this.col_colour.Name = "col_colour";
            this.col_colour.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.col_colour.ToolTipText = "Displays selected colour for Existing or Proposed.";
            // 
            // col_value
            // 
            this.col_value.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.NullValue = null;
            this.col_value.DefaultCellStyle = dataGridViewCellStyle2;
            this.col_value.FillWeight = 88.49435F;
            this.col_value.HeaderText = "Value";
            this.col_value.Name = "col_value";
            this.col_value.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.col_value.ToolTipText = "If the result is >= Value and < next Value (if exists), then the corresponding Co" +
    "lour is applied.";
            // 
            // col_ratioColour
            // 
            this.col_ratioColour.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.col_ratioColour.FillWeight = 104.6931F;
            this.col_ratioColour.HeaderText = "Ratio Colour";
            this.col_ratioColour.Name = "col_ratioColour";
            this.col_ratioColour.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.col_ratioColour.ToolTipText = "Displays selected Ratio colour. *Ratio columns refer to the ratio of Proposed to" +
    " Existing.  ";
            // 
            // col_ratioValue
            // 
            this.col_ratioValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle3.NullValue = null;
            this.col_ratioValue.DefaultCellStyle = dataGridViewCellStyle3;
            this.col_ratioValue.FillWeight = 88.88889F;
            this.col_ratioValue.HeaderText = "Ratio Value";
            this.col_ratioValue.Name = "col_ratioValue";
            this.col_ratioValue.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.col_ratioValue.ToolTipText = "If the result is >= Ratio Value and < next Ratio value (if exists), then the cor" +
    "responding Ratio colour is applied.";
            // 
            // col_mode
            // 
            this.col_mode.HeaderText = "Mode";
            this.col_mode.Name = "col_mode";
            this.col_mode.ReadOnly = true;
            this.col_mode.Visible = false;
            // 
            // BandCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel_NG_NonTALDETEC);
            this.Name = "BandCtrl";
            this.Size = new System.Drawing.Size(519, 596);
            this.panel_NG_NonTALDETEC.ResumeLayout(false);
            this.panel_NG_NonTALDETEC.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_nonGradient)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion Component Designer generated code

        private System.Windows.Forms.ComboBox comboBox_NGCalcTypes;
        private System.Windows.Forms.ColorDialog colorDialog1;
        private System.Windows.Forms.Panel panel_NG_NonTALDETEC;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.DataGridView dgv_nonGradient;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.GroupBox grp_calcOpt;
        private System.Windows.Forms.Button button_Export_NG;
        private System.Windows.Forms.Button button_Import_NG;
        private System.Windows.Forms.DataGridViewComboBoxColumn col_calc;
        private System.Windows.Forms.DataGridViewImageColumn col_colour;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_value;
        private System.Windows.Forms.DataGridViewImageColumn col_ratioColour;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_ratioValue;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_mode;
    }
}
