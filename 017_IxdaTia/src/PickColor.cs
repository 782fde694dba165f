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
            colorDialog1.ShowDialog();
            // PenIndex is the AutoCAD colour index. The dialog result is not checked, so the box
            // receives whatever colour the dialog holds when it closes.
            ExistingColorValue.Text = colorDialog1.Color.PenIndex.ToString();
        }
    }
}
