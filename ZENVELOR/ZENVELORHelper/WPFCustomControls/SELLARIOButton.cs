using System.Windows.Controls;

namespace ZENVELORHelper.WPFCustomControls
{
    /// <summary>The button the WPF dialogs use; it looks and behaves as a standard button.</summary>
    public class SELLARIOButton : Button
    {
        public SELLARIOButton()
        {
            MinWidth = 75;
            Padding = new System.Windows.Thickness(8, 2, 8, 2);
        }
    }
}
