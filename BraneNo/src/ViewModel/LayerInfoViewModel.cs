/*
 * Holds the layer list and derives the selected subset from each layer's IsSelected flag.
 */
using BraneNo.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace BraneNo.ViewModel
{
    public class LayerInfoViewModel
    {
        private ObservableCollection<LayerInfo> _LayerInfos;


        public LayerInfoViewModel()
        {

        }

        /// <summary>
        /// Builds a new list on every read, and throws if LayerInfos was never set, since the field
        /// starts null.
        /// </summary>
        public List<LayerInfo> SelectedLayerInfos => LayerInfos.Where(l => l.IsSelected).ToList();
        public ObservableCollection<LayerInfo> LayerInfos
        {
            get
            {
                return this._LayerInfos;
            }
            set
            {
                this._LayerInfos = value;
            }
        }
    }
}
