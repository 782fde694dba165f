using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;

namespace ZENVELOR.WriteResults
{
    /// <summary>
    /// The BREEAM daylight illuminance grid keeps, for either group, the criteria met (0 to 3) in
    /// slot 5, the mean lux in slot 2 and the hours over the target and the minimum lux in slots
    /// 3 and 4 (DIBREEAMPostProcess); slots 0 and 1 hold the room's mean hours. The slot follows
    /// the legend's units (DIBREEAMResults: meets criteria, lux, hours, hours).
    /// </summary>
    public class WriteResultsStateDI : WriteResultsStateDefault
    {
        public override void InitCalcState(ServiceDetails serviceDetails, GROUPS group, string jobFolder, int resultMode)
        {
            base.InitCalcState(serviceDetails, group, jobFolder, resultMode);
            State.ResultIndex = new[] { 5, 2, 3, 4 }[resultMode];
        }
    }
}
