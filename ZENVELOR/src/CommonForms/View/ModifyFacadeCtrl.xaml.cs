/*
 * A WPF panel listing facades in a grid, driven by a ModifyFacadeVM supplied through LoadVM, which
 * also becomes the DataContext. Each Add, Remove or Rename button reads a facade name from its Tag
 * and switches the view model into that mode by toggling the edit and rename forms. Grid selection
 * changes ask the view model to highlight facades. Only SaveState checks for a missing view model,
 * so LoadVM must run before the control loads or takes input.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BridaNex;
using ZENVELOR.CommonForms.Model;
using ZENVELOR.CommonForms.ViewModel;
using ZENVELOR.UIBase;

namespace ZENVELOR.CommonForms.View
{
    /// <summary>
    /// Interaction logic for ModifyFacadeCtrl.xaml
    /// </summary>
    public partial class ModifyFacadeCtrl : UserControl
    {
        private ModifyFacadeVM modifyFacadeVM;

        public ModifyFacadeCtrl(ZENVELORBase uiBase)
        {
            InitializeComponent();
        }

        public void LoadVM(ModifyFacadeVM vm)
        {
            // One statement sets both, so bindings and handlers always share the same view model.
            DataContext = modifyFacadeVM = vm;
        }

        public void SaveState()
        {
            // Does nothing when no view model is loaded; otherwise re-applies highlight colours to
            // the view model's own selected meshes.
            modifyFacadeVM?.ChangeFacadeHighlightColorWrapper(modifyFacadeVM.selectedObjectMeshes);
        }

        public void ChangeGridHeight(double dialogHeight)
        {
            // Example: a dialog height of 700 exceeds 600, so the grid gets 500; at 550 it stays
            // at the 400 minimum.
            var margin = 200;
            var minHeight = (double)400;
            if (dialogHeight > minHeight + margin)
            {
                facadeGrid.Height = dialogHeight - margin;
            }
            else
            {
                facadeGrid.Height = minHeight;
            }
        }

        #region Event Handlers
        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            modifyFacadeVM.HighlightFacade();
   
        }
       
        private void AddFacade_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Clearing the selection first may raise SelectionChanged, re-running the
                // highlight before the mode switches.
                facadeGrid.UnselectAll();
                modifyFacadeVM.RenameFormVisibility = Visibility.Collapsed;
                var b = sender as Button;
                // The button's Tag carries the facade name; a non-string Tag gives null.
                modifyFacadeVM.SelectedFacade = b.Tag as string;
                modifyFacadeVM.EditFormVisibility = Visibility.Visible;
                modifyFacadeVM.FacadeActionText = "2. Add Faces";
                modifyFacadeVM.ActionType = FacadeAction.AddFace;
                // Emptied so faces picked for this action start from nothing.
                modifyFacadeVM.selectedObjectMeshes.Clear();
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, leaving the view model partly updated.
                Helper.Logger.Log(ex);
            }
        }

        private void RemoveFacade_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                facadeGrid.UnselectAll();
                modifyFacadeVM.RenameFormVisibility = Visibility.Collapsed;
                var b = sender as Button;
                modifyFacadeVM.SelectedFacade = b.Tag as string;
                modifyFacadeVM.EditFormVisibility = Visibility.Visible;
                modifyFacadeVM.FacadeActionText = "2. Remove Faces";
                modifyFacadeVM.ActionType = FacadeAction.RemoveFace;
                modifyFacadeVM.selectedObjectMeshes.Clear();

            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
            }    
        }

        private void RenameFacade_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                facadeGrid.UnselectAll();
                var b = sender as Button;
                // The rename text starts as the current facade name.
                modifyFacadeVM.SelectedFacade = modifyFacadeVM.RenameFacade = b.Tag as string;
                modifyFacadeVM.EditFormVisibility = Visibility.Collapsed;
                modifyFacadeVM.RenameFormVisibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
            }
        }

        private void SELLARIOButton_SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // Selecting every row raises SelectionChanged, so highlighting follows.
            facadeGrid.SelectAll();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control re-enters the visual tree, resetting the
            // status each time.
            modifyFacadeVM.ResetStatusText();
        }
        #endregion
    }
}
