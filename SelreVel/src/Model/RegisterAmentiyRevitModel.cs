using System.Collections.ObjectModel;

namespace SelreVel.Model
{
    /// <summary>
    /// The amenity registration choices that RegisterAmenityRevitVM reads and writes.
    /// </summary>
    public class RegisterAmentiyRevitModel
    {
        public ObservableCollection<string> SelectionType { get; set; }
        public string SelectedSelectoinType { get; set; }
        public bool IsAmenityEnable { get; set; }
        public string AmenityName { get; set; }
    }
}
