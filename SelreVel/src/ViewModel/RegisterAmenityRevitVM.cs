/*
 * Holds the state of an amenity registration form, keeping each value in a
 * RegisterAmentiyRevitModel and raising Changed after each set so bindings refresh. The selection
 * choices Solid Face, Floor and Mass are given to the model as the same collection instance, so
 * changes made through either reference are seen by both.
 */
using BridaNex;
using SelreVel.Events;
using SelreVel.Model;
using ZENVELOR.UIBase;
using ZENVELOR.WPFControls.ViewModel;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using System.Collections.ObjectModel;
using static SelreVel.UIBase.RevitUI;

namespace SelreVel.ViewModel
{
    public class RegisterAmenityRevitVM : ViewModelBase
    {
        RegisterAmentiyRevitModel _model;

        public ObservableCollection<string> SelectionType = new ObservableCollection<string>()
        {
            "Solid Face",
            "Floor",
            "Mass"
        };

        public RegisterAmenityRevitVM()
        {
            _model = new RegisterAmentiyRevitModel() { SelectionType = this.SelectionType };
        }

        public string SelectedSelectoinType
        {
            get { return _model.SelectedSelectoinType; }
            // Changed is raised even when the new value equals the old one.
            set { _model.SelectedSelectoinType = value; Changed(nameof(SelectedSelectoinType)); }
        }

        public bool IsAmenityEnable
        {
            get => _model.IsAmenityEnable;
            set { _model.IsAmenityEnable = value; Changed(nameof(IsAmenityEnable)); }

        }
        public string AmenityName
        {
            get => _model.AmenityName;
            set { _model.AmenityName = value; Changed(nameof(AmenityName)); }
        }
    }

}
