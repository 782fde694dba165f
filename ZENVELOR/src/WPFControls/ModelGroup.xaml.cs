/*
 * Provides a modal panel whose visibility is held in IsOpen, a bindable list of group names with
 * the chosen one in SelectedGroupToUpdate, and a SaveClick routed event. The close handler only
 * clears IsOpen. The save handler leaves every property alone and only raises SaveClick, so the
 * chosen group is read from SelectedGroupToUpdate rather than from the event arguments.
 */
using ZENVELORHelper.WPFCustomControls;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace ZENVELOR.WPFControls
{
    /// <summary>
    /// Interaction logic for ModelGroup.xaml.
    /// </summary>
    public partial class ModelGroup : UserControl
    {
        /// <summary>
        /// Direct routing means SaveClick does not bubble or tunnel, so only handlers attached to
        /// this ModelGroup through the SaveClick accessors or AddHandler receive it.
        /// </summary>
        public static readonly RoutedEvent SaveClickEvent = EventManager.RegisterRoutedEvent(nameof(SaveClick), RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(ModelGroup));

        public event RoutedEventHandler SaveClick
        {
            add { AddHandler(SaveClickEvent, value); }
            remove { RemoveHandler(SaveClickEvent, value); }
        }

        public ModelGroup()
        { InitializeComponent(); }

        /// <summary>
        /// Defaults to false, so the panel starts closed until a binding or caller sets it to true.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen",
                                                                                                typeof(bool),
                                                                                                typeof(ModelGroup),
                                                                                                new PropertyMetadata(false));

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        /// <summary>
        /// There is no default, so the combo box is empty until a list is assigned. The type is the
        /// one the view models hold GroupsToUpdate in, so their binding can assign it.
        /// </summary>
        public static readonly DependencyProperty GroupsToUpdateProperty = DependencyProperty.Register("GroupsToUpdate",
                                                                                                typeof(ObservableCollection<string>),
                                                                                                typeof(ModelGroup));

        public ObservableCollection<string> GroupsToUpdate
        {
            get { return (ObservableCollection<string>)GetValue(GroupsToUpdateProperty); }
            set { SetValue(GroupsToUpdateProperty, value); }
        }

        /// <summary>
        /// No default is registered, so the value is null until a selection is made or bound.
        /// </summary>
        public static readonly DependencyProperty SelectedGroupToUpdateProperty = DependencyProperty.Register("SelectedGroupToUpdate",
                                                                                                typeof(string),
                                                                                                typeof(ModelGroup));

        public string SelectedGroupToUpdate
        {
            get { return (string)GetValue(SelectedGroupToUpdateProperty); }
            set { SetValue(SelectedGroupToUpdateProperty, value); }
        }

        /// <summary>
        /// Closing only sets IsOpen to false, so GroupsToUpdate and SelectedGroupToUpdate keep
        /// their values for the next opening.
        /// </summary>
        private void ModalClose_Click(object sender, RoutedEventArgs e)
        { IsOpen = false; }

        private void SELLARIOButton_Click(object sender, RoutedEventArgs e)
        {
            // A null sender or null args turns the click into a no-op, and SaveClick is not
            // raised.
            if (sender == null || e == null)
            { return; }

            // The new args carry only the event identity and no data of their own.
            var newEventArgs = new RoutedEventArgs(SaveClickEvent);
            RaiseEvent(newEventArgs);
        }
    }
}
