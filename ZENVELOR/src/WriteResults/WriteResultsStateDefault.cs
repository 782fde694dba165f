using System;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;

namespace ZENVELOR.WriteResults
{
    /// <summary>
    /// The state WriteResultsFactory.CreateStateInstance falls back to when no
    /// WriteResultsState{CalculationType} class exists.
    /// </summary>
    public class WriteResultsStateDefault : IWriteResultsState
    {
        public WriteResultsDetails State { get; } = new WriteResultsDetails();

        public bool CreateResultText { get; set; }

        public virtual void InitCalcState(ServiceDetails serviceDetails, GROUPS group, string jobFolder, int resultMode)
        {
            // Results are stored per group: slot 0 for the existing group (GROUP1 to the
            // engines), 1 for the others, as Room.GetContourArrayIndex offsets them.
            State.ResultIndex = State.GroupIndex = group == GROUPS.EXISTING || group == GROUPS.GROUP1 ? 0 : 1;
            State.ResultMultiplier = 1;
            State.LayerNameSuffix = string.Empty;
            State.IsHighMap = Settings.Instance.ConfigSection.Calculation.HighPlotContour;
            State.InterpolationFilterMode = Settings.Instance.ConfigSection.Calculation.Filter;
            State.FontSize = Settings.Instance.ConfigSection.Color.TextFormat.FontSize;
            // The climate post-processes (sDA, DI) read the grid offset from the room perimeter as
            // Item2 of a Tuple<bool, double>; Item1 (space grouping) is off.
            State.Options = Tuple.Create(false, serviceDetails.GridpointMinDistFromRoomPerimeter);
        }

        public virtual string ResultToText(double[] results, int index)
        {
            return Round(results[index], 2).ToString();
        }
    }
}
