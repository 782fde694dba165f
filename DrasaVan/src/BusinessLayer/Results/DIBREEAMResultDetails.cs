/*
 * Holds one room's BREEAM daylight-hours (DI) results, which DIBREEAMResults.GetResults fills in
 * from the room's cached factors and daylight autonomy arrays. AchievedCreditText uses
 * ReqLuxAchievedHours to tell whether the room was run: a negative value gives "N/R", and
 * otherwise any non-zero AchievedCredit gives "Yes".
 */
using BridaNex;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer.Results;
using System.Xml.Serialization;


namespace DrasaVan.BusinessLayer.Results
{
    public class DIBREEAMResultDetails : ResultDetails
    {
        public string AchievedCreditText
        {
            get
            {
                if (ReqLuxAchievedHours >= 0)
                {
                    return AchievedCredit == 0 ? "No" : "Yes";
                }
                else
                {
                    return "N/R";
                }
            }
           
        }
       
        public double RoomArea;
        public double CalculationArea;
        
        public double ReqLuxAchievedHours;
        public double WLPAchievedHours;
        public double ReqLuxBREEAM;
        public double WLPReqLuxBREEAM;
        public double HrPerYr;

        public double OffsetFromPerimeter;

        public double OccupiedHours;

        /// <summary>
        /// Either 0 or the criterion's CreditForAreaToComply cut to an int; a non-zero value also
        /// sets PassOrFail to 1.
        /// </summary>
        public int AchievedCredit;

        public double AvgAnnualLux;
        public double PercentOfAreaMeetingReqLux;
        public double AvgAchievedHours;
        public double PercentOfAreaMeetingAchievedHours;
        public double AvgWLPAchievedHours;
        public double PercentOfAreaMeetingWLPAchievedHours;

        public double AreaToComply;

        
    }
}
