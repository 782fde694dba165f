/*
 * Shows view factor legend modes as radio buttons over the inherited min and max boxes. Populate
 * checks the radio for the stored mode index. Choosing a radio writes the index with SetMode,
 * copies that mode's preset range from the global View legend, shows the matching key label,
 * refills the boxes and notifies MinMaxEvents listeners. Save adds nothing, because the mode is
 * already stored when the radio changes. SetMinMaxBoxsVisibility shows the Layers Seen and All
 * options only with the loss and gain controls, and ArrangeControlsVertically restacks the radios.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.Settings;

namespace ZENVELOR.Controls
{
    /// <summary>
    /// Legend panel for the view factor calculation. The radio index is 0 for distance, 1 for
    /// horizontal sight angle, 2 for all three and 3 for layers seen.
    /// </summary>
    internal class ViewGradientCtrl : LegendMinMaxCtrl
    {
        public ViewGradientCtrl()
        {
            this.InitializeComponent();
        }

        public override void Populate()
        {
            base.Populate();

            // Populate and the handler both map 2 to Layers Seen and 3 to All. Setting Checked
            // raises CheckedChanged when the value changes, so this can run the handler, which
            // replaces that mode's range with the preset.
            int mode = LegendValues.GetMode(this.LegendMode);
            // Any other stored mode leaves the radio buttons as they were.
            if (mode == 0)
            {
                this.radioButton_Dist.Checked = true;
            }
            else if (mode == 1)
            {
                this.radioButton_HrAng.Checked = true;
            }
            else if (mode == 2)
            {
                this.radioButton_LayersSeen.Checked = true;
            }
            else if (mode == 3)
            {
                this.radioButton_AllThree.Checked = true;
            }
        }
        public override void Save()
        {
            // There is nothing to add here, because SetMode already ran in the CheckedChanged
            // handler.
            base.Save();
        }

        public override void SetMinMaxBoxsVisibility(bool showMixMaxControls, bool showLossGainControls)
        {
            // The base sets the min and max boxes before the extra options are shown or hidden.
            base.SetMinMaxBoxsVisibility(showMixMaxControls, showLossGainControls);
            // The All and Layers Seen options, with their key labels, are shown only together with
            // the loss and gain controls.
            this.radioButton_AllThree.Visible = this.label_All.Visible = this.radioButton_LayersSeen.Visible = this.label_LayersSeen.Visible = showLossGainControls;
        }

        /// <summary>
        /// Stacks the radios in the order distance, angle, layers seen, all, with a 6 pixel gap.
        /// The first radio is at 3,3 inside this control, wherever the control itself is placed.
        /// </summary>
        public override void ArrangeControlsVertically()
        {
            System.Drawing.Point pt = new System.Drawing.Point(3, 3);
            // With the designer height of 17, the tops land at 3, 26, 49 and 72, the same as the
            // designer layout. The key labels are not moved.
            int iHeight = this.radioButton_Dist.Height;

            Control[] controls = { this.radioButton_Dist, this.radioButton_HrAng, this.radioButton_LayersSeen, this.radioButton_AllThree };
            foreach (Control control in controls)
            {
                control.Location = pt;
                pt.Y += iHeight + 6;
            }
        }

        private void radioButton_ViewMode_CheckedChanged(object sender, EventArgs e)
        {
            // This global View legend supplies the preset range copied in below.
            CalculationTypeLegend legend = LegendSettings.Instance.GetCalcTypeLegend(CalculationType.View);
            
            // Stays -1 only if no radio is checked. The SetMode call and the MinMaxRanges index
            // below then receive -1.
            int iMode = -1;
            // The handler runs once for the radio being cleared and once for the one being
            // checked. All radios sit in this control, so at most one is checked and both runs
            // compute the same index.
            if (this.radioButton_Dist.Checked)
            {
                iMode = 0;
            }
            else if (this.radioButton_HrAng.Checked)
            {
                iMode = 1;
            }
            else if (this.radioButton_LayersSeen.Checked)
            {
                iMode = 2;
            }
            else if (this.radioButton_AllThree.Checked)
            {
                iMode = 3;
            }

            LegendValues.SetMode(this.LegendMode, iMode);
            // Both key labels are hidden first, so that at most one is shown afterwards.
            this.label_LayersSeen.Visible = this.label_All.Visible = false;

            // This replaces any min or max typed in for this mode with the global preset.
            LegendValues.MinMaxRanges[iMode] = legend.LegendValues.GetMinMaxRange(iMode);

            // The key label follows ModeGradient even in band mode, so in band mode it reflects
            // the gradient setting rather than the radio just chosen.
            if (LegendValues.ModeGradient == 2)
            {
                this.label_LayersSeen.Visible = true;
            }
            else if (LegendValues.ModeGradient == 3)
            {
                this.label_All.Visible = true;
            }

            // The base Populate runs after the preset range is copied in, so the min and max boxes
            // show the preset for the new mode.
            base.Populate();

            // Listeners receive the updated LegendValues through the base class's args object.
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
        /// <summary>
        /// Nothing in this class assigns this, so Dispose falls through to the base.
        /// </summary>
        private IContainer components = null;
        private System.Windows.Forms.RadioButton radioButton_Dist;
        private System.Windows.Forms.RadioButton radioButton_HrAng;
        private System.Windows.Forms.RadioButton radioButton_AllThree;
        private System.Windows.Forms.Label label_All;
        private System.Windows.Forms.RadioButton radioButton_LayersSeen;
        private System.Windows.Forms.Label label_LayersSeen;

        /// <summary>
        /// Distance starts checked, and Layers Seen, All and both key labels start hidden. The two
        /// key labels overlap at 17,100 and 17,101, which is why the handler shows at most one.
        /// </summary>
        private void InitializeComponent()
        {
            this.radioButton_Dist = new System.Windows.Forms.RadioButton();
            this.radioButton_HrAng = new System.Windows.Forms.RadioButton();
            this.radioButton_AllThree = new System.Windows.Forms.RadioButton();
            this.label_All = new System.Windows.Forms.Label();
            this.radioButton_LayersSeen = new System.Windows.Forms.RadioButton();
            this.label_LayersSeen = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label_maxUnit
            // 
            this.label_maxUnit.Location = new System.Drawing.Point(149, 194);
            // 
            // label_MinUnit
            // 
            this.label_MinUnit.Location = new System.Drawing.Point(149, 163);
            // 
            // textBox_Max
            // 
            this.textBox_Max.Location = new System.Drawing.Point(81, 194);
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(5, 194);
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(8, 163);
            // 
            // textBox_Min
            // 
            this.textBox_Min.Location = new System.Drawing.Point(81, 160);
            // 
            // radioButton_Dist
            // 
            this.radioButton_Dist.AutoSize = true;
            this.radioButton_Dist.Checked = true;
            this.radioButton_Dist.Location = new System.Drawing.Point(3, 3);
            this.radioButton_Dist.Name = "radioButton_Dist";
            this.radioButton_Dist.Size = new System.Drawing.Size(67, 17);
            this.radioButton_Dist.TabIndex = 39;
            this.radioButton_Dist.TabStop = true;
            this.radioButton_Dist.Text = "Distance";
            this.radioButton_Dist.UseVisualStyleBackColor = true;
            this.radioButton_Dist.CheckedChanged += new System.EventHandler(this.radioButton_ViewMode_CheckedChanged);
            // 
            // radioButton_HrAng
            // 
            this.radioButton_HrAng.AutoSize = true;
            this.radioButton_HrAng.Location = new System.Drawing.Point(3, 26);
            this.radioButton_HrAng.Name = "radioButton_HrAng";
            this.radioButton_HrAng.Size = new System.Drawing.Size(129, 17);
            this.radioButton_HrAng.TabIndex = 40;
            this.radioButton_HrAng.Text = "Horizontal Sight Angle";
            this.radioButton_HrAng.UseVisualStyleBackColor = true;
            this.radioButton_HrAng.CheckedChanged += new System.EventHandler(this.radioButton_ViewMode_CheckedChanged);
            // 
            // radioButton_AllThree
            // 
            this.radioButton_AllThree.AutoSize = true;
            this.radioButton_AllThree.Location = new System.Drawing.Point(3, 72);
            this.radioButton_AllThree.Name = "radioButton_AllThree";
            this.radioButton_AllThree.Size = new System.Drawing.Size(150, 17);
            this.radioButton_AllThree.TabIndex = 45;
            this.radioButton_AllThree.Text = "All (distance, angle, layers)";
            this.radioButton_AllThree.UseVisualStyleBackColor = true;
            this.radioButton_AllThree.Visible = false;
            this.radioButton_AllThree.CheckedChanged += new System.EventHandler(this.radioButton_ViewMode_CheckedChanged);
            // 
            // label_All
            // 
            this.label_All.AutoSize = true;
            this.label_All.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_All.Location = new System.Drawing.Point(17, 100);
            this.label_All.Name = "label_All";
            this.label_All.Size = new System.Drawing.Size(66, 52);
            this.label_All.TabIndex = 46;
            this.label_All.Text = "0 = no credit\r\n1 = minimum\r\n2 = medium\r\n3 = high";
            this.label_All.Visible = false;
            // 
            // radioButton_LayersSeen
            // 
            this.radioButton_LayersSeen.AutoSize = true;
            this.radioButton_LayersSeen.Location = new System.Drawing.Point(3, 49);
            this.radioButton_LayersSeen.Name = "radioButton_LayersSeen";
            this.radioButton_LayersSeen.Size = new System.Drawing.Size(84, 17);
            this.radioButton_LayersSeen.TabIndex = 47;
            this.radioButton_LayersSeen.TabStop = true;
            this.radioButton_LayersSeen.Text = "Layers Seen";
            this.radioButton_LayersSeen.UseVisualStyleBackColor = true;
            this.radioButton_LayersSeen.Visible = false;
            this.radioButton_LayersSeen.CheckedChanged += new System.EventHandler(this.radioButton_ViewMode_CheckedChanged);
            // 
            // label_LayersSeen
            // 
            this.label_LayersSeen.AutoSize = true;
            this.label_LayersSeen.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_LayersSeen.Location = new System.Drawing.Point(17, 101);
            this.label_LayersSeen.Name = "label_LayersSeen";
            this.label_LayersSeen.Size = new System.Drawing.Size(155, 65);
            this.label_LayersSeen.TabIndex = 48;
            this.label_LayersSeen.Text = "0 = No Layers Seen\r\n1 = Landscape\r\n2 = Landscape + Sky/Ground\r\n3 = Landscape + Sky + Ground" +
    "\r\n\r\n";
            this.label_LayersSeen.Visible = false;
            // 
            // ViewGradientCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label_LayersSeen);
            this.Controls.Add(this.radioButton_LayersSeen);
            this.Controls.Add(this.label_All);
            this.Controls.Add(this.radioButton_AllThree);
            this.Controls.Add(this.radioButton_HrAng);
            this.Controls.Add(this.radioButton_Dist);
            this.Name = "ViewGradientCtrl";
            this.Size = new System.Drawing.Size(211, 229);
            this.Controls.SetChildIndex(this.radioButton_Dist, 0);
            this.Controls.SetChildIndex(this.radioButton_HrAng, 0);
            this.Controls.SetChildIndex(this.textBox_Min, 0);
            this.Controls.SetChildIndex(this.label12, 0);
            this.Controls.SetChildIndex(this.label11, 0);
            this.Controls.SetChildIndex(this.textBox_Max, 0);
            this.Controls.SetChildIndex(this.label_MinUnit, 0);
            this.Controls.SetChildIndex(this.label_maxUnit, 0);
            this.Controls.SetChildIndex(this.radioButton_AllThree, 0);
            this.Controls.SetChildIndex(this.label_All, 0);
            this.Controls.SetChildIndex(this.radioButton_LayersSeen, 0);
            this.Controls.SetChildIndex(this.label_LayersSeen, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
