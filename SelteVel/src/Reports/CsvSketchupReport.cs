/*
 * Supplies the CSV column layouts for five result sets by overriding the CsvReport hooks that fill
 * csvGenerator.HeaderRow. Each override builds a list of ColumnInfo entries in display order,
 * numbering positions from zero, then passes every entry to HeaderRow. When the inherited SelfTest
 * flag is set, it then removes a fixed set of attribute columns from the header row. The methods
 * share only the inherited csvGenerator and SelfTest members, and none of them calls another.
 */
using System;
using System.Collections.Generic;

using BridaNex;

using DrasaVan;

namespace SelteVel.Reports
{
  /// <summary>
  /// Overrides only the header-definition hooks, so all other behaviour comes from CsvReport
  /// unchanged.
  /// </summary>
  class CsvSketchupReport : CsvReport
  {
    /// <summary>
    /// Eleven columns at positions 0 to 10. Window Orientation sits near the end at position 8,
    /// after the criteria column.
    /// </summary>
    override protected void DefineVSCColumnHeaders()
    {
      // The list is local and is only used to copy its entries into HeaderRow. Each call therefore
      // builds its layout from scratch.
      List<ColumnInfo> columnInfoList = new List<ColumnInfo>();

      // Starting at -1 makes the first position += 1 yield 0, because a compound assignment
      // evaluates to the updated value. Building Name gets 0, Floor Name 1, and Version 10.
      // Inserting a line in the middle shifts every later position by one.
      int position = -1;
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.BuildingName1ID, "Building Name"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.FloorName2ID, "Floor Name"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.WindowName7ID, "Window Name"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.TrafficLightId8ID, "Traffic Light Id"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.VisibleSkyComponentExisting600ID, "VSC Existing"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.VisibleSkyComponentProposed601ID, "VSC Proposed"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.ProEx602ID, "Pr/Ex"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.Condition604ID, "Meets TALDETEC Criteria"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.WindowOrientation9ID, "Window Orientation"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.CalculationDate606ID, "Calculation Date"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.VisibleSkyComponentMethodVersion607ID, "Version"));
      // Entries reach HeaderRow in list order, and each is added with its ColumnName as the first
      // argument.
      columnInfoList.ForEach(ci => csvGenerator.HeaderRow.Add(ci.ColumnName, ci));

      // These removals must follow the adds so that their targets are already present. They drop
      // the VSC Existing column (position 4) and Pr/Ex (position 6). The remaining ColumnInfo
      // objects keep their assigned positions, because nothing here renumbers them.
      if (SelfTest)
      {
        csvGenerator.HeaderRow.Remove(DrasaVanAttributes.VisibleSkyComponentExisting600ID);
        csvGenerator.HeaderRow.Remove(DrasaVanAttributes.ProEx602ID);
      }
    }

    /// <summary>
    /// Annual and winter sunlight hours each get an Ex, Pr, Pr/Ex and criteria group. For that
    /// reason the "Pr/Ex" and "Meets TALDETEC Criteria" headings appear twice, told apart by attribute.
    /// </summary>
    override protected void DefineAPSHColumnHeaders()
    {
      // Fifteen columns at positions 0 to 14. Window Orientation comes early here, at position 4,
      // ahead of the annual group (5 to 8) and the winter group (9 to 12).
      List<ColumnInfo> columnInfoList = new List<ColumnInfo>();

      // The same counter pattern as the other layouts applies: Version, the last entry, ends at
      // position 14.
      int position = -1;
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.BuildingName1ID, "Building Name"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.FloorName2ID, "Floor Name"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.WindowName7ID, "Window Name"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.TrafficLightId8ID, "Traffic Light Id"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.WindowOrientation9ID, "Window Orientation"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.SumOfAnnualSunlightHoursExisting700ID, "Annual Ex"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.SumOfAnnualSunlightHoursProposed701ID, "Annual Pr"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.ProEx702ID, "Pr/Ex"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.Condition704ID, "Meets TALDETEC Criteria"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.SumOfWinterSunlightHoursExisting1000ID, "Winter Ex"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.SumOfWinterSunlightHoursProposed1001ID, "Winter Pr"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.ProEx1002ID, "Pr/Ex"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.Condition1004ID, "Meets TALDETEC Criteria"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.CalculationDate706ID, "Calculation Date"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.SunlightAmenityMethodVersion707ID, "Version"));
      // Both Pr/Ex entries and both criteria entries are added, each carrying its own attribute
      // ID.
      columnInfoList.ForEach(ci => csvGenerator.HeaderRow.Add(ci.ColumnName, ci));

      // The removals target Annual Ex (5), the annual Pr/Ex (7), Winter Ex (9) and the winter
      // Pr/Ex (11). A separate Remove call is needed for each ProEx ID. Both criteria columns and
      // both Pr columns stay.
      if (SelfTest)
      {
        csvGenerator.HeaderRow.Remove(DrasaVanAttributes.SumOfAnnualSunlightHoursExisting700ID);
        csvGenerator.HeaderRow.Remove(DrasaVanAttributes.ProEx702ID);
        csvGenerator.HeaderRow.Remove(DrasaVanAttributes.SumOfWinterSunlightHoursExisting1000ID);
        csvGenerator.HeaderRow.Remove(DrasaVanAttributes.ProEx1002ID);
      }
    }

    /// <summary>
    /// Thirteen room-based columns at positions 0 to 12. Room Name and Room Use take the place of
    /// the window columns, and Room Area follows at position 4.
    /// </summary>
    override protected void DefineDDColumnHeaders()
    {
      List<ColumnInfo> columnInfoList = new List<ColumnInfo>();

      // Counting from -1 puts Lit Area Ex at 5, Existing % at 7 and Pr/Ex at 9, which are the
      // columns removed below.
      int position = -1;
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.BuildingName1ID, "Building Name"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.FloorName2ID, "Floor Name"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.RoomName3ID, "Room Name"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.RoomUse6ID, "Room Use"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.RoomArea10ID, "Room Area"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.LitAreaExisting200ID, "Lit Area Ex"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.LitAreaProposed201ID, "Lit Area Pr"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.PercentageLitAreaExisting209ID, "Existing %"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.PercentageLitAreaProposed210ID, "Proposed %"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.ProEx202ID, "Pr/Ex"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.Condition204ID, "Meets TALDETEC Criteria"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.CalculationDate206ID, "Calculation Date"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.DaylightDistributionMethodVersion207ID, "Version"));
      columnInfoList.ForEach(ci => csvGenerator.HeaderRow.Add(ci.ColumnName, ci));

      // The removals drop Lit Area Ex (5), Existing % (7) and Pr/Ex (9). Lit Area Pr, Proposed %
      // and the criteria column stay.
      if (SelfTest)
      {
        csvGenerator.HeaderRow.Remove(DrasaVanAttributes.LitAreaExisting200ID);
        csvGenerator.HeaderRow.Remove(DrasaVanAttributes.PercentageLitAreaExisting209ID);
        csvGenerator.HeaderRow.Remove(DrasaVanAttributes.ProEx202ID);
      }
    }

    /// <summary>
    /// Twenty-eight columns at positions 0 to 27, the widest layout here. Ceiling Height is added
    /// after Version, so it ends up last, at position 27.
    /// </summary>
    override protected void DefineADFColumnHeaders()
    {
      List<ColumnInfo> columnInfoList = new List<ColumnInfo>();

      // Tracing the counter gives Clear Sky Ex 7, ADF Ex 12, Pr/Ex 15 and SC Existing 18. Those
      // four positions are the ones the SelfTest block removes.
      int position = -1;
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.BuildingName1ID, "Building Name"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.FloorName2ID, "Floor Name"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.RoomName3ID, "Room Name"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.RoomUse6ID, "Room Use"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.WindowName7ID, "Window Name"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.GlassTransmittance429ID, "Glass Transmittance"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.GlazedArea431ID, "Glazed Area"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.ClearSkyExisting432ID, "Clear Sky Ex"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.ClearSkyProposed433ID, "Clear Sky Pr"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.SurfaceArea409ID, "Room Surface Area"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.AverageSurfaceReflectance410ID, "Average Surface Reflectance"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.BelowWorkingPlaneFactor434ID, "Below Working Plane Factor"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.AverageDaylightFactorA400ID, "ADF Ex"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.AverageDaylightFactorP401ID, "ADF Pr"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.ADFBREReqdValue403ID, "Reqd Val"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.ProEx402ID, "Pr/Ex"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.Condition404ID, "Meets TALDETEC Criteria"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.WorstIfContributing51ID, ""));
      // The sky component pair comes after the criteria column and the WorstIfContributing51ID
      // entry, at positions 18 and 19.
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.SkyComponentExisting411ID, "SC Existing"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.SkyComponentProposed412ID, "SC Proposed"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.IsCBDM413ID, "Method"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.FloorReflectance414ID, "Floor Reflectance"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.CeilingReflectance415ID, "Ceiling Reflectance"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.WallReflectance416ID, "Wall Reflectance"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.MaintenanceFactor430ID, "Maintenance Factor"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.CalculationDate406ID, "Calculation Date"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.DaylightFactorMethodVersion407ID, "Version"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.AverageCeilingHeight418ID, "Ceiling Height"));
      // All 28 entries are copied to HeaderRow before any removal takes place.
      columnInfoList.ForEach(ci => csvGenerator.HeaderRow.Add(ci.ColumnName, ci));

      // The removals drop Pr/Ex (15), ADF Ex (12), SC Existing (18) and Clear Sky Ex (7). Every
      // proposed-value column and all reflectance and factor columns stay.
      if (SelfTest)
      {
        csvGenerator.HeaderRow.Remove(DrasaVanAttributes.ProEx402ID);
        csvGenerator.HeaderRow.Remove(DrasaVanAttributes.AverageDaylightFactorA400ID);
        csvGenerator.HeaderRow.Remove(DrasaVanAttributes.SkyComponentExisting411ID);
        csvGenerator.HeaderRow.Remove(DrasaVanAttributes.ClearSkyExisting432ID);
      }
    }

    /// <summary>
    /// Twelve columns at positions 0 to 11. The layout mirrors the room layout, with amenity name
    /// and area in place of room name, use and area.
    /// </summary>
    override protected void DefineAmenityColumnHeaders()
    {
      List<ColumnInfo> columnInfoList = new List<ColumnInfo>();

      // Counting from -1 puts Lit Area Ex at 4, Existing % at 6 and Pr/Ex at 8.
      int position = -1;
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.BuildingName1ID, "Building Name"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.FloorName2ID, "Floor Name"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.AmenityName3ID, "Amenity Name"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.AmenityArea10ID, "Amenity Area"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.LitAreaExisting300ID, "Lit Area Ex"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.LitAreaProposed301ID, "Lit Area Pr"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.PercentageLitAreaExisting309ID, "Existing %"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.PercentageLitAreaProposed310ID, "Proposed %"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.ProEx302ID, "Pr/Ex"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.Condition304ID, "Meets TALDETEC Criteria"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.CalculationDate306ID, "Calculation Date"));
      columnInfoList.Add(new ColumnInfo(position += 1, DrasaVanAttributes.AmenityMethodVersion307ID, "Version"));
      // As in the other layouts, every entry is added to HeaderRow before the SelfTest removals
      // below.
      columnInfoList.ForEach(ci => csvGenerator.HeaderRow.Add(ci.ColumnName, ci));

      // The removals drop Pr/Ex (8), Lit Area Ex (4) and Existing % (6). This leaves nine columns:
      // 0 to 3, 5, 7 and 9 to 11.
      if (SelfTest)
      {
        csvGenerator.HeaderRow.Remove(DrasaVanAttributes.ProEx302ID);
        csvGenerator.HeaderRow.Remove(DrasaVanAttributes.LitAreaExisting300ID);
        csvGenerator.HeaderRow.Remove(DrasaVanAttributes.PercentageLitAreaExisting309ID);
      }
    }
  }
}
