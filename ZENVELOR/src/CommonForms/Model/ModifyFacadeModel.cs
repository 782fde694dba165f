/*
 * Plain property bag for the facade modify form. It holds the facade list, the rename and edit
 * inputs, the highlight colour and the visibility of each panel. The class raises no change
 * notifications itself; only its ObservableCollection properties report adds and removes to bound
 * lists.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace ZENVELOR.CommonForms.Model
{
    public class ModifyFacadeModel
    {
        /// <summary>
        /// Each entry carries its own selection flag, so several facades can be marked at once.
        /// </summary>
        public ObservableCollection<SelectedFacade> FacadeNames { get; set; }

        public string SelectedFacade { get; set; }

        public string RenameFacade { get; set; }

        public double MeshLength { get; set; }

        public ObservableCollection<string> SelectionType { get; set; }

        /// <summary>
        /// Chosen from the values in SelectionType.
        /// </summary>
        public string SelectedSlectionType { get; set; }

        public string HighlightColorName { get; set; }

        public Brush HighlightColor { get; set; }

        /// <summary>
        /// Together with EditFormVisibility, this decides which of the two panels the form shows.
        /// </summary>
        public Visibility RenameFormVisibility { get; set; }

        public Visibility EditFormVisibility { get; set; }

        public string FacadeActionText { get; set; }

        public FacadeAction ActionType { get; set; }

        public bool IsMeshLengthEnable { get; set; }

        public string HintText { get; set; }

        public Visibility SelectionHintVisibility { get; set; }

        public ModifyFacadeModel()
        {
        }
    }

    /// <summary>
    /// A facade entry in the list. TotalPoint is a count stored with its name.
    /// </summary>
    public class SelectedFacade
    {
        public string FacadeName { get; set; }

        public bool IsSelected { get; set; }

        public int TotalPoint { get; set; }
    }
}
