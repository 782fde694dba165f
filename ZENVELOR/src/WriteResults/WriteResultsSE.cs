using System.Collections.Generic;
using System.Linq;
using BridaNex;
using DrasaVan.BusinessLayer;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;

namespace ZENVELOR.WriteResults
{
    /// <summary>
    /// Writer for SE results: window results are handled next to room results, and facade viewers
    /// are written through writeFacade.
    /// </summary>
    internal class WriteResultsSE : WriteResultsRoomBase
    {
        public override void ClearResults(ServiceDetails serviceDetails)
        {
            this.ClearResultsWindow(serviceDetails.Rooms, serviceDetails.Calc_Type, serviceDetails.Regulation,
                serviceDetails.RenderingGroups);
            // Window results are cleared before the room results are cleared.
            base.ClearResults(serviceDetails);
        }

        public override void WriteResults(ServiceDetails serviceDetails)
        {
            if (this.GetEntityType(serviceDetails) == EntityType.FACADELAYER)
            {
                WriteFacadeResult(serviceDetails, 0);
            }
            else
            {
                base.WriteResults(serviceDetails);
                // GetSE sends rooms; the SE results are on their windows, which the window write
                // and the window labels read from Windows (as ClearResults reads them from Rooms).
                // The rooms' write has moved their windows back by the model offset already.
                serviceDetails.IsModelMoved = false;
                serviceDetails.Windows = serviceDetails.Windows ?? serviceDetails.Rooms.SelectMany(r => r.Windows).ToList();
                this.WriteResultsWindow(serviceDetails);
            }
        }

        private void WriteFacadeResult(ServiceDetails serviceDetails, int resultIndex)
        {
            string toolsetSuffix = " Values";
            writeFacade.InitialiseFacadeResult(serviceDetails, 1, ResultsState.CreateResultText);

            writeFacade.ClearResults(serviceDetails);
            // In PassFail mode with both groups, both value sets are written even when a
            // group flag was off.
            if (writeFacade.LegendMode== LegendMode.PassFail && writeFacade.HasBothGroups)
            {
                writeFacade.HasExGroup = true;
                writeFacade.HasPrGroup = true;
            }

            if (writeFacade.HasExGroup)
            {
                var avg = string.Format("{0}{1:F2}", ", Ex Mean :", writeFacade.GetAverage(serviceDetails.Meshes, resultIndex));
                writeFacade.WriteResults(serviceDetails.Meshes, GROUPS.VIEWED, toolsetSuffix + avg, true);
            }

            if (writeFacade.HasPrGroup)
            {
                // The Pr values are stored one slot after the Ex values.
                var avg = string.Format("{0}{1:F2}", ", Pr Mean :", writeFacade.GetAverage(serviceDetails.Meshes, resultIndex + 1));
                writeFacade.WriteResults(serviceDetails.Meshes, GROUPS.DAYLIT,
                    toolsetSuffix + avg, true);
            }

            if (writeFacade.HasBothGroups)
            {
                // The ratio layer is written last, after both value sets, and only when both
                // groups exist.
                toolsetSuffix = " Ratio ( Pr / Ex)";
                writeFacade.WriteResults(serviceDetails.Meshes, GROUPS.BOTH, toolsetSuffix, false);
            }

        }

        public override void ClearLabels(ServiceDetails serviceDetails)
        {
            if (serviceDetails == null)
            {
                return;
            }

            else if (serviceDetails.Rooms != null)
            {
                base.ClearLabels(serviceDetails);
                this.ClearWindowResultLabels(serviceDetails.Windows, serviceDetails.Calc_Type);
            }
        }

        /// <summary>
        /// Left empty: SE has no result solids to clear or update.
        /// </summary>
        public override void ClearSolids(ServiceDetails serviceDetails)
        {
        }

        public override void UpdateLabels(ServiceDetails serviceDetails)
        {
            this.UpdateWindowResultLabels(serviceDetails.Windows, serviceDetails.Calc_Type);
            base.UpdateLabels(serviceDetails);
        }

        public override void UpdateSolids(ServiceDetails serviceDetails)
        {
        }

        /// <summary>
        /// Left empty, so SE never removes room contours through this path.
        /// </summary>
        public override void CleanContoursRoom(List<Room> rooms, CalculationType calcType, GROUPS group)
        {
        }
    }
    /// <summary>
    /// The ADF results are written as SE's: GetADF sends rooms, the engine puts the results on
    /// their windows.
    /// </summary>
    internal class WriteResultsADF : WriteResultsSE { }
}
