/*
 * Draws climate room results into the drawing, either as one cropped texture image per room or as
 * coloured grid meshes, depending on the configuration flag that SetResultType returns. The
 * group-level DrawResults sets up the legend and calculation state, opens one transaction and, for
 * each room, processes its results and calls the per-room DrawResults. The per-room method loads
 * or rebuilds the room's meshes, scales the grid point values in place, inserts the image or the
 * meshes, records their ids in the room's contour id slot and can label each point. Long-path
 * failures are counted and reported together after the commit; any other failure is reported room
 * by room.
 */
using BridaNex;
using static BridaNex.Helper;
using SelteVel.Reports;
using ZENVELOR.WriteResults;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BraneNo.WriteResults
{
    internal class WriteResultsClimate : WriteResultsRoomBase
    {
        #region Climate results
        protected override bool SetResultType()
        {
            // True selects texture images; false selects coloured grid meshes.
            return Settings.Instance.ConfigSection.Calculation.ClimateResultAsTextureImage;
        }

        protected override void DrawResults(ServiceDetails serviceDetails, GROUPS group)
        {
            ErrorInfoArgs errorLog = new ErrorInfoArgs()
            {
                OperationMode = OperationMode.Export
            };

            ReportArgs args = new ReportArgs
            {
                Message = $"Drawing {serviceDetails.Calc_Type} room mesh",
                TotalJobs = serviceDetails.Rooms.Count,
            };
            Events.OnReportStarted(this, args);

            try
            {
                // The legend mode is read before the legend and calculation objects are set up,
                // and the calculation state and legend results below are initialised from it.
                legendMode = LegendSettings.Instance.LegendMode;
                SetupLegend(serviceDetails);
                InitCalcObj(serviceDetails);

                int calcLegendMode = LegendSettings.Instance
                    .GetCalcTypeLegend(calculationType)
                    .LegendValues.GetMode(legendMode);
                ResultsState.InitCalcState(serviceDetails, group, ((BllBase)uiBase.EntityBll).DocumentJobFolder, calcLegendMode);

                // The X slot of the contour index array is where each room's inserted image or
                // mesh ids are kept.
                int cntrIdIndx = Room.GetContourArrayIndex(calculationType, group)[(int)XYZRavg.X];
                calcTypeLegendInfo.InitializeLegendResults(legendMode, group);

                conn.StartTransaction();

                int exCeptionsCount = 0; // pathtoolong

                // create each room surface
                foreach (Room r in serviceDetails.Rooms)
                {
                   
                    try
                    {
                        // SGA results are processed with the glare view divisions; every other
                        // type uses the options from the results state.
                        calcBll.ProcessResult(r, group, calculationType == CalculationType.SGA ? serviceDetails.GlareViewDivs : ResultsState.State.Options);

                        DrawResults(r, serviceDetails, group, cntrIdIndx);

                        Events.OnReportProgress(null, args);
                    }
                    catch (System.IO.PathTooLongException)
                    {
                        // Long-path failures are counted rather than reported per room, so the
                        // user sees a single summary at the end.
                        exCeptionsCount++;
                        Helper.Logger.Log($"Failed to create image for room {r.UniqueId} due to long path.");
                    }
                    catch (Exception ex)
                    {
                        errorLog.Source = ex.StackTrace;
                        errorLog.ErrorMessage = $"{r.UniqueId} {ex.Message}";
                        errorLog.Entity = r;
                        Events.OnBLLError(null, errorLog);
                    }
                }

                // The commit happens before the summary exception, so the rooms that did succeed
                // keep their results.
                conn.CommitTransaction();

                if (exCeptionsCount > 0)
                {
                    // For example, 3 of 20 rooms failing gives "...for 3 out of 20 rooms."; the
                    // catch below logs this and shows it as a popup.
                    throw new Exception($"Could not create result image for {exCeptionsCount} out of {serviceDetails.Rooms.Count} rooms.\nPlease check log file for detail");
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
                ReportArgs errorArgs = new ReportArgs($"Write Results {serviceDetails.Calc_Type}\n\n{ex.Message}")
                {
                    DisplayPopupMessage = true
                };
                Events.OnReportError(this, errorArgs);
            }
            finally
            {
                conn?.Dispose();
            }

            // The catch does not rethrow, so completion, focus and refresh run after a failure as
            // well.
            Events.OnReportCreated(this, args);

            Helper.SetFocus(((BllBase)uiBase.EntityBll).MainWindowHandlePtr);

            // Refresh to show amended surfaces
            uiBase.EntityBll.RefreshScreen();
        }
        
        
        protected virtual void DrawResults(Room room, ServiceDetails serviceDetails, GROUPS group, int cntrIdIndx)
        {
            // Serialized meshes are rebuilt when missing or when the first mesh's quad count
            // differs from the grid point count, for example 118 quads against 120 points.
            List<Mesh> meshes = roomRegisterBll
                .DeserializeMesh(room.UniqueId, ResultsState.State.IsHighMap, serviceDetails.GridpointMinDistFromRoomPerimeter, serviceDetails.UseUniformGridPointsForRoom);

            if (meshes == null || meshes[0].Quads.Count != room.AreaGridPoints.Count)
            {
                double gridpointDist = serviceDetails.GridpointMinDistFromRoomPerimeter;
                // A high map with no perimeter distance is rebuilt with 0.015 instead of 0.
                if (ResultsState.State.IsHighMap && serviceDetails.GridpointMinDistFromRoomPerimeter == 0)
                {
                    gridpointDist = 0.015;
                }
                meshes = roomRegisterBll.CreateMeshFromRoom(room, conn, Point3D.Zero, gridpointDist, serviceDetails.UseUniformGridPointsForRoom);

                if (meshes == null)
                {
                    throw new Exception($"Can not create results for {room.UniqueId}. Mesh file with {serviceDetails.GridpointMinDistFromRoomPerimeter} could not be found.");
                }
            }

            double roomHeight = room.CalculationHeight;

            // create room layer
            string layerName = roomBll.CreateContourLayer(room.LayerId, calculationType, group, conn);

            List<ID> resuiltImageIds = null;

            // set result multiplier
            foreach (GridPoint gp in room.AreaGridPoints)
            {
                // Values are scaled in place, so the colours and labels below see the scaled
                // values. With multiplier 100, 0.4567 becomes 45.67, and DNO under BREEAM or WELL
                // rounds this to 45.7. A multiplier of 1 or less leaves the values unchanged.
                double v = gp.Results[this.ResultsState.State.ResultIndex];
                if (ResultsState.State.ResultMultiplier > 1)
                {
                    v *= ResultsState.State.ResultMultiplier;
                    if (this.calculationType == CalculationType.DNO)
                    {
                        if (serviceDetails.Regulation == Regulations.BREEAM || serviceDetails.Regulation == Regulations.WELL)
                        {
                            v = Helper.Round(v, 1);
                        }
                    }
                }
                gp.Results[this.ResultsState.State.ResultIndex] = v;
            }

            if (useImageTexture)
            {
                // The mesh boundary is preferred and the room face is the fallback; it becomes the
                // room's offset face, aligned to the room's coordinate system.
                Face texturingFace = meshes[0].Boundary ?? room.Face;
                CoordinateSystem cs = room.GetAlignedCoordinateSystem();
                texturingFace.Transformation = cs.Matrix;
                texturingFace.LayerName = layerName;
                room.OffsetFace = texturingFace;

                // we create 1 image for each room
                string fileName = CreateResultImage(
                    room,
                    calculationType,
                    group,
                    calcTypeLegendInfo.LegendResults,
                    ResultsState.State.ResultIndex);
                // A null image id leaves resuiltImageIds null, so no id is recorded below.
                ID imageId = uiBase.RoomBll.AddImageAndCrop(room, cs, fileName, 0, conn);
                if (imageId != null)
                {
                    resuiltImageIds = new List<ID>() { imageId };
                }
            }
            else
            {
                // we have grid meshes only
                int gpIndex = 0; // each mesh's grid points follow the previous meshes' in the room's list
                // gpIndex advances by quads per mesh, or by vertices in high map: with meshes of
                // 40 and 30 quads, the second mesh starts at grid point 40.
                foreach (Mesh mesh in meshes)
                {
                    mesh.Vertices.ForEach(v => v.Point.Z = roomHeight);
                    SetQuadsColor(calcTypeLegendInfo.LegendResults, mesh, room.AreaGridPoints.Skip(gpIndex).ToList(), room.Face.Vertecies[0].Z, ResultsState.State.IsHighMap);
                    gpIndex += ResultsState.State.IsHighMap ? mesh.Vertices.Count : mesh.Quads.Count;
                }

                // The meshes are inserted on the room layer using the same result index that was
                // used for colouring.
                resuiltImageIds = facadeBll.InsertMeshes(meshes, layerName, conn, ResultsState.State.ResultIndex, .001);
            }

            // The id slot is created or emptied only when the index fits the room's array; if it
            // does not, no ids are recorded.
            if (cntrIdIndx < room.ContourIds.Length )
            {
                if (room.ContourIds[cntrIdIndx] == null)
                {
                    room.ContourIds[cntrIdIndx] = new ContourIdsWrapper();
                }
                else
                {
                    // clear all previous ids
                    room.ContourIds[cntrIdIndx].Ids.Clear();
                }
            }

            if (resuiltImageIds.HasElement() && cntrIdIndx < room.ContourIds.Length)
            {
                foreach (ID id in resuiltImageIds)
                {
                    room.ContourIds[cntrIdIndx].Ids.Add(id);
                }
            }

            // insert room text
            if (ResultsState.CreateResultText)
            {
                // For example, layer "L1" gets its labels on "L1Text".
                string textLayerName = $"{layerName}Text";
                uiBase.EntityBll.CreateLayer(textLayerName, System.Drawing.Color.White, false, false, false, conn);

                int gpIndex = 0;
                foreach (Mesh m in meshes)
                {
                    // The worst-lit index is made relative to each mesh: with worst index 45 and a
                    // first mesh of 40 quads, point 5 of the second mesh is the one marked.
                    InsertTexts(m, room.AreaGridPoints.Skip(gpIndex).ToList(), room.CalculationHeight, up, textLayerName, room.WorstLitPointGridIndex - gpIndex, ResultsState.State.IsHighMap);
                    gpIndex += ResultsState.State.IsHighMap ? m.Vertices.Count : m.Quads.Count;
                }
            }
        }


        /// <summary>
        /// Builds one label per grid point and creates them all in a single call on the shared
        /// connection.
        /// </summary>
        private void InsertTexts(Mesh m, List<GridPoint> gps, double wpZ, Vector up, string textLayerName, int wlpIndex, bool highmap = true)
        {
            List<Text> texts = new List<Text>();

            if (highmap)
            {
                // High-map labels go one per vertex, limited to the number of grid points
                // available.
                for (int i = 0; i < Math.Min(m.Vertices.Count, gps.Count); i++)
                {
                    // In high map, labels sit on the vertices, and only as many are made as there
                    // are both vertices and grid points.
                    string txt = ResultsState.ResultToText(gps[i].Results, ResultsState.State.ResultIndex);

                    Text txtInfo = base.CreateText(
                        txt,
                        (Point3D)m.Vertices[i].Point.Clone(),
                        up,
                        wpZ,
                        textLayerName,
                        ResultsState.State.FontSize,
                        wlpIndex == i ? System.Drawing.Color.Red : System.Drawing.Color.White);

                    texts.Add(txtInfo);
                }
            }
            else
            {
                // Grid points are taken in order, one per quad, and placed at the quad's face
                // centre, so gps must hold at least as many points as the mesh has quads.
                int rgIndx = 0;
                for (int i = 0; i < m.Quads.Count; i++)
                {
                    Quad quad = m.Quads[i];
                    GridPoint ogp = gps[rgIndx++];
                    System.Drawing.Color c = wlpIndex == i ? System.Drawing.Color.Red : System.Drawing.Color.White;

                    string txt = ResultsState.ResultToText(ogp.Results, ResultsState.State.ResultIndex);

                    Text txtInfo = base.CreateText(
                        txt,
                        quad.Face.Centre,
                        up,
                        wpZ,
                        textLayerName,
                        ResultsState.State.FontSize,
                        c);

                    texts.Add(txtInfo);
                }
            }

            // All of the mesh's labels are created together on the open transaction.
            base.txtBll.CreateTexts(texts, conn);
        }
        #endregion
    }
}
