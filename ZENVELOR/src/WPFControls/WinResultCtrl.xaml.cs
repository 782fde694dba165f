/*
 * Shows window results through one WinResultViewModel created with the control and set as its
 * DataContext, and PopulateWindowData hands a window list to that view model's InitializeData.
 */
using ZENVELOR.WPFControls.ViewModel;
using System.Collections.Generic;
using System.Windows.Controls;

namespace ZENVELOR.WPFControls
{
    /// <summary>
    /// Interaction logic for WinResultCtrl.xaml.
    /// </summary>
    public partial class WinResultCtrl : UserControl
    {
        /// <summary>
        /// The window VM.
        /// </summary>
        private WinResultViewModel _winResultViewModel = new WinResultViewModel();

        public WinResultCtrl()
        {
            InitializeComponent();

            // This is set after InitializeComponent, and the markup's bindings resolve against
            // this view model.
            DataContext = _winResultViewModel;
        }

        public void PopulateWindowData(List<DrasaVan.DataAccessLayer.Framework.Window> windows)
        {
            _winResultViewModel.InitializeData(windows);
        }
    }
}
