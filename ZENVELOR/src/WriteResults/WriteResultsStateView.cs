using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;

namespace ZENVELOR.WriteResults
{
    /// <summary>
    /// The view grid keeps the horizontal sight angle in slot 0 for both groups, then the existing
    /// and the proposed values side by side: the view-out distance in 7/8, the clear-view level
    /// (all criteria) in 9/10 and the layers seen in 11/12 (RayViewCalc). The slot follows the
    /// legend's units (ViewResults: meter, degrees, layers seen, all).
    /// </summary>
    public class WriteResultsStateView : WriteResultsStateDefault
    {
        public override void InitCalcState(ServiceDetails serviceDetails, GROUPS group, string jobFolder, int resultMode)
        {
            base.InitCalcState(serviceDetails, group, jobFolder, resultMode);
            State.ResultIndex = new[] { 7 + State.GroupIndex, 0, 11 + State.GroupIndex, 9 + State.GroupIndex }[resultMode];
        }
    }
}
