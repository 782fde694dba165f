/*
 * Hosts a calculation asset view bound to a view model supplied by the caller, and keeps the log
 * text box scrolled to its end as text arrives.
 */
using System.Windows.Controls;
using ZENVELOR.UIBase;
using ZENVELOR.WPFControls.ViewModel;

namespace ZENVELOR.CommonForms.View
{
    /// <summary>
    /// Interaction logic for CalculationAsset.xaml
    /// </summary>
    public partial class CalculationAsset : UserControl
    {
        protected ZENVELORBase uiBase;
        public CalculationAsset(ZENVELORBase uiBase, CalculationAssetVM calculationAssetVM)
        {
            this.uiBase = uiBase;
            InitializeComponent();
            this.DataContext = calculationAssetVM;
        }

        private void TextBoxLog_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Runs on every text change, so the newest log text stays in view without the user
            // scrolling.
            TextBoxLog.ScrollToEnd();
        }
    }
}
