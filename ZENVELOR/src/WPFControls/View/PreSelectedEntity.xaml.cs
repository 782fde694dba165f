/*
 * Wraps a preselection view model in a user control and relays its entity-received notifications
 * to the outside. The view model is taken from DataContext once the XAML content is loaded. Each
 * notification first runs the bound OnEntityReceivedCommand if it accepts the ID array, then
 * raises EntityRecived with the same array. The UIBase, FilterType and QueryMode setters store the
 * dependency property value and copy it onto the view model when DataContext holds a
 * PreSelectedEntityVM.
 */
using ZENVELOR.UIBase;
using ZENVELOR.WPFControls.CtrlEnum;
using ZENVELOR.WPFControls.ViewModel;
using ZENVELORHelper.WPFCustomControls;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZENVELOR.WPFControls.View
{
    /// <summary>
    /// Interaction logic for PreSelectedEntity.xaml
    /// </summary>
    public partial class PreSelectedEntity : UserControl
    {
        /// <summary>
        /// Commands that needs to be executed relating to the change event
        /// </summary>
        public static readonly DependencyProperty OnEntityReceivedCommandProperty = DependencyProperty.Register("OnEntityReceivedCommand", typeof(ICommand), typeof(PreSelectedEntity));
        /// <summary>
        /// These registrations pass no metadata, so they give null or the type's default and have
        /// no change callback; the CLR setters below do the forwarding to the view model.
        /// </summary>
        public static readonly DependencyProperty UIBaseProperty = DependencyProperty.Register("UIBase", typeof(ZENVELORBase), typeof(PreSelectedEntity));
        public static readonly DependencyProperty FilterTypeProperty = DependencyProperty.Register("FilterType", typeof(DrasaVan.DataAccessLayer.FilterType), typeof(PreSelectedEntity));
        public static readonly DependencyProperty QueryModeProperty = DependencyProperty.Register("QueryMode", typeof(PreselectionMode), typeof(PreSelectedEntity));
        public event EventHandler EntityRecived;
        public PreSelectedEntity()
        {
            InitializeComponent();

            // DataContext is read only after InitializeComponent, so the view model subscribed
            // here is whatever the XAML content leaves there.
            PreSelectedEntityVM viewModel = DataContext as PreSelectedEntityVM;
            
            // If DataContext is not a PreSelectedEntityVM, nothing is subscribed, so neither the
            // command nor EntityRecived ever fires.
            if (viewModel != null)
            {
                viewModel.EntitiyReceived += OnEntityReceived;
            }
        }

        public ICommand OnEntityReceivedCommand
        {
            get
            {
                return (ICommand)GetValue(OnEntityReceivedCommandProperty);
            }
            set
            {
                SetValue(OnEntityReceivedCommandProperty, value);
            }
        }

        /// <summary>
        /// Method that executes the logic which needs to be implemented for the "EntityRecived" event
        /// </summary>
        private void OnEntityReceived(object sender, ID[] entities)
        {         
            // The comparison to true skips the command both when none is bound and when CanExecute
            // rejects the entities.
            if (OnEntityReceivedCommand?.CanExecute(entities) == true)
            {
                OnEntityReceivedCommand.Execute(entities);
            }

            // This is raised whether or not a command ran, and only after it; Data carries the
            // same ID array the view model passed in.
            EntityRecived?.Invoke(this, new SELLARIOEventArgs() { Data = entities });
        }

        /// <summary>
        /// Gets or sets the UIBase.
        /// Needed to call certain under the hood logic (e.g. to select a control on the screen or to reset the preselection color)
        /// </summary>
        public ZENVELORBase UIBase
        {
            get
            {
                return (ZENVELORBase)GetValue(UIBaseProperty);
            }
            set
            {
                SetValue(UIBaseProperty, value);

                // The value is stored first, so the UIBase getter used below returns it; the copy
                // is skipped when DataContext is not a PreSelectedEntityVM.
                PreSelectedEntityVM viewModel = DataContext as PreSelectedEntityVM;

                if (viewModel != null)
                {
                    viewModel.UIBase = UIBase;
                }
            }
        }

        public DrasaVan.DataAccessLayer.FilterType FilterType
        {
            get
            { 
                return (DrasaVan.DataAccessLayer.FilterType)GetValue(FilterTypeProperty);
            }
            set
            {
                SetValue(FilterTypeProperty, value);

                PreSelectedEntityVM viewModel = DataContext as PreSelectedEntityVM;

                if (viewModel != null)
                {
                    viewModel.FilterType = FilterType;   
                }
            }
        }

        public PreselectionMode QueryMode
        {
            get
            {
                return (PreselectionMode)GetValue(QueryModeProperty);
            }
            set
            {
                SetValue(QueryModeProperty, value);

                PreSelectedEntityVM viewModel = DataContext as PreSelectedEntityVM;

                if (viewModel != null)
                {
                    // QueryMode maps onto the view model's SelectionMode, using the incoming value
                    // directly instead of reading it back.
                    viewModel.SelectionMode = value;
                }
            }
        }
    }
}
