/*
 * Creates, recolours, hides and removes the coloured solids shown for windows, rooms and
 * amenities. Each entity keeps one solid per calculation type in its SolidId map, under a string
 * key. The Add methods turn label selections into a group, then for each calculation type they
 * handle they either create layers, legend images and solids or delete them. The Update methods
 * only recolour solids that already exist, and the Clear methods set matching solids transparent.
 * Colours come from a SolidResultsFactory instance plus the active legend info, and changes to a
 * SolidId map are written back with solidDal.UpdateSolid.
 */
using System;
using System.Linq;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using BridaNex;
using SerializationHelper;

namespace DrasaVan.BusinessLayer
{
    public class SolidBll : EntityBll
    {
        #region Fields
        /// <summary>
        /// Every method uses this field; it is created once in the constructor, so all work done by
        /// one SolidBll goes through the same DAL object.
        /// </summary>
        private ISolidDal solidDal;
        #endregion Fields

        #region Constructors
        public SolidBll() : base(true)
        {
            solidDal = DataLayerFactory.CreateDalInstance("Solid") as ISolidDal;
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// Window types minus room types are the ones drawn per window. Room types are drawn
        /// through rooms, whose windows take the room's colour.
        /// </summary>
        public List<CalculationType> SupportedWinSolidCalcTypes => solidDal.SupportedWinSolidCalcTypes;
        public List<CalculationType> SupportedRoomSolidCalcTypes => solidDal.SupportedRoomSolidCalcTypes;
        #endregion Properties

        #region Helper Methods
        /// <summary>
        /// Writes the entity's current SolidId map back through the DAL. DeleteCalcTypeSolid and
        /// CreateCalcTypeSolid change the map only in memory, so callers use this after them.
        /// </summary>
        public void UpdateSolid(ComputableEntity entity, IConnectionDal conn)
        {
            solidDal.UpdateSolid(entity, conn);
        }

        /// <summary>
        /// Deletes every solid the entity owns and empties its map. It does nothing for a null
        /// entity, for an entity whose Face.Id is null, or for one with no solids.
        /// </summary>
        public void DeleteAllSolids(ComputableEntity entity, IConnectionDal conn = null)
        {
            if (entity is null || entity.Face.Id is null || entity.SolidId.HasNoElement()) return;

            foreach (var oldCalcTypeSolid in entity.SolidId)
            {
                var calcType = oldCalcTypeSolid.Key;

                // Each deletion has its own guard, so a solid that fails to delete is logged and
                // the remaining solids are still deleted.
                try
                {
                    DeleteEntity(oldCalcTypeSolid.Value, conn);
                }
                catch (Exception ex)
                {
                    Logger.Log($@"Failed to delete {calcType} solid for entity {entity.UniqueId}. Error: {ex.Message}");
                }
            }
            // The map is emptied after the loop whatever happened to each deletion, then persisted
            // with the caller's connection, which may be null.
            entity.SolidId.Clear();
            solidDal.UpdateSolid(entity, conn);
        }

        /// <summary>
        /// Removes one solid and its key; a missing key is a no-op. The map change is not persisted
        /// here, so callers follow with solidDal.UpdateSolid, as the Add methods do.
        /// </summary>
        public void DeleteCalcTypeSolid(ComputableEntity entity, string calcTypeSolidKey, IConnectionDal conn)
        {
            if (entity.SolidId.ContainsKey(calcTypeSolidKey))
            {
                DeleteEntity(entity.SolidId[calcTypeSolidKey], conn);
                entity.SolidId.Remove(calcTypeSolidKey);
            }
        }

        /// <summary>
        /// Builds a solid from the entity's offset face and records its id under calcType. A
        /// transparent colour makes no solid, and so does a null offset face or a null id from
        /// ConvertPolyToSolid. Dictionary Add throws on an existing key; this method is reached
        /// only through CreateOrUpdateSolid when the key is absent.
        /// </summary>
        private void CreateCalcTypeSolid(ComputableEntity entity, string calcType, string solidLayer, SolidColour solidColour, double solidHeight, IConnectionDal conn)
        {
            if (solidColour.Colour == Color.Transparent) return;

            var offsetSolidFace = solidDal.OffsetFace(entity);

            if (offsetSolidFace != null)
            {
                var solidId = ConvertPolyToSolid(offsetSolidFace, conn, solidLayer, solidColour, solidHeight);
                if (solidId != null)
                    entity.SolidId.Add(calcType, solidId);
            }
        }

        /// <summary>
        /// Recolours an existing solid and never creates one; an entity without the key is left
        /// alone. Creation skips transparent, but here a transparent colour is applied, and that is
        /// how the Clear methods hide solids.
        /// </summary>
        private void UpdateCalcTypeSolid(ComputableEntity entity, string calcType, SolidColour solidColour, IConnectionDal conn)
        {
            if (entity.SolidId.ContainsKey(calcType))
            {
                var solidId = entity.SolidId[calcType];
                solidDal.UpdateSolidColor(solidId, solidColour);
            }
        }

        /// <summary>
        /// An existing solid keeps its geometry, layer and height and only takes the new colour.
        /// solidLayer and solidHeight matter only when the key is absent and a new solid is built.
        /// </summary>
        private void CreateOrUpdateSolid(ComputableEntity entity, string calcTypeSolidKey, string solidLayer, SolidColour solidColour, double solidHeight, IConnectionDal conn)
        {
            if (entity.SolidId.ContainsKey(calcTypeSolidKey))
            {
                UpdateCalcTypeSolid(entity, calcTypeSolidKey, solidColour, conn);
            }
            else
            {
                CreateCalcTypeSolid(entity, calcTypeSolidKey, solidLayer, solidColour, solidHeight, conn);
            }
        }

        /// <summary>
        /// Writes the legend PNG for one calculation type into the SolidLegend folder under
        /// DocumentImageFolder; for example FR gives FR_SolidLegend.png titled "FR Legend". Cluster
        /// mode draws straight from the legend results. The other modes build a LegendColor list: a
        /// pass row, an optional gain row, then one row per band.
        /// </summary>
        private void SaveLegendImage(CalculationType calcType, GROUPS group, LegendInfo calcTypeLegendInfo,
            LegendMode legendMode)
        {
            if (calcTypeLegendInfo is null) return;
			
			var legendTitle = $"{calcType} Legend";
			var imgFileName = Path.Combine(DocumentImageFolder, @"SolidLegend");
			var imgFile = Path.Combine(imgFileName, $@"{calcType}_SolidLegend.png");
			// CreateDirectory returns without error when the folder already exists, so repeated
			// saves reuse it.
			Directory.CreateDirectory(imgFileName);
			if (legendMode == LegendMode.Cluster)
			{
				// Every key but the first gets ">= target" appended in place on the caller's
				// LegendInfo; for example key B with Target 0.5 becomes "B>= 0.5". A second pass
				// over the same results would append again.
				for (var i = 0; i < calcTypeLegendInfo.LegendResults.Count; i++)
				{
					if (i != 0)
					{
						calcTypeLegendInfo.LegendResults[i].Key += $">= {calcTypeLegendInfo.LegendResults[i].Target}";
					}
				}
				calcTypeLegendInfo.CreateLegendResultImage(imgFile, legendTitle,
					LegendSettings.Instance.LegendKeyTextColor);
				return;
			}
			var legendColor = new LegendColor(LegendSettings.Instance.LegendKeyTextColor, VerticalAlignStyle.None) { LegendFilePath = imgFile, LegendTitle = legendTitle };
			// The pass row always heads the list. The gain row follows only under BOTH, that is
			// when both the existing and the proposed flags are on.
			var passKey = LegendSettings.Instance.PassFailSourceColors.PassColor.Key;
			legendColor.AddEntry(passKey, LegendSettings.Instance.PassFailSourceColors.PassColor.ArgbColor);
            if (group == GROUPS.BOTH)
            {
                legendColor.AddEntry(LegendSettings.Instance.PassFailSourceColors.GainColor.Key,
                    LegendSettings.Instance.PassFailSourceColors.GainColor.ArgbColor);
            }
            // With no legend results nothing is saved in this mode, not even the pass and gain
            // rows.
            if (calcTypeLegendInfo.LegendResults.HasElement())
            {
                // The last result's Target only seeds maxV. The loop runs from the second-to-last
                // row down to the first, so the last row gets no entry of its own.
                var maxV = calcTypeLegendInfo.LegendResults.Last().Target;
                for (int i = calcTypeLegendInfo.LegendResults.Count - 2; i >= 0; i--)
                {
                    string label;
                    var targetV = calcTypeLegendInfo.LegendResults[i].Target;
                    // Under BOTH, a target is a retained fraction, so the label shows loss as (1 -
                    // target) * 100. The upper bound of each band becomes the lower bound of the
                    // next band down. A pass/fail legend's rows are named by their keys (Nearly Pass, Fail),
                    // as LegendInfo's legend images name them: its targets need not be what the solid is
                    // coloured by (an amenity's are minutes, its solid takes the lit share).
                    if (legendMode == LegendMode.PassFail)
                    {
                        label = calcTypeLegendInfo.LegendResults[i].Key;
                    }
                    else if (group == GROUPS.BOTH)
                    {
                        // Example with targets 0.5, 0.75, 1.0: maxV starts at 1.0. i = 1 gives
                        // "Loss >=0% < 25%" and sets maxV to 0.75; i = 0 then gives "Loss >=25%".
                        if (i == 0)
                        {
                            label = $"Loss >={(1 - maxV) * 100}%";
                        }
                        else
                        {
                            label = $"Loss >={(1 - maxV) * 100}% < {(1 - targetV) * 100}%";
                        }
                        maxV = targetV;
                    }
                    else
                    {
                        // Other groups show the raw target, formatted by string interpolation with
                        // the current culture.
                        label = $"{targetV}";
                    }
                    legendColor.AddEntry(label, calcTypeLegendInfo.LegendResults[i].ArgbColor);
                }
                // The collected rows are written to imgFile, which was set as LegendFilePath
                // above.
                calcTypeLegendInfo.SaveLegendImage(legendColor);
            }
        }

        #endregion Helper Methods

        #region Window
        /// <summary>
        /// Hides window solids by making them transparent rather than deleting them, so
        /// UpdateWindowSolids can colour them again later.
        /// </summary>
        public void ClearWindowSolids(List<Window> windows, CalculationType calcType, IConnectionDal conn)
        {
            // uniqueId holds the last window reached so the single catch can name it. Any
            // exception ends the whole pass and leaves later windows unchanged.
            string uniqueId = string.Empty;
            try
            {
                var color = SolidColour.Transparent;
                List<string> calcTypes;
                // ALL covers only the window-only types, because room types are cleared through
                // ClearRoomSolids. Choosing FR also clears FRS, since FRS solids are made
                // alongside FR in the public AddWindowSolids.
                if (calcType == CalculationType.ALL)
                {
                    calcTypes = SupportedWinSolidCalcTypes
                        .Except(solidDal.SupportedRoomSolidCalcTypes)
                        .ToList().Select((CalculationType ct) => ct.ToString()).ToList();
                }
                else
                {
                    calcTypes = new List<string> { calcType.ToString() };
                    if (calcType == CalculationType.FR)
                    {
                        calcTypes.Add(CalculationType.FRS.ToString());
                    }
                }
                foreach (var window in windows)
                {
                    uniqueId = window.UniqueId;
                    if (window.SolidId.HasNoElement()) continue;
                    foreach (var solidIdCalc in window.SolidId)
                    {
                        var key = solidIdCalc.Key;
                        // Keys are matched ignoring case, so a stored key whose case differs from
                        // the enum name is still cleared.
                        if (!calcTypes.Contains(key, StringComparer.OrdinalIgnoreCase)) continue;
                        solidDal.UpdateSolidColor(solidIdCalc.Value, color, conn);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, $@"Error when clearing {calcType} solid for Window {uniqueId}");
            }
        }

        /// <summary>
        /// Recolours existing window solids from current results. It never creates or deletes
        /// solids, so windows without the key are skipped.
        /// </summary>
        public void UpdateWindowSolids(List<Window> windows, CalculationType calcType, IConnectionDal conn)
        {
            string uniqueId = string.Empty;
            try
            {
                // With no result set for this type and regulation, nothing is changed.
                var solidResults = SolidResultsFactory.GetInstance(calcType, ProjectDetails.Instance.ClimateDaylighting.Regulation);
                if (solidResults is null) return;
                // Label choices are read from the saved WindowLbl.UIN file; if deserialisation
                // yields null, a default LabelDetails is used.
                var ld = SerializationHelper.ProtoBufHelper.DeSerializeX<LabelDetails>(
                    Path.Combine(Helper.GetTempFolder(), @"UserInput", @"Labels", @"WindowLbl.UIN")) ?? new LabelDetails();
                // Existing results count only when neighbour analysis is on. If neither flag is
                // left, the method returns without changes.
                ld.existing = ld.existing && ProjectDetails.Instance.NeighbourAnalysis;
                GROUPS group;
                if (ld.existing && ld.proposed)
                {
                    group = GROUPS.BOTH;
                }
                else if (ld.proposed)
                {
                    group = GROUPS.PROPOSED;
                }
                else if (ld.existing)
                {
                    group = GROUPS.EXISTING;
                }
                else
                {
                    return;
                }
                // Wdf_Reflection is coloured as PROPOSED even when both groups are on, the same
                // rule the public AddWindowSolids uses when creating.
                if (calcType == CalculationType.Wdf_Reflection && group == GROUPS.BOTH)
                {
                    group = GROUPS.PROPOSED;
                }
                LegendInfo calcTypeLegendInfo = null;
                ISolidResults feature = null;
                var calcTypeKey = calcType.ToString();
                var featureKey = string.Empty;
                var legendMode = solidResults.GetLegendMode(LegendSettings.Instance.LegendMode);
                // FR also carries an FRS solid. It is coloured by a separate FRS result set under
                // NOREG, with its own legend and legend image.
                if (calcType == CalculationType.FR)
                {
                    featureKey = CalculationType.FRS.ToString();
                    feature = SolidResultsFactory.GetInstance(CalculationType.FRS, Regulations.NOREG);
                    // legendMode is passed by ref and may change here; the FR lookup below starts
                    // from whatever value this call leaves.
                    calcTypeLegendInfo = LegendSettings.Instance.GetCalcTypeActiveLegendInfo(CalculationType.FRS, ref legendMode);
                    calcTypeLegendInfo?.InitializeLegendResults(legendMode, group);
					SaveLegendImage(CalculationType.FRS, group, calcTypeLegendInfo, legendMode);
				}
                var legendInfo = LegendSettings.Instance.GetCalcTypeActiveLegendInfo(calcType, ref legendMode);
                legendInfo?.InitializeLegendResults(legendMode, group);
				SaveLegendImage(calcType, group, legendInfo, legendMode);

				foreach (var window in windows)
                {
                    uniqueId = window.UniqueId;
                    if (window.SolidId.HasNoElement()) continue;
                    if (window.SolidId.ContainsKey(calcTypeKey))
                    {
                        var color = solidResults.GetSolidColor(group, window, legendInfo, legendMode);
                        UpdateCalcTypeSolid(window, calcTypeKey, color, conn);
                    }

                    // featureKey stays empty and feature stays null for any type but FR, so this
                    // branch runs only for FR.
                    if ((feature != null) && window.SolidId.ContainsKey(featureKey))
                    {
                        var color = feature.GetSolidColor(group, window, calcTypeLegendInfo, legendMode);
                        UpdateCalcTypeSolid(window, featureKey, color, conn);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Error when updating solid for Window " + uniqueId);
            }
        }

        /// <summary>
        /// Creates or removes one window-only type's solids on each given window, depending on
        /// createWindowSolid. The key and the layer both use the type name.
        /// </summary>
        private void AddWindowSolids(List<Window> windows, CalculationType calcType, GROUPS group, Color layerColor, bool createWindowSolid, IConnectionDal conn)
        {
            string uniqueId = string.Empty;
            try
            {
                var solidResults = SolidResultsFactory.GetInstance(calcType, ProjectDetails.Instance.ClimateDaylighting.Regulation);
                if (solidResults is null) return;
                // -0.05 is the height handed to newly built solids; existing solids keep theirs.
                var solidHeight = -0.05;

                var windowKey = $@"{calcType}";
                var windowLayerKey = $@"{calcType}";
                var legendMode = solidResults.GetLegendMode(LegendSettings.Instance.LegendMode);
                var legendInfo = LegendSettings.Instance.GetCalcTypeActiveLegendInfo(calcType, ref legendMode);
                legendInfo?.InitializeLegendResults(legendMode, group);

				// The layer and the legend image are made once per call, not once per window.
				if (createWindowSolid)
                {
                    CreateLayer(windowLayerKey, layerColor, false, conn: conn);
                    SaveLegendImage(calcType, group, legendInfo, legendMode);
				}
				foreach (var window in windows)
                {
                    uniqueId = window.UniqueId;
                    // Each window has its own try, so one failure is logged and the other windows
                    // are still processed. The map is persisted after every create or delete.
                    try
                    {
                        if (createWindowSolid)
                        {
                            var color = solidResults.GetSolidColor(group, window, legendInfo, legendMode);
                            CreateOrUpdateSolid(window, windowKey, windowLayerKey, color, solidHeight, conn);
                        }
                        else
                        {
                            DeleteCalcTypeSolid(window, windowKey, conn);

                        }
                        solidDal.UpdateSolid(window, conn);
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(ex, "Error when adding solid for Window " + uniqueId);
                    }
                }
                // When the type is not selected, its solids were removed in the loop and its layer
                // is removed here too.
                if (!createWindowSolid)
                {
                    DeleteLayer(windowLayerKey, conn);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Error when adding solid for Windows");
            }
        }

        /// <summary>
        /// Maps the label flags to a group and runs the private AddWindowSolids for every
        /// window-only type. Unselected types therefore have their solids and layers removed rather
        /// than left in place.
        /// </summary>
        public void AddWindowSolids(List<Window> windows, LabelDetails ld, IConnectionDal conn)
        {
            GROUPS group;
            if (ld.existing && ld.proposed)
            {
                group = GROUPS.BOTH;
            }
            else if (ld.proposed)
            {
                group = GROUPS.PROPOSED;
            }
            else if (ld.existing)
            {
                group = GROUPS.EXISTING;
            }
            else
            {
                return;
            }
            var layerColor = Color.FromArgb(Settings.Settings.Instance.ConfigSection.Color.LabelWin);

            foreach (var calcType in SupportedWinSolidCalcTypes.Except(solidDal.SupportedRoomSolidCalcTypes).ToList())
            {
                // grp is reset for each type, so only Wdf_Reflection is moved from BOTH to
                // PROPOSED; the other types keep BOTH.
                var grp = group;
                if (calcType == CalculationType.Wdf_Reflection && group == GROUPS.BOTH)
                {
                    grp = GROUPS.PROPOSED;
                }
                // FRS gets its own solid whenever FR is selected, even when FRS itself is not.
                bool createWindowSolid = ld.IsSelected(calcType) || (ld.SelectedCalcTypes.Contains(CalculationType.FR) && calcType == CalculationType.FRS);
                AddWindowSolids(windows, calcType, grp, layerColor, createWindowSolid, conn);
            }
        }


        #endregion Window

        #region Room
        /// <summary>
        /// Hides room-type solids: the room's own solid, keyed by the type name plus _HZ, and each
        /// of its windows' solids under the plain type name. For example DAVC clears DAVC_HZ on the
        /// room and DAVC on its windows.
        /// </summary>
        public void ClearRoomSolids(List<Room> rooms, CalculationType calcType, IConnectionDal conn)
        {
            string uniqueId = string.Empty;
            try
            {
                var color = SolidColour.Transparent;

                List<string> calcTypes = new List<string>();
                if (calcType == CalculationType.ALL)
                {
                    calcTypes = SupportedRoomSolidCalcTypes.Select(ct => ct.ToString()).ToList();
                }
                else
                {
                    calcTypes = new List<string> { calcType.ToString() };
                }

                var caclTypesFeature = calcTypes.Select(c => $@"{c}_HZ").ToList();

                foreach (var room in rooms)
                {
                    uniqueId = room.UniqueId;
                    if (room.SolidId.HasElement())
                    {
                        foreach (var solidIdCalc in room.SolidId)
                        {
                            // Room keys are compared ignoring case; the window keys below use the
                            // dictionary's own lookup.
                            if (caclTypesFeature.Contains(solidIdCalc.Key, StringComparer.OrdinalIgnoreCase))
                            {
                                solidDal.UpdateSolidColor(solidIdCalc.Value, color, conn);
                            }
                        }
                    }

                    if (room.Windows.HasElement())
                    {
                        foreach (var roomCalc in calcTypes)
                        {
                            foreach (var window in room.Windows)
                            {
                                if (window.SolidId.HasElement() && window.SolidId.ContainsKey(roomCalc))
                                {
                                    UpdateCalcTypeSolid(window, roomCalc, color, conn);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, $@"Error when clearing {calcType} solid for Room {uniqueId}");
            }
        }

        /// <summary>
        /// Recolours the solids of room-based types from current results; nothing is created or
        /// deleted.
        /// </summary>
        public void UpdateRoomSolid(List<Room> rooms, CalculationType calcType, IConnectionDal conn)
        {
            string uniqueId = string.Empty;
            try
            {
                var solidResults = SolidResultsFactory.GetInstance(calcType, ProjectDetails.Instance.ClimateDaylighting.Regulation);
                if (solidResults is null) return;
                // Labels come from RoomLbl.UIN, with the same neighbour-analysis rule as for
                // windows. Existing is checked before proposed here, but both-on is decided first,
                // so the group comes out the same.
                var ld = ProtoBufHelper.DeSerializeX<LabelDetails>(Path.Combine(Helper.GetTempFolder(), @"UserInput", @"Labels", @"RoomLbl.UIN"))
                    ?? new LabelDetails();
                ld.existing = ld.existing && ProjectDetails.Instance.NeighbourAnalysis;
                GROUPS group;
                if (ld.existing && ld.proposed)
                {
                    group = GROUPS.BOTH;
                }
                else if (ld.existing)
                {
                    group = GROUPS.EXISTING;
                }
                else if (ld.proposed)
                {
                    group = GROUPS.PROPOSED;
                }
                else
                {
                    return;
                }
                var calcTypeKey = $@"{calcType}";
                var calcTypeKeyFeature = $@"{calcType}_HZ";
                // When both groups are on, legend results are built for PROPOSED, while colours
                // below are requested with the full group.
                var resultSetGrpFeature = group == GROUPS.BOTH ? GROUPS.PROPOSED : group;
                var legendMode = solidResults.GetLegendMode(LegendSettings.Instance.LegendMode);
                var legendInfo = LegendSettings.Instance.GetCalcTypeActiveLegendInfo(calcType, ref legendMode);

                // When the global legend mode is Cluster, DAVC and CS are forced into Cluster
                // whatever their own mode. DAVC's legend values are also replaced by the pass/fail
                // legend its results build from the configured pass/fail colours.
                if (calcType == CalculationType.DAVC || calcType == CalculationType.CS)
                {
                    if (LegendSettings.Instance.LegendMode == LegendMode.Cluster)
                    {
                        var calcTypeResults = solidResults as CalculationResults;
                        legendMode = LegendMode.Cluster;
                        if (calcType == CalculationType.DAVC)
                        {
                            legendInfo.Values = calcTypeResults.GetPassFailLegend(LegendSettings.Instance.PassFailSourceColors).Values;
                        }
                    }
                }
                legendInfo?.InitializeLegendResults(legendMode, resultSetGrpFeature);

                foreach (var room in rooms)
                {
                    uniqueId = room.UniqueId;
                    // One colour per room goes both to the room's _HZ solid and to each window's
                    // plain-key solid, so a room's windows show the room's result. Windows without
                    // that key are left as they are.
                    var color = solidResults.GetSolidColor(group, room, legendInfo, legendMode);

                    if (room.SolidId.ContainsKey(calcTypeKeyFeature))
                    {
                        UpdateCalcTypeSolid(room, calcTypeKeyFeature, color, conn);
                    }

                    if (room.Windows.HasElement())
                    {
                        foreach (var window in room.Windows)
                        {
                            UpdateCalcTypeSolid(window, calcTypeKey, color, conn);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Error when updating solid for Room " + uniqueId);
            }
        }

        /// <summary>
        /// Creates or removes one room-based type's solids. createWindowSolid decides the whole
        /// type; createRoomSolid adds the room's own _HZ solid and is only consulted when window
        /// solids are made.
        /// </summary>
        public void AddRoomSolids(List<Room> rooms, CalculationType calcType, GROUPS group, Color layerColor, bool createWindowSolid, bool createRoomSolid, IConnectionDal conn)
        {
            string uniqueId = string.Empty;
            try
            {
                var solidResults = SolidResultsFactory.GetInstance(calcType, ProjectDetails.Instance.ClimateDaylighting.Regulation);
                if (solidResults is null) return;
                var windowSolidHeight = -0.05;
                var roomSolidHeight = -0.05;

                var calcTypeKey = $@"{calcType}";
                var calcTypeFeatureKey = $@"{calcType}_HZ";
                var windowLayerKey = $@"{calcType}";
                var roomLayerKey = $@"{calcType}_HZ";
                var resultSetGrpFeature = group == GROUPS.BOTH ? GROUPS.PROPOSED : group;
                var legendMode = solidResults.GetLegendMode(LegendSettings.Instance.LegendMode);
                var legendInfo = LegendSettings.Instance.GetCalcTypeActiveLegendInfo(calcType, ref legendMode);

                if (calcType == CalculationType.DAVC || calcType == CalculationType.CS)
                {
                    if (LegendSettings.Instance.LegendMode == LegendMode.Cluster)
                    {
                        var calcTypeResults = solidResults as CalculationResults;
                        legendMode = LegendMode.Cluster;
                        if (calcType == CalculationType.DAVC)
                        {
                            legendInfo.Values = calcTypeResults.GetPassFailLegend(LegendSettings.Instance.PassFailSourceColors).Values;
                        }
                    }
                }

				legendInfo?.InitializeLegendResults(legendMode, resultSetGrpFeature);

				// The window layer and the legend image are made once; the room layer is made only
				// when room solids are wanted.
				if (createWindowSolid)
                {
                    CreateLayer(windowLayerKey, layerColor, false, conn: conn);
		            SaveLegendImage(calcType, group, legendInfo, legendMode);
	            }

                if (createRoomSolid)
                {
                    CreateLayer(roomLayerKey, layerColor, false, conn: conn);
                }

                foreach (var room in rooms)
                {
                    uniqueId = room.UniqueId;
                    try
                    {
                        if (createWindowSolid)
                        {
                            var color = solidResults.GetSolidColor(group, room, legendInfo, legendMode);

                            // With window solids on but room solids off, any earlier _HZ solid is
                            // deleted, so only the window solids remain.
                            if (createRoomSolid)
                            {
                                CreateOrUpdateSolid(room, calcTypeFeatureKey, roomLayerKey, color, roomSolidHeight, conn);
                            }
                            else
                            {
                                DeleteCalcTypeSolid(room, calcTypeFeatureKey, conn);
                            }

                            if (room.Windows.HasElement())
                            {
                                foreach (var window in room.Windows)
                                {
                                    CreateOrUpdateSolid(window, calcTypeKey, windowLayerKey, color, windowSolidHeight, conn);
                                }
                            }
                        }
                        else
                        {
                            DeleteCalcTypeSolid(room, calcTypeFeatureKey, conn);
                            if (room.Windows.HasElement())
                            {
                                foreach (var window in room.Windows)
                                {
                                    DeleteCalcTypeSolid(window, calcTypeKey, conn);
                                }
                            }
                        }
                        // The room and each of its windows are persisted inside the per-room try,
                        // so a failure for one room is logged and the next room is still
                        // processed.
                        solidDal.UpdateSolid(room, conn);
                        if (room.Windows.HasElement())
                        {
                            foreach (var window in room.Windows)
                            {
                                solidDal.UpdateSolid(window, conn);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(ex, "Error when adding solid for Room " + uniqueId);
                    }
                }
                // Both layers are dropped only when the type is off; with window solids on and
                // room solids off, the _HZ layer is kept.
                if (!createWindowSolid)
                {
                    DeleteLayer(roomLayerKey, conn);
                    DeleteLayer(windowLayerKey, conn);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Error when adding solid for Room " + uniqueId);
            }
        }

        /// <summary>
        /// Runs AddRoomSolids for every room-based type. A type's window solids follow its
        /// selection, room solids also need room_hz, and the layer colour comes from the LabelRoom
        /// setting.
        /// </summary>
        public void AddRoomSolids(List<Room> rooms, LabelDetails ld, IConnectionDal conn)
        {
            GROUPS group;
            if (ld.existing && ld.proposed)
            {
                group = GROUPS.BOTH;
            }
            else if (ld.proposed)
            {
                group = GROUPS.PROPOSED;
            }
            else if (ld.existing)
            {
                group = GROUPS.EXISTING;
            }
            else
            {
                return;
            }
            var layerColor = Color.FromArgb(Settings.Settings.Instance.ConfigSection.Color.LabelRoom);

            foreach (var calcType in SupportedRoomSolidCalcTypes)
            {
                bool createWindowSolid = ld.IsSelected(calcType);
                bool createRoomSolid = createWindowSolid && ld.room_hz;
                AddRoomSolids(rooms, calcType, group, layerColor, createWindowSolid, createRoomSolid, conn);
            }
        }
        #endregion Room

        #region Amenity
        /// <summary>
        /// Hides each amenity's AMN solid; amenities without one are skipped.
        /// </summary>
        public void ClearAmenitySolid(List<Amenity> amenities, IConnectionDal conn)
        {
            string uniqueId = string.Empty;
            try
            {
                var calcType = "AMN";
                var color = SolidColour.Transparent;
                foreach (var amenity in amenities)
                {
                    uniqueId = amenity.UniqueId;
                    if (amenity.SolidId.HasElement())
                    {
                        UpdateCalcTypeSolid(amenity, calcType, color, conn);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Error when clearing solid for Amenity " + uniqueId);
            }
        }

        /// <summary>
        /// Recolours existing AMN solids from AMENITY results under NOREG. It reads AmenityLbl.UIN
        /// and applies the same group rules as UpdateWindowSolids.
        /// </summary>
        public void UpdateAmenitySolid(List<Amenity> amenities, IConnectionDal conn)
        {
            string uniqueId = string.Empty;
            try
            {
                var solidResults = SolidResultsFactory.GetInstance(CalculationType.AMENITY, Regulations.NOREG);
                if (solidResults is null) return;
                var ld = ProtoBufHelper.DeSerializeX<LabelDetails>(Path.Combine(Helper.GetTempFolder(), @"UserInput", @"Labels", @"AmenityLbl.UIN")) 
                    ?? new LabelDetails();
                ld.existing = ld.existing && ProjectDetails.Instance.NeighbourAnalysis;
                GROUPS group;
                if (ld.existing && ld.proposed)
                {
                    group = GROUPS.BOTH;
                }
                else if (ld.proposed)
                {
                    group = GROUPS.PROPOSED;
                }
                else if (ld.existing)
                {
                    group = GROUPS.EXISTING;
                }
                else
                {
                    return;
                }
                var calcType = "AMN";
                var legendMode = solidResults.GetLegendMode(LegendSettings.Instance.LegendMode);
                foreach (var amenity in amenities)
                {
                    uniqueId = amenity.UniqueId;
                    if (amenity.SolidId.HasElement() && amenity.SolidId.ContainsKey(calcType))
                    {
                        // Null legend info is passed here, while AddAmenitySolid passes the active
                        // AMENITY legend.
                        var color = solidResults.GetSolidColor(group, amenity, null, legendMode);
                        UpdateCalcTypeSolid(amenity, calcType, color, conn);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Error when updating solid for Amenity " + uniqueId);
            }
        }

        /// <summary>
        /// Creates or removes the AMN solid on every amenity under the AMENITY layer, then persists
        /// each amenity.
        /// </summary>
        public void AddAmenitySolid(List<Amenity> amenities, LabelDetails ld, IConnectionDal conn)
        {
            string uniqueId = string.Empty;
            try
            {
                // -0.05 is the same height the window and room solids are given.
                var solidHeight = -0.05;
                GROUPS group;
                if (ld.existing && ld.proposed)
                {
                    group = GROUPS.BOTH;
                }
                else if (ld.proposed)
                {
                    group = GROUPS.PROPOSED;
                }
                else if (ld.existing)
                {
                    group = GROUPS.EXISTING;
                }
                else
                {
                    return;
                }
                var layerColor = Color.FromArgb(Settings.Settings.Instance.ConfigSection.Color.LabelAmnt);
                var calcType = "AMN";
                var calcTypeLayer = "AMENITY";

                var amenityCalcType = CalculationType.AMENITY;
                var solidResults = SolidResultsFactory.GetInstance(amenityCalcType, Regulations.NOREG);

                // Amenities are created only when the AMENITY type is selected in the labels.
                var createWindowSolid = ld.IsSelected(amenityCalcType);

                var legendMode = solidResults.GetLegendMode(LegendSettings.Instance.LegendMode);
                var legendInfo = LegendSettings.Instance.GetCalcTypeActiveLegendInfo(amenityCalcType, ref legendMode);
                legendInfo?.InitializeLegendResults(legendMode, group);
                if (createWindowSolid)
                {
                    CreateLayer(calcTypeLayer, layerColor, false, conn: conn);
                    SaveLegendImage(amenityCalcType, group, legendInfo, legendMode);
                }
                // One try covers the whole loop, so a failure stops the amenities after it; the
                // window and room paths have a try per item.
                foreach (var amenity in amenities)
                {
                    uniqueId = amenity.UniqueId;
                    if (createWindowSolid)
                    {
                        var color = solidResults.GetSolidColor(group, amenity, legendInfo, legendMode);
                        CreateOrUpdateSolid(amenity, calcType, calcTypeLayer, color, solidHeight, conn);
                    }
                    else
                    {
                        DeleteCalcTypeSolid(amenity, calcType, conn);
                    }
                    solidDal.UpdateSolid(amenity, conn);
                }
                // With AMENITY unselected, the solids were deleted in the loop and the layer is
                // removed as well.
                if (!createWindowSolid)
                {
                    DeleteLayer(calcTypeLayer, conn);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Error when adding solid for Amenity " + uniqueId);
            }

        }
        #endregion Amenity
    }
}
