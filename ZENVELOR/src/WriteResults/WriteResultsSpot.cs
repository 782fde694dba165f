/*
 * Displays and clears results for a service's details, choosing between base-class window helpers
 * and a facade writer by entity type. For a facade layer, WriteResults scales mesh results,
 * initialises the facade result, clears it, and then writes one pass per available group. The Ex
 * and Pr passes append their mesh average to the label. A ratio or pass/fail pass follows when
 * both groups exist. Two empty subclasses reuse all of this unchanged.
 */
namespace ZENVELOR.WriteResults
{
    internal class WriteResultsVSC : WriteResultsEntityBase
    {
        public override void ClearResults(DrasaVan.DataAccessLayer.Framework.ServiceDetails serviceDetails)
        {
            // A null serviceDetails makes ClearResults return without clearing anything.
            if (serviceDetails == null)
                return;
            ClearResultsWindow(serviceDetails.Windows, serviceDetails.Calc_Type, 
                serviceDetails.Regulation, serviceDetails.RenderingGroups, true);
        }
        public override void ClearLabels(DrasaVan.DataAccessLayer.Framework.ServiceDetails serviceDetails)
        {
            ClearWindowResultLabels(serviceDetails.Windows, serviceDetails.Calc_Type);
        }
        public override void ClearSolids(DrasaVan.DataAccessLayer.Framework.ServiceDetails serviceDetails)
        {
            ClearWindowResultSolids(serviceDetails.Windows, serviceDetails.Calc_Type);
        }
        public override void UpdateLabels(DrasaVan.DataAccessLayer.Framework.ServiceDetails serviceDetails)
        {
            UpdateWindowResultLabels(serviceDetails.Windows, serviceDetails.Calc_Type);
        }
        public override void UpdateSolids(DrasaVan.DataAccessLayer.Framework.ServiceDetails serviceDetails)
        {
            UpdateWindowResultSolids(serviceDetails.Windows, serviceDetails.Calc_Type);
        }

        public override void WriteResults(DrasaVan.DataAccessLayer.Framework.ServiceDetails serviceDetails)
        {
            var enType = GetEntityType(serviceDetails);
            // Entity types other than FACADELAYER and Window fall through, and nothing is written.
            if(enType == BridaNex.Helper.EntityType.FACADELAYER)
            {
                writeFacade.ScaleResults(serviceDetails.Meshes, new System.Collections.Generic.List<int> { 0, 1 }, 100);
                writeFacade.InitialiseFacadeResult(serviceDetails, 1, ResultsState.CreateResultText);
                writeFacade.ClearResults(serviceDetails);
                // Shared prefix for the Ex and Pr labels; the ratio pass below replaces it rather
                // than appending to it.
                string dispText = " Values";
                if(writeFacade.HasExGroup)
                {
                    double mean = writeFacade.GetAverage(serviceDetails.Meshes, 0);
                    // For example, a mean of 2.5 gives ", Ex Mean :2.50", so the label becomes "
                    // Values, Ex Mean :2.50".
                    string mText = string.Format("{0}{1:F2}", ", Ex Mean :", mean);
                    writeFacade.WriteResults(serviceDetails.Meshes, BridaNex.Helper.GROUPS.GR_Ex, dispText + mText, true);
                }
                if(writeFacade.HasPrGroup)
                {
                    // Index 1 is averaged for Pr, matching index 0 for Ex above.
                    double mean = writeFacade.GetAverage(serviceDetails.Meshes, 1);
                    string mText = string.Format("{0}{1:F2}", ", Pr Mean :", mean);
                    writeFacade.WriteResults(serviceDetails.Meshes, BridaNex.Helper.GROUPS.GR_Pr, dispText + mText, true);
                }
                if(writeFacade.HasBothGroups)
                {
                    // PassFail legend mode labels the ratio pass " Pass Fail"; any other mode
                    // labels it " Ratio ( Pr / Ex)".
                    dispText = writeFacade.LegendMode == BridaNex.Helper.LegendMode.PassFail ? " Pass Fail" : " Ratio ( Pr / Ex)";
                    writeFacade.WriteResults(serviceDetails.Meshes, BridaNex.Helper.GROUPS.GR_RatioPrEx, dispText, true);
                }
            }
            else if (enType == BridaNex.Helper.EntityType.Window)
            {
                // Window entities use the base-class window writer instead of the facade writer.
                WriteResultsWindow(serviceDetails);
            }
        }
    }
    /// <summary>
    /// Inherits every override unchanged, as does WriteResultsSpot below; only the type differs.
    /// </summary>
    internal class WriteResultsSUNPATH : WriteResultsVSC { }
    internal class WriteResultsSpot : WriteResultsVSC { }
}
