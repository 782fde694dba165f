/*
 * Shows two colour buttons for loss and gain below the inherited min and max boxes. Populate
 * copies the stored LossGainColors onto the buttons' back colours. Clicking a button opens a
 * colour dialog through the shared ZENVELORBase instance, and Save copies the button colours back.
 * So Populate must run before editing and Save after it. SetMinMaxBoxsVisibility moves the colour
 * rows up and shows or hides them.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ZENVELOR.UIBase;

namespace ZENVELOR.Controls
{
    /// <summary>
    /// Legend panel for loss and gain, which adds two colour buttons below the min and max boxes.
    /// </summary>
    internal class ROLGradientCtrl : LegendMinMaxCtrl
    {
        /// <summary>
        /// The shared instance is set in the constructor after InitializeComponent. Every colour
        /// read, write and dialog goes through it, so it must be set before Populate, Save or a
        /// click.
        /// </summary>
        private ZENVELORBase uiBase = null;

        public ROLGradientCtrl()
        {
            this.InitializeComponent();
            this.uiBase = ZENVELORBase.GetInstance();
        }

        public override void Populate()
        {
            // The base fills the min and max boxes first; only then are the buttons coloured.
            base.Populate();

            // The button back colour holds the chosen colour until Save reads it back into
            // LossGainColors.
            this.uiBase.SetButtonColor(this.button_RolLoss, LegendValues.LossGainColors.LossColor.ArgbColor);
            this.uiBase.SetButtonColor(this.button_RolGain, LegendValues.LossGainColors.GainColor.ArgbColor);
        }
        public override void Save()
        {
            // The base stores min and max before the colours are read back from the buttons.
            base.Save();
            // Colours picked in the dialog reach the legend values only here, so closing without
            // Save leaves the stored colours unchanged.
            LegendValues.LossGainColors.LossColor.ArgbColor = this.uiBase.GetButtonColor(this.button_RolLoss);
            LegendValues.LossGainColors.GainColor.ArgbColor = this.uiBase.GetButtonColor(this.button_RolGain);
        }

        public override void SetMinMaxBoxsVisibility(bool showMixMaxControls, bool showLossGainControls)
        {
            base.SetMinMaxBoxsVisibility(showMixMaxControls, showLossGainControls);

            // When the min and max boxes are hidden, the colour rows move up 70 pixels to fill the
            // gap. The shift is relative, so each further call with false moves them up again.
            if (showMixMaxControls == false)
            {
                // A worked example from the designer positions: label_Gain goes from 14,129 to
                // 14,59, and button_RolLoss goes from 86,87 to 86,17, next to the min box row at y
                // 18.
                label_Gain.Location = new System.Drawing.Point(label_Gain.Location.X, label_Gain.Location.Y - 70);
                label_Loss.Location = new System.Drawing.Point(label_Loss.Location.X, label_Loss.Location.Y - 70);
                button_RolGain.Location = new System.Drawing.Point(button_RolGain.Location.X, button_RolGain.Location.Y - 70);
                button_RolLoss.Location = new System.Drawing.Point(button_RolLoss.Location.X, button_RolLoss.Location.Y - 70);
            }
            if (showLossGainControls == false)
            {
                // Hiding the loss and gain rows leaves their positions as they are, so a later
                // call that shows them again finds them where they were.
                this.label_Loss.Visible = this.label_Gain.Visible = this.button_RolGain.Visible = this.button_RolLoss.Visible = false;
            }
            else
            {
                this.label_Loss.Visible = this.label_Gain.Visible = this.button_RolGain.Visible = this.button_RolLoss.Visible = true;
            }
        }

        /// <summary>
        /// The designer wires this to Load, but it does nothing.
        /// </summary>
        private void ROLGradientCtrl_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Both colour buttons run the same code. The handler acts on the sender, so each button
        /// changes only its own colour.
        /// </summary>
        private void button_RolLoss_Click(object sender, EventArgs e)
        {
            // A sender that is not a Button makes the handler return without opening a dialog.
            Button button = sender as Button;
            if (button == null)
                return;

            this.uiBase.SetButtonColorFromDialog(button);
        }

        private void button_RolGain_Click(object sender, EventArgs e)
        {
            Button button = sender as Button;
            if (button == null)
                return;

            this.uiBase.SetButtonColorFromDialog(button);
        }



    #region Designer Generated
        /// <summary>
        /// Nothing in this class assigns this, so Dispose skips it and only the base dispose runs.
        /// </summary>
        private IContainer components = null;
        private System.Windows.Forms.Button button_RolLoss;
        private System.Windows.Forms.Button button_RolGain;
        private System.Windows.Forms.Label label_Loss;
        private System.Windows.Forms.Label label_Gain;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Moves the inherited min and max controls to rows at about y 18 and y 52, then adds the
        /// loss row at y 87 and the gain row at y 123 to 129. Each SetChildIndex call with 0 brings
        /// that control to the front in turn, so label_Gain ends up frontmost.
        /// </summary>
        private void InitializeComponent()
        {
            this.button_RolLoss = new System.Windows.Forms.Button();
            this.button_RolGain = new System.Windows.Forms.Button();
            this.label_Loss = new System.Windows.Forms.Label();
            this.label_Gain = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label_maxUnit
            // 
            this.label_maxUnit.Location = new System.Drawing.Point(154, 52);
            // 
            // label_MinUnit
            // 
            this.label_MinUnit.Location = new System.Drawing.Point(154, 21);
            // 
            // textBox_Max
            // 
            this.textBox_Max.Location = new System.Drawing.Point(86, 52);
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(10, 52);
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(13, 21);
            // 
            // textBox_Min
            // 
            this.textBox_Min.Location = new System.Drawing.Point(86, 18);
            // 
            // button_RolLoss
            // 
            this.button_RolLoss.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_RolLoss.Location = new System.Drawing.Point(86, 87);
            this.button_RolLoss.Name = "button_RolLoss";
            this.button_RolLoss.Size = new System.Drawing.Size(75, 25);
            this.button_RolLoss.TabIndex = 49;
            this.button_RolLoss.UseVisualStyleBackColor = true;
            this.button_RolLoss.Click += new System.EventHandler(this.button_RolLoss_Click);
            // 
            // button_RolGain
            // 
            this.button_RolGain.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_RolGain.Location = new System.Drawing.Point(86, 123);
            this.button_RolGain.Name = "button_RolGain";
            this.button_RolGain.Size = new System.Drawing.Size(75, 25);
            this.button_RolGain.TabIndex = 50;
            this.button_RolGain.UseVisualStyleBackColor = true;
            this.button_RolGain.Click += new System.EventHandler(this.button_RolGain_Click);
            // 
            // label_Loss
            // 
            this.label_Loss.AutoSize = true;
            this.label_Loss.Location = new System.Drawing.Point(14, 87);
            this.label_Loss.Name = "label_Loss";
            this.label_Loss.Size = new System.Drawing.Size(59, 13);
            this.label_Loss.TabIndex = 51;
            this.label_Loss.Text = "Loss Color:";
            // 
            // label_Gain
            // 
            this.label_Gain.AutoSize = true;
            this.label_Gain.Location = new System.Drawing.Point(14, 129);
            this.label_Gain.Name = "label_Gain";
            this.label_Gain.Size = new System.Drawing.Size(59, 13);
            this.label_Gain.TabIndex = 52;
            this.label_Gain.Text = "Gain Color:";
            // 
            // ROLGradientCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label_Gain);
            this.Controls.Add(this.label_Loss);
            this.Controls.Add(this.button_RolGain);
            this.Controls.Add(this.button_RolLoss);
            this.Name = "ROLGradientCtrl";
            this.Size = new System.Drawing.Size(205, 173);
            this.Load += new System.EventHandler(this.ROLGradientCtrl_Load);
            this.Controls.SetChildIndex(this.textBox_Min, 0);
            this.Controls.SetChildIndex(this.label12, 0);
            this.Controls.SetChildIndex(this.label11, 0);
            this.Controls.SetChildIndex(this.textBox_Max, 0);
            this.Controls.SetChildIndex(this.label_MinUnit, 0);
            this.Controls.SetChildIndex(this.label_maxUnit, 0);
            this.Controls.SetChildIndex(this.button_RolLoss, 0);
            this.Controls.SetChildIndex(this.button_RolGain, 0);
            this.Controls.SetChildIndex(this.label_Loss, 0);
            this.Controls.SetChildIndex(this.label_Gain, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
