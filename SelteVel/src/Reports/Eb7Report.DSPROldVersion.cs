/*
 * Builds the results table of an Excel report from a list of rooms, with daylight, direct-sky
 * (DD), ADF and sunlight checks, one sheet row per window, and writes it from the generator's
 * starting row in column A. Rows are collected as RowM objects while rowSets tracks the sheet row
 * each one will land on, so the Excel formulas written into cells can point at their own row and
 * at other rows of the same room. A building opens with a name row and a blank row, and each
 * window takes one row, or two when ADF is calculated and the window has a below area. Room totals
 * go onto the room's last window row, and a blank spacer row follows each room except the one at
 * the last index. After all rows are written in one call, FAIL cells in the pass/fail columns get
 * conditional formats, project tags are replaced and the print area is set; which blocks get
 * filled depends on the calcTypes flags, the room-sunlight setting and the north-face option.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using BridaNex;
using static BridaNex.Helper;
using SelteVel.ReportGenerator;
using System;
using System.Collections.Generic;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;

namespace SelteVel.Reports
{
  internal partial class Eb7Report : ExcelBase
  {
    /// <summary>
    /// dsStartRow returns the first sheet row of the table, the same row the rows are written from.
    /// rooms must hold at least one element because rooms[0] is read before the loop.
    /// </summary>
    private void CreateDSPR_OldVersion(List<Room> rooms, out int dsStartRow)
    {
      int column = 0;

      // First sheet row of the table in column A; it also anchors the conditional formatting
      // ranges and the first building header.
      int iRow = excelGenerator.GetStartingRowNumber("A");
      dsStartRow = iRow;
      // rowSets is the sheet row the next RowM added to rows will occupy. Each rows.Add has a
      // matching increment, so formulas built with rowSets refer to their own row; only the last
      // room's final increment has no row behind it, which the print area allows for.
      int rowSets = iRow;
      // 42 cells per row cover columns A to AP; index 41 (AP) holds the room's required ADF.
      int rowCount = 42;

      List<RowM> rows = new List<ReportGenerator.RowM>();
      RowM newRow = new ReportGenerator.RowM(rowCount);
      List<CellM> cells = newRow.Cells;

      // A header is written whenever a room's building differs from the previous room's, so rooms
      // are expected to arrive grouped by building; a building that comes back later gets a second
      // header.
      string currentBuilding = rooms[0].BuildingName;
      // Number of sheet rows used by the current room's windows, so the ADF totals can sum over
      // exactly those rows; reset after each room.
      int rowsWithDiffADFFormat = 0;

      // Registers the same Calibri 11 font that the building name cell sets through SetFonts with
      // matching arguments.
      excelGenerator.InsertFont("Calibri", 11, true, false, "FF000000");

      // Settings are read once here and reused for every room and window.
      bool ignoreNorthFace = ProjectDetails.Instance.IgnoreNorthFace;
      bool calcSunlight = ReportSettings.Instance.CalcRoomSunlights;
      var imageFormat = Settings.Instance.ConfigSection.Calculation.ImageFormat;
      var adfCalcMethod = Settings.Instance.ConfigSection.Calculation.ADFCalcMethod;

      // Results are fetched once per calculation type before the loop. All types are requested
      // in meters.
      CalculationResults daylightResults = CalculationResults.GetInstance(CalculationType.Daylight, Regulations.Part2010, "meter");
      CalculationResults sunlightResults = CalculationResults.GetInstance(CalculationType.Sunlight, Regulations.Part2010, "meter");
      // Only the PassTarget of this result set is used, as the threshold for the second proposed
      // sunlight column in the sunlight pass formulas.
      CalculationResults sunlightResults2023 = CalculationResults.GetInstance(CalculationType.Sunlight2023, Regulations.Part2010, "meter");
      CalculationResults dirSkyResults = CalculationResults.GetInstance(CalculationType.DirectSky, Regulations.Part2010, "meter");
      CalculationResults adfResults = CalculationResults.GetInstance(CalculationType.ADF, Regulations.Part2010, "meter");

      for (int r = 0; r < rooms.Count; r++)
      {
        Room room = rooms[r];

        // A room without windows adds no header, rows or spacer, and it does not trigger a
        // building header either.
        if (room.Windows.HasNoElement()) continue;

        // rowSets equals iRow only before anything has been added, so the first room with windows
        // always gets a header.
        if (!currentBuilding.Equals(room.BuildingName) || rowSets == iRow)
        {
          newRow = new ReportGenerator.RowM(rowCount);
          cells = newRow.Cells;

          // Building name goes in column A of the header row; the rest of the row only carries the
          // column borders.
          cells[0].Content = room.BuildingName;
          cells[0].Format.HorizontalAlign = HorizontalStyles.Left;
          cells[0].Format.SetFonts("Calibri", 11, true, false, "FF000000");

          // The same thin-border, centred format goes on columns D, H, J, O, Q, W, Z, AG and AN in
          // every kind of row, so the column lines run unbroken down the table.
          cells[3].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
            "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
          cells[7].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
            "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
          cells[9].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
            "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
          cells[14].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
            "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
          cells[16].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
            "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
          cells[22].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
            "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
          cells[25].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
             "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
          cells[32].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
             "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
          cells[39].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
             "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);

          rows.Add(newRow);

          // Blank row under the building name, carrying only the column borders.
          newRow = new ReportGenerator.RowM(rowCount);
          cells = newRow.Cells;

          cells[3].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
            "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
          cells[7].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
            "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
          cells[9].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
            "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
          cells[14].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
            "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
          cells[16].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
            "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
          cells[22].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
            "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
          cells[25].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
            "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
          cells[32].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
            "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
          cells[39].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
            "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);

          rows.Add(newRow);

          // Two rows were added, the name row and the blank row.
          rowSets += 2;
          currentBuilding = room.BuildingName;
        }

        for (int w = 0; w < room.Windows.Count; w++)
        {
          Window window = room.Windows[w];

          newRow = new ReportGenerator.RowM(rowCount);
          cells = newRow.Cells;

          // Floor, room name and room type go only on the first window's row; later rows leave A,
          // B and D empty, which the formula in column Z relies on.
          if (w == 0)
          {
            cells[0].Content = room.FloorName;
            cells[0].Format.HorizontalAlign = HorizontalStyles.Left;
            cells[1].Content = room.Name;
            cells[3].Content = room.RoomType;
          }

          if (calcTypes[(int)CalculationType.Daylight])
          {
            // A negative sky component means no value is needed and is shown as N/R instead of a
            // number.
            if (window.SkyComponents[0] < 0)
            {
              cells[04].Content = "N/R";//"value not required"
            }
            else
            {
              // Rounds to two decimals by formatting and parsing back; both steps use the current
              // culture, so 27.456 becomes 27.46.
              cells[04].Content = Convert.ToDouble(string.Format("{0:F2}", window.SkyComponents[0]));
            }
            // Number format ids from 164 upward are custom formats in SpreadsheetML, not built-in
            // ones.
            cells[04].Format.NumberFormatId = 164;

            if (window.SkyComponents[1] < 0)
            {
              cells[05].Content = "N/R";
            }
            else
            {
              cells[05].Content = Convert.ToDouble(string.Format("{0:F2}", window.SkyComponents[1]));
            }
            cells[05].Format.NumberFormatId = 164;

            // Column G is the loss E - F; an N/R proposed value turns it into N/A, and a blank F
            // leaves it blank.
            cells[06].Content = string.Format("=IF(F{0}=\"\",\"\", IF(F{0} = \"N/R\", \"N/A\",E{0}-F{0}))", rowSets);
            cells[06].Format.NumberFormatId = 164;

            // Column H is the loss as a percentage of existing: E = 30 and F = 20 give G = 10 and
            // H = 33.33; an existing value of 0 gives 0 instead of a division error.
            cells[07].Content = string.Format("=IF(E{0}=0,0,IF(G{0} = \"N/A\", \"N/A\",G{0}/E{0}*100))", rowSets);
            cells[07].Format.NumberFormatId = 164;

            cells[08].Content = string.Format("=IF(E{0}=0,0, IF(J{0} = \"N/A\", \"N/A\",F{0}/E{0}))", rowSets);
            cells[08].Format.NumberFormatId = 164;

            // FAIL only when the proposed value is below both the pass target and the ratio target
            // times existing; meeting either one gives PASS, and N/A flows through from H.
            cells[09].Content = string.Format(
              "=IF(H{0}=\"\",\"\",IF(H{0} = \"N/A\", \"N/A\",IF(AND(F{0}<{1},F{0}<{2}*E{0}),\"FAIL\",\"PASS\")))", rowSets,
              //Daylight
              daylightResults.Criterion.PassTarget, daylightResults.Criterion.RatioTarget);
          }

          if (calcTypes[(int)CalculationType.Sunlight])
          {
            // With the north-face option on, a north-facing window shows N/F in all seven window
            // sunlight columns AA to AG.
            if (ignoreNorthFace && window.IsNorthFacing)
            {
              cells[26].Content = cells[27].Content = cells[28].Content = cells[29].Content = cells[30].Content = cells[31].Content
                = cells[32].Content = "N/F";//excluded
            }
            else
            {
              // AA to AD hold existing annual, existing winter, proposed annual and proposed
              // winter sunlight, truncated to whole numbers. For the annual columns the N/R test
              // reads the summer figure while the annual figure is written.
              cells[26].Content = window.SunlightSummerExisting < 0 ? cells[26].Content = "N/R" : (int)window.SunlightAnnualExisting;//"value not required"
              // Built-in number format 1 shows whole numbers, matching the int casts.
              cells[26].Format.NumberFormatId = 1;
              cells[27].Content = window.SunlightWinterExisting < 0 ? cells[27].Content = "N/R" : (int)window.SunlightWinterExisting;//"value not required"
              cells[27].Format.NumberFormatId = 1;
              cells[28].Content = window.SunlightSummerProposed < 0 ? cells[28].Content = "N/R" : (int)window.SunlightAnnualProposed;//"value not required"
              cells[28].Format.NumberFormatId = 1;
              cells[29].Content = window.SunlightWinterProposed < 0 ? cells[29].Content = "N/R" : (int)window.SunlightWinterProposed;//"value not required"
              cells[29].Format.NumberFormatId = 1;
              // AE and AF are proposed to existing ratios for the annual and winter figures, with
              // 0 when the existing figure is 0.
              cells[30].Content = string.Format("=IF(AD{0}=\"\",\"\",IF(AD{0}=\"N/R\",\"N/A\",IF(AA{0}=0,0,AC{0}/AA{0})))", rowSets);
              cells[30].Format.NumberFormatId = 164;
              cells[31].Content = string.Format("=IF(AE{0}=\"\",\"\",IF(AE{0}=\"N/A\",\"N/A\",IF(AB{0}=0,0,AD{0}/AB{0})))", rowSets);
              cells[31].Format.NumberFormatId = 164;
              // Checked in order: PASS if proposed annual and winter meet their pass targets; else
              // PASS if both ratios meet the ratio target; else PASS if the annual loss AA - AC is
              // at most the difference target; otherwise FAIL. For example, AA = 40 and AC = 36
              // fail the targets only if the ratio 0.9 is below the ratio target and a loss of 4
              // exceeds the difference target.
              cells[32].Content = string.Format(
                "=IF(AF{0}=\"\",\"\",IF(AF{0}=\"N/A\",\"N/A\",IF(AND(AC{0}>={1},AD{0}>={2}),\"PASS\",IF(AND(AE{0}>={4},AF{0}>={4}),\"PASS\",IF(SUM(AA{0}-AC{0})<={3},\"PASS\",\"FAIL\")))))", rowSets,
                //Sunlight
                sunlightResults.Criterion.PassTarget, sunlightResults2023.Criterion.PassTarget, ((APSHBRECriterion)sunlightResults.Criterion).DifferenceTarget, sunlightResults.Criterion.RatioTarget);
            }
          }

          if (calcTypes[(int)CalculationType.ADF])
          {
            // ADF results are looked up per window; the same details supply both the below and the
            // main values.
            ADFResultDetails resultDetails = adfResults.GetResults(window) as ADFResultDetails;

            // A window with a below area takes two rows: a lower row marked -L with the below
            // values, then an upper row marked -U.
            if (window.BelowArea > 0)
            {
              // The first image path belongs to the lower part; the cell becomes an Excel
              // HYPERLINK formula showing the window name with -L.
              string imagePath = winBll.GetImageFilePath(window, CalculationType.ADF, BriroliaImageFolder, imageFormat)[0];
              cells[2].Content = string.Format("=HYPERLINK(\"{0}\", \"{1}-L\")", imagePath, window.Name);

              // Columns R and T hold existing and proposed ADF for the below area, N/R when
              // negative.
              cells[17].Content = resultDetails.ADFExistingBelow < 0 ? cells[17].Content = "N/R" : resultDetails.ADFExistingBelow;//"value not required"
              cells[17].Format.NumberFormatId = 164;
              cells[19].Content = resultDetails.ADFProposedBelow < 0 ? cells[19].Content = "N/R" : resultDetails.ADFProposedBelow;//"value not required"
              cells[19].Format.NumberFormatId = 164;
              // Column Z repeats the room type: when D is empty and C has a window name, it copies
              // Z from the row above. If D10 holds a room type, Z10 shows it and Z11 copies Z10,
              // and so on down the room's rows.
              cells[25].Content = string.Format("=IF(AND(D{0}=\"\",C{0}>\"\"),Z{1},IF(D{0}=\"\",\"\",D{0}))", rowSets, rowSets - 1);

              cells[03].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                            "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
              cells[07].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
              cells[09].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
              cells[14].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
              cells[16].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
              cells[22].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
              cells[25].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
               "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
              cells[32].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                 "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
              cells[39].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                 "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);

              cells[7].Format.NumberFormatId = 164;

              // This lower row keeps everything set on the row so far, including the room labels
              // and the daylight and sunlight values.
              rows.Add(newRow);

              rowSets++;

              // The upper row starts empty, so room labels and daylight and sunlight values appear
              // only on the lower row.
              newRow = new ReportGenerator.RowM(rowCount);
              cells = newRow.Cells;
            }

            // With a below area the second image path is linked as -U; otherwise the first path is
            // linked under the plain window name.
            string[] imagePaths = winBll.GetImageFilePath(window, CalculationType.ADF, BriroliaImageFolder, imageFormat);
            cells[2].Content = window.BelowArea > 0 ? string.Format("=HYPERLINK(\"{0}\", \"{1}-U\")", imagePaths[1], window.Name) : string.Format("=HYPERLINK(\"{0}\", \"{1}\")", imagePaths[0], window.Name);

            // R and T here hold the main existing and proposed ADF of the window, or of its upper
            // part.
            cells[17].Content = resultDetails.Existing < 0 ? cells[17].Content = "N/R" : resultDetails.Existing;//"value not required"
            cells[17].Format.NumberFormatId = 164;
            cells[19].Content = resultDetails.Proposed < 0 ? cells[19].Content = "N/R" : resultDetails.Proposed;//"value not required"
            cells[19].Format.NumberFormatId = 164;
            cells[25].Content = string.Format("=IF(AND(D{0}=\"\",C{0}>\"\"),Z{1},IF(D{0}=\"\",\"\",D{0}))", rowSets, rowSets - 1);
          }
          else
          {
            // Without ADF the window name is written as plain text, with no image link.
            cells[2].Content = string.Format("{0}", window.Name);
          }

          // These assignments replace the format objects of these cells, including any format set
          // on them earlier in this row.
          cells[03].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
            "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
          cells[07].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
            "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
          cells[09].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
            "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
          cells[14].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
            "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
          cells[16].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
            "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
          cells[22].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
            "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
          cells[25].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
           "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
          cells[32].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
             "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
          cells[39].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
             "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);

          // Column H gets its custom number format on the newly assigned format object.
          cells[7].Format.NumberFormatId = 164;

          rows.Add(newRow);

          rowSets++;

          // A split window used two sheet rows, anything else one; the sum feeds the ADF total
          // range below.
          if (calcTypes[(int)CalculationType.ADF] && window.BelowArea > 0) rowsWithDiffADFFormat += 2;
          else rowsWithDiffADFFormat++;

          // On the last window, cells still refers to the row just added to rows, so the room
          // totals below land on that row.
          if (w == room.Windows.Count - 1)
          {
            //ADF
            if (calcTypes[(int)CalculationType.ADF])
            {
              // S and U sum R and T over all rows of the room. If the room starts on row 12 with a
              // split window and a single one, rowSets is 15 and the count is 3, giving
              // SUM(R12:R14).
              cells[18].Content = string.Format("=SUM(R{0}:R{1})", rowSets - rowsWithDiffADFFormat, rowSets - 1);
              cells[18].Format.NumberFormatId = 164;
              cells[20].Content = string.Format("=SUM(T{0}:T{1})", rowSets - rowsWithDiffADFFormat, rowSets - 1);
              cells[20].Format.NumberFormatId = 164;
              // V is the ADF loss S - U and W that loss as a percentage of S, 0 when S is 0.
              cells[21].Content = string.Format("=IF(U{0}=\"\",\"\",S{0}-U{0})", rowSets - 1);
              cells[21].Format.NumberFormatId = 164;
              cells[22].Content = string.Format("=IF(S{0}=0,0,V{0}/S{0}*100)", rowSets - 1);
              cells[22].Format.NumberFormatId = 164;
              // Column AP holds the required ADF, which X and Y compare against.
              cells[41].Content = room.RequiredADF;
              // X checks existing and Y proposed total ADF against the required ADF in AP.
              cells[23].Content = string.Format("=IF(S{0}>=AP{0},\"PASS\",\"FAIL\")", rowSets - 1);
              cells[24].Content = string.Format("=IF(U{0}>=AP{0},\"PASS\",\"FAIL\")", rowSets - 1);
            }

            //DD
            if (calcTypes[(int)CalculationType.DirectSky])
            {
              // Direct-sky results are per room, not per window.
              DDResultDetails resultDetails = dirSkyResults.GetResults(room) as DDResultDetails;

              cells[10].Content = resultDetails.RoomArea;
              cells[10].Format.NumberFormatId = 164;

              // Negative existing or proposed values are shown as N/R.
              cells[11].Content = resultDetails.Existing < 0 ? (object)"N/R" : resultDetails.Existing;
              cells[11].Format.NumberFormatId = 164;
              cells[12].Content = resultDetails.Proposed < 0 ? (object)"N/R" : resultDetails.Proposed;
              cells[12].Format.NumberFormatId = 164;

              // If either value is missing, all four derived columns N to Q show N/A.
              if (resultDetails.Existing < 0 || resultDetails.Proposed < 0)
                cells[13].Content = cells[14].Content = cells[15].Content = cells[16].Content = "N/A";//"value not required"
              else
              {
                // N is the loss L - M, O that loss as a percentage of L, P the ratio M/L; L = 20
                // and M = 15 give 5, 25 and 0.75.
                cells[13].Content = string.Format("=IF(M{0}=\"\",\"\",L{0}-M{0})", rowSets - 1);
                cells[14].Content = string.Format("=IF(L{0}=\"\",\"\",IF(L{0}=0,0,N{0}/L{0}*100))", rowSets - 1);
                cells[15].Content = string.Format("=IF(O{0}=\"\",\"\", IF(L{0} = 0,0,M{0}/L{0}))", rowSets - 1);
                // PASS when proposed is at least the ratio target times existing.
                cells[16].Content = string.Format("=IF(P{0}=\"\",\"\",IF(M{0}>=L{0}*{1},\"PASS\",\"FAIL\"))", rowSets - 1, dirSkyResults.Criterion.RatioTarget);
              }
              cells[13].Format.NumberFormatId = 164;
              cells[14].Format.NumberFormatId = 164;
              cells[15].Format.NumberFormatId = 164;
            }

            if (calcSunlight && calcTypes[(int)CalculationType.Sunlight])
            {
              //sunlight
              if (ignoreNorthFace && AreAllWindowsInRoomNorthFacing(room))
              {
                // When the option is on and every window of the room faces north, AH to AN show
                // N/F.
                cells[33].Content = cells[34].Content = cells[35].Content = cells[36].Content = cells[37].Content = cells[38].Content
                                  = cells[39].Content = "N/F";//excluded
              }
              else
              {
                // AH to AK hold the room's existing and proposed annual and winter sunlight as
                // whole numbers, with the same summer-based N/R test as the window columns.
                cells[33].Content = room.SunlightSummerEx < 0 ? cells[33].Content = "N/R" : (int)room.SunlightAnnualEx;//"value not required"
                cells[34].Content = room.SunlightWinterEx < 0 ? cells[34].Content = "N/R" : (int)room.SunlightWinterEx;//"value not required"
                cells[35].Content = room.SunlightSummerPr < 0 ? cells[35].Content = "N/R" : (int)room.SunlightAnnualPr;//"value not required"
                cells[36].Content = room.SunlightWinterPr < 0 ? cells[36].Content = "N/R" : (int)room.SunlightWinterPr;//"value not required"
                cells[37].Content = string.Format("=IF(AK{0}=\"\",\"\",IF(AK{0}=\"N/R\",\"N/A\",IF(AH{0}=0,0,AJ{0}/AH{0})))", rowSets - 1);
                cells[38].Content = string.Format("=IF(AL{0}=\"\",\"\",IF(AL{0}=\"N/A\",\"N/A\",IF(AI{0}=0,0,AK{0}/AI{0})))", rowSets - 1);
                // Same three-step pass test as column AG, applied to the room columns AH to AM.
                cells[39].Content = string.Format(
                  "=IF(AM{0}=\"\",\"\",IF(AM{0}=\"N/A\",\"N/A\",IF(AND(AJ{0}>={1},AK{0}>={2}),\"PASS\",IF(AND(AL{0}>={4},AM{0}>={4}),\"PASS\",IF(SUM(AH{0}-AJ{0})<={3},\"PASS\",\"FAIL\")))))", rowSets - 1,
                  sunlightResults.Criterion.PassTarget, sunlightResults2023.Criterion.PassTarget, ((APSHBRECriterion)sunlightResults.Criterion).DifferenceTarget, sunlightResults.Criterion.RatioTarget);
              }

              // These borders replace the formats set above, including the custom number formats
              // of H, O and W.
              cells[03].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
              cells[07].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
              cells[09].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
              cells[14].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
              cells[16].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
              cells[22].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
              cells[25].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
               "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
              cells[32].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                 "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
              cells[39].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                 "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);

              // H, O and W get their custom number format again on the replaced format objects.
              cells[07].Format.NumberFormatId = 164;
              cells[14].Format.NumberFormatId = 164;
              cells[22].Format.NumberFormatId = 164;

              // Whole-number format for the room sunlight hours and the custom format for the room
              // ratios.
              cells[33].Format.NumberFormatId = 1;
              cells[34].Format.NumberFormatId = 1;
              cells[35].Format.NumberFormatId = 1;
              cells[36].Format.NumberFormatId = 1;
              cells[37].Format.NumberFormatId = 164;
              cells[38].Format.NumberFormatId = 164;

            } // end sunlight

            // A blank bordered spacer row follows each room except the one at the last index.
            if (r < rooms.Count - 1)
            {
              newRow = new ReportGenerator.RowM(rowCount);
              cells = newRow.Cells;

              cells[03].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
              cells[07].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
              cells[09].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
              cells[14].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
              cells[16].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
              cells[22].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
              cells[25].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
               "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
              cells[32].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                 "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
              cells[39].Format = new CellFormatM(new[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                 "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);

              rows.Add(newRow);
            }
            // Incremented even when no spacer row was added, which is why the print area ends at
            // rowSets - 2.
            rowSets++;
            // Starts the row count afresh for the next room's ADF sum range.
            rowsWithDiffADFFormat = 0;
          }
        }
      }

      // When no room had windows, nothing is written to the sheet and no formatting or print area
      // is set.
      if (rows.Count > 0)
      {
        // All collected rows are written in one call, starting at column index 0 and row iRow.
        excelGenerator.CreateRows(rows, $"{GetLetterFor(column)}{iRow}");

        // Highlights FAIL in column J from the row after iRow down to MaxRowsCount. The formula is
        // written for the first cell of the range, and Excel shifts the relative row for each cell
        // below.
        string colRange = string.Format("J{0}:J{1}", iRow + 1, MaxRowsCount);
        uint dxId = excelGenerator.CreateDifferentialFormats("FFFFFFFF", "FFFF0000", true, false, 0, "General");
        string formula = string.Format("$J{0}=\"FAIL\"", iRow + 1);
        excelGenerator.SetConditionalFormatting(colRange, ConditionalFormatValues.Expression, dxId, formula);

        // Same FAIL highlight for column Q, the direct-sky result.
        colRange = string.Format("Q{0}:Q{1}", iRow + 1, MaxRowsCount);
        dxId = excelGenerator.CreateDifferentialFormats("FFFFFFFF", "FFFF0000", true, false, 0, "General");
        formula = string.Format("$Q{0}=\"FAIL\"", iRow + 1);
        excelGenerator.SetConditionalFormatting(colRange, ConditionalFormatValues.Expression, dxId, formula);

        // Same FAIL highlight for column X, the existing ADF result.
        colRange = string.Format("X{0}:X{1}", iRow + 1, MaxRowsCount);
        dxId = excelGenerator.CreateDifferentialFormats("FFFFFFFF", "FFFF0000", true, false, 0, "General");
        formula = string.Format("$X{0}=\"FAIL\"", iRow + 1);
        excelGenerator.SetConditionalFormatting(colRange, ConditionalFormatValues.Expression, dxId, formula);

        // Same FAIL highlight for column Y, the proposed ADF result.
        colRange = string.Format("Y{0}:Y{1}", iRow + 1, MaxRowsCount);
        dxId = excelGenerator.CreateDifferentialFormats("FFFFFFFF", "FFFF0000", true, false, 0, "General");
        formula = string.Format("$Y{0}=\"FAIL\"", iRow + 1);
        excelGenerator.SetConditionalFormatting(colRange, ConditionalFormatValues.Expression, dxId, formula);

        // Same FAIL highlight for column AG, the window sunlight result.
        colRange = string.Format("AG{0}:AG{1}", iRow + 1, MaxRowsCount);
        dxId = excelGenerator.CreateDifferentialFormats("FFFFFFFF", "FFFF0000", true, false, 0, "General");
        formula = string.Format("$AG{0}=\"FAIL\"", iRow + 1);
        excelGenerator.SetConditionalFormatting(colRange, ConditionalFormatValues.Expression, dxId, formula);

        // Same FAIL highlight for column AN, the room sunlight result.
        colRange = string.Format("AN{0}:AN{1}", iRow + 1, MaxRowsCount);
        dxId = excelGenerator.CreateDifferentialFormats("FFFFFFFF", "FFFF0000", true, false, 0, "General");
        formula = string.Format("$AN{0}=\"FAIL\"", iRow + 1);
        excelGenerator.SetConditionalFormatting(colRange, ConditionalFormatValues.Expression, dxId, formula);

        #region --set tags--

        // Replaces the project information tags in the sheet with their values.
        excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);

        #endregion

        #region --page--

        // The print area runs from A1 to column AN of the last row written: if the last window row
        // is 40, rowSets ends at 42 and the area ends at AN40.
        excelGenerator.SetPagePrintArea("$A$1", string.Format("$AN${0}", rowSets - 2));

        #endregion
      }
    }
  }
}
