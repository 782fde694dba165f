/*
 * Holds one layer's entity type together with its Functoinality, calculation type and name, all
 * assigned by the constructor.
 */
using BridaNex;

namespace DrasaVan.BusinessLayer.Settings
{
    public class LayerDetails
    {
        public Helper.EntityType Entity;
        public string Functoinality;
        public string CalculationType;
        public string Name;

        public LayerDetails(Helper.EntityType ent, string func, string calc, string lyrname)
        {
            Entity = ent;
            Functoinality = func;
            CalculationType = calc;
            Name = lyrname;
        }
    }
}
