using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;

namespace ZENVELOR.WriteResults
{
    /// <summary>
    /// The rights-of-light DF post-process leaves the grid results as fractions; its legend is in
    /// percent.
    /// </summary>
    public class WriteResultsStateROLDF : WriteResultsStateDefault
    {
        public override void InitCalcState(ServiceDetails serviceDetails, GROUPS group, string jobFolder, int resultMode)
        {
            base.InitCalcState(serviceDetails, group, jobFolder, resultMode);
            State.ResultMultiplier = 100;
        }
    }
}
