/*
 * Shows a facade-registration view model that is passed in after construction, and clears that
 * model's facade highlighting when asked to save state.
 */
namespace ZENVELOR.CommonForms.View
{
  using ZENVELOR.CommonForms.ViewModel;
  using ZENVELOR.UIBase;
  using System.Windows;
  using System.Windows.Controls;
  using DravoVan;
  using ZENVELOR.CommonForms.Data;
  using ZENVELOR.Controls;
  using BridaNex;
  using DrasaVan.BusinessLayer.Settings;
  using ZENVELOR.WPFControls.View;

  /// <summary>
  /// Interaction logic for RegisterFacadeCtrl.xaml
  /// </summary>
  public partial class RegisterFacadeCtrl : UserControl
  {
    private RegisterFacadeVM registerFacadeVM;

    public RegisterFacadeCtrl(ZENVELORBase uiBase)
    {
      InitializeComponent();
    }

    public void LoadVM(RegisterFacadeVM vm)
    {
      this.DataContext = registerFacadeVM = vm;
    }

    public void SaveState()
    {
      // Does nothing until LoadVM has supplied a model; after that it resets the highlight on the
      // model's selected meshes.
      registerFacadeVM?.ResetFacadeHighlightColor(registerFacadeVM.selectedObjectMeshes);
    }
  }
}
