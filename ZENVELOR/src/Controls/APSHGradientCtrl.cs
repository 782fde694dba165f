/*
 * Edits a legend's ratio bounds alongside the min and max fields inherited from LegendMinMaxCtrl.
 * Populate and Save each call the base first, then copy LegendValues.RatioMinMaxRange Min and Max
 * into or out of two text boxes.
 */
using System.Windows.Forms;

using BridaNex;
using ZENVELORHelper;
using DrasaVan.BusinessLayer.Settings;
using DravoVan;

namespace ZENVELOR.Controls
{
  internal class APSHGradientCtrl : LegendMinMaxCtrl
  {
    private System.ComponentModel.IContainer components = null;

    public APSHGradientCtrl()
    {
      InitializeComponent();
    }
    public override void Populate()
    {
      base.Populate();

      this.textBox_RatioMin.Text = UIHelper.WrapNumberToText(LegendValues.RatioMinMaxRange.Min, 2);
      this.textBox_RatioMax.Text = UIHelper.WrapNumberToText(LegendValues.RatioMinMaxRange.Max, 2);
    }

    public override void Save()
    {
      base.Save();

      // Min and Max are parsed independently, so nothing here keeps Min at or below Max.
      LegendValues.RatioMinMaxRange.Min = UIHelper.Parse<double>(this.textBox_RatioMin.Text,0);
      LegendValues.RatioMinMaxRange.Max = UIHelper.Parse<double>(this.textBox_RatioMax.Text, 0);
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
    /// Each SetChildIndex(…, 0) call moves a control to the front, so the last call leaves
    /// label_Both on top.
    /// </summary>
    private void InitializeComponent()
    {
      this.label_Both = new System.Windows.Forms.Label();
      this.label10 = new System.Windows.Forms.Label();
      this.textBox_RatioMax = new System.Windows.Forms.TextBox();
      this.label_RatioMaxUnit = new System.Windows.Forms.Label();
      this.textBox_RatioMin = new System.Windows.Forms.TextBox();
      this.label14 = new System.Windows.Forms.Label();
      this.label_RatioMinUnit = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // label_Both
      // 
      this.label_Both.AutoSize = true;
      this.label_Both.Location = new System.Drawing.Point(78, 81);
      this.label_Both.Name = "label_Both";
      this.label_Both.Size = new System.Drawing.Size(34, 13);
      this.label_Both.TabIndex = 49;
      this.label_Both.Text = "Pr/Ex";
      // 
      // label10
      // 
      this.label10.AutoSize = true;
      this.label10.Location = new System.Drawing.Point(3, 137);
      this.label10.Name = "label10";
      this.label10.Size = new System.Drawing.Size(60, 13);
      this.label10.TabIndex = 47;
      this.label10.Text = "Max Value:";
      // 
      // textBox_RatioMax
      // 
      this.textBox_RatioMax.Location = new System.Drawing.Point(67, 134);
      this.textBox_RatioMax.Name = "textBox_RatioMax";
      this.textBox_RatioMax.Size = new System.Drawing.Size(61, 20);
      this.textBox_RatioMax.TabIndex = 48;
      this.textBox_RatioMax.Text = "1";
      // 
      // label_RatioMaxUnit
      // 
      this.label_RatioMaxUnit.AutoSize = true;
      this.label_RatioMaxUnit.Location = new System.Drawing.Point(134, 137);
      this.label_RatioMaxUnit.Name = "label_RatioMaxUnit";
      this.label_RatioMaxUnit.Size = new System.Drawing.Size(0, 13);
      this.label_RatioMaxUnit.TabIndex = 51;
      // 
      // textBox_RatioMin
      // 
      this.textBox_RatioMin.Location = new System.Drawing.Point(67, 106);
      this.textBox_RatioMin.Name = "textBox_RatioMin";
      this.textBox_RatioMin.Size = new System.Drawing.Size(61, 20);
      this.textBox_RatioMin.TabIndex = 46;
      this.textBox_RatioMin.Text = "0";
      // 
      // label14
      // 
      this.label14.AutoSize = true;
      this.label14.Location = new System.Drawing.Point(3, 108);
      this.label14.Name = "label14";
      this.label14.Size = new System.Drawing.Size(60, 13);
      this.label14.TabIndex = 45;
      this.label14.Text = "Min Value :";
      // 
      // label_RatioMinUnit
      // 
      this.label_RatioMinUnit.AutoSize = true;
      this.label_RatioMinUnit.Location = new System.Drawing.Point(134, 108);
      this.label_RatioMinUnit.Name = "label_RatioMinUnit";
      this.label_RatioMinUnit.Size = new System.Drawing.Size(0, 13);
      this.label_RatioMinUnit.TabIndex = 50;
      // 
      // APSHGradientCtrl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.label_Both);
      this.Controls.Add(this.label10);
      this.Controls.Add(this.textBox_RatioMax);
      this.Controls.Add(this.label_RatioMaxUnit);
      this.Controls.Add(this.textBox_RatioMin);
      this.Controls.Add(this.label14);
      this.Controls.Add(this.label_RatioMinUnit);
      this.Name = "APSHGradientCtrl";
      this.Size = new System.Drawing.Size(169, 172);
      this.Controls.SetChildIndex(this.textBox_Min, 0);
      this.Controls.SetChildIndex(this.label12, 0);
      this.Controls.SetChildIndex(this.label11, 0);
      this.Controls.SetChildIndex(this.textBox_Max, 0);
      this.Controls.SetChildIndex(this.label_MinUnit, 0);
      this.Controls.SetChildIndex(this.label_maxUnit, 0);
      this.Controls.SetChildIndex(this.label_RatioMinUnit, 0);
      this.Controls.SetChildIndex(this.label14, 0);
      this.Controls.SetChildIndex(this.textBox_RatioMin, 0);
      this.Controls.SetChildIndex(this.label_RatioMaxUnit, 0);
      this.Controls.SetChildIndex(this.textBox_RatioMax, 0);
      this.Controls.SetChildIndex(this.label10, 0);
      this.Controls.SetChildIndex(this.label_Both, 0);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    private System.Windows.Forms.Label label_Both;
    private System.Windows.Forms.Label label10;
    private System.Windows.Forms.TextBox textBox_RatioMax;
    private System.Windows.Forms.Label label_RatioMaxUnit;
    private System.Windows.Forms.TextBox textBox_RatioMin;
    private System.Windows.Forms.Label label14;
    private System.Windows.Forms.Label label_RatioMinUnit;
  }
}
