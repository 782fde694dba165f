/*
 * Collects report rows in memory as dictionaries keyed by column number instead of CSV text;
 * StartCurrentDataRow begins a row, the add methods fill it, and AppendCurrentDataRow stores it in
 * ReportData.
 */
using System.Collections.Generic;
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;

namespace SelteVel.ReportGenerator
{
    public class PreviewGenerator:CsvGenerator
    {
        public Dictionary<int, object> ReportRow { get; set; }//may contain strings or DrasaVan.DataAccessLayer.Framework.ID
        public string ReportTitle { get; set; }

        public List<Dictionary<int, object>> ReportData = new List<Dictionary<int, object>>();
        public override void StartCurrentDataRow()
        {
            // Must run before the add methods, since ReportRow is null until first set here.
            ReportRow = new Dictionary<int, object>();
        }
        public override void AddDataToColumn(int columnName, string data, bool isForPreview = true)
        {
            // A second write to the same column replaces the first.
            ReportRow[columnName] = data;
        }
        public void AddEntityID(int columnName, ID ID)
        {
            ReportRow[columnName] = ID;
        }
        /// <summary>
        /// Pads each HeaderRow key missing from the row with an empty string before storing it.
        /// </summary>
        public override void AppendCurrentDataRow(bool addExtraCommaAtLineEnd = true)
        {
            foreach (var th in HeaderRow)
            {
                if (!ReportRow.ContainsKey(th.Key))
                {
                    ReportRow.Add(th.Key, string.Empty);
                }
            }

            ReportData.Add(ReportRow);
        }
        /// <summary>
        /// Stores the current ReportRow; commaSeparatedRow is not read.
        /// </summary>
        public override void AppendRowToBody(string commaSeparatedRow)
        {
            ReportData.Add(ReportRow);
        }
    }
}
