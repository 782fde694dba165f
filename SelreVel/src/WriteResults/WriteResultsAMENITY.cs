/*
 * Writes, draws and clears amenity calculation results by reusing the room writer it inherits
 * from. Before base work runs, the amenities are cast to rooms and either stored in Rooms or
 * passed straight to the room clearing routine, and the amenity BLL is put in roomBll. Facade
 * entities go through writeFacade instead. Drawing one group first runs ProcessResult, which
 * copies that group's results onto the faces' grid points and works out the lit and total areas.
 * It then emits either one analysis mesh per inner face or per-face result images inserted through
 * roomBll, plus loss images for the proposed group when both groups exist. Label and solid changes
 * each run in their own transaction on the shared conn field, which is disposed afterwards.
 */
using BridaNex;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelreVel.WriteResults
{
    class WriteResultsAMENITY : WriteResultsROL
    {
        /// <summary>
        /// Points roomBll at the amenity BLL before the inherited room clearing is given the
        /// amenities as rooms.
        /// </summary>
        public override void ClearResults(ServiceDetails serviceDetails)
        {
            roomBll = uiBase.AmenityBll;
            base.ClearResultsRoom(serviceDetails.Amenities.Cast<Room>().ToList(), serviceDetails.Calc_Type, serviceDetails.Regulation, serviceDetails.RenderingGroups);
        }

        public override void WriteResults(ServiceDetails serviceDetails)
        {
            // Facade entities skip the room path. The facade writer is initialised with a factor
            // of 1 and cleared, then written once per group present: existing and proposed with
            // the true flag, and loss, only when both groups exist, with false.
            if (GetEntityType(serviceDetails) == Helper.EntityType.Facade)
            {
                writeFacade.InitialiseFacadeResult(serviceDetails, 1d, base.ResultsState.CreateResultText);
                writeFacade.ClearResults(serviceDetails);
                // The info text ends with the summed mesh area to two decimals; a total of 12.3
                // gives " Minutes, Total Area : 12.30".
                string legend = string.Format(" Total Area : {0:F2}", writeFacade.GetTotalMeshArea(serviceDetails.Meshes));
                string info = " Minutes," + legend;

                if (writeFacade.HasExGroup)
                {
                    writeFacade.WriteResults(serviceDetails.Meshes, Helper.GROUPS.EXISTING, info, true);
                }

                if (writeFacade.HasPrGroup)
                {
                    writeFacade.WriteResults(serviceDetails.Meshes, Helper.GROUPS.PROPOSED, info, true);
                }

                if (writeFacade.HasBothGroups)
                {
                    writeFacade.WriteResults(serviceDetails.Meshes, Helper.GROUPS.LOSS, info, false);
                }
            }
            else
            {
                // An empty amenity list writes nothing; otherwise the amenities replace Rooms so
                // the inherited writer handles them as rooms.
                if (serviceDetails.Amenities.HasNoElement()) return;
                serviceDetails.Rooms = serviceDetails.Amenities.Cast<Room>().ToList();
                base.WriteResults(serviceDetails);
            }
        }

        public override void DrawResults(ServiceDetails serviceDetails)
        {
            // Sets up the same state as ClearResults and WriteResults, roomBll and Rooms, before
            // handing over to the inherited drawing.
            roomBll = uiBase.AmenityBll;
            serviceDetails.Rooms = serviceDetails.Amenities.Cast<Room>().ToList();
            base.DrawResults(serviceDetails);
        }

        protected override void DrawResults(ServiceDetails serviceDetails, Helper.GROUPS group)
        {
            try
            {
                // Only EXISTING reads slot 0 of each grid point's Results; PROPOSED and any other
                // group, LOSS included, read slot 1.
                int resultIndex = group == Helper.GROUPS.EXISTING ? 0 : 1;
                // The pass factor is the legend's entry at the target (SetupLegend takes the pass colour
                // from it); the lit area counts from 0.001 below it, so results equal to the factor,
                // give or take rounding, count as passing (a factor of 2: a point scoring 2.0 passes).
                passFactor = uiBase.AmenityBll.GetCalculationFactor(serviceDetails.Calc_Type);
                legendMode = LegendSettings.Instance.LegendMode;
                SetupLegend(serviceDetails);
                string units = LegendSettings.Instance.GetCalcTypeLegend(calculationType).LegendValues.GetUnit(legendMode);

                base.ResultsState.InitCalcState(serviceDetails, group, uiBase.EntityBll.DocumentJobFolder, 0);
                var meshes = new List<Mesh>();
                var amenities = new List<Amenity>();
                var amenitiesForLossImage = new List<Amenity>();
                // Used only by the InsertMeshes call in the mesh branch; the image branch sets an
                // elevation of .01 on each face directly.
                const double offsetElevation = 0.01;

                calcTypeLegendInfo.InitializeLegendResults(legendMode, group);
                
                if (!useImageTexture) CreateRevitAnalysisLegend(serviceDetails, group, units);

                // The foreach casts each element of Rooms to Amenity, so a room that is not an
                // amenity throws and lands in the catch at the end.
                foreach (Amenity amenity in serviceDetails.Rooms)
                {
                    var resultPoints = new Mesh();
                    var resultTexts = new List<Text>();

                    // The text tag is built from the amenity's unique id, the calculation type,
                    // the group and "_Text", and stays empty when no result texts are wanted.
                    string basePointTextTag = base.ResultsState.CreateResultText
                        ? roomBll.GetResultTextureImageName(amenity.UniqueId, calculationType.ToString(), group.ToString(), "_Text")
                        : "";
                    // ProcessResult gets the pass factor lowered by 0.001 and copies this group's
                    // results onto the faces' own grid points before any mesh or image is built.
                    ProcessResult(amenity, resultIndex, passFactor - 0.001);
                    int innerFaceIndex = 0;
                    int faceGridPointCount = 0;
                    
                    // Faces with no area grid points are skipped here and after each finished
                    // face, as ProcessResult also ignores them, so innerFaceIndex stays on the
                    // face whose points come next.
                    if (!useImageTexture)
                    {
                        while (innerFaceIndex < amenity.Face.InnerFaces.Count &&
                               amenity.Face.InnerFaces[innerFaceIndex].AreaGridPoints.HasNoElement())
                        {
                            innerFaceIndex++;
                        }
                    }

                    var floorName = amenity.FloorName;
                    // The floor label is the name of the view found for the amenity, falling back
                    // to its FloorName when there is none.
                    var view = uiBase.EntityBll.GetViewForEntity(amenity);
                    if (view != null)
                        floorName = view.Name;

                    // AreaGridPoints is a flat list holding, face by face, the area points
                    // followed by the perimeter points, which is the order ProcessResult reads it
                    // in.
                    foreach (GridPoint areaGridPoint in amenity.AreaGridPoints)
                    {
                        if (base.ResultsState.CreateResultText)
                        {
                            resultTexts.Add(CreateGridPointResultsText(areaGridPoint, basePointTextTag));
                        }
                        if (!useImageTexture)
                        {
                            var pnt = new Vertex(areaGridPoint.Point.X, areaGridPoint.Point.Y, areaGridPoint.Point.Z)
                            {
                                Results = areaGridPoint.Results
                            };

                            resultPoints.Vertices.Add(pnt);

                            var face = amenity.Face.InnerFaces[innerFaceIndex];
                            // A face's mesh closes once it holds as many vertices as the face has
                            // area plus perimeter points; 4 area and 2 perimeter points close it
                            // on the sixth vertex.
                            int totalFaceGridPointCount = face.AreaGridPoints.Count;

                            if (face.PerimeterGridPoints.HasElement())
                                totalFaceGridPointCount += face.PerimeterGridPoints.Count;

                            faceGridPointCount++;

                            if (faceGridPointCount >= totalFaceGridPointCount)
                            {
                                // The finished mesh takes the face's Id, with the linked model's
                                // id as native object, a tag of floor name and 0, and the face
                                // normal on its first vertex only.
                                resultPoints.Id = face.Id;
                                resultPoints.Id.NativeObject = amenity.LinkedModelId;
                                resultPoints.Tag = new object[] { floorName, 0d };
                                resultPoints.Vertices[0].Normal = face.Normal.ToLightVector();
                                meshes.Add(resultPoints);
                                resultPoints = new Mesh();
                                faceGridPointCount = 0;
                                innerFaceIndex++;

                                while (innerFaceIndex < amenity.Face.InnerFaces.Count &&
                                       amenity.Face.InnerFaces[innerFaceIndex].AreaGridPoints.HasNoElement())
                                {
                                    innerFaceIndex++;
                                }
                            }
                        }
                    }

                    if (base.ResultsState.CreateResultText)
                    {
                        // Result texts are placed in the 3D view for this amenity and created in
                        // one call once all its points are done.
                        txtBll.SetViewForLabel(resultTexts, amenity, Helper.View.THREED);
                        txtBll.CreateTexts(resultTexts, null);
                    }

                    if (useImageTexture)
                    {
                        // Each inner face gets its own image. The face takes its coordinate
                        // system's matrix, a clone of the amenity carries it as OffsetFace, and i
                        // becomes the layer name suffix; the returned layer name is kept on the
                        // face for insertion.
                        for (int i = 0; i < amenity.Face.InnerFaces.Count; i++)
                        {
                            var face = amenity.Face.InnerFaces[i];
                            face.CalculateBoundingBox();
                            CoordinateSystem coordinateSystem = face.CoordinateSystem;
                            face.Transformation = coordinateSystem.Matrix;
                            Amenity offsetAmenity = Helper.CloneObject(amenity);
                            offsetAmenity.OffsetFace = face;
                            ResultsState.State.LayerNameSuffix = $"{i}";
                            face.LayerName = CreateResultImage(offsetAmenity, calculationType, group, calcTypeLegendInfo.LegendResults, ResultsState.State.ResultIndex);
                        }

                        amenities.Add(amenity);
                    }
                }

                // Images are inserted only after every amenity has been processed, in two passes
                // with a commit and a new transaction between them.
                if (useImageTexture)
                {
                    var transparency = LegendSettings.Instance.ResultImageTransparency;

                    foreach (Amenity amenity in amenities)
                    {
                        for (var i = 0; i < amenity.Face.InnerFaces.Count; i++)
                        {
                            var face = amenity.Face.InnerFaces[i];
                            // Id and MaterialID are cleared before inserting so that the second
                            // pass can tell which faces this insert filled in; each face gets an
                            // elevation of .01.
                            face.Id = null;
                            face.MaterialID = null;
                            face.Elevation = .01;
                            face.Id = roomBll.InsertResultImage(face, face.CoordinateSystem, face.LayerName, null);
                        }
                    }

                    // Committing and starting a new transaction here means the first inserts are
                    // committed before the second pass runs; a null connection skips both steps.
                    IConnectionDal conn = serviceDetails.ConnectionDal;

                    if (conn != null) conn.CommitTransaction();
                    if (conn != null) conn.StartTransaction();

                    int errorCount = 0;
                    // The second pass inserts again only faces where the first insert left both Id
                    // and MaterialID set. A null return is counted and logged with the layer name,
                    // and the loop carries on.
                    foreach (Amenity amenity in amenities)
                    {
                        for (var i = 0; i < amenity.Face.InnerFaces.Count; i++)
                        {
                            var face = amenity.Face.InnerFaces[i];
                            if (face.Id == null || face.MaterialID == null)
                                continue;

                            if (roomBll.InsertResultImage(face, face.CoordinateSystem, face.LayerName, null) == null)
                            {
                                errorCount++;
                                Helper.Logger.Log("Error Occurred when creating result image " + face.LayerName);
                            }
                          
                        }
                    }

                    // Loss images are made only while drawing the proposed group when both groups
                    // exist. They use the legend built from the pass factor and the four colours,
                    // and follow the same create, insert, commit and re-insert steps.
                    if (hasBoth && group == Helper.GROUPS.PROPOSED)
                    {
                        CreateLossLegend(serviceDetails.Calc_Type, passFactor, passFactorColor, failFactorColor, lossColor, gainColor);
                        
                        foreach (Amenity amenity in amenities)
                        {
                            for (int i = 0; i < amenity.Face.InnerFaces.Count; i++)
                            {
                                var face = amenity.Face.InnerFaces[i];
                                // Unlike the result images, the loss path recalculates each face's
                                // area before its bounding box and transformation.
                                face.CalculateArea(false);
                                face.CalculateBoundingBox();
                                CoordinateSystem coordinateSystem = face.CoordinateSystem;
                                face.Transformation = coordinateSystem.Matrix;
                                Amenity offsetAmenity = Helper.CloneObject(amenity);
                                offsetAmenity.OffsetFace = face;
                                ResultsState.State.LayerNameSuffix = $"{i}";
                                face.LayerName = CreateLossImage(offsetAmenity.UniqueId, calculationType);
                            }                            
                            amenitiesForLossImage.Add(amenity);
                        }

                        foreach (var amenity in amenitiesForLossImage)
                        {
                            for (var i = 0; i < amenity.Face.InnerFaces.Count; i++)
                            {
                                var face = amenity.Face.InnerFaces[i];
                                face.Id = null;
                                face.MaterialID = null;
                                face.Elevation = .01;
                                face.Id = roomBll.InsertResultImage(face, face.CoordinateSystem, face.LayerName, null);
                            }
                        }

                        if (conn != null) conn.CommitTransaction();
                        if (conn != null) conn.StartTransaction();

                        foreach (Amenity amenity in amenitiesForLossImage)
                        {
                            for (var i = 0; i < amenity.Face.InnerFaces.Count; i++)
                            {
                                var face = amenity.Face.InnerFaces[i];
                                if (face.Id == null || face.MaterialID == null)
                                    continue;

                                if (roomBll.InsertResultImage(face, face.CoordinateSystem, face.LayerName, null) == null)
                                {
                                    errorCount++;
                                    Helper.Logger.Log("Error Occurred when creating result image " + face.LayerName);
                                }
                            }
                        }
                    }

                    // errorCount adds up failures from both the result and loss passes. The
                    // exception thrown here is caught by the handler below, so it surfaces only
                    // through the error event.
                    if (errorCount > 0)
                        throw new Exception(string.Format("Could not create result image for {0} out of {1}." +
                                                          "\nPlease check log file for detail", errorCount, amenities.Count));
                }
                else
                {
                    // Without image textures, the meshes of all amenities go into one InsertMeshes
                    // call named from legendName and the group, lifted by offsetElevation.
                    facadeBll.InsertMeshes(meshes, string.Format("{0}_{1}", legendName, @group), null, ResultsState.State.ResultIndex,
                        offsetElevation);
                }
            }
            catch (Exception e)
            {
                // Errors are logged and reported through Events.OnError, not rethrown.
                Helper.Logger.Log(e);
                string.Format("Error occurred on write results {0}" + "\n\n" + "{1}", calculationType, e.Message);
                var args = new ErrorInfoArgs { };
                Events.OnError(this, args);
            }
        }

        /// <summary>
        /// Copies the chosen group's result from the amenity's flat AreaGridPoints list onto each
        /// face's own area and perimeter grid points. It counts the points at or above passFactor
        /// and from that sets the amenity's lit and total areas.
        /// </summary>
        private void ProcessResult(Amenity amenity, int resultIndex, double passFactor)
        {
            List<Face> faces = amenity.Face.InnerFaces;
            double totalArea = 0;
            double effectiveArea = 0;

            // gridPointIndex is where the current face's points begin in amenity.AreaGridPoints;
            // it moves on by the face's area count and then by its perimeter count.
            int gridPointIndex = 0;
            foreach (Face face in faces)
            {
                int gridPointInPass = 0;

                // Faces without area points are skipped whole: they add to neither area and take
                // no points from the flat list, perimeter points included.
                if (!face.AreaGridPoints.HasNoElement())
                {
                    int totalResGridPtsCount = face.AreaGridPoints.Count;

                    for (int i = 0; i < totalResGridPtsCount; i++)
                    {
                        GridPoint gridPoint = amenity.AreaGridPoints[i + gridPointIndex];
                        double result = gridPoint.Results[resultIndex];

                        // A face grid point without a Results array gets one as long as the source
                        // point's, so only this group's slot is written.
                        if(face.AreaGridPoints[i].Results == null)
                            face.AreaGridPoints[i].Results = new double[gridPoint.Results.Length];

                        face.AreaGridPoints[i].Results[resultIndex] = result;

                        // Since the caller passes the factor less 0.001, a result of 1.9995
                        // against a factor of 2 counts as passing.
                        if (result >= passFactor)
                        {
                            gridPointInPass++;
                        }
                    }

                    gridPointIndex += totalResGridPtsCount;

                    // Perimeter points follow the face's area points in the flat list and count
                    // towards passing in the same way.
                    int totalOffsetGridPtsCount = face.PerimeterGridPoints.Count;                  

                    for (int i = 0; i < totalOffsetGridPtsCount; i++)
                    {
                        GridPoint gridPoint = amenity.AreaGridPoints[i + gridPointIndex];
                        double result = gridPoint.Results[resultIndex];

                        if (face.PerimeterGridPoints[i].Results == null)
                            face.PerimeterGridPoints[i].Results = new double[gridPoint.Results.Length];

                        face.PerimeterGridPoints[i].Results[resultIndex] = result;

                        if (result >= passFactor)
                        {
                            gridPointInPass++;
                        }
                    }

                    gridPointIndex += totalOffsetGridPtsCount;
                    

                    
                    totalArea += face.Area;
                    // A face's area is split evenly over its points, area and perimeter alike. For
                    // example, 100 m² with 50 points of which 30 pass gives 60 m².
                    effectiveArea += face.Area / (totalResGridPtsCount + totalOffsetGridPtsCount) * gridPointInPass;
                }
            }

            // The amenity's own face area is replaced by the summed areas of the inner faces that
            // had area points.
            amenity.Face.Area = totalArea;

            int effectiveAreaKey = AmenityResultKey.EffectiveArea;

            // The group's slot receives the passing area, and the EffectiveArea key slot receives
            // the total area. An amenity none of whose points was calculated (the preparation's -1)
            // keeps its cleared -1, as the AutoCAD writer keeps the engine's.
            if (amenity.AreaGridPoints.Any(p => p.Results[resultIndex] >= 0))
                amenity.LitAreas[Helper.CalculationType.AMENITY].Result[resultIndex] = effectiveArea;
            amenity.LitAreas[Helper.CalculationType.AMENITY].Result[effectiveAreaKey] = totalArea;
        }

        public override void UpdateLabels(ServiceDetails serviceDetails)
        {
            // Hands the amenities to the transaction helper that writes labels with the update
            // flag set.
            UpdateAmenityResultLabels(serviceDetails.Amenities, serviceDetails.Calc_Type);
        }

        public override void UpdateSolids(ServiceDetails serviceDetails)
        {
            // Hands the amenities to the transaction helper that updates amenity solids.
            UpdateAmenityResultSolids(serviceDetails.Amenities, serviceDetails.Calc_Type);
        }

        public override void ClearLabels(ServiceDetails serviceDetails)
        {
            // Hands the amenities to the transaction helper that writes labels with the update
            // flag cleared.
            ClearAmenityResultLabels(serviceDetails.Amenities, serviceDetails.Calc_Type);
        }

        public override void ClearSolids(ServiceDetails serviceDetails)
        {
            // Hands the amenities to the transaction helper that clears amenity solids.
            ClearAmenityResultSolids(serviceDetails.Amenities, serviceDetails.Calc_Type);
        }

        /// <summary>
        /// Clears amenity solids in one transaction on the shared conn field. The empty-list return
        /// sits inside try, so finally still disposes conn. A failure is logged and not rethrown,
        /// and the commit is then skipped.
        /// </summary>
        private void ClearAmenityResultSolids(List<Amenity> amenities, Helper.CalculationType calcType)
        {
            try
            {
                if (amenities.HasNoElement()) return;
                conn.StartTransaction();
                solidBll.ClearAmenitySolid(amenities, conn);
                conn.CommitTransaction();
            }
            catch (Exception e)
            {
                Helper.Logger.Log(e);
            }
            finally
            {
                conn?.Dispose(false);
            }
        }

        /// <summary>
        /// Works like ClearAmenityResultSolids, but updates the solids: one transaction on conn,
        /// logged failures and conn disposed in every case.
        /// </summary>
        private void UpdateAmenityResultSolids(List<Amenity> amenities, Helper.CalculationType calcType)
        {
            try
            {
                if (amenities.HasNoElement()) return;
                conn.StartTransaction();
                solidBll.UpdateAmenitySolid(amenities, conn);
                conn.CommitTransaction();
            }
            catch (Exception e)
            {
                Helper.Logger.Log(e);
            }
            finally
            {
                conn?.Dispose(false);
            }
        }

        private void ClearAmenityResultLabels(List<Amenity> amenities, Helper.CalculationType calcType)
        {
            try
            {
                if (amenities.HasNoElement()) return;
                conn.StartTransaction();
                // The false flag, against true in UpdateAmenityResultLabels, is the only
                // difference between clearing and updating labels.
                txtBll.AddAmenityLabel(amenities, false, conn);
                conn.CommitTransaction();
            }
            catch (Exception e)
            {
                Helper.Logger.Log(e);
            }
            finally
            {
                conn?.Dispose(false);
            }
        }

        /// <summary>
        /// Writes amenity labels with the flag set, in its own transaction on conn; as in the other
        /// helpers, conn is disposed even on an empty list or a logged failure.
        /// </summary>
        private void UpdateAmenityResultLabels(List<Amenity> amenities, Helper.CalculationType calcType)
        {
            try
            {
                if (amenities.HasNoElement()) return;
                conn.StartTransaction();
                txtBll.AddAmenityLabel(amenities, true, conn);
                conn.CommitTransaction();
            }
            catch (Exception e)
            {
                Helper.Logger.Log(e);
            }
            finally
            {
                conn?.Dispose(false);
            }
        }
    }
}
