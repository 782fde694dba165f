/*
 * Writes facade calculation results into the document, either as texture images on generated
 * models or as result meshes with a legend. It also builds report copies of the meshes, counts
 * legend bands, deletes earlier results, and can place a value text at each vertex. The write path
 * and the delete path are both chosen by the ResultAsTextureImage setting. Deletion finds results
 * again by the same layer and file names that writing builds. Within WriteResults, the legend must
 * be initialised before GetFacadeMeshResults adds counts to LegendResults. facadeResultImageDir
 * and filterType must be set before CreateTextureImage uses them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BridaNex;
using static BridaNex.Helper;
using ZENVELOR;
using ZENVELORHelper;
using ZENVELOR.WPFControls.View;
using ZENVELOR.WriteResults;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using Face = DrasaVan.DataAccessLayer.Framework.Face;
using Settings = DrasaVan.BusinessLayer.Settings;

namespace SelreVel.WriteResults    
{
    /// <summary>
    /// Provides common interface for reading and writing results for different types of calculations 
    /// </summary>
    internal class WriteResultsFacade : WriteResultsFacadeBase
    {
        private readonly RoomBll  roomBll;

        public WriteResultsFacade(EntityBll entityBll, FacadeBll facadeBll, IConnectionDal connDal,
            DrasaVan.Notification.Events events) : base(entityBll, facadeBll, connDal, events)
        {
            roomBll = new RoomBll(true);
        }

        /// <summary>
        /// Returns at once for a null or empty list. Otherwise it appends one copy per mesh to
        /// MeshesForReport, holding only the vertex results and the surface area. Each Results
        /// array is copied element by element, so later in-place changes to the source vertices,
        /// such as ScaleResults, do not reach the report copies.
        /// </summary>
        protected override void InitialiseMeshForReport(List<Mesh> meshes)
        {
            if(ListExtensions.HasNoElement(meshes)) return;

            foreach (var mesh in meshes)
            {
                var meshResult = new Mesh();
                foreach (var v in mesh.Vertices)
                {
                    var resultVertex = new Vertex();
                    // A vertex whose Results is null keeps null Results in the copy.
                    if (v.Results != null)
                    {
                        resultVertex.Results = new double[v.Results.Length];
                        for (var i = 0; i < v.Results.Length; i++)
                        {
                            resultVertex.Results[i] = v.Results[i];
                        }
                    }
                    meshResult.Vertices.Add(resultVertex);
                }
                meshResult.SurfaceArea = mesh.SurfaceArea;
                MeshesForReport.Add(meshResult);
            }
        }

        /// <summary>
        /// WriteResults uses the same setting to pick its write path, so the names deleted here
        /// match the ones that path produced.
        /// </summary>
        public override void ClearResults(ServiceDetails serviceDetails)
        {
            if (Settings.Settings.Instance.ConfigSection.Calculation.ResultAsTextureImage)
            {
                DeleteImageResult(serviceDetails);
            }
            else
            {
                DeleteRevitAnalysisResult(serviceDetails);
            }
        }

        private void DeleteRevitAnalysisResult(ServiceDetails serviceDetails)
        {
            // Builds new ID objects carrying only SessionId and SerializableId for each mesh.
            var sessionIds = new List<ID>();
            foreach (var mesh in serviceDetails.Meshes)
            {
                var id = new ID()
                {
                    SessionId = mesh.Id.SessionId,
                    SerializableId = mesh.Id.SerializableId
                };
                sessionIds.Add(id);
            }
            
            // Group 0 is dropped, and the HashSet removes duplicate groups. BOTH is added whenever
            // HasBothGroups is set, because WriteResults also writes a layer for that group.
            var groups = serviceDetails.RenderingGroups.Where(g => g != 0).ToHashSet();
            if (HasBothGroups)
            {
                groups.Add(GROUPS.BOTH);
            }

            var textNoteNames = new List<string>();
            foreach (var group in groups)
            {
                // Every group's layer name is built from the first mesh's name, so an empty Meshes
                // list fails at this index.
                var layerName = GetFacadeLayerName(serviceDetails.Calc_Type, serviceDetails.Meshes[0].Name, group);
                fcdBll.DeleteMeshes(sessionIds.ToArray(), layerName);
                // The "_Text" suffix matches the text layer name built in DrawResultText.
                textNoteNames.Add(layerName + "_Text");
            }
            entBll.DeleteEntitiesByNames(textNoteNames, true, "Text Notes");
        }

        private void DeleteImageResult(ServiceDetails serviceDetails)
        {
            try
            {
                var groups = serviceDetails.RenderingGroups.Where(g => g != 0).ToHashSet();
                if (HasBothGroups)
                {
                    groups.Add(GROUPS.BOTH);
                }

                var genericModelNames = new List<string>();
                var textNoteNames = new List<string>();

                foreach (var mesh in serviceDetails.Meshes)
                {
                    foreach (var group in groups)
                    {
                        // This is the same pattern InsertMeshesAsImage uses for texture file
                        // names, with mesh.Name in place of FacadeName. The one name identifies
                        // the generic model, its material and appearance asset, and the .jpg file
                        // on disk.
                        var fileName =
                            $"{mesh.Name}_{mesh.Id.SerializableId}_{mesh.SubEntityId}_{serviceDetails.Calc_Type}_{GetFileNameForGroup(group)}";
                        genericModelNames.Add(fileName);

                        var layerName = GetFacadeLayerName(serviceDetails.Calc_Type, mesh.Name, group) + "_Text";
                        textNoteNames.Add(layerName);
                    }
                }
                
                // The same name list is passed for three categories, because one name labels all
                // three elements created for each result image.
                entBll.DeleteEntitiesByNames(genericModelNames, true, "Generic Models");
                entBll.DeleteEntitiesByNames(genericModelNames, true, "Materials");
                entBll.DeleteEntitiesByNames(genericModelNames, true, "AppearanceAssets");
                entBll.DeleteEntitiesByNames(textNoteNames, true, "Text Notes");

                // This is the same folder WriteResults writes images into for this calculation
                // type. If it does not exist, there are no files to remove.
                facadeResultImageDir = Path.Combine(entBll.DocumentJobFolder, "Images", "FacadeResults", serviceDetails.Calc_Type.ToString());
                if(!Directory.Exists(facadeResultImageDir)) return;

                foreach (var genericModelName in genericModelNames)
                {
                    try
                    {
                        // A failure on one file is ignored so the remaining images are still
                        // deleted.
                        File.Delete(Path.Combine(facadeResultImageDir, genericModelName + ".jpg"));
                    }
                    catch(Exception)
                    {
                        
                    }
                }
            }
            catch (Exception e)
            {
                // Any other failure is logged and not rethrown, so clearing never throws to the
                // caller.
                Logger.Log(e, "Error occurred when deleting results");
            }
        }


        /// <summary>
        /// Create the meshes and calculation results for Facade calculation for the legends mode defined in the
        /// LegendSettings (pass/fail or all results)
        /// and write the mesh and results
        /// </summary>
        /// <param name="meshes">List of meshes</param>
        /// <param name="group">The receiver group</param>
        /// <param name="headerInfo">Header info for the legend image</param>
        /// <param name="createMesh">True if meshes should be created</param>
        public override void WriteResults(List<Mesh> meshes, GROUPS group, string headerInfo, bool createMesh)
        {
            try
            {
                if (createMesh)
                {
                    // Must run before GetFacadeMeshResults, which adds to the LegendResults set up
                    // here.
                    calcTypeLegendInfo.InitializeLegendResults(LegendMode, group);
                    GetFacadeMeshResults(meshes, group);
                    var layerName = GetFacadeLayerName(calculationType, FacadeName, group);
                    var resultImageTransparency = LegendSettings.Instance.ResultImageTransparency;
                    var resultIndex = fcdBll.GetResultBasedIndex(calculationType, group);

                    if (Settings.Settings.Instance.ConfigSection.Calculation.ResultAsTextureImage)
                    {
                        // Assigning the field here is required, because CreateTextureImage saves
                        // each image into facadeResultImageDir.
                        facadeResultImageDir = Path.Combine(entBll.DocumentJobFolder, "Images", "FacadeResults", calculationType.ToString());
                        Directory.CreateDirectory(facadeResultImageDir);
                        InsertMeshesAsImage(meshes, calcTypeLegendInfo.LegendResults, group, resultIndex);
                    }
                    else 
                    {
                        const bool hideModels = true;
                        //write legends and meshes
                        fcdBll.InsertLegend(calcTypeLegendInfo, LegendMode, layerName,
                            $"{calculationType} {headerInfo}",
                            hideModels, resultImageTransparency);
                        
                        fcdBll.InsertMeshes(meshes, layerName, conn, resultIndex,
                            FacadeOffset);
                    }

                    // The legend PNG is written in both modes and named after the layer.
                    var imageFile = Path.Combine(LegendDir, layerName + ".png");
                    calcTypeLegendInfo.CreateLegendResultImage(imageFile, headerInfo,
                        LegendSettings.Instance.LegendKeyTextColor);
                }

                // Report details are set on the BOTH pass when both groups exist, otherwise on the
                // RECEIVERS pass. The MeshesForReport list itself is assigned, not a copy.
                if ((HasBothGroups && group == GROUPS.BOTH) || (!HasBothGroups && group == GROUPS.RECEIVERS))
                {
                    ServiceDetailForReport = new ServiceDetails()
                    {
                        Meshes = MeshesForReport,
                        Calc_Type = calculationType,
                        ModelGroup = FacadeName,
                        VertexCalculation = true,
                        RenderingGroups = new List<GROUPS>(){group}
                    };
                }

                // Texts are drawn even when createMesh is false.
                if (createResultTexts)
                {
                    DrawResultText(meshes, calculationType, group);
                }

            }
            catch(Exception ex)
            {
                // Errors are shown to the user and logged but not rethrown.
                SELLARIOMessageBox.ShowError("Facade Analysis", ex.Message);
                Logger.Log(ex.Message);
            }
        }
   
        /// <summary>
        /// Works in two passes. The first creates an image for each face and inserts it with a null
        /// coordinate system, keeping face-to-path pairs. After a commit and a new transaction, the
        /// second pass inserts again with each face's coordinate system.
        /// </summary>
        private void InsertMeshesAsImage(List<Mesh> meshes, List<LegendResult> legendResults, GROUPS group, int resultIndex)
        {
            filterType = Settings.Settings.Instance.ConfigSection.Calculation.Filter;

            var facades = new Dictionary<Face, string>();
            foreach (var mesh in meshes)
            {
                // Meshes without vertices, and meshes whose face cannot be found, get no image.
                if (mesh.Vertices.HasNoElement()) continue;

                var gridPoints = new List<GridPoint>();
                foreach (var v in mesh.Vertices)
                {
                    gridPoints.Add(new GridPoint(v.Point.ToLightVector(), v.Normal, v.Results));
                }

                var face = entBll.GetFaceBy(mesh.Id);
                if (face == null) continue;
                face.CalculateArea();
                face.CalculateBoundingBox();
                face.Elevation = FacadeOffset;

                var fileName = $"{FacadeName}_{mesh.Id.SerializableId}_{mesh.SubEntityId}_{calculationType}_{GetFileNameForGroup(group)}";
                // The face transformation must be set from its coordinate system before the
                // contour image is built from it.
                face.Transformation = face.CoordinateSystem.Matrix;
                var imagePath = CreateTextureImage(legendResults, face, gridPoints, fileName, resultIndex);
                // The returned id replaces face.Id. A null id makes the second pass skip this
                // face.
                face.Id = roomBll.InsertResultImage(face, null, imagePath);
                facades[face] = imagePath;
            }

            // The transaction is committed and restarted between passes, so the second pass runs
            // against the committed first-pass elements.
            conn?.CommitTransaction();
            conn?.StartTransaction();

            var failedFaceCount = 0;
            foreach (var facadeImagePath in facades)
            {
                var face = facadeImagePath.Key;
                // Faces without an id or MaterialID from the first insert are not inserted again.
                if (face.Id == null || face.MaterialID == null) continue;

                var imagePath = facadeImagePath.Value;
                var cs = face.CoordinateSystem;
                var matId = roomBll.InsertResultImage(face, cs, imagePath);

                if (matId == null)
                {
                    failedFaceCount++;
                }
            }
        }

        protected override string CreateTextureImage(List<LegendResult> legendResults, Face face, List<GridPoint> gridPoints,
            string fileName, int resultIndex)
        {

            // The image side grows with the square root of the face area and is clamped to
            // 350–1024 pixels. An area of 400 gives 20·20 = 400 px, an area of 100 gives 200,
            // raised to 350, and an area of 10000 gives 2000, lowered to 1024.
            var size = (int)Helper.Clamp(20 * Math.Sqrt(face.Area), 350, 1024);
            var filmBase = roomBll.CreateImageFromContour(face, meshGridSpacing, gridPoints, resultIndex, size, filterType);
            // An empty contour image writes no file and returns an empty path.
            if (filmBase.Height == 0 || filmBase.Width == 0)
            {
                return "";
            }

            // The colour range spans the first and last legend Target values, so an empty legend
            // list throws here. The values are passed by ref to GetColourBandingNew.
            var minRange = legendResults.First().Target;
            var maxRange = legendResults.Last().Target;
            var image = filmBase.GetColourBandingNew(InterpolateColor, legendResults, LegendMode, 1, false, ref minRange, ref maxRange);

            var imagePath = Path.Combine(facadeResultImageDir, fileName + ".jpg");
            // Rotate180FlipX is the same as a vertical flip.
            image.RotateFlip(RotateFlipType.Rotate180FlipX);  
            image.Save(imagePath);
            // The bitmap is disposed after saving. Only the file path is returned.
            image.Dispose();
            return imagePath;
        }

        public override double GetTotalMeshArea(List<Mesh> meshes)
        {
            // Returns 0 for an empty list.
            return  meshes.Sum(m => m.SurfaceArea);
        }


        public override double GetAverage(List<Mesh> meshes, int resultIndex)
        {
            // Averages the chosen result over every vertex of all meshes, then applies
            // LegendMultiplier. With no vertices at all, Average throws.
            return meshes.SelectMany(m => m.Vertices).Average(v => v.Results[resultIndex])*LegendMultiplier;
        }

        /// <summary>
        /// Scales values in place, and only at the listed indices. Results [2, 5, 7] with indices
        /// [0, 2] and multiplier 100 become [200, 5, 700]. Duplicate indices still scale a value
        /// once, and vertices with null or empty Results are skipped.
        /// </summary>
        public override void ScaleResults(List<Mesh> meshes, List<int> resultIndices, double legendMultiplier)
        {
            foreach (var mesh in meshes)
            {
                foreach (var vertex in mesh.Vertices)
                {
                    if(ListExtensions.HasNoElement(vertex.Results)) continue;
                    for (var i = 0; i < vertex.Results.Length; i++)
                    {
                        if (resultIndices.Contains(i))
                        {
                            vertex.Results[i] *= legendMultiplier;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads each vertex's value at the group's result index and maps it to a legend band
        /// according to LegendMode. Pass/fail mode also uses the target and margin taken from the
        /// vertex's extra results. In other modes legendIdx stays -1 and the vertex is not counted.
        /// </summary>
        public override void GetFacadeMeshResults(List<Mesh> meshes, GROUPS group)
        {
            var calcResult = CalculationResults.GetInstance(calculationType, regulation, "meter");
            if (ShowRatioWithSteps)
            {
                // A new lock object is made on each call. The Parallel.ForEach below increments
                // shared band counters under it.
                applyRatioLock = new object();
            }
            Parallel.ForEach(meshes, m =>
            {
                foreach (var v in m.Vertices)
                {
                    int legendIdx = -1;
                    var result = v.Results[calcResult.FacadeResultIndicesByGroup[group]];

                    if (LegendMode == LegendMode.ALL_RESULTS_REAR_GRADIENT ||
                        LegendMode == LegendMode.ALL_RESULTS_FRONT_GRADIENT)
                    {
                        legendIdx = calcResult.GetBandResultLegendIndex(calcTypeLegendInfo, result, group);
                    }
                    else if (LegendMode == LegendMode.PASS_FAIL_REAR_GRADIENT)
                    {
                        var (target, marginAbove) = calcResult.GetFacadeExtraResult(v.Results);
                        legendIdx = calcResult.GetPassFailResultLegendIndex(calcTypeLegendInfo, result, target, marginAbove, group, new Vector(v.X,v.Y,v.Z));

                    }

                    if (ShowRatioWithSteps && legendIdx >= 0 && applyRatioLock != null)
                    {
                        lock (applyRatioLock)
                        {
                            // ResultPercent holds a raw vertex count at this point and becomes a
                            // percentage after the loop.
                            calcTypeLegendInfo.LegendResults[legendIdx].ResultPercent++;
                        }
                    }
                }
            });

            if (ShowRatioWithSteps)
            {
                // For example, 40 vertices with 10 counted in a band gives 10·100/40 = 25 percent.
                // Uncounted vertices are still in the total, so the bands can sum to less than
                // 100. With zero vertices the division yields NaN.
                var totalVertexCount = (double)meshes.SelectMany(m => m.Vertices).Count();
                for (var j = 0; j < calcTypeLegendInfo.LegendResults.Count; j++)
                {
                    calcTypeLegendInfo.LegendResults[j].ResultPercent = calcTypeLegendInfo.LegendResults[j].ResultPercent * 100 / totalVertexCount;
                }
            }
        }

        protected override void DrawResultText(List<Mesh> meshes, CalculationType calcType, GROUPS group)
        {
            var textNotes = new List<Text>();
            try
            {
                // Each text shows the vertex value at the result-based index for this calculation
                // type and group.
                var resultIndex = fcdBll.GetResultBasedIndex(calcType, group);
                var layerName = GetFacadeLayerName(calcType, FacadeName, group) + "_Text";
                // The text offset is the configured facade offset plus 0.001, applied along each
                // text's normal below.
                var textOffSet = Settings.Settings.Instance.ConfigSection.Facade.Offset + 0.001;
                // The document's last translation point is added to each vertex point to place the
                // text.
                var translationPoint = entBll.DocumentUserData.LastTranslationPoint;

                foreach (var m in meshes)
                {
                    foreach (var v in m.Vertices)
                    {
                        var txt = new Text(v.Results[resultIndex].WrapNumberToText(2), v.Point + translationPoint, Vector.FromLightVector(v.Normal));
                        txt.Location.Extent(txt.Normal, textOffSet);
                        txt.Allignment = ContentAlignment.MiddleCenter;
                        txt.Color = Color.White;
                        txt.Height = 0.05;
                        txt.LayerName = layerName;
                        txt.Rotation = 0;
                        textNotes.Add(txt);
                    }
                }

                var textBll = new TextBll();
                // Views are assigned to all labels at once. When the first label's view is not a
                // 3D view, every label's view is cleared before creation. An empty text list
                // throws at textNotes[0] and ends up in the log below.
                textBll.SetViewForLabel(textNotes, null, Helper.View.Other);
                if (textNotes[0].NativeViewObject is Autodesk.Revit.DB.View refView && refView.ViewType !=  Autodesk.Revit.DB.ViewType.ThreeD)
                {
                    textNotes.ForEach(t => t.NativeViewObject = null);
                }
                
                textBll.CreateTexts(textNotes);
            }
            catch (Exception e)
            {
                // Failures are logged and not rethrown, so WriteResults continues after a text
                // error.
                Logger.Log(e, "Error occurred when creating facade result texts");
            }

        }
    }
}
