/*
 * Holds one layer group with its layer names, a display title, and the current selection as both a
 * name and an index, which nothing here keeps consistent.
 */
namespace ZENVELOR.WPFControls.Model
{
    using System.Collections.ObjectModel;
    using DrasaVan.BusinessLayer.Settings;

    public class LayerSettingsModel
    {
        public LayersGroup LayersGroup { get; set; }

        public ObservableCollection<string> Layers { get; set; }

        public string DisplayTitle { get; set; }

        public string SelectedLayer { get; set; }
        public int SelectedLayerIndex { get; set; }
    }
}
