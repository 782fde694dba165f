using System.Windows;
using System.Windows.Controls;

namespace ZENVELORHelper.WPFCustomControls
{
    /// <summary>The check box the WPF dialogs use; it looks and behaves as a standard check box.</summary>
    public class SELLARIOCheckBox : CheckBox
    {
        public SELLARIOCheckBox()
        {
            VerticalContentAlignment = VerticalAlignment.Center;
        }
    }
}
