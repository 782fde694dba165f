/*
 * Works out BREEAM daylight-factor results for one room and turns them into labels and solid
 * colours. The private GetResults reads the room's stored lit-area and daylight-factor arrays and
 * rounds them. It takes view-of-sky results from DDResults and looks up the thresholds for the
 * room's property and space type. It derives a maximum room depth from a reference window through
 * GetRoomWidthAndDepth. From all of these it sets one pass flag for the proposed scenario.
 * GetSolidColor reruns that calculation for the chosen group and picks either a legend band colour
 * or a pass/fail colour.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;

namespace DrasaVan.BusinessLayer.Results
{
    class DFBREEAMResults : DFResults, ISolidResults
    {
        /// <summary>
        /// Cast once in the constructor from Criterion. If the project returns another criterion
        /// type this is null, and the GetCriterion call in GetResults throws inside its try block.
        /// </summary>
        DFBREEAMCriterion criterion;
       
        public override Regulations Regulation
        {
            get { return Regulations.BREEAM; }
        }

        /// <summary>
        /// Each read queries ProjectDetails again, which is why the constructor caches the cast
        /// result in the criterion field.
        /// </summary>
        public override AssessmentCriterion Criterion => ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.DF, Regulations.BREEAM);

        public override string ResultType => "ADF";

        /// <summary>
        /// The "P2" format shows fractional ADF as a percentage with two decimals. A stored 0.0212
        /// therefore shows as 2.12 %, and any group other than existing or proposed gets an empty
        /// label.
        /// </summary>
        public override string GetResultToShow(DFResultDetails dfRD, GROUPS group)
        {
            if (group == GROUPS.EXISTING)
            {
                return CreateLabel(dfRD.ADFEx, 0.0, "P2", "N/R") ?? "";
            }

            if (group == GROUPS.PROPOSED)
            {
                return CreateLabel(dfRD.ADFPr, 0.0, "P2", "N/R") ?? "";
            }

            return "";
        }

        #region InputsInvariableToResultTypes
        public DFBREEAMResults()
        {
            criterion = Criterion as DFBREEAMCriterion;
        }
        #endregion

        /// <summary>
        /// Only Room entities produce results; any other entity gives null.
        /// </summary>
        public override ResultDetails GetResults(ComputableEntity ent)
        {
            Room r = (ent as Room);
            if (r != null)
                return GetResults(r, false);
            return null;
        }

        /// <summary>
        /// Same calculation as GetResults, except that the self-test flag is passed on to the
        /// view-of-sky step.
        /// </summary>
        public override ResultDetails GetSelftestResults(ComputableEntity ent)
        {
            Room r = (ent as Room);
            if (r != null)
                return GetResults(r, true);
            return null;
        }

        /// <summary>
        /// Fills a DFResultDetails step by step. An exception is logged, and the partly filled
        /// object is still returned, so fields after the failing step keep their defaults.
        /// </summary>
        private ResultDetails GetResults(Room r, bool selfTest)
        {
            DFResultDetails DFRD = new DFResultDetails();
            try
            {
                DFRD.RoomArea = r.Face.Area;
                // Indexes into the DF lit-area result: 8 is the calculation area, 0 and 1 are the
                // existing and proposed lit areas, and 9 is the required ADF, scaled by 0.01
                // below.
                DFRD.CalculationArea = r.LitAreas[CalculationType.DF].Result[8];
                DFRD.LitAreaEx = r.LitAreas[CalculationType.DF].Result[0];
                DFRD.LitAreaPr = r.LitAreas[CalculationType.DF].Result[1];
                // ADF values are fractions, such as 0.0212 for 2.12%, so rounding to 2 places
                // would drop the useful digits; at least 4 places are kept. The required ADF is
                // rounded alike, so an ADF on it (1.8 x 0.01 = 0.018000000000000002) passes.
                var ap = RoundingPrecision <= 2 ? 4 : RoundingPrecision;
                DFRD.ReqADF = Helper.Round(r.LitAreas[CalculationType.DF].Result[9]*0.01, ap);
                // A negative lit area marks a scenario that was not run, so -1 is kept instead of
                // a ratio against the calculation area.
                DFRD.PercentOfAreaEx = DFRD.LitAreaEx < 0 ? -1 : Helper.Ratio(DFRD.LitAreaEx, DFRD.CalculationArea, RoundingPrecision);
                DFRD.PercentOfAreaPr = DFRD.LitAreaPr < 0 ? -1 : Helper.Ratio(DFRD.LitAreaPr, DFRD.CalculationArea, RoundingPrecision);
                DFRD.ADFEx = Helper.Round(r.AverageDaylightFactor[Regulations.BREEAM].Result[0], ap);
                DFRD.ADFPr = Helper.Round(r.AverageDaylightFactor[Regulations.BREEAM].Result[1], ap);
                DFRD.MinDFEx = Helper.Round(r.MinDaylightFactor[Regulations.BREEAM].Result[0], ap);
                DFRD.MinDFPr = Helper.Round(r.MinDaylightFactor[Regulations.BREEAM].Result[1], ap);
                DFRD.MaxDFEx = Helper.Round(r.MaxDaylightFactor[Regulations.BREEAM].Result[0], ap);
                DFRD.MaxDFPr = Helper.Round(r.MaxDaylightFactor[Regulations.BREEAM].Result[1], ap);
                // Compared exactly with the -1 marker, so any other negative value still counts as
                // run.
                DFRD.HasBeenRun = DFRD.CalculationArea != -1 && DFRD.ADFPr != -1;
                // Uniformity is the ratio of minimum DF to average DF; a negative minimum DF keeps
                // the -1 marker.
                DFRD.UniEx = DFRD.MinDFEx < 0 ? -1 : Helper.Ratio(DFRD.MinDFEx, DFRD.ADFEx, RoundingPrecision);
                DFRD.UniPr = DFRD.MinDFPr < 0 ? -1 : Helper.Ratio(DFRD.MinDFPr, DFRD.ADFPr, RoundingPrecision);
                ///there was a issue where UniFactor and Uni1 are same thats why i seprate values 
                DFRD.Uni1Ex = DFRD.MinDFEx < 0 ? -1 : Helper.Ratio(DFRD.MinDFEx, DFRD.ReqADF, RoundingPrecision);
                // Uni1 measures the minimum DF against the required ADF rather than the achieved
                // ADF. It offers a second uniformity route in the pass test below.
                DFRD.Uni1Pr = DFRD.MinDFPr < 0 ? -1 : Helper.Ratio(DFRD.MinDFPr, DFRD.ReqADF, RoundingPrecision);

                ResultDetails rd = null;
                // View of sky comes from a separate DDResults calculation. Its PassOrFail of 1
                // means met, and its proposed value is stored as the view-of-sky lit area.
                var ddRes = new DDResults();
                if (selfTest)
                    rd = ddRes.GetSelftestResults(r);
                else
                    rd = ddRes.GetResults(r);

                int passOrFail = rd.PassOrFail;
                DFRD.ViewOfSkyLitArea = rd.Proposed;
                DFRD.MeetsViewOfSky = passOrFail == 1;

                // Looks up the uniformity factors, RequiresUniformity and AreaToComply for this
                // property and room type.
                var climateResults =
                    (DFBREEAMCriterion) criterion.GetCriterion(new ClimateCriterion
                    {PropertyType = r.PropertyType, SpaceType = r.RoomType});

                // One roof light is enough to switch to the rooflight uniformity factor, and it
                // also fails the room-depth test below.
                DFRD.HasRoofLight = r.Windows.FindIndex(window => window.IsRoofLight) > -1;
                DFRD.UniformityFactor = Helper.Round(DFRD.HasRoofLight ? climateResults.UniformityFactorRooflight : climateResults.UniformityFactor, RoundingPrecision);

                // Stays true unless a maximum room depth is actually computed further down.
                DFRD.RoomDepthIsNotAvailable = true;
                if (!r.Windows.HasNoElement<Window>())
                {
                    if (DFRD.HasRoofLight)
                    {
                        DFRD.MeetsRoomDepth = false;
                        DFRD.MaxRoomDepthComment = "Rooflight";
                    }
                    else
                    {
                        // This filtered list is only used for its count and emptiness; the loops
                        // below index r.Windows directly.
                        var windows = r.Windows.Where(w => w.Face.IsVertical()).ToList();
                        if (windows.HasNoElement())
                        {
                            DFRD.MeetsRoomDepth = false;
                            DFRD.MaxRoomDepthComment = "No vertical window";
                        }
                        else
                        {
                            var litFromOppositeSides = false;
                            // The default reference window is the first vertical window in
                            // r.Windows.
                            var index = r.Windows.FindIndex(w => w.Face.IsVertical());
                            if (windows.Count > 1)
                            {
                                // Looks for a vertical window paired with any later window whose
                                // normal points away from it: a dot product below -0.5 means more
                                // than 120 degrees apart. For example, normals (1,0,0) and
                                // (-1,0,0) give -1. The first window of the first such pair
                                // becomes the reference.
                                for (var i = 0; i < r.Windows.Count - 1; i++)
                                {
                                    if (r.Windows[i].Face.IsVertical())
                                    {
                                        for (var j = i + 1; j < r.Windows.Count; j++)
                                        {
                                            if (r.Windows[i].Face.Normal.Dot(r.Windows[j].Face.Normal) < -0.5)
                                            {
                                                index = i;
                                                litFromOppositeSides = true;
                                                break;
                                            }
                                        }
                                        if (litFromOppositeSides) break;
                                    }
                                }
                            }

                            var refWindow = r.Windows[index];
                            // Returns width and depth, or 0 when no edge is found and -1 when the
                            // geometry throws.
                            var w_d = GetRoomWidthAndDepth(r, refWindow);
                            // When the reference window gives a zero width or depth, each other
                            // vertical window is tried in turn, and litFromOppositeSides keeps its
                            // earlier value.
                            if (w_d.Item1 == 0 || w_d.Item2 == 0)
                            {
                                for (var i = 0; i < r.Windows.Count; i++)
                                {
                                    if (r.Windows[i].Face.IsVertical())
                                    {
                                        refWindow = r.Windows[i];
                                        w_d = GetRoomWidthAndDepth(r, refWindow);
                                        if (w_d.Item1 > 0 && w_d.Item2 > 0) break;
                                    }
                                }
                            }

                            DFRD.RoomWidth = w_d.Item1;
                            DFRD.RoomDepth = w_d.Item2;
                            // Catches both the 0 and -1 results of GetRoomWidthAndDepth.
                            if (DFRD.RoomWidth <= 0 || DFRD.RoomDepth <= 0)
                            {
                                DFRD.MeetsRoomDepth = false;
                                DFRD.MaxRoomDepthComment = "Could not determine room width and depth";
                            }
                            else
                            {
                                DFRD.MaxRoomDepthComment = "Ref Window: " + refWindow.UniqueId + ". ";
                                // For an irregular room with GeoAspect set, the larger dimension
                                // is taken as depth. The assignment below replaces the "Ref
                                // Window" text set just before.
                                if (r.Face.Edges.Count > 4)
                                {
                                    if (r.GeoAspect && DFRD.RoomDepth < DFRD.RoomWidth) Helper.Swap(ref DFRD.RoomDepth, ref DFRD.RoomWidth);
                                    DFRD.MaxRoomDepthComment = "Irregular shape room. ";
                                }

                                // Worked case: with the window top at 2.4 and an older room whose
                                // face elevation 0.85 equals the ROL working-plane height, the
                                // floor is 0 and the head height is 2.4.
                                DFRD.WindowHeadHeight = refWindow.Face.BoundingBox.TopRight.Z - (CompareVer(r.FileVersion, "1.2.3.0") >= 0 ? r.Face.Elevation : r.Face.Elevation - r.WorkingPlaneHeights[CalculationType.ROL]); //above the floor: an old room's face lies at the ROL working plane (as ADFResults)
                                // With both set to zero, the formula reduces to 2·W·H / ((W +
                                // H)·(1 − R)).
                                const double lightShelf = 0;
                                const double beamsDepth = 0;

                                DFRD.avgSurfaceReflection = r.AvgSurfaceReflectance;

                                // Example: width 4, head height 2.5 and reflectance 0.5 give 20 /
                                // (6.5 × 0.5) ≈ 6.15, or ≈ 12.31 when lit from opposite sides.
                                var mrd = (2 * DFRD.RoomWidth * (DFRD.WindowHeadHeight - lightShelf) - beamsDepth) /
                                          ((DFRD.RoomWidth + DFRD.WindowHeadHeight - lightShelf) * (1 - DFRD.avgSurfaceReflection));

                                if (litFromOppositeSides)
                                {
                                    mrd *= 2;
                                    DFRD.MaxRoomDepthComment += "Lit from Opposite Sides";
                                }
                                DFRD.RoomDepthIsNotAvailable = false;
                                DFRD.RoomDepthLitFromOppositeSides = litFromOppositeSides;
                                DFRD.MaxRoomDepth = Helper.Round(mrd, RoundingPrecision);
                                // The room passes the depth rule when its depth is no more than
                                // the rounded maximum depth.
                                DFRD.MeetsRoomDepth = DFRD.RoomDepth <= DFRD.MaxRoomDepth;
                            }

                            // The note is appended whatever the depth outcome, but only inside the
                            // vertical-window branch.
                            if (!climateResults.RequiresUniformity)
                            {
                                DFRD.MaxRoomDepthComment += " Uniformity is not required";
                            }
                        }
                    }

                }
                else
                {
                    // A room with no windows fails the depth rule and keeps
                    // RoomDepthIsNotAvailable true.
                    DFRD.MeetsRoomDepth = false;
                    DFRD.MaxRoomDepthComment = "No Window";
                }

                DFRD.WrapCalcInfo(r, CalculationType.DF);
                DFRD.AreaToComply = climateResults.AreaToComply;
                // The proposed ADF must reach the required ADF. Where uniformity is required, any
                // one of three routes is also enough: uniformity against the achieved ADF,
                // uniformity against the required ADF, or both room depth and view of sky. For
                // example, a minimum DF of 0.0074 with an ADF of 0.021 and a required ADF of 0.02
                // gives about 0.35 and 0.37. Against a factor of 0.4 both fail, so the result
                // rests on depth and view of sky.
                var passedADF = DFRD.ADFPr >= DFRD.ReqADF;
                var passesUniformity = DFRD.UniPr >= DFRD.UniformityFactor;
                var passesUniformity1 = DFRD.Uni1Pr >= DFRD.UniformityFactor;
                var passesViewOfSkyDepth = DFRD.MeetsRoomDepth && DFRD.MeetsViewOfSky;
                DFRD.PassOrFail = passedADF && (!climateResults.RequiresUniformity || passesUniformity || passesUniformity1 || passesViewOfSkyDepth) ? 1 : 0;
            }
            catch (Exception e)
            {
                // The room id goes into the log, and the partial result is returned with
                // PassOrFail left at its default.
                Helper.Logger.Log(e, "Error occurred when getting DF results for " + r.UniqueId);
            }

            return DFRD;
        }

        /// <summary>
        /// For rooms with more than four edges, the floor face is taken into a frame aligned with
        /// the window's inward horizontal direction. Its bounding rectangle is found there and
        /// taken back to world space. A 200-unit line from the window centre into the room then
        /// picks the rectangle edge it crosses as width, and a neighbouring edge as depth. Simpler
        /// rooms use the room's own width and depth methods.
        /// </summary>
        private Tuple<double, double> GetRoomWidthAndDepth(Room r, Window w)
        {
            try
            {
                double width = 0, depth = 0;
                if (r.Face.Edges.Count > 4)
                {
                    // Works on a clone so ToLocal leaves the room's own face unchanged.
                    var f = r.Face.CloneObject();
                    var p = f.Vertecies[0];
                    var k = new Vector(0, 0, 1);
                    // The inward window direction is flattened to the horizontal plane, so the
                    // frame's axes lie along and across the window wall.
                    var i = w.Face.Normal.Multiply(-1);
                    i.Z = 0;
                    i.Normalize();
                    var j = i.Cross(k);
                    var ms = new CoordinateSystem(p, j, i, k);
                    f.ToLocal(ms);
                    f.CalculateBoundingBox();
                    // The rectangle is built at the bounding box's lowest Z, so it is a flat
                    // outline of the room aligned with the window.
                    var newFace = new Face(new List<Point3D>
                    {
                        f.BoundingBox.BottomLeft,
                        new Point3D(f.BoundingBox.BottomLeft.X, f.BoundingBox.TopRight.Y,
                            f.BoundingBox.BottomLeft.Z),
                        new Point3D(f.BoundingBox.TopRight.X, f.BoundingBox.TopRight.Y,
                            f.BoundingBox.BottomLeft.Z),
                        new Point3D(f.BoundingBox.TopRight.X, f.BoundingBox.BottomLeft.Y,
                            f.BoundingBox.BottomLeft.Z)
                    }) {Normal = new Vector(0, 0, 1)};
                    newFace.ToWorld(ms);
                    newFace.CreateEdges(newFace.Vertecies);
                    var v1 = (Vector) w.Face.Normal.Clone();
                    v1 = v1.Multiply(-1);
                    var rp3D = w.Face.Centre;
                    var p3D = new Point3D(rp3D);
                    var p3D2 = new Point3D(rp3D);
                    // The line runs 200 units inward; if it crosses no edge, width and depth stay
                    // 0.
                    p3D2.Extent(v1, 200);
                    var l = new Line(p3D, p3D2);
                    for (var i2 = 0; i2 < newFace.Edges.Count; i2++)
                    {
                        Point3D intersection;
                        var line = newFace.Edges[i2];
                        if (line.Intersect2D(l, out intersection))
                        {
                            width = line.Length;
                            // In the rectangle, neighbouring edges are perpendicular, so the next
                            // edge, or the previous one for the last edge, gives the depth.
                            depth = (i2 < newFace.Edges.Count - 1) ? newFace.Edges[i2 + 1].Length : newFace.Edges[i2 - 1].Length;
                            break;
                        }
                    }
                }
                else
                {
                    width = r.GetRoomWidth(w);
                    depth = r.GetRoomDepth(w);
                }

                return new Tuple<double, double>(width, depth);
            }
            catch (Exception)
            {
                // Any geometry failure reports -1 for both values, which the caller treats as
                // undeterminable.
                return new Tuple<double, double>(-1, -1);
            }
        }

        double ISolidResults.GetPassTarget(GROUPS group)
        {
            return -1;
        }

        LegendMode ISolidResults.GetLegendMode(LegendMode legendMode)
        {
            return legendMode;
        }

        SolidColour ISolidResults.GetSolidColor(GROUPS group, ComputableEntity entity, LegendInfo calcTypeLegendInfo, LegendMode legendMode)
        {
            var room = entity as Room;
            if (room == null)
                return SolidColour.Transparent;
            // Scales the fractional ADF by 100 before comparing it with RequiredADF and the legend
            // bands.
            var coefficient = 100.0;
            // The tolerance comes from the ADF BRE criterion, not from this
            // class's criterion.
            var passTolerance = ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.ADF, Regulations.BRE).PassTolerance;
            var reqADF = room.RequiredADF;
            var minDFPassValaue = reqADF - passTolerance;
            // Sets the shared calcType field before any results are computed for colouring.
            calcType = CalculationType.DF;

            // Only GROUP2 uses the self-test calculation; Group3 is shown as GROUP2 below but uses
            // normal results.
            var isGroup2 = group == GROUPS.GROUP2;
            var result = GetResults(room, isGroup2) as DFResultDetails;
            // Neither scenario has lit area, so no colour is drawn.
            if (result.LitAreaEx <= 0 && result.LitAreaPr <= 0)
                return SolidColour.Transparent;

            // The tolerant checks lower both the ADF and the uniformity targets by the tolerance;
            // the depth and view-of-sky route has no tolerance.
            var canPassProposedWithGoodTol = result.ADFPr * coefficient >= minDFPassValaue && (result.UniPr >= result.UniformityFactor - passTolerance ||
                                              result.Uni1Pr >= result.UniformityFactor - passTolerance ||
                                                                                               (result.MeetsRoomDepth && result.MeetsViewOfSky));

            var canPassExistingWithGoodTol = result.ADFEx * coefficient >= minDFPassValaue && (result.UniEx >= result.UniformityFactor - passTolerance ||
                                              result.Uni1Ex >= result.UniformityFactor - passTolerance || 
                                                                                               (result.MeetsRoomDepth && result.MeetsViewOfSky));

            double value;
            bool canPass, canPassWithTol;
            // Group is reassigned so that the band lookup uses the GROUP2 legend.
            if (group == GROUPS.Group3)
            {
                group = GROUPS.GROUP2;
                value = result.ADFPr*coefficient;
                canPass = result.PassOrFail == 1;
                canPassWithTol = canPassProposedWithGoodTol;
            }
            else
            {
                if (group == GROUPS.GROUP1)
                {
                    value = result.ADFEx * coefficient;
                    // The strict existing pass is worked out here, because PassOrFail only covers
                    // proposed values.
                    canPass = result.ADFEx*coefficient >= reqADF && (result.UniEx >= result.UniformityFactor || result.Uni1Ex >= result.UniformityFactor ||
                                                                     (result.MeetsRoomDepth && result.MeetsViewOfSky));
                    canPassWithTol = canPassExistingWithGoodTol;
                }
                else
                {
                    if (group == GROUPS.GROUP2)
                    {
                        value = result.ADFPr * coefficient;
                        canPass = result.PassOrFail == 1;
                        canPassWithTol = canPassProposedWithGoodTol;
                    }
                    else
                    {
                        return SolidColour.Transparent;
                    }
                }
            }

            // Only failing rooms outside pass/fail mode get a band colour; passing rooms always
            // get a pass/fail colour.
            if (legendMode != LegendMode.PassFail && !canPass)
            {
                var index = GetBandResultLegendIndex(calcTypeLegendInfo, value, group);

                return new SolidColour(calcTypeLegendInfo.LegendResults[index].Key, true,
                    calcTypeLegendInfo.LegendResults[index].Color);
            }

            return GetPassFailSolidColour(canPass, canPassWithTol);
        }
    }
}
