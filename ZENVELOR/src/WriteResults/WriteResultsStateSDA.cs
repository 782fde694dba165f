using System;
using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;

namespace ZENVELOR.WriteResults
{
    /// <summary>
    /// The sDA post-processes leave, for either group, the hours at the target lux in slot 0 (a
    /// fraction of the occupied hours when Item1 of the options is set) and the median lux in
    /// slot 2, or the mean lux in slot 1 for LEED and EFA. The slot follows the legend's units
    /// (SDAResults: Hour %, Lux).
    /// </summary>
    public class WriteResultsStateSDA : WriteResultsStateDefault
    {
        public override void InitCalcState(ServiceDetails serviceDetails, GROUPS group, string jobFolder, int resultMode)
        {
            base.InitCalcState(serviceDetails, group, jobFolder, resultMode);
            State.Options = Tuple.Create(true, serviceDetails.GridpointMinDistFromRoomPerimeter);
            State.ResultIndex = resultMode == 0 ? 0 : serviceDetails.Regulation == Regulations.LEED || serviceDetails.Regulation == Regulations.EFA ? 1 : 2;
            State.ResultMultiplier = resultMode == 0 ? 100 : 1;
        }
    }
}
