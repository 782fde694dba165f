/*
 * A dialog that lists building names alphabetically in a grid, each with a tick pre-set when the
 * name appears in the previously selected list. One button ticks or unticks every row at once, and
 * Save closes with DialogResult true. The choices stay in the public gd list.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SelreVel.View
{
    /// <summary>
    /// Interaktionslogik für SelectBuilding.xaml
    /// </summary>
    public partial class SelectBuilding : Window
    {
        /// <summary>
        /// Starts true, so an empty name list counts as all selected; it is cleared as soon as any
        /// unticked name is added.
        /// </summary>
        private bool hasAllSelected = true;
        public List<GridData> gd = new List<GridData>();
        public SelectBuilding(List<string> BuildingNames, List<string> PreviouslySelectedBuildings)
        {
            InitializeComponent();

            foreach (var bname in BuildingNames.OrderBy(x => x).ToList())
            {
                bool selected = PreviouslySelectedBuildings.Contains(bname);
                gd.Add(new GridData()
                {
                    BuildingName = bname,
                    IsSelected = selected
                });

                if (!selected)
                {
                    hasAllSelected = false;
                }
            }

            UpdateSelectAllBtnText();
            buildings.ItemsSource = gd;
        }

        private void SELLARIOButton_Save_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        public class GridData
        {
            public string BuildingName { get; set; }
            public bool IsSelected { get; set; }
        }

        private void SELLARIOButton_SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // Detaching and then reattaching ItemsSource makes the grid redraw, since GridData
            // raises no change notifications.
            buildings.ItemsSource = null;
            foreach (GridData gridData in gd)
            {
                // Uses the tracked flag, not each row's state; for example, with one of three rows
                // unticked the flag is false, so all three become ticked.
                gridData.IsSelected = !hasAllSelected;
            }

            buildings.ItemsSource = gd;
            hasAllSelected = !hasAllSelected;
            UpdateSelectAllBtnText();
        }

        private void UpdateSelectAllBtnText()
        {
            // The text names the action the next click will take.
            btnSelectAll.Text = hasAllSelected ? "Unselect All" : "Select All";
        }
    }
}
