using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;

namespace ZENVELOR.WriteResults
{
    /// <summary>
    /// The ASE grid keeps the hours over the target in slot 0 and the mean lux in slot 1 for either
    /// group (ASELEEDPostProcess reads slot 0 for both); the ASE legend is in hours.
    /// </summary>
    public class WriteResultsStateASE : WriteResultsStateDefault
    {
        public override void InitCalcState(ServiceDetails serviceDetails, GROUPS group, string jobFolder, int resultMode)
        {
            base.InitCalcState(serviceDetails, group, jobFolder, resultMode);
            State.ResultIndex = 0;
        }
    }
}
