using BridaNex;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure;
using DrasaVan.DataAccessLayer.Framework.Materials;
using SerializationHelper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using static BridaNex.Helper;

namespace DrasaVan.Converter
{
    /// <summary>
    /// Represents a class that creates a grid for Acceleration structure
    /// </summary>
    public class GridAcceleraterCreater : IAcceleraterCreater
    {
        private int nTi = -1;
        
        public bool Abort { get; set; }

        public AggregateMethod AggregateType { get { return AggregateMethod.GRID; } }

        private object sync = new object();

        public void SetNextTriSetStartIndex(int _nTi)
        {
            nTi = _nTi;
        }

        public AccelarateIntersect Create(List<LEntity> shapes, LBBox bbox, ModelDetails modeldetails, int nextTriSetStartIndx)
        {
            // Stored for the saved file as NexTriSetId; it overrides any value set through
            // SetNextTriSetStartIndex.
            nTi = nextTriSetStartIndx;

            // The details are cloned so the aggregate type set below does not change the caller's
            // object, while the materials section is kept shared with the caller.
            var ModelDetails = CloneObject(modeldetails);

            ModelDetails.MaterialsSection = modeldetails.MaterialsSection;
            ModelDetails.AggregateType = AggregateType;

            // A cell dimension of 0 tells CreateGrid to compute the size from the model.
            return CreateGrid(shapes, ModelDetails.DetectCubeSize ? 0 : ModelDetails.CellDimension, false, bbox, ModelDetails.AssetDir, ModelDetails.AggregateName, ModelDetails.OctreeDepth);
        }
        
        public Grid CreateGrid(List<LEntity> shapes, double cellDimensionMin, bool isChildgrid, LBBox bbox, string documentAssetsFolder = "", string gridFileName = "", int depth = 0)
        {
            Grid grid = null;

            try
            {
                if (shapes.HasNoElement())
                    return null;
                
                var modelExtent = LightVector.Zero;
                modelExtent = bbox.Max() - bbox.Min();
                string warning;

                if (!isChildgrid)
                {
                    Logger.Log("Creating Grid...");
                    Logger.Log($"Model extension {modelExtent.ToString(2, ' ')}");

                    if (modelExtent.X > 10000 || modelExtent.Y > 10000 || modelExtent.Z > 10000)
                    {
                        warning = "Warning: The extent of the model is more than 10km.\nHigh discrepancy between entities can result in exceeding the memory limit or a very slow calculaiton.\nCheck the model. Even a single object far way from model can cause this.";
                        Logger.Log(warning, LogCategory.Warning);
                        MessageBox.Show(warning, "Conversion Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    }
                }

                if (cellDimensionMin == 0)
                {
                    // Child grids use a much smaller constant than the root, giving fewer cells
                    // per triangle at the nested level.
                    double divider = isChildgrid ? 6 : 70;

                    //! Initial buildup
                    //$ Number of Grid Cells calculated using a constant "m" as given by Cleary. pg. 363
                    //$ This cosntant is multiplied by number of Triangles to get the total number of Grids	
                    //$ Constant varies between 8 to 120 for Static scenes, 4 to 40 for Dynamic Scenes
                    var volume = modelExtent.X * modelExtent.Y * modelExtent.Z;
                    var area = Math.Max(modelExtent.X * modelExtent.Y, Math.Max(modelExtent.Y * modelExtent.Z, modelExtent.Z * modelExtent.X));
                    // Cell count is taken as divider times the triangle count, so resolution is
                    // cells per unit length: cube root of (cells / volume). Example: 1000
                    // triangles, divider 70, a 10x10x10 extent gives (70000/1000)^(1/3) ≈ 4.12
                    // cells per unit, a side of about 0.24. A flat model (thinner than that side,
                    // down to a zero volume) is one cell thick, so its cells spread over its
                    // largest face: square root of (cells / area), the smaller resolution.
                    var resolution = Math.Min(Math.Pow(divider * shapes.Count / volume, 1d / 3d), Math.Sqrt(divider * shapes.Count / area));

                    //! Optimization: only engance physical cells
                    //! This will remove Unnecessary Grids (have very few triangle, with no context) that do not increase efficiency but definately slows down the calculations!
                    var cellSide = 1 / resolution;
                    // The computed side is enlarged fourfold so the root grid stays coarse;
                    // crowded cells are refined later by nested grids.
                    var dim = cellSide * 4;

                    cellDimensionMin = dim;

                    if (!isChildgrid)
                        Logger.Log($"Optimal cell dimension { cellDimensionMin :F2}");
                }

                grid = new Grid(bbox, cellDimensionMin);
                grid.NonEmptyCells = new Dictionary<int, List<int>>();

                // The half-cell offset is passed to the cell assignment of each entity.
                double halfcell = grid.CellSize / 2;
                var offset = new LightVector(halfcell, halfcell, halfcell);

                double totalTri = 0;

                if (isChildgrid)
                {
                    grid.AssignTriCells(shapes, offset);
                }
                else
                {
                    // Build grid object references and Calculate refinement statistics
                    for (int i = 0; i < shapes.Count; i++)
                    {
                        if (Abort)
                            throw new OperationCanceledException("Conversion cancellation requested by the user");
                        try
                        {
                            var shape = shapes[i];

                            // Each triangle is registered in every cell its bounds overlap, keyed
                            // by its index in shapes, which the nesting step later relies on.
                            var ovCells = grid.FindTriBoundingCells(shape);
                            grid.AssignEntityCells(i, shape, ovCells, offset);

                            totalTri++;
                        }
                        catch (Exception ex)
                        {
                            Logger.Log(ex, i.ToString(), LogCategory.Error);
                            // Rethrowing with "throw ex" resets the stack trace; the triangle
                            // index was logged just above for this reason.
                            throw ex;
                        }
                    }
                }

                //! Convert dense grids (Obounding Box) into Nested
                if (depth++ == 0) //! Root node
                    Parallel.ForEach(grid.NonEmptyCells, (kvp, loopState) =>
                    {
                        // Stop ends the remaining iterations; the exception surfaces as an
                        // aggregate exception and is caught below, so an aborted build returns
                        // null.
                        if(Abort)
                        {
                            loopState.Stop();
                            throw new OperationCanceledException("Conversion cancellation requested by the user");
                        }
                        var TriangleIndices = kvp.Value;

                        // Only cells with more than 8 triangles get a nested grid; sparser cells
                        // keep their triangle indices.
                        if (TriangleIndices.Count > 8)
                        {
                            List<LEntity> subShapes = new List<LEntity>();

                            foreach (var index in TriangleIndices)
                            {
                                subShapes.Add(shapes[index]);
                            }

                            Cell minCell = Cell.GetCellCoordinates(kvp.Key, grid.ResolutionX, grid.ResolutionY);
                            Cell maxCell = new Cell((minCell.x + 1), (minCell.y + 1), (minCell.z + 1));
                            // A child grid covers exactly one parent cell and uses a quarter of
                            // the parent's cell size, so it should come out as 4x4x4 cells; the
                            // check below depends on that ratio.
                            var childgrid = CreateGrid(subShapes, cellDimensionMin / 4, true, new LBBox(grid.Cell2World(minCell), grid.Cell2World(maxCell)), string.Empty, string.Empty, depth);

                            childgrid.EntityType = EntityTypes.OBBOX;

                            // /!\ assert nested Grid Resolution
                            if (childgrid.ResolutionX != 4 || childgrid.ResolutionY != 4 || childgrid.ResolutionZ != 4)
                            {
                                Logger.Log("resolution not equal 4 on nested grid.", LogCategory.Error);
                                throw new Exception("resolution not equal 4 on nested grid.");
                            }

                            // Shapes is shared by all parallel iterations. The append and the read
                            // of its new last index must happen under one lock, or two child grids
                            // could get the same index.
                            lock (sync)
                            {
                                shapes.Add(childgrid);

                                TriangleIndices.Clear();
                                // The cell's triangle list is replaced by the one index of the
                                // child grid, so the parent treats the whole crowded cell as a
                                // single entity.
                                TriangleIndices.Add(shapes.Count - 1);				//Reference child grid as a black box
                            }
                        }
                    });


                // Taken after the nesting loop so the array also holds the child grids appended
                // above.
                grid.Shapes = shapes.ToArray();

                if (!isChildgrid)
                    Logger.Log($"Triangles: {totalTri}, Cell Dimension {cellDimensionMin:F2}, Total Triangles by Total Cells: {totalTri / grid.TotalCells:F2}, Sparseness: {(double)(grid.TotalCells - grid.NonEmptyCells.Count) / (double)grid.TotalCells:F2}");

                if (!string.IsNullOrWhiteSpace(documentAssetsFolder))
                {
                    var savefolder = Path.Combine(documentAssetsFolder, "content");
                    Directory.CreateDirectory(savefolder);

                    string gridFileNamePath = Path.Combine(savefolder, gridFileName.ToUpper() + ".grd");

                    Logger.Log("Saving Grid file...");
                    // remove the old file
                    if (File.Exists(gridFileNamePath))
                    {
                        File.Delete(gridFileNamePath);

                        File.Delete(Path.Combine(savefolder, gridFileName.ToUpper() + ".bvh"));
                    }

                    // All triangles are taken to share one mesh, so the mesh of the first shape is
                    // saved with the grid.
                    grid.Mesh = shapes[0].Mesh;

                    DummyGrid gridToser = new DummyGrid()
                    {
                        Shapes = grid.Shapes,
                        Nonemptycells = grid.NonEmptyCells,
                        BoundingBox = grid.BoundingBox,
                        Cellsize = cellDimensionMin,
                        EntityType = EntityTypes.OBBOX,
                        Mesh = grid.Mesh,
                        NexTriSetId = nTi
                    };

                    // save new values
                    ProtoBufHelper.Serialize(gridToser, gridFileNamePath);
                    
                    Logger.Log("done.");
                }
            }
            catch (Exception ex)
            {
                // Every other failure is logged and turned into a null result, so callers must
                // check for null; a cancellation reaches the caller, as the octree creator's does.
                Logger.Log(ex, "", LogCategory.Error);
                if (Abort) throw new OperationCanceledException("Conversion cancellation requested by the user");
                return null;
            }

            return grid;
        }
        
        /// <summary>
        /// Load a block of triangles from text format
        /// </summary>
        /// <param name="md">model details holding the asset file path and group</param>
        /// <returns> a list (or block) of triangles, or null when aborted</returns>
        public List<LEntity> ParseTriangles(ModelDetails md)
        {
            string mFilePath = md.AssetFilePath;

            GROUPS grp = md.GroupName;

            var entities = new List<LEntity>();

            using (StreamReader strReader = new StreamReader(mFilePath))
            {
                var uniqeVrtxs = new Dictionary<LightVector, int>();
                var uniqeUVvrtxs = new Dictionary<LightVector, int>();

                var mesh = new LightMesh();

                // Each line holds one triangle; abort is checked per line, and a cancelled read
                // returns null instead of a partial list.
                foreach (var lineTokens in Helper.GetLineTokens(strReader, ' '))
                {
                    if (this.Abort)
                    {
                        return null;
                    }

                    LightTriangle entity = ParseTriangle(lineTokens, mesh, uniqeVrtxs, uniqeUVvrtxs, grp);

                    if (entity != null)
                    {
                        entities.Add(entity);
                    }
                }
                
            }

            return entities;
        }

        /// <summary>
        /// Equal vertices are merged into one mesh entry, so triangles that share a corner share an
        /// index. Three vectors are read, and currentToken is advanced past them.
        /// </summary>
        private int[] ParseTriangleVertices(string[] lineTokens, List<LightVector> meshVertices, Dictionary<LightVector, int> uniqeVrtxs, ref int currentToken)
        {
            var vects = new LightVector[] { LightVector.Parse(lineTokens, ref currentToken), LightVector.Parse(lineTokens, ref currentToken), LightVector.Parse(lineTokens, ref currentToken) };
            var indices = new int[3];

            for (int i = 0; i < 3; i++)
            {
                var currentVertex = vects[i];

                if (!uniqeVrtxs.ContainsKey(currentVertex))
                {
                    meshVertices.Add(currentVertex);
                    uniqeVrtxs.Add(currentVertex, indices[i] = meshVertices.Count - 1);
                }
                else
                {
                    indices[i] = uniqeVrtxs[currentVertex];
                }
            }

            return indices;
        }


        public LightTriangle ParseTriangle(string[] lineTokens, LightMesh mesh, Dictionary<LightVector, int> uniqeVrtxs, Dictionary<LightVector, int> uniqeUVvrtxs, GROUPS gr)
        {
            int currentToken = 0;

            int[] indices = ParseTriangleVertices(lineTokens, mesh.Vertices, uniqeVrtxs, ref currentToken);

            // One token between the vertices and the material id is skipped.
            currentToken++;

            // A textured triangle carries "UV" and its three UV vertices before its material id
            // (AcadTriangulateDal writes the image's triangles so).
            int[] uvIndices = null;
            if (lineTokens[currentToken] == "UV")
            {
                currentToken++;
                uvIndices = ParseTriangleVertices(lineTokens, mesh.TextureVertices, uniqeUVvrtxs, ref currentToken);
            }
            int materialId = int.Parse(lineTokens[currentToken++]);

            // Every line carries its material, so it is read on each line to move currentToken past
            // it; only the first reading of an id is kept.
            Material material = MaterialHelper.Parse(lineTokens, ref currentToken);
            if (!mesh.Materials.ContainsKey(materialId))
            {
                mesh.Materials.Add(materialId, material);
            }

            LightTriangle newEntity = null;

            if (uvIndices != null)
            {
                newEntity = new LightTriangleUV(indices[0], indices[1], indices[2], uvIndices[0], uvIndices[1], uvIndices[2], mesh, materialId);
            }
            else
            {
                newEntity = new LightTriangle(indices[0], indices[1], indices[2], mesh, materialId);
            }

            // Degenerate triangles with near-zero area are dropped, so ParseTriangles returns
            // fewer entities than there are lines.
            if (newEntity.Area() < double.Epsilon)
            {
                return null;
            }

            newEntity.EntityType = EntityTypes.TRIANGLE;

            // Ceiling and floor groups are marked ambient, but a light, window or frame keyword on
            // the line still overrides this.
            if (gr == GROUPS.CEILING || gr == GROUPS.FLOOR)
                newEntity.EntityType = EntityTypes.AMBIENTTRIANGLE; //ambient triangles

            if (currentToken < lineTokens.Length)// the end of the line
            {
                var entityType = lineTokens[currentToken];

                //light
                if (entityType == "light")
                {
                    newEntity.EntityType = EntityTypes.LIGHTTRIANGLE; //light triangles
                    currentToken++;
                }
                else if (entityType == "window")
                {
                    newEntity.EntityType = EntityTypes.WINDOW; //window triangles
                    currentToken++;
                }
                else if (entityType == "frame")
                {
                    newEntity.EntityType = EntityTypes.FRAME; //frame triangles
                    currentToken++;
                }

                // Whatever follows the optional keyword is joined with single spaces into the tag.
                if (currentToken < lineTokens.Length)
                {
                    newEntity.Tag = lineTokens[currentToken++];

                    for (; currentToken < lineTokens.Length; currentToken++)
                    {
                        newEntity.Tag += " " + lineTokens[currentToken];
                    }
                }
            }

            return newEntity;
        }

        public void SaveModelMaterials(ModelDetails modeldetails, MaterialSection modelMaterials, bool useUserMaterialsMap)
        {
        }

        public void SaveWindowMaterials(ModelDetails modeldetails, MaterialSection windowMaterials, bool useUserMaterialsMap)
        {
        }

        public AccelarateIntersect CreateCombined(List<LEntity> shapes, LBBox bbox, ModelDetails modeldetails, int set2StartIndx, int set3StartIndx)
        {
            throw new NotSupportedException();
        }
    }
}
