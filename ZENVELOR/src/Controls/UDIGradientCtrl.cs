/*
 * A min/max legend editor that adds three radio buttons choosing mode 0, 1 or 2. Populate checks
 * the button for the mode stored under the current legend mode, and Save writes the checked button
 * back. Changing the selection stores the mode at once, copies that mode's range from the UDI
 * calculation-type legend and refreshes the base fields. It then raises a notification with the
 * updated legend values.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.Settings;

namespace ZENVELOR.Controls
{
    internal class UDIGradientCtrl : LegendMinMaxCtrl
    {
        public UDIGradientCtrl()
        {
            this.InitializeComponent();
        }

        public override void Populate()
        {
            base.Populate();

            // If the stored mode is outside 0 to 2, all three buttons end up unchecked.
            int mode = LegendValues.GetMode(this.LegendMode);

            // Changing Checked here raises CheckedChanged, so the selection handler runs during
            // Populate.
            this.radioButton_udiS.Checked = mode == 0;
            this.radioButton_udiA.Checked = mode == 1;
            this.radioButton_udiE.Checked = mode == 2;
        }

        public override void Save()
        {
            base.Save();
            // Mode 2 is the fallback whenever neither of the first two buttons is checked.
            int mode = this.radioButton_udiS.Checked
                           ? 0 : this.radioButton_udiA.Checked
                                     ? 1 : 2;
            LegendValues.SetMode(this.LegendMode, mode);
        }

        /// <summary>
        /// CheckedChanged fires for both the button being unchecked and the one being checked, so
        /// this usually runs twice per change.
        /// </summary>
        private void radioButton_udi_CheckedChanged(object sender, EventArgs e)
        {
            CalculationTypeLegend legend = LegendSettings.Instance.GetCalcTypeLegend(CalculationType.UDI);

            int mode = this.radioButton_udiS.Checked
                           ? 0 : this.radioButton_udiA.Checked
                                     ? 1 : 2;

            // Any legend mode other than Gradient stores the selection as the band mode.
            if (this.LegendMode == LegendMode.Gradient)
            {
                LegendValues.ModeGradient = mode;
            }
            else
            {
                LegendValues.ModeBand = mode;
            }

            // This replaces this mode's range with the UDI legend's saved range, discarding
            // unsaved edits.
            LegendValues.MinMaxRanges[mode] = legend.LegendValues.MinMaxRanges[mode];
            base.Populate();

            this.args.Data = this.LegendValues;
            MinMaxEvents.OnNotify(this, this.args);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    #region Designer Generated
        private IContainer components = null;
        private System.Windows.Forms.RadioButton radioButton_udiS;
        private System.Windows.Forms.RadioButton radioButton_udiE;
        private System.Windows.Forms.RadioButton radioButton_udiA;

        private void InitializeComponent()
        {
            this.radioButton_udiS = new System.Windows.Forms.RadioButton();
            this.radioButton_udiE = new System.Windows.Forms.RadioButton();
            this.radioButton_udiA = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // label_maxUnit
            // 
            this.label_maxUnit.Location = new System.Drawing.Point(132, 117);
            // 
            // label_MinUnit
            // 
            this.label_MinUnit.Location = new System.Drawing.Point(132, 88);
            // 
            // textBox_Max
            // 
            this.textBox_Max.Location = new System.Drawing.Point(66, 114);
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(2, 117);
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(3, 88);
            // 
            // textBox_Min
            // 
            this.textBox_Min.Location = new System.Drawing.Point(66, 86);
            // 
            // radioButton_udiS
            // 
            this.radioButton_udiS.AutoSize = true;
            this.radioButton_udiS.Location = new System.Drawing.Point(4, 3);
            this.radioButton_udiS.Name = "radioButton_udiS";
            this.radioButton_udiS.Size = new System.Drawing.Size(113, 17);
            this.radioButton_udiS.TabIndex = 47;
            this.radioButton_udiS.TabStop = true;
            this.radioButton_udiS.Text = "UDI-s (below x lux)";
            this.radioButton_udiS.UseVisualStyleBackColor = true;
            this.radioButton_udiS.CheckedChanged += new System.EventHandler(this.radioButton_udi_CheckedChanged);
            // 
            // radioButton_udiE
            // 
            this.radioButton_udiE.AutoSize = true;
            this.radioButton_udiE.Location = new System.Drawing.Point(4, 49);
            this.radioButton_udiE.Name = "radioButton_udiE";
            this.radioButton_udiE.Size = new System.Drawing.Size(116, 17);
            this.radioButton_udiE.TabIndex = 46;
            this.radioButton_udiE.TabStop = true;
            this.radioButton_udiE.Text = "UDI-e (above y lux)";
            this.radioButton_udiE.UseVisualStyleBackColor = true;
            this.radioButton_udiE.CheckedChanged += new System.EventHandler(this.radioButton_udi_CheckedChanged);
            // 
            // radioButton_udiA
            // 
            this.radioButton_udiA.AutoSize = true;
            this.radioButton_udiA.Checked = true;
            this.radioButton_udiA.Location = new System.Drawing.Point(4, 26);
            this.radioButton_udiA.Name = "radioButton_udiA";
            this.radioButton_udiA.Size = new System.Drawing.Size(103, 17);
            this.radioButton_udiA.TabIndex = 45;
            this.radioButton_udiA.TabStop = true;
            this.radioButton_udiA.Text = "UDI-a (x to y lux)";
            this.radioButton_udiA.UseVisualStyleBackColor = true;
            this.radioButton_udiA.CheckedChanged += new System.EventHandler(this.radioButton_udi_CheckedChanged);
            // 
            // UDIGradientCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.radioButton_udiS);
            this.Controls.Add(this.radioButton_udiE);
            this.Controls.Add(this.radioButton_udiA);
            this.Name = "UDIGradientCtrl";
            this.Size = new System.Drawing.Size(159, 143);
            this.Controls.SetChildIndex(this.textBox_Min, 0);
            this.Controls.SetChildIndex(this.label12, 0);
            this.Controls.SetChildIndex(this.label11, 0);
            this.Controls.SetChildIndex(this.textBox_Max, 0);
            this.Controls.SetChildIndex(this.label_MinUnit, 0);
            this.Controls.SetChildIndex(this.label_maxUnit, 0);
            this.Controls.SetChildIndex(this.radioButton_udiA, 0);
            this.Controls.SetChildIndex(this.radioButton_udiE, 0);
            this.Controls.SetChildIndex(this.radioButton_udiS, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
