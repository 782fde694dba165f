/*
 * Builds Excel reports for the calculation types enabled in calcTypes, on top of DefaultReport.
 * DefineDelegateMethods registers one builder per enabled type. The VSC and APSH builders follow
 * the same pipeline. They collect windows, open the report, and fill the shared "VSC-APSH" sheet
 * through CreateVSCAPSH. They then hide unneeded columns, write a summary from the returned
 * building results, drop every other sheet and save. OpenReport retries with a timestamped name
 * when the first open hits an IOException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BridaNex;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using CalculationType = BridaNex.Helper.CalculationType;

namespace SelteVel.Reports
{
    internal class SketchupReport : DefaultReport
    {
        protected override void DefineDelegateMethods()
        {
            // Each calcTypes flag gates one registration, so a type whose flag is false is left
            // without a builder.
            if (calcTypes[6]) reportDelegatesDict.Add(CalculationType.VSC, CreateVSC);
            if (calcTypes[7]) reportDelegatesDict.Add(CalculationType.APSH, CreateAPSH);
            if (calcTypes[2]) reportDelegatesDict.Add(CalculationType.DD, CreateDD);
            if (calcTypes[4]) reportDelegatesDict.Add(CalculationType.ADF, CreateADF);
            if (calcTypes[11]) reportDelegatesDict.Add(CalculationType.DF, CreateDF);
            if (calcTypes[25]) reportDelegatesDict.Add(CalculationType.DI, CreateDI);
            if (calcTypes[13]) reportDelegatesDict.Add(CalculationType.SDA, CreateSDA);
            if (calcTypes[14]) reportDelegatesDict.Add(CalculationType.ASE, CreateASE);
            if (calcTypes[16]) reportDelegatesDict.Add(CalculationType.SE, CreateSE);
            if (calcTypes[15]) reportDelegatesDict.Add(CalculationType.View, CreateView);
            if (calcTypes[17]) reportDelegatesDict.Add(CalculationType.UDI, CreateUDI);
            if (calcTypes[1]) reportDelegatesDict.Add(CalculationType.ROL, CreateROL);
            if (calcTypes[3]) reportDelegatesDict.Add(CalculationType.AMENITY, CreateAmenity);
            if (calcTypes[23]) reportDelegatesDict.Add(CalculationType.SGA, CreateSGA);
            if (calcTypes[26]) reportDelegatesDict.Add(CalculationType.PartO_SM, CreatePartO_SM);
            if (calcTypes[27]) reportDelegatesDict.Add(CalculationType.ROLDF, CreateROL_DF);
        }

        protected void CreateVSC(List<ComputableEntity> ents)
        {
            // Rooms handed in (the export hands the VSC rooms with their windows loaded) report their windows.
            List<Window> windows = ents.OfType<Window>().ToList();
            int apshSheet = ExcelSheetIndicesByCalcType["VSC-APSH"];
            int summarySheet = ExcelSheetIndicesByCalcType["VSC-Summary"];
            bool calcRoomSunlights = ReportSettings.Instance.CalcRoomSunlights;
            if (calcRoomSunlights && windows.HasNoElement())
                windows = GetAllWindows(ents.OfType<Room>().ToList());
            // Only these two sheet indices survive the DeleteUnusedSheets call at the end.
            List<int> sheets = new List<int> { apshSheet, summarySheet };
            string calcType = AddGroupName(CalculationType.VSC, "VSC");

            // OpenReport must run before any sheet setup, because every later excelGenerator call
            // works on the workbook it opens.
            this.OpenReport(calcType, SelfTest);
            this.excelGenerator.SetupNewSheet(apshSheet);
            if (SelfTest)
                this.excelGenerator.SetCellValue("Report Title: Daylight & Sunlight - Proposed Scheme", "A5");
            this.DefineVSCAPSHColumnHeaders(calcRoomSunlights);
            // The building results returned here are the only input to the summary written later,
            // so this call must come first.
            List<BuildingResult> calculatedBuildings = CreateVSCAPSH(windows, calcRoomSunlights);
            // The columns hidden for VSC differ from the set hidden in CreateAPSH, although both
            // use the same column headers.
            HashSet<int> colsToHide = new HashSet<int> { 3, 4, 5, 6, 611, 612, 609, 611, 612, 700, 702, 704, 1000, 1002, 1004, 705, 709, 1009, 710, 706, 707, 708 };

            this.excelGenerator.HideColumnsByName(colsToHide, true);
            this.excelGenerator.SetRowHeight("A4", 15);
            this.excelGenerator.SetCellValue("TrafficLight Id", "G8");

            // Makes the summary sheet current so CreateVSCSummary writes to it and not to the
            // detail sheet.
            this.excelGenerator.GetSheet(summarySheet);

            CreateVSCSummary(calculatedBuildings);

            // Runs after both sheets are filled, so only the detail and summary sheets are saved.
            excelGenerator.DeleteUnusedSheets(sheets.ToArray());
            this.SaveReport(ReportPath);
        }

        /// <summary>
        /// Same pipeline as CreateVSC, but it uses the APSH summary sheet and hides a different set
        /// of columns.
        /// </summary>
        protected void CreateAPSH(List<ComputableEntity> ents)
        {
            List<Window> windows = ents.OfType<Window>().ToList();
            int apshSheet = ExcelSheetIndicesByCalcType["VSC-APSH"];
            int summarySheet = ExcelSheetIndicesByCalcType["APSH-Summary"];
            bool calcRoomSunlights = ReportSettings.Instance.CalcRoomSunlights;
            if (calcRoomSunlights && windows.HasNoElement())
                windows = GetAllWindows(ents.OfType<Room>().ToList());
            List<int> sheets = new List<int> { apshSheet, summarySheet };
            string calcType = AddGroupName(CalculationType.APSH, "APSH");

            this.OpenReport(calcType, SelfTest);
            this.excelGenerator.SetupNewSheet(apshSheet);
            if (SelfTest)
                this.excelGenerator.SetCellValue("Report Title: Daylight & Sunlight - Proposed Scheme", "A5");
            this.DefineVSCAPSHColumnHeaders(calcRoomSunlights);
            List<BuildingResult> calculatedBuildings = CreateVSCAPSH(windows, calcRoomSunlights);
            HashSet<int> colsToHide = new HashSet<int> { 3, 4, 5, 6, 600, 602, 604, 609, 611,612, 606, 607, 608};

            this.excelGenerator.HideColumnsByName(colsToHide, true);
            this.excelGenerator.SetRowHeight("A4", 15);
            this.excelGenerator.SetCellValue("TrafficLight Id", "G8");
            // Labels cell AP7 "APSH" on the detail sheet, a step the VSC report does not take.
            this.excelGenerator.SetCellValue("APSH", "AP7");

            this.excelGenerator.GetSheet(summarySheet);

            // Unlike the VSC summary, this one also receives the original entities along with the
            // building results.
            CreateAPSHSummary(ents, calculatedBuildings, false);

            excelGenerator.DeleteUnusedSheets(sheets.ToArray());
            this.SaveReport(ReportPath);
        }

        /// <summary>
        /// Rewrites the links in place and returns the same array. For example, with UniqueId "W1"
        /// and Description "Bed", the link "img/W1.png" becomes "img/W1__Bed.png". Every occurrence
        /// of the id is replaced, and an empty array is returned untouched.
        /// </summary>
        protected override string[] GetBriroliaImageNames(Window w, string[] hyperLinks)
        {
            if (hyperLinks.HasNoElement()) return hyperLinks;
            for (int i = 0; i < hyperLinks.Length; i++)
                hyperLinks[i] = hyperLinks[i].Replace(w.UniqueId, $"{w.UniqueId}__{w.Description}");
            return hyperLinks;
        }

        protected override void OpenReport(string calcType, bool selfTest)
        {
            // Set only when the first open throws an IOException; any other exception propagates.
            bool repOpen = false;
            try
            {
                base.OpenReport(calcType, selfTest);
            }
            catch (IOException)
            {
                repOpen = true;
            }

            if (repOpen)
            {
                // Appends the local time down to the second, so the retry opens a different report
                // name. If this second open also fails, the exception is not caught.
                calcType += DateTime.Now.ToString("_yyyy-MM-dd-HH-mm-ss");
                base.OpenReport(calcType, selfTest);
            }
        }
    }
}
