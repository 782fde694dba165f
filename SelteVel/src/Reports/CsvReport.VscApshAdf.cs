/*
 * Builds report rows for several daylight and sunlight calculations: VSC per window, annual and
 * winter sunlight per window with optional room rows, ADF per window with a room total row, and a
 * combined per-room summary. Every row is assembled by StartCurrentDataRow, then AddEntityID and
 * AddDataToColumn calls keyed by column number, then AppendCurrentDataRow. Result objects come
 * from CalculationResults.GetInstance for one calculation type, the TALDETEC regulation and
 * "meter", and each instance is fetched once per method and reused for every window or room. The
 * VSC, sunlight and ADF methods group their input by building and then by floor and pass running
 * counters to GetName; CreateSummary walks rooms in list order.
 */
using BridaNex;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using static BridaNex.Helper;

namespace SelteVel.Reports
{
	public partial class CsvReport : CsvBase
	{
		private void CreateVSC(List<Window> wins)
    {
	    ResultDetails? resultDetails = null;
	    const CalculationType calcType = CalculationType.VSC;
	    const Regulations regType = Regulations.TALDETEC;
	    // One results instance serves every window in the loop below, so lookups for different
	    // windows share it.
	    var calcResults = CalculationResults.GetInstance(calcType, regType, "meter");

			// LINQ GroupBy keeps the order in which each key first appears and the order of
			// elements inside each group. Windows of one building are therefore written together
			// even when they are spread through the list, and keep their input order.
			foreach (var buildingWindows in wins.GroupBy(groupWindowsByBuildingName))
      {
        // buildingIndex and floorIndex count the rows written in each group and are passed to GetName. That lets the
        // first row of a building or floor be told apart from the rows after it.
        var buildingIndex = 0;
        foreach (var floorWindows in buildingWindows.ToList().GroupBy(groupWindowsByFloorName))
        {
          // floorIndex restarts for every floor group, while buildingIndex keeps counting across
          // all floors of one building. For a building with two floors of two written windows
          // each, floorIndex runs 0,1,0,1 and buildingIndex runs 0,1,2,3.
          var floorIndex = 0;
          var windows = floorWindows.ToList();
          for (var windowIndex = 0; windowIndex < windows.Count; windowIndex++)
          {
            var window = windows[windowIndex];
            var room = window.Room;

            // Windows with no result are skipped and write no row. They also leave floorIndex and buildingIndex where
            // they are, so the next written window is treated as if it came first.
            resultDetails = calcResults.GetResultDetails(window, SelfTest);
            if (resultDetails == null)
              continue;

            StartCurrentDataRow();

            AddEntityID(13, window.Id);
            // A window without a room takes its building and floor names from the window itself,
            // and the four room columns get the text "No Room".
            AddDataToColumn(1, GetName(buildingIndex, room == null ? window.BuildingName : room.BuildingName));
            AddDataToColumn(2, GetName(floorIndex, room == null ? window.FloorName : room.FloorName));
            AddDataToColumn(3, room == null ? "No Room" : room.Name);
            AddDataToColumn(4, room == null ? "No Room" : room.Description);
            AddDataToColumn(5, room == null ? "No Room" : room.PropertyType);
            AddDataToColumn(6, room == null ? "No Room" : room.RoomType);
            AddDataToColumn(7, window.Name);
            AddDataToColumn(8, window.Description);

            // CreateString is given 0 and a fallback text each time. Existing and proposed values
            // use "N/R" with the report's number format, and the ratio uses "N/A" with an empty
            // format string.
            AddDataToColumn(600, CreateString(resultDetails.Existing, 0, "N/R", format));
            AddDataToColumn(601, CreateString(resultDetails.Proposed, 0, "N/R", format));
            AddDataToColumn(602, CreateString(resultDetails.Ratio, 0, "N/A", ""));
            AddDataToColumn(604, resultDetails.YesOrNoText);

            AddDataToColumn(9, window.GetOrientationInfo(true,true,true));

            AddCalculationInfo(resultDetails, 606, 607, 608);

            AppendCurrentDataRow();
            // The counters move only after a row has been appended, which is why the skipped
            // windows above do not advance them.
            floorIndex++;
            buildingIndex++;
          }
        }
      }
    }

		/// <summary>
		/// Writes one row per window with annual results in columns 700 to 708 and winter results
		/// in 1000 to 1009, then an optional room row. Unlike CreateVSC, no window is skipped. The
		/// method is virtual, so a derived report can replace it.
		/// </summary>
		protected virtual void CreateAPSH(List<Window> wins)
		{
			// Both settings are read once before the loops, so one run uses the same north-face
			// and room-row choices for every window.
			var ignNorthFace = ProjectDetails.Instance.IgnoreNorthFace;
			var calcRoomSunlights = ReportSettings.Instance.CalcRoomSunlights;

			var format = this.format;
			PSHResultDetails? resultAPSH = null, resultAPSW = null;
			const Regulations regType = Regulations.TALDETEC;
			var calcResultsAPSH = CalculationResults.GetInstance(CalculationType.APSH, regType, "meter");
			var calcResultsAPSW = CalculationResults.GetInstance(CalculationType.WPSH, regType, "meter");
			var northFace = false;
			foreach (var buildingWindows in wins.GroupBy(groupWindowsByBuildingName))
			{
				var buildingIndex = 0;
				foreach (var floorWindows in buildingWindows.ToList().GroupBy(groupWindowsByFloorName))
				{
					var floorIndex = 0;
					var windows = floorWindows.ToList();
					for (var windowIndex = 0; windowIndex < windows.Count; windowIndex++)
					{
						var window = windows[windowIndex];
						var room = window.Room;
						// northFace is true only when the project ignores north faces and this
						// window faces north. In that case columns 704 and 1004 show "North",
						// criteria and column 710 are blank, and the flag is passed into
						// CreateAPSHString for the ratio and loss.
						northFace = ignNorthFace && window.IsNorthFacing;

						StartCurrentDataRow();

						AddEntityID(13, window.Id);
						AddDataToColumn(1, GetName(buildingIndex, room == null ? window.BuildingName : room.BuildingName));
						AddDataToColumn(2, GetName(floorIndex, room == null ? window.FloorName : room.FloorName));
						AddDataToColumn(3, room == null ? "No Room" : room.Name);
						AddDataToColumn(4, room == null ? "No Room" : room.Description);
						AddDataToColumn(5, room == null ? "No Room" : room.PropertyType);
						AddDataToColumn(6, room == null ? "No Room" : room.RoomType);
						AddDataToColumn(7, window.Name);
						AddDataToColumn(8, window.Description);
						AddDataToColumn(9, window.GetOrientationInfo(true, true, true));

						// Each window is looked up in two calculators. The annual results fill 700
						// to 704 and the winter results fill the same offsets plus 300, from 1000
						// to 1004.
						resultAPSH = calcResultsAPSH.GetResultDetails(window, SelfTest) as PSHResultDetails;
						AddDataToColumn(700, CreateString(resultAPSH!.Existing, 0, "N/R", format));
						AddDataToColumn(701, CreateString(resultAPSH!.Proposed, 0, "N/R", format));
						AddDataToColumn(702, CreateAPSHString(northFace, resultAPSH!.Ratio, 0, "N/A", ""));
						AddDataToColumn(704, northFace ? "North" : resultAPSH!.YesOrNoText);

						resultAPSW = calcResultsAPSW.GetResultDetails(window, SelfTest) as PSHResultDetails;
						AddDataToColumn(1000, CreateString(resultAPSW!.Existing, 0, "N/R", format));
						AddDataToColumn(1001, CreateString(resultAPSW!.Proposed, 0, "N/R", format));
						AddDataToColumn(1002, CreateAPSHString(northFace, resultAPSW!.Ratio, 0, "N/A", ""));
						AddDataToColumn(1004, northFace ? "North" : resultAPSW!.YesOrNoText);


						AddDataToColumn(706, string.Format(" {0}", resultAPSH!.CalcDateTime)); // to prevent displaying the date in general format
						AddDataToColumn(707, resultAPSH!.Version);
						AddDataToColumn(708, resultAPSH!.CalcMethod);

						// For a window that is not north-facing, a negative existing or proposed
						// value gives "N/A". For example, Existing -1 and Proposed 20 gives "N/A",
						// but the same values on a north-facing window skip this test and go to
						// CreateAPSHString with northFace true, a threshold of -100 and "N/A".
						AddDataToColumn(705, !northFace && (resultAPSH.Existing < 0 || resultAPSH.Proposed < 0) ? "N/A" : CreateAPSHString(northFace, resultAPSH.AnnualLoss, -100, "N/A"));

						AddDataToColumn(709, northFace ? "" : resultAPSH.PassingCriteria);
						AddDataToColumn(1009, northFace ? "" : resultAPSW.PassingCriteria);

						// "YES" needs PassOrFail equal to 1 in both the annual and the winter
						// result. Annual 1 with winter 0 gives "NO", and a north-facing window
						// gives an empty cell.
						AddDataToColumn(710, northFace ? "" :
											 resultAPSH.PassOrFail == 1 && resultAPSW.PassOrFail == 1 ? "YES" : "NO");

						AppendCurrentDataRow();

						if (calcRoomSunlights)
						{
							// The room summary row is written after the last window of each room
							// in this floor group. Either this is the last window, or the next
							// window has a room with a different UniqueId. Windows of one room
							// must sit next to each other, or the room gets more than one summary
							// row. A next window with no room ends the room too.
							if ((windowIndex == windows.Count - 1 && room != null) || // handles last window index
								(room != null && (windows[windowIndex + 1].Room == null || room.IsUniqueIdNotSameAs(windows[windowIndex + 1].Room!.UniqueId))))
							{
								// The room row carries only the room's entity id and columns 5000
								// to 5109, so the name and description columns 1 to 9 stay unset
								// on it.
								StartCurrentDataRow();

								// A room counts as north-facing only when every one of its windows
								// does. One non-north window makes the room row show full results,
								// even though its north-facing windows show "North" on their own
								// rows.
								var northRoomFace = ignNorthFace && AreAllWindowsInRoomNorthFacing(room);
								// Sunlight hours in 5000/5001 and 5100/5101 come from the room's
								// own properties. Ratio, loss, criteria and pass fields come from
								// the room's results in the two calculators.
								var sunlightAnnualEx = room.SunlightAnnualEx;
								var sunlightAnnualPr = room.SunlightAnnualPr;
								var resultRoomAPSH = calcResultsAPSH.GetResultDetails(room, SelfTest) as PSHResultDetails;

								AddEntityID(13, room.Id);
								AddDataToColumn(5000, CreateAPSHString(northRoomFace, sunlightAnnualEx, 0, "N/R", format));
								AddDataToColumn(5001, CreateAPSHString(northRoomFace, sunlightAnnualPr, 0, "N/R", format));

								var sunlightWinterEx = room.SunlightWinterEx;
								var sunlightWinterPr = room.SunlightWinterPr;
								var resultRoomAPSW = calcResultsAPSW.GetResultDetails(room, SelfTest) as PSHResultDetails;

								AddDataToColumn(5100, CreateAPSHString(northRoomFace, sunlightWinterEx, 0, "N/R", format));
								AddDataToColumn(5101, CreateAPSHString(northRoomFace, sunlightWinterPr, 0, "N/R", format));

								AddDataToColumn(5002, CreateAPSHString(northRoomFace, resultRoomAPSH!.Ratio, 0, "N/A", ""));
								// This applies the same "N/A" rule as column 705, but to the
								// room's annual result and the room-level north flag.
								AddDataToColumn(5005, !northRoomFace && (resultRoomAPSH.Existing < 0 || resultRoomAPSH.Proposed < 0) ? "N/A" : CreateAPSHString(northRoomFace, resultRoomAPSH.AnnualLoss, -100, "N/A"));
								AddDataToColumn(5009, northRoomFace ? "" : resultRoomAPSH!.PassingCriteria);
								AddDataToColumn(5004, northRoomFace ? "" : resultRoomAPSH!.YesOrNoText);

								AddDataToColumn(5102, CreateAPSHString(northRoomFace, resultRoomAPSW!.Ratio, 0, "N/A", ""));
								AddDataToColumn(5109, northRoomFace ? "" : resultRoomAPSW!.PassingCriteria);
								AddDataToColumn(5104, northRoomFace ? "" : resultRoomAPSW!.YesOrNoText);

								AddDataToColumn(5010, northRoomFace ? "" :
													 resultRoomAPSH.PassOrFail == 1 && resultRoomAPSW.PassOrFail == 1 ? "YES" : "NO");

								AppendCurrentDataRow();

							}
						}
						// The counters advance once per window; room rows do not count, so the
						// window after a room row gets the next index as if no row had been added.
						floorIndex++;
						buildingIndex++;
					}
				}
			}
		}

  /// <summary>
  /// Writes one or two rows per window of each room, then a room row with the rounded ADF totals,
  /// the required ADF, the ratio and a pass/fail cell. Rooms are grouped by building and floor in
  /// the same way windows are grouped in CreateVSC.
  /// </summary>
  private void CreateADF(List<Room> rooms)
    {
      // The totals are declared outside the loops. They add up the windows of one room and are set
      // back to zero after that room's total row, so each room starts from zero.
      double existingSum = 0;
      double proposedSum = 0;
      double requiredADF = 0;
      const CalculationType type = CalculationType.ADF;
      const Regulations regType = Regulations.TALDETEC;
      ADFResultDetails resultDetails;
      var calcResults = CalculationResults.GetInstance(type, regType, "meter");
      // The configured method is read once and passed to each window's ADFCalcMethod, which gives
      // that window's own method.
      var adfMethodGlobal = Settings.Instance.ConfigSection.Calculation.ADFCalcMethod;
      foreach (var buildingRooms in rooms.GroupBy(groupRoomsByBuildingName))
      {
        var buildingIndex = 0;
        // Grouping Rooms
        foreach (var floorRooms in buildingRooms.ToList().GroupBy(groupRoomsByFloorName))
        {
          var floorIndex = 0;
          var roomsList = floorRooms.ToList();
          // Every room gets a total row, including a room with no windows. That row then shows
          // totals of 0 and a ratio of 0, and the counters are not advanced for it.
          for (var idx = 0; idx < roomsList.Count; idx++)
          {
            var room = roomsList[idx];
            for (var i = 0; i < room.Windows.Count; i++)
            {
              var window = room.Windows[i];
              resultDetails = (calcResults.GetResults(window) as ADFResultDetails)!;
              var adfMethod = window.ADFCalcMethod(adfMethodGlobal);
              // Only TALDETEC_1987 sets fullCalculationRequired, and the flag changes only columns
              // 417 and 421.
              var fullCalculationRequired = adfMethod == ADFCalculationMethod.TALDETEC_1987;
              StartCurrentDataRow();
              // A window with a below part writes a "-L" row with the below values, then starts a
              // fresh row for the "-U" part. For example, W1 with BelowArea 0.5 gives rows "W1-L"
              // and "W1-U", while BelowArea 0 gives one row "W1".
              if (window.BelowArea > 0)
              {
                AddEntityID(13, room.Id);
                AddDataToColumn(1, GetName(buildingIndex, room.BuildingName));
                AddDataToColumn(2, GetName(floorIndex, room.FloorName));
                AddDataToColumn(3, room.Name);
                AddDataToColumn(4, room.Description);
                AddDataToColumn(5, room.PropertyType);
                AddDataToColumn(6, room.RoomType);
                AddDataToColumn(7, window.Name + "-L");
                AddDataToColumn(429, window.GlazingTransmitance.ToString(format));
                AddDataToColumn(431, resultDetails.GlazedAreaBelow.ToString(format));
                AddDataToColumn(432, CreateString(resultDetails.ClearSkyAngleExistingBelow, 0, "N/A", format));
                AddDataToColumn(433, CreateString(resultDetails.ClearSkyAngleProposedBelow, 0, "N/A", format));
                AddDataToColumn(409, resultDetails.TotalRoomSurfaceArea.ToString(format));
                AddDataToColumn(410, resultDetails.AverageSurfaceReflectance.ToString(format));
                // The lower row uses BelowWPFactor and sky components 4 and 5. The upper row uses
                // a fixed "1.00" and components 6 and 7.
                AddDataToColumn(434, resultDetails.BelowWPFactor.ToString(format));
                AddDataToColumn(400, CreateString(resultDetails.ADFExistingBelow, 0, "N/R", format));
                // Only values above zero are added to the totals. A lower existing value of 0.8
                // and an upper one of 1.5 give 2.3, while a zero or negative value leaves the
                // total unchanged.
                if (resultDetails.ADFExistingBelow > 0)
                  existingSum += resultDetails.ADFExistingBelow;
                AddDataToColumn(401, CreateString(resultDetails.ADFProposedBelow, 0, "N/R", format));
                if (resultDetails.ADFProposedBelow > 0)
                  proposedSum += resultDetails.ADFProposedBelow;
                AddDataToColumn(411, window.SkyComponents[4].ToString(format));
                AddDataToColumn(412, window.SkyComponents[5].ToString(format));
                AddDataToColumn(413, adfMethod.ToString());
                AddDataToColumn(414, room.FloorReflectance.ToString(format));
                AddDataToColumn(415, room.CeilingReflectance.ToString(format));
                AddDataToColumn(416, room.WallReflectance.ToString(format));
                // Without the full calculation, column 417 always shows True; with it, the column
                // shows the room's AreaWeightedAvgReflectance. Column 421 is True only when both
                // the full calculation and the exclude-window-area setting hold.
                AddDataToColumn(417, $"{(fullCalculationRequired ? room.AreaWeightedAvgReflectance : true)}");
                AddDataToColumn(421, $"{(fullCalculationRequired && ReportSettings.Instance.TaldetecExcludeWindowArea)}");
                AddDataToColumn(430, window.MaintenanceFactor.ToString());
                AppendCurrentDataRow();
                StartCurrentDataRow();
              }

              AddEntityID(13, room.Id);
              AddDataToColumn(1, GetName(buildingIndex, room.BuildingName));
              AddDataToColumn(2, GetName(floorIndex, room.FloorName));
              AddDataToColumn(3, room.Name);
              AddDataToColumn(4, room.Description);
              AddDataToColumn(5, room.PropertyType);
              AddDataToColumn(6, room.RoomType);
              AddDataToColumn(7, window.BelowArea > 0 ? window.Name + "-U" : window.Name);
              AddDataToColumn(429, window.GlazingTransmitance.ToString(format));
              AddDataToColumn(431, resultDetails.GlazedArea.ToString(format));
              AddDataToColumn(432, CreateString(resultDetails.ClearSkyAngleExisting, 0, "N/A", format));
              AddDataToColumn(433, CreateString(resultDetails.ClearSkyAngleProposed, 0, "N/A", format));
              AddDataToColumn(409, resultDetails.TotalRoomSurfaceArea.ToString(format));
              AddDataToColumn(410, resultDetails.AverageSurfaceReflectance.ToString(format));
              AddDataToColumn(434, "1.00");
              AddDataToColumn(400, CreateString(resultDetails.Existing, 0, "N/R", format));
              if (resultDetails.Existing > 0)
                existingSum += resultDetails.Existing;
              AddDataToColumn(401, CreateString(resultDetails.Proposed, 0, "N/R", format));
              if (resultDetails.Proposed > 0)
                proposedSum += resultDetails.Proposed;

              AddDataToColumn(411, window.SkyComponents[6].ToString(format));
              AddDataToColumn(412, window.SkyComponents[7].ToString(format));
              AddDataToColumn(413, adfMethod.ToString());
              AddDataToColumn(414, room.FloorReflectance.ToString(format));
              AddDataToColumn(415, room.CeilingReflectance.ToString(format));
              AddDataToColumn(416, room.WallReflectance.ToString(format));
              AddDataToColumn(417, $"{(fullCalculationRequired ? room.AreaWeightedAvgReflectance : true)}");
              AddDataToColumn(421, $"{(fullCalculationRequired && ReportSettings.Instance.TaldetecExcludeWindowArea)}");
              AddDataToColumn(430, window.MaintenanceFactor.ToString());
              // Ceiling height and the calculation date, version and method appear only on the
              // upper or single row, not on the "-L" row.
              AddDataToColumn(418, room.CeilingHeight.ToString(format));
              AddDataToColumn(406, string.Format(" {0}", resultDetails.CalcDateTime)); // to prevent displaying the date in general format
              AddDataToColumn(407, resultDetails.Version);
              AddDataToColumn(408, resultDetails.CalcMethod);

              AppendCurrentDataRow();
              // Both counters move once per window after its last row, so the "-L" and "-U" rows
              // of one window pass the same values to GetName.
              buildingIndex++;
              floorIndex++;
            }

            StartCurrentDataRow();

            requiredADF = room.RequiredADF;

            AddEntityID(13, room.Id);

            // The totals are rounded before they are written and before the ratio, so both the
            // cells and the ratio use the rounded values.
            existingSum = Round(existingSum, Settings.Instance.ConfigSection.Calculation.RoundingPrecision);
            proposedSum = Round(proposedSum, Settings.Instance.ConfigSection.Calculation.RoundingPrecision);
            AddDataToColumn(400, existingSum.ToString(format));
            AddDataToColumn(401, proposedSum.ToString(format));
            AddDataToColumn(403, requiredADF.ToString(format));
            // With an existing total of 0, Ratio is not called and the cell shows 0. Otherwise
            // Ratio gets proposed, existing and the configured precision, for example Ratio(2.4,
            // 2.0, precision).
            var percentIncrease = existingSum == 0 ? 0 : Ratio(proposedSum, existingSum, Settings.Instance.ConfigSection.Calculation.RoundingPrecision);
            AddDataToColumn(402, percentIncrease.ToString());
            // A required value of -1 always gives "NO", whatever the proposed total is. A room none of whose windows was
            // calculated (the room's ADF N/R) is judged N/A, as the default sheet judges it.
            AddDataToColumn(404, ((ADFResultDetails)calcResults.GetResults(room)).RoomADFProposed < 0 ? "N/A" : requiredADF != -1 && proposedSum >= requiredADF ? "YES" : "NO");

            AppendCurrentDataRow();

            // This resets both totals for the next room; skipping it would carry one room's ADF
            // into the next room's row.
            existingSum = proposedSum = 0;
          }
        }
      }
    }

    /// <summary>
    /// Writes per-window rows that combine sky components, annual and winter sunlight, ADF and
    /// window areas, then one room row after each room's last window. Rooms are taken in list order
    /// without building or floor grouping, and names are written as stored rather than through
    /// GetName.
    /// </summary>
    private void CreateSummary(List<Room> rooms)
    {
      double existingSum = 0;
      double proposedSum = 0;
      var ignNorthFace = ProjectDetails.Instance.IgnoreNorthFace;
      var adfMethodGlobal = Settings.Instance.ConfigSection.Calculation.ADFCalcMethod;
      const Regulations regType = Regulations.TALDETEC;
      var calcResults = CalculationResults.GetInstance(CalculationType.ADF, regType, "meter");
      foreach (var room in rooms)
      {
        // A room for which HasNoElement holds on its windows writes no rows at all, not even a
        // room row.
        if (room.Windows.HasNoElement())
          continue;

        for (var i = 0; i < room.Windows.Count; i++)
        {
          var window = room.Windows[i];
          // northFace is worked out per window and only affects the four sunlight columns of that
          // window's row.
          var northFace = ignNorthFace && window.IsNorthFacing;
          var resultDetails = (calcResults.GetResults(window) as ADFResultDetails)!;
          var adfMethod = window.ADFCalcMethod(adfMethodGlobal);

          StartCurrentDataRow();
          // A window with a below part gets a "-L" row holding only the lower ADF values and
          // clear-sky angles, as in CreateADF, before its upper or single row.
          if (window.BelowArea > 0)
          {
            AddEntityID(13, room.Id);
            AddDataToColumn(1, room.BuildingName);
            AddDataToColumn(2, room.FloorName);
            AddDataToColumn(3, room.Name);
            AddDataToColumn(4, room.Description);
            AddDataToColumn(5, room.PropertyType);
            AddDataToColumn(6, room.RoomType);
            AddDataToColumn(7, window.Name + "-L");
            AddDataToColumn(400, CreateString(resultDetails.ADFExistingBelow, 0, "N/R", format));
            if (resultDetails.ADFExistingBelow > 0)
              existingSum += resultDetails.ADFExistingBelow;
            AddDataToColumn(401, CreateString(resultDetails.ADFProposedBelow, 0, "N/R", format));
            if (resultDetails.ADFProposedBelow > 0)
              proposedSum += resultDetails.ADFProposedBelow;
            AddDataToColumn(432, CreateString(resultDetails.ClearSkyAngleExistingBelow, 0, "N/A", format));
            AddDataToColumn(433, CreateString(resultDetails.ClearSkyAngleProposedBelow, 0, "N/A", format));
            AppendCurrentDataRow();
            StartCurrentDataRow();
          }

          AddEntityID(13, room.Id);
          AddDataToColumn(1, room.BuildingName);
          AddDataToColumn(2, room.FloorName);
          AddDataToColumn(3, room.Name);
          AddDataToColumn(4, room.Description);
          AddDataToColumn(5, room.PropertyType);
          AddDataToColumn(6, room.RoomType);
          AddDataToColumn(7, window.BelowArea > 0 ? window.Name + "-U" : window.Name);
          // Columns 600 and 601 take sky components 0 and 1 straight from the window, not from a
          // calculator.
          AddDataToColumn(600, CreateString(window.SkyComponents[0], 0, "N/R", format));
          AddDataToColumn(601, CreateString(window.SkyComponents[1], 0, "N/R", format));

          // Columns 200 and 201 are blank on window rows; the room row fills them from the room's
          // lit-area results.
          AddDataToColumn(200, "");
          AddDataToColumn(201, "");

          // The sunlight values here are read from window properties rather than from the annual
          // and winter calculators used in CreateAPSH.
          AddDataToColumn(700, CreateAPSHString(northFace, window.SunlightAnnualExisting, 0, "N/R", format));
          AddDataToColumn(701, CreateAPSHString(northFace, window.SunlightAnnualProposed, 0, "N/R", format));
          AddDataToColumn(1000, CreateAPSHString(northFace, window.SunlightWinterExisting, 0, "N/R", format));
          AddDataToColumn(1001, CreateAPSHString(northFace, window.SunlightWinterProposed, 0, "N/R", format));
          AddDataToColumn(400, CreateString(resultDetails.Existing, 0, "N/R", format));
          if (resultDetails.Existing > 0)
            existingSum += resultDetails.Existing;
          AddDataToColumn(401, CreateString(resultDetails.Proposed, 0, "N/R", format));
          if (resultDetails.Proposed > 0)
            proposedSum += resultDetails.Proposed;
          AddDataToColumn(432, CreateString(resultDetails.ClearSkyAngleExisting, 0, "N/A", format));
          AddDataToColumn(433, CreateString(resultDetails.ClearSkyAngleProposed, 0, "N/A", format));
          // With a below part, the area column shows the upper area as the absolute difference.
          // For example, Area 3.0 and BelowArea 1.2 give 1.8 in 431 and 1.2 in 438; without a
          // below part, 438 shows "0.0".
          AddDataToColumn(431, (window.BelowArea > 0 ? Math.Abs(window.Area - window.BelowArea) : window.Area).ToString(format));
          AddDataToColumn(438, window.BelowArea > 0 ? window.BelowArea.ToString(format) : "0.0");
          AddDataToColumn(9, window.GetOrientationInfo(true,true,true));
          AppendCurrentDataRow();

          // add lit areas ratio calcs
          if (i == room.Windows.Count - 1)
          {
            StartCurrentDataRow();
            AddEntityID(13, room.Id);

            // The first two entries of the room's DD lit-area result go into columns 200 and 201.
            var scresultsArr = room.LitAreas[CalculationType.DD].Result;
            AddDataToColumn(200, CreateString(scresultsArr[0], 0, "N/R", format));
            AddDataToColumn(201, CreateString(scresultsArr[1], 0, "N/R", format));

            var northRoomFace = ignNorthFace && AreAllWindowsInRoomNorthFacing(room);
            AddDataToColumn(5000, CreateAPSHString(northRoomFace, room.SunlightAnnualEx, 0, "N/R", format));
            AddDataToColumn(5001, CreateAPSHString(northRoomFace, room.SunlightAnnualPr, 0, "N/R", format));

            AddDataToColumn(5100, CreateAPSHString(northRoomFace, room.SunlightWinterEx, 0, "N/R", format));
            AddDataToColumn(5101, CreateAPSHString(northRoomFace, room.SunlightWinterPr, 0, "N/R", format));

            // Unlike CreateADF, the totals are written here without rounding and with no ratio or
            // pass/fail cell.
            AddDataToColumn(400, existingSum.ToString(format));
            AddDataToColumn(401, proposedSum.ToString(format));
            AddDataToColumn(420, room.Face.Primeter.ToString(format));
            AddDataToColumn(10, room.Face.Area.ToString(format));
            AddDataToColumn(418, room.CeilingHeight.ToString(format));
            AppendCurrentDataRow();
            // This resets the totals so the next room's row counts only its own windows.
            existingSum = proposedSum = 0;
          }
        }
      }
    }
  }
}
