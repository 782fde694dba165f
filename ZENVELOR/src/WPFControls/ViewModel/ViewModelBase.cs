using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace ZENVELOR.WPFControls.ViewModel
{
    /// <summary>
    /// Base of the WPF view models: raises PropertyChanged for the bound views, and keeps the
    /// names of the optional controls a product shows (AddToVisibleControls).
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>True while no view listens to this view model.</summary>
        protected bool IsPropertyChangedNull => PropertyChanged == null;

        private readonly HashSet<string> visibleControls = new HashSet<string>();

        /// <summary>
        /// Override to name, with SetControlVisibility, the optional controls this product shows.
        /// </summary>
        public virtual void AddToVisibleControls() { }

        protected void SetControlVisibility(string controlName)
        {
            visibleControls.Add(controlName);
        }

        /// <summary>
        /// Visible for a control named in AddToVisibleControls, Collapsed for any other.
        /// </summary>
        public Visibility GetControlVisibility(string controlName)
        {
            return visibleControls.Contains(controlName) ? Visibility.Visible : Visibility.Collapsed;
        }

        protected void Changed([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Hands a view model to a view as its data context under the name ViewModel.
    /// </summary>
    public class ViewModelProxy<T> : ViewModelBase
    {
        public ViewModelProxy(T viewModel)
        {
            ViewModel = viewModel;
        }

        public T ViewModel { get; }
    }
}
