#region using directives


#endregion using directives

namespace DrasaVan.BusinessLayer.Results
{
    /// <summary>
    /// Contains results regarding view
    /// </summary>
    public class ViewResultDetails : ResultDetails
    {
        /// <summary>
        /// The area of the room
        /// </summary>
        public double RoomArea;

        /// <summary>
        /// The area of the curtain wall
        /// </summary>
        public double EffectiveArea;

        /// <summary>
        /// The percent of the area which has the true horizontal angle falling in the ratings
        /// MinCriteria,MidCriteria,MaxCriteria respectively
        /// </summary>
        public double HzAnglePercentMin;

        /// <summary>
        /// Percentages for the MidCriteria and MaxCriteria horizontal angle ratings, matching
        /// HzAnglePercentMin.
        /// </summary>
        public double HzAnglePercentMid;
        public double HzAnglePercentMax;

        /// <summary>
        /// The rating obtained for the true horizontal viewing angle MinCriteria,MidCriteria,MaxCriteria
        /// </summary>
        public string HzAngleRating;

        /// <summary>
        /// The percent of the curtain wall which sees atleast important elements, for existing case
        /// </summary>
        public double SkyLayerExPercent;

        /// <summary>
        /// The percent of the curtain wall which sees atleast important elements, for proposed case
        /// </summary>
        public double SkyLayerPrPercent;

        /// <summary>
        /// The percent of the curtain wall which sees atleast important elements, for existing case
        /// </summary>
        public double LandscapeLayerExPercent;

        /// <summary>
        /// The percent of the curtain wall which sees atleast important elements, for proposed case
        /// </summary>
        public double LandscapeLayerPrPercent;

        /// <summary>
        /// The percent of the curtain wall which sees atleast important elements, for existing case
        /// </summary>
        public double GroundLayerExPercent;

        /// <summary>
        /// The percent of the curtain wall which sees atleast important elements, for proposed case
        /// </summary>
        public double GroundLayerPrPercent;

        /// <summary>
        /// The rating obtained for the generic case based on the number of layers seen MinCriteria,MidCriteria,MaxCriteria
        /// </summary>
        public string LayersSeenExRating;

        /// <summary>
        /// The rating obtained for the proposed case based on the number of layers seen MinCriteria,MidCriteria,MaxCriteria
        /// </summary>
        public string LayersSeenPrRating;

        /// <summary>
        /// The percent of the curtain wall at which importants elements can be seen at the criteria distance MinCriteria
        /// </summary>
        public double MinDistExPercent;

        /// <summary>
        /// The percent of the curtain wall at which importants elements can be seen at the criteria distance MinCriteria
        /// </summary>
        public double MinDistPrPercent;

        /// <summary>
        /// The percent of the curtain wall at which importants elements can be seen at the criteria distance MidCriteria
        /// </summary>
        public double MidDistExPercent;

        /// <summary>
        /// The percent of the curtain wall at which importants elements can be seen at the criteria distance MidCriteria
        /// </summary>
        public double MidDistPrPercent;

        /// <summary>
        /// The percent of the curtain wall at which importants elements can be seen at the criteria distance MaxCriteria
        /// </summary>
        public double MaxDistExPercent;

        /// <summary>
        /// The percent of the curtain wall at which importants elements can be seen at the criteria distance MaxCriteria
        /// </summary>
        public double MaxDistPrPercent;

        /// <summary>
        /// The rating obtained based on the distance criteria MinCriteria,MidCriteria,MaxCriteria
        /// </summary>
        public string DistanceExRating;

        /// <summary>
        /// The rating obtained based on the distance criteria for Proposed case MinCriteria,MidCriteria,MaxCriteria
        /// </summary>
        public string DistancePrRating;

        /// <summary>
        /// The percent of the curtain wall which meets all the criteria MinCriteria
        /// </summary>
        public double PercentOfAreaMinCriteria;

        /// <summary>
        /// The percent of the curtain wall which meets all the criteria MidCriteria
        /// </summary>
        public double PercentOfAreaMidCriteria;

        /// <summary>
        /// The percent of the curtain wall which meets all the criteria MaxCriteria
        /// </summary>
        public double PercentOfAreaMaxCriteria;

        /// <summary>
        /// The percent of the curtain wall in which the layers seen criterion is met MinCriteria
        /// </summary>
        public double PercentOfLayersSeenMin;

        /// <summary>
        /// The percent of the curtain wall in which the layers seen criterion is met MidCriteria
        /// </summary>
        public double PercentOfLayersSeenMid;

        /// <summary>
        /// The percent of the curtain wall in which the layers seen criterion is met MaxCriteria
        /// </summary>
        public double PercentOfLayersSeenMax;

        /// <summary>
        /// Free-text advice for the room.
        /// </summary>
        public string Recommendation;

        /// <summary>
        /// The depth of the room
        /// </summary>
        public double RoomDepth;

        /// <summary>
        /// The total area of the windows
        /// </summary>
        public double WinsArea;

        /// <summary>
        /// Does this room meet the view criteria?
        /// </summary>
        public string MeetsCriteria;
    }
}
