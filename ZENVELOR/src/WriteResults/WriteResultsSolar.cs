/*
 * Writes solar results only for facade-layer entities. After initialising and clearing the facade
 * at scale 1, it writes the Ex and Pr value sets with their mean, rounded to a whole number, in
 * the kWh/m2 suffix, plus a BOTH set when both groups exist. Room entities get nothing written,
 * and every clear, label and solid override does nothing.
 */
using BridaNex;
using DrasaVan.BusinessLayer;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;

namespace ZENVELOR.WriteResults
{
    internal class WriteResultsSolar : WriteResultsEntityBase
    {
        public override void ClearResults(ServiceDetails serviceDetails)
        {
        }

        public override void WriteResults(ServiceDetails serviceDetails)
        {
          
            if (this.GetEntityType(serviceDetails) == EntityType.FACADELAYER)
            {
                // Scale 1 leaves the results as calculated.
                double scale = 1;
                writeFacade.InitialiseFacadeResult(serviceDetails, scale, ResultsState.CreateResultText);
                writeFacade.ClearResults(serviceDetails);

                string toolsetSuffix = " Values (KWh/m2)";
                if (writeFacade.HasExGroup)
                {
                    // A mean of 123.6 gives ", Ex Mean : 124".
                    string avg = string.Format(", Ex Mean : {0:F0}", writeFacade.GetAverage(serviceDetails.Meshes, 0));
                    writeFacade.WriteResults(serviceDetails.Meshes, GROUPS.VIEWED, toolsetSuffix + avg, true);
                }
                if (writeFacade.HasPrGroup)
                {
                    string avg = string.Format(", Pr Mean : {0:F0}", writeFacade.GetAverage(serviceDetails.Meshes, 1));
                    writeFacade.WriteResults(serviceDetails.Meshes, GROUPS.DAYLIT, toolsetSuffix + avg, true);
                }

                if (writeFacade.HasBothGroups)
                {
                    // The BOTH set carries the units suffix with no mean.
                    writeFacade.WriteResults(serviceDetails.Meshes, GROUPS.BOTH, toolsetSuffix, false);
                }
            }
        }

        public override void UpdateLabels(ServiceDetails serviceDetails)
        {
        }

        public override void ClearLabels(ServiceDetails serviceDetails)
        {
        }

        public override void ClearSolids(ServiceDetails serviceDetails)
        {
        }

        public override void UpdateSolids(ServiceDetails serviceDetails)
        {
        }
    }
}
