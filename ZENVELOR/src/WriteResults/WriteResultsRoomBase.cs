/*
 * Writes, clears and refreshes calculation results for rooms, either as facade mesh values or as
 * contours, hatches and texture images drawn on each room, and leaves the per-group drawing to
 * subclasses through DrawResults(serviceDetails, group). The public overrides pass ServiceDetails
 * to the room routines. A room write draws each rendering group and then stores the results
 * through roomBll. A clear deletes drawn entities, layers and image files inside one connection
 * transaction before clearing the stored results. SetupLegend fills the legend mode, legend info
 * and image folders that SetQuadsColor, CreateResultImage and CreateLossLegend read, so it has to
 * run before them.
 */
using BridaNex;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.BusinessLayer.RegisterBlls;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using static BridaNex.Helper;

namespace ZENVELOR.WriteResults
{
    public class WriteResultsRoomBase : WriteResultsEntityBase
    {
        protected CalculationBll calcBll;
        protected RoomRegisterBll roomRegisterBll;
        /// <summary>
        /// True only while DrawResults is handling a run that renders both EXISTING and PROPOSED;
        /// reset to false on every DrawResults call.
        /// </summary>
        protected bool hasBoth;
        /// <summary>
        /// Set by SetupLegend through SetResultType, and again by CleanContoursAndRetain straight
        /// from the ResultAsTextureImage setting.
        /// </summary>
        protected bool useImageTexture;
        protected int resultMode = 0;
        protected LegendMode legendMode;
        protected LegendInfo calcTypeLegendInfo;

        protected Vector up = new Vector(0, 0, 1);

        protected CalculationType calculationType;
        protected string legendName = string.Empty;
        protected string resultImageFolder = string.Empty;
        protected string legendImageFolder = string.Empty;

         

        public override void ClearResults(ServiceDetails serviceDetails)
        { 
            this.ClearResultsRoom(serviceDetails.Rooms, serviceDetails.Calc_Type, serviceDetails.Regulation,
                serviceDetails.RenderingGroups);
        }

        public override void WriteResults(ServiceDetails serviceDetails)
        {
            this.WriteResultsRoom(serviceDetails);
        }

        public override void UpdateLabels(ServiceDetails serviceDetails)
        {
            this.UpdateRoomResultLabels(serviceDetails.Rooms, serviceDetails.Calc_Type, serviceDetails.Regulation);
        }

        public override void UpdateSolids(ServiceDetails serviceDetails)
        {
            this.UpdateRoomResultSolids(serviceDetails.Rooms, serviceDetails.Calc_Type);
        }

        public override void ClearLabels(ServiceDetails serviceDetails)
        { 
            this.ClearRoomResultLabels(serviceDetails.Rooms, serviceDetails.Calc_Type, serviceDetails.Regulation);
        }

        public override void ClearSolids(ServiceDetails serviceDetails)
        { 
            this.ClearRoomResultSolids(serviceDetails.Rooms, serviceDetails.Calc_Type);
        }

        /// <summary>
        /// Subclasses may override this to decide texture output; the default follows the
        /// ResultAsTextureImage setting.
        /// </summary>
        protected virtual bool SetResultType()
        {
            return Settings.Instance.ConfigSection.Calculation.ResultAsTextureImage;
        }

        protected virtual void SetupLegend(ServiceDetails serviceDetails)
        {
            // Reset first so folders and mode from an earlier run do not carry over when this run
            // makes no images.
            this.resultImageFolder = string.Empty;

            this.legendImageFolder = string.Empty;
            this.resultMode = 0;
            this.calculationType = serviceDetails.Calc_Type;
            // The enum name, for example "DF" for CalculationType.DF, titles the legend and names
            // its PNG.
            this.legendName = string.Format("{0}", this.calculationType);
            this.useImageTexture = this.SetResultType();
            this.calcTypeLegendInfo = LegendSettings.Instance.GetCalcTypeActiveLegendInfo(this.calculationType, ref this.legendMode);

            // Folders and the legend image are created only when texture output is on and the
            // document has an image folder; otherwise the folder fields stay empty.
            if (this.useImageTexture && !string.IsNullOrWhiteSpace(this.roomBll.DocumentImageFolder))
            {
                this.resultImageFolder = this.roomBll.GetResultTextureImageFolder(this.calculationType);
                Directory.CreateDirectory(this.resultImageFolder);
                this.legendImageFolder = Path.Combine(this.roomBll.DocumentImageFolder, "RoomLegend");
                Directory.CreateDirectory(this.legendImageFolder);

                // For DF this gives RoomLegend/DF.png under the document image folder.
                string imagePath = Path.Combine(this.legendImageFolder, this.legendName + ".png");
                this.calcTypeLegendInfo.CreateLegendImage(imagePath, this.legendName, LegendSettings.Instance.LegendKeyTextColor, this.legendMode);
            }

        }

        protected void InitCalcObj(ServiceDetails serviceDetails)
        {
            roomRegisterBll = RoomRegisterBll.GetInstance();
            var regulation = serviceDetails.Regulation;
            this.calcBll = CalculationFactory.CreateCalculation(serviceDetails.RenderingMethod,
                serviceDetails.Calc_Type, regulation, serviceDetails.Width, serviceDetails.Height,
                serviceDetails.RaytracingMethod, false, false, serviceDetails.LocationInfo, serviceDetails.LocalTime, serviceDetails.GlareViewDivs);
            // SkyDistribution is a static property, so this replaces the sky for any code that
            // reads it afterwards.
            SkyIlluminance.SkyDistribution = SkyIlluminanceFactory.CreateBySkyType(serviceDetails.SkyDistrib, serviceDetails.LocationInfo.Longitude, serviceDetails.LocationInfo.Latitude, serviceDetails.LocationInfo.Timezone, serviceDetails.LocalTime, "");
            // WDF, EN17037 glare, DF and ROLDF use a sky normalised by MakeMax100 (the DF
            // post-process requires it); other types keep the sky as it was created.
            if (serviceDetails.Calc_Type == CalculationType.WDF || serviceDetails.Calc_Type == CalculationType.GlareFactorEN17037 || serviceDetails.Calc_Type == CalculationType.DF || serviceDetails.Calc_Type == CalculationType.ROLDF)
            {
                SkyIlluminance.SkyDistribution.MakeMax100();
            }
        }

        #region Contour Related
        /// <summary>
        /// Deletes or retains the drawn contours, hatches, label text and texture images of the
        /// given rooms, for one or both groups and for one calc type or, with ALL, each type in a
        /// fixed list; failures are logged, not thrown, and the screen is refreshed afterwards.
        /// </summary>
        public virtual void CleanContoursRoom(List<Room> rooms, CalculationType calcType, GROUPS group)
        {
            try
            {
                List<CalculationType> calcTypes;
                // ALL expands to ten fixed types; any other value cleans only that type.
                if (calcType == CalculationType.ALL)
                {
                    calcTypes = new List<CalculationType>()
                    {
                        CalculationType.HVF,
                        CalculationType.HLA,
                        CalculationType.WDF,
                        CalculationType.TALDETEC_Average_Target_Screen,
                        CalculationType.TALDETEC_Median_Screen,
                        CalculationType.TALDETEC_Average_Screen,
                        CalculationType.TALDETEC_Target,
                        CalculationType.TALDETEC_Median,
                        CalculationType.TALDETEC_Median_Target,
                        CalculationType.GlareFactorEN17037,
                    };
                }
                else
                {
                    calcTypes = new List<CalculationType>()
                    {
                        calcType,
                    };
                }

                // Every type and group shares one transaction; CleanContoursAndRetain rethrows on
                // error, so a failure skips the commit and is only logged below.
                this.conn.StartTransaction();

                if (this.RetainOldResults)
                {
                    // The layer is created before any pass so SaveContours can move retained
                    // entities onto it.
                    this.uiBase.EntityBll.CreateLayer("RetainedContours", Color.FromArgb(Settings.Instance.ConfigSection.Color.RetainedContours), false, false, false, this.conn);
                }

                foreach (var cType in calcTypes)
                {
                    if (group == GROUPS.EXISTING || group == GROUPS.BOTH)
                    {
                        // For EXISTING the hatch is cleared only when EXISTING alone is asked for;
                        // with BOTH the hatch is cleared once, in the PROPOSED pass.
                        this.CleanContoursAndRetain(rooms, cType, GROUPS.EXISTING, group == GROUPS.EXISTING);
                    }

                    if (group == GROUPS.PROPOSED || group == GROUPS.BOTH)
                    {
                        this.CleanContoursAndRetain(rooms, cType, GROUPS.PROPOSED, true);
                    }
                }
                this.conn.CommitTransaction();
                 
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
            finally
            {
                // Disposed on success and on failure; the screen refresh after it runs in both
                // cases.
                this.conn?.Dispose(false);
            }
            this.uiBase.EntityBll.RefreshScreen();
        }


        /// <summary>
        /// Handles one calc type and one group: queues current and previous contour and hatch
        /// entities, their layers and their images for deletion, or moves them to RetainedContours
        /// when retaining, then deletes everything queued in one pass; errors are logged and
        /// rethrown.
        /// </summary>
        private void CleanContoursAndRetain(List<Room> rooms, CalculationType calcType, GROUPS group, bool clearHatch)
        {
            var indexes = Room.GetContourArrayIndex(calcType, group);
            int cIndex = indexes[1]; //result
            int hIndex = indexes[2]; //hatch
            // Slot of the result value in LitAreas that is copied to PreLitAreas when a room's
            // contours are retained.
            int rIndex = indexes[4];

            var toDelete = new List<ID>();
            // The HashSets keep each layer and image path once, however many rooms share it.
            var layers = new HashSet<string>();
            var layersToDelete = new HashSet<string>();
            var toDeleteImages = new HashSet<string>();
            var toDeleteImageNames = new List<string>();
            // These shared fields are reset here from the setting and the calc type, not through
            // SetResultType or SetupLegend.
            this.useImageTexture = Settings.Instance.ConfigSection.Calculation.ResultAsTextureImage;
            this.resultImageFolder = roomBll.GetResultTextureImageFolder(calcType);

            try
            {
                foreach (var room in rooms)
                {
                    string roomId = room.UniqueId;

                    var result = roomBll.GetResultTextureImageFilename(roomId, calcType, group, false);

                    // In texture mode the image is queued even if it is not on disk; otherwise
                    // only an existing file is queued, so an image left by an earlier texture run
                    // is still removed.
                    if (useImageTexture || File.Exists(result))
                    {
                        // Add returns false for a path already queued, so each image name is
                        // listed once for DeleteImagesReference.
                        if (toDeleteImages.Add(result))
                        {
                            toDeleteImageNames.Add(Path.GetFileNameWithoutExtension(result));
                        }
                    }

                    // Rooms with fewer contour slots than this index are skipped for the result
                    // contour.
                    if (cIndex < room.ContourIds.Length)
                    {
                        // A first handle equal to -1 in hex ("FFFFFFFF") means the contours are
                        // removed by layer: the room's contour layer name is queued and every
                        // entity on it is deleted after the loop.
                        if (room.ContourIds[cIndex].Ids[0].HandleId == (-1).ToString("X"))
                        {
                            layers.Add(roomBll.GetContourLayerName(roomId, calcType, group, false));
                        }
                        else if (this.RetainOldResults && room.RetainContours)
                        {
                            // Retaining keeps the current result as the previous one and moves the
                            // entities to RetainedContours instead of deleting them. A result cleared
                            // by a run prepared but never written has none: the retained ones stay.
                            if (room.ContourIds[cIndex].Ids[0].HandleId != "0")
                            {
                                room.PreLitAreas[calcType].Result[rIndex] = room.LitAreas[calcType].Result[rIndex];
                                SaveContours(room.ContourIds[cIndex], room.PreContourIds[cIndex], this.conn);
                            }
                        }
                        else
                        {
                            // Layer names of the deleted entities are gathered so that
                            // PurgeResultLayers can remove those layers too.
                            toDelete.AddRange(room.ContourIds[cIndex].Ids);
                            foreach (var id in room.ContourIds[cIndex].Ids)
                            {
                                layersToDelete.Add(uiBase.EntityBll.GetEntityLayername(id, this.conn));
                            }

                            // PreContourIds may be null or shorter than ContourIds, so previous
                            // entities are added only when the slot exists.
                            if (room.PreContourIds != null && cIndex < room.PreContourIds.Length)
                            {
                                toDelete.AddRange(room.PreContourIds[cIndex].Ids);
                            }
                        }
                    }

                    if (clearHatch && hIndex < room.ContourIds.Length)
                    {
                        // The hatch image name always uses EXISTING, so both group passes resolve
                        // to the same file and the HashSet queues it once.
                        var hatch = roomBll.GetResultTextureImageFilename(roomId, calcType, GROUPS.EXISTING, true);
                        if (toDeleteImages.Add(hatch))
                        {
                            toDeleteImageNames.Add(Path.GetFileNameWithoutExtension(hatch));
                        }

                        if (room.ContourIds[hIndex].Ids[0].HandleId == (-1).ToString("X"))
                        {
                            layers.Add(roomBll.GetContourLayerName(roomId, calcType, group, true));
                        }
                        else if (this.RetainOldResults && room.RetainContours)
                        {
                            // Unlike the result contour, retaining a hatch copies no LitAreas
                            // value.
                            if (room.ContourIds[hIndex].Ids[0].HandleId != "0")
                            {
                                SaveContours(room.ContourIds[hIndex], room.PreContourIds[hIndex], this.conn);
                            }
                        }
                        else
                        {
                            toDelete.AddRange(room.ContourIds[hIndex].Ids);
                            foreach (var id in room.ContourIds[hIndex].Ids)
                            {
                                layersToDelete.Add(uiBase.EntityBll.GetEntityLayername(id, this.conn));
                            }

                            if (room.PreContourIds != null && hIndex < room.PreContourIds.Length)
                            {
                                toDelete.AddRange(room.PreContourIds[hIndex].Ids);
                            }
                        }
                    }

                    // The label text layer is named from LayerId, not UniqueId, and is queued for
                    // every room, so text is deleted even when contours are retained.
                    layers.Add(roomBll.GetContourLayerName(room.LayerId, calcType, group, false) + "Text");
                    // One progress step per room per pass, matching the TotalJobs set in
                    // ClearResultsRoom.
                    this.Events.OnReportProgress(this, null);
                }

                foreach (var layerName in layers)
                {
                    // Entities on queued layers are collected only after all rooms are done, and
                    // empty or null results are skipped.
                    var ids = this.uiBase.EntityBll.GetEntitiesByLayer(layerName, this.conn);
                    if (ids.HasElement())
                    {
                        toDelete.AddRange(ids);
                    }
                }

                // All queued entities go in one delete call on the shared connection.
                this.uiBase.EntityBll.DeleteEntity(toDelete.ToArray(), this.conn);

                if (this.PurgeResultLayers)
                {
                    var tempLayer = layers.ToList();
                    tempLayer.AddRange(layersToDelete);
                    this.uiBase.EntityBll.DeleteLayer(tempLayer);
                }

                // Image references are removed by file name without extension before the files are
                // deleted from disk.
                this.uiBase.EntityBll.DeleteImagesReference(toDeleteImageNames, this.conn);
                foreach (var file in toDeleteImages)
                {
                    this.DeleteContourImageFile(file);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                throw;
            }

        }

        /// <summary>
        /// Moves the current entities onto RetainedContours and makes them the previous set; the
        /// old previous entities are deleted first, since their ids are cleared from preids next
        /// and would otherwise no longer be tracked.
        /// </summary>
        private void SaveContours(ContourIdsWrapper currids, ContourIdsWrapper preids, IConnectionDal conn)
        {
            foreach (var ID in preids.Ids)
            {
                uiBase.EntityBll.DeleteEntity(ID, conn);
            }

            preids.Ids.Clear();
            foreach (var id in currids.Ids)
            {
                // Cloned so that preids holds its own id objects, not references shared with
                // currids.
                preids.Ids.Add(id.Clone());
                uiBase.EntityBll.UpdateEntityLayer(id, "RetainedContours", conn);
            }
        }

        /// <summary>
        /// Failures such as a locked file are logged and swallowed, so the remaining images are
        /// still deleted.
        /// </summary>
        protected void DeleteContourImageFile(string imageFilePath)
        {
            try
            {
                if (File.Exists(imageFilePath))
                {
                    File.Delete(imageFilePath);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
        }
        #endregion

        #region base

        /// <summary>
        /// Clears stored and drawn results for the rooms; an empty room list returns at once.
        /// </summary>
        protected void ClearResultsRoom(List<Room> rooms, CalculationType calcType, Regulations regulation, List<GROUPS> renderingGroups)
        {
            if (rooms.HasNoElement())
            {
                return;
            }

            // The group list becomes one GROUPS value; with BOTH each room is reported once per
            // group pass, so 12 rooms give 24 jobs.
            var group = renderingGroups.GetGroupFromList();

            var reportArgs = new ReportArgs { Message = $"Clearing {calcType} results", TotalJobs = rooms.Count };
            if (group == GROUPS.BOTH)
            {
                reportArgs.TotalJobs += rooms.Count;
            }
            this.Events.OnReportStarted(this, reportArgs);

            this.CleanContoursRoom(rooms, calcType, group);

            // Stored results are cleared after the drawn ones, then written back through roomBll.
            this.roomBll.ClearResult(rooms, calcType, group, regulation, true, false);
            this.Events.OnReportCreated(this, null);

            this.roomBll.WriteResults(rooms, calcType, regulation);
        }

        /// <summary>
        /// Takes the facade path when meshes are present; otherwise it draws the rooms and stores
        /// their results, and with no rooms nothing is written.
        /// </summary>
        private void WriteResultsRoom(ServiceDetails serviceDetails)
        {
            if (serviceDetails.Meshes != null)
            {
                double scale = serviceDetails.Calc_Type == CalculationType.WDF ? 100 : 1; //In WDF, result has been scale 100 times at calculation. to get back to % of skyIlluminance, need to divide by 100 again 
                 
                // Value sets 0 and 1 are the Ex and Pr results that GetAverage reads below.
                writeFacade.ScaleResults(serviceDetails.Meshes, new List<int>() { 0, 1 }, scale);
                writeFacade.InitialiseFacadeResult(serviceDetails, 1, ResultsState.CreateResultText);

                string toolsetSuffix = " Values";

                writeFacade.ClearResults(serviceDetails);

                if (this.writeFacade.HasExGroup)
                {
                    // An Ex mean of 2.5 gives the suffix " Values, Ex Mean :2.50".
                    var avg = string.Format("{0}{1:F2}", ", Ex Mean :", writeFacade.GetAverage(serviceDetails.Meshes, 0));
                    writeFacade.WriteResults(serviceDetails.Meshes, GROUPS.VIEWED, toolsetSuffix + avg, true);
                }
                if (this.writeFacade.HasPrGroup)
                {
                    var avg = string.Format("{0}{1:F2}", ", Pr Mean :", writeFacade.GetAverage(serviceDetails.Meshes, 1));
                    writeFacade.WriteResults(serviceDetails.Meshes, GROUPS.DAYLIT, toolsetSuffix + avg, true);
                }

            }
            else
            {

                if (serviceDetails.Rooms.HasNoElement())
                {
                    return;
                }

                this.DrawResults(serviceDetails);

                this.roomBll.WriteResults(serviceDetails.Rooms, serviceDetails.Calc_Type, serviceDetails.Regulation);
            }
        }

        /// <summary>
        /// Draws EXISTING then PROPOSED when both are rendered, otherwise only the one group
        /// present; with neither group nothing is drawn.
        /// </summary>
        public virtual void DrawResults(ServiceDetails serviceDetails)
        {
            if (serviceDetails.IsModelMoved)
            {
                foreach (var room in serviceDetails.Rooms)
                {
                    // Rooms are shifted by MovingOffset before any group is drawn.
                    room.Transfer(serviceDetails.MovingOffset.X, serviceDetails.MovingOffset.Y, serviceDetails.MovingOffset.Z);
                }
            }

            this.hasBoth = false;
            if (serviceDetails.RenderingGroups.Contains(GROUPS.EXISTING) &&
                serviceDetails.RenderingGroups.Contains(GROUPS.PROPOSED))
            {
                this.hasBoth = true;
                // The sDA and UDI grids hold one set of values for either group, which their post-processes and the scaling
                // change in place as a group is drawn: the proposed group starts from the engine's values, as a run of it
                // alone does.
                bool oneSet = serviceDetails.Calc_Type == CalculationType.SDA || serviceDetails.Calc_Type == CalculationType.UDI;
                // For other calc types the list is empty and the restore loop below does nothing.
                var gridPoints = oneSet ? serviceDetails.Rooms.SelectMany(r => r.AreaGridPoints).ToList() : new List<GridPoint>();
                // Each Results array is cloned, so the EXISTING draw cannot alter the copies; a
                // null Results stays null.
                var engineResults = gridPoints.Select(gp => (double[])gp.Results?.Clone()).ToList();
                this.DrawResults(serviceDetails, GROUPS.EXISTING);
                for (int i = 0; i < gridPoints.Count; i++) { gridPoints[i].Results = engineResults[i]; }
                this.DrawResults(serviceDetails, GROUPS.PROPOSED);
            }
            else if (serviceDetails.RenderingGroups.Contains(GROUPS.PROPOSED))
            {
                this.DrawResults(serviceDetails, GROUPS.PROPOSED);
            }
            else if (serviceDetails.RenderingGroups.Contains(GROUPS.EXISTING))
            {
                this.DrawResults(serviceDetails, GROUPS.EXISTING);
            }
        }

        /// <summary>
        /// Does nothing here; subclasses draw one group.
        /// </summary>
        protected virtual void DrawResults(ServiceDetails serviceDetails, GROUPS group) { }

        /// <summary>
        /// Colours each mesh quad from grid-point results at ResultsState's result index; gps needs
        /// one entry per vertex with highMap, otherwise one entry per quad, in order.
        /// </summary>
        protected void SetQuadsColor(List<LegendResult> legendResults, Mesh m, List<GridPoint> gps, double roomZ, bool highMap = false)
        {
            var result = legendResults;

            // Vertex 0's Z is the top height used for every vertex in the height map.
            var originalZ = m.Vertices[0].Point.Z;

            if (highMap)
            {
                var min = legendResults.First().Target;
                // The first and last legend targets bound the height scale.
                var max = legendResults.Last().Target;
                  
               for (int k = 0; k < m.Vertices.Count; k++)
                {
                    double col = gps[k].Results[ResultsState.State.ResultIndex]; 
                    m.Vertices[k].Tag = col;
                    // With targets 0 to 5, col 2.5, roomZ 10 and originalZ 11, scale is 0.5 and Z
                    // becomes 10.5; col 7 is clamped to 5, giving 11.
                    var scale = Helper.Clamp(col, min, max) / max;

                    m.Vertices[k].Point.Z = roomZ + (scale) * (originalZ - roomZ);
                }
            }

            var index = 0;
            for (int j = 0; j < m.Quads.Count; j++)
            {
                var quad = m.Quads[j];

                double colourIndex = 0;
                if (highMap)
                {
                    for (int i = 0; i < quad.VertexIndices.Length; i++)
                    {
                        colourIndex += (double)m.Vertices[quad.VertexIndices[i]].Tag;
                    }
                    // Tags 1, 2, 3 and 4 average to 2.5 for the quad colour.
                    colourIndex /= quad.VertexIndices.Length;
                }
                else
                {
                    // Without a height map, quad j takes grid point j's result.
                    colourIndex = gps[index++].Results[ResultsState.State.ResultIndex];
                }

                quad.Face.Color = this.InterpolateColor(result, this.legendMode, colourIndex);
            }
        }



        /// <summary>
        /// Also passed as the colour function to GetColourBandingNew, so an override changes
        /// texture images too.
        /// </summary>
        protected virtual Color InterpolateColor(List<LegendResult> legendResults, LegendMode legendMode, double value)
        {
            return LegendSettings.InterpolateColor(legendResults, this.legendMode, value);
        }

        #endregion

        #region Result Image & Ratio SE 
        /// <summary>
        /// Renders a room's result texture from its area, perimeter and refined grid points and
        /// returns the saved file path; any error other than an over-long path gives an empty
        /// string, while an over-long path is rethrown with the path in its message.
        /// </summary>
        protected string CreateResultImage(Room room, CalculationType calcType, GROUPS group,
    List<LegendResult> legendResults, int resultIndex)
        {
            string bitmapName = string.Empty;
            var face = room.OffsetFace;
            try
            {
                var gps = new List<GridPoint>();
                gps.AddRange(room.AreaGridPoints);
                if (room.PerimeterGridPoints.HasElement())
                {
                    gps.AddRange(room.PerimeterGridPoints);
                }

                // Refined points are added only for the current group index.
                if (room.Face.RefinedGridPoints.HasElement() &&
                            room.Face.RefinedGridPoints.ContainsKey(ResultsState.State.GroupIndex))
                {
                    var refinedGPs = room.Face.RefinedGridPoints[ResultsState.State.GroupIndex];
                    if (refinedGPs.HasElement())
                    {
                        gps.AddRange(refinedGPs);
                    }
                }

                // Faces under 100 in area get a 512-pixel image, larger ones 1024.
                int imageSize = face.Area < 100 ? 512 : 1024;
                var filmBase = roomBll.CreateImageFromContour(
                   face, room.GridSpacing, gps, resultIndex, imageSize, ResultsState.State.InterpolationFilterMode);

                // min and max are passed by reference and may be changed by the banding call.
                double min = legendResults.First().Target, max = legendResults.Last().Target;

                using (Bitmap bitmap = filmBase.GetColourBandingNew(InterpolateColor, legendResults, this.legendMode, 1, false, ref min, ref max))
                {
                    bitmap.RotateFlip(RotateFlipType.Rotate180FlipX);
                    // The hatch flag is set only for BOTH.
                    bitmapName = roomBll.GetResultTextureImageFilename(room.UniqueId, calcType, group, group == GROUPS.BOTH, ResultsState.State.LayerNameSuffix);
                    bitmap.Save(bitmapName);
                }
            }
            catch (PathTooLongException)
            {
                throw new PathTooLongException(bitmapName + " exceeds the Windows file path limit of 260 characters.");
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Error Occurred when creating result image for " + bitmapName);
                bitmapName = string.Empty;
            }

            return bitmapName;
        }


        /// <summary>
        /// Writes the ratio legend PNG under legendImageFolder, so SetupLegend must have set the
        /// folder and the legend info first.
        /// </summary>
        protected void CreateLossLegend(CalculationType calcType, double passFactor, int passFactorColor, int failFactorColor, int lossColor, int gainColor)
        {
            string path = Path.Combine(this.legendImageFolder, string.Format("{0}_Ratio.png", calcType));
            var legend = new LegendColor(LegendSettings.Instance.LegendKeyTextColor,
                VerticalAlignStyle.Bottom)
            {
                LegendFilePath = path,
                LegendTitle = string.Format("{0} Ratio", calcType)
            };

            // A passFactor of 0.8 gives the entries "< 0.8" and ">= 0.8", followed by Loss and
            // Gain.
            legend.AddEntry(string.Format("< {0}", passFactor), failFactorColor);
            legend.AddEntry(string.Format(">= {0}", passFactor), passFactorColor);
            legend.AddEntry("Loss", lossColor);
            legend.AddEntry("Gain", gainColor);

            this.calcTypeLegendInfo.SaveLegendImage(legend);
        }
        #endregion


    }
}
