using ZENVELOR.WPFControls.ViewModel;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace ZENVELOR.WPFControls
{
    /// <summary>
    /// View model for menu item controls.
    /// </summary>
    public class MenuItemVM : ViewModelBase
    {
        /// <summary>
        /// Gets/ sets the header.
        /// </summary>
        private string header;

        /// <summary>
        /// Gets/ sets the binding for the <see cref="ICommand"/>.
        /// </summary>
        public ICommand Command { get; set; }

        /// <summary>
        /// Gets/ sets the header.
        /// </summary>
        public string Header
        {
            // Only Header raises a change notification; changes to the other properties after
            // binding do not reach the view.
            get { return header; }
            set
            {
                // Changed is raised even when the new value equals the old one.
                header = value;
                Changed(nameof(Header));
            }
        }

        /// <summary>
        /// Gets/ sets the icon for the thumbnail.
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// Gets/ sets whether this is a seperator.
        /// </summary>
        public bool IsSeparator { get; set; }

        /// <summary>
        /// Gets/ sets the name for the menuItem.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets/ sets the list of <see cref="MenuItemVM"/>.
        /// </summary>
        public ObservableCollection<MenuItemVM> MenuItems { get; set; }
    }
}
