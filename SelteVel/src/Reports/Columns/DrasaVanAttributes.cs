/*
 * Names the ids of the columns the SketchUp CSV export writes, listed by name rather than by id.
 * The ids form groups by hundreds. Within the 200, 300, 400, 600, 700 and 1000 groups the same
 * last digits recur: 02 for ProEx and 04 for Condition in all six groups, and 06 for
 * CalculationDate and 07 for the method version in all of them but the 1000 group.
 */
namespace SelteVel.Reports
{
    /// <summary>
    /// Column ids of the SketchUp CSV export (CsvSketchupReport); each name ends with its id, the
    /// same id the other reports give that value.
    /// </summary>
    internal static class DrasaVanAttributes
    {
        public const int ADFBREReqdValue403ID = 403;
        /// <summary>
        /// AmenityArea10ID and RoomArea10ID both hold 10, and AmenityName3ID and RoomName3ID both
        /// hold 3, so one column carries the amenity or the room value depending on what is
        /// exported.
        /// </summary>
        public const int AmenityArea10ID = 10;
        public const int AmenityMethodVersion307ID = 307;
        public const int AmenityName3ID = 3;
        public const int AverageCeilingHeight418ID = 418;
        /// <summary>
        /// The 400 group runs from 400 to 434; every other hundreds group stops at or below its 10.
        /// </summary>
        public const int AverageDaylightFactorA400ID = 400;
        public const int AverageDaylightFactorP401ID = 401;
        public const int AverageSurfaceReflectance410ID = 410;
        public const int BelowWorkingPlaneFactor434ID = 434;
        public const int BuildingName1ID = 1;
        public const int CalculationDate206ID = 206;
        public const int CalculationDate306ID = 306;
        public const int CalculationDate406ID = 406;
        public const int CalculationDate606ID = 606;
        public const int CalculationDate706ID = 706;
        public const int CeilingReflectance415ID = 415;
        public const int ClearSkyExisting432ID = 432;
        public const int ClearSkyProposed433ID = 433;
        public const int Condition1004ID = 1004;
        public const int Condition204ID = 204;
        public const int Condition304ID = 304;
        public const int Condition404ID = 404;
        public const int Condition604ID = 604;
        public const int Condition704ID = 704;
        public const int DaylightDistributionMethodVersion207ID = 207;
        public const int DaylightFactorMethodVersion407ID = 407;
        public const int FloorName2ID = 2;
        public const int FloorReflectance414ID = 414;
        public const int GlassTransmittance429ID = 429;
        public const int GlazedArea431ID = 431;
        public const int IsCBDM413ID = 413;
        /// <summary>
        /// Existing and proposed values sit in adjacent ids with the existing one first: 200/201
        /// and 300/301 here, 209/210 and 309/310 for the percentages, and likewise 411/412,
        /// 432/433, 600/601, 700/701 and 1000/1001.
        /// </summary>
        public const int LitAreaExisting200ID = 200;
        public const int LitAreaExisting300ID = 300;
        public const int LitAreaProposed201ID = 201;
        public const int LitAreaProposed301ID = 301;
        public const int MaintenanceFactor430ID = 430;
        public const int PercentageLitAreaExisting209ID = 209;
        public const int PercentageLitAreaExisting309ID = 309;
        public const int PercentageLitAreaProposed210ID = 210;
        public const int PercentageLitAreaProposed310ID = 310;
        public const int ProEx1002ID = 1002;
        public const int ProEx202ID = 202;
        public const int ProEx302ID = 302;
        public const int ProEx402ID = 402;
        public const int ProEx602ID = 602;
        public const int ProEx702ID = 702;
        public const int RoomArea10ID = 10;
        public const int RoomName3ID = 3;
        public const int RoomUse6ID = 6;
        public const int SkyComponentExisting411ID = 411;
        public const int SkyComponentProposed412ID = 412;
        public const int SumOfAnnualSunlightHoursExisting700ID = 700;
        public const int SumOfAnnualSunlightHoursProposed701ID = 701;
        public const int SumOfWinterSunlightHoursExisting1000ID = 1000;
        public const int SumOfWinterSunlightHoursProposed1001ID = 1001;
        public const int SunlightAmenityMethodVersion707ID = 707;
        public const int SurfaceArea409ID = 409;
        /// <summary>
        /// 8 is the one id from 1 to 10 that ColNum leaves undefined.
        /// </summary>
        public const int TrafficLightId8ID = 8;
        public const int VisibleSkyComponentExisting600ID = 600;
        public const int VisibleSkyComponentMethodVersion607ID = 607;
        public const int VisibleSkyComponentProposed601ID = 601;
        public const int WallReflectance416ID = 416;
        public const int WindowName7ID = 7;
        public const int WindowOrientation9ID = 9;
        /// <summary>
        /// 51 is the only id between 10 and 200.
        /// </summary>
        public const int WorstIfContributing51ID = 51;
    }
}
