using System;
using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;

namespace ZENVELOR.WriteResults
{
    /// <summary>
    /// The DF post-process leaves the grid results as fractions; the DF legend is in percent.
    /// </summary>
    public class WriteResultsStateDF : WriteResultsStateDefault
    {
        public override void InitCalcState(ServiceDetails serviceDetails, GROUPS group, string jobFolder, int resultMode)
        {
            base.InitCalcState(serviceDetails, group, jobFolder, resultMode);
            State.ResultMultiplier = 100;
            // The DF post-processes read the grid offset from the room perimeter as a Tuple<double>.
            State.Options = Tuple.Create(serviceDetails.GridpointMinDistFromRoomPerimeter);
        }
    }
}
