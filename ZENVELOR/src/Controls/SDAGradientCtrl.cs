/*
 * Edits the SDA legend range in one of two modes chosen by radio buttons: 0 for hours percent, 1
 * for lux. Changing mode stores it in LegendValues, reloads that mode's range from the SDA entry
 * in LegendSettings, reruns base.Populate and sends LegendValues to MinMaxEvents listeners. Save
 * checks the percent bounds in mode 0 before letting the base store the fields.
 */
using System;
using System.Windows.Forms;

using BridaNex;
using ZENVELORHelper;
using DrasaVan.BusinessLayer.Settings;
using DravoVan;

namespace ZENVELOR.Controls
{
  internal class SDAGradientCtrl : LegendMinMaxCtrl
  {
    private System.ComponentModel.IContainer components = null;

    public SDAGradientCtrl()
    {
      InitializeComponent();
    }
    public override void Populate()
    {
      int mode = LegendValues.GetMode(LegendMode);
      rdbtn_HrPercent.Checked = (mode == 0);
      rdbtn_lux.Checked = (mode == 1);

      // Setting Checked raises CheckedChanged only when the value changes, so the handler is
      // called directly to reload fields even when the mode is unchanged. A stored mode other than
      // 0 or 1 leaves both buttons unchecked and is treated as lux.
      radioButton_SDAMode_CheckedChanged(null, null);
    }

    public override void Save()
    {
      if (rdbtn_HrPercent.Checked)
      {
        double minValue = UIHelper.ParseAndCheckParameter(this.textBox_Min.Text, "percentage of hours", 0, 100);
        double maxValue = UIHelper.ParseAndCheckParameter(this.textBox_Max.Text, "percentage of hours", 0, 100);
        // A -1 result from either check ends Save before base.Save, so neither bound is stored.
        if (minValue == -1 || maxValue == -1)
        {
          return;
        }
      }

      base.Save();
    }

    public override bool ValidateInput(double value, int mode)
    {
      int percentageHoursMode = 2;

      // Mode 2 allows 0 to 100, and any other mode only rejects negatives, so 120 fails in mode 2
      // but passes in the others.
      if (mode == percentageHoursMode)
      {
        if (value < 0 || value > 100)
        {
          MessageBox.Show("Wrong percentage of hours value. Value must be between 0 and 100.");
          return false;
        }
      }
      else
      {
        if (value < 0)
        {
          MessageBox.Show("Value must be positive.");
          return false;
        }
      }

      return true;
    }

    private void radioButton_SDAMode_CheckedChanged(object sender, EventArgs e)
    {
      int legendMode;
      if (rdbtn_HrPercent.Checked)
      {
        legendMode = 0;
      }
      else
      {
        legendMode = 1;
      }

      CalculationTypeLegend calcTypeLegend =
            LegendSettings.Instance.GetCalcTypeLegend(BridaNex.Helper.CalculationType.SDA);

      LegendValues.SetMode(LegendMode, legendMode);
      // Overwrites this mode's range in LegendValues with the copy from LegendSettings before
      // base.Populate runs.
      LegendValues.MinMaxRanges[legendMode] = calcTypeLegend.LegendValues.GetMinMaxRange(legendMode);

      base.Populate();

      args.Data = LegendValues;
      MinMaxEvents.OnNotify(this, args);
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.rdbtn_lux = new System.Windows.Forms.RadioButton();
      this.rdbtn_HrPercent = new System.Windows.Forms.RadioButton();
      this.SuspendLayout();
      // 
      // label_maxUnit
      // 
      this.label_maxUnit.Location = new System.Drawing.Point(134, 116);
      // 
      // label_MinUnit
      // 
      this.label_MinUnit.Location = new System.Drawing.Point(134, 87);
      // 
      // textBox_Max
      // 
      this.textBox_Max.Location = new System.Drawing.Point(68, 113);
      // 
      // label11
      // 
      this.label11.Location = new System.Drawing.Point(4, 116);
      // 
      // label12
      // 
      this.label12.Location = new System.Drawing.Point(5, 87);
      // 
      // textBox_Min
      // 
      this.textBox_Min.Location = new System.Drawing.Point(68, 85);
      // 
      // rdbtn_lux
      // 
      this.rdbtn_lux.AutoSize = true;
      this.rdbtn_lux.Location = new System.Drawing.Point(8, 23);
      this.rdbtn_lux.Name = "rdbtn_lux";
      this.rdbtn_lux.Size = new System.Drawing.Size(42, 17);
      this.rdbtn_lux.TabIndex = 46;
      this.rdbtn_lux.TabStop = true;
      this.rdbtn_lux.Text = "Lux";
      this.rdbtn_lux.UseVisualStyleBackColor = true;
      this.rdbtn_lux.CheckedChanged += new System.EventHandler(this.radioButton_SDAMode_CheckedChanged);
      // 
      // rdbtn_HrPercent
      // 
      this.rdbtn_HrPercent.AutoSize = true;
      this.rdbtn_HrPercent.Location = new System.Drawing.Point(8, 0);
      this.rdbtn_HrPercent.Name = "rdbtn_HrPercent";
      this.rdbtn_HrPercent.Size = new System.Drawing.Size(64, 17);
      this.rdbtn_HrPercent.TabIndex = 47;
      this.rdbtn_HrPercent.TabStop = true;
      this.rdbtn_HrPercent.Text = "Hours %";
      this.rdbtn_HrPercent.UseVisualStyleBackColor = true;
      this.rdbtn_HrPercent.CheckedChanged += new System.EventHandler(this.radioButton_SDAMode_CheckedChanged);
      // 
      // SDAGradientCtrl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.rdbtn_HrPercent);
      this.Controls.Add(this.rdbtn_lux);
      this.Name = "SDAGradientCtrl";
      this.Size = new System.Drawing.Size(172, 154);
      this.Controls.SetChildIndex(this.textBox_Min, 0);
      this.Controls.SetChildIndex(this.label12, 0);
      this.Controls.SetChildIndex(this.label11, 0);
      this.Controls.SetChildIndex(this.textBox_Max, 0);
      this.Controls.SetChildIndex(this.label_MinUnit, 0);
      this.Controls.SetChildIndex(this.label_maxUnit, 0);
      this.Controls.SetChildIndex(this.rdbtn_lux, 0);
      this.Controls.SetChildIndex(this.rdbtn_HrPercent, 0);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    private System.Windows.Forms.RadioButton rdbtn_lux;
    private System.Windows.Forms.RadioButton rdbtn_HrPercent;
   }
}
