/*
 * Uniform grid of cubic cells over a bounding box that speeds up ray queries by mapping each
 * occupied cell's linear index to the positions of the shapes overlapping it. Initialize derives
 * the per-axis cell counts, the grid origin, the reciprocal cell size and the layer size. The
 * constructor runs it, and it has to run before any cell is filled or any trace is made. Cells are
 * filled by AssignTriCells or AssignEntityCells, the latter usually with a cell range from
 * FindTriBoundingCells. The traces walk cells in ray order with a 3D DDA and test only the shapes
 * listed for the current cell whose boxes overlap the ray's segment there. They recurse into
 * nested accelerators held in Shapes; TraceFirst returns any accepted hit for occlusion, while
 * Trace keeps the nearest hit inside the current cell and hands over to ground and sun
 * intersection when the ray leaves the grid.
 */
using BridaNex;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure
{
    /// <summary>
    /// Only cellsize (member 4) and the cell map (member 7) are tagged here; the resolutions,
    /// origin, reciprocal cell size and layer size are untagged and are rebuilt by Initialize.
    /// </summary>
    [Serializable, ProtoBuf.ProtoContract]
    public class Grid : AccelarateIntersect
    {
        /// <summary>
        /// Edge length of each cube cell, the same on all three axes; zero makes invCellSize
        /// infinite in Initialize.
        /// </summary>
        [ProtoBuf.ProtoMember(4)]
        private double cellsize;
        public int ResolutionX { get; private set; }
        public int ResolutionY { get; private set; }
        public int ResolutionZ { get; private set; }
        public int TotalCells { get { return ResolutionX * ResolutionY * ResolutionZ; } }
        public double CellSize { get { return cellsize; } }
        /// <summary>
        /// Cached 1 / cellsize so World2Cell multiplies instead of dividing; set only in
        /// Initialize.
        /// </summary>
        private double invCellSize;
        /// <summary>
        /// Origin of the cell coordinates: Cell2World and World2Cell both measure from this point.
        /// </summary>
        private LightVector startPt; //this should be equal to BoundingBox's startPt
        public LightVector StartPoint { get { return startPt; } }
        /// <summary>
        /// Key is the linear cell index from Cell.IndexOf; the value lists positions into Shapes,
        /// since the traces read Shapes[value], so filling must number shapes in the same order as
        /// Shapes. Cells without shapes have no key, letting the traces skip them with one lookup.
        /// </summary>
        [ProtoBuf.ProtoMember(7, DataFormat = ProtoBuf.DataFormat.Group)]
        private Dictionary<int, List<int>> nonemptycells = new Dictionary<int, List<int>>();
        public Dictionary<int, List<int>> NonEmptyCells { get { return nonemptycells; } set { nonemptycells=value; } }
        /// <summary>
        /// Number of cells in one XY layer, passed to Cell.IndexOf together with ResolutionX; for
        /// example 4 by 5 cells per layer gives 20.
        /// </summary>
        private int maxRes2d;
        /// <summary>
        /// Point passed to NormalAt in the facing tests of the traces.
        /// </summary>
        private LightVector zero = LightVector.Zero;
        /// <summary>
        /// Leaves every derived field at its default; Initialize has to run before the grid is
        /// filled or traced.
        /// </summary>
        public Grid() { }

        public Grid(LBBox boundingBox, double cellsize)
        {            
            this.cellsize = cellsize;
            this.BoundingBox = boundingBox;
            Initialize();
        }

        public override void Initialize()
        {
            // Depends only on cellsize, so it is set before the bounding-box fallback below.
            invCellSize = 1 / cellsize;
           
            // Without a box the grid falls back to the unit cube from Zero to One.
            if (BoundingBox == null) { BoundingBox = new LBBox(LightVector.Zero, LightVector.One); }
            var diff = BoundingBox.Max() - BoundingBox.Min();

            // Cell count per axis: the Helper.Ratio result for the extent and cellsize, rounded up
            // with Math.Ceiling and made non-negative with Math.Abs.
            ResolutionX = (int)Math.Abs(Math.Ceiling(Helper.Ratio(diff.X, cellsize, 8)));
            ResolutionY = (int)Math.Abs(Math.Ceiling(Helper.Ratio(diff.Y, cellsize, 8)));
            ResolutionZ = (int)Math.Abs(Math.Ceiling(Helper.Ratio(diff.Z, cellsize, 8)));
            maxRes2d = ResolutionX * ResolutionY;
            startPt = BoundingBox.Min();

            // Marks this node as a grid and sets Invalid as the category that the private
            // TraceFirst and Trace skip.
            EntityType = (int)LEntity.ECategory.Grid;
            EntityTypeToBeIgnored = (int)LEntity.ECategory.Invalid;
            // Nested accelerators are initialized recursively, walking Shapes from the end and
            // stopping at the first element that is not an AccelarateIntersect, so only a trailing
            // run of nested structures is initialized here.
            if (Shapes != null)
                for (int i = Shapes.Length - 1; i >= 0; i--)
                {
                    var grid = Shapes[i] as AccelarateIntersect;
                    if (grid == null) break;

                    grid.Initialize();                   
                }
        }

        /// <summary>
        /// Called by Accelerate Structure Building algorithm.
        /// </summary>
        public void AssignTriCells(List<LEntity> tris, LightVector halfDim)
        {
            // idx keeps the cell index touched last and assigned the number of triangle-cell pairs
            // recorded; both only feed the diagnostics in the catch block.
            int idx = 0;
            int assigned = 0;
            try
            {
                // An empty triangle list only logs and returns, leaving the cell map unchanged.
                if (tris.HasNoElement())
                {
                    Helper.Logger.Log("AssignTriCells: no tris");
                    return ;
                }
                // Each triangle is tested against every cell of the grid, so the cost is triangle
                // count times TotalCells. The stored key is i, the triangle's position in tris, so
                // tris must be ordered like Shapes.
                for (int i = 0; i < tris.Count; i++)
                {
                    // Entries that are not LightTriangle are skipped but still use up their index
                    // i.
                    var ent = tris[i] as LightTriangle;
                    if (ent != null)
                    {
                        for (int z = 0; z < this.ResolutionZ; z++)
                        {
                            for (int y = 0; y < this.ResolutionY; y++)
                            {
                                for (int x = 0; x < this.ResolutionX; x++)
                                {
                                    var cellVec = this.Cell2World(x, y, z);
                                    // Cell2World gives the cell's minimum corner, so the tested
                                    // box is centred at corner + halfDim with half-extent halfDim;
                                    // halfDim is therefore expected to be half the cell size on
                                    // each axis.
                                    if (ent.BoxOverlap(cellVec + halfDim, halfDim, intersect))
                                    {
                                        idx = Cell.IndexOf(x, y, z, ResolutionX, maxRes2d);
                                        // The first shape in a cell creates its list and later
                                        // ones append; calling again for the same triangles
                                        // appends the same indices a second time.
                                        if (!this.nonemptycells.ContainsKey(idx))
                                        {
                                            var values = new List<int>();
                                            values.Add(i);
                                            this.nonemptycells.Add(idx, values);
                                        }
                                        else
                                        {
                                            this.nonemptycells[idx].Add(i);
                                        }
                                        assigned++;
                                    }

                                }
                            }
                        }
                    }

                }
            }
            catch (Exception e)
            {
                // Writes message, stack trace and source, then the running counts, before the
                // exception is rethrown to the caller.
                Console.WriteLine(string.Format("{0}****\n{1}****\n{2}", e.Message, e.StackTrace, e.Source));
                Console.WriteLine("#cells:{0}****#whole assigned tris{1}",nonemptycells.Count, assigned);
                // Prints 0 if the exception happened before idx was
                // ever added.
                Console.WriteLine("this cell tris count:{0}", this.nonemptycells.ContainsKey(idx) ? this.nonemptycells[idx].Count() : 0);
                throw e;
            }
        }

        /// <summary>
        /// Same cell registration as AssignTriCells for a single entity, but only over the cell
        /// range from entBB[0] to entBB[1], normally produced by FindTriBoundingCells, and storing
        /// the caller's entId as the Shapes position.
        /// </summary>
        public void AssignEntityCells(int entId, LEntity ent, Cell[] entBB, LightVector halfDim)
        {
            int idx = 0;
            int assigned = 0;
            try
            {
                // A missing range array, or one with fewer than two corners, assigns nothing and
                // raises no error.
                if (entBB == null || entBB.Length < 2)
                {
                    return;
                }
                // Bounds are inclusive on both ends, so a range from (1,1,1) to (2,2,2) visits 8
                // cells.
                for (int z = entBB[0].z; z <= entBB[1].z; z++)
                {
                    for (int y = entBB[0].y; y <= entBB[1].y; y++)
                    {
                        for (int x = entBB[0].x; x <= entBB[1].x; x++)
                        {
                            var cellVec = this.Cell2World(x, y, z);
                            if (ent.BoxOverlap(cellVec + halfDim, halfDim, intersect))
                            {
                                idx = Cell.IndexOf(x, y, z, ResolutionX, maxRes2d);
                                if (!this.nonemptycells.ContainsKey(idx))
                                {
                                    var values = new List<int>();
                                    values.Add(entId);
                                    this.nonemptycells.Add(idx, values);
                                }
                                else
                                {
                                    this.nonemptycells[idx].Add(entId);
                                }
                                assigned++;
                            }

                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Same diagnostics as AssignTriCells, sent to Helper.Logger instead of the console
                // before rethrowing.
                string s = string.Format("{0}****\n{1}****\n{2}", e.Message, e.StackTrace, e.Source);
                Helper.Logger.Log(s);
                Helper.Logger.Log(string.Format("#cells:{0}****#whole assigned tris{1}", nonemptycells.Count, assigned));
                Helper.Logger.Log(string.Format("this cell tris count:{0}", this.nonemptycells.ContainsKey(idx) ? this.nonemptycells[idx].Count() : 0));
                throw e;
            }
        }

        /// <summary>
        /// Maps the entity's box corners to cells and clamps only the upper corner to the last cell
        /// on each axis. Example: with ResolutionX = 4 and a box whose max X lies exactly on the
        /// grid's far face, World2Cell gives x = 4, clamped to 3.
        /// </summary>
        public Cell[] FindTriBoundingCells(LEntity ent)
        {
            try
            {
                // Extends[0] and Extends[1] are used as the lower and upper corners.
                var triExtends = ent.GetBBox();
                var c1 = World2Cell(triExtends.Extends[0]);
                var c2 = World2Cell(triExtends.Extends[1]);
                if (c2.x >= this.ResolutionX) c2.x = this.ResolutionX - 1;
                if (c2.y >= this.ResolutionY) c2.y = this.ResolutionY - 1;
                if (c2.z >= this.ResolutionZ) c2.z = this.ResolutionZ - 1;
                return new Cell[] { c1, c2 };
            }
            catch (Exception e)
            {
                string s = string.Format("{0}****\n{1}****\n{2}", e.Message, e.StackTrace, e.Source);
                Helper.Logger.Log(s);
                throw e;
            }
        }
        /// <summary>
        /// Occlusion walk with window rules, starting at pStart: it returns the first accepted hit
        /// in traversal order, not necessarily the nearest, or ISect.Null once the ray leaves the
        /// grid. currentWinId names the window the ray belongs to; hits on openings listed in
        /// winIds are accepted only from the normal side.
        /// </summary>
        public override ISect TraceFirst(LightRay ray, LightVector pStart, string currentWinId, HashSet<string> winIds)
        {
            // DDA setup: the step is +1 or -1 per axis by the sign of the direction. The boundary
            // to reach is the next cell's minimum corner for positive directions and the current
            // cell's for negative ones.
            var currCell = World2Cell(pStart);
            Cell nextCell = currCell;
            int stepX = -1, stepY = -1, stepZ = -1;
            if (ray.Dir.X >= 0) { nextCell.x += 1; stepX = 1; }
            if (ray.Dir.Y >= 0) { nextCell.y += 1; stepY = 1; }
            if (ray.Dir.Z >= 0) { nextCell.z += 1; stepZ = 1; }
            // Cell2World returns nextCell's minimum corner, which on each axis is the first cell
            // boundary ahead of the ray.
            var nextCellCenter = Cell2World(nextCell.x, nextCell.y, nextCell.z);
            // tmax is, per axis, the ray parameter where that boundary is crossed; tdelta is the
            // parameter span of one cell, positive because the step sign cancels the direction's
            // sign. Example: pStart.X 0.5, Dir.X 2, cellsize 1, startPt.X 0 gives boundary 1,
            // tmax.X 0.25 and tdelta.X 0.5. A zero direction component makes these infinite unless
            // pStart lies exactly on the boundary.
            var tmax = new LightVector((nextCellCenter.X - pStart.X) / ray.Dir.X,
                (nextCellCenter.Y - pStart.Y) / ray.Dir.Y, (nextCellCenter.Z - pStart.Z) / ray.Dir.Z);
            var tdelta = new LightVector(stepX * (cellsize / ray.Dir.X),
                stepY * (cellsize / ray.Dir.Y), stepZ * (cellsize / ray.Dir.Z));
            // Ray parameter at which the current cell was entered; 0 for the start cell.
            double prev = 0;

            while (true)
            {
                // Picks the axis with the smallest tmax, the face through which the ray leaves the
                // cell, with tValue as the exit parameter. Ties with Z go to Z, and X equal to Y
                // picks Y when Y < Z, otherwise Z. Example: tmax (2, 3, 1) gives side 2 and tValue
                // 1.
                var side = 0;
                var tValue = tmax.X;
                if (tmax.X < tmax.Y)
                {
                    if (tmax.X >= tmax.Z)
                    {
                        side = 2;
                        tValue = tmax.Z;
                    }
                }
                else
                {
                    if (tmax.Y < tmax.Z)
                    {
                        side = 1;
                        tValue = tmax.Y;
                    }
                    else
                    {
                        side = 2;
                        tValue = tmax.Z;
                    }
                }

                // Only cells present in the map are examined; an empty cell costs one dictionary
                // lookup.
                if (nonemptycells.TryGetValue(Cell.IndexOf(currCell.x, currCell.y, currCell.z, ResolutionX,maxRes2d), out var values))
                {
                    // pNow and pEnd are the ray points at the cell's entry (prev) and exit
                    // (tValue); pOld keeps the unswapped entry point for nested traces.
                    var pEnd = pStart + ray.Dir * tValue;
                    var pNow = pStart + ray.Dir * prev;
                    var pOld = pNow;
                    double tempD = 0;
                    // On axes stepping negative the entry coordinate is the larger one, so the two
                    // are swapped; pNow then holds the minimum and pEnd the maximum corner of the
                    // box around the ray's segment in this cell.
                    if (stepX == -1)
                    {
                        tempD = pEnd.X;
                        pEnd.X = pNow.X;
                        pNow.X = tempD;
                    }
                    if (stepY == -1)
                    {
                        tempD = pEnd.Y;
                        pEnd.Y = pNow.Y;
                        pNow.Y = tempD;
                    }
                    if (stepZ == -1)
                    {
                        tempD = pEnd.Z;
                        pEnd.Z = pNow.Z;
                        pNow.Z = tempD;
                    }
                    for (int i = 0; i < values.Count; i++)
                    {
                        var s = Shapes[values[i]];
                       
                        // Window walls, and any shape of category VirtualSurface or later tagged
                        // with the ray's own window, are never reported as blockers.
                        if (
                            s.EntityType == (int)LEntity.ECategory.WindowWall
                            || (s.EntityType >= (int)LEntity.ECategory.VirtualSurface && s.Tag == currentWinId) //if current window is entity (must be wall), ignore
                            )
                        {
                            continue;
                        }
                        // Shapes whose bounding box does not overlap the segment's box in this
                        // cell are rejected without intersecting.
                        if (
                            pNow.X > s.BoundingBox.Extends[1].X || pEnd.X < s.BoundingBox.Extends[0].X
                            || pNow.Y > s.BoundingBox.Extends[1].Y || pEnd.Y < s.BoundingBox.Extends[0].Y
                            || pNow.Z > s.BoundingBox.Extends[1].Z || pEnd.Z < s.BoundingBox.Extends[0].Z
                            )
                        {
                            continue;
                        }
                        ISect sect = null;
                        // A nested accelerator is traced from this cell's entry point, and any hit
                        // it reports ends the walk.
                        if (s is AccelarateIntersect)
                        {
                            pStart = pOld;
                            sect = ((AccelarateIntersect)s).TraceFirst(ray, pStart, currentWinId, winIds);
                            if (!ISect.IsNull(sect))
                            {
                                if (!ISect.IsNull(sect))
                                {
                                    return sect;
                                }
                            }
                            pStart = ray.Start;//restore our pStart by assigning start point of the ray to it.
                        }
                        else
                        {
                            sect = s.Intersect(ray);
                           
                        }

                        if (!ISect.IsNull(sect))
                        {
                            // Openings listed in winIds count only when the ray's start lies on or
                            // in front of the triangle's normal side (dot product >= 0); a hit
                            // from behind is ignored and the scan goes on. Such shapes must be
                            // LightTriangle for the normal test. Any other hit is returned at
                            // once.
                            if (s.EntityType >= (int)LEntity.ECategory.VirtualSurface)//if it is opening element (i.e. window)

                            {
                                if (winIds.Contains(s.Tag))//winIds is target gathering win shaft, if ray hits on this plane and surely we can trace it to node on nearby window
                                {
                                    var tri = s as LightTriangle;
                                    if (tri.Normal.Dot(ray.Start - tri.P1) >= 0)//backface count
                                    {
                                        return sect;
                                    }
                                }
                                else return sect;
                            }
                            else return sect;
                        }
                    }

                }
                // Moves one cell across the chosen face; leaving the grid on any axis ends with no
                // hit. The crossed tmax becomes prev, the next cell's entry parameter, and grows
                // by one cell span. Example: tmax.X 0.25 with tdelta.X 0.5 gives prev 0.25 and
                // tmax.X 0.75.
                if (side == 0)
                {
                    currCell.x += stepX;
                    if (currCell.x < 0 || currCell.x >= ResolutionX)
                        return ISect.Null;
                    prev = tmax.X;
                    tmax.X += tdelta.X;
                }
                else if (side == 1)
                {
                    currCell.y += stepY;
                    if (currCell.y < 0 || currCell.y >= ResolutionY)
                        return ISect.Null;
                    prev = tmax.Y;
                    tmax.Y += tdelta.Y;
                }
                else
                {
                    currCell.z += stepZ;
                    if (currCell.z < 0 || currCell.z >= ResolutionZ)
                        return ISect.Null;
                    prev = tmax.Z;
                    tmax.Z += tdelta.Z;
                }
            }
        }
        public override ISect TraceFirst(LightRay ray)
        {

            // The ray goes through SetRayStartWithinSceneBB first, and the walk then begins at
            // ray.Start.
            SetRayStartWithinSceneBB(ray);
            return TraceFirst(ray, ray.Start);
        }
        /// <summary>
        /// Same DDA walk as the window-aware TraceFirst, returning the first accepted hit or
        /// ISect.Null on leaving the grid. It differs in its skip rules and builds the segment box
        /// by comparing coordinates instead of by step sign.
        /// </summary>
        private ISect TraceFirst(LightRay ray, LightVector pStart)
        {
            var currCell = World2Cell(pStart);
            Cell nextCell = currCell;
            int stepX = -1, stepY = -1, stepZ = -1;
            if (ray.Dir.X >= 0) { nextCell.x += 1; stepX = 1; }
            if (ray.Dir.Y >= 0) { nextCell.y += 1; stepY = 1; }
            if (ray.Dir.Z >= 0) { nextCell.z += 1; stepZ = 1; }
            var nextCellCenter = Cell2World(nextCell.x, nextCell.y, nextCell.z);
            var tmax = new LightVector((nextCellCenter.X - pStart.X) / ray.Dir.X,
                (nextCellCenter.Y - pStart.Y) / ray.Dir.Y, (nextCellCenter.Z - pStart.Z) / ray.Dir.Z);
            var tdelta = new LightVector(stepX * (cellsize / ray.Dir.X),
                stepY * (cellsize / ray.Dir.Y), stepZ * (cellsize / ray.Dir.Z));
            double prev = 0;


            while (true)
            {
                var side= 0;
                var tValue = tmax.X;
                if (tmax.X < tmax.Y)
                {
                    if (tmax.X >= tmax.Z)
                    {
                        side = 2;
                        tValue = tmax.Z;
                    }
                }
                else
                {
                    if (tmax.Y < tmax.Z)
                    {
                        side = 1;
                        tValue = tmax.Y;
                    }
                    else
                    {
                        side = 2;
                        tValue = tmax.Z;
                    }
                }
                           
                if(nonemptycells.TryGetValue(Cell.IndexOf(currCell.x, currCell.y, currCell.z, ResolutionX,maxRes2d), out var values))
                {
                    var pEnd = pStart + ray.Dir * tValue;
                    var pNow = pStart + ray.Dir * prev;                    
                    var pOld = pNow;
                    double tempD = 0;
                    if (pEnd.X<pNow.X)
                    {
                        tempD = pEnd.X;
                        pEnd.X = pNow.X;
                        pNow.X = tempD;
                    }
                    if (pEnd.Y < pNow.Y)
                    {
                        tempD = pEnd.Y;
                        pEnd.Y = pNow.Y;
                        pNow.Y = tempD;
                    }
                    if (pEnd.Z < pNow.Z)
                    {
                        tempD = pEnd.Z;
                        pEnd.Z = pNow.Z;
                        pNow.Z = tempD;
                    }
                    for (int i = 0; i < values.Count; i++)
                    {
                        var s = Shapes[values[i]];                        
                        // Skips shapes of the ignored category (Invalid, set in Initialize) and
                        // openings of category VirtualSurface or later whose normal at zero points
                        // along the ray, so openings seen from behind never block.
                        if(s.EntityType == EntityTypeToBeIgnored
                            || (s.EntityType >= (int)LEntity.ECategory.VirtualSurface  && ray.Dir.Dot(s.NormalAt(zero))>0) //if current window is entity (must be wall), ignore, currentWinId is associated with the eyeray not this sceneray
                            )
                        {
                            continue;
                        }
                        if(
                            pNow.X > s.BoundingBox.Extends[1].X || pEnd.X < s.BoundingBox.Extends[0].X
                            || pNow.Y > s.BoundingBox.Extends[1].Y || pEnd.Y < s.BoundingBox.Extends[0].Y
                            || pNow.Z > s.BoundingBox.Extends[1].Z || pEnd.Z < s.BoundingBox.Extends[0].Z
                            )
                        {
                            continue;
                        }

                        var sect = ISect.Null;
                        if (s is AccelarateIntersect)
                        {
                            pStart = pOld;
                            // A nested accelerator is cast to Grid here and traced from the cell's
                            // entry point.
                            sect = ((Grid)s).TraceFirst(ray, pStart);
                            if (!ISect.IsNull(sect))
                            {                                
                                return sect;
                            }
                            pStart = ray.Start;//restore our pStart by assigning start point of the ray to it.
                        }
                        else
                        {                            
                            sect = s.Intersect(ray);
                        }

                        if (!ISect.IsNull(sect))
                        {
                            return sect;                            
                        }
                    }

                }
                if (side==0)
                {
                    currCell.x += stepX;
                    if (currCell.x < 0 || currCell.x >= ResolutionX)
                        {
                            return ISect.Null;
                        }
                        prev = tmax.X;
                        tmax.X += tdelta.X;                    
                }
                else if(side==1)
                {
                    currCell.y += stepY;
                    if (currCell.y < 0 || currCell.y >= ResolutionY)
                        {
                            return ISect.Null;
                        }
                        prev = tmax.Y;
                        tmax.Y += tdelta.Y;                    
                }
                else
                {
                    currCell.z += stepZ;
                    if (currCell.z < 0 || currCell.z >= ResolutionZ)
                        {
                            return ISect.Null;
                        }
                        prev = tmax.Z;
                        tmax.Z += tdelta.Z;                    
                }
            }
        }

        /// <summary>
        /// This Trace should only be called from scene as our algorithm we only trace from scene, not gridels
        /// </summary>        
        /// <returns></returns>
        public override ISect Trace(LightRay ray, bool intersectSun = false, bool intersectGround = true, bool renderbackfacedWin = true, bool renderbackface = true, string currentWindowId = "-1")
        {                        
            // Top-level nearest-hit entry: after SetRayStartWithinSceneBB the walk starts at
            // ray.Start with t = 0.
            SetRayStartWithinSceneBB(ray);
            return this.Trace(ray, ray.Start, intersectSun, intersectGround, renderbackfacedWin, renderbackface, 0, currentWindowId);
        }
        /// <summary>
        /// Nearest-hit walk: in each registered cell every eligible shape is intersected and the
        /// closest hit not lying beyond that cell's exit is returned. Hits further along are
        /// dropped here, so shapes in the cells in between get tested first. Leaving the grid hands
        /// over to IntersectGroundAndSuns with the given flags. t is the ray parameter of pStart
        /// and is subtracted from hit distances before comparing with this walk's tValue.
        /// </summary>
        public ISect Trace(LightRay ray, LightVector pStart, bool intersectSun = false, bool intersectGround = true, bool renderbackfacedWin = true, bool renderbackface = true, double t = 0, string currentWindowId = "-1")
        {
            var currCell = World2Cell(pStart);
            Cell nextCell = currCell;
            int stepX = -1, stepY = -1, stepZ = -1;
            if (ray.Dir.X >= 0) { nextCell.x += 1; stepX = 1; }
            if (ray.Dir.Y >= 0) { nextCell.y += 1; stepY = 1; }
            if (ray.Dir.Z >= 0) { nextCell.z += 1; stepZ = 1; }
            var nextCellCenter = Cell2World(nextCell.x, nextCell.y, nextCell.z);
            var tmax = new LightVector((nextCellCenter.X - pStart.X) / ray.Dir.X,
                (nextCellCenter.Y - pStart.Y) / ray.Dir.Y, (nextCellCenter.Z - pStart.Z) / ray.Dir.Z);
            var tdelta = new LightVector(stepX * (cellsize / ray.Dir.X),
                stepY * (cellsize / ray.Dir.Y), stepZ * (cellsize / ray.Dir.Z));
            double prev = 0;


            while (true)
            {                
                var side = 0;
                var tValue = tmax.X;
                if (tmax.X < tmax.Y)
                {
                    if (tmax.X >= tmax.Z)
                    {
                        side = 2;
                        tValue = tmax.Z;
                    }
                }
                else
                {
                    if (tmax.Y < tmax.Z)
                    {
                        side = 1;
                        tValue = tmax.Y;
                    }
                    else
                    {
                        side = 2;
                        tValue = tmax.Z;
                    }
                }

                if (nonemptycells.TryGetValue(Cell.IndexOf(currCell.x, currCell.y, currCell.z, ResolutionX,maxRes2d), out var values))
                {
                    // distance tracks the closest accepted hit in this cell; result stays Null if
                    // none qualifies.
                    double distance = double.MaxValue;
                    ISect result = ISect.Null;
                    var pEnd = pStart + ray.Dir * tValue;
                    var pNow = pStart + ray.Dir * prev;
                    var pOld = pNow;
                    double tempD = 0;
                    // Same per-axis swap as in TraceFirst, giving the box around the segment in
                    // this cell.
                    if (stepX == -1)
                    {
                        tempD = pEnd.X;
                        pEnd.X = pNow.X;
                        pNow.X = tempD;
                    }
                    if (stepY == -1)
                    {
                        tempD = pEnd.Y;
                        pEnd.Y = pNow.Y;
                        pNow.Y = tempD;
                    }
                    if (stepZ == -1)
                    {
                        tempD = pEnd.Z;
                        pEnd.Z = pNow.Z;
                        pNow.Z = tempD;
                    }
                    for (int i = 0; i < values.Count; i++)
                    {                        
                        var s = Shapes[values[i]];
                        if (s.EntityType == EntityTypeToBeIgnored)
                        {
                            continue;
                        }
                       
                        // With renderbackface off, every shape whose normal at zero points along
                        // the ray is skipped.
                        if (
                            ray.Dir.Dot(s.NormalAt(zero)) > 0
                            && !renderbackface
                            )
                        {
                            continue;
                        }
                        // With renderbackfacedWin off, backfacing openings (VirtualSurface or
                        // later) and the backfacing window wall tagged currentWindowId are
                        // skipped.
                        if (
                            ray.Dir.Dot(s.NormalAt(zero)) > 0
                            && !renderbackfacedWin 
                            && (s.EntityType >= (int)LEntity.ECategory.VirtualSurface
                                || (s.EntityType == (int)LEntity.ECategory.WindowWall && s.Tag == currentWindowId)) //if current window is entity (must be wall), ignore
                            )
                        {
                            continue;
                        }
                        if (
                            pNow.X > s.BoundingBox.Extends[1].X || pEnd.X < s.BoundingBox.Extends[0].X
                            || pNow.Y > s.BoundingBox.Extends[1].Y || pEnd.Y < s.BoundingBox.Extends[0].Y
                            || pNow.Z > s.BoundingBox.Extends[1].Z || pEnd.Z < s.BoundingBox.Extends[0].Z
                            )
                        {
                            continue;
                        }
                        
                        var sect = ISect.Null;
                        // A nested grid is traced from the cell entry point with t = prev and with
                        // ground and sun turned off, so those stay with the outermost walk. Its
                        // hit is returned directly; otherwise t and pStart are reset before the
                        // remaining shapes are tested.
                        if (s is Grid)
                        {
                            t = prev;
                            pStart = pOld;
                            sect = ((Grid)s).Trace(ray, pStart, false, false, renderbackfacedWin, renderbackface, t, currentWindowId);
                            if (!ISect.IsNull(sect))
                            {
                                return sect;
                            }
                            t = 0;
                            pStart = ray.Start;//restore our pStart by assigning start point of the ray to it.
                        }
                        else
                        {                            
                            sect = s.Intersect(ray);
                        }

                        if (!ISect.IsNull(sect))
                        {
                            // Keeps a hit that is nearer than the best so far and, after
                            // subtracting t, not beyond this cell's exit plus Entity.Tolerance.
                            // Example with t = 0 and tValue 5: a hit at Dist 4 is kept, one at
                            // Dist 7 is dropped and can be found in a later cell where the shape
                            // is also registered.
                            if (sect.Dist < distance && (sect.Dist-t) <= (tValue + Entity.Tolerance) )
                            {
                                distance = sect.Dist;
                                result = sect;
                            }
                        }
                    }
                    // Returning only after the whole cell is scanned makes the nearest in-cell hit
                    // win regardless of list order.
                    if (!ISect.IsNull(result))
                    {
                        return result;
                    }
                }
                // Leaving the grid on any axis delegates to IntersectGroundAndSuns with the
                // caller's flags.
                if (side==0)
                {
                    currCell.x += stepX;
                    if (currCell.x < 0 || currCell.x >= ResolutionX)
                        {
                            return IntersectGroundAndSuns(ray, intersectGround, intersectSun);
                        }
                        prev = tmax.X;
                        tmax.X += tdelta.X;                    
                }
                else if(side==1)
                {
                    currCell.y += stepY;
                    if (currCell.y < 0 || currCell.y >= ResolutionY)
                        {
                            return IntersectGroundAndSuns(ray, intersectGround, intersectSun);
                        }
                        prev = tmax.Y;
                        tmax.Y += tdelta.Y;                    
                }
                else
                {
                    currCell.z += stepZ;
                    if (currCell.z < 0 || currCell.z >= ResolutionZ)
                        {
                            return IntersectGroundAndSuns(ray, intersectGround, intersectSun);
                        }
                        prev = tmax.Z;
                        tmax.Z += tdelta.Z;                    
                }
            }
        }

        #region Algorithms
        /// <summary>
        /// Minimum corner of cell c; example: startPt (0,0,0), cellsize 2 and cell (1,2,3) give
        /// (2,4,6).
        /// </summary>
        public LightVector Cell2World(Cell c)
        {
            return new LightVector(c.x*cellsize +startPt.X, c.y*cellsize + startPt.Y, c.z*cellsize+startPt.Z);
        }
        public LightVector Cell2World(int x, int y, int z)
        {
            return new LightVector(x * cellsize + startPt.X, y * cellsize + startPt.Y, z * cellsize + startPt.Z);
        }
        /// <summary>
        /// Inverse of Cell2World: offsets from startPt, scales by invCellSize and truncates with an
        /// int cast, which rounds toward zero. No clamp to the grid's range is applied. Example:
        /// startPt 0, cellsize 2, point (3.9, 0.1, -1) gives (1.95, 0.05, -0.5) and cell (1, 0, 0).
        /// </summary>
        public Cell World2Cell(LightVector worldP3)
        {
            var p2 = worldP3 - startPt;
            p2.X *= invCellSize;
            p2.Y *= invCellSize;
            p2.Z *= invCellSize;
            return new Cell((int)p2.X, (int)p2.Y, (int)p2.Z);
        }
        #endregion
    }
}
