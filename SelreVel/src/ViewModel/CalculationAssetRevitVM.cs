/*
 * Revit variant of the calculation asset view model: it hides the create-proposed option and shows
 * detect-interior, passing both clients to the base.
 */
using ZENVELOR.WPFControls.ViewModel;
using System.Windows;

namespace SelreVel.ViewModel
{
    internal class CalculationAssetRevitVM : CalculationAssetVM
    {
        public CalculationAssetRevitVM(ZENVELOR.Client.ConverterClient converterClient, ZENVELOR.UIBase.ZENVELORBase uiBase) : base(converterClient, uiBase)
        {
            this._showCreateProposed = Visibility.Collapsed;
            this._showDetectInterior = Visibility.Visible;
        }
    }
}
