/*
 * Collects the rooms to report on, gives every room its windows in sorted order, then opens the
 * workbook and fills the template sheets one after another before saving. Result lookups are built
 * once as functions keyed by calculation type and handed to the window table builder. The building
 * results it returns feed every summary sheet that follows. Each summary is set up with
 * SetupNewSheet and defined before it is created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BridaNex;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;

namespace SelteVel.Reports
{
    internal partial class FenralixReport
    {
        /// <summary>
        /// The combined run registered by DefineDelegateMethods: the window table on the first
        /// template sheet, then the summaries on the following ones (the internal table and its
        /// summary for a self test). Results are the BRE ones of each test.
        /// </summary>
        private void Create_VSC_DD_ADF_APSH(List<ComputableEntity> entities)
        {
            var rooms = entities.OfType<Room>().ToList();
            // When the entities hold no rooms, the rooms are gathered from the windows passed in
            // instead.
            if (rooms.HasNoElement())
                rooms = GetAllRooms(entities.OfType<Window>().ToList());
            // Only rooms whose window list is empty are passed to roomBll.GetWindows.
            roomBll.GetWindows(rooms.Where(r => r.Windows.HasNoElement()).ToList());
            rooms.ForEach(r => winBll.Sort(r.Windows));

            OpenReport(SelfTest, SelfTest ? "ADF-DD-APSH" : "VSC-DD-ADF-APSH");

            // Each call fetches the calculation instance once, and the returned function reuses it
            // and passes SelfTest on every lookup.
            Func<ComputableEntity, ResultDetails> Results(CalculationType type) { var results = CalculationResults.GetInstance(type, Regulations.BRE); return e => results.GetResultDetails(e, SelfTest); }
            // The APSH_Window and WPSH_Window keys are served by the APSH and WPSH calculations.
            var getResults = new Dictionary<CalculationType, Func<ComputableEntity, ResultDetails>>
            {
                { CalculationType.DD, Results(CalculationType.DD) },
                { CalculationType.ADF, Results(CalculationType.ADF) },
                { CalculationType.APSH_Window, Results(CalculationType.APSH) },
                { CalculationType.WPSH_Window, Results(CalculationType.WPSH) },
            };
            // VSC is looked up only outside a self test, and its GetResults takes no SelfTest
            // flag.
            if (!SelfTest)
                getResults.Add(CalculationType.VSC, CalculationResults.GetInstance(CalculationType.VSC, Regulations.BRE).GetResults);

            excelGenerator.SetupNewSheet(1);
            var templateRows = SelfTest ? Define_Internal_ADF_DD_APSH() : Define_VSC_DD_ADF_APSH();
            var buildingResults = Create_VSC_DD_ADF_APSH(rooms, templateRows, getResults);
            var header = excelGenerator.HeaderRow;
            // This is read right after the window table is built. When the header lacks that
            // column, the letter is empty.
            string adfMeetsCriteriaColLetter = header.ContainsKey((int)ColumnOrder.ADF_MeetsTALDETEC) ? header[(int)ColumnOrder.ADF_MeetsTALDETEC].Letter : "";

            excelGenerator.SetupNewSheet(2);
            if (SelfTest)
            {
                Define_Internal_ADF_DD_APSH_Summary();
                Create_Internal_ADF_DD_APSH_Summary(buildingResults, adfMeetsCriteriaColLetter);
                excelGenerator.DeleteUnusedSheets(1, 2);
            }
            else
            {
                Define_VSC_DD_ADF_APSH_Building_Summary();
                Create_VSC_DD_ADF_APSH_Building_Summary(buildingResults);
                excelGenerator.SetupNewSheet(3);
                Define_VSC_APSH_Building_Summary();
                Create_VSC_APSH_Building_Summary(buildingResults);
                excelGenerator.SetupNewSheet(4);
                Define_VSC_APSH_Floor_Summary();
                Create_VSC_APSH_Floor_Summary(buildingResults);
                excelGenerator.DeleteUnusedSheets(1, 2, 3, 4);
            }
            excelGenerator.SaveReport(ReportPath);
        }
    }
}
