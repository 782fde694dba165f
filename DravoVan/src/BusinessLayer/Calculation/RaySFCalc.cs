using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;


using BridaNex;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer.Results;


namespace DravoVan.BusinessLayer.Calculation
{
    class RaySFCalc : CalculationBll
    {
        SkyIlluminance skyill;
        ImageHelper imageHelper;

        public RaySFCalc(int width, int height) : base(width, height) 
        {
            Raytracer = new RayBriroliaRender(null, width, height, true);
            imageHelper = new ImageHelper(width, height);
            
        }

        public override int CalcRooms(List<Room> rooms, List<GROUPS> renderGroups)
        {


            if (rooms.HasNoElement())
            {
                return -1;
            }

            if (bllObject == null)
            {
                return -1;
            }

            RoomBll roombll = (RoomBll)bllObject;

            bool isEx = renderGroups.Contains(GROUPS.EXISTING);
            bool isPr = renderGroups.Contains(GROUPS.PROPOSED);

            
            // ROL is the sky factor on the horizontal working plane; the no-sky line (DD) only asks for any sky, which the vertical diagram's finer low rows find.
            skyill = SkyIlluminanceFactory.CreateByDiagramType(CalcType == CalculationType.DD ? Diagram_Type.VERTICAL_UNIFORM : Diagram_Type.HORIZONTAL_UNIFORM, Width, Height);

            double passFactor = (double)roombll.GetCalculationFactor(CalcType);

            CalculationBll.entityIndex = 0;
            int e = rooms.Count;
            Console.WriteLine("{0} Rooms...", e);
            // Each worker thread gets its own RayBriroliaRender, so the shared Raytracer and its
            // image buffer are never written by two rooms at once. The finally delegate is empty
            // because a thread-local raycaster needs no cleanup.
            Parallel.For(0, e, Helper.ParallelismOptions, 
                () => new RayBriroliaRender(null, this.Width, this.Height, true),
                (i, loopState, raycaster) =>
                    {
                        var room = rooms[i];
                        // Stop only keeps new iterations from starting. The room already taken
                        // here is still calculated.
                        if (Abort)
                            loopState.Stop();
                        // A failure in one room is logged and the room is added to
                        // EntityErrorList, and the loop goes on with the other rooms.
                        // EntityErrorList is written from several threads at once, so the add is locked.
                        try
                        {
                            // When both groups are requested, the existing group is always
                            // calculated and contoured before the proposed group, and both use the
                            // same raycaster.
                            if (isEx)
                            {
                                CalcRoom(room, GROUPS.EXISTING, raycaster);
                                roombll.CalculateContour(room, passFactor, CalcType, GROUPS.EXISTING);
                            }
                            if (isPr)
                            {
                                CalcRoom(room, GROUPS.PROPOSED, raycaster);
                                roombll.CalculateContour(room, passFactor, CalcType, GROUPS.PROPOSED);
                            }
                            // Interlocked keeps the shared progress counter exact across threads.
                            // Its numbers follow the order in which rooms finish, not the room
                            // index.
                            Console.WriteLine("{0}.{1}", Interlocked.Increment(ref CalculationBll.entityIndex), room.UniqueId);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("{0}: {1}\n", room.UniqueId, ex.Message);
                            Helper.Logger.Log(ex, room.UniqueId);
                            lock (EntityErrorList) { EntityErrorList.Add(room); }
                        }

                        return raycaster;
                    },
                (raycast) =>
                {
                });

            
            // This returns -1 on every path, whether the rooms were calculated or not.
            return -1;
        }
        /// <summary>
        /// This works out one grid point on the shared Raytracer, whose Scene it overwrites. The
        /// result goes into gp.Results and the method always returns null.
        /// </summary>
        public override Object CalcRoomPoint(Room room, GridPoint gp, GROUPS gr)
        {
            Raytracer.Scene = gr == GROUPS.EXISTING ? CalculationBll.ExistingScene : CalculationBll.ProposedScene;
            // A sky illuminance set by CalcRooms is kept. Only when none exists does this fall
            // back to the raytracer's own.
            if (skyill == null)
                skyill = Raytracer.SkyIllum;

            if (room.Windows.HasNoElement())
            {
                return null;
            }
            try
            {
                if (!room.GeoAspect)
                {
                    CalcSingleAspect(room, gp, gr);
                }
                else {
                    CalcDualAspect(room, gp, gr);
                } 
            }
            catch (Exception ex)
            { 
                throw ex;
            }

            return null;
        }
        /// <summary>
        /// The scene and sky are set on the raycaster before every room, since one thread-local
        /// raycaster handles rooms of both groups.
        /// </summary>
        private void CalcRoom(Room room, GROUPS gr, BriroliaRender raycaster)
        {
            raycaster.Scene = gr == GROUPS.EXISTING ? CalculationBll.ExistingScene : CalculationBll.ProposedScene;
            raycaster.SkyIllum = skyill;
            if (room.Windows.HasNoElement())
            {
                return;
            }
            if (!room.GeoAspect)
            {
                CalcSingleAspect(room, gr, raycaster);
                return;
            }
            CalcDualAspect(room, gr, raycaster);
        }
        /// <summary>
        /// A single aspect room uses one view direction, the normal of its first window, and that
        /// direction is shared by all the windows.
        /// </summary>
        private void CalcSingleAspect(Room r, GROUPS gr, BriroliaRender raycaster)
        {
            double z = r.CalculationHeight;
            double xrot = r.Windows[0].Face.Normal.Angle2D;
            // Results[0] holds the existing scene and Results[1] the proposed scene. Any other
            // group value is written to slot 1.
            var index = (gr == GROUPS.EXISTING) ? 0 : 1; //we use it to find the result from gridpoints Results[ ] 
            // ep is filled again for each window and then handed to the HaVa call, which avoids
            // allocating four vectors for every window and point.
            var ep = new LightVector[4] { new LightVector(0), new LightVector(0), new LightVector(0), new LightVector(0) };

            foreach (var gp in r.AreaGridPoints)
            {

                // The point's Z is overwritten with the room's calculation height, so every grid
                // point is evaluated at the same level.
                gp.Results[index] = 0;
                gp.Point.Z = z; 
                // The buffer is cleared once per point, not once per window, so the contributions
                // of all windows build up in one image before GetResult reads it.
                imageHelper.ClearData(raycaster.Data, 0); //we need to clear the image because there might be more than 1 window
                foreach (var window in r.Windows)
                {
                    var corners = window.Face.BoundingBoxMin.Corners;
                    ep[0].X = corners[0].X; ep[0].Y = corners[0].Y; ep[0].Z = corners[0].Z;
                    ep[1].X = corners[1].X; ep[1].Y = corners[1].Y; ep[1].Z = corners[1].Z;
                    ep[2].X = corners[2].X; ep[2].Y = corners[2].Y; ep[2].Z = corners[2].Z;
                    ep[3].X = corners[3].X; ep[3].Y = corners[3].Y; ep[3].Z = corners[3].Z;
                    var ha90_pv90 = window.CalcHaVaBoundingBoxAndAlignTo90(gp.Point, -window.Face.Normal.GetXY90AngleFrom(), ep);
                    raycaster.CalcContourPoint(gp.Point, xrot, ha90_pv90, window.UniqueId, r.WinRefs);

                }
                gp.Results[index] = raycaster.GetResult(raycaster.Data);
            }
            var inward = InwardOffset(r);
            for (int i = 0; i < r.PerimeterGridPoints.Count; i++)
            {
                var gp = r.PerimeterGridPoints[i];
                // Perimeter points are moved 0.015 inward from the room edge before tracing, so a
                // point lying on a wall does not start its rays inside that wall. The offset's sign
                // follows the winding of the perimeter points seen from above, as OffsetPointFromPrimeter
                // asks. The stored grid point keeps its position.
                var gpp = r.OffsetPointFromPrimeter(i, inward, null);
                gpp.Z = z;
                gp.Results[index] = 0;
                imageHelper.ClearData(raycaster.Data, 0); //we need to clear the image because there might be more than 1 window
                foreach (var window in r.Windows)
                {
                    var corners = window.Face.BoundingBoxMin.Corners;
                    ep[0].X = corners[0].X; ep[0].Y = corners[0].Y; ep[0].Z = corners[0].Z;
                    ep[1].X = corners[1].X; ep[1].Y = corners[1].Y; ep[1].Z = corners[1].Z;
                    ep[2].X = corners[2].X; ep[2].Y = corners[2].Y; ep[2].Z = corners[2].Z;
                    ep[3].X = corners[3].X; ep[3].Y = corners[3].Y; ep[3].Z = corners[3].Z;
                    var ha90_pv90 = window.CalcHaVaBoundingBoxAndAlignTo90(gpp, -window.Face.Normal.GetXY90AngleFrom(), ep);
                    raycaster.CalcContourPoint(gpp, xrot, ha90_pv90, window.UniqueId, r.WinRefs);

                }
                gp.Results[index] = raycaster.GetResult(raycaster.Data);
            }
        }
        /// <summary>
        /// A dual aspect room is rendered as two half images with fixed rotations, +π/2 and -π/2,
        /// instead of following the window normals. The two results are added together.
        /// </summary>
        private void CalcDualAspect(Room r, GROUPS gr, BriroliaRender raycaster)
        {
            double z = r.CalculationHeight;
            double xrot = Math.PI / 2.0;

            var index = (gr == GROUPS.EXISTING) ? 0 : 1; //we use it to find the result from gridpoints Results[ ] 
            var ep = new LightVector[4] { new LightVector(0), new LightVector(0), new LightVector(0), new LightVector(0) };
            foreach (var gp in r.AreaGridPoints)
            {
                gp.Point.Z = z; gp.Results[index] = 0;
                imageHelper.ClearData(raycaster.Data, 0); //we need to clear the image because there might be more than 1 window
                foreach (var window in r.Windows)
                {
                    // The first half takes only windows whose bounding box corner 2 has a Y value
                    // above the point. A window that spans the point's Y is used in both halves.
                    if (gp.Point.Y >= window.Face.BoundingBox.Corners[2].Y)
                        continue; //consider only to this window, upper half only
                    var corners = window.Face.BoundingBoxMin.Corners;
                    ep[0].X = corners[0].X; ep[0].Y = corners[0].Y; ep[0].Z = corners[0].Z;
                    ep[1].X = corners[1].X; ep[1].Y = corners[1].Y; ep[1].Z = corners[1].Z;
                    ep[2].X = corners[2].X; ep[2].Y = corners[2].Y; ep[2].Z = corners[2].Z;
                    ep[3].X = corners[3].X; ep[3].Y = corners[3].Y; ep[3].Z = corners[3].Z;
                    // Vertical and non-vertical windows are projected by different routines. The
                    // alignment angle is 0 for this half and π for the other.
                    var ha90_pv90 = window.Face.IsVertical() ? window.CalcHaVaBoundingBoxAndAlignTo90(gp.Point, 0, ep) : window.CalcNonVerticalHaVaBoundingBoxAndAlignTo90(gp.Point, 0, ep);
                    raycaster.CalcContourPoint(gp.Point, xrot, ha90_pv90, window.UniqueId, r.WinRefs);

                }
                gp.Results[index] = raycaster.GetResult(raycaster.Data);

                //same then for the lower half of the image, we need to clear the image data first
                imageHelper.ClearData(raycaster.Data, 0); //we need to clear the image because there might be more than 1 window
                foreach (var window in r.Windows)
                {
                    // The second half takes only windows whose bounding box corner 0 has a Y value
                    // below the point.
                    if (gp.Point.Y <= window.Face.BoundingBox.Corners[0].Y)
                        continue; //this window, lower half is done.
                    var corners = window.Face.BoundingBoxMin.Corners;
                    ep[0].X = corners[0].X; ep[0].Y = corners[0].Y; ep[0].Z = corners[0].Z;
                    ep[1].X = corners[1].X; ep[1].Y = corners[1].Y; ep[1].Z = corners[1].Z;
                    ep[2].X = corners[2].X; ep[2].Y = corners[2].Y; ep[2].Z = corners[2].Z;
                    ep[3].X = corners[3].X; ep[3].Y = corners[3].Y; ep[3].Z = corners[3].Z;
                    var ha90_pv90 = window.Face.IsVertical() ? window.CalcHaVaBoundingBoxAndAlignTo90(gp.Point, Math.PI, ep) : window.CalcNonVerticalHaVaBoundingBoxAndAlignTo90(gp.Point, Math.PI, ep);
                    raycaster.CalcContourPoint(gp.Point, -xrot, ha90_pv90, window.UniqueId, r.WinRefs);
                }
                // += adds the second half to the value just stored for the first half.
                // Results[index] was set to 0 at the top of the loop.
                gp.Results[index] += raycaster.GetResult(raycaster.Data);
            }
            var inward = InwardOffset(r);
            for (int i = 0; i < r.PerimeterGridPoints.Count; i++)
            {
                var gp = r.PerimeterGridPoints[i];
                var gpp = r.OffsetPointFromPrimeter(i, inward, null);
                gpp.Z = z; gp.Results[index] = 0;
                imageHelper.ClearData(raycaster.Data, 0); //we need to clear the image because there might be more than 1 window
                foreach (var window in r.Windows)
                {
                    if (gpp.Y >= window.Face.BoundingBox.Corners[2].Y) 
                        continue; //consider only to this window, upper half only
                    var corners = window.Face.BoundingBoxMin.Corners;
                    ep[0].X = corners[0].X; ep[0].Y = corners[0].Y; ep[0].Z = corners[0].Z;
                    ep[1].X = corners[1].X; ep[1].Y = corners[1].Y; ep[1].Z = corners[1].Z;
                    ep[2].X = corners[2].X; ep[2].Y = corners[2].Y; ep[2].Z = corners[2].Z;
                    ep[3].X = corners[3].X; ep[3].Y = corners[3].Y; ep[3].Z = corners[3].Z;
                    var ha90_pv90 = window.Face.IsVertical() ? window.CalcHaVaBoundingBoxAndAlignTo90(gpp, 0, ep) : window.CalcNonVerticalHaVaBoundingBoxAndAlignTo90(gpp, 0, ep);
                    raycaster.CalcContourPoint(gpp, xrot, ha90_pv90, window.UniqueId, r.WinRefs);
                }
                gp.Results[index] = raycaster.GetResult(raycaster.Data);

                //same then for the lower half of the image, we need to clear the image data first
                imageHelper.ClearData(raycaster.Data, 0); //we need to clear the image because there might be more than 1 window
                foreach (var window in r.Windows)
                {
                    if (gpp.Y <= window.Face.BoundingBox.Corners[0].Y)
                        continue; //this window, lower half is done.
                    var corners = window.Face.BoundingBoxMin.Corners;
                    ep[0].X = corners[0].X; ep[0].Y = corners[0].Y; ep[0].Z = corners[0].Z;
                    ep[1].X = corners[1].X; ep[1].Y = corners[1].Y; ep[1].Z = corners[1].Z;
                    ep[2].X = corners[2].X; ep[2].Y = corners[2].Y; ep[2].Z = corners[2].Z;
                    ep[3].X = corners[3].X; ep[3].Y = corners[3].Y; ep[3].Z = corners[3].Z;
                    var ha90_pv90 = window.Face.IsVertical() ? window.CalcHaVaBoundingBoxAndAlignTo90(gpp, Math.PI, ep) : window.CalcNonVerticalHaVaBoundingBoxAndAlignTo90(gpp, Math.PI, ep);
                    raycaster.CalcContourPoint(gpp, -xrot, ha90_pv90, window.UniqueId, r.WinRefs);
                }
                gp.Results[index] += raycaster.GetResult(raycaster.Data);
            }
        }
        /// <summary>
        /// This per-point version creates a new raycaster on every call, so the room loop's buffers
        /// are never shared. That makes it slower than CalcRoom when called for many points.
        /// </summary>
        private void CalcSingleAspect(Room r, GridPoint gp, GROUPS gr)
        {
            double z = r.CalculationHeight;
            double xrot = r.Windows[0].Face.Normal.Angle2D;

            var index = (gr == GROUPS.EXISTING) ? 0 : 1; //we use it to find  the result from gridpoints Results[ ] 
            var ep = new LightVector[4] { new LightVector(0), new LightVector(0), new LightVector(0), new LightVector(0) };

            var raycaster = new RayBriroliaRender(null,this.Width,this.Height,true);
            raycaster.Scene = gr == GROUPS.EXISTING ? CalculationBll.ExistingScene : CalculationBll.ProposedScene;
            raycaster.SkyIllum = skyill;
            imageHelper.ClearData(raycaster.Data, 0); //we need to clear the image because there might be more than 1 window
            gp.Point.Z = z; 
            foreach (var window in r.Windows)
            {
                var corners = window.Face.BoundingBoxMin.Corners;
                ep[0].X = corners[0].X; ep[0].Y = corners[0].Y; ep[0].Z = corners[0].Z;
                ep[1].X = corners[1].X; ep[1].Y = corners[1].Y; ep[1].Z = corners[1].Z;
                ep[2].X = corners[2].X; ep[2].Y = corners[2].Y; ep[2].Z = corners[2].Z;
                ep[3].X = corners[3].X; ep[3].Y = corners[3].Y; ep[3].Z = corners[3].Z;
                var ha90_pv90 = window.CalcHaVaBoundingBoxAndAlignTo90(gp.Point, -window.Face.Normal.GetXY90AngleFrom(), ep);
                raycaster.CalcContourPoint(gp.Point, xrot, ha90_pv90, window.UniqueId, r.WinRefs);

            }
            gp.Results[index] = raycaster.GetResult(raycaster.Data);
        }

        private void CalcDualAspect(Room r,  GridPoint gp, GROUPS gr)
        {
            double z = r.CalculationHeight;
            double xrot = Math.PI / 2.0;

            var index = (gr == GROUPS.EXISTING) ? 0 : 1; //we use it to find the result from gridpoints Results[ ] 
            var ep = new LightVector[4] { new LightVector(0), new LightVector(0), new LightVector(0), new LightVector(0) };
            // The Z value is set before either half is traced, so both halves see the same point.
            gp.Point.Z = z; 

            var raycaster = new RayBriroliaRender(null, this.Width, this.Height, true);
            raycaster.SkyIllum = skyill;
            raycaster.Scene = gr == GROUPS.EXISTING ? CalculationBll.ExistingScene : CalculationBll.ProposedScene;

            imageHelper.ClearData(raycaster.Data, 0); //we need to clear the image because there might be more than 1 window
            foreach (var window in r.Windows)
            {
                if (gp.Point.Y >= window.Face.BoundingBox.Corners[2].Y)
                    continue; //consider only to this window, upper half only
                var corners = window.Face.BoundingBoxMin.Corners;
                ep[0].X = corners[0].X; ep[0].Y = corners[0].Y; ep[0].Z = corners[0].Z;
                ep[1].X = corners[1].X; ep[1].Y = corners[1].Y; ep[1].Z = corners[1].Z;
                ep[2].X = corners[2].X; ep[2].Y = corners[2].Y; ep[2].Z = corners[2].Z;
                ep[3].X = corners[3].X; ep[3].Y = corners[3].Y; ep[3].Z = corners[3].Z;
                var ha90_pv90 = window.Face.IsVertical() ? window.CalcHaVaBoundingBoxAndAlignTo90(gp.Point, 0, ep) : window.CalcNonVerticalHaVaBoundingBoxAndAlignTo90(gp.Point, 0, ep);
                raycaster.CalcContourPoint(gp.Point, xrot, ha90_pv90, window.UniqueId, r.WinRefs);

            }
            gp.Results[index] = raycaster.GetResult(raycaster.Data);
            //same then for the lower half of the image, we need to clear the image data first
            imageHelper.ClearData(raycaster.Data, 0); //we need to clear the image because there might be more than 1 window
            foreach (var window in r.Windows)
            {
                if (gp.Point.Y <= window.Face.BoundingBox.Corners[0].Y)
                    continue; //this window, lower half is done.
                var corners = window.Face.BoundingBoxMin.Corners;
                ep[0].X = corners[0].X; ep[0].Y = corners[0].Y; ep[0].Z = corners[0].Z;
                ep[1].X = corners[1].X; ep[1].Y = corners[1].Y; ep[1].Z = corners[1].Z;
                ep[2].X = corners[2].X; ep[2].Y = corners[2].Y; ep[2].Z = corners[2].Z;
                ep[3].X = corners[3].X; ep[3].Y = corners[3].Y; ep[3].Z = corners[3].Z;
                var ha90_pv90 = window.Face.IsVertical() ? window.CalcHaVaBoundingBoxAndAlignTo90(gp.Point, Math.PI, ep) : window.CalcNonVerticalHaVaBoundingBoxAndAlignTo90(gp.Point, Math.PI, ep);
                raycaster.CalcContourPoint(gp.Point, -xrot, ha90_pv90, window.UniqueId, r.WinRefs);
            }
            gp.Results[index] += raycaster.GetResult(raycaster.Data);
            
        }

        /// <summary>
        /// The 0.015 offset that moves a perimeter point into the room: positive along a clockwise list of
        /// perimeter points seen from above (their signed area), negative along an anticlockwise one. The list
        /// need not wind as the room's face does (AutoCAD stores it clockwise at registration).
        /// </summary>
        internal static double InwardOffset(Room r)
        {
            double a = 0;
            for (int i = 0, n = r.PerimeterGridPoints.Count; i < n; i++)
                a += r.PerimeterGridPoints[i].Point.X * r.PerimeterGridPoints[(i + 1) % n].Point.Y - r.PerimeterGridPoints[(i + 1) % n].Point.X * r.PerimeterGridPoints[i].Point.Y;
            return a < 0 ? 0.015 : -0.015;
        }

        /// <summary>
        /// This writes one line per grid point, with the point followed by its result for the
        /// group, to JobFolder/Tasks/&lt;group&gt;_gridPoints.csv. An existing file is overwritten.
        /// </summary>
        private void LogResults(List<Room> rooms, GROUPS gr)
        {
            var ex = new List<string>();
            var index = (gr == GROUPS.EXISTING) ? 0 : 1;
            foreach (var room in rooms)
            {
                foreach (var gp in room.AreaGridPoints)
                {
                    ex.Add(string.Format("{0} {1}", gp.Point.ToString(), gp.Results[index]));

                }
                foreach (var gp in room.PerimeterGridPoints)
                {
                    ex.Add(string.Format("{0} {1}", gp.Point.ToString(), gp.Results[index]));
                }
            }
            var folder = Path.Combine(JobFolder, "Tasks");
            // CreateDirectory does nothing if the folder already exists.
            System.IO.Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, gr.ToString() + "_gridPoints.csv");
            System.IO.File.WriteAllLines(path, ex.ToArray());
        }
    }
}
