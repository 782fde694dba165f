using System.Windows;
using SelreVel.ViewModel;

namespace SelreVel.View
{
    /// <summary>
    /// The Manage (Linked) Model Plan Views window; its work is done by the view model it is given.
    /// </summary>
    public partial class CreatePlanView : Window
    {
        public CreatePlanView(CreateLinkedPlanViewVM viewModel, string windowName)
        {
            InitializeComponent();
            Name = windowName;
            DataContext = viewModel;
        }
    }
}
