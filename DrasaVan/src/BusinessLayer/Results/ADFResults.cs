/*
 * Calculates average daylight factor (ADF) results for windows and rooms, for both the existing
 * and the proposed state, using the method the window reports for the configured setting:
 * TALDETEC_1987, which maps each sky component to an angle through a lookup table, or BS8206_2008,
 * which mixes ceiling, floor and wall reflectances around the window centre. The per-window
 * calculation reads sky components from slots 4 to 7 of the window's SkyComponents array and
 * writes its totals back into the window's AdfEx and AdfPr, which the room result then sums. The
 * room label and the solid colour recalculate every window first, while GetCount and
 * GetFailuresCount only read the stored AdfPr, so they depend on an earlier calculation. A
 * negative sky component counts as zero in every sum, and a room whose windows all have one shows
 * N/R.
 */
namespace DrasaVan.BusinessLayer.Results
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DataAccessLayer.Framework;
    using BridaNex;
    using Settings;
    using DiagramType;
    using DrasaVan.BusinessLayer.AssessmentsCriterion;
    using Settings = DrasaVan.BusinessLayer.Settings;
    using Materials = DrasaVan.DataAccessLayer.Framework.Materials;

    /// <summary>
    /// Performs the ADF calculations according to the TALDETEC formula
    /// using the SC values
    /// </summary>
    class ADFResults : CalculationResults, ISolidResults
    {
        #region [ ADF VSC Values ]

        /// <summary>
        /// Lookup table for GetThetaForVSC, filled on its first call and shared by every instance;
        /// its 91 entries fall from index 0 to index 90.
        /// </summary>
        private static double[] adfValues;
        /// <summary>
        /// Sky model for the BS8206_2008 branch, created on first use and reused for later windows
        /// of this instance.
        /// </summary>
        private SkyIlluminance skyillum;
        /// <summary>
        /// Set once in the constructor from Criterion; the "as" cast gives null if the criterion is
        /// of another type, and GetSolidColor reads its PassTolerance.
        /// </summary>
        private ADFBRECriterion criterion;

        public override Helper.Regulations Regulation
        {
            get { return Helper.Regulations.UKBRE; }
        }
        public override AssessmentCriterion Criterion
        {
            get
            {
                return ProjectDetails.Instance.GetAssessmentCriteria(Helper.CalculationType.ADF, Helper.Regulations.BRE);
            }
        }
        public override int[] LabelRows
        {
            get
            {
                return new int[] { 1, 1, 0 };
            }
        }
        
        #endregion

        /// <summary>
        /// The criterion is resolved once here rather than on each colour request.
        /// </summary>
        public ADFResults()
        {
            criterion = Criterion as ADFBRECriterion;
        }

        /// <summary>
        /// Builds the room's label text from freshly recalculated windows; the LabelDetails flags
        /// choose which values appear, whether the "ADF" prefixes are shown, and whether a result
        /// below the room's required ADF is coloured as a failure. With neither existing nor
        /// proposed selected, the text is empty and no colour is applied.
        /// </summary>
        public override string GetResultLabel(ComputableEntity ent, LabelDetails ld)
        {
            bool showExisting = ld.existing;
            bool showProposed = ld.proposed;
            bool showFailures = ld.showFailures;
            bool hidePrefixes = ld.hidePrefixes;

            string displayText = "";
            // These stay true only while every window's above-part sky component is negative; a
            // room with no windows keeps them true and so shows N/R.
            bool isNeverSc = true;
            bool isNeverSc_Pr = true;
            var RoomADFExisting = 0d;
            var RoomADFProposed = 0d;
            
            Room room = ent as Room;

            foreach (Window win in room.Windows)
            {
                // GetResults takes the room from the window, so a window not yet linked is tied to
                // this room before it is calculated.
                if (win.Room == null) win.Room = room;
                // Besides returning details, this call overwrites win.AdfEx and win.AdfPr, and for
                // a window with no glazing above its below part it zeroes sky component slots 6
                // and 7.
                ADFResultDetails r = GetResults(win) as ADFResultDetails;
                // The below part is added only when the window has one, and a part with a negative
                // sky component adds zero instead of its -1 marker.
                if (win.BelowArea > 0)
                {
                    RoomADFExisting += r.SCExistingBelow < 0 ? 0 : r.ADFExistingBelow;
                    RoomADFProposed += r.SCProposedBelow < 0 ? 0 : r.ADFProposedBelow;
                }
                RoomADFExisting += r.SCExisting < 0 ? 0 : r.Existing;
                RoomADFProposed += r.SCProposed < 0 ? 0 : r.Proposed;
                isNeverSc &= r.SCExisting < 0;
                isNeverSc_Pr &= r.SCProposed < 0;
            }
            //Firstly round up for display purposes    
            RoomADFExisting = Helper.Round(RoomADFExisting, RoundingPrecision);

            RoomADFProposed = Helper.Round(RoomADFProposed, RoundingPrecision);

            // Rounded values are formatted to two decimals, so 2.5 shows as "2.50%".
            string _RoomADFExisting = isNeverSc ? "N/R" : string.Format("{0:F2}%", RoomADFExisting);

            string _RoomADFProposed = isNeverSc_Pr ? "N/R" : string.Format("{0:F2}%", RoomADFProposed);

            double requiredADF = room.RequiredADF;

            bool isFailure = false;
            // Each value line ends with the separator, including the last one.
            string seperator = TextDal.NewLine;

            if (showExisting && !showProposed)
            {
                displayText = (hidePrefixes ? "" : "ADF: ") + _RoomADFExisting + seperator;
                // Failure is judged on the rounded value, so a sum that rounds up to the required
                // ADF passes.
                isFailure = showFailures && RoomADFExisting < requiredADF;
            }
            else if (showProposed && !showExisting)
            {
                displayText = (hidePrefixes ? "" : "ADF: ") + _RoomADFProposed + seperator;
                isFailure = showFailures && RoomADFProposed < requiredADF;
            }
            else if (showExisting && showProposed)
            {
                string labelex = hidePrefixes ? "" : "ADF Ex: ";
                string labelpr = hidePrefixes ? "" : "ADF Pr: ";
                displayText = labelex + _RoomADFExisting + seperator + labelpr + _RoomADFProposed + seperator;
                // With both values shown, only the proposed value decides the failure colour.
                isFailure = showFailures && RoomADFProposed < requiredADF;
            }

            // The colour wraps the whole text, both lines included.
            if (isFailure) displayText = TextDal.ColourText(displayText, (int)Helper.GroupType.Failure);

            return displayText;
        }

        public override CalculationTypeLegend GetDefaultLegend()
        {
            return null;
        }

        #region Results Retrieval

        /// <summary>
        /// Dispatches on entity type: a window is calculated against its own Room property, a room
        /// gets the summed room result, and any other entity gets null.
        /// </summary>
        public override ResultDetails GetResults(ComputableEntity ent)
        {
            if (ent is Window)
            {
                Window win = (Window)ent;
                Room room = win.Room;
                return GetADFResults(win, room);
            }
            else if (ent is Room)
            {
                Room room = (Room)ent;
                return GetADFResults(room);
            }
            return null;
        }

        /// <summary>
        /// Self-test results come from the same calculation as the normal results.
        /// </summary>
        public override ResultDetails GetSelftestResults(ComputableEntity ent)
        {
            return GetResults(ent);
        }

        /// <summary>
        /// Counting happens only when the list starts with a room; the rooms are then taken with
        /// OfType, and an empty list or one starting with another type gives 0.
        /// </summary>
        public override int GetCount(List<ComputableEntity> ents, int passOrfail)
        {
            if (ents.HasNoElement()) return 0;
            if (ents[0] is Room) return GetCount(ents.OfType<Room>().ToList(), passOrfail);
            return 0;
        }

        /// <summary>
        /// Same dispatch as GetCount, applied to the band count.
        /// </summary>
        public override int GetFailuresCount(List<ComputableEntity> ents, double minfactor, double maxfactor)
        {
            if (ents.HasNoElement()) return 0;
            if (ents[0] is Room) return GetFailuresCount(ents.OfType<Room>().ToList(), minfactor, maxfactor);
            return 0;
        }

        /// <summary>
        /// Recalculates every window of the room, then sums the AdfEx and AdfPr each one leaves
        /// behind; rounding comes after the sum, and the pass flag compares the rounded proposed
        /// sum with RequiredADF. A room with no windows sums to 0 and passes only when RequiredADF
        /// is 0 or less.
        /// </summary>
        private ADFResultDetails GetADFResults(Room room)
        {
            ADFResultDetails r = new ADFResultDetails();
            r.RoomADFExisting = r.RoomADFProposed = 0;
            foreach (Window win in room.Windows)
            {
                // The returned details are discarded; only the totals written to the window are
                // used, so a window whose calculation threw keeps contributing its earlier totals.
                GetADFResults(win, room);
                r.RoomADFExisting += win.AdfEx;
                r.RoomADFProposed += win.AdfPr;
            }
            // As in the room label, a room none of whose windows has a sky component reads -1 (N/R).
            if (room.Windows.HasElement() && room.Windows.All(w => w.SkyComponents[6] < 0)) r.RoomADFExisting = -1;
            if (room.Windows.HasElement() && room.Windows.All(w => w.SkyComponents[7] < 0)) r.RoomADFProposed = -1;

            r.RoomADFExisting = Helper.Round(r.RoomADFExisting, RoundingPrecision);
            r.RoomADFProposed = Helper.Round(r.RoomADFProposed, RoundingPrecision);

            // 1 marks a pass and 0 a failure; a room marked -1 fails against any non-negative
            // requirement.
            r.PassOrFail = r.RoomADFProposed >= room.RequiredADF ? 1 : 0;
            return r;
        }
        
        /// <summary>
        /// Calculates one window and fills the returned details, then writes the window totals; any
        /// exception is logged and the partly filled details are returned, with win.AdfEx and
        /// win.AdfPr left unchanged. A method other than the two handled here skips both branches
        /// but still writes the totals from whatever the details hold.
        /// </summary>
        private ADFResultDetails GetADFResults(Window win, Room room)
        {
            ADFResultDetails r = new ADFResultDetails();
            // The window turns the configured setting into the method used below, and that method
            // is recorded in the details.
            var method = win.ADFCalcMethod(Settings.Settings.Instance.ConfigSection.Calculation.ADFCalcMethod);
            r.AdfCalculationMethod = method;
            try
            {
                // The shared room object is left with calculation type DF after this call.
                room.CalculationType = Helper.CalculationType.DF;
                // Total surface area is the denominator base of both methods.
                r.TotalRoomSurfaceArea = room.CalculateTotalSurfArea();
                double[] surfaceAreas = null;
                // BS8206_2008 always uses the area-weighted reflectance; TALDETEC_1987 uses it only
                // when the room asks for it.
                if (room.AreaWeightedAvgReflectance || method == Helper.ADFCalculationMethod.BS8206_2008)
                {
                    // Only for TALDETEC_1987 with the report setting on are the window's area and
                    // a glass reflectance handed to the room's average reflectance calculation;
                    // otherwise null is passed.
                    if (method == Helper.ADFCalculationMethod.TALDETEC_1987 && ReportSettings.Instance.TaldetecExcludeWindowArea)
                        surfaceAreas = new double[] { win.Area, Materials.ThinGlass.CalcReflectance(1.52, win.GlazingTransmitance) };
                    r.AreaWeightedReflectance = true;
                    r.AverageSurfaceReflectance = room.CalculateAvgSurfReflectance(true,surfaceAreas);
                }
                else
                {
                    r.AreaWeightedReflectance = false;
                    // Without area weighting, the room's stored average reflectance is used as it
                    // is.
                    r.AverageSurfaceReflectance = room.AvgSurfaceReflectance;
                }
                
                if(method == Helper.ADFCalculationMethod.TALDETEC_1987)
                {
                    // The below part reads slots 4 and 5 of SkyComponents for existing and
                    // proposed, and the room's below working-plane factor scales its result.
                    if (win.BelowArea > 0)
                    {
                        r.BelowWPFactor = room.BelowWPFactor;
                        r.GlazedAreaBelow = win.GlazeMulitplier * win.BelowArea;
                        r.SCExistingBelow = win.SkyComponents[4];
                        r.SCProposedBelow = win.SkyComponents[5];
                        r.ClearSkyAngleExistingBelow = GetThetaForVSC(r.SCExistingBelow);
                        r.ClearSkyAngleProposedBelow = GetThetaForVSC(r.SCProposedBelow);

                        // A negative angle from GetThetaForVSC, returned for a negative sky
                        // component or one below the lookup tolerance, gives the -1 marker.
                        if (r.ClearSkyAngleExistingBelow < 0)
                            r.ADFExistingBelow = -1;
                        else
                            r.ADFExistingBelow = r.BelowWPFactor  * (r.GlazedAreaBelow * win.GlazingTransmitance * win.MaintenanceFactor * r.ClearSkyAngleExistingBelow) / (r.TotalRoomSurfaceArea * (1 - (r.AverageSurfaceReflectance * r.AverageSurfaceReflectance)));

                        if (r.ClearSkyAngleProposedBelow < 0)
                            r.ADFProposedBelow = -1;
                        else
                            r.ADFProposedBelow = r.BelowWPFactor * (r.GlazedAreaBelow * win.GlazingTransmitance * win.MaintenanceFactor * r.ClearSkyAngleProposedBelow) / (r.TotalRoomSurfaceArea * (1 - (r.AverageSurfaceReflectance * r.AverageSurfaceReflectance)));

                    }

                    // The above part's glazed area leaves out the below part: a 3 m² window with 1
                    // m² below and a multiplier of 0.8 gives 1.6 m².
                    if (win.BelowArea > 0) r.GlazedArea = (win.Area - win.BelowArea) * win.GlazeMulitplier;
                    else r.GlazedArea = win.Area * win.GlazeMulitplier;

                    // Zeroing slots 6 and 7 keeps this window from counting as negative in the
                    // room's N/R checks.
                    if (r.GlazedArea <= 0) //Under windows below only. No windows on above part so dont try to calculate it.
                    {
                        r.Existing = 0;
                        r.Proposed = 0;
                        r.ClearSkyAngleExisting = 0;
                        r.ClearSkyAngleProposed = 0;
                        win.SkyComponents[6] = 0;
                        win.SkyComponents[7] = 0;
                    }
                    else
                    {                        
                        // Slots 6 and 7 of SkyComponents hold the above part's existing and
                        // proposed sky components.
                        r.SCExisting = win.SkyComponents[6];
                        r.SCProposed = win.SkyComponents[7];

                        // For a roof light the angle comes from arithmetic instead of the table: a
                        // sky component of 10 gives 2 × 10 + 0.2 × 90 = 38.
                        if (win.IsRoofLight)
                        { 
                            if (r.SCExisting < 0)
                                r.ClearSkyAngleExisting = -1;
                            else
                                r.ClearSkyAngleExisting = 2 * r.SCExisting + 0.2 * (100 - r.SCExisting);
                            if (r.SCProposed < 0)
                                r.ClearSkyAngleProposed = -1;
                            else
                                r.ClearSkyAngleProposed = 2 * r.SCProposed + 0.2 * (100 - r.SCProposed);
                        }
                        else
                        {
                            // Other windows map the sky component to an angle through the lookup
                            // table.
                            r.ClearSkyAngleExisting = GetThetaForVSC(r.SCExisting);
                            r.ClearSkyAngleProposed = GetThetaForVSC(r.SCProposed);
                        }

                        // TALDETEC form: ADF = glazed area × maintenance × transmittance × angle /
                        // (total surface area × (1 − R²)). For 2 m², 0.9, 0.7, angle 60, area 60
                        // m², R 0.5: 75.6 / 45 = 1.68.
                        if (r.ClearSkyAngleExisting < 0)
                            r.Existing = -1;
                        else
                            r.Existing = (r.GlazedArea * win.MaintenanceFactor * win.GlazingTransmitance * r.ClearSkyAngleExisting) / (r.TotalRoomSurfaceArea * (1 - (r.AverageSurfaceReflectance * r.AverageSurfaceReflectance)));

                        // Same form as the existing value with the proposed angle; only the factor
                        // order differs.
                        if (r.ClearSkyAngleProposed < 0)
                            r.Proposed = -1;
                        else
                            r.Proposed = (r.GlazedArea * win.GlazingTransmitance * win.MaintenanceFactor * r.ClearSkyAngleProposed) / (r.TotalRoomSurfaceArea * (1 - (r.AverageSurfaceReflectance * r.AverageSurfaceReflectance)));
                    }
                }
                else if(method == Helper.ADFCalculationMethod.BS8206_2008)
                {
                    // The sky model is built on first use and kept for later windows of this
                    // instance: the oblique overcast sky, the one whose CalcMax gives a tilted plane.
                    if (skyillum == null)
                        skyillum = SkyIlluminanceFactory.CreateByDiagramType(Helper.Diagram_Type.OBLIQUE_OVERCAST, 1, 1, 1.0);

                    // The dot product with the upward vector is the window normal's Z component,
                    // so its arc cosine is the tilt from horizontal: π/2 for a window with a level
                    // normal, 0 for a flat one facing up.
                    LightVector surfnormal = new LightVector(0.0, 0.0, 1.0);
                    LightVector winnormal = new LightVector(win.Face.Normal.X, win.Face.Normal.Y, win.Face.Normal.Z);

                    var cosval = surfnormal.Dot(winnormal);
                    // val is the sky model's value at that tilt as a percentage of its maximum;
                    // sky components below it are raised before use.
                    var val = (100.0 * skyillum.CalcMax(Math.Acos(cosval))) / skyillum.Max;
                                        
                    double materialReflectance = 0.20;   //since net flux is used the surface material reflectance is 20% (10% thin glass and metal blinds)

                    //the logic always assumes a factor of user defined local reflectance values relative to a predefined weighted average arformula
                    //as represented on BS8206-2 documentation.

                    // determined by the given formula to calculate weighted reflectances of ceiling and walls and floor and walls respectivley.
                    // as specified by the documentation.
                    double ACWREFLECTANCE = room.CeilingReflectance;
                    double WREFLECTANCE = room.WallReflectance;
                    double FLREFLECTANCE = room.FloorReflectance;
                    // CREFLECTANCE holds the room face area, not a reflectance; it weights the
                    // ceiling and floor reflectances and joins the wall areas in the left-term
                    // denominators.
                    double CREFLECTANCE = room.Face.Area;

                    // The below part has no table angle in this method, so both of its angles are
                    // set to -1.
                    if (win.BelowArea > 0)
                    {
                        r.SCExistingBelow = win.SkyComponents[4];
                        r.SCProposedBelow = win.SkyComponents[5];
                        r.ClearSkyAngleExistingBelow = -1;
                        r.ClearSkyAngleProposedBelow = -1;

                        // The throw is caught by the method's handler, so a window without a below
                        // centre keeps its earlier totals.
                        if (win.BelowCenter == null)
                        {
                            r.GlazedAreaBelow = -1;
                            r.GlazedArea = win.Area * win.GlazeMulitplier;   //just normal surface area

                            r.SCExisting = win.SkyComponents[6];
                            r.SCProposed = win.SkyComponents[7];



                            throw new Exception("Error! Failed to determine window below area centre point for " + win.UniqueId);
                        }
                        double HCB;

                        //As a window object can be used for different ceilings and floors with different wall areas and heights, 
                        //the working plane height has to be taken into account from the selected ceiling only rather than always 
                        //using the ceiling at floor level.

                        if (Helper.CompareVer(room.FileVersion, "1.2.3.0") >= 0) //if the binary data has a working plane correction factor
                            HCB = win.BelowCenter.Z - room.Face.Elevation;  //This does not require a WP correction.
                        else
                            HCB = win.BelowCenter.Z - (room.Face.Elevation - room.WorkingPlaneHeights[Helper.CalculationType.ROL]); //else the floor face lies at the ROL working plane (as AcadRoomRegisterBll.Update moves it)


                        //Width of one of the walls is obvious as it is identified within the face
                        //Both walls should have same height; so the total area of one wall be taken.
                        //This assumes all rooms are rectangular shaped.
                        //We need to calculate the other wall area using: Primeter - areaofoneWall = areaofOtherWall;
                        //Luckily we are taking the primeter  = 2 * (width + height); pimeter is subtracted by a single width which contains only the height. so (Primeter - width)Whichever
                        //way is the correct answer.

                        double w = room.GetRoomWidth(win);
                        // For a 5 m by 4 m room with an 18 m perimeter and a width of 5 m, d is 13
                        // m; with HCB 1.2 m and a ceiling height of 2.7 m, the walls below and
                        // above are 15.6 m² and 19.5 m².
                        double d = room.Face.Primeter - w;
                        r.WallAreaBelowCentreOfWindowBelow = (d) * HCB;    //assume total depth is the remaining attribute within the ceiling after substracting a single width.
                        r.WallAreaAboveCentreOfWindowBelow = (d) * (room.CeilingHeight - HCB);    //Height of the room includes everything above the actual ceiling (Suspended and cavity)

                        // Each mix weights one reflectance by the face area and the wall
                        // reflectance by the matching wall area: ceiling 0.8, a 20 m² face, wall
                        // 0.5 and 19.5 m² above give (16 + 9.75) / 39.5 ≈ 0.652.
                        r.CeilingWallReflectanceBelow = ((ACWREFLECTANCE * CREFLECTANCE) + (WREFLECTANCE * r.WallAreaAboveCentreOfWindowBelow)) / (CREFLECTANCE + r.WallAreaAboveCentreOfWindowBelow);
                        r.FloorWallReflectanceBelow = ((FLREFLECTANCE * CREFLECTANCE) + (WREFLECTANCE * r.WallAreaBelowCentreOfWindowBelow)) / (CREFLECTANCE + r.WallAreaBelowCentreOfWindowBelow);

                        r.BelowWPFactor = r.FloorWallReflectanceBelow * r.CeilingWallReflectanceBelow;  //Working plane factor  = RW * RC/W
                        r.GlazedAreaBelow = win.GlazeMulitplier * win.BelowArea;

                        // A sky component below val is raised by (val − SC) × 7/300 × 0.2 × SC:
                        // val 40 and SC 10 give 10 + 30 × 0.0467 = 11.4.
                        double ExistingvscBelow = r.SCExistingBelow;
                        if (r.SCExistingBelow < val)
                        {
                            double req = (val - r.SCExistingBelow) * (7.0 / 300.0 * materialReflectance * r.SCExistingBelow);
                            ExistingvscBelow += req;
                        }

                        double ProposedvscBelow = r.SCProposedBelow;
                        if (r.SCProposedBelow < val)
                        {
                            double req = (val - r.SCProposedBelow) * (7.0 / 300.0 * materialReflectance * r.SCProposedBelow);
                            ProposedvscBelow += req;
                        }

                        // The -1 marker is tested on the raw sky component; the raised value is
                        // used only in the formula.
                        if (r.SCExistingBelow < 0)
                            r.ADFExistingBelow = -1;
                        else
                        {
                            // The left term divides by the wall area below plus the face area; the
                            // right term adds 5 × the ceiling-wall mix and divides by total area ×
                            // (1 − average reflectance), not by its square as TALDETEC does.
                            double f = (r.BelowWPFactor * ExistingvscBelow) / (r.WallAreaBelowCentreOfWindowBelow + CREFLECTANCE);   //the left term
                            double s = ((r.BelowWPFactor * ExistingvscBelow * r.FloorWallReflectanceBelow) + (5 * r.CeilingWallReflectanceBelow)) / (r.TotalRoomSurfaceArea * (1 - r.AverageSurfaceReflectance));    //the right term
                            r.ADFExistingBelow = r.GlazedAreaBelow * win.GlazingTransmitance * win.MaintenanceFactor * (f + s);
                        }


                        if (r.SCProposedBelow < 0)
                            r.ADFProposedBelow = -1;
                        else                        
                        {
                            double f = ProposedvscBelow / (r.WallAreaBelowCentreOfWindowBelow + CREFLECTANCE);   //the left term
                            double s = ((r.BelowWPFactor * ProposedvscBelow * r.FloorWallReflectanceBelow) + (5 * r.CeilingWallReflectanceBelow)) / (r.TotalRoomSurfaceArea * (1 - r.AverageSurfaceReflectance));    //the right term
                            // The working-plane factor is applied outside the left term here,
                            // which gives the same value as the existing form.
                            r.ADFProposedBelow = r.GlazedAreaBelow * win.GlazingTransmitance * win.MaintenanceFactor * (((r.BelowWPFactor) * f) + s);
                        }
                    }

                    // The above part has no table angle in this method either.
                    r.ClearSkyAngleExisting = -1;
                    r.ClearSkyAngleProposed = -1;

                    double H;

                    // H is the height of the above part's centre from the floor; a missing upper
                    // centre is logged instead of thrown and leads to the zero branch below.
                    if (win.BelowArea > 0)
                    {
                        if (win.UpperCenter == null)
                        {
                            r.GlazedArea = 0;
                            H = -1;
                            Helper.Logger.Log("Error! Failed to determine window upper area centre point for " + win.UniqueId);
                        }
                        else
                        {
                            r.GlazedArea = (win.Area - win.BelowArea) * win.GlazeMulitplier;
                            H = win.UpperCenter.Z - (Helper.CompareVer(room.FileVersion, "1.2.3.0") >= 0 ? room.Face.Elevation : room.Face.Elevation - room.WorkingPlaneHeights[Helper.CalculationType.ROL]); //from the floor, as HCB: an old room's face lies at the ROL working plane
                        }
                    }
                    else
                    {
                        r.GlazedArea = win.Area * win.GlazeMulitplier;
                        // A window without a below part measures from its face centre, with the
                        // same old-file correction as HCB.
                        H = win.Face.Centre.Z - (Helper.CompareVer(room.FileVersion, "1.2.3.0") >= 0 ? room.Face.Elevation : room.Face.Elevation - room.WorkingPlaneHeights[Helper.CalculationType.ROL]);
                    }

                    // As in TALDETEC, zeroing slots 6 and 7 stops this window from counting as
                    // negative in the room's N/R checks.
                    if (r.GlazedArea <= 0)
                    {
                        r.Existing = 0;    //Under windows below only. No windows on above part so dont try to calculate it.
                        r.Proposed = 0;
                        win.SkyComponents[6] = 0;
                        win.SkyComponents[7] = 0;
                    }
                    else
                    {
                        //Width of one of the walls is obvious as it is identified within the face
                        //Both walls should have same height; so the total area of one wall be taken.
                        //This assumes all rooms are rectangular shaped.
                        //We need to calculate the other wall area using: Primeter - areaofoneWall = areaofOtherWall;
                        //Luckily we are taking the primeter  = 2 * (width + height); pimeter is subtracted by a single width which contains only the height. so (Primeter - width)Whichever
                        //way is the correct answer.

                        double w = room.GetRoomWidth(win);
                        double d = room.Face.Primeter - w;
                        r.WallAreaBelowCentreOfWindow = (d) * H;    //assume total depth is the remaining attribute within the ceiling after substracting a single width.
                        r.WallAreaAboveCentreOfWindow = (d) * (room.CeilingHeight - H);    //Height of the room includes everything above the actual ceiling (Suspended and cavity)

                        r.CeilingWallReflectance = ((ACWREFLECTANCE * CREFLECTANCE) + (WREFLECTANCE * r.WallAreaAboveCentreOfWindow)) / (CREFLECTANCE + r.WallAreaAboveCentreOfWindow);
                        r.FloorWallReflectance = ((FLREFLECTANCE * CREFLECTANCE) + (WREFLECTANCE * r.WallAreaBelowCentreOfWindow)) / (CREFLECTANCE + r.WallAreaBelowCentreOfWindow);

                        // For a roof light, the ceiling-wall mix is computed and then zeroed, and
                        // the stored wall area above is set to 0; the mix is also zeroed when the
                        // window centre sits above the ceiling height and that area comes out
                        // negative.
                        if (win.IsRoofLight)
                            r.WallAreaAboveCentreOfWindow = 0;

                        if (win.IsRoofLight || r.WallAreaAboveCentreOfWindow < 0)
                            r.CeilingWallReflectance = 0;

                        r.SCExisting = win.SkyComponents[6];
                        r.SCProposed = win.SkyComponents[7];

                        // Same raise as for the below part, using the above part's sky components.
                        double Existingvsc = r.SCExisting;
                        if (r.SCExisting < val)
                        {
                            double req = (val - r.SCExisting) * (7.0 / 300.0 * materialReflectance * r.SCExisting);
                            Existingvsc += req;
                        }

                        double Proposedvsc = r.SCProposed;
                        if (r.SCProposed < val)
                        {
                            double req = (val - r.SCProposed) * (7.0 / 300.0 * materialReflectance * r.SCProposed);
                            Proposedvsc += req;
                        }

                        // Unlike the below part, the above part's left term carries no
                        // working-plane factor.
                        if (r.SCExisting < 0)
                            r.Existing = -1;
                        else
                        {
                            double f = (Existingvsc / (r.WallAreaBelowCentreOfWindow + CREFLECTANCE));   //the left term
                            double s = ((Existingvsc * r.FloorWallReflectance)+(5 * r.CeilingWallReflectance)) / (r.TotalRoomSurfaceArea * (1 - r.AverageSurfaceReflectance));    //the right term
                            r.Existing = r.GlazedArea * win.GlazingTransmitance * win.MaintenanceFactor * (f + s) ;
                        }

                        if (r.SCProposed < 0) 
                            r.Proposed = -1;
                        else                           
                        {
                            double f = (Proposedvsc / (r.WallAreaBelowCentreOfWindow + CREFLECTANCE));   //the left term
                            double s = ((Proposedvsc * r.FloorWallReflectance) + (5 * r.CeilingWallReflectance)) / (r.TotalRoomSurfaceArea * (1 - r.AverageSurfaceReflectance));    //the right term
                            r.Proposed = r.GlazedArea * win.GlazingTransmitance * win.MaintenanceFactor * (f + s);
                        }
                    }
                }
                // Window totals add the below part only when one exists; a part with a negative sky
                // component counts as zero, as in the room label.
                win.AdfEx = (win.BelowArea > 0 && r.SCExistingBelow >= 0 ? r.ADFExistingBelow : 0) + (r.SCExisting < 0 ? 0 : r.Existing);
                win.AdfPr = (win.BelowArea > 0 && r.SCProposedBelow >= 0 ? r.ADFProposedBelow : 0) + (r.SCProposed < 0 ? 0 : r.Proposed);
                r.WrapCalcInfo(win, Helper.CalculationType.ADF);
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so callers get the details as filled so far.
                Helper.Logger.Log(ex.Message);
            }
            return r;
        }

        /// <summary>
        /// Counts rooms whose rounded sum of the stored window AdfPr values reaches RequiredADF,
        /// without recalculating any window; any exception gives -1.
        /// </summary>
        private int GetCount(List<Room> rooms, int passOrfail)
        {
            try
            {
                int val = 0;
                foreach (Room room in rooms)
                {
                    double sum = 0;
                    foreach (Window w in room.Windows)
                    {
                        sum += w.AdfPr;
                    }
                    sum = Helper.Round(sum, RoundingPrecision);
                    if (sum >= room.RequiredADF)
                        val++;
                }
                return val;
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Counts rooms whose rounded proposed sum lies in the band from minfactor to maxfactor
        /// times RequiredADF, lower limit included and upper excluded: with a requirement of 2 and
        /// factors 0.5 and 1, sums from 1.0 up to but not including 2.0 count.
        /// </summary>
        private int GetFailuresCount(List<Room> rooms, double minfactor, double maxfactor)
        {
            try
            {
                int val = 0;
                foreach (Room room in rooms)
                {
                    double sum = 0;
                    foreach (Window w in room.Windows)
                    {
                        sum += w.AdfPr;
                    }

                    sum = Helper.Round(sum, RoundingPrecision);

                    // The band limits are rounded like the sum, so a sum exactly on a limit (0.8 x 1.5 = 1.2) falls in its band.
                    if (sum >= Helper.Round(minfactor * room.RequiredADF, RoundingPrecision) && sum < Helper.Round(maxfactor * room.RequiredADF, RoundingPrecision))
                        val++;
                }
                return val;
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex.Message);
                return -1;
            }
        }

        #endregion Results Retrieval
        
        #region ISolidResults Members

        /// <summary>
        /// No pass target is defined for this result; every group gets -1.
        /// </summary>
        double ISolidResults.GetPassTarget(Helper.GROUPS group)
        {
            return -1;
        }
                
        /// <summary>
        /// The requested mode is ignored, and pass/fail colouring is returned.
        /// </summary>
        Helper.LegendMode ISolidResults.GetLegendMode(Helper.LegendMode legendMode)
        {
            return Helper.LegendMode.PassFail;
        }

        /// <summary>
        /// Colours a room by running RoomBll.GetWindowsBelowArea on it, recalculating every window,
        /// summing the parts as the label does, and comparing the rounded sum for the group with
        /// RequiredADF; an entity that is not a room is transparent.
        /// </summary>
        SolidColour ISolidResults.GetSolidColor(Helper.GROUPS group, ComputableEntity entity, LegendInfo calcTypeLegendInfo, Helper.LegendMode legendMode)
        {
            Room room = entity as Room;
            if (room == null)
                return SolidColour.Transparent;

            // BelowArea and AboveArea hold each part's existing and proposed ADF in turn, not
            // areas.
            double BelowArea, AboveArea, sumex = 0, sumpr = 0;

            var ADF_Req = room.RequiredADF;
            // Sums from the tolerance below the requirement upward are pale: a requirement of 2
            // and a tolerance of 0.5 give a sum of 1.7 passFail false and isPale true.
            double paler = ADF_Req - criterion.PassTolerance;

            RoomBll roomBll = new RoomBll(true);
            WindowBll windowBll = new WindowBll();
            roomBll.GetWindowsBelowArea(new List<Room>() { room }, windowBll);

            foreach (Window win in room.Windows)
            {
                ADFResultDetails r = GetADFResults(win, room);

                if (win.BelowArea > 0)
                {
                    BelowArea = r.SCExistingBelow < 0 ? 0 : r.ADFExistingBelow;
                    AboveArea = r.SCProposedBelow < 0 ? 0 : r.ADFProposedBelow;
                    sumex += BelowArea;
                    sumpr += AboveArea;
                }
                BelowArea = r.SCExisting < 0 ? 0 : r.Existing;
                AboveArea = r.SCProposed < 0 ? 0 : r.Proposed;
                sumex += BelowArea;
                sumpr += AboveArea;
            }

            sumex = Helper.Round(sumex, RoundingPrecision);
            sumpr = Helper.Round(sumpr, RoundingPrecision);
            
            bool passFail = false;
            bool isPale = false;
            // The Improved group is judged on the proposed sum; any other group leaves both flags
            // false.
            if (group == Helper.GROUPS.PROPOSED)
            {
                passFail = sumpr >= ADF_Req;
                isPale = sumpr >= paler;
            }
            else if (group == Helper.GROUPS.EXISTING)
            {
                passFail = sumex >= ADF_Req;
                isPale = sumex >= paler;
            }
            else if (group == Helper.GROUPS.Improved)
            {
                passFail = sumpr >= ADF_Req;
                isPale = sumpr >= paler;
            }

            return GetPassFailSolidColour(passFail, isPale);
        }

        #endregion ISolidResults Members

        #region ADF VSC Values

        /// <summary>
        /// Turns a sky component into an angle by finding the first table entry the value reaches,
        /// allowing for Entity.Tolerance, and interpolating back from the entry before it; the
        /// result is 90 minus that interpolated index.
        /// </summary>
        private static double GetThetaForVSC(double val)
        {
            if (adfValues == null)
            {
                adfValues = new double[91];

                adfValues[0] = 39.62;
                adfValues[1] = 39.240978984375;
                adfValues[2] = 38.853910156250;
                adfValues[3] = 38.454460078125;
                adfValues[4] = 38.042009687500;
                adfValues[5] = 37.619499531250;
                adfValues[6] = 37.181358046875;
                adfValues[7] = 36.737799765625;
                adfValues[8] = 36.283872187500;
                adfValues[9] = 35.822361093750;
                adfValues[10] = 35.352492656250;
                adfValues[11] = 34.876278828125;
                adfValues[12] = 34.389695703125;
                adfValues[13] = 33.894136171875;
                adfValues[14] = 33.390838359375;
                adfValues[15] = 32.877326015625;
                adfValues[16] = 32.357158750000;
                adfValues[17] = 31.826931718750;
                adfValues[18] = 31.288811640625;
                adfValues[19] = 30.740786562500;
                adfValues[20] = 30.188582812500;
                adfValues[21] = 29.631581328125;
                adfValues[22] = 29.066377265625;
                adfValues[23] = 28.498851718750;
                adfValues[24] = 27.923587890625;
                adfValues[25] = 27.342288203125;
                adfValues[26] = 26.758667031250;
                adfValues[27] = 26.171176718750;
                adfValues[28] = 25.577960078125;
                adfValues[29] = 24.981648125000;
                adfValues[30] = 24.379609843750;
                adfValues[31] = 23.778190625000;
                adfValues[32] = 23.172592734375;
                adfValues[33] = 22.569625859375;
                adfValues[34] = 21.960623125000;
                adfValues[35] = 21.353787109375;
                adfValues[36] = 20.746022500000;
                adfValues[37] = 20.139960312500;
                adfValues[38] = 19.530957578125;
                adfValues[39] = 18.927681171875;
                adfValues[40] = 18.322238046875;
                adfValues[41] = 17.722211718750;
                adfValues[42] = 17.123268750000;
                adfValues[43] = 16.529123515625;
                adfValues[44] = 15.937145000000;
                adfValues[45] = 15.349035625000;
                adfValues[46] = 14.764950156250;
                adfValues[47] = 14.187055312500;
                adfValues[48] = 13.613958203125;
                adfValues[49] = 13.052004218750;
                adfValues[50] = 12.493300312500;
                adfValues[51] = 11.941715625000;
                adfValues[52] = 11.400035937500;
                adfValues[53] = 10.865939765625;
                adfValues[54] = 10.339581875000;
                adfValues[55] = 9.819724140625;
                adfValues[56] = 9.307914218750;
                adfValues[57] = 8.807402187500;
                adfValues[58] = 8.316330859375;
                adfValues[59] = 7.835474062500;
                adfValues[60] = 7.369629531250;
                adfValues[61] = 6.916630546875;
                adfValues[62] = 6.472453203125;
                adfValues[63] = 6.040966640625;
                adfValues[64] = 5.61799218750;
                adfValues[65] = 5.207708515625;
                adfValues[66] = 4.808103671875;
                adfValues[67] = 4.42320156250;
                adfValues[68] = 4.04866875;
                adfValues[69] = 3.69177921875;
                adfValues[70] = 3.35377109375;
                adfValues[71] = 3.034180078125;
                adfValues[72] = 2.72975609375;
                adfValues[73] = 2.442975390625;
                adfValues[74] = 2.179873828125;
                adfValues[75] = 1.92126046875;
                adfValues[76] = 1.685707187500;
                adfValues[77] = 1.452320625000;
                adfValues[78] = 1.237660703125;
                adfValues[79] = 1.032596250000;
                adfValues[80] = 0.83232953125;
                adfValues[81] = 0.66580171875;
                adfValues[82] = 0.506238359375;
                adfValues[83] = 0.381187734375;
                adfValues[84] = 0.27919718750;
                adfValues[85] = 0.1987190625;
                adfValues[86] = 0.137896171875;
                adfValues[87] = 0.05726328125;
                adfValues[88] = 0.01888140625;
                adfValues[89] = 0.002631015625;
                adfValues[90] = 0.00;
            }

            // Zero returns 0 at once; a negative value, or a positive one under the tolerance,
            // reaches no entry and returns -1.
            if (val == 0)
            {
                return 0;
            }

            for (int i = 0; i < 91; i++)
            {
                if (val >= adfValues[i] + Entity.Tolerance)
                {
                    // A value at or above the first entry plus the tolerance gives 90.
                    if (i == 0)
                        return 90.0;

                    try
                    {
                        // With a tolerance under 0.12, a value of 35.0 first reaches entry 11
                        // (34.876); dif = 0.3525 / 0.4762 ≈ 0.740, giving 90 − 10.740 = 79.26.
                        double dif = (adfValues[i - 1] - val) / (adfValues[i - 1] - adfValues[i]);
                        return 90.0 - ((i - 1) + dif);
                    }
                    catch (Exception)
                    {
                        return -1;
                    }
                }
            }
            return -1;
        }
        
        #endregion
    }
}
