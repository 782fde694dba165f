/*
 * Hosts a WindowFactorsVM built from the window passed at construction and made the data context,
 * so the XAML bindings read and write that view model. SetDetail and GetDetail only pass windows
 * through to the view model, which does all the loading and writing back.
 */
using ZENVELOR.WPFControls.ViewModel.WindowProperties;
using DrasaVan.DataAccessLayer.Framework;
using System.Windows;
using System.Windows.Controls;
using Window = DrasaVan.DataAccessLayer.Framework.Window;

namespace ZENVELOR.WPFControls.View.WindowProperties
{
    /// <summary>
    /// Interaction logic for WindowFactorsControl.xaml
    /// </summary>
    public partial class WindowFactorsControl : UserControl
    {
        private WindowFactorsVM windowFactorsVM;

        public WindowFactorsControl(Window win)
        {
            InitializeComponent();
            windowFactorsVM = new WindowFactorsVM(win);
            this.DataContext = windowFactorsVM;
        }

        public void SetDetail(Window currentWindow, Window referenceWindow = null)
        {
            windowFactorsVM.SetDetail(currentWindow, referenceWindow);
        }

        public void GetDetail(Window win)
        {
            windowFactorsVM.GetDetail(win);
        }
    }
}
