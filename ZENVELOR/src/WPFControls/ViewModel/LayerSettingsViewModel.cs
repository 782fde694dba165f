using System.Collections.ObjectModel;
using System.Linq;
using ZENVELOR.UIBase;
using ZENVELOR.WPFControls.Model;
using DrasaVan.BusinessLayer.Settings;

namespace ZENVELOR.WPFControls.ViewModel
{
    /// <summary>
    /// The drawing layers that make up one layer group (LayerGroupSettings), for example the
    /// layers whose entities form the proposed group: add a layer by name, remove the selected one,
    /// and save the list back to the layer group settings.
    /// </summary>
    public class LayerSettingsViewModel : ViewModelBase
    {
        private readonly ZENVELORBase uiBase;
        private readonly LayerSettingsModel model = new LayerSettingsModel();

        public LayerSettingsViewModel(ZENVELORBase uiBase, string groupName, string displayTitle)
        {
            this.uiBase = uiBase;
            LayerGroupSettings.FileDir = uiBase.EntityBll.DocumentSettingsFolder;
            LayerGroupSettings.Load();
            var layers = LayerGroupSettings.Instance.GetLayersForGroup(groupName);
            model.LayersGroup = new LayersGroup { GroupName = groupName, Layers = layers };
            model.Layers = new ObservableCollection<string>(layers ?? Enumerable.Empty<string>());
            model.DisplayTitle = displayTitle;
            model.SelectedLayerIndex = -1;
        }

        public ObservableCollection<string> Layers { get { return model.Layers; } set { model.Layers = value; Changed(); } }
        public string SelectedLayer { get { return model.SelectedLayer; } set { model.SelectedLayer = value; Changed(); } }

        /// <summary>Adds a layer name once; blank names are ignored.</summary>
        public void AddLayer(string layerName)
        {
            if (string.IsNullOrWhiteSpace(layerName) || Layers.Contains(layerName.Trim()))
                return;
            Layers.Add(layerName.Trim());
        }

        public void RemoveSelectedLayer()
        {
            if (SelectedLayer != null)
                Layers.Remove(SelectedLayer);
        }

        /// <summary>Stores the list as the group's layers and writes the layer group settings.</summary>
        public void Save()
        {
            model.LayersGroup.Layers = Layers.ToList();
            LayerGroupSettings.Instance.SetLayersForGroup(model.LayersGroup.GroupName, model.LayersGroup.Layers);
            LayerGroupSettings.Update();
        }
    }
}
