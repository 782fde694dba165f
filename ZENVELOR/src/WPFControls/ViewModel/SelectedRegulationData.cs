/*
 * Plain data holder that pairs a room group name with a room count and an entity type mode.
 */
using BridaNex;
using ZENVELOR.CommonForms.Model;

namespace ZENVELOR.WPFControls.ViewModel
{
    public class SelectedRegulationData 
    {
        public string RoomGroup
        {
            get; set;
        }

        public int RoomCount
        {
            get; set;
        }

        public EntityTypeMode EntityTypeMode
        {
            get; set;
        }
    }
}
