/*
 * Maps the stored DI legend mode to four radio buttons and back. Populate checks the button for
 * the mode held in LegendValues, then runs the shared CheckedChanged handler. That handler writes
 * the mode back, copies that mode's min/max range from the global DI legend settings, refreshes
 * the inherited min/max display and notifies MinMaxEvents listeners. SetMinMaxBoxsVisibility shows
 * the combined-result label and the first option only while the min/max boxes are hidden, and
 * ValidateInput rejects negative values.
 */
using System;
using System.Windows.Forms;
using BridaNex;
using ZENVELORHelper;
using DrasaVan.BusinessLayer.Settings;
using DravoVan;


namespace ZENVELOR.Controls
{
  /// <summary>
  /// Legend panel for daylight evaluations. Modes 0 to 3 follow the radio button order, and -1
  /// means no button is checked.
  /// </summary>
  internal class DIGradientCtrl : LegendMinMaxCtrl
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    public DIGradientCtrl()
    {
      InitializeComponent();
    }
    public override void Populate()
    {
      int mode;
      mode = LegendValues.GetMode(LegendMode);
      // Each assignment that changes a button raises CheckedChanged, so the handler can run
      // between these lines with an in-between mode, such as -1 right after the old button clears;
      // the last change settles it.
      this.radioButton_HoursSpace.Checked = (mode == 0);
      this.radioButton_LuxYear.Checked = (mode == 1);
      this.radioButton_HoursYear.Checked = (mode == 2);
      this.radioButton_HoursYearMin.Checked = (mode == 3);
      base.Populate();

      // Setting Checked to its current value raises no CheckedChanged, so the handler is called
      // directly to apply the mode and range and notify listeners.
      this.radioButton_DIMode_CheckedChanged(null, null);
    }

    public override void Save()
    {
      // No mode is written here because the CheckedChanged handler stores it in LegendValues on
      // each change.
      base.Save();

    }

    public override void SetMinMaxBoxsVisibility(bool showMixMaxControls, bool showLossGainControls)
    {
      base.SetMinMaxBoxsVisibility(showMixMaxControls, showLossGainControls);
      // label_CombinedResult sits where the min/max boxes are, so it and the HoursSpace option
      // show only while those boxes are hidden.
      this.label_CombinedResult.Visible = this.radioButton_HoursSpace.Visible = !showMixMaxControls;
    }

    /// <summary>
    /// The mode is ignored here. Only negative values are rejected, and zero passes.
    /// </summary>
    public override bool ValidateInput(double value, int mode)
    {
      if (value < 0)
      {
        MessageBox.Show("Value must be positive.");
        return false;
      }

      return true;
    }

    /// <summary>
    /// All four buttons share this handler, and a click raises it for both the button turned off
    /// and the one turned on, so one switch can notify listeners twice.
    /// </summary>
    private void radioButton_DIMode_CheckedChanged(object sender, EventArgs e)
    {
      int legendMode;
      if (radioButton_HoursSpace.Checked)
      {
        legendMode = 0;
      }
      else if (radioButton_LuxYear.Checked)
      {
        legendMode = 1;
      }
      else if (radioButton_HoursYear.Checked)
      {
        legendMode = 2;
      }
      else if (radioButton_HoursYearMin.Checked)
      {
        legendMode = 3;
      }
      else
      {
        legendMode = -1;
      }

      LegendValues.SetMode(LegendMode, legendMode);

      label_CombinedResult.Visible = (legendMode == 0);

      // The range for the chosen mode is copied from the global settings and replaces the local
      // one before base.Populate shows it. With mode -1 the local ranges stay as they are.
      CalculationTypeLegend calcTypeLegend =
                  LegendSettings.Instance.GetCalcTypeLegend(BridaNex.Helper.CalculationType.DI);
      if (legendMode != -1)
      {
        // For mode 2 only MinMaxRanges[2] is replaced, and the ranges of the other modes keep
        // their local values.
        LegendValues.MinMaxRanges[legendMode] = calcTypeLegend.LegendValues.GetMinMaxRange(legendMode);
      }

      base.Populate();

      // Listeners get the whole LegendValues after every mode change.
      args.Data = LegendValues;
      // args is inherited and not recreated here, so each notification sends the same object with
      // Data set again.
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


    /// <summary>
    /// Moves the inherited min/max boxes and labels down to y 141 to 172, below the four options,
    /// and places label_CombinedResult over that same area. LuxYear is checked by default.
    /// </summary>
    private void InitializeComponent()
    {
      this.radioButton_HoursSpace = new System.Windows.Forms.RadioButton();
      this.radioButton_LuxYear = new System.Windows.Forms.RadioButton();
      this.radioButton_HoursYear = new System.Windows.Forms.RadioButton();
      this.radioButton_HoursYearMin = new System.Windows.Forms.RadioButton();
      this.label_CombinedResult = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // label_maxUnit
      // 
      this.label_maxUnit.Location = new System.Drawing.Point(132, 172);
      // 
      // label_MinUnit
      // 
      this.label_MinUnit.Location = new System.Drawing.Point(132, 143);
      // 
      // textBox_Max
      // 
      this.textBox_Max.Location = new System.Drawing.Point(66, 169);
      // 
      // label11
      // 
      this.label11.Location = new System.Drawing.Point(2, 172);
      // 
      // label12
      // 
      this.label12.Location = new System.Drawing.Point(3, 143);
      // 
      // textBox_Min
      // 
      this.textBox_Min.Location = new System.Drawing.Point(66, 141);
      // 
      // radioButton_HoursSpace
      // 
      this.radioButton_HoursSpace.AutoSize = true;
      this.radioButton_HoursSpace.Location = new System.Drawing.Point(10, 15);
      this.radioButton_HoursSpace.Name = "radioButton_HoursSpace";
      this.radioButton_HoursSpace.Size = new System.Drawing.Size(162, 30);
      this.radioButton_HoursSpace.TabIndex = 46;
      this.radioButton_HoursSpace.Text = "Meets Criteria\r\n(Avg Over Space > Req Lux)\r\n";
      this.radioButton_HoursSpace.UseVisualStyleBackColor = true;
      this.radioButton_HoursSpace.Visible = false;
      this.radioButton_HoursSpace.CheckedChanged += new System.EventHandler(this.radioButton_DIMode_CheckedChanged);
      // 
      // radioButton_LuxYear
      // 
      this.radioButton_LuxYear.AutoSize = true;
      this.radioButton_LuxYear.Checked = true;
      this.radioButton_LuxYear.Location = new System.Drawing.Point(10, 49);
      this.radioButton_LuxYear.Name = "radioButton_LuxYear";
      this.radioButton_LuxYear.Size = new System.Drawing.Size(121, 17);
      this.radioButton_LuxYear.TabIndex = 47;
      this.radioButton_LuxYear.TabStop = true;
      this.radioButton_LuxYear.Text = "Lux (Avg Over Year)";
      this.radioButton_LuxYear.UseVisualStyleBackColor = true;
      this.radioButton_LuxYear.CheckedChanged += new System.EventHandler(this.radioButton_DIMode_CheckedChanged);
      // 
      // radioButton_HoursYear
      // 
      this.radioButton_HoursYear.AutoSize = true;
      this.radioButton_HoursYear.Location = new System.Drawing.Point(10, 77);
      this.radioButton_HoursYear.Name = "radioButton_HoursYear";
      this.radioButton_HoursYear.Size = new System.Drawing.Size(162, 17);
      this.radioButton_HoursYear.TabIndex = 48;
      this.radioButton_HoursYear.Text = "Hours (Over Year > Req Lux)";
      this.radioButton_HoursYear.UseVisualStyleBackColor = true;
      this.radioButton_HoursYear.CheckedChanged += new System.EventHandler(this.radioButton_DIMode_CheckedChanged);
      // 
      // radioButton_HoursYearMin
      // 
      this.radioButton_HoursYearMin.AutoSize = true;
      this.radioButton_HoursYearMin.Location = new System.Drawing.Point(10, 105);
      this.radioButton_HoursYearMin.Name = "radioButton_HoursYearMin";
      this.radioButton_HoursYearMin.Size = new System.Drawing.Size(182, 17);
      this.radioButton_HoursYearMin.TabIndex = 49;
      this.radioButton_HoursYearMin.Text = "Hours (Over Year > Req Lux Min)";
      this.radioButton_HoursYearMin.UseVisualStyleBackColor = true;
      this.radioButton_HoursYearMin.CheckedChanged += new System.EventHandler(this.radioButton_DIMode_CheckedChanged);
      // 
      // label_CombinedResult
      // 
      this.label_CombinedResult.AutoSize = true;
      this.label_CombinedResult.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.label_CombinedResult.Location = new System.Drawing.Point(7, 141);
      this.label_CombinedResult.Name = "label_CombinedResult";
      this.label_CombinedResult.Size = new System.Drawing.Size(238, 52);
      this.label_CombinedResult.TabIndex = 50;
      this.label_CombinedResult.Text = "0 = Meets None\r\n1 = Meets WLP Achieved Hour > Target Lux Min\r\n2 = Meets Achieved H" +
    "our > Target Lux\r\n3 = Meets Both\r\n";
      this.label_CombinedResult.Visible = false;
      // 
      // DIGradientCtrl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.Controls.Add(this.label_CombinedResult);
      this.Controls.Add(this.radioButton_HoursYearMin);
      this.Controls.Add(this.radioButton_HoursYear);
      this.Controls.Add(this.radioButton_LuxYear);
      this.Controls.Add(this.radioButton_HoursSpace);
      this.Name = "DIGradientCtrl";
      this.Size = new System.Drawing.Size(205, 315);
      this.Controls.SetChildIndex(this.textBox_Min, 0);
      this.Controls.SetChildIndex(this.label12, 0);
      this.Controls.SetChildIndex(this.label11, 0);
      this.Controls.SetChildIndex(this.textBox_Max, 0);
      this.Controls.SetChildIndex(this.label_MinUnit, 0);
      this.Controls.SetChildIndex(this.label_maxUnit, 0);
      this.Controls.SetChildIndex(this.radioButton_HoursSpace, 0);
      this.Controls.SetChildIndex(this.radioButton_LuxYear, 0);
      this.Controls.SetChildIndex(this.radioButton_HoursYear, 0);
      this.Controls.SetChildIndex(this.radioButton_HoursYearMin, 0);
      this.Controls.SetChildIndex(this.label_CombinedResult, 0);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    private System.Windows.Forms.RadioButton radioButton_HoursSpace;
    private System.Windows.Forms.RadioButton radioButton_LuxYear;
    private System.Windows.Forms.RadioButton radioButton_HoursYear;
    private System.Windows.Forms.RadioButton radioButton_HoursYearMin;
    private System.Windows.Forms.Label label_CombinedResult;
  }
}
