namespace SelreVel.Controls
{
    partial class RevitConversionFilter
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
            this.checkedListBox_Categories = new System.Windows.Forms.CheckedListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.button_ToggleSelection = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // checkedListBox_Categories
            // 
            this.checkedListBox_Categories.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.checkedListBox_Categories.CheckOnClick = true;
            this.checkedListBox_Categories.FormattingEnabled = true;
            this.checkedListBox_Categories.Location = new System.Drawing.Point(2, 15);
            this.checkedListBox_Categories.Margin = new System.Windows.Forms.Padding(2);
            this.checkedListBox_Categories.Name = "checkedListBox_Categories";
            this.checkedListBox_Categories.ScrollAlwaysVisible = true;
            this.checkedListBox_Categories.Size = new System.Drawing.Size(291, 439);
            this.checkedListBox_Categories.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(2, 0);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(235, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Select categories from list to exclude from group:";
            // 
            // button_ToggleSelection
            // 
            this.button_ToggleSelection.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_ToggleSelection.Location = new System.Drawing.Point(2, 462);
            this.button_ToggleSelection.Margin = new System.Windows.Forms.Padding(2);
            this.button_ToggleSelection.Name = "button_ToggleSelection";
            this.button_ToggleSelection.Size = new System.Drawing.Size(88, 23);
            this.button_ToggleSelection.TabIndex = 3;
            this.button_ToggleSelection.Tag = "Clear";
            this.button_ToggleSelection.Text = "Clear All";
            this.button_ToggleSelection.UseVisualStyleBackColor = true;
            this.button_ToggleSelection.Click += new System.EventHandler(this.button_ToggleSelection_Click);
            // 
            // RevitConversionFilter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.button_ToggleSelection);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.checkedListBox_Categories);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "RevitConversionFilter";
            this.Size = new System.Drawing.Size(295, 492);
            this.Load += new System.EventHandler(this.RevitConversionFilter_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckedListBox checkedListBox_Categories;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button_ToggleSelection;
    }
}
