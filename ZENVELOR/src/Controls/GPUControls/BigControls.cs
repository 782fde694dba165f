using System.Drawing;
using System.Windows.Forms;

namespace ZENVELOR.Controls.GPUControls
{
    /// <summary>
    /// The check boxes, radio buttons and checked list of the GPU render panels (their designer
    /// code sets the larger fonts and colours).
    /// </summary>
    public class BigCheckBox : CheckBox { }

    public class BigRadioButton : RadioButton { }

    public class BigCheckedListBox : CheckedListBox { }

    /// <summary>
    /// Hour (0-23) and minute (0-59) pickers side by side, each with its label.
    /// </summary>
    public class HourMinuteCtrl : UserControl
    {
        public Label HourLabel { get; } = new Label { AutoSize = true, Text = "Hour:", Anchor = AnchorStyles.Left };
        public NumericUpDown Hour { get; } = new NumericUpDown { Minimum = 0, Maximum = 23, Width = 45 };
        public Label MinuteLabel { get; } = new Label { AutoSize = true, Text = "Min:", Anchor = AnchorStyles.Left };
        public NumericUpDown Minute { get; } = new NumericUpDown { Minimum = 0, Maximum = 59, Width = 45 };

        public HourMinuteCtrl()
        {
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };
            panel.Controls.AddRange(new Control[] { HourLabel, Hour, MinuteLabel, Minute });
            Controls.Add(panel);
        }

        public string HourLabelText { get { return HourLabel.Text; } set { HourLabel.Text = value; } }

        public string MinuteCtrlText { get { return MinuteLabel.Text; } set { MinuteLabel.Text = value; } }

        public int HourValue { get { return (int)Hour.Value; } set { Hour.Value = value; } }

        public int MinuteValue { get { return (int)Minute.Value; } set { Minute.Value = value; } }
    }
}
