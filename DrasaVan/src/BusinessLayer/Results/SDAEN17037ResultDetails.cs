/*
 * Adds minimum-level area and lux fields to the spatial daylight details for EN 17037, and maps
 * the credit to text.
 */
using BridaNex;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer.Results;

namespace DrasaVan.BusinessLayer.Results
{
    public class SDAEN17037ResultDetails : SDAResultDetails
    {
        public double Level;

        public double ProposedMin;
        public double PercentOfMinAreaPr;
        public double TargetMinLux;
        public double AreaToComplyMin;



        public override string AchievedCreditText
        {
            get
            {
                if (PercentOfAreaPr < 0)
                    return "N/R";
                // Any credit of 1 or more reads "YES", so credits above 1 also show as achieved; a
                // negative credit gives "N/A".
                if (AchievedCredit >= 1)
                    return "YES";
                else if (AchievedCredit == 0)
                    return "NO";
                else
                    return "N/A";
            }
        }
    }
}
