/*
 * Hosts layer settings in a window whose data context is a view model built from the UI base,
 * group name and display title.
 */
using ZENVELOR.UIBase;
using ZENVELOR.WPFControls.ViewModel;
using System.Windows;

namespace ZENVELOR.WPFControls.View
{
    public partial class LayerSettings : Window
    {
        public LayerSettings(ZENVELORBase uiBase, string groupName, string displayTitle)
        {
            DataContext = new LayerSettingsViewModel(uiBase, groupName, displayTitle);
            InitializeComponent();
        }
    }
}
