/*
 * A user control that places a check box above a drop-down-only combo box. It exposes both child
 * controls directly, passes their text through, and gives read-only access to the check state.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZENVELOR.Controls
{
    public class ComboCheck : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private CheckBox chkBox;
        private System.Windows.Forms.ComboBox cmbBox;

        public CheckBox CheckBoxControl => chkBox;
        public System.Windows.Forms.ComboBox ComboBoxControl => cmbBox;
        /// <summary>
        /// Read-only here, so callers change the tick through CheckBoxControl.
        /// </summary>
        public bool Checked => chkBox.Checked;
        public string ComboBoxText
        {
            get { return cmbBox.Text; }
            set { cmbBox.Text = value; }
        }
        public string CheckBoxText
        {
            get { return chkBox.Text; }
            set { chkBox.Text = value; }
        }

        public ComboCheck()
        {
            InitializeComponent();
        }


        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null and only base
            // disposal runs; that still disposes the two child controls held in Controls.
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
            chkBox = new CheckBox();
            cmbBox = new System.Windows.Forms.ComboBox();
            SuspendLayout();
            // 
            // chkBox
            // 
            chkBox.AutoSize = true;
            chkBox.Location = new System.Drawing.Point(3, 3);
            chkBox.Name = "chkBox";
            chkBox.Size = new System.Drawing.Size(98, 21);
            chkBox.TabIndex = 0;
            chkBox.Text = "checkBox1";
            chkBox.UseVisualStyleBackColor = true;
            // 
            // cmbBox
            // 
            cmbBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbBox.FormattingEnabled = true;
            cmbBox.Location = new System.Drawing.Point(3, 30);
            cmbBox.Name = "cmbBox";
            cmbBox.Size = new System.Drawing.Size(98, 24);
            cmbBox.TabIndex = 1;
            // 
            // ComboCheck
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(cmbBox);
            Controls.Add(chkBox);
            Name = "ComboCheck";
            Size = new System.Drawing.Size(109, 59);
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion
        #endregion
    }
}
