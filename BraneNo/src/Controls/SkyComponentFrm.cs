/*
 * Reads four angles in degrees from text fields, converts them to radians and computes a sky
 * component for the sky luminance type and plane orientation chosen in two combo boxes. Two
 * diagram objects come from SkyIlluminanceFactory: the main one is picked by GetDiagramType and a
 * reference one by GetBaseSky, both from the current combo selections. Load fills whole-sky
 * default angles and selects the first item of each combo, so the first Calc works without any
 * typing. The result is shown with four decimals in a text box that only displays it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BridaNex;
using DrasaVan.BusinessLayer.DiagramType;

namespace BraneNo.Controls
{
    /// <summary>
    /// Computes the sky component for a sky defined by plan angles and elevation angles, using a
    /// chosen sky luminance type and plane orientation.
    /// </summary>
    public class SkyComponentFrm : Form
    {
        private IContainer components;
        private Label label1;
        private ComboBox comboBox_SkyIllum;
        private ComboBox comboBox_PlanOrientation;
        private Label label2;
        private Label label4;
        /// <summary>
        /// These four text boxes hold angles in degrees exactly as typed. They are parsed again on
        /// every Calc click, and nothing is stored between clicks.
        /// </summary>
        private TextBox txt_PlanR;
        private Label label5;
        private TextBox txt_PlanL;
        private Label label3;
        /// <summary>
        /// This box is disabled in InitializeComponent, so the user cannot edit the shown result.
        /// </summary>
        private TextBox textBox1;
        private Button button_Calc;
        private Label label6;
        private TextBox txt_ElevL;
        private Label label7;
        private TextBox txt_ElevH;

        public SkyComponentFrm()
        {
            InitializeComponent();
        }

        private void button_Calc_Click(object sender, EventArgs e)
        {
            // Each variable is named after a different field than the one it reads. The
            // ElevL/ElevH values go into the plangle variables, and the PlanL/PlanR values go into
            // the angle variables.
            double plangleL;
            // TryParse leaves the value at 0 on bad input, so empty or invalid fields count as 0
            // degrees.
            double.TryParse(txt_ElevL.Text, out plangleL);
            double plangleR;
            double.TryParse(txt_ElevH.Text, out plangleR);
            double angleL;
            double.TryParse(txt_PlanL.Text, out angleL);
            double angleR;
            double.TryParse(txt_PlanR.Text, out angleR);
            // The inputs are in degrees and the factory objects work in radians. For example, 90
            // becomes π/2.
            angleL = Helper.ToRadian(angleL);
            angleR = Helper.ToRadian(angleR); 
            plangleL = Helper.ToRadian(plangleL);
            plangleR = Helper.ToRadian(plangleR);
            // Both selector methods read the combos at click time, so changing a combo takes
            // effect on the next Calc without resetting anything. Both diagrams are created with
            // the same 800, 640 and 1 arguments.
            var main = SkyIlluminanceFactory.CreateByDiagramType(GetDiagramType(), 800, 640, 1);
            var basis = SkyIlluminanceFactory.CreateByDiagramType(GetBaseSky(), 800, 640, 1);
            main.CalcIlluminance(plangleL, plangleR, angleL, angleR);
            // The reference sky is computed over the full hemisphere. This uses elevations from 0
            // to π/2 and plan angles from +π/2 to −π/2, which match the defaults set on Load.
            basis.CalcIlluminance(0, Math.PI / 2, Math.PI / 2, -Math.PI / 2);
            // The argument order here differs from CalcIlluminance above, and the elevations are
            // passed high first.
            var result = main.CalcSkyComponent(angleL,angleR,plangleR,plangleL);
            // F4 rounds to four decimals. For example, a result of 0.123456 is shown as 0.1235.
            this.textBox1.Text = string.Format("{0:F4}",result);
        }

        /// <summary>
        /// Maps the combo indices to the base sky type. Any other combination falls back to
        /// CIE_Overcast_1.
        /// </summary>
        private Helper.Diagram_Type GetBaseSky()
        {
            // Combo indices are compared directly with enum values, so the item order in the
            // combos must match the order of Diagram_Type and PlaneOrientation.
            if (comboBox_SkyIllum.SelectedIndex == (int)Helper.Diagram_Type.CIE_Uniform
                && this.comboBox_PlanOrientation.SelectedIndex == (int)Helper.PlaneOrientation.HORIZONTAL)
                return Helper.Diagram_Type.CIE_Uniform;

            // A vertical plane keeps the horizontal base sky of the same luminance type. Only
            // GetDiagramType switches to a vertical diagram.
            if (comboBox_SkyIllum.SelectedIndex == (int)Helper.Diagram_Type.CIE_Uniform
                && this.comboBox_PlanOrientation.SelectedIndex == (int)Helper.PlaneOrientation.VERTICALTOWIN)
                return Helper.Diagram_Type.CIE_Uniform;

            if (comboBox_SkyIllum.SelectedIndex == (int)Helper.Diagram_Type.CIE_Overcast_1
                && this.comboBox_PlanOrientation.SelectedIndex == (int)Helper.PlaneOrientation.HORIZONTAL)
                return Helper.Diagram_Type.CIE_Overcast_1;

            if (comboBox_SkyIllum.SelectedIndex == (int)Helper.Diagram_Type.CIE_Overcast_1
                && this.comboBox_PlanOrientation.SelectedIndex == (int)Helper.PlaneOrientation.VERTICALNOWIN)
                return Helper.Diagram_Type.CIE_Overcast_1;
            // A SelectedIndex of -1, or an orientation index that matches none of the tests above,
            // also ends here.
            return Helper.Diagram_Type.CIE_Overcast_1;
        }

        /// <summary>
        /// This works like GetBaseSky, except that vertical combinations pick the vertical diagram
        /// types. Unmatched combinations fall back to VERTICALOVERCAST_1.
        /// </summary>
        private Helper.Diagram_Type GetDiagramType()
        {
            if (comboBox_SkyIllum.SelectedIndex == (int)Helper.Diagram_Type.CIE_Uniform
                && this.comboBox_PlanOrientation.SelectedIndex == (int)Helper.PlaneOrientation.HORIZONTAL)
                return Helper.Diagram_Type.CIE_Uniform;

            // The uniform test checks VERTICALTOWIN, while the overcast test below checks
            // VERTICALNOWIN. To reach a vertical diagram, the orientation combo index must equal
            // the value that the test for that sky uses.
            if (comboBox_SkyIllum.SelectedIndex == (int)Helper.Diagram_Type.CIE_Uniform
                && this.comboBox_PlanOrientation.SelectedIndex == (int)Helper.PlaneOrientation.VERTICALTOWIN)
                return Helper.Diagram_Type.VERTICALUNIT;

            if (comboBox_SkyIllum.SelectedIndex == (int)Helper.Diagram_Type.CIE_Overcast_1
                && this.comboBox_PlanOrientation.SelectedIndex == (int)Helper.PlaneOrientation.HORIZONTAL)
                return Helper.Diagram_Type.CIE_Overcast_1;

            if (comboBox_SkyIllum.SelectedIndex == (int)Helper.Diagram_Type.CIE_Overcast_1
                && this.comboBox_PlanOrientation.SelectedIndex == (int)Helper.PlaneOrientation.VERTICALNOWIN)
                return Helper.Diagram_Type.VERTICALOVERCAST_1;
            // An unmatched pair gives the vertical overcast diagram here, while the fallback in
            // GetBaseSky is the horizontal CIE_Overcast_1.
            return Helper.Diagram_Type.VERTICALOVERCAST_1;
        }

        private void SkyComponentFrm_Load(object sender, EventArgs e)
        {
            // The defaults describe the whole sky. Elevation low stays empty, so it parses as 0.
            this.txt_ElevH.Text = (90.0).ToString("F1");
            this.txt_PlanL.Text = (90.0).ToString("F1");
            this.txt_PlanR.Text = (-90.0).ToString("F1");
            // Setting these indices starts no calculation, because the combos have no change
            // handlers. A result appears only after Calc is clicked.
            this.comboBox_SkyIllum.SelectedIndex = 0;
            this.comboBox_PlanOrientation.SelectedIndex = 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.comboBox_SkyIllum = new ComboBox();
            this.comboBox_PlanOrientation = new ComboBox();
            this.label2 = new Label();
            this.label4 = new Label();
            this.txt_PlanR = new TextBox();
            this.label5 = new Label();
            this.txt_PlanL = new TextBox();
            this.label3 = new Label();
            this.textBox1 = new TextBox();
            this.button_Calc = new Button();
            this.label6 = new Label();
            this.txt_ElevL = new TextBox();
            this.label7 = new Label();
            this.txt_ElevH = new TextBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(13, 13);
            this.label1.Name = "label1";
            this.label1.Size = new Size(155, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Sky luminance distribution type:";
            // 
            // comboBox_SkyIllum
            // 
            this.comboBox_SkyIllum.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_SkyIllum.FormattingEnabled = true;
            this.comboBox_SkyIllum.Items.AddRange(new object[] { "CIE Uniform sky", "CIE Overcast sky" });
            this.comboBox_SkyIllum.Location = new Point(13, 30);
            this.comboBox_SkyIllum.Name = "comboBox_SkyIllum";
            this.comboBox_SkyIllum.Size = new Size(155, 21);
            this.comboBox_SkyIllum.TabIndex = 1;
            // 
            // comboBox_PlanOrientation
            // 
            this.comboBox_PlanOrientation.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_PlanOrientation.FormattingEnabled = true;
            this.comboBox_PlanOrientation.Items.AddRange(new object[] { "Horizontal\t", "Vertical" });
            this.comboBox_PlanOrientation.Location = new Point(13, 70);
            this.comboBox_PlanOrientation.Name = "comboBox_PlanOrientation";
            this.comboBox_PlanOrientation.Size = new Size(155, 21);
            this.comboBox_PlanOrientation.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(13, 54);
            this.label2.Name = "label2";
            this.label2.Size = new Size(86, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Plane orientation";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(47, 151);
            this.label4.Name = "label4";
            this.label4.Size = new Size(83, 13);
            this.label4.TabIndex = 21;
            this.label4.Text = "Plan angle right:";
            // 
            // txt_PlanR
            // 
            this.txt_PlanR.Location = new Point(157, 148);
            this.txt_PlanR.Name = "txt_PlanR";
            this.txt_PlanR.Size = new Size(94, 20);
            this.txt_PlanR.TabIndex = 20;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(47, 125);
            this.label5.Name = "label5";
            this.label5.Size = new Size(77, 13);
            this.label5.TabIndex = 19;
            this.label5.Text = "Plan angle left:";
            // 
            // txt_PlanL
            // 
            this.txt_PlanL.Location = new Point(157, 122);
            this.txt_PlanL.Name = "txt_PlanL";
            this.txt_PlanL.Size = new Size(94, 20);
            this.txt_PlanL.TabIndex = 18;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(15, 287);
            this.label3.Name = "label3";
            this.label3.Size = new Size(84, 13);
            this.label3.TabIndex = 17;
            this.label3.Text = "Sky component:";
            // 
            // textBox1
            // 
            this.textBox1.Enabled = false;
            this.textBox1.Location = new Point(157, 284);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new Size(94, 20);
            this.textBox1.TabIndex = 16;
            // 
            // button_Calc
            // 
            this.button_Calc.Location = new Point(157, 337);
            this.button_Calc.Name = "button_Calc";
            this.button_Calc.Size = new Size(94, 23);
            this.button_Calc.TabIndex = 15;
            this.button_Calc.Text = "Calc";
            this.button_Calc.UseVisualStyleBackColor = true;
            this.button_Calc.Click += new EventHandler(this.button_Calc_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(10, 224);
            this.label6.Name = "label6";
            this.label6.Size = new Size(120, 13);
            this.label6.TabIndex = 14;
            this.label6.Text = "Sky Elevation angle low";
            // 
            // txt_ElevL
            // 
            this.txt_ElevL.Location = new Point(157, 221);
            this.txt_ElevL.Name = "txt_ElevL";
            this.txt_ElevL.Size = new Size(94, 20);
            this.txt_ElevL.TabIndex = 13;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new Point(10, 186);
            this.label7.Name = "label7";
            this.label7.Size = new Size(127, 13);
            this.label7.TabIndex = 12;
            this.label7.Text = "Sky Elevation angle high:";
            // 
            // txt_ElevH
            // 
            this.txt_ElevH.Location = new Point(157, 183);
            this.txt_ElevH.Name = "txt_ElevH";
            this.txt_ElevH.Size = new Size(94, 20);
            this.txt_ElevH.TabIndex = 11;
            // 
            // SkyComponentFrm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(263, 379);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.txt_PlanR);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txt_PlanL);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.button_Calc);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.txt_ElevL);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.txt_ElevH);
            this.Controls.Add(this.comboBox_PlanOrientation);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.comboBox_SkyIllum);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Name = "SkyComponentFrm";
            this.Text = "SkyComponentFrm";
            this.TopMost = true;
            this.Load += new EventHandler(this.SkyComponentFrm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
