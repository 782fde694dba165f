using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;

namespace ZENVELOR.WriteResults
{
    /// <summary>
    /// The UDI post-process leaves the fractions of hours below, within and above the range in
    /// slots 0, 1 and 2 for either group; the UDI legend's modes are those three, in percent.
    /// </summary>
    public class WriteResultsStateUDI : WriteResultsStateDefault
    {
        public override void InitCalcState(ServiceDetails serviceDetails, GROUPS group, string jobFolder, int resultMode)
        {
            base.InitCalcState(serviceDetails, group, jobFolder, resultMode);
            State.ResultIndex = resultMode;
            State.ResultMultiplier = 100;
        }
    }
}
