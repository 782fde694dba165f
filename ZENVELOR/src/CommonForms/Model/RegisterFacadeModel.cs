/*
 * Property bag for the facade registration form. It holds the selection mode, surface
 * orientations, mesh length, naming inputs, highlight colour and flags that enable or show
 * controls.
 */
using ZENVELOR.CommonForms.ViewModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace ZENVELOR.CommonForms.Model
{
    public class RegisterFacadeModel
    {
        public ObservableCollection<string> SelectionType { get; set; }

        public string SelectedSlectionType { get; set; }

        public ObservableCollection<SurfaceOrient> SurfaceOrientType { get; set; }

        /// <summary>
        /// IsMeshLengthEnable sets whether this value can be edited.
        /// </summary>
        public double MeshLength { get; set; }

        public bool IsMeshLengthEnable { get; set; }

        public bool IsFacadeNameEnable { get; set; }

        public bool IsSelectEnable { get; set; }

        /// <summary>
        /// Kept separate from FacadeName, the name entered by the user.
        /// </summary>
        public string FacadePrefix { get; set; }

        public string FacadeName { get; set; }

        public Brush HighlightColor { get; set; }

        public string HintText { get; set; }

        public Visibility SelectionHintVisibility { get; set; }

        public string HighlightColorName { get; set; }

        /// <summary>
        /// Shows or hides the clear button.
        /// </summary>
        public Visibility ClearButtonVisibility { get; set; }
    }
}
