/*
 * Plain data holder that pairs an entity type with a layer name and a selection flag.
 */
using DrasaVan.DataAccessLayer.Framework;

namespace BraneNo.Model
{
    public class LayerInfo
    {
        public string EntityType { set; get; }
        public string LayerName { set; get; }

        public bool IsSelected { set; get; }
    }
}
