/*
 * Base for Excel reports: the constructor gets a generator from ReportGeneratorFactory by the
 * overridable provider name and copies its FileType, and derived reports write through that
 * excelGenerator. Derived classes can override the two empty hooks to set up delegates and sheet
 * indices. The helpers here turn numbers into cell values, fill three-cell calculation-info blocks
 * and convert between column letters and indices.
 */
using BridaNex;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using static BridaNex.Helper;
using static SelteVel.ReportGenerator.ExcelGenerator;

namespace SelteVel.Reports
{
    abstract class ExcelBase : ReportBase
    {
        public ExcelGenerator excelGenerator;
        /// <summary>
        /// 1,048,576 is the row limit of an Excel worksheet.
        /// </summary>
        public readonly int MaxRowsCount = 1048576;
        /// <summary>
        /// Read from the settings singleton once per report instance, when fields are initialised.
        /// </summary>
        protected int RoundingPrecision = Settings.Instance.ConfigSection.Calculation.RoundingPrecision;
        protected CellFormatM ge;
        protected CellFormatM buildingNameCF;
        /// <summary>
        /// Keys match regardless of case, so any casing of a calculation-type name reaches the same
        /// sheet index.
        /// </summary>
        protected Dictionary<string, int> ExcelSheetIndicesByCalcType = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        public ExcelBase() : base()
        {
            // ReportGeneratorProvider is virtual and is read inside the base constructor, so an
            // override runs before the derived constructor body and must not rely on fields that
            // body sets.
            excelGenerator = ReportGeneratorFactory.CreateReportGeneratorInstance(ReportGeneratorProvider);
            this.FileType = excelGenerator.FileType;
        }

        protected virtual string ReportGeneratorProvider
        {
            get
            {
                return "OpenXmlGenerator";
            }
        }

        protected virtual void DefineDelegateMethods()
        {
        }

        protected virtual void DefineExcelSheetIndices()
        {
        }


        //For Comparisons reports
        protected object CreateCellValue(double value, double threshold = 0, string belowThresholdText = "N/R")
        {
            // A value under the threshold is replaced by the given text; infinity is written as
            // text, while NaN fails the comparison and passes through (the generator writes it as "N/A").
            if(value < threshold)
            {
                // Example with defaults: -0.2 gives "N/R", 0 and 3.5 come back unchanged as
                // doubles, and positive infinity becomes its string form.
                return belowThresholdText;
            }
            else if (Double.IsInfinity(value))
            {
                return value.ToString();
            }
            else
            {
                return value;
            }

        }

        public override int GetTemplateVersionForFile(string filePath)
        {
            return excelGenerator.GetTemplateVersion(filePath);
        }

        protected static string FontName = "Calibri";

        // Font colours (ARGB hex) and the plain row format of the SGA/DD sheets.
        public const string black_HTML = "FF000000", white_HTML = "FFFFFFFF", red_HTML = "FFFF0000", orange_HTML = "FFFFA500",
            green_HTML = "FF00B050", green2_HTML = "FF92D050";
        /// <summary>
        /// A new CellFormatM is built on every read, so a caller can change the returned format
        /// without affecting other callers.
        /// </summary>
        public static CellFormatM SGA_ROW_HEIGHT => new CellFormatM();

        /// <summary>
        /// Copies the first three calculation-info entries for calctype into consecutive cells and
        /// advances cellindex by three. When the entity has no entry for calctype, nothing is
        /// written and cellindex stays put, so later columns shift left.
        /// </summary>
        protected void FillCalcInfo(ComputableEntity e, CalculationType calctype, List<CellM> cells, ref int cellindex)
        {
            if (e.CalculationsInfo.ContainsKey(calctype))
            {
                cells[cellindex++].Content = e.CalculationsInfo[calctype][0];
                cells[cellindex++].Content = e.CalculationsInfo[calctype][1];
                cells[cellindex++].Content = e.CalculationsInfo[calctype][2];
            }
        }

        /// <summary>
        /// Always fills three cells (date, version, method) and advances cellindex by three.
        /// </summary>
        protected void FillCalcInfo(ResultDetails resultDtls, List<CellM> cells, ref int cellindex)
        {
            cells[cellindex++].Content = resultDtls.CalcDateTime;
            cells[cellindex++].Content = resultDtls.Version;
            cells[cellindex++].Content = resultDtls.CalcMethod;
        }

        protected string GetLetterFor(int index)
        {
            return BridaNex.ReportHelper.GetLetterFor(index);
        }

        public int GetIndexFor(string letter)
        {
            return BridaNex.ReportHelper.GetIndexFor(letter);
        }
    }
}
