/*
 * Draws one calculation type's room results into the drawing. DrawResults reads the pass factor
 * and builds the legend tables in SetupLegend. It then draws each room as colour bands at stepped
 * thresholds, or as contour faces or a texture image, and then optional grid-point text. The
 * contour path's loss/gain step hatches this group's new ids together with the other group's
 * stored ids; with textures, it compares the two groups' images pixel by pixel through
 * color_factorMap. Each draw method runs one transaction on conn and disposes conn in its finally
 * block.
 */
using BridaNex;
using SelteVel;
using ZENVELOR.UIBase;
using ZENVELOR.WriteResults;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace BraneNo.WriteResults
{
    class WriteResultsROL : WriteResultsRoomBase
    {
        /// <summary>
        /// These are ARGB values. Fail/pass start as blue/yellow and loss/gain as red/green;
        /// SetupLegend may replace them from the legend or from the settings.
        /// </summary>
        private int lossColor, gainColor, passFactorColor, failFactorColor;
        /// <summary>
        /// Pass threshold for the calculation type. DrawResults sets it before SetupLegend, which
        /// compares legend values with it.
        /// </summary>
        private double passFactor;
        /// <summary>
        /// Maps a legend ARGB colour back to its legend value, so CreateLossImage can turn texture
        /// pixels into factors; a colour that appears twice keeps the last value written.
        /// </summary>
        private Dictionary<int, double> color_factorMap;

        protected ServiceDetails serviceDetailsForReport;

        public WriteResultsROL() : base()
        { }

        public override void WriteResults(ServiceDetails serviceDetails)
        {
            base.WriteResults(serviceDetails);
        }

        /// <summary>
        /// Pass/fail legend mode is downgraded to Band before the base setup runs, so the checks
        /// further down for PassFail never match in this class.
        /// </summary>
        protected override void SetupLegend(ServiceDetails serviceDetails)
        {
            legendMode = LegendSettings.Instance.LegendMode;
            if (legendMode == Helper.LegendMode.PassFail)
            {
                legendMode = Helper.LegendMode.Band;
            }

            // The colour tables below read calcTypeLegendInfo.Values, so they are built after the
            // base setup.
            base.SetupLegend(serviceDetails);

            // Generate Pass Fail Map
            this.color_factorMap = new Dictionary<int, double>();
            // These defaults stay in place when no legend entry or setting replaces them.
            this.lossColor = Color.Red.ToArgb();
            this.gainColor = Color.Green.ToArgb();
            this.passFactorColor = Color.Yellow.ToArgb();
            this.failFactorColor = Color.Blue.ToArgb();

            LegendColors failInfo, passInfo;
            if (legendMode == Helper.LegendMode.Custom || legendMode == Helper.LegendMode.PassFail)
            {
                // Custom legends take the first entry as fail and the last as pass, and only those
                // two colours enter the map. Any other colour looks up as -1 in CreateLossImage.
                failInfo = calcTypeLegendInfo.Values.First();
                passInfo = calcTypeLegendInfo.Values.Last();

                color_factorMap[failInfo.ExPrColor] = failInfo.ExPrValue;
                color_factorMap[passInfo.ExPrColor] = passInfo.ExPrValue;

                this.failFactorColor = failInfo.ExPrColor;
                this.passFactorColor = passInfo.ExPrColor;
            }
            else
            {
                // Other modes map every entry. The entry equal to passFactor supplies the pass
                // colour and the entry equal to 0 supplies the fail colour. E.g. passFactor 2 with
                // values 0, 1, 2, 3 takes the colour of 0 as fail and the colour of 2 as pass; 1
                // and 3 only enter the map.
                for (int i = 0; i < calcTypeLegendInfo.Values.Count; i++)
                {
                    LegendColors colorInfo = calcTypeLegendInfo.Values[i];
                    if (Entity.IsEqual(colorInfo.ExPrValue, passFactor))
                    {
                        this.passFactorColor = colorInfo.ExPrColor;
                    }
                    else if (Entity.IsEqual(colorInfo.ExPrValue, 0))
                    {
                        this.failFactorColor = colorInfo.ExPrColor;
                    }

                    color_factorMap[colorInfo.ExPrColor] = colorInfo.ExPrValue;

                }
            }

            if (legendMode == Helper.LegendMode.PassFail)
            {
                this.lossColor = LegendSettings.Instance.PassFailSourceColors.LossColor.ArgbColor;
                this.gainColor = LegendSettings.Instance.PassFailSourceColors.GainColor.ArgbColor;
            }
            else
            {
                // Loss/gain colours come from the calculation type's legend only when that legend
                // defines them; otherwise the red/green defaults stay.
                var legendSettings = LegendSettings.Instance.GetCalcTypeLegend(this.calculationType);
                if (legendSettings.LegendValues.LossGainColors != null)
                {
                    this.lossColor = legendSettings.LegendValues.LossGainColors.LossColor.ArgbColor;
                    this.gainColor = legendSettings.LegendValues.LossGainColors.GainColor.ArgbColor;
                }
            }
        }

        protected override void DrawResults(ServiceDetails serviceDetails, Helper.GROUPS group)
        {
            // Read before SetupLegend, because its non-custom branch matches legend values against
            // passFactor.
            passFactor = roomBll.GetCalculationFactor(serviceDetails.Calc_Type);
            SetupLegend(serviceDetails);
            this.ResultsState.InitCalcState(serviceDetails, group, uiBase.EntityBll.DocumentJobFolder, 0);

            // Banding and plain contours are alternatives. Both write the room's area-id slot for
            // this group.
            if (roomBll.EnabledContourColorBanding(calculationType))
            {
                DrawRoomColorBandingContours(serviceDetails.Rooms, this.calculationType, group);
            }
            else
            {
                DrawRoomContours(serviceDetails.Rooms, this.calculationType, group);
            }

            if (ResultsState.CreateResultText)
            {
                // Runs after the draw method has already disposed conn; DrawGridPoints is not
                // passed conn.
                foreach (Room room in serviceDetails.Rooms)
                {
                    roomBll.DrawGridPoints(room, calculationType, group);
                }
            }
        }

        private void DrawRoomContours(List<Room> rooms, Helper.CalculationType calcType, Helper.GROUPS group)
        {
            // One error args object is reused. Each failing room overwrites its source, message
            // and entity before the error is raised.
            var errArgs = new ErrorInfoArgs() { OperationMode = Helper.OperationMode.Combined };
            var args = new ReportArgs()
            {
                Message = string.Format("Redrawing {0} contours", calcType),
                TotalJobs = rooms.Count
            };

            Events.OnReportStarted(this, args);


            double circleExtentDisMetric = 0.3048;
            // Passed together with circleExtentDisMetric to HatchEntity for every loss/gain hatch.
            double circleSideIncrement = Helper.ToRadian(45);

            // Slots in the room's per-group arrays: [0] contour faces, [1] this group's area ids,
            // [2] the loss/gain (bad point) ids.
            var contourIndexing = Room.GetContourArrayIndex(calcType, group);
            var groupContourIdIndex = contourIndexing[0];
            var groupAreaIdIndex = contourIndexing[1];
            var badPointIndex = contourIndexing[2];

            //total loss/gain areas only needed for grid point calcs, temp calcs/etc. do not need it
            //only calc if Group 1 (flipped = false) or if Group 2 (flipped = true)
            bool canCalculateLossGain = true;
            // When both groups exist, loss/gain is drawn only on the PROPOSED pass, so it runs once
            // with both groups' contours available.
            if (hasBoth && group == Helper.GROUPS.EXISTING)
                canCalculateLossGain = false;

            //no loss gain if using texture
            if (this.useImageTexture)
                canCalculateLossGain &= hasBoth;

            this.calcTypeLegendInfo.InitializeLegendResults(legendMode, group);

            try
            {
                int generatedTextures = 0;
                // One transaction covers every room. A room that throws is reported and the loop
                // goes on, so the remaining rooms still reach the commit.
                conn.StartTransaction();
                foreach (Room room in rooms)
                {
                    try
                    {
                        uiBase.EntityBll.CreateLayer("BoundingBox", Color.Red, false, false, false, conn);
                        string layerName = roomBll.CreateContourLayer(room.LayerId, calcType, group, conn, false, ResultsState.State.LayerNameSuffix);

                        // The slot is created on first use and emptied otherwise, so it ends up
                        // holding only the ids inserted in this pass.
                        if (room.ContourIds[groupAreaIdIndex] == null)
                        {
                            room.ContourIds[groupAreaIdIndex] = new ContourIdsWrapper();
                        }
                        else
                        {
                            room.ContourIds[groupAreaIdIndex].Ids.Clear();
                        }

                        // Collects this room's new ids. The loss/gain step later adds the other
                        // group's ids and hatches them all together.
                        List<ID> ids = new List<ID>();
                        double contourHeight = room.CalculationHeight;
                        bool isFaceHorizontal = room.Face.IsHorizontal();

                        if (this.useImageTexture)
                        {
                            // On the texture path, the room face goes on the contour layer and the
                            // subclass hook adjusts it. The result image is then added for that
                            // face, and its id is tracked like a contour face id.
                            room.OffsetFace = room.Face;
                            room.OffsetFace.LayerName = layerName;
                            SetResultFaceTransformation(room.OffsetFace);
                            string resultImg = CreateResultImage(room, calculationType, group, calcTypeLegendInfo.LegendResults, ResultsState.State.ResultIndex);
                            var imgAndCropID = uiBase.RoomBll.AddImageAndCrop(room, null, resultImg, 0, conn);
                            if (imgAndCropID != null)
                            {
                                room.ContourIds[groupAreaIdIndex].Ids.Add(imgAndCropID);
                                ids.Add(imgAndCropID);
                            }
                        }
                        else if (room.ContourFaces != null && groupContourIdIndex < room.ContourFaces.Length && room.ContourFaces[groupContourIdIndex] != null && room.ContourFaces[groupContourIdIndex].Faces != null)
                        {
                            foreach (Face face in room.ContourFaces[groupContourIdIndex].Faces)
                            {
                                if (face.Normal == null)
                                {
                                    face.Normal = room.Face.Normal;
                                }

                                // Horizontal rooms have every contour vertex set to the
                                // calculation height; e.g. a height of 0.85 sets Z = 0.85 on each
                                // point.
                                if (isFaceHorizontal)
                                {
                                    foreach (Point3D p in face.Vertecies)
                                    {
                                        p.Z = contourHeight;
                                    }
                                }

                                face.LayerName = layerName;
                                ID newId = uiBase.EntityBll.InsertFace(face, conn);

                                //store the ids
                                if (newId != null)
                                {
                                    room.ContourIds[groupAreaIdIndex].Ids.Add(newId);
                                    ids.Add(newId);
                                }

                            }
                        }

                        //30-AUG-17, reassign negative areas
                        double tA = room.LitAreas[calcType].Result[0];
                        double tS = room.LitAreas[calcType].Result[1];
                        // Areas below -1 are made positive and stored back; exactly -1 becomes 0
                        // only locally. E.g. tA = -4.5 writes 4.5 to Result[0], while tS = -1
                        // leaves Result[1] at -1 and compares as 0.
                        if (tA < -1)
                        {
                            tA = room.LitAreas[calcType].Result[0] = Math.Abs(tA);
                        }
                        else if (tA == -1)
                        {
                            tA = 0;
                        }
                        if (tS < -1)
                        {
                            tS = room.LitAreas[calcType].Result[1] = Math.Abs(tS);
                        }
                        else if (tS == -1)
                        {
                            tS = 0;
                        }

                        if (canCalculateLossGain)
                        {
                            //30-AUG-2017 Do not calc lose gain if identical contour
                            double low = 0.001;
                            // Loss/gain is skipped when the two areas differ by less than 0.001
                            // (e.g. 12.3 and 12.3005). With textures it always proceeds.
                            if (useImageTexture || !(Math.Abs(tA - tS) < low))
                            {
                                // E.g. area slot 3 while drawing PROPOSED reads slot 2 as
                                // EXISTING; area slot 2 while drawing EXISTING reads slot 3 as
                                // PROPOSED.
                                Helper.GROUPS lg_group = Helper.GROUPS.EXISTING;
                                // The other group's area slot sits next to this one: index-1 when
                                // drawing PROPOSED, index+1 when drawing EXISTING.
                                var lossGainContourIdIndex = group == Helper.GROUPS.PROPOSED ? groupAreaIdIndex - 1 : groupAreaIdIndex;
                                if (group == Helper.GROUPS.EXISTING)
                                {
                                    lg_group = Helper.GROUPS.PROPOSED;
                                    lossGainContourIdIndex++;
                                }

                                ID lossGainId = null;
                                // When the other group has no stored ids, nothing is hatched,
                                // lossGainId stays null and the bad-point slot ends empty.
                                if (room.ContourIds[lossGainContourIdIndex].Ids.Count > 0)
                                {
                                    // Same call as for the contour layer but with the flag set to
                                    // true; layerName now names the layer that the loss/gain
                                    // result goes on.
                                    layerName = roomBll.CreateContourLayer(room.LayerId, calcType, group, conn, true, ResultsState.State.LayerNameSuffix);

                                    if (useImageTexture)
                                    {
                                        room.OffsetFace = room.Face;
                                        room.OffsetFace.LayerName = layerName;
                                        // Needs both groups' texture files on disk; otherwise
                                        // CreateLossImage returns an empty path.
                                        string resultImg = CreateLossImage(room.UniqueId, calcType, passFactor);
                                        lossGainId = uiBase.RoomBll.AddImageAndCrop(room, null, resultImg, 0, conn);
                                        if (lossGainId != null)
                                        {
                                            ids.Add(lossGainId);
                                        }
                                    }
                                    else
                                    {
                                        //24-AUG the contour band was causing contour to not regenerate correctly
                                        if (room.ContourIds[lossGainContourIdIndex].Ids[0].HandleId == (-1).ToString("X"))
                                        {
                                            // (-1).ToString("X") is "FFFFFFFF". When the first
                                            // stored id carries that handle, the stored ids are
                                            // not used. Instead, the other group's entities are
                                            // fetched from its contour layer.
                                            string srcLayer = roomBll.GetContourLayerName(room.UniqueId, calcType, lg_group);
                                            if (string.IsNullOrWhiteSpace(srcLayer))
                                            {
                                                // Skips the rest of this room: no hatch, no
                                                // bad-point update and no progress report for it.
                                                continue;
                                            }
                                            else
                                            {
                                                ID[] srcIds = uiBase.EntityBll.GetEntitiesByLayer(srcLayer, conn);
                                                if (srcIds != null)
                                                {
                                                    ids.AddRange(srcIds);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Otherwise the stored ids are copied, skipping null
                                            // entries.
                                            for (int i = 0; i < room.ContourIds[lossGainContourIdIndex].Ids.Count; i++)
                                            {
                                                var refId = room.ContourIds[lossGainContourIdIndex].Ids[i];
                                                if (refId != null)
                                                {
                                                    ids.Add(refId);
                                                }
                                            }
                                        }

                                        // Hatches this group's faces together with the other
                                        // group's. The elevation is contourHeight for horizontal
                                        // rooms and -1 otherwise.
                                        lossGainId = uiBase.EntityBll.HatchEntity(ids.ToArray(), layerName, "_USER", 256, circleExtentDisMetric, circleSideIncrement,
                                           isFaceHorizontal ? contourHeight : -1, conn);

                                    }
                                }

                                // Cleared whenever the loss/gain step runs, so a hatch that
                                // returns null leaves no earlier id behind. The slot must already
                                // exist.
                                room.ContourIds[badPointIndex].Ids.Clear();
                                if (lossGainId != null)
                                {
                                    room.ContourIds[badPointIndex].Ids.Add(lossGainId);
                                }
                            }
                        }

                        // Raised only when the room succeeds; a room that throws reports an error
                        // instead of progress.
                        Events.OnReportProgress(this, null);
                    }
                    catch (System.IO.PathTooLongException)
                    {
                        // A too-long image path is counted and logged instead of being reported.
                        // The total is raised as one error after the commit.
                        generatedTextures++;
                        Helper.Logger.Log("Failed to create image for room " + room.UniqueId + " due to long path.");
                    }
                    catch (Exception ex)
                    {
                        errArgs.Source = ex.StackTrace;
                        errArgs.ErrorMessage = room.UniqueId + " " + ex.Message;
                        errArgs.Entity = room;
                        Events.OnBLLError(null, errArgs);
                    }
                }

                // Written once, after all rooms, and only for textures with loss/gain. It is a
                // four-entry ratio legend built from the pass factor and the colours chosen in
                // SetupLegend, e.g. "< 2" in the fail colour and ">= 2" in the pass colour.
                if (useImageTexture & canCalculateLossGain)
                {
                    CreateLossLegend(calcType, passFactor, passFactorColor, failFactorColor, lossColor, gainColor);
                    string filepath = System.IO.Path.Combine(legendImageFolder, string.Format("{0}_Ratio.png", calcType));
                    LegendColor legend = new LegendColor(LegendSettings.Instance.LegendKeyTextColor, VerticalAlignStyle.Center) { LegendFilePath = filepath, LegendTitle = string.Format("{0} Ratio", calcType) };
                    legend.AddEntry(string.Format("< {0}", passFactor), failFactorColor);
                    legend.AddEntry(string.Format(">= {0}", passFactor), passFactorColor);
                    legend.AddEntry("Loss", lossColor);
                    legend.AddEntry("Gain", gainColor);
                    this.calcTypeLegendInfo.SaveLegendImage(legend);
                }

                conn.CommitTransaction();

                // Thrown after the commit, so the rooms already drawn are kept. The outer catch
                // turns it into a popup message, e.g. for 2 out of 10 rooms.
                if (generatedTextures > 0)
                {
                    throw new Exception(string.Format("Could not create result image for {0} out of {1} rooms.\nPlease check log file for detail", generatedTextures, rooms.Count));
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex.Message);
                // Any error that escapes the loop, including the count above, is logged and shown
                // as a popup.
                var argsErr = new ReportArgs(string.Format("Write Results {0}\n\n{1}", calcType, ex.Message)) { DisplayPopupMessage = true };
                Events.OnReportError(this, argsErr);
            }
            finally
            {
                // conn is disposed at the end of each draw call, and OnReportCreated closes the
                // report started at the top.
                if (conn != null)
                    conn.Dispose(false);
                Events.OnReportCreated(this, null);
            }
        }

        /// <summary>
        /// Draws each room as stacked colour bands. For every threshold from the small value to the
        /// large one, the contour is recomputed at that threshold. Its faces are then inserted in a
        /// colour interpolated between the low and high colours.
        /// </summary>
        protected virtual void DrawRoomColorBandingContours(List<Room> rooms, Helper.CalculationType calcType, Helper.GROUPS group)
        {
            var errArgs = new ErrorInfoArgs() { OperationMode = Helper.OperationMode.Combined };
            var args = new ReportArgs()
            {
                Message = string.Format("Drawing {0} color banding", calcType),
                TotalJobs = rooms.Count
            };

            Events.OnReportStarted(this, args);

            var groupColorBandIdIndex = Room.GetContourArrayIndex(calcType, group)[0];
            var groupAreaIdIndex = Room.GetContourArrayIndex(calcType, group)[1];

            //Order: Small Addition Threshold, Large Addition Threshold, Step
            double[] colorBandingCfg = roomBll.GetCalculationFactorRange(calcType);
            // Decimal stepping keeps the thresholds exact, so repeated addition of e.g. 0.1 lands
            // on 1.0 exactly for the <= bound and for the zero test.
            decimal colorGradientSmallThreshold = (decimal)colorBandingCfg[0];
            decimal colorGradientLargeThreshold = (decimal)colorBandingCfg[1];
            decimal colorBandingStep = (decimal)colorBandingCfg[2];

            Color[] colorRange = roomBll.GetContourColorBandingMinMax(calcType);
            // [0] is the colour at the small threshold and [1] the colour at the large one.
            int hiR = colorRange[1].R, hiG = colorRange[1].G, hiB = colorRange[1].B, loR = colorRange[0].R, loG = colorRange[0].G, loB = colorRange[0].B;

            try
            {
                conn.StartTransaction();

                foreach (Room room in rooms)
                {
                    // The group's earlier ids are dropped, as DrawRoomContours drops them, so the
                    // slot lists only the bands drawn now (the next clear deletes them).
                    room.ContourIds[groupAreaIdIndex].Ids.Clear();
                    // Each band's walk writes its area into the group's lit-area slot; the room keeps the engine's, walked
                    // at the criterion's factor, as it does without banding.
                    double litArea = room.LitAreas[calcType].Result[Room.GetContourArrayIndex(calcType, group)[4]];

                    // E.g. small 0.5, large 2.0 and step 0.5 draw bands at 0.5, 1.0, 1.5 and 2.0;
                    // a threshold of zero is skipped.
                    for (decimal n = colorGradientSmallThreshold; n <= colorGradientLargeThreshold; n += colorBandingStep)
                    {
                        if (n == decimal.Zero)
                        {
                            continue;
                        }

                        try
                        {
                            if (room.ContourFaces != null && groupColorBandIdIndex < room.ContourFaces.Length && room.ContourFaces[groupColorBandIdIndex] != null && room.ContourFaces[groupColorBandIdIndex].Faces != null)
                            {
                                // Emptied before each walk, so faces left by the previous band are
                                // not inserted again.
                                room.ContourFaces[groupColorBandIdIndex].Faces.Clear();
                            }

                            // Walked just below the threshold and never below 0: n = 0.5 walks at
                            // 0.499, and n = 0.0005 walks at 0.
                            roomBll.CalculateContourWithoutRefinment(room, Math.Max(0, (double)(n - 0.001m)), calcType, group);
                            if (room.ContourFaces != null && groupColorBandIdIndex < room.ContourFaces.Length && room.ContourFaces[groupColorBandIdIndex] != null && room.ContourFaces[groupColorBandIdIndex].Faces != null)
                            {
                                // Each band gets its own layer, named from the room layer, group,
                                // calculation type and threshold.
                                string layerName = roomBll.GetContourColorBandingLayername(room.LayerId, group, calcType, n);

                                uiBase.EntityBll.CreateLayer(layerName, Color.White, false, false, false, conn);
                                foreach (Face face in room.ContourFaces[groupColorBandIdIndex].Faces)
                                {
                                    face.LayerName = layerName;

                                    // Linear blend truncated to int. With loR 0, hiR 200, small
                                    // 0.5, large 2.0 and n 1.5: 0 + (int)(200 × 1.0/1.5) = 133.
                                    // Equal thresholds divide by zero, which the band's catch
                                    // reports.
                                    int red = loR + (int)((hiR - loR) * ((n - colorGradientSmallThreshold) / (colorGradientLargeThreshold - colorGradientSmallThreshold)));
                                    int green = loG + (int)((hiG - loG) * ((n - colorGradientSmallThreshold) / (colorGradientLargeThreshold - colorGradientSmallThreshold)));
                                    int blue = loB + (int)((hiB - loB) * ((n - colorGradientSmallThreshold) / (colorGradientLargeThreshold - colorGradientSmallThreshold)));

                                    face.Color = Color.FromArgb(red, green, blue);
                                    ID newId = uiBase.EntityBll.InsertFace(face, conn);

                                    if (newId != null)
                                    {
                                        room.ContourIds[groupAreaIdIndex].Ids.Add(newId);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failing band is reported, and the next threshold still runs.
                            errArgs.Source = ex.Source;
                            errArgs.ErrorMessage = room.UniqueId + " " + ex.Message;
                            errArgs.Entity = room;
                            Events.OnBLLError(null, errArgs);
                        }

                    }
                    room.LitAreas[calcType].Result[Room.GetContourArrayIndex(calcType, group)[4]] = litArea;

                    Events.OnReportProgress(this, null);
                }

                conn.CommitTransaction();
            }
            catch (Exception ex)
            {
                // Errors outside the per-band catch are only logged, with no popup, unlike in the
                // contour path.
                Helper.Logger.Log(ex.Message);
            }
            finally
            {
                if (conn != null)
                    conn.Dispose(false);
                Events.OnReportCreated(this, null);
            }
        }

        /// <summary>
        /// Hook called on the texture path before the result image is made; it is empty here.
        /// </summary>
        virtual protected void SetResultFaceTransformation(Face resultFace)
        { }

        /// <summary>
        /// Builds the loss/gain texture. It reads both groups' result images and turns each pixel's
        /// colour into a legend value through color_factorMap. It then writes a new image that
        /// classes each pixel as fail/fail, loss, gain or pass/pass. Returns the saved file's path,
        /// or an empty string when either source image is missing.
        /// </summary>
        private string CreateLossImage(string roomId, Helper.CalculationType calcType, double passFactor)
        {
            string group1File = roomBll.GetResultTextureImageFilename(roomId, calcType, Helper.GROUPS.EXISTING, false, this.ResultsState.State.LayerNameSuffix);
            string group2File = roomBll.GetResultTextureImageFilename(roomId, calcType, Helper.GROUPS.PROPOSED, false, this.ResultsState.State.LayerNameSuffix);
            if (!File.Exists(group1File) || !File.Exists(group2File))
            {
                return string.Empty;
            }

            Bitmap g1Bmp = (Bitmap)Bitmap.FromFile(group1File);
            Bitmap g2Bmp = (Bitmap)Bitmap.FromFile(group2File);

            // Both images are read as pixel arrays. The loop indexes the second array by the first
            // one's length, so the two images must be the same size.
            int[] g1Color = Helper.BmpToInt(g1Bmp, PixelFormat.Format32bppRgb);
            int[] g2Color = Helper.BmpToInt(g2Bmp, PixelFormat.Format32bppRgb);
            int[] colorResult = new int[g1Color.Length];

            for (int i = 0; i < g1Color.Length; i++)
            {
                int ca1 = g1Color[i], ca2 = g2Color[i];

                double p, q;
                // A colour that is not in the map counts as -1, below any non-negative pass
                // factor, so it is classed as failing.
                if (!this.color_factorMap.TryGetValue(ca1, out p))
                    p = -1;

                if (!this.color_factorMap.TryGetValue(ca2, out q))
                    q = -1;
                
                // With passFactor 2: 3 then 1 is a loss, 1 then 3 a gain, 1 then 1 the fail
                // colour, and 3 then 3 the pass colour.
                if (p < passFactor && q < passFactor) //fail/fail
                {
                    colorResult[i] = failFactorColor;
                }
                else if (p >= passFactor && q < passFactor) //pass/fail
                {   
                    colorResult[i] = lossColor;
                }
                else if (p < passFactor && q >= passFactor) //fail/pass
                {   
                    colorResult[i] = gainColor;
                }
                else if (p >= passFactor && q >= passFactor) // pass/pass
                {
                    colorResult[i] = passFactorColor;
                }
            }

            // The dimensions are taken before the source bitmaps are disposed.
            ImageHelper imgHelper = new ImageHelper(g1Bmp.Width, g1Bmp.Height);
            g1Bmp.Dispose();
            g2Bmp.Dispose();
            Bitmap newbm = imgHelper.CreateImage(colorResult, false, PixelFormat.Undefined);
            // The result file name uses the EXISTING group with the flag set to true.
            string diffFile = roomBll.GetResultTextureImageFilename(roomId, calcType, Helper.GROUPS.EXISTING, true, this.ResultsState.State.LayerNameSuffix);
            newbm.Save(diffFile);
            newbm.Dispose();
            return diffFile;
        }
    }
}
