using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using System;
using A = DocumentFormat.OpenXml.Drawing;
using Xdr = DocumentFormat.OpenXml.Drawing.Spreadsheet;
using Fill = DocumentFormat.OpenXml.Spreadsheet.Fill;
using Font = DocumentFormat.OpenXml.Spreadsheet.Font;
using ExcelVerticalAlignment = DocumentFormat.OpenXml.Spreadsheet.VerticalAlignmentValues;

namespace SelteVel.ReportGenerator
{
    /// <summary>
    /// This class required to be an internal class, to avoid having user incorrectly use it.
    /// </summary>
    internal partial class OpenXmlGenerator : ExcelGenerator
    {
        /// <summary>
        /// Internal workbook writer; the default font is registered at construction, so its
        /// defaults are Verdana at size 11 unless the caller passes others.
        /// </summary>
        public OpenXmlGenerator(string folderLocationPath, 
                                string fileNameWithoutExtension, 
                                string workbookRelId, 
                                string defaultFont="Verdana",
                                Int32 defaultFontSize=11)
        {
            FolderLocationPath = folderLocationPath;
            FileNameWithoutExtension = fileNameWithoutExtension;
            // The saved name is built from fileNameWithoutExtension,
            // e.g. "Sales" gives "Sales.xlsx".
            FileNameWithExtension = fileNameWithoutExtension + ".xlsx";
            WorkbookRelId = workbookRelId;

            // Registered before any other font so it comes first in the font list; passing false
            // leaves it not bold.
            AddFont(defaultFont, defaultFontSize, false);
        }
    }
}
