/*
 * Draws climate results for a set of rooms, either as cropped image textures or as analysis meshes
 * with a legend, and removes them again. DrawResults sets up the legend and ResultsState, scales
 * each grid point's result, and may add text labels. With useImageTexture it queues one image per
 * room and applies them in two passes around a transaction commit; otherwise it builds one mesh
 * per room and inserts them all at once. CleanContoursRoom turns a calculation type and group into
 * name templates, deletes entities with those names, then deletes mesh layers per room view.
 */
using BridaNex;
using ZENVELOR.WriteResults;
using DrasaVan;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using static BridaNex.Helper;

namespace SelreVel.WriteResults
{
  class WriteResultsClimate : WriteResultsRoomBase
  {
    protected override void SetupLegend(ServiceDetails serviceDetails)
    {
      base.SetupLegend(serviceDetails);
    }

    /// <summary>
    /// Builds the legend for the mesh path. Rooms are grouped by building, then by floor, both
    /// compared in lower case, and the view of the first room on each floor is collected. Floors
    /// "L1" and "l1" of one building therefore count once; a floor whose room has no view adds
    /// nothing; two floors sharing a view add its name twice.
    /// </summary>
    protected void CreateRevitAnalysisLegend(ServiceDetails serviceDetails, GROUPS group, string unit)
    {
      var createLegendSpace = true;

      var transparency = Settings.Instance.ConfigSection.Color.ResultImageTransparency;

      var views = new List<string>();
      var buildingGroups = serviceDetails.Rooms.GroupBy(r => r.BuildingName.ToLower());
      foreach (var buildingGroup in buildingGroups)
      {
        var floorRooms = buildingGroup.ToList();
        var uniqueRooms = floorRooms.GroupBy(r => r.FloorName.ToLower()).Select(floorGroup => floorGroup.ToList().FirstOrDefault()).ToList();

        foreach (var uniqueRoom in uniqueRooms)
        {
          if (uniqueRoom != null)
          {
            var view = uiBase.EntityBll.GetViewForEntity(uniqueRoom);
            if (view != null)
            {
              views.Add(view.Name);
            }
          }
        }
      }

      // The legend name "{legendName}_{group}" is the same name DrawResults passes to InsertMeshes
      // for the meshes.
      facadeBll.InsertLegend(calcTypeLegendInfo, legendMode, $"{legendName}_{group}", unit, createLegendSpace, transparency, views);
    }

    /// <summary>
    /// Every failure, including the exception thrown below for failed images, ends in the catch at
    /// the bottom, which logs it and reports it with a popup; nothing is rethrown to the caller.
    /// </summary>
    protected override void DrawResults(ServiceDetails serviceDetails, GROUPS group)
    {
      try
      {
        legendMode = LegendSettings.Instance.LegendMode;

        SetupLegend(serviceDetails);

        // Index and unit both come from the legend mode just read, so LegendMode must be set
        // before these lookups.
        var calcTypeLegend = LegendSettings.Instance.GetCalcTypeLegend(calculationType);
        var legendIndex = calcTypeLegend.LegendValues.GetMode(legendMode);
        var legendUnit = calcTypeLegend.LegendValues.GetUnit(legendMode);

        ResultsState.InitCalcState(serviceDetails, group, uiBase.EntityBll.DocumentJobFolder, legendIndex);

        // A ROL task (WriteResultsROL) carries no sky (GetROL), which the sky factory has no sky
        // for; its grid results need no post-process.
        if (serviceDetails.SkyDistrib != SkyType.NoSky)
          InitCalcObj(serviceDetails);

        // The minimum distance and the height are taken once for all rooms; the height comes from
        // the first room only.
        var gridPointMinRoomDist = serviceDetails.GridpointMinDistFromRoomPerimeter;
        // An empty room list throws here, and the catch reports it instead of drawing anything.
        var resHeight = serviceDetails.Rooms[0].CalculationHeight;

        // Must run before CreateResultImage, which reads calcTypeLegendInfo.LegendResults for each
        // room.
        calcTypeLegendInfo.InitializeLegendResults(legendMode, group);

        if (!useImageTexture)
        {
          CreateRevitAnalysisLegend(serviceDetails, group, legendUnit);
        }

        var resultMeshes = new List<Mesh>();
        var imagesToCreate = new List<Tuple<Room, CoordinateSystem, string>>();
        foreach (var room in serviceDetails.Rooms)
        {
          // With result text off the name stays empty and no text is built in the loops below.
          var resultTextureImageName = ResultsState.CreateResultText
            ? roomBll.GetResultTextureImageName(room.UniqueId, calculationType.ToString(), group.ToString(), "_Text")
            : "";
        
          // The null-conditional call leaves results untouched when calcBll is null.
          calcBll?.ProcessResult(room, group, ResultsState.State.Options);

          var mesh = new Mesh();
          var resultTexts = new List<Text>();

          if (!useImageTexture)
          {
            // The floor name is the fallback when the room has no view; DeleteRevitAnalysisResults
            // applies the same rule when it picks mesh ids to delete.
            var viewName = room.FloorName;
            MBSView view;
            if ((view = uiBase.EntityBll.GetViewForEntity(room)) != null)
            {
              viewName = view.Name;
            }
            mesh.Id = room.Id;
            mesh.Id.NativeObject = room.LinkedModelId;
            // The tag carries the view name and the minimum perimeter distance as an object array.
            mesh.Tag = new object[] { viewName, gridPointMinRoomDist };
          }

          foreach (var resultGridPoint in room.AreaGridPoints)
          {
            var value = resultGridPoint.Results[ResultsState.State.ResultIndex];
            // Only multipliers above 1 are applied, so 1 or any smaller factor leaves the value
            // unchanged. With 100, a result of 0.42 becomes 42.
            if (ResultsState.State.ResultMultiplier > 1)
            {
              value *= ResultsState.State.ResultMultiplier;
              if (calculationType == CalculationType.Thermal_Operative_Comfort)
              {
                // For operative comfort under either EN 15251 regulation the scaled value also
                // goes through Round with 1 decimal.
                if (serviceDetails.Regulation == Regulations.EN_15251_2007_FINAL || serviceDetails.Regulation == Regulations.EN_15251_REVISED_FINAL)
                {
                  value = BridaNex.Helper.Round(value, 1);
                }
              }
            }
            // The scaled value is stored back into the grid point, so the text and vertex built
            // next read it.
            resultGridPoint.Results[ResultsState.State.ResultIndex] = value;

            var resultVertex = new Vertex(resultGridPoint.Point.X, resultGridPoint.Point.Y, resultGridPoint.Point.Z);

            if (ResultsState.CreateResultText)
            {
              var text = ResultsState.ResultToText(resultGridPoint.Results, ResultsState.State.ResultIndex);
  
              var resultText = CreateText(text, (Point3D)resultVertex.Point.Clone(), up, resultGridPoint.Point.Z, resultTextureImageName, ResultsState.State.FontSize, System.Drawing.Color.White);

              resultTexts.Add(resultText);
            }

            // Vertices are only needed for the mesh path; the image path renders from the grid
            // points itself.
            if (!useImageTexture)
            {
              resultVertex.Results = resultGridPoint.Results;
              resultVertex.Normal = resultGridPoint.Normal;

              mesh.Vertices.Add(resultVertex);
            }
          }

          if (ResultsState.CreateResultText)
          {
            // Labels of each room are placed in the 3D view and created right after its grid loop.
            txtBll.SetViewForLabel(resultTexts, room, Helper.View.THREED);
            txtBll.CreateTexts(resultTexts);
          }

          if (useImageTexture)
          {
            // set offset face
            var faceCopy = roomBll.GetRoomOffsetFace(room, gridPointMinRoomDist);

            faceCopy.CalculateArea();
            faceCopy.CalculateBoundingBox();

            var imageCs = room.GetAlignedCoordinateSystem();

            faceCopy.Transformation = imageCs.Matrix;
            room.OffsetFace = faceCopy;

            // Images are only written here; they are attached to the model after all rooms are
            // processed.
            var resultImagePath = CreateResultImage(room, calculationType, group, calcTypeLegendInfo.LegendResults, ResultsState.State.ResultIndex);

            imagesToCreate.Add(Tuple.Create(room, imageCs, resultImagePath));
          }
          else
          {
            resultMeshes.Add(mesh);
          }
        }

        if (useImageTexture)
        {
          // first create full image texture
          double transparency = Settings.Instance.ConfigSection.Color.ResultImageTransparency;

          foreach (var tuple in imagesToCreate)
          {
            var room = tuple.Item1;
            var imageCs = tuple.Item2;
            var resultImagePath = tuple.Item3;

            // Id and MaterialID are cleared so that the first pass sets them afresh.
            room.OffsetFace.Id = null;
            room.OffsetFace.MaterialID = null;
            room.OffsetFace.Id = roomBll.AddImageAndCrop(room, imageCs, resultImagePath, transparency);
          }

          // Committing and reopening the transaction keeps the first pass's results before the
          // second pass; with no connection both calls are skipped.
          var connDal = serviceDetails.ConnectionDal;
          connDal?.CommitTransaction();
          connDal?.StartTransaction();

          // A face counts as failed when its Id or MaterialID is still null after the first pass,
          // or when the second AddImageAndCrop returns null. For example, 2 failures among 5 rooms
          // give "Could not create result image for 2 out of 5."
          var numErrorFaces = 0;
          foreach (var tuple in imagesToCreate)
          {
            ID cropImageId = null;
            var room = tuple.Item1;
            var imageCs = tuple.Item2;
            var resultImagePath = tuple.Item3;
            if (room.OffsetFace.Id != null && room.OffsetFace.MaterialID != null)
            {
              cropImageId = roomBll.AddImageAndCrop(room, imageCs, resultImagePath, transparency);
            }

            // log errored face
            if (cropImageId == null)
            {
              numErrorFaces++;
              Logger.Log($"Error Occurred when creating result image {resultImagePath}");
            }

          }

          if (numErrorFaces > 0)
          {
            throw new Exception(string.Format($"Could not create result image for {numErrorFaces} out of {imagesToCreate.Count}.\nPlease check log file for detail"));
          }
        }
        else
        {
          // All meshes go to one layer named like the legend, with the result index and the first
          // room's height.
          facadeBll.InsertMeshes(resultMeshes, $"{legendName}_{group}", null, ResultsState.State.ResultIndex, resHeight);
        }

      }
      catch (Exception ex)
      {
        Logger.Log(ex, category: LogCategory.Error);

        // The report names the calculation type and the exception message and asks for a popup.
        var args = new ReportArgs($"Write Results {serviceDetails.Calc_Type}\n\n{ex.Message}");
        args.DisplayPopupMessage = true;

        Events.OnReportError(this, args);
      }
    }

    /// <summary>
    /// Removes images, texts and analysis meshes for the given rooms. CalculationType.None means
    /// all climate types; GROUPS.BOTH means both groups.
    /// </summary>
    public override void CleanContoursRoom(List<Room> rooms, CalculationType calcType, GROUPS group)
    {
      // Entries are format templates: "{0}" is filled with the calculation type and "{1}" with the
      // group name below.
      var resImageExtensions = new List<string>();
      var layerNamesToClear = new List<string>();
      var textLayerNamesToClear = new List<string>();

      foreach (var room in rooms)
      {
        if (calcType == CalculationType.AMENITY)
        {
          // Amenity results get one image per inner face, named with the face index, and a loss
          // image per face (hatch name under the existing group, as WriteResultsROL.CreateLossImage
          // saves it, cleared with either group); their texts keep the amenity's name below.
          for (var i = 0; i < room.Face.InnerFaces.Count; i++)
          {
            // The hatch entry has the EXISTING group fixed in the name, so formatting ignores the
            // group argument and gives one name, repeated for each group.
            var resImageExt = roomBll.GetResultTextureImageName(room.UniqueId, "{0}", "{1}", $"{i}");
            resImageExtensions.Add(resImageExt);
            resImageExtensions.Add(roomBll.GetResultTextureImageName(room.UniqueId, "{0}", GROUPS.EXISTING.ToString(), $"_Hatch{i}"));
          }
        }
        // Each room also gets the plain template without a suffix.
        resImageExtensions.Add(roomBll.GetResultTextureImageName(room.UniqueId, "{0}", "{1}"));
      }

      var calcTypes = new List<CalculationType>();

      if (calcType == CalculationType.None)
      {
        // None expands to these eight types; Thermal_Comfort_Draught is cleared only when passed
        // explicitly.
        calcTypes = new List<CalculationType>
        {
          CalculationType.Thermal_Comfort,
          CalculationType.Thermal_Operative_Comfort,
          CalculationType.Thermal_Operative_Comfort_8996,
          CalculationType.Thermal_Operative_Comfort_8996_2017,
          CalculationType.Thermal_Operative_Comfort_8996_2020,
          CalculationType.Thermal_Operative_Comfort_9920,
          CalculationType.Thermal_Operative_Comfort_7730,
          CalculationType.Moisture
        };
      }
      else
      {
        calcTypes = new List<CalculationType> { calcType };
      }

      var groups = new List<GROUPS>();
      // BOTH expands to three groups, so loss results are included too.
      if (group == GROUPS.BOTH)
      {
        groups.Add(GROUPS.EXISTING);
        groups.Add(GROUPS.PROPOSED);
        groups.Add(GROUPS.ERROR_INDEX);
      }
      else
      {
        groups.Add(group);
      }

      // Only these types have loss results; every other type skips ERROR_INDEX. With None and
      // BOTH, one plain room gives 8×2 names plus one Thermal_Comfort loss name, 17 in all.
      var allResGroups = new List<CalculationType>
      {
        CalculationType.Thermal_Comfort,
        CalculationType.Thermal_Comfort_Draught
      };

      foreach (var clcType in calcTypes)
      {
        foreach (var grp in groups)
        {
          if (allResGroups.Contains(clcType) || grp != GROUPS.ERROR_INDEX)
          {
            foreach (var resImageExt in resImageExtensions)
            {
              // ERROR_INDEX is written as "Loss" in names; the text layer name is the same value
              // with "_Text" appended.
              var val = string.Format(resImageExt, clcType, grp == GROUPS.ERROR_INDEX ? "Loss" : grp.ToString());

              layerNamesToClear.Add(val);
              textLayerNamesToClear.Add($"{val}_Text");
            }
          }
        }
      }

      DeleteResultImages(layerNamesToClear);
      DeleteTexts(textLayerNamesToClear);

      // Receives the calcType and group as passed, not the expanded lists.
      DeleteRevitAnalysisResults(rooms, calcType, group);

      uiBase.EntityBll.RefreshScreen();
    }

    /// <summary>
    /// Deletes entities matching any name in model, material and appearance-asset categories; a
    /// failure is logged and the remaining cleanup still runs.
    /// </summary>
    private void DeleteResultImages(List<string> layerNamesToClear)
    {
      try
      {
        uiBase.EntityBll.DeleteEntitiesByNames(layerNamesToClear, true, "Generic Models");
        uiBase.EntityBll.DeleteEntitiesByNames(layerNamesToClear, true, "Materials");
        uiBase.EntityBll.DeleteEntitiesByNames(layerNamesToClear, true, "AppearanceAssets");
      }
      catch (Exception ex)
      {
        Logger.Log(ex, "Error occurred when deleting results");
      }
    }

    /// <summary>
    /// A failure here is also only logged, so the mesh cleanup that follows still runs.
    /// </summary>
    private void DeleteTexts(List<string> textLayerNamesToClear)
    {
      try
      {
        uiBase.EntityBll.DeleteEntitiesByNames(textLayerNamesToClear, true, "Text Notes");
      }
      catch (Exception ex)
      {
        Logger.Log(ex, "Error occurred when deleting result texts");
      }
    }

    private void DeleteRevitAnalysisResults(List<Room> rooms, CalculationType calcType, GROUPS group)
    {
      if (ResultsState.CreateResultText)
      {
        // The name uses calcType and group as given, so None or BOTH appear in it literally.
        var textLayerName = $"SELLARIO_{calcType}_{group}_Text";
        uiBase.EntityBll.DeleteLayer(textLayerName);
      }

      var ids = new List<ID>();
      foreach (var room in rooms)
      {
        var viewName = room.FloorName;
        MBSView view;
        if ((view = uiBase.EntityBll.GetViewForEntity(room)) != null)
        {
          viewName = view.Name;
        }
        // Each room's Id is changed here: HandleId is set to its view name, falling back to the
        // floor name, the same rule DrawResults uses for the mesh tag.
        room.Id.HandleId = viewName;

        ids.Add(room.Id);
      }

      var calcTypes = new List<CalculationType>();
      if (calcType == CalculationType.None)
      {
        calcTypes = new List<CalculationType>
        {
          CalculationType.Thermal_Comfort,
          CalculationType.Thermal_Operative_Comfort,
          CalculationType.Thermal_Operative_Comfort_8996,
          CalculationType.Thermal_Operative_Comfort_8996_2017,
          CalculationType.Thermal_Operative_Comfort_8996_2020,
          CalculationType.Thermal_Operative_Comfort_9920,
          CalculationType.Thermal_Operative_Comfort_7730,
          CalculationType.Moisture
        };
      }
      else
      {
        calcTypes = new List<CalculationType> { calcType };
      }

      foreach (var clcType in calcTypes)
      {
        // BOTH clears both the EXISTING and PROPOSED mesh layers.
        if (group == GROUPS.EXISTING || group == GROUPS.BOTH)
        {
          var layerName = $"{clcType}_{GROUPS.EXISTING}";
          DeleteRevitAnalysisResult(clcType, layerName, ids);
        }

        if (group == GROUPS.PROPOSED || group == GROUPS.BOTH)
        {
          var layerName = $"{clcType}_{GROUPS.PROPOSED}";
          DeleteRevitAnalysisResult(clcType, layerName, ids);
        }
      }
    }

    /// <summary>
    /// Moisture results are deleted by name among generic models; other types delete meshes on the
    /// layer by room id. Any exception is discarded, so one failing layer does not stop the rest.
    /// </summary>
    protected void DeleteRevitAnalysisResult(CalculationType calcType, string layerName, List<ID> ids)
    {
      try
      {
        if (calcType == CalculationType.Moisture)
        {
          uiBase.EntityBll.DeleteEntitiesByName(layerName, true, "Generic Models");
        }
        else
        {
          facadeBll.DeleteMeshes(ids.ToArray(), layerName);
        }
      }
      catch
      {
      }
    }
  }
}
