/*
 * Runs raytraced sky calculations for facades, windows and rooms on top of CalculationBll, and
 * each run starts with Initialize. Initialize builds the calculation helper, its image helper, the
 * background image and the default scene lighting. CalcFacade and its vertex variant spread each
 * mesh's sensors over parallel workers, each worker with its own renderer, and pass each quad or
 * vertex to an overridable hook. CalcWindow and CalcRooms instead share the inherited Raytracer
 * field: they pick the existing or proposed scene, clear its pixel buffer, render into it and read
 * a sky share back through GetResult. Sloped window faces skip the image and use
 * CalcDirectSkyComponent, which sums sky luminance patch by patch.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading.Tasks;
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure;

namespace DravoVan.BusinessLayer.Calculation
{
    /// <summary>
    /// Keeps one shared renderer in the inherited Raytracer field; scenes and sky illuminance are
    /// attached to it per call rather than at construction.
    /// </summary>
    internal class RayBriroliaCalc : CalculationBll
    {
        /// <summary>
        /// Built by Initialize from the factory for the current CalcType; every calculation method
        /// reads it, so Initialize must run first.
        /// </summary>
        protected CalculationHelper calcHelper;

        public RayBriroliaCalc(int width, int height) : base(width, height)
        {
            // The renderer starts with a null scene; CalcWindow and RenderRoomPoint assign the
            // existing or proposed scene before each render.
            this.Raytracer = new RayBriroliaRender(null, width, height, true);
        }

        public virtual void Initialize(List<GROUPS> renderGroups)
        {
            // The helper is created, given an image helper of the calculation size and initialised
            // with the render groups before the background is fetched from that image helper.
            calcHelper = CalculationFactory.GetHelperInstance(this.CalcType, this);
            calcHelper.imageHelper = new ImageHelper(Width, Height);
            calcHelper.Init(renderGroups);
            this.Raytracer.BackgroundData = calcHelper.imageHelper.GetBackgroundData(Raytracer.Width, Raytracer.Height);

            // Default lights are enabled only on the scenes that are present, with the diffuse and
            // specular intensities from the raytracing settings.
            DrasaVan.BusinessLayer.Calculation.AccelerateBll acceleratebll = new AccelerateBll();
            if (ProposedScene != null)
            {
                acceleratebll.EnableDefaultLight(ProposedScene, Settings.Instance.ConfigSection.Raytracing.DiffuseIntensity,
                                                                    Settings.Instance.ConfigSection.Raytracing.SpecularIntensity);
            }
            if (ExistingScene != null)
            {
                acceleratebll.EnableDefaultLight(ExistingScene, Settings.Instance.ConfigSection.Raytracing.DiffuseIntensity,
                                                                    Settings.Instance.ConfigSection.Raytracing.SpecularIntensity);
            }

            // Specular power goes to the shared renderer only; the per-worker renderers made in
            // CalcFacade do not get this call.
            this.Raytracer.SetSpecularShadingPower(Settings.Instance.ConfigSection.Raytracing.SpecularPower);
        }

        /// <summary>
        /// Empty here, so a facade run does no per-quad work unless a derived class overrides it;
        /// it receives the worker's own renderer.
        /// </summary>
        protected virtual void CalcQuad(Quad q, BriroliaRender raycaster)
        { }

        /// <summary>
        /// Empty here as well; the vertex-based facade run hands each mesh vertex to it together
        /// with the worker's renderer.
        /// </summary>
        protected virtual void CalcMeshVertices(Vertex p, BriroliaRender raycaster)
        { }

        /// <summary>
        /// div is the sky patch angle in degrees, logged and stored on the helper as skydiv; with
        /// vertexCalculation the work moves to CalculateVertexBasedFacade and nothing below runs.
        /// </summary>
        public override void CalcFacade(List<Mesh> meshes, List<GROUPS> grps, bool vertexCalculation, double div)
        {
            Logger.Log("Sky patch angle: {0} degree", div);
            if (vertexCalculation)
            {
                this.CalculateVertexBasedFacade(meshes, grps, div);
                return;
            }

            try
            {
                Initialize(grps);
                // The sensor count is the number of quads over all meshes and is only printed to
                // the console.
                int total = 0;
                meshes.ForEach(m => total += m.Quads.Count);
                Console.WriteLine();
                Console.WriteLine("{0} sensors", total);

                calcHelper.skydiv = div;
                // One RGB sky illuminance of the calculation size is shared by all workers; each
                // worker's renderer is pointed at it before each quad.
                var skyIllu = SkyIlluminanceFactory.CreateByDiagramType(Diagram_Type.RGB, Width, Height, 1.0);
                foreach (Mesh m in meshes)
                {
                    // Meshes are processed one after another, and the quads inside a mesh in
                    // parallel.
                    int faceQuadCount = m.Quads.Count;
                    // Each worker gets its own RayBriroliaRender, so pixel buffers are never shared
                    // between threads.
                    Parallel.For<RayBriroliaRender>(0, faceQuadCount, Helper.ParallelismOptions, () => new RayBriroliaRender(null, Width, Height, true), (i, loopState, raycaster) =>
                    {
                        // Stop only keeps further iterations from starting; the current iteration
                        // still goes on to CalcQuad.
                        if (Abort)
                        {
                            loopState.Stop();
                        }

                        var q = m.Quads[i];
                        raycaster.SkyIllum = skyIllu;
                        CalcQuad(q, raycaster);
                        return raycaster;
                    },
                                           raycast =>
                                           {
                                           });
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one thrown inside a worker and surfaced by Parallel.For,
                // ends the whole run; it is logged with its stack trace and a single placeholder
                // Quad named after CalcType is added to EntityErrorList.
                string s = string.Format("CalcFacade: {0}\n", ex.Message);
                Logger.Log(s + ex.StackTrace);
                var q = new Quad();
                q.Name = this.CalcType.ToString() + " Facade Quad";
                this.EntityErrorList.Add(q);
            }
        }

        /// <summary>
        /// Same flow as CalcFacade with mesh vertices as sensors, each passed to CalcMeshVertices;
        /// failures are reported under the same facade placeholder name.
        /// </summary>
        private void CalculateVertexBasedFacade(List<Mesh> meshes, List<GROUPS> grps, double div)
        {
            try
            {
                Initialize(grps);
                int total = 0;
                meshes.ForEach(m => total += m.Vertices.Count);
                Console.WriteLine();
                Console.WriteLine("{0} sensors", total);

                calcHelper.skydiv = div;
                var skyIllu = SkyIlluminanceFactory.CreateByDiagramType(Diagram_Type.RGB, Width, Height, 1.0);
                foreach (Mesh m in meshes)
                {
                    int faceQuadCount = m.Vertices.Count;
                    Parallel.For<RayBriroliaRender>(0, faceQuadCount, Helper.ParallelismOptions, () => new RayBriroliaRender(null, Width, Height, true), (i, loopState, raycaster) =>
                    {
                        if (Abort)
                        {
                            loopState.Stop();
                        }

                        raycaster.SkyIllum = skyIllu;
                        CalcMeshVertices(m.Vertices[i], raycaster);
                        return raycaster;
                    },
                                           raycast =>
                                           {
                                           });
                }
            }
            catch (Exception ex)
            {
                string s = string.Format("CalcFacade: {0}\n", ex.Message);
                Logger.Log(s + ex.StackTrace);
                var q = new Quad();
                q.Name = this.CalcType.ToString() + " Facade Quad";
                this.EntityErrorList.Add(q);
            }
        }

        /// <summary>
        /// Returns the sky share seen from a window's calculation point in the chosen group's
        /// scene; a renderer passed in also replaces the shared Raytracer field, so later calls
        /// without one use it.
        /// </summary>
        protected double CalcWindow(Window win, GROUPS gr, BriroliaRender raycaster = null)
        {
            if (raycaster == null)
            {
                raycaster = this.Raytracer;
            }
            else
            {
                this.Raytracer = raycaster;
            }
            // The group is passed to SetFixRenderingColorFor and the buffer is cleared to the
            // background colour, so GetResult counts only what this window's render leaves
            // unblocked.
            raycaster.Scene = gr == GROUPS.EXISTING ? ExistingScene : ProposedScene;
            raycaster.SetFixRenderingColorFor(gr);
            calcHelper.imageHelper.ClearData(raycaster.Data, raycaster.Backcolor);
            // Sloped faces are integrated numerically instead of drawn; CalcDirectSkyComponent's
            // sum over SkyIllum.Max is scaled by 100 here.
            if (win.Face.IsSlope())
            {
                return 100 * CalcDirectSkyComponent(win.CalcPoint.ToLightVector(), win.Face.Normal.ToLightVector(), raycaster);
            }
            else
            {
                // Other faces render the whole diagram facing the normal's 2D angle; the window's
                // id is passed on to Trace when shading is enabled.
                raycaster.RenderBriroliaParallel(win.CalcPoint.ToLightVector(), win.Face.Normal.Angle2D, win.UniqueId);
            }

            // Transparency is counted here, so partly see-through pixels add their let-through
            // share.
            return raycaster.GetResult(raycaster.Data, raycaster.Backcolor, true);
        }

        /// <summary>
        /// Returns 0 when aborted between rooms and -1 once every room has run.
        /// </summary>
        public override int CalcRooms(List<Room> rooms, List<GROUPS> renderGroups)
        {
            Initialize(renderGroups);
            calcHelper.CacheSkyIllums(this.CalcType);
            // The sky illuminance is chosen once, from the first room's face normal, and used for
            // all rooms; an empty list fails at rooms[0].
            var cachedIllumIndex = SkyIlluminanceFactory.GetByCalcType(this.CalcType, this.SkyDistribution, rooms[0].Face.Normal);
            this.Raytracer.SkyIllum = calcHelper.skyIllums[cachedIllumIndex];

            foreach (Room room in rooms)
            {
                if (Abort)
                {
                    return 0;
                }

                // Each group is calculated only when the helper reports it present, existing
                // before proposed.
                if (calcHelper.hasEx)
                {
                    CalcRoom(room, GROUPS.EXISTING);
                }

                if (calcHelper.hasPr)
                {
                    CalcRoom(room, GROUPS.PROPOSED);
                }
            }

            return -1;
        }

        /// <summary>
        /// Stores the room's sky share in the SkyComponents of its first window, slot 2 for
        /// existing and 3 for proposed; the view point is that window's calculation point raised to
        /// the room's calculation height.
        /// </summary>
        protected void CalcRoom(Room room, GROUPS gr)
        {
            var pts = room.Windows[0].CalcPoint;
            var lv = pts.ToLightVector();
            lv.Z = room.CalculationHeight;

            // Tag, when set, must be a bool; true makes every window use a fixed angle box in
            // RenderRoomPoint.
            bool fullview = room.Tag != null && (bool)room.Tag;
            int idx = gr == GROUPS.EXISTING ? 2 : 3;
            // Dual-aspect rooms look along +π/2 and/or -π/2 instead of along a window normal.
            if (room.GeoAspect)
            {
                // The point's Tag picks the views: 0 runs both, 2 only forward, 1 only backward;
                // with 0 both write the same slot, so the backward value is what remains.
                int k = pts.Tag == null ? 0 : (int)pts.Tag;
                if (k == 0 || k == 2) // forward
                {
                    room.Windows[0].SkyComponents[idx] = RenderRoomPoint(room, gr,
                                                          lv, Math.PI / 2, true, fullview);
                }

                if (k == 0 || k == 1) // backward
                {
                    room.Windows[0].SkyComponents[idx] = RenderRoomPoint(room, gr,
                                                          lv, -Math.PI / 2, true, fullview);
                }
            }
            else
            {
                // Single-aspect rooms look along the first window's normal angle.
                room.Windows[0].SkyComponents[idx] = RenderRoomPoint(room, gr,
                                                      lv, room.Windows[0].Face.Normal.Angle2D, false, fullview);
            }
        }

        /// <summary>
        /// Renders every relevant window of the room into one buffer from the view point and
        /// returns GetResult's share without transparency; a diagram image is also saved when the
        /// helper asks for one.
        /// </summary>
        protected double RenderRoomPoint(Room r, GROUPS gr, LightVector vp, double viewdir, bool isDualAspect, bool fullview)
        {
            Raytracer.Scene = gr == GROUPS.EXISTING ? ExistingScene : ProposedScene;
            double res = -1;
            // The height is forced to the room's calculation height whatever the caller passed in
            // vp.
            vp.Z = r.CalculationHeight;

            bool isForward = false;
            string debugDualView = string.Empty;
            // Forward and backward are told apart only in dual-aspect mode, by comparing viewdir
            // with ±π/2 through Entity.IsEqual; debugDualView tags the image names.
            if (isDualAspect && Entity.IsEqual(viewdir, Math.PI / 2))
            {
                isForward = true;
                debugDualView = "Forward-";
            }
            else if (isDualAspect && Entity.IsEqual(viewdir, -Math.PI / 2))
            {
                isForward = false;
                debugDualView = "Backward-";
            }

            // Four corner vectors are allocated once and refilled for each window from its minimum
            // bounding box corners.
            LightVector[] vs = new LightVector[] { new LightVector(0, 0, 0), new LightVector(0, 0, 0),
                                                   new LightVector(0, 0, 0), new LightVector(0, 0, 0) };

            // Cleared once before the loop, so every window's spot lands on the same buffer.
            calcHelper.imageHelper.ClearData(Raytracer.Data, Color.Black.ToArgb());
            foreach (Window w in r.Windows)
            {
                // In dual aspect, forward view keeps only windows whose box corner 2 lies beyond
                // the view point in Y, and backward view only those whose corner 0 lies before it.
                if (isDualAspect)
                {
                    if (isForward && vp.Y >= w.Face.BoundingBox.Corners[2].Y)
                    {
                        continue;
                    }
                    else if (!isForward && vp.Y <= w.Face.BoundingBox.Corners[0].Y)
                    {
                        continue;
                    }
                }

                var pts = w.Face.BoundingBoxMin.Corners;
                vs[0].X = pts[0].X;
                vs[0].Y = pts[0].Y;
                vs[0].Z = pts[0].Z;
                vs[1].X = pts[1].X;
                vs[1].Y = pts[1].Y;
                vs[1].Z = pts[1].Z;
                vs[2].X = pts[2].X;
                vs[2].Y = pts[2].Y;
                vs[2].Z = pts[2].Z;
                vs[3].X = pts[3].X;
                vs[3].Y = pts[3].Y;
                vs[3].Z = pts[3].Z;

                // dir aligns the window's angle box: taken from its normal for single aspect, 0
                // for forward and π for backward.
                double dir = 0.0;
                if (!isDualAspect)
                {
                    dir = -w.Face.Normal.GetXY90AngleFrom();
                }
                else if (isForward)
                {
                    dir = 0;
                }
                else if (!isForward)
                {
                    dir = Math.PI;
                }

                // havaBB holds angle limits that RenderBriroliaSpot reads as horizontal min,
                // horizontal max, vertical min, vertical max; vertical faces and other faces use
                // different helpers to get them.
                double[] havaBB = w.Face.IsVertical() ? w.CalcHaVaBoundingBoxAndAlignTo90(vp, dir, vs) :
                                                        w.CalcNonVerticalHaVaBoundingBoxAndAlignTo90(vp, dir, vs);
                if (fullview)
                {
                    // Full view replaces each window's box with horizontal -π/2 to π/2 and
                    // vertical 0 to π/2.
                    havaBB = new double[] { -Math.PI / 2, Math.PI / 2, 0, Math.PI / 2 };
                }

                // Each spot overwrites every pixel inside its own box, so where boxes of two
                // windows overlap the later window's result stands.
                Raytracer.RenderBriroliaSpot(vp, viewdir, havaBB, w.UniqueId, r.WinRefs);
            }

            // Background pixels count fully; partial transparency is not counted on this path.
            res = Raytracer.GetResult(Raytracer.Data, Raytracer.Backcolor);

            if (calcHelper.WithImage)
            {
                double distContour = -1;
                double distIso = -1;
                string filename;

                // Only one of the two distances carries the result, chosen by group; the other
                // stays -1 for SaveDiagramImage.
                if (gr == GROUPS.EXISTING)
                {
                    distContour = res;
                    filename = string.Format("{0}-{1}Existing", r.UniqueId, debugDualView);
                }
                else
                {
                    distIso = res;
                    filename = string.Format("{0}-{1}Proposed", r.UniqueId, debugDualView);
                }

                var bitmap = calcHelper.imageHelper.CreateImage(Raytracer.Data, Raytracer.BackgroundData,
                                                                Raytracer.Backcolor, false, PixelFormat.Format32bppArgb, false, true);
                calcHelper.SaveDiagramImage(bitmap, "", r.UniqueId, filename, distContour, distIso, this.CalcType.ToString(), true);
            }
            return res;
        }

        /// <summary>
        /// Sums unblocked sky illuminance over patches of dha by dva degrees seen from viewpoint on
        /// a surface with the given normal, and returns the sum divided by SkyIllum.Max.
        /// </summary>
        public double CalcDirectSkyComponent(LightVector viewpoint, LightVector normal,
                                             BriroliaRender raycaster,
                                             double dva = 0.25, double dha = 0.25)
        {
            var havaRange = 6.283185307188586;
            var vaRange = 1.5707963268038965;     // For precision

            double res = 0.0;

            // With the default 0.25 degree steps each becomes about 0.00436 radians, so each
            // horizontal angle runs about 360 vertical steps below vaRange.
            dha = dha.ToRadian();
            dva = dva.ToRadian();
            object objlock = new object();
            // Horizontal angles are spread across threads; each thread covers every vertical step
            // for its angle, and each patch's value is added to res under objlock.
            Parallel.ForEach(Helper.Iterate(dha, havaRange, dha), (ha) =>
                                                      {
                                                          for (var va = dva; va < vaRange; va += dva)
                                                          {
                                                              // The ray aims at the patch's starting edge, half a
                                                              // step back from ha and from va.
                                                              var havaStart = ha - dha / 2.0;
                                                              var vaStart = va - dva / 2.0;
                                                              LightRay ray = LightRay.CreateRay(viewpoint, havaStart, vaStart);

                                                              ray.Dir.Normalize();
                                                              // Patches behind the surface, where the direction
                                                              // opposes the normal, are skipped.
                                                              if (ray.Dir.Dot(normal) < 0)
                                                              {
                                                                  continue;
                                                              }

                                                              ISect sect = raycaster.Scene.TraceFirst(ray);
                                                              // See-through layers (trees, glass) let 1 - W through, as in the
                                                              // sky diagram and the sun dots.
                                                              LightVector4 col = raycaster.RenderTriangleWithTransparency(ref sect);

                                                              // Any other hit means the sky patch is blocked, so it adds
                                                              // nothing.
                                                              if (!ISect.IsNull(sect))
                                                              {
                                                                  continue;
                                                              }

                                                              // Luminance is read at the patch's start angles and
                                                              // turned into illuminance with the ray, the normal,
                                                              // the centre altitude va and both step sizes; a
                                                              // partly see-through layer scales it by 1 - W, any
                                                              // other W by 1.
                                                              double illum = SkyIlluminance.CalcIlluminance(raycaster.SkyIllum.
                                                                  CalcLuminance(havaStart, vaStart), ray.Dir, normal, va, dha, dva) * (0 < col.W && col.W < 1 ? 1 - col.W : 1);
                                                              lock (objlock)
                                                              {
                                                                  res += illum;
                                                              }
                                                          }
                                                      });

            return res / raycaster.SkyIllum.Max;
        }
    }
}
