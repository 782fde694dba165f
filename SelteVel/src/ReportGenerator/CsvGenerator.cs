using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BridaNex;

namespace SelteVel.ReportGenerator
{
    /// <summary>
    /// Accumulates the report as two strings: header lines and body lines. Nothing touches the disk
    /// until SaveReport writes header then body.
    /// </summary>
    public class CsvGenerator : IReportGenerator
    {
        private string header;
        private string body;

        // will be populated on Open method
        public Dictionary<int, ColumnInfo> HeaderRow;   // header row data with cell formats for Excel

        // current row data with cell formats for Excel
        public Dictionary<int, ColumnInfo> CurrentDataRow;   // current row data with cell formats for Excel

        // Column names to leave empty
        public HashSet<int> ColumnNamesToLeaveEmpty; // we don't want to save data of these columns

        public string FileType
        {
            get { return "csv"; }
        }

        public void AppendRowToHeader(string commaSeparatedRow)
        {
            this.header += commaSeparatedRow + Environment.NewLine;
        }

        /// <summary>
        /// Add column names to header
        /// </summary>
        private void AddColumnNamesToHeader()
        {
            if (HeaderRow.HasElement())
            {
                List<string> row = new List<string>();
                HeaderRow.OrderBy(kvp => kvp.Value.Index).ToList().ForEach(kvp =>
                {
                    row.Add(kvp.Value.Data);
                });
                header += string.Join(",", row);
                header += $"{Environment.NewLine}{Environment.NewLine}";
            }
        }

        /// <summary>
        /// Resets all state, so OpenReport must run before any other member; the template path is
        /// not read for this format.
        /// </summary>
        public void OpenReport(string TemplatePath = null, string ReportPath = null)
        {
            header = string.Empty;
            body = string.Empty;
            HeaderRow = new Dictionary<int, ColumnInfo>();
            // CurrentDataRow is not reset here, so StartCurrentDataRow must run before data is
            // added or appended.
            ColumnNamesToLeaveEmpty = new HashSet<int>();
        }

        public void SaveReport(string ReportPath)
        {
            // Add column names to header
            AddColumnNamesToHeader();
            // Overwrites any existing file at the path. Values are joined as they are, so a comma
            // or newline inside a value will shift columns.
            File.WriteAllText(ReportPath, header + body, Encoding.UTF8);
        }

        public virtual void StartCurrentDataRow()
        {
            // Each data row starts with every header column present and empty, so columns that get
            // no data still hold their place between commas.
            CurrentDataRow = new Dictionary<int, ColumnInfo>();

            foreach (KeyValuePair<int, ColumnInfo> kvp in HeaderRow)
            {
                ColumnInfo cellInfo = new ColumnInfo(kvp.Value.Index, kvp.Value.ColumnName, "");
                CurrentDataRow.Add(kvp.Key, cellInfo);
            }
        }

        /// <summary>
        /// Columns not in HeaderRow are ignored without error, so only header columns can hold
        /// data.
        /// </summary>
        public virtual void AddDataToColumn(int columnName, string data, bool isForPreview = false)
        {
            if (isForPreview)
            {
                // skip preview contents for csv template
                return;
            }

            if (CurrentDataRow.ContainsKey(columnName))
            {
                CurrentDataRow[columnName].Data = data;
            }
        }

        public virtual void AppendCurrentDataRow(bool addExtraCommaAtLineEnd = true)
        {
            // With no columns, only a line break is written, giving an empty line.
            if (CurrentDataRow.HasElement())
            {
                List<string> row = new List<string>();
                // Columns are ordered by their Index value, not by dictionary key or insertion
                // order. Example: Index values 2, 0, 1 give the data in the order 0, 1, 2.
                CurrentDataRow.OrderBy(kvp => kvp.Value.Index).ToList().ForEach(kvp =>
                {
                    row.Add(kvp.Value.Data);
                });
                body += string.Join(",", row);

                if (addExtraCommaAtLineEnd)
                {
                    // since we are using 1 extra comma for each row (list.count - 1) commas
                    // so we need to add 1 extra comma. Different than Excel file header and body, because header cell template will only contain data.
                    body += ",";
                }
            }
            // Always added, even when the row was empty.
            body += Environment.NewLine;
        }
        /// <summary>
        /// change header row column name
        /// </summary>
        /// <param name="columnName">column name</param>
        /// <param name="data">data</param>
        public void ChangeHeaderRowData(int columnName, string data)
        {
            if (HeaderRow.ContainsKey(columnName))
            {
                HeaderRow[columnName].Data = data;
            }
        }

        public virtual void AppendRowToBody(string commaSeparatedRow)
        {
            // The trailing comma keeps raw rows the same shape as rows from AppendCurrentDataRow
            // with its default extra comma.
            body += commaSeparatedRow + "," + Environment.NewLine;
        }
    }
}
