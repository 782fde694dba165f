using BridaNex;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer.Results;

namespace DrasaVan.BusinessLayer.Results
{
    /// <summary>
    /// Credit text for BS EN 17037; any value other than 0 or 1 shows "N/A".
    /// </summary>
    public class SDABS_EN17037ResultsDetails : SDAResultDetails
    {
        public override string AchievedCreditText
        {
            get
            {
                if (AchievedCredit == 1)
                    return "YES";
                else if (AchievedCredit == 0)
                    return "NO";
                else
                    return "N/A";
            }
        }
    }
}
