using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SelreVel.Model
{
    /// <summary>
    /// State of the Manage Plan Views dialog that CreateLinkedPlanViewVM and CreatePlanViewVM bind to.
    /// </summary>
    public class CreatePlaneViewModel
    {
        public List<string> FloorPlans { get; set; }
        public string SelectedFloorPlan { get; set; }
        public double Tolerance { get; set; }
        public string Prefix { get; set; }
        public string SelectedLinkCount { get; set; }
        public bool EnablePrefixAndTolerance { get; set; }
        public ObservableCollection<GridData> GridViewData { get; set; }
        public ObservableCollection<GridData> DeleteGridViewData { get; set; }
    }

    /// <summary>
    /// One row of the level grids: the level (and plan view) name, its elevation as shown and in feet, and
    /// in ViewName the links or buildings it was found for.
    /// </summary>
    public class GridData
    {
        public string ViewName { get; set; }
        public string LevelName { get; set; }
        public string Elevation { get; set; }
        public double ElevitionInFeet { get; set; }
        public bool IsSelected { get; set; }
    }
}
