/*
 * Measures, by ray casting, how much outside view each room grid point gets through its windows,
 * and rolls the results up into per-room area fractions compared with the view criterion's angle
 * and distance thresholds. CalcRooms drives the batch path: it tags the scene grounds, then for
 * each room in parallel sums horizontal sight angles through every window and casts a perspective
 * grid of rays per window and view direction. Each pixel's solid angle is sorted into sky, ground
 * or an obstruction in a distance bin. ShortestDistFinalResult turns the bins into one distance
 * and band per point, and per-point flags combine these into the room's Result fractions.
 * CalcWindows and CalcRoomPoint run the same tracing for a single point while filling an image and
 * a depth buffer, with Results and LitAreas slots addressed by fixed indices and the proposed
 * group offset by one from the existing group.
 */
using BridaNex;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure;
using DrasaVan.DataAccessLayer.Framework.Cameras;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DravoVan.BusinessLayer.Calculation
{
    internal class RayViewCalc : CalculationBll
    {
        /// <summary>
        /// View criterion for EN17037. Its HzAng thresholds grade horizontal sight angles, its
        /// OutsideDist thresholds bound the distance bins and bands, and MajorObstructThreshold
        /// sets the share of view that counts as a major obstruction.
        /// </summary>
        protected ViewEN17037Criterion criteria;

        /// <summary>
        /// These record which render groups the current CalcRooms call covers; they are set at its
        /// start and read by CreateGround and RemoveGround, so those two rely on CalcRooms having
        /// set them first.
        /// </summary>
        bool hasEx, hasPr;
        /// <summary>
        /// When true, image pixels carry numeric codes (negative markers or the hit distance) in
        /// place of shaded colours.
        /// </summary>
        private bool isFalseColor;

        public RayViewCalc(int width, int height, bool falsecolor = false) : base(width, height)
        {
            isFalseColor = falsecolor;

            // The cast throws when the stored View criterion for EN17037 is of another type, so
            // the project must hold that criterion before construction.
            criteria = (ViewEN17037Criterion)ProjectDetails.Instance.GetAssessmentCriteria(Helper.CalculationType.View, Helper.Regulations.EN17037);
        }

        /// <summary>
        /// Returns -1 both for an empty room list and after a full run; progress is reported only
        /// through entityIndex and console output. A room that throws is logged and collected in
        /// EntityErrorList while the other rooms go on.
        /// </summary>
        public override int CalcRooms(List<Room> rooms, List<Helper.GROUPS> renderGroups)
        {
            if (rooms.HasNoElement()) return -1;

            // Only groups listed in renderGroups are traced; the LitAreas slots of a group not
            // listed are not written.
            hasEx = renderGroups.Contains(Helper.GROUPS.EXISTING);
            hasPr = renderGroups.Contains(Helper.GROUPS.PROPOSED);

            // Ground tags must be set before tracing, because the per-pixel loop treats a hit as
            // ground by comparing its tag with "GROUND"; RemoveGround clears the tags once all
            // rooms are done.
            CreateGround();

            // entityIndex counts finished rooms for the progress lines and is raised with
            // Interlocked because iterations run concurrently.
            entityIndex = 0;
            int iMax = rooms.Count;

            Console.WriteLine("{0} Rooms...", rooms.Count);

            // superfine sample for each room
            Parallel.For(0, iMax, (int i, ParallelLoopState loopState) =>
            {
                // Stop keeps new iterations from starting but does not leave this delegate, so the
                // current room is still computed.
                if (Abort) loopState.Stop();

                Room r = rooms[i];

                // horizontalSightAngle must run first: it reallocates each point's Results to 13
                // zeroed slots and writes slot 0, which CalcViewOut then reads as the point's
                // sight angle. It uses one scene for both groups, the existing one when present.
                try
                {
                    // for MX    
                    horizontalSightAngle(r, ExistingScene != null ? ExistingScene : ProposedScene);

                    //calculate for Existing
                    if (hasEx) CalcViewOut(r, 0, ExistingScene);

                    // calculate for Proposed
                    if (hasPr) CalcViewOut(r, 1, ProposedScene);

                    Console.WriteLine("{0}.{1}", Interlocked.Increment(ref entityIndex), r.UniqueId);
                }
                catch (Exception e)
                {
                    Console.WriteLine("{0}: {1}\n", r.UniqueId, e.Message);
                    Helper.Logger.Log(e, r.UniqueId);

                    // EntityErrorList is added to concurrently from parallel iterations, so the add is locked.
                    lock (EntityErrorList) { EntityErrorList.Add(r); }
                }
            });

            RemoveGround();

            return -1;
        }

        /// <summary>
        /// Marks as the room's worst point the grid point with the smallest stored shortest
        /// distance, from slot 7 for existing or slot 8 for proposed, as written by CalcViewOut.
        /// Because the comparison is strict, the first point wins on ties. For example, distances
        /// 0, 12.5 and MaxValue select index 0, since 0 stands for a point with no counted view.
        /// </summary>
        public override void ProcessResult(Room room, Helper.GROUPS gr, object options)
        {
            room.WorstLitPointGridIndex = -1;
            int i = (gr == Helper.GROUPS.EXISTING) ? 7 : 8; // distToObsContributionExRes or distToObsContributionPrRes

            int index = -1;
            double min = Double.MaxValue;
            for (int n = 0; n < room.AreaGridPoints.Count; n++)
            {
                double t = room.AreaGridPoints[n].Results[i];

                if (t < min)
                {
                    min = t;
                    index = n;
                }
            }

            // The index stays -1 when there are no points or every stored value is NaN, since NaN
            // never compares below min.
            if (index > -1) room.WorstLitPointGridIndex = index;
        }

        #region private functions
        /// <summary>
        /// Tags both ground objects of each traced scene with the ground group name. Ground is
        /// indexed at 0 and 1, so each traced scene needs at least two ground entries.
        /// </summary>
        private void CreateGround()
        {
            if (hasEx)
            {
                // ground for existing building
                ExistingScene.Ground[0].Tag = Helper.GROUPS.GROUND.ToString();
                ExistingScene.Ground[1].Tag = Helper.GROUPS.GROUND.ToString();
            }

            if (hasPr)
            {
                // for Proposed
                ProposedScene.Ground[0].Tag = Helper.GROUPS.GROUND.ToString();
                ProposedScene.Ground[1].Tag = Helper.GROUPS.GROUND.ToString();
            }
        }

        /// <summary>
        /// Uses the same hasEx and hasPr flags as CreateGround, so the tags cleared match the ones
        /// that were set.
        /// </summary>
        private void RemoveGround()
        {
            if (hasEx)
            {
                // ground for existing building
                ExistingScene.Ground[0].Tag = null;
                ExistingScene.Ground[1].Tag = null;
            }

            if (hasPr)
            {
                // for Proposed
                ProposedScene.Ground[0].Tag = null;
                ProposedScene.Ground[1].Tag = null;
            }
        }

        /// <summary>
        /// Sums, for each grid point, the horizontal angle in degrees seen through all windows into
        /// Results[0]. It then stores in View Result[0..2] the share of points whose sum reaches
        /// HzAngMin, HzAngMid and HzAngMax. Example with thresholds of 30, 60 and 90: four points
        /// summing 20, 45, 70 and 100 give shares 0.75, 0.5 and 0.25.
        /// </summary>
        private void horizontalSightAngle(Room r, AccelarateIntersect scene)
        {
            int angIdx = 0;
            int[] areaClearGridpoint = new int[3] { 0, 0, 0 };
            int sampleCount;
            foreach (GridPoint gp in r.AreaGridPoints)
            {
                // Reallocating clears every slot a previous run left, so all later sums in
                // CalcViewOut start from zero. Slots 9 and 10 start at -1, but CalcViewOut
                // overwrites the one belonging to each traced group.
                gp.Results = new double[13];
                gp.Results[9] = gp.Results[10] = -1;

                foreach (Window wnd in r.Windows)
                {
                    LightVector[] endps = this.horizontalSightlinesEndpoints(gp.Point, wnd, scene);
                    // Angles add across windows, so windows of 40 and 30 degrees give 70. A window
                    // where no sample is visible yields endpoints equal to the viewpoint and adds
                    // 0.
                    gp.Results[angIdx] += this.AngleBetweenThreePoints(gp.Point, endps);
                }

                if (gp.Results[angIdx] >= criteria.HzAngMin) areaClearGridpoint[0]++;
                if (gp.Results[angIdx] >= criteria.HzAngMid) areaClearGridpoint[1]++;
                if (gp.Results[angIdx] >= criteria.HzAngMax) areaClearGridpoint[2]++;
            }

            // With no grid points the divisions are 0 / 0.0, and all three shares become NaN.
            sampleCount = r.AreaGridPoints.Count;

            r.LitAreas[Helper.CalculationType.View].Result[0] = areaClearGridpoint[0] / (double)sampleCount;
            r.LitAreas[Helper.CalculationType.View].Result[1] = areaClearGridpoint[1] / (double)sampleCount;
            r.LitAreas[Helper.CalculationType.View].Result[2] = areaClearGridpoint[2] / (double)sampleCount;
        }

        /// <summary>
        /// For one group (0 existing, 1 proposed), traces every grid point and fills the point's
        /// group-offset slots and the room's View fractions. The per-pixel pass adds the solid
        /// angle of missed rays to Results[groupIdx+1], non-ground hits beyond the window to
        /// [groupIdx+3] and ground hits to [groupIdx+5].
        /// </summary>
        private void CalcViewOut(Room r, int groupIdx, AccelarateIntersect scene)
        {
            int gpResultIndex = 0;

            int[] areaViewOut5 = new int[5] { 0, 0, 0, 0, 0 };
            int[] areaClearGridpoint = new int[3] { 0, 0, 0 };
            int[] areaClearWithMajorObstruction = new int[3] { 0, 0, 0 };

            double sampleAreasum = 0;

            bool hziVD = r.HasHorizontalWindow;

            foreach (GridPoint gp in r.AreaGridPoints)
            {
                // One accumulator per point gathers both view directions, so the distance result
                // covers the forward and reverse views together.
                AreaDistances cda = new AreaDistances(true);
                cda.Shortestdistance = Double.MinValue;
                cda.ShortestdistBand = -1;

                LightVector vd01, vd02;
                // Rooms with a horizontal window look along +Y; the others look along the major
                // facade direction at the point. The reverse direction is traced only when some
                // window faces against the forward direction or has a vertex behind its image
                // plane.
                vd01 = hziVD ? new LightVector(0, 1, 0) : r.DirectionOfMajorFacade(gp.Point);
                vd02 = -vd01;
                CalcViewOutForDir(gp, vd01, r.Windows, groupIdx, cda, scene);
                if (AnyWindowBehindImagePlane(gp.Point, vd01, r.Windows)) CalcViewOutForDir(gp, vd02, r.Windows, groupIdx, cda, scene);
                ShortestDistFinalResult(cda);

                // ShortestdistBand is -1, 0, 1 or 2, or shortestDists.Length - 2 when no major
                // obstruction was found. Band 1, for example, sets the first two flags and not the
                // third.
                bool isClearForThresholdArea = cda.ShortestdistBand >= 0;
                bool isClearForThresholdArea1 = cda.ShortestdistBand >= 1;
                bool isClearForThresholdArea2 = cda.ShortestdistBand >= 2;

                // These flags test slot +1 (rays that hit nothing), slot +3 (non-ground hits) and
                // slot +5 (ground hits), each for any share above zero.
                bool viewoutfoot = gp.Results[groupIdx + 1] > 0;
                bool viewoutMinFoot = gp.Results[groupIdx + 3] > 0;
                bool viewoutEye = gp.Results[groupIdx + 5] > 0;

                // Slot 0 holds the sight angle summed by horizontalSightAngle for this point. It
                // is graded against the same three angle thresholds.
                var vignetteEyeAngle = gp.Results[gpResultIndex];
                bool vignetteMinEye = vignetteEyeAngle >= criteria.HzAngMin;
                bool vignetteMidEye = vignetteEyeAngle >= criteria.HzAngMid;
                bool vignetteMaxEye = vignetteEyeAngle >= criteria.HzAngMax;

                // for each grid from middle BP of the room count 
                if (isClearForThresholdArea) areaClearGridpoint[0]++;
                if (isClearForThresholdArea1) areaClearGridpoint[1]++;
                if (isClearForThresholdArea2) areaClearGridpoint[2]++;

                // The distance is stored per group at slot 7 or 8, where ProcessResult reads it; 0
                // here means no counted view was collected.
                gp.Results[groupIdx + 7] = cda.Shortestdistance;

                // for areas
                if (viewoutfoot) areaViewOut5[0]++;
                if (viewoutMinFoot) areaViewOut5[1]++;
                if (viewoutEye) areaViewOut5[2]++;
                // Index 3 counts points with non-ground hits plus either sky or ground, and index
                // 4 points with all three. These feed Result[18] and Result[19].
                if (viewoutMinFoot && (viewoutfoot || viewoutEye)) areaViewOut5[3]++;
                if (viewoutMinFoot && viewoutfoot && viewoutEye) areaViewOut5[4]++;

                // for each gridpoint : out view angle
                if (viewoutMinFoot && viewoutfoot && viewoutEye) gp.Results[groupIdx + 11] = 3;
                else if (viewoutMinFoot && (viewoutfoot || viewoutEye)) gp.Results[groupIdx + 11] = 2;
                else if (viewoutMinFoot) gp.Results[groupIdx + 11] = 1;

                // A point counts at a level only if the sight angle, the distance band and the
                // view content all reach that level. For example, band 2 with all three contents
                // but a sight angle between HzAngMid and HzAngMax counts at levels 0 and 1 only.
                if (vignetteMinEye && isClearForThresholdArea && viewoutMinFoot) areaClearWithMajorObstruction[0]++;
                if (vignetteMidEye && isClearForThresholdArea1 && viewoutMinFoot && ((viewoutfoot || viewoutEye))) areaClearWithMajorObstruction[1]++;
                if (vignetteMaxEye && isClearForThresholdArea2 && viewoutMinFoot && viewoutfoot && viewoutEye) areaClearWithMajorObstruction[2]++;

                // add for total count for each gridpoint: clear view         
                gp.Results[groupIdx + 9] = 0;
                // Slot +9 gets the highest level met, checked from 3 down, or 0 when none is met.
                // Slot +11, set above, stays 0 from the reallocated array when no non-ground hit
                // was seen.
                if (vignetteMaxEye && isClearForThresholdArea2 && viewoutMinFoot && viewoutfoot && viewoutEye) gp.Results[groupIdx + 9] = 3;
                else if (vignetteMidEye && isClearForThresholdArea1 && viewoutMinFoot && ((viewoutfoot || viewoutEye))) gp.Results[groupIdx + 9] = 2;
                else if (vignetteMinEye && isClearForThresholdArea && viewoutMinFoot) gp.Results[groupIdx + 9] = 1;

                // total area for sampling
                sampleAreasum += gp.Area;
            }

            // Dividing by the double count makes the fractions floating point; with no grid points
            // they become NaN.
            double a = r.AreaGridPoints.Count;
            // Each group writes its own slots: existing fills 3, 5, 7, 9, 11 and 13, and proposed
            // fills 4, 6, 8, 10, 12 and 14.
            r.LitAreas[Helper.CalculationType.View].Result[groupIdx + 3] = areaViewOut5[0] / a;
            r.LitAreas[Helper.CalculationType.View].Result[groupIdx + 5] = areaViewOut5[1] / a;
            r.LitAreas[Helper.CalculationType.View].Result[groupIdx + 7] = areaViewOut5[2] / a;
            r.LitAreas[Helper.CalculationType.View].Result[groupIdx + 9] = areaClearGridpoint[0] / a;
            r.LitAreas[Helper.CalculationType.View].Result[groupIdx + 11] = areaClearGridpoint[1] / a;
            r.LitAreas[Helper.CalculationType.View].Result[groupIdx + 13] = areaClearGridpoint[2] / a;


            // The combined-level fractions and content counts are written only on the proposed
            // pass, so an existing-only run leaves Result[15..19] untouched.
            if (groupIdx == 1)
            {
                r.LitAreas[Helper.CalculationType.View].Result[15] = areaClearWithMajorObstruction[0] / a;
                r.LitAreas[Helper.CalculationType.View].Result[16] = areaClearWithMajorObstruction[1] / a;
                r.LitAreas[Helper.CalculationType.View].Result[17] = areaClearWithMajorObstruction[2] / a;
                r.LitAreas[Helper.CalculationType.View].Result[18] = areaViewOut5[3] / a;
                r.LitAreas[Helper.CalculationType.View].Result[19] = areaViewOut5[4] / a;
            }

            // This is the total grid area, not a fraction; both group passes write the same sum.
            r.LitAreas[Helper.CalculationType.View].Result[20] = sampleAreasum;
        }

        /// <summary>
        /// Turns the accumulated bins into one representative distance and band. areas[5] is the
        /// total counted solid angle (sky, ground and binned hits beyond the window) and areas[4]
        /// is its sky part. Ground is in the total but in no bin, so it lowers every bin's share.
        /// </summary>
        private void ShortestDistFinalResult(AreaDistances cda)
        {
            // shortest distance for band 0
            if (Entity.isZero(cda.areas[5]))
            {
                // No counted solid angle at all gives distance 0 and band -1, which ProcessResult
                // ranks as the worst.
                cda.Shortestdistance = 0; cda.ShortestdistBand = -1;
                return;
            }

            // An all-sky view has no obstruction distance, so it gets the largest distance and the
            // band shortestDists.Length - 2.
            if (Entity.IsEqual(cda.areas[4], cda.areas[5]))
            {
                cda.Shortestdistance = double.MaxValue;
                cda.ShortestdistBand = cda.shortestDists.Length - 2;
                return;
            }

            double dist = double.MaxValue;
            double area = 0, sum = 0;
            // Bins are scanned from nearest upward (0 to 3; areas[4] and [5] are excluded). The
            // first bin whose share of the total view reaches MajorObstructThreshold decides the
            // distance, so a near major obstruction takes priority over farther ones. Bin 0 is
            // judged alone; from bin 1 on, the nearer ranges beyond OutsideDistMin are taken with
            // this one, so an obstruction lying across a range edge (19 to 21 m) is still found.
            for (int i = 0; i < cda.areas.Length - 2; i++)
            {
                // Example, assuming MajorObstructThreshold 0.2 and a total of 1.0. Bin shares
                // 0.05, 0.1 and 0.15 fail at bins 0 and 1, but bin 2 sums 0.1 + 0.15 = 0.25 and
                // passes. That gives dist = (shortestDists[1] + shortestDists[2]) / 0.25.
                area = (i < 2 ? 0 : area) + cda.areas[i];
                sum = (i < 2 ? 0 : sum) + cda.shortestDists[i];
                if ((area > 0) && ((area / cda.areas[5]) >= criteria.MajorObstructThreshold))
                {
                    // Each bin sums distance times solid angle, so this ratio is the solid-angle
                    // weighted mean distance of the bins taken; area > 0 keeps the divisor
                    // positive.
                    dist = sum / area;
                    break;
                }
            }

            // When no bin reaches the threshold, the point is handled like an all-sky view.
            if (dist == double.MaxValue)
            {
                cda.Shortestdistance = double.MaxValue;
                cda.ShortestdistBand = cda.shortestDists.Length - 2;
                return;
            }

            cda.Shortestdistance = dist;
            cda.ShortestdistBand = -1;
            // A mean distance below OutsideDistMin leaves the band at -1. With thresholds of 6, 20
            // and 50, a dist of 25 gives band 1.
            if (dist >= criteria.OutsideDistMax) cda.ShortestdistBand = 2;
            else if (dist >= criteria.OutsideDistMid) cda.ShortestdistBand = 1;
            else if (dist >= criteria.OutsideDistMin) cda.ShortestdistBand = 0;
        }

        /// <summary>
        /// Traces one view direction without images, once per window that has a vertex on or ahead
        /// of the image plane. Every pass adds into the same point slots and accumulator.
        /// </summary>
        private void CalcViewOutForDir(GridPoint gp, LightVector vd, List<Window> wins, int groupIdx, AreaDistances cda, AccelarateIntersect scene)
        {
            foreach (Window wnd in wins)
            {
                // if the window is compeletly behind the plane, skip it.
                if (IsCompeletlyBehindImagePlane(gp.Point, vd, wnd)) continue;
                CalcViewOut(gp, vd, groupIdx, cda, null, null, scene, wnd);
            }
        }

        /// <summary>
        /// Casts one ray through each pixel of a 90-degree perspective camera at the point looking
        /// along vd, and sorts each pixel's solid angle. With a window, only pixels inside the
        /// window's projected box are traced and near hits are dropped. Without one, every pixel is
        /// traced and every hit counts. Images are written only when both image and zbuffer are
        /// given. The zbuffer codes are -1 unset, -2 too near, -3 ground, -4 sky, Double.MaxValue
        /// outside the box, and otherwise the distance.
        /// </summary>
        private void CalcViewOut(GridPoint gp, LightVector vd, int exOrPr, AreaDistances cda, ImageFilm image, double[] zbuffer, AccelarateIntersect scene, Window w = null)
        {
            Camera cam = Camera.Create(Helper.CameraType.Perspective, null, gp.Point, gp.Point.Extent(vd, 1), Width, Height, 90, 0);
            bool withImg = image != null && zbuffer != null;
            // Only image runs assign the scene camera; the batch path generates rays from cam and
            // leaves scene.Camera as it was.
            if (withImg) scene.Camera = cam;

            double minValidDist = -1;
            LBBox cropBB = null;
            if (w != null)
            {
                // Hits no farther than the window's farthest corner plus 0.1 are left out of every
                // view sum. For example, a farthest corner 3.2 m away gives 3.3 m.
                minValidDist = Point3D.FromLightVector(gp.Point).GetMaxDistance(w.Face.BoundingBoxMin.Corners) + 0.1;
                cropBB = windowBBCrop(cam, w.Face.BoundingBoxMin.Corners, w.Face.Normal.IsVertical());
            }

            // Ray casting per scanline
            LightVector oclr = isFalseColor ? new LightVector(-1) : new LightVector(1.0f, 0.75f, 0.0f);
            // lockObj guards the point's shared Results slots and the merge into cda. A new one is
            // made per call, so points traced in parallel by CalcRooms do not contend on it.
            object lockObj = new object();
            // Each worker thread accumulates into its own AreaDistances, which is merged into cda
            // under the lock once per thread; the point's solid-angle sums in gp.Results, shared by
            // all rows, are added under the same lock.
            Parallel.For(0, Height, () => new AreaDistances(true), (int j, ParallelLoopState loopState, AreaDistances subResults) =>
            {
                int ofs = j * Width;
                for (int i = 0; i < Width; i++)
                {
                    int ofsij = i + ofs;
                    // Rays pass through pixel centres; a zero direction marks a pixel outside the
                    // camera's field of view.
                    LightRay r0 = cam.GenerateRay(i + 0.5, j + 0.5, 0, 0);
                    if (r0.Dir.IsZero())
                    {
                        #region out of FOV of the camera
                        if (withImg) image.SetPixel(i, j, new Pixel<LightVector>(oclr, 0));
                        continue;
                        #endregion
                    }

                    if (cropBB != null)
                    {
                        // The box test uses raster columns and rows. A box that never grew keeps
                        // inverted extents, so every pixel fails the test and nothing is traced
                        // for that window.
                        if (cropBB.Extends[0].X <= i && i <= cropBB.Extends[1].X && cropBB.Extends[0].Y <= j && j <= cropBB.Extends[1].Y)
                        {
                            // within the window boundary
                        }
                        else
                        {
                            // MaxValue is written only over the -1 unset marker, so a pixel
                            // already filled through another window in the same buffer keeps its
                            // value.
                            if (withImg && zbuffer[ofsij] == -1)
                            {
                                zbuffer[ofsij] = Double.MaxValue;
                            }
                            continue;
                        }
                    }

                    LightVector c = new LightVector();
                    ISect sect = scene.Trace(r0, false, true, false, true);
                    // Trace moves a start outside the group's box onto the box; distances are from the eye.
                    if (!ISect.IsNull(sect)) sect.Dist = sect.Position.DistanceTo(gp.Point);
                    if (ISect.IsNull(sect))
                    {
                        // the viewing rays captures gray if it does not intersect
                        double sa = cam.PixelSolidangle(i, j);
                        // A miss counts into both the sky bin and the total, and into slot +1 of
                        // the point.
                        subResults.areas[4] += sa;
                        subResults.areas[5] += sa;
                        lock (lockObj) gp.Results[exOrPr + 1] += sa;

                        if (withImg)
                        {
                            zbuffer[ofsij] = -4;
                            c = isFalseColor ? new LightVector(-4) : LightVector.One;
                        }
                    }
                    else
                    {
                        // Shading uses the Raytracer built by CalcWindows or CalcRoomPoint, which
                        // are the only callers that pass an image.
                        if (withImg && !isFalseColor) c = Raytracer.GetPhongShading(sect);

                        // Hits at or within minValidDist add to no sum, so they count neither as
                        // view nor as obstruction.
                        if (sect.Dist > minValidDist)
                        {
                            double sa = cam.PixelSolidangle(i, j);
                            subResults.areas[5] += sa;
                            // Ground hits add to the total and to slot +5 but to no distance bin,
                            // so ground never sets the obstruction distance.
                            if (sect.Thing.Tag == "GROUND")
                            {
                                // nothing between ground and viewer...
                                lock (lockObj) gp.Results[exOrPr + 5] += sa;   // out view for both foot and eye

                                if (withImg)
                                {
                                    zbuffer[ofsij] = -3;
                                    if (isFalseColor) c = new LightVector(-3);
                                }
                            }
                            else
                            {
                                double dst = sect.Dist;
                                if (cropBB != null)
                                {
                                    // A second trace with other flags looks along the same ray for
                                    // the window. If it finds this window's tag, the distance is
                                    // measured from that window point to the obstruction instead
                                    // of from the eye.
                                    ISect sect2 = scene.Trace(r0, false, false, true);
                                    if (!ISect.IsNull(sect2) && sect2.Thing.Tag == w.UniqueId)
                                    {
                                        dst = sect2.Position.DistanceTo(sect.Position);
                                    }
                                }

                                lock (lockObj) gp.Results[exOrPr + 3] += sa;   // out view for eye

                                // Bins the hit by distance into this worker's own accumulator,
                                // which is merged later under the lock.
                                SetAngleDist(dst, sa, subResults);

                                if (withImg)
                                {
                                    zbuffer[ofsij] = dst;
                                    if (isFalseColor) c = new LightVector(dst);
                                }
                            }
                        }
                        else if (withImg)
                        {
                            // sect.Dist <= minValidDist
                            zbuffer[ofsij] = -2;
                            if (isFalseColor) c = new LightVector(-2);
                        }
                    }
                    if (withImg)
                    {
                        image.SetPixel(i, j, new Pixel<LightVector>(c, 0));
                    }
                }

                // Returning the accumulator hands it to the next row run by the same worker.
                return subResults;
            },
            (AreaDistances lastResult) =>
            {
                // Runs once per worker after its rows are done. Adding into cda, rather than
                // assigning, lets several windows and both directions keep adding into one
                // accumulator.
                lock (lockObj)
                {
                    for (int i = 0; i < lastResult.areas.Length; i++)
                    {
                        cda.areas[i] += lastResult.areas[i];
                    }

                    for (int i = 0; i < lastResult.shortestDists.Length; i++)
                    {
                        cda.shortestDists[i] += lastResult.shortestDists[i];
                    }
                }
            }
            );
        }

        /// <summary>
        /// Traces a single image from the first window's calculation point along its face normal,
        /// with no window crop or near-hit cutoff. It stores the image, the depth buffer, two null
        /// back-view slots and the traced point in the window's Tag. The scene is the existing one
        /// when renderGroups lists it, otherwise the proposed one. Returns 1.
        /// </summary>
        public override int CalcWindows(List<Window> wins, List<Helper.GROUPS> renderGroups)
        {
            Window w = wins[0];

            ImageFilm image = new ImageFilm(Width, Height, 0);
            ImageFilm imageback = null;
            double[] zbuffer = new double[Width * Height];
            double[] zbufferback = null;
            // -1 marks pixels that no pass has written.
            for (int i = 0; i < zbuffer.Length; i++) zbuffer[i] = -1;

            # region calculate each gridpoint for view out
            int exOrPr = 0; // assume the renderGroups only contain GROUPS.EXISTING or GROUPS.PROPOSED
            AccelarateIntersect scene;
            if (renderGroups.Contains(Helper.GROUPS.EXISTING))
                scene = ExistingScene;
            else
            {
                exOrPr = 1;
                scene = ProposedScene;
            }

            // The renderer supplies shading for image pixels, so it is built on the same scene
            // before tracing.
            Raytracer = new RayBriroliaRender(scene, Width, Height, true);

            AreaDistances cda = new AreaDistances(true);
            cda.Shortestdistance = Double.MinValue;
            cda.ShortestdistBand = -1;
            GridPoint objjPoint = new GridPoint(w.CalcPoint.ToLightVector(), w.Face.Normal.ToLightVector(), null);
            // Sixteen slots: the pass uses 1 to 6 by group, and 8 to 15 receive the distance, the
            // band and the six accumulated areas.
            objjPoint.Results = new double[16];
            CalcViewOut(objjPoint, objjPoint.Normal, exOrPr, cda, image, zbuffer, scene);
            ShortestDistFinalResult(cda);
            objjPoint.Results[8] = cda.Shortestdistance;
            objjPoint.Results[9] = cda.ShortestdistBand;
            objjPoint.Results[10] = cda.areas[0];
            objjPoint.Results[11] = cda.areas[1];
            objjPoint.Results[12] = cda.areas[2];
            objjPoint.Results[13] = cda.areas[3];
            objjPoint.Results[14] = cda.areas[4];
            objjPoint.Results[15] = cda.areas[5];
            # endregion

            // The Tag order matches CalcRoomPoint's returned array, except that the last entry is
            // the traced point rather than the sight-line endpoints.
            w.Tag = new object[] { image, zbuffer, imageback, zbufferback, objjPoint };

            return 1;
        }

        /// <summary>
        /// Recomputes one grid point of a room in detail: horizontal sight lines and angle, a
        /// forward image along the view direction, and, when a window lies behind that plane, a
        /// second image looking the other way. Returns the image, the depth buffer, the back image
        /// and back buffer (both null without a reverse view), and the sight-line endpoints of each
        /// window.
        /// </summary>
        public override object CalcRoomPoint(Room room, GridPoint gp, Helper.GROUPS gr)
        {
            // Reallocating clears earlier values; slots 8 to 15 get the same distance, band and
            // area layout as in CalcWindows.
            gp.Results = new double[16];

            List<LightVector[]> endpoints = new List<LightVector[]>();

            ImageFilm image = new ImageFilm(Width, Height, 0);
            ImageFilm imageback = null;
            double[] zbuffer = new double[Width * Height];
            double[] zbufferback = null;
            // set null value
            for (int i = 0; i < zbuffer.Length; i++)
            {
                zbuffer[i] = -1;
            }

            # region calculate each gridpoint for view out
            int exOrPr = 0; // assume the renderGroups only contain GROUPS.EXISTING or GROUPS.PROPOSED

            AccelarateIntersect scene;
            if (gr == Helper.GROUPS.EXISTING)
                scene = ExistingScene;
            else
            {
                exOrPr = 1;
                scene = ProposedScene;
            }

            Raytracer = new RayBriroliaRender(scene, Width, Height, true);

            // k stays 0, so every window's angle sums into slot 0, as in horizontalSightAngle.
            int k = 0;
            foreach (Window wnd in room.Windows)
            {
                LightVector[] endps = this.horizontalSightlinesEndpoints(gp.Point, wnd, scene);
                if (endps != null)
                {
                    endpoints.Add(endps);
                    gp.Results[k] += this.AngleBetweenThreePoints(gp.Point, endps);
                }
            }

            // The batch path uses the major facade direction, but this path uses the grid point's
            // own normal when the room has no horizontal window.
            LightVector vd0 = room.HasHorizontalWindow ? new LightVector(0, 1, 0) : gp.Normal;

            AreaDistances cda = new AreaDistances(true);
            cda.Shortestdistance = Double.MinValue;
            cda.ShortestdistBand = -1;
            foreach (Window w in room.Windows)
            {
                // if the window is compeletly behind the plane, skip it.
                if (IsCompeletlyBehindImagePlane(gp.Point, vd0, w)) continue;

                // Every window draws into the same image and buffer, each tracing only inside its
                // own projected box.
                CalcViewOut(gp, vd0, exOrPr, cda, image, zbuffer, scene, w);
            }

            if (AnyWindowBehindImagePlane(gp.Point, vd0, room.Windows))
            {
                // After the flip, windows wholly behind the reversed plane are skipped in the back
                // view.
                vd0 = -vd0;

                // still need another image film to calculate for views away from normal direction
                imageback = new ImageFilm(Width, Height, 0);
                zbufferback = new double[Width * Height];
                for (int i = 0; i < zbufferback.Length; i++) zbufferback[i] = -1;

                foreach (Window w in room.Windows)
                {
                    // if the window is compeletly behind the plane, skip it.
                    if (IsCompeletlyBehindImagePlane(gp.Point, vd0, w)) continue;

                    CalcViewOut(gp, vd0, exOrPr, cda, imageback, zbufferback, scene, w);
                }
            }

            // Both directions' bins were merged into cda, so one distance and band describe the
            // whole point.
            ShortestDistFinalResult(cda);
            gp.Results[8] = cda.Shortestdistance;
            gp.Results[9] = cda.ShortestdistBand;
            gp.Results[10] = cda.areas[0];
            gp.Results[11] = cda.areas[1];
            gp.Results[12] = cda.areas[2];
            gp.Results[13] = cda.areas[3];
            gp.Results[14] = cda.areas[4];
            gp.Results[15] = cda.areas[5];
            # endregion

            return new object[] { image, zbuffer, imageback, zbufferback, endpoints };
        }

        /// <summary>
        /// Builds the window's screen rectangle in raster coordinates from its bounding-box
        /// corners. The extents start inverted so that the first projected point sets them. Besides
        /// each corner, every edge adds its point nearest the camera and, where the edge crosses
        /// the camera's forward plane, that crossing point. This lets an edge with one corner
        /// behind the camera still contribute the part ahead of it.
        /// </summary>
        private LBBox windowBBCrop(Camera cam, List<Point3D> minBB3d, bool isVer)
        {
            LBBox bb = new LBBox();
            bb.Extends = new LightVector[] { new LightVector(double.MaxValue), new LightVector(double.MinValue) };

            LightVector[] w = new LightVector[] { minBB3d[0].ToLightVector(), minBB3d[1].ToLightVector(), minBB3d[2].ToLightVector(), minBB3d[3].ToLightVector() };
            Plane pln = new Plane(cam.Position, cam.Forward);
            // Plane through the camera with a vertical normal; for a vertical window, each
            // crossing point is also projected to camera height and added.
            Plane plnver = new Plane(cam.Position, new LightVector(0, 0, 1));
            LightVector isectP = new LightVector();
            for (int i = 0; i < 4; i++)
            {
                LightVector p0 = w[i], p1 = w[(i + 1) % 4];

                Expand2dBB(cam, bb, p0);
                Expand2dBB(cam, bb, cam.Position.ClosestPointToLine(p0, p1));

                if (pln.Intersect(new Line(Point3D.FromLightVector(p0), Point3D.FromLightVector(p1)), out isectP))
                {
                    Expand2dBB(cam, bb, isectP);

                    if (isVer)
                    {
                        Expand2dBB(cam, bb, plnver.Project(isectP));
                    }
                    else
                    {
                        // For a horizontal window, a camera inside the window's plan rectangle,
                        // spanned from corner 0 by the edges to corners 1 and 3, extends the box's
                        // top to row 0.
                        if (IsWithinRectangle2D(cam.Position, w[0], w[1], w[3]))
                        {
                            // checks if camera is within the upward extension of the window
                            // ensures that the sky region is also generated
                            bb.Extends[0].Y = 0;
                        }
                    }
                }
            }

            // Widens the box by 4 pixels per side. On an inverted box that never grew, the margin
            // leaves min still above max.
            int margin = 4;
            bb.Extends[0].X -= margin; bb.Extends[0].Y -= margin;
            bb.Extends[1].X += margin; bb.Extends[1].Y += margin;

            return bb;
        }

        /// <summary>
        /// Tests in plan view whether p projects inside the rectangle spanned from p0 by edges to
        /// p1 and p3, requiring each dot product to lie strictly between 0 and the edge's squared
        /// length. A degenerate edge gives false, and a zero dot product on either edge returns
        /// true without checking the other edge. Example: p0 (0,0), p1 (4,0), p3 (0,2) and p (1,1)
        /// give dots 4 in (0,16) and 2 in (0,4), so the result is true.
        /// </summary>
        private bool IsWithinRectangle2D(LightVector p, LightVector p0, LightVector p1, LightVector p3)
        {
            // Heights are zeroed so that only x and y take part.
            p.Z = 0; p0.Z = p1.Z = p3.Z = 0;

            LightVector p0p = p - p0; LightVector p0p0 = p1 - p0;
            if (p0p0.IsZero()) return false;
            LightVector p0p1 = p3 - p0;
            if (p0p1.IsZero()) return false;

            double dot0 = p0p.Dot(p0p0);
            if (Entity.isZero(dot0)) return true;
            double dot01 = p0p.Dot(p0p1);
            if (Entity.isZero(dot01)) return true;

            return (0 < dot0) && (dot0 < p0p0.Dot(p0p0)) && (0 < dot01) && (dot01 < p0p1.Dot(p0p1));
        }

        /// <summary>
        /// Points behind the camera, with a dot against Forward below -Tolerance, are ignored.
        /// Points on the camera plane, such as the crossing points from windowBBCrop, pass the
        /// test.
        /// </summary>
        private void Expand2dBB(Camera cam, LBBox aabb, LightVector p)
        {
            LightVector ptocam = p - cam.Position;
            ptocam.Normalize();
            if (ptocam.Dot(cam.Forward) >= -Entity.Tolerance)
            {
                LightVector p2d = cam.WorldToRaster(p);
                aabb.Extends[0].X = Math.Min(aabb.Extends[0].X, p2d.X);
                aabb.Extends[0].Y = Math.Min(aabb.Extends[0].Y, p2d.Y);
                aabb.Extends[1].X = Math.Max(aabb.Extends[1].X, p2d.X);
                aabb.Extends[1].Y = Math.Max(aabb.Extends[1].Y, p2d.Y);
            }
        }

        /// <summary>
        /// Gets a world-space point in screen space where the ray from viewpoint thru it intersects with the window.
        /// </summary>
        private bool HorizontalScanline(LightVector vp, LightVector sp, LightVector tan, LightVector binorm, double stan, double sbinorm, string wid, AccelarateIntersect scene, out LightVector isectP)
        {
            // Scans a grid of samples from sp: rows step sbinorm along binorm, samples in a row
            // step stan along tan. The first sample whose ray from vp reaches the window tagged
            // wid is returned in isectP, which stays zero when the scan returns false. Samples
            // stop short of the far end of either direction, because the last index is one below
            // the truncated count.
            isectP = LightVector.Zero;
            // Sample counts are truncated, so an edge shorter than its step yields zero samples
            // and the scan returns false. The counts come from the edges' lengths (the window's
            // width and height); the steps then run along the edges' directions.
            int tansamples = (int)(tan.Length() / stan);
            int binormsamples = (int)(binorm.Length() / sbinorm);
            // Normalising after the counts are taken makes each step move exactly stan or sbinorm
            // along its direction.
            tan.Normalize(); binorm.Normalize();
            for (int binormsample = 0; binormsample < binormsamples; binormsample++)
            {
                // increase in vertical direction
                LightVector binormP = sp.Extent(binorm, binormsample * sbinorm);
                for (int tansample = 0; tansample < tansamples; tansample++)
                {
                    // increase in horizontal direction
                    LightVector tanP = binormP.Extent(tan, tansample * stan);
                    LightVector rayDir = tanP - vp; rayDir.Normalize();

                    LightRay r = new LightRay(vp, rayDir);
                    // A sample counts only when the trace reports this window's tag; a sample
                    // whose ray hits some other object first is skipped.
                    ISect iSect = scene.Trace(r, false, false, true);

                    if (!ISect.IsNull(iSect) && iSect.Thing.Tag == wid)
                    {
                        isectP = tanP;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the endpoints of the vertical scanline aligned to the window edges.
        /// </summary>
        private LightVector[] horizontalSightlinesEndpoints(LightVector vp, Window w, AccelarateIntersect scene)
        {
            // Finds where the horizontal sight line through the window starts and ends as seen
            // from vp. ep0 and ep1 are the points nearest vp on two opposite edges; for a
            // horizontal face, the other edge pair replaces them when it subtends a wider angle at
            // vp. Each end is then moved to the first sample, scanning from its own side, whose
            // ray actually reaches the window.
            LightVector p0 = w.Face.BoundingBoxMin.Corners[0].ToLightVector();
            LightVector p1 = w.Face.BoundingBoxMin.Corners[1].ToLightVector();
            LightVector p2 = w.Face.BoundingBoxMin.Corners[2].ToLightVector();
            LightVector p3 = w.Face.BoundingBoxMin.Corners[3].ToLightVector();

            // horizontal sightline end on the left side of window

            // find two endpoint of horizontal sight line
            LightVector ep0 = vp.ClosestPointToLine(p0, p1);
            LightVector ep1 = vp.ClosestPointToLine(p3, p2);
            // H: edge of surface stepped across by the scanline
            LightVector tan = p1 - p0;

            if (w.Face.IsHorizontal())
            {
                LightVector alt0 = vp.ClosestPointToLine(p0, p3);
                LightVector alt1 = vp.ClosestPointToLine(p1, p2);

                // Keeps the pair seen under the wider angle and switches the stepping edge to
                // match.
                if ((alt0 - vp).Angle(alt1 - vp) > (ep0 - vp).Angle(ep1 - vp))
                {
                    ep0 = alt0;
                    ep1 = alt1;
                    tan = p3 - p0;
                }
            }

            LightVector[] rtn = new LightVector[2] { ep0, ep1 };

            //stan for width of window, sbinorm for height of window
            double stan = 0.01, sbinorm = 0.05;

            // calculate the intersection point for sht
            // for each horizontal
            LightVector rayDir = ep1 - ep0;

            // tan is turned to have a positive component along ep0 - vp; a tan at right angles to
            // that line is flipped as well.
            LightVector dir = rtn[0] - vp;
            dir.Normalize();
            if (dir.Dot(tan) <= 0)
            {
                tan = -tan;
            }

            LightVector isectP;

            // If no sample is visible when scanning from the ep0 side, both endpoints become vp,
            // which AngleBetweenThreePoints turns into 0. If only the second scan fails, the far
            // end stays at ep1.
            if (HorizontalScanline(vp, ep0, rayDir, tan, stan, sbinorm, w.UniqueId, scene, out isectP))
            {
                rtn[0] = isectP;

                if (HorizontalScanline(vp, ep1, -rayDir, tan, stan, sbinorm, w.UniqueId, scene, out isectP))
                {
                    rtn[1] = isectP;
                }

                return rtn;
            }
            else
            {
                return new LightVector[] { vp, vp };
            }
        }

        /// <summary>
        /// Calculates the angle subtended from the viewpoint. &lt;0,180&gt;
        /// </summary>
        private double AngleBetweenThreePoints(LightVector vp, LightVector[] endps)
        {
            // A zero-length direction, as with the vp, vp endpoints of an unseen window, returns 0
            // instead of an undefined angle.
            LightVector d = endps[0] - vp;
            if (d.Normalize() == 0) return 0;
            LightVector dd = endps[1] - vp;
            if (dd.Normalize() == 0) return 0;

            return Helper.ToDegree(d.Angle(dd));
        }

        /// <summary>
        /// Returns true as soon as any window faces against dir or has a vertex strictly behind the
        /// plane through vp with normal dir; an empty list gives false. Callers use it to decide
        /// whether a reverse view is traced.
        /// </summary>
        private bool AnyWindowBehindImagePlane(LightVector vp, LightVector dir, List<Window> wins)
        {
            foreach (Window wnd in wins)
            {
                // check the normal of the window 
                if (dir.Dot(wnd.Face.Normal.ToLightVector()) < 0) return true;

                foreach (Point3D p in wnd.Face.Vertecies)
                {
                    LightVector pt = p.ToLightVector() - vp;
                    pt.Normalize();

                    // check the points of the window
                    if (dir.Dot(pt) < 0) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true only when every vertex lies strictly behind the plane. One vertex on or
        /// ahead of the plane keeps the window, and a face without vertices counts as behind.
        /// </summary>
        private bool IsCompeletlyBehindImagePlane(LightVector vp, LightVector dir, Window w)
        {
            foreach (Point3D p in w.Face.Vertecies)
            {
                LightVector pt = p.ToLightVector() - vp;
                pt.Normalize();

                // check the points of the window
                if (dir.Dot(pt) >= 0) return false;
            }
            return true;
        }

        /// <summary>
        /// Adds the pixel's solid angle to the bin for its distance, and distance times solid angle
        /// to the matching shortestDists entry, so a bin's weighted mean is later sum / area.
        /// Example: 0.001 sr at 10 m and 0.003 sr at 20 m in one bin give area 0.004 and sum 0.07,
        /// a mean of 17.5 m.
        /// </summary>
        private void SetAngleDist(double dist, double sang, AreaDistances cda)
        {
            double d = dist * sang;

            // Bin 0 collects hits nearer than OutsideDistMin, and ShortestDistFinalResult judges
            // it on its own.
            if (dist < criteria.OutsideDistMin)
            {
                cda.areas[0] += sang;
                cda.shortestDists[0] += d;
            }
            else
            {
                // Bins 1 to 3 are distance ranges, each hit in one of them: OutsideDistMin up to
                // OutsideDistMid, up to OutsideDistMax, and beyond, so ShortestDistFinalResult
                // finds the nearest range holding a major obstruction.
                if (dist < criteria.OutsideDistMid)
                {
                    cda.areas[1] += sang;
                    cda.shortestDists[1] += d;
                }
                else if (dist < criteria.OutsideDistMax)
                {
                    cda.areas[2] += sang;
                    cda.shortestDists[2] += d;
                }
                else
                {
                    cda.areas[3] += sang;
                    cda.shortestDists[3] += d;
                }
            }
        }
        #endregion
    }
}
