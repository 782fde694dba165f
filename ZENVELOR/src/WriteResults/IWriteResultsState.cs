/*
 * Contract for a result writer that InitCalcState sets up for one service job, group, folder and
 * result mode. ResultToText turns one indexed entry of a result array into text.
 */
using static BridaNex.Helper;
using DrasaVan.DataAccessLayer.Framework;

namespace ZENVELOR.WriteResults
{
    public interface IWriteResultsState
    {
        WriteResultsDetails State { get; }

        bool CreateResultText { get; set; }

        void InitCalcState(ServiceDetails serviceDetails, GROUPS group, string jobFolder, int resultMode);
        string ResultToText(double[] results, int index);
    }
}
