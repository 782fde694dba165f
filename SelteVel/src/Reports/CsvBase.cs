using BridaNex;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.Results;
using System;
using System.Collections.Generic;

namespace SelteVel.Reports {
    /// <summary>
    /// Convenience methods for csv based reports. Only one file is supported.
    /// </summary>
    public abstract class CsvBase : ReportBase {
        protected CsvGenerator csvGenerator;

        public CsvBase() {
            // The generator is created by type name, so renaming or moving CsvGenerator breaks
            // this at run time rather than at compile time.
            csvGenerator = Activator.CreateInstance(Type.GetType("SelteVel.ReportGenerator.CsvGenerator")) as CsvGenerator;
            // FileType is copied from the generator so the report extension follows whatever the
            // generator writes.
            FileType = csvGenerator.FileType;
        }

        #region Header and rows
        /// <summary>
        /// Call me. Use me to add additional headers for whatever derrived report type you created.
        /// </summary>
        /// <param name="columnInfos"></param>
        protected virtual void AddHeader(List<ColumnInfo> columnInfos) {//derrived classes call the overiden function before their own version
            // Headers are keyed by column name, so adding the same name twice collides in
            // HeaderRow.
            columnInfos.ForEach(ci=> {
                csvGenerator.HeaderRow.Add(ci.ColumnName, ci);
            });
        }

        /// <summary>
        /// Call me. Use me to delete content of the headerRow, don't just call it csvGenerator.HeaderRow.Remove(1) in your own class
        /// or you'll miss it for derrived classes.
        /// </summary>
        /// <param name="headers"></param>
        protected virtual void RemoveHeader(int[] headers) { //derrived classes call the overiden function before their own version
            // Each entry is removed in the order given; overrides call this base version before
            // removing their own headers.
            foreach (int h in headers) {
                csvGenerator.HeaderRow.Remove(h);
            }
        }
        //----------------------------------------------------------------
        /// <summary>
        /// Call me. Use me to add datarows for whatever derrived report type you created.
        /// </summary>
        protected virtual void AddDataToColumn(int columnName, string data) {
            csvGenerator.AddDataToColumn(columnName, data, false);
        }

        /// <summary>
        /// Call me. Use me to start a datarow for whatever derrived report type you created.
        /// </summary>
        protected virtual void StartCurrentDataRow() {
            csvGenerator.StartCurrentDataRow();
        }

        /// <summary>
        /// Call me. Use me to append a datarow for whatever derrived report type you created.
        /// </summary>
        protected virtual void AppendCurrentDataRow() {
            // Appends the row with true, the only setting this base class ever uses.
            csvGenerator.AppendCurrentDataRow(true);
        }
        #endregion
        //----------------------------------------------------------------

        #region common methods for report creation
        /// <summary>
        /// Adds calculation date/time, calculationVersion and calctype to the current row, starting with columnname given
        /// </summary>
        protected void AddCalculationInfo(ResultDetails rd, int calcDateName, int calcVersionName, int calcMethodName) {
            // A leading space is added before the date.
            AddDataToColumn(calcDateName, $" {rd.CalcDateTime}");
            AddDataToColumn(calcVersionName, rd.Version);
            AddDataToColumn(calcMethodName, rd.CalcMethod);
        }
        //...........................................................
        protected string CreateString(double value, double threshold, string belowThresholdText, string format = "") {
            if (value < threshold) {
                return belowThresholdText;
            }
            else {
                if (string.IsNullOrWhiteSpace(format)) {
                    return value.ToString();
                }
                else {
                    return value.ToString(format);
                }
            }
        }
        /// <summary>
        /// North-facing results always show "North" and never a number, whatever the value.
        /// </summary>
        protected string CreateAPSHString(bool isNorth, double value, double threshold, string belowThresholdText, string format = "") {
            if (isNorth) {
                return "North";
            }
            else {
                return CreateString(value, threshold, belowThresholdText, format);
            }
        }



        #endregion
    }
}
