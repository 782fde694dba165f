using System;
using System.Drawing;
using System.Windows.Forms;

namespace IxdaTia
{
    public partial class PickColor : System.Windows.Forms.Form
    {
        public PickColor()
        {
            InitializeComponent();
        }

        private void button_PickColor_Click(object sender, EventArgs e)
        {
            Autodesk.AutoCAD.Windows.ColorDialog colorDialog1 = new Autodesk.AutoCAD.Windows.ColorDialog();
            // A cancelled pick leaves the box as it was.
            if (colorDialog1.ShowDialog() != DialogResult.OK) return;
            // PenIndex is the AutoCAD colour index.
            ExistingColorValue.Text = colorDialog1.Color.PenIndex.ToString();
        }
    }
}
