/*
 * Writes, draws and clears amenity results by reusing the room-based writer it derives from. Each
 * entry point first points roomBll at the amenity business layer, then hands the amenities to the
 * base as rooms. A window entity type takes a separate path, in which results are written as
 * facade mesh results for the existing, proposed and both groups. When contour colour banding is
 * enabled, WriteResults creates a report holder that DrawRoomColorBandingContours fills with one
 * ResultDetails per drawn band per amenity, and the holder is exported as a CSV report after the
 * base write. Label and solid updates each run in their own transaction on the shared connection,
 * which is disposed when they finish.
 */
using BridaNex;
using static BridaNex.Helper;
using SelteVel.Reports;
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
    /// <summary>
    /// Amenity overrides of the room writer; roomBll, serviceDetailsForReport, conn and hasBoth are
    /// inherited state that these overrides set or read around their calls into the base.
    /// </summary>
    internal class WriteResultsAMENITY : WriteResultsROL
    {
        public override void ClearResults(ServiceDetails serviceDetails)
        {
            // roomBll must be set before the base call so that the clear runs against the amenity
            // business layer.
            roomBll = uiBase.AmenityBll;
            // Every amenity must be a Room here, or Cast throws InvalidCastException.
            base.ClearResultsRoom(serviceDetails.Amenities.Cast<Room>().ToList(), serviceDetails.Calc_Type, serviceDetails.Regulation, serviceDetails.RenderingGroups);
        }

        /// <remarks>Faces are inserted/created for each mesh</remarks>
        public override void WriteResults(ServiceDetails serviceDetails)
        {
            if (GetEntityType(serviceDetails) == EntityType.Window)
            {
                double viewFactorMultiplier = 1;
                writeFacade.InitialiseFacadeResult(serviceDetails, viewFactorMultiplier, ResultsState.CreateResultText);
                // The facade writer is initialised and then cleared before any group is written,
                // so earlier facade results are removed before the new ones go in.
                writeFacade.ClearResults(serviceDetails);
                // For a total mesh area of 12.345, desc is " Total Area : 12.35" and unit becomes
                // " Minutes, Total Area : 12.35".
                string desc = string.Format(" Total Area : {0:F2}", writeFacade.GetTotalMeshArea(serviceDetails.Meshes));
                string unit = " Minutes," + desc;
                if (writeFacade.HasExGroup)
                {
                    // Each single group is written with the last argument true; the combined group
                    // below is written with false.
                    writeFacade.WriteResults(serviceDetails.Meshes, GROUPS.EXISTING, unit, true);
                }
                if (writeFacade.HasPrGroup)
                {
                    writeFacade.WriteResults(serviceDetails.Meshes, GROUPS.PROPOSED, unit, true);
                }
                if (writeFacade.HasBothGroups)
                {
                    writeFacade.WriteResults(serviceDetails.Meshes, GROUPS.BOTH, unit, false);
                }
            }
            else
            {
                // With no amenities, nothing is written, roomBll is left unchanged and no report
                // holder is created.
                if (serviceDetails.Amenities.HasNoElement())
                {
                    return;
                }

                roomBll = uiBase.AmenityBll;
                // The base writer reads serviceDetails.Rooms, so the amenities replace that list
                // before base.WriteResults runs.
                serviceDetails.Rooms = serviceDetails.Amenities.Cast<Room>().ToList();

                // The report holder is created only when banding is enabled; it starts with an
                // empty amenity list and shares the caller's rendering groups.
                if (((RoomBll)uiBase.AmenityBll).EnabledContourColorBanding(CalculationType.AMENITY))
                {
                    serviceDetailsForReport = new ServiceDetails();
                    serviceDetailsForReport.Amenities = new List<Amenity>();
                    serviceDetailsForReport.RenderingGroups = serviceDetails.RenderingGroups;
                }

                base.WriteResults(serviceDetails);

                // The report is written only if at least one amenity was added to the holder while
                // the results were being drawn.
                if (serviceDetailsForReport != null && serviceDetailsForReport.Amenities.HasElement())
                {
                    ReportBase rb = ReportsFactory.CreateInstance("CsvHelper", true);
                    // For a model named Tower, the report name is "Tower-Amenity-ColourBanding".
                    rb.ReportName = ((BllBase)uiBase.EntityBll).ModelName + "-Amenity-ColourBanding";
                    rb.CreateAmenityColourBandingReport(serviceDetailsForReport, hasBoth);
                }
            }
        }

        /// <summary>
        /// Uses the same setup as the amenity branch of WriteResults, but has no window path and
        /// produces no report.
        /// </summary>
        public override void DrawResults(ServiceDetails serviceDetails)
        {
            roomBll = uiBase.AmenityBll;
            serviceDetails.Rooms = serviceDetails.Amenities.Cast<Room>().ToList();
            base.DrawResults(serviceDetails);
        }

        /// <summary>
        /// Assumes amenity faces have been calculated
        /// </summary>
        /// <param name="rooms"></param>
        /// <param name="calcType"></param>
        /// <param name="group"></param>
        protected override void DrawRoomColorBandingContours(List<Room> rooms, CalculationType calcType, GROUPS group)
        {
            // This one error record is reused for every failing band; each failure is raised
            // through OnBLLError and the loop moves on to the next band.
            ErrorInfoArgs errorLog = new ErrorInfoArgs()
            {
                OperationMode = OperationMode.Export
            };
            // TotalJobs is the amenity count, and one progress event is raised for each amenity
            // after its bands are drawn.
            ReportArgs args = new ReportArgs
            {
                Message = string.Format("Drawing {0} color banding", calcType),
                TotalJobs = rooms.Count,
            };
            Events.OnReportStarted(this, args);

            // indx0 (the ALL slot) selects the amenity's contour faces and indx1 (the X slot)
            // selects where inserted face ids are kept; indx[4] is used below as the slot in both
            // LitAreas and the grid point results.
            int[] indx = (Room.GetContourArrayIndex(calcType, group));
            int indx0 = indx[(int)XYZRavg.ALL];
            int indx1 = indx[(int)XYZRavg.X];

            double angle = Helper.ToRadian(45);

            // slider min, max values
            double[] calcRange = roomBll.GetCalculationFactorRange(calcType);
            // The range holds min, max and increment in that order. Decimal steps land exactly on
            // max: min 0, max 4 and increment 1 give bands 1, 2, 3 and 4, with 0 skipped. The
            // increment must be positive for the loop to end.
            decimal min = (decimal)calcRange[0];
            decimal max = (decimal)calcRange[1];
            decimal increment = (decimal)calcRange[2];

            // Index 0 is the colour used at min and index 1 the colour used at max.
            System.Drawing.Color[] minMaxC = roomBll.GetContourColorBandingMinMax(calcType);
            // gradient color from max to min
            int maxR = minMaxC[1].R;
            int maxG = minMaxC[1].G;
            int maxB = minMaxC[1].B;
            int minR = minMaxC[0].R;
            int minG = minMaxC[0].G;
            int minB = minMaxC[0].B;

            try
            {
                // One transaction covers all amenities; an exception that escapes the per-band
                // catch skips the commit and is only logged.
                conn.StartTransaction();

                // create each amenity faces
                foreach (Room r in rooms)
                {
                    // The group's earlier ids are dropped, as DrawRoomContours drops them, so the
                    // slot lists only the bands drawn now (the next clear deletes them).
                    r.ContourIds[indx1].Ids.Clear();
                    // The lit area is saved before the band walks overwrite this slot, so it can
                    // be put back below for amenities with no calculated points.
                    double litArea = r.LitAreas[calcType].Result[indx[4]];

                    // amenity could be a window - OR;E
                    List<ResultDetails> results = null;
                    if (serviceDetailsForReport != null)
                    {
                        // Lookup is by UniqueId, so drawing a second group (for example proposed
                        // after existing) reuses the same amenity and the same results list held
                        // in its Tag.
                        Amenity amenity = serviceDetailsForReport.Amenities.Where(a => a.UniqueId == r.UniqueId).FirstOrDefault();
                        if (amenity == null)
                        {
                            amenity = r as Amenity;
                            serviceDetailsForReport.Amenities.Add(amenity);
                        }
                        results = amenity.Tag as List<ResultDetails>;
                        if (results == null)
                        {
                            amenity.Tag = results = new List<ResultDetails>();
                        }
                    }

                    // remember, registered surface id starting index have been set...
                    int indx4JobResults = 0;
                    // indx4JobResults counts only drawn bands, so the Nth non-zero band of every
                    // group maps to the same ResultDetails entry.
                    for (decimal resultVal = min; resultVal <= max; resultVal += increment)
                    {
                        // Because the zero band is skipped, it never advances indx4JobResults and
                        // never gets a report row.
                        if (resultVal == (decimal)0)
                        {
                            // nothing to report - zero results
                            continue;
                        }

                        try
                        {
                            // delete previous contour faces
                            if (r.ContourFaces.HasElement() && indx0 < r.ContourFaces.Length && r.ContourFaces[indx0] != null
                                && r.ContourFaces[indx0].Faces.HasElement())
                            {
                                // Old faces are emptied so that the walk below fills the slot with
                                // the new band's faces only. The walk's threshold is resultVal
                                // less 0.001, clamped at 0, so band 2 is walked at 1.999.
                                r.ContourFaces[indx0].Faces.Clear();
                            }
                            // recreate contour points and faces, second value slightly less
                            roomBll.CalculateContourWithoutRefinment(r, Math.Max(0, (double)(resultVal - (decimal).001)), calcType, group);

                            // The lit area the contour walk summed: a face round a shaded island is taken off it.
                            double contourArea = r.LitAreas[calcType].Result[indx[4]];
                            // A layer is created and faces are inserted only when the walk
                            // produced at least one face.
                            if (r.ContourFaces.HasElement() && indx0 < r.ContourFaces.Length && r.ContourFaces[indx0] != null
                                && r.ContourFaces[indx0].Faces.HasElement())
                            {
                                // gteContourLayername
                                string layerName = roomBll.GetContourColorBandingLayername(r.LayerId, group, calcType, resultVal);
                                // The layer is created in white; the band colour is set on each
                                // face instead.
                                uiBase.EntityBll.CreateLayer(layerName, System.Drawing.Color.White, false, false, false, conn);
                                foreach (Face face in r.ContourFaces[indx0].Faces)
                                {
                                    face.LayerName = layerName;

                                    // Linear interpolation between the min and max colours: with
                                    // min 0, max 4, band 2, minR 0 and maxR 200, R = 0 + (int)(200
                                    // × 0.5) = 100.
                                    int newColorR = minR + (int)((maxR - minR) * ((resultVal - min) / (max - min)));
                                    int newColorG = minG + (int)((maxG - minG) * ((resultVal - min) / (max - min)));
                                    int newColorB = minB + (int)((maxB - minB) * ((resultVal - min) / (max - min)));
                                    face.Color = System.Drawing.Color.FromArgb(newColorR, newColorG, newColorB);

                                    // A face whose insert returns no id is drawn but not recorded,
                                    // so a later clear will not find it.
                                    ID acadId = uiBase.EntityBll.InsertFace(face, conn, false);
                                    if (acadId != null)
                                    {
                                        r.ContourIds[indx1].Ids.Add(acadId);
                                    }
                                }
                            }
                            // After the last band, the group's lit area is walked at the criterion's minutes, as the engine's
                            // contour without banding gives it, not left at the last band's.
                            if (resultVal + increment > max)
                                roomBll.CalculateContourWithoutRefinment(r, roomBll.GetCalculationFactor(calcType) - 0.001, calcType, group);

                            // Without a report holder, nothing more is done for the band.
                            if (results == null)
                            {
                                continue;
                            }

                            ResultDetails prevJobResult = null;
                            // The existing group creates the rows and the proposed group fills the
                            // same rows by position (or the other way round); rows for other
                            // groups are still created and counted, but neither value is set.
                            if (results.Count > indx4JobResults)
                            {
                                prevJobResult = results[indx4JobResults];
                            }
                            else
                            {
                                prevJobResult = new ResultDetails();
                                results.Add(prevJobResult);
                            }
                            if (group == GROUPS.EXISTING)
                            {
                                prevJobResult.Existing = contourArea;
                                prevJobResult.TALDETECProposedOrRatio = (double)resultVal;
                            }
                            else if (group == GROUPS.PROPOSED)
                            {
                                prevJobResult.Proposed = contourArea;
                                prevJobResult.TALDETECProposedOrRatio = (double)resultVal;
                            }

                            indx4JobResults++;
                        }
                        catch (Exception ex)
                        {
                            // The message is the amenity's UniqueId followed by the exception
                            // text.
                            errorLog.Source = ex.Source;
                            errorLog.ErrorMessage = string.Format("{0} {1}", r.UniqueId, ex.Message);
                            errorLog.Entity = r;
                            Events.OnBLLError(null, errorLog);
                        }
                    }
                    // The walks write their areas into the group's lit-area slot; an amenity none of whose
                    // points was calculated (the engine's error list) keeps its cleared -1, as the writer without
                    // banding and the Revit writer keep it.
                    if (r.AreaGridPoints.All(p => p.Results[indx[4]] < 0))
                        r.LitAreas[calcType].Result[indx[4]] = litArea;

                    // really slow program down
                    Events.OnReportProgress(this, null);
                }
                conn.CommitTransaction();
            }
            catch (Exception ex)
            {
                // Only the message is logged; no popup is raised.
                Helper.Logger.Log(ex.Message);
            }
            finally
            {
                // The connection is disposed and OnReportCreated fires whether or not the commit
                // happened.
                conn?.Dispose();
                Events.OnReportCreated(this, args);
            }
        }

        /// <summary>
        /// Only non-horizontal result faces take their coordinate system's matrix as
        /// transformation; horizontal faces keep the one they have.
        /// </summary>
        protected override void SetResultFaceTransformation(Face resultFace)
        {
            if (!resultFace.IsHorizontal())
            {
                resultFace.Transformation = resultFace.CoordinateSystem.Matrix;
            }
        }

        #region Override results
        public override void UpdateLabels(ServiceDetails serviceDetails)
        {
            // Each override here forwards the amenity list to a private helper below, which runs
            // in its own transaction.
            UpdateAmenityResultLabels(serviceDetails.Amenities, serviceDetails.Calc_Type);
        }

        public override void UpdateSolids(ServiceDetails serviceDetails)
        {
            UpdateAmenityResultSolids(serviceDetails.Amenities, serviceDetails.Calc_Type);
        }

        public override void ClearLabels(ServiceDetails serviceDetails)
        {
            ClearAmenityResultLabels(serviceDetails.Amenities, serviceDetails.Calc_Type);
        }

        public override void ClearSolids(ServiceDetails serviceDetails)
        {
            ClearAmenityResultSolids(serviceDetails.Amenities, serviceDetails.Calc_Type);
        }

        #endregion

        #region Private methods ... amenity results

        private void ClearAmenityResultSolids(List<Amenity> amenities, CalculationType calcType)
        {
            try
            {
                // An early return still passes through finally, so the connection is disposed even
                // when no transaction was started.
                if (amenities.HasNoElement())
                {
                    return;
                }

                conn.StartTransaction();

                solidBll.ClearAmenitySolid(amenities, conn);

                conn.CommitTransaction();
            }
            catch (Exception ex)
            {
                // On failure the transaction is not committed; the exception is logged and not
                // rethrown.
                Helper.Logger.Log(ex);
            }
            finally
            {
                conn?.Dispose();
            }
        }

        private void UpdateAmenityResultSolids(List<Amenity> amenities, CalculationType calcType)
        {
            try
            {
                if (amenities.HasNoElement())
                {
                    return;
                }

                conn.StartTransaction();

                solidBll.UpdateAmenitySolid(amenities, conn);

                conn.CommitTransaction();
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
            }
            finally
            {
                conn?.Dispose();
            }
        }

        private void ClearAmenityResultLabels(List<Amenity> amenities, CalculationType calcType)
        {
            try
            {
                if (amenities.HasNoElement())
                {
                    return;
                }

                conn.StartTransaction();

                // Labels are cleared by calling AddAmenityLabel with false; the update below calls
                // it with true.
                txtBll.AddAmenityLabel(amenities, false, conn);

                conn.CommitTransaction();
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
            }
            finally
            {
                conn?.Dispose();
            }
        }

        private void UpdateAmenityResultLabels(List<Amenity> amenities, CalculationType calcType)
        {
            try
            {
                if (amenities.HasNoElement())
                {
                    return;
                }

                conn.StartTransaction();

                // Same call as the clear above, but with true.
                txtBll.AddAmenityLabel(amenities, true, conn);

                conn.CommitTransaction();
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
            }
            finally
            {
                conn?.Dispose();
            }
        }
        #endregion
    }
}
