/*
 * Calculates sun amenity by counting, at each point, the helper's sun dots whose rays reach the
 * sky. CalcAmenities runs the existing and then the proposed group for each amenity in turn. It
 * stores results per grid point and, unless colour banding is on, draws contours at the
 * calculation factor. CalcQuad and CalcMeshVertices store existing, proposed and their ratio for
 * mesh elements through CalcPoint, which offsets the viewpoint before counting. Initialize must
 * run first, as Calc reads the sun dots from the helper it casts there.
 */
using BridaNex;
using static BridaNex.Helper;
using Settings = DrasaVan.BusinessLayer.Settings;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DravoVan.BusinessLayer.Calculation
{
    class RayAmenityCalc : RayBriroliaCalc
    {
        /// <summary>
        /// Same object as calcHelper, cast in Initialize; null until then.
        /// </summary>
        AMENITYCalcHelper amenityHelper;

        public RayAmenityCalc(int width, int height) : base(width, height) { }

        public override int CalcAmenities(List<Amenity> amenities, List<GROUPS> renderGroups)
        {
            if (amenities.HasNoElement()) return -1;

            // bllObject must be an AmenityBll; the cast throws otherwise.
            AmenityBll amenityBll = (AmenityBll)bllObject;
            double realFactor = amenityBll.GetCalculationFactor(CalcType) - 0.001; // minimal difference added upon calculation.
            Initialize(renderGroups);
            Console.WriteLine("{0} Amenities...", amenities.Count);

            for (int i = 0; i < amenities.Count; i++)
            {
                Amenity amnt = amenities[i];
                // An amenity with no area points is only reported here; it still enters the
                // calculation below.
                if (amnt.AreaGridPoints.HasNoElement())
                {
                    Console.WriteLine("{0}.{1}: no calculation points", i + 1, amnt.UniqueId);
                }
                else
                {
                    int pointCount = amnt.PerimeterGridPoints == null ? 0 : amnt.PerimeterGridPoints.Count;
                    // The printed count is area plus perimeter points, a missing perimeter list
                    // counting as zero.
                    Console.WriteLine("{0}.{1}: {2} points ", i + 1, amnt.UniqueId, amnt.AreaGridPoints.Count + pointCount);
                }
                try
                {
                    // Existing is calculated before proposed, each followed by its contour when
                    // colour banding is off. An abort between them returns 0 with only the
                    // existing results stored.
                    if (calcHelper.hasEx)
                    {
                        if (Abort) return 0;
                        CalcAmenity(amnt, GROUPS.EXISTING);
                        if (!Settings.ProjectDetails.Instance.AmenityColorBanding)
                            amenityBll.CalculateContour(amnt, realFactor, CalcType, GROUPS.EXISTING);
                    }
                    if (calcHelper.hasPr)
                    {
                        if (Abort) return 0;
                        CalcAmenity(amnt, GROUPS.PROPOSED);
                        if (!Settings.ProjectDetails.Instance.AmenityColorBanding)
                            amenityBll.CalculateContour(amnt, realFactor, CalcType, GROUPS.PROPOSED);
                    }
                }
                catch (Exception ex)
                {
                    // A failure in either group is logged and the amenity added to
                    // EntityErrorList; a failure in the proposed group leaves the existing results
                    // already stored.
                    string message = string.Format("{0}: {1}\n", amnt.UniqueId, ex.Message);
                    Console.WriteLine(message);
                    Helper.Logger.Log(message + ex.StackTrace);
                    EntityErrorList.Add(amnt);
                    continue;
                }
            }
            // Finishing the list returns -1, as an empty list does; only an abort returns 0.
            return -1;
        }

        void CalcAmenity(Amenity amnt, GROUPS gr)
        {
            // The shared Raytracer's scene is switched to the group's scene before the parallel
            // loops, which all read it. Results go to slot 0 for existing and slot 1 for proposed.
            Raytracer.Scene = (gr == GROUPS.EXISTING) ? CalculationBll.ExistingScene : CalculationBll.ProposedScene;
            int index = (gr == GROUPS.EXISTING) ? 0 : 1;
            // Area points are traced from their own point and normal, with no offset.
            Parallel.ForEach(amnt.AreaGridPoints, (gp) => gp.Results[index] = Calc(gp.Point, gp.Normal, Raytracer));

            if (amnt.PerimeterGridPoints.HasElement())
            {
                // A flat amenity's perimeter points are moved 0.015 inward before tracing, as the ROL engine moves a
                // room's, so a point lying on a wall does not start its rays inside that wall (a sloped amenity's are
                // nudged off its face along the normal by the preparation, and moved in plan they would leave it).
                var inward = amnt.Face.IsHorizontal() ? RaySFCalc.InwardOffset(amnt) : 0;
                Parallel.For(0, amnt.PerimeterGridPoints.Count, (i) => amnt.PerimeterGridPoints[i].Results[index] = Calc(amnt.OffsetPointFromPrimeter(i, inward, null), amnt.PerimeterGridPoints[i].Normal, Raytracer));
            }
        }

        protected virtual double Calc(LightVector vp, LightVector normal, BriroliaRender raycaster)
        {
            // sunlowestAltitude is converted to radians to compare with sundot.Va; dots lower than
            // it are skipped.
            double altitudeLowest = amenityHelper.sunlowestAltitude.ToRadian();
            double amount = 0;

            foreach (var sundot in amenityHelper.sundots)
            {
                if (sundot.Va < altitudeLowest) continue;
                LightRay ray = LightRay.CreateRay(vp, (3 * Math.PI / 2.0) - sundot.Ha, sundot.Va);

                // -ve value reflects an approx. of 90 Degrees
                if (ray.Dir.Dot(normal) < 0) continue;

                ISect isect = raycaster.Scene.TraceFirst(ray);
                LightVector4 col = raycaster.RenderTriangleWithTransparency(ref isect);
                // A dot counts only when isect is null after the transparency render, which
                // receives it by ref and may change it. An alpha strictly between 0 and 1 counts 1
                // - W, and any other alpha counts 1. Example: 40 clear dots plus one with W of
                // 0.25 give 40.75.
                if (ISect.IsNull(isect))
                {
                    if (0 < col.W && col.W < 1)
                        amount += (1 - col.W);
                    else
                        amount++;
                }
            }

            return amount;
        }

        public override void Initialize(List<GROUPS> renderGroups)
        {
            base.Initialize(renderGroups);

            // Calc reads the sun dots and lowest altitude from this helper, so Initialize must
            // precede any Calc; a helper of another type makes the cast throw.
            amenityHelper = (AMENITYCalcHelper)calcHelper;
        }

        protected override void CalcQuad(Quad q, BriroliaRender raycaster)
        {
            // Slots hold existing, proposed and ratio. -1 marks a group not calculated, and the
            // ratio is set only when both groups are.
            q.Results = new double[3];
            for (int i = 0; i < 3; i++)
                q.Results[i] = -1D;
            if (calcHelper.hasEx)
                q.Results[0] = CalcPoint(q.Face.Centre, q.Face.Normal.ToLightVector(), GROUPS.EXISTING, null, raycaster);
            if (calcHelper.hasPr)
                q.Results[1] = CalcPoint(q.Face.Centre, q.Face.Normal.ToLightVector(), GROUPS.PROPOSED, null, raycaster);

            if (calcHelper.hasEx && calcHelper.hasPr)
            {
                double ratio = Helper.Ratio(q.Results[1], q.Results[0], (int)Rel.NEW_MINUS);
                // A non-finite ratio from Helper.Ratio is stored as 1.
                if (Double.IsInfinity(ratio) || Double.IsNaN(ratio))
                    ratio = 1D;

                q.Results[2] = ratio;
            }
        }

        protected override void CalcMeshVertices(Vertex v, BriroliaRender raycaster)
        {
            // Same as CalcQuad, but traced from the vertex point and normal rather than the face
            // centre and normal.
            v.Results = new double[3];
            for (int i = 0; i < 3; i++)
                v.Results[i] = -1D;
            if (calcHelper.hasEx)
                v.Results[0] = CalcPoint(v.Point, v.Normal, GROUPS.EXISTING, null, raycaster);
            if (calcHelper.hasPr)
                v.Results[1] = CalcPoint(v.Point, v.Normal, GROUPS.PROPOSED, null, raycaster);

            if (calcHelper.hasEx && calcHelper.hasPr)
            {
                double ratio = Helper.Ratio(v.Results[1], v.Results[0], (int)Rel.NEW_MINUS);
                if (Double.IsInfinity(ratio) || Double.IsNaN(ratio))
                    ratio = 1D;

                v.Results[2] = ratio;
            }
        }

        /// <summary>
        /// Calculates the total sunlight amount of sun dots according to the specified scene (existing or proposed)
        /// </summary>
        public override double CalcPoint(Point3D position, LightVector direction, GROUPS gr, Random rand = null, BriroliaRender raycaster = null)
        {
            // raycaster must be given despite its null default, as its scene is set straight away.
            raycaster.Scene = (gr == GROUPS.EXISTING) ? CalculationBll.ExistingScene : CalculationBll.ProposedScene;
            LightVector vp = position.ToLightVector();
            // The viewpoint is first moved 0.001 along the direction, then passed with 0.1 and the
            // scene to AdjustViewPointForBackFaces before the sun dots are counted.
            vp = AdjustViewPointForBackFaces(vp.Extent(direction, 0.001), direction, 0.1, raycaster.Scene);

            return Calc(vp, direction, raycaster);
        }

    }
}
