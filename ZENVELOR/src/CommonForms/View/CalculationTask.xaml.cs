/*
 * Code-behind that builds its own CalculationTaskVM from the base object and calculation service,
 * then relays grid, RegCalc, button and menu events to it. Row handlers read the clicked row from
 * the source control's DataContext and act only when it is a TaskDetails, while the RegCalc
 * handlers pass that control's SelectedData. Every handler except the grid selection handler wraps
 * its work in try/catch and logs failures through Logger.Log, so an error is recorded and not
 * propagated.
 */
using ZENVELOR.UIBase;
using ZENVELOR.WPFControls;
using ZENVELOR.WPFControls.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using BridaNex;
using ZENVELOR.CommonForms.Service;
using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;

namespace ZENVELOR.CommonForms.View
{
    /// <summary>
    /// Interaction logic for CalculationTask.xaml
    /// </summary>
    public partial class CalculationTask : UserControl
    {
        protected ZENVELORBase uiBase;
        private readonly CalculationTaskVM _vm;

        public CalculationTask(ZENVELORBase uiBase, CalculationService calculationService)
        {
            this.uiBase = uiBase;
            _vm = new CalculationTaskVM(uiBase, calculationService);
            // The DataContext is set before InitializeComponent, so bindings declared in the XAML
            // find the view model as soon as they are created.
            this.DataContext = _vm;
            InitializeComponent();
        }

        private void gridTask_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Delegates straight to the view model; no selection data is read here.
            _vm.TaskSelectionChanged();
        }

        private void RegCalc_AddClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (e.Source != null)
                {
                    // The routed event's Source is the RegCalc that raised the click, and its
                    // SelectedData is what gets added to the list.
                    var reg = e.Source as RegCalc;
                    _vm.AddToList(reg.SelectedData);
                }
            }
            catch (Exception exApp)
            {
                // Failures are logged with an empty message and the default category and are not
                // rethrown.
                Logger.Log(exApp, "", default(LogCategory));
            }
        }

        private void RegCalc_RemoveClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (e.Source != null)
                {
                    var reg = e.Source as RegCalc;
                    // Mirrors the add handler, passing the same SelectedData property for removal.
                    _vm.RemoveFromList(reg.SelectedData);
                }
            }
            catch (Exception exApp)
            {
                Logger.Log(exApp, "", default(LogCategory));
            }
        }

        private void BtnDeleteRow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Inside a grid row the button inherits the row item as its DataContext, which
                // identifies the row to delete.
                var dgCurrentRow = ((Button)e.Source).DataContext;
                if (dgCurrentRow != null)
                {
                    var currentRow = dgCurrentRow as TaskDetails;
                    if (currentRow != null)
                    {
                        _vm.RemoveCurrentRow(currentRow);
                    }
                }
            }
            catch (Exception exApp)
            {
                Logger.Log(exApp, "", default(LogCategory));
            }
        }

        private void MIEditGroup_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var dgCurrentRow = ((MenuItem)e.Source).DataContext;
                if (dgCurrentRow != null)
                {
                    var currentRow = dgCurrentRow as TaskDetails;
                    if (currentRow != null)
                    {
                        // ROL Spot rows are rejected with a stop message, and the view model is
                        // never asked to update them.
                        if(currentRow.CalculationType == CalculationType.ROLSpot)
                        {
                            MessageBox.Show("Model group cannot be modified for ROL Spot calculation.", "Run Calculation", MessageBoxButton.OK, MessageBoxImage.Stop);
                            return;
                        }
                        _vm.UpdateCurrentRow(currentRow);
                    }
                }
            }
            catch (Exception exApp)
            {
                Logger.Log(exApp, "", default(LogCategory));
            }
        }

        private void MIDeleteRow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same removal path as the row button, reached from the context menu instead.
                var dgCurrentRow = ((MenuItem)e.Source).DataContext;
                if (dgCurrentRow != null)
                {
                    var currentRow = dgCurrentRow as TaskDetails;
                    if (currentRow != null)
                    {
                        _vm.RemoveCurrentRow(currentRow);
                    }
                }
            }
            catch (Exception exApp)
            {
                Logger.Log(exApp, "", default(LogCategory));
            }
        }

        private void ModalClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closing is done by clearing the view model's IsModelOpen flag; no control is
                // changed here.
                _vm.IsModelOpen = false;
            }
            catch (Exception exApp)
            {
                Logger.Log(exApp, "", default(LogCategory));
            }
        }

        private void ModelGroup_SaveClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Saving the model group is left wholly to the view model; this handler only adds
                // a specific log message on failure.
                _vm.UpdateModelGroup();
            }
            catch (Exception exApp)
            {
                Logger.Log(exApp, "Error occurred ModelGroup Save", default(LogCategory));
            }
        }
    }
}
