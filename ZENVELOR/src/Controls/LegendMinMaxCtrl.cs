/*
 * Edits the minimum and maximum of one legend range through two text boxes with unit labels.
 * Callers get an instance from GetControl, which creates the class named after the calculation
 * type, or this base class if there is none, and sets its LegendMode, docking and visibility. The
 * caller must then assign LegendValues. Populate copies the stored range into the boxes, and Save
 * writes the parsed box text back into the same range. Both find that range through GetMode on the
 * current LegendMode.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DrasaVan.Notification;
using DrasaVan.BusinessLayer.Settings;
using BridaNex;
using static BridaNex.Helper;

namespace ZENVELOR.Controls
{
    /// <summary>
    /// Base min/max legend editor. GetControl swaps in a calculation-specific subclass when one
    /// exists.
    /// </summary>
    internal class LegendMinMaxCtrl : UserControl
    {
        protected JobArgs args;
        public Events MinMaxEvents;
        public LegendMode LegendMode;
        public LegendMinMaxValues LegendValues;
        private System.ComponentModel.IContainer components = null;
        protected Label label_maxUnit;
        protected Label label_MinUnit;
        protected TextBox textBox_Max;
        protected Label label11;
        protected Label label12;
        protected TextBox textBox_Min;

        /// <summary>
        /// LegendValues and LegendMode are not set here, and Populate and Save need both assigned
        /// first.
        /// </summary>
        public LegendMinMaxCtrl()
        {
            InitializeComponent();
            MinMaxEvents = new Events();
            args = new JobArgs();
        }

        public virtual void Populate()
        {
            // GetMode turns LegendMode into the range index that both lookups below use. Save
            // derives it the same way, so a Populate followed by Save reads and writes the same
            // entry.
            int mode = LegendValues.GetMode(LegendMode);
            // The chained assignment gives the min and max labels the same unit text.
            this.label_MinUnit.Text = this.label_maxUnit.Text = LegendValues.GetUnit(LegendMode);
            // Values are shown with two decimals.
            this.textBox_Min.Text = ZENVELORHelper.UIHelper.WrapNumberToText(LegendValues.GetMinMaxRange(mode).Min, 2);
            this.textBox_Max.Text = ZENVELORHelper.UIHelper.WrapNumberToText(LegendValues.GetMinMaxRange(mode).Max, 2);
        }

        public virtual void Save()
        {
            int mode = LegendValues.GetMode(LegendMode);

            // Text that fails to parse is stored as 0. MinMaxRanges must already hold an entry at
            // this mode index.
            LegendValues.MinMaxRanges[mode].Min = ZENVELORHelper.UIHelper.Parse<double>(textBox_Min.Text, 0d);
            LegendValues.MinMaxRanges[mode].Max = ZENVELORHelper.UIHelper.Parse<double>(textBox_Max.Text, 0d);
        }

        public virtual void ArrangeControlsVertically()
        {
        }

        /// <summary>
        /// The base accepts every value for every mode, so overrides that need range checks must
        /// supply them.
        /// </summary>
        public virtual bool ValidateInput(double value, int mode)
        {
            return true;
        }

        /// <summary>
        /// The base ignores showLossGainControls. Overrides can use it.
        /// </summary>
        public virtual void SetMinMaxBoxsVisibility(bool showMixMaxControls, bool showLossGainControls)
        {
            // One flag shows or hides all six designer controls together, so the captions, unit
            // labels and boxes never get out of step.
            this.label11.Visible = this.label12.Visible = this.label_maxUnit.Visible = this.label_MinUnit.Visible = this.textBox_Max.Visible = this.textBox_Min.Visible = showMixMaxControls;
        }

        /// <summary>
        /// Solar_Radiation reuses the WindSpeed control, and Base and Shading reuse the Daylight
        /// one. For example, Daylight resolves to "ZENVELOR.Controls.DaylightGradientCtrl".
        /// </summary>
        public static LegendMinMaxCtrl GetControl(CalculationType calcType, LegendMode legendMode, bool visible = false)
        {
            if (calcType == CalculationType.SolarRadiation)
                calcType = CalculationType.WindSpeed;

            if (calcType == CalculationType.Base || calcType == CalculationType.Shading)
                calcType = CalculationType.Daylight;

            // Without an assembly name, Type.GetType searches only the calling assembly and
            // mscorlib, so subclasses must live in this assembly.
            Type type = Type.GetType(string.Format("ZENVELOR.Controls.{0}GradientCtrl", calcType));
            // This fallback lets a calculation type without its own GradientCtrl class still get
            // the plain min/max boxes.
            if (type == null)
                type = Type.GetType("ZENVELOR.Controls.LegendMinMaxCtrl");

            // Activator.CreateInstance needs a public parameterless constructor on the resolved
            // type, which this base class provides.
            LegendMinMaxCtrl ctrl = Activator.CreateInstance(type) as LegendMinMaxCtrl;

            // The cast yields null if the resolved type does not derive from LegendMinMaxCtrl, and
            // null is then returned.
            if (ctrl != null)
            {
                // These are set after construction because the constructor takes no arguments.
                // LegendValues is still left for the caller to assign before Populate.
                ctrl.LegendMode = legendMode;
                ctrl.Dock = DockStyle.Fill;
                ctrl.Visible = visible;
            }
            return ctrl;
        }

        #region Component Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The designer texts "0", "100" and "unit" show until Populate replaces them with the
        /// stored range and unit.
        /// </summary>
        private void InitializeComponent()
        {
            label_maxUnit = new Label();
            label_MinUnit = new Label();
            textBox_Max = new TextBox();
            label11 = new Label();
            label12 = new Label();
            textBox_Min = new TextBox();
            SuspendLayout();
            // 
            // label_maxUnit
            // 
            label_maxUnit.AutoSize = true;
            label_maxUnit.Location = new System.Drawing.Point(132, 38);
            label_maxUnit.Name = "label_maxUnit";
            label_maxUnit.Size = new System.Drawing.Size(24, 13);
            label_maxUnit.TabIndex = 44;
            label_maxUnit.Text = "unit";
            // 
            // label_MinUnit
            // 
            label_MinUnit.AutoSize = true;
            label_MinUnit.Location = new System.Drawing.Point(132, 9);
            label_MinUnit.Name = "label_MinUnit";
            label_MinUnit.Size = new System.Drawing.Size(24, 13);
            label_MinUnit.TabIndex = 43;
            label_MinUnit.Text = "unit";
            // 
            // textBox_Max
            // 
            textBox_Max.Location = new System.Drawing.Point(66, 35);
            textBox_Max.Name = "textBox_Max";
            textBox_Max.Size = new System.Drawing.Size(62, 20);
            textBox_Max.TabIndex = 42;
            textBox_Max.Text = "100";
            // 
            // label11
            // 
            label11.AutoSize = true;
            label11.Location = new System.Drawing.Point(2, 38);
            label11.Name = "label11";
            label11.Size = new System.Drawing.Size(60, 13);
            label11.TabIndex = 41;
            label11.Text = "Max Value:";
            // 
            // label12
            // 
            label12.AutoSize = true;
            label12.Location = new System.Drawing.Point(3, 9);
            label12.Name = "label12";
            label12.Size = new System.Drawing.Size(60, 13);
            label12.TabIndex = 39;
            label12.Text = "Min Value :";
            // 
            // textBox_Min
            // 
            textBox_Min.Location = new System.Drawing.Point(66, 7);
            textBox_Min.Name = "textBox_Min";
            textBox_Min.Size = new System.Drawing.Size(62, 20);
            textBox_Min.TabIndex = 40;
            textBox_Min.Text = "0";
            // 
            // LegendMinMaxCtrl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(label_maxUnit);
            Controls.Add(label_MinUnit);
            Controls.Add(textBox_Max);
            Controls.Add(label11);
            Controls.Add(label12);
            Controls.Add(textBox_Min);
            Name = "FacadeGradientMinMax";
            Size = new System.Drawing.Size(169, 63);
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
