/*
 * Maps a provider name and a CSV flag to a report class, builds it by reflection and makes sure
 * its report folder exists on disk. The name is lowercased and compared against fixed strings in
 * one if/else chain. The first match picks a type name, which Type.GetType resolves and
 * Activator.CreateInstance builds with its parameterless constructor. Callers get a ReportBase
 * whose folder exists, or null when nothing could be built.
 */
using System;

namespace SelteVel.Reports
{
    public class ReportsFactory
    {
        /// <summary>
        /// provider must not be null, because ToLower is called on it before any check. Returns
        /// null when the chosen type name doesn't resolve or the built object isn't a ReportBase.
        /// </summary>
        public static ReportBase CreateInstance(string provider, bool csv)
        {
            // Lowercasing makes matching case-insensitive, so "PartOSM" and "partosm" pick the
            // same class. Every literal below is therefore written in lowercase.
            provider = provider.ToLower();
            Type classtype;
            // "report preview" and "partosm" are tested before the csv flag, so they win whichever
            // value csv has.
            if (provider.Equals("report preview"))
            {
                classtype = Type.GetType("SelteVel.Reports.PreviewReport");
            }
            else if (provider.Equals("partosm"))
            {
                classtype = Type.GetType("SelteVel.Reports.PartOSMReport");
            }
            else
                if (csv)
            {
                // With csv true, only the names below get their own CSV class. Any other provider
                // falls to CsvReport, including one like "lumina" that has a non-CSV class further
                // down.
                if (provider.Equals("bradeno"))
                {
                    classtype = Type.GetType("SelteVel.Reports.CsvBradenoReport");
                }
                else if (provider.Equals("gh"))
                {
                    classtype = Type.GetType("SelteVel.Reports.CsvGHReport");
                }
                else if (provider.Equals("csvhelper"))
                {
                    classtype = Type.GetType("SelteVel.Reports.CsvHelper");
                }
                else if (provider.Equals("valrano"))
                {
                    classtype = Type.GetType("SelteVel.Reports.CsvValranoReport");
                }
                else if (provider.Equals("sketchup"))
                {
                    classtype = Type.GetType("SelteVel.Reports.CsvSketchupReport");
                }
                else if (provider.Equals("cyranor"))
                {
                    classtype = Type.GetType("SelteVel.Reports.CsvCyraNorReport");
                }
                else if (provider.Equals("alronex"))
                {
                    classtype = Type.GetType("SelteVel.Reports.CsvAlroNex");
                }
                else if (provider.Equals("belrilin mitadex") || provider.Equals("delvapatman"))
                {
                    classtype = Type.GetType("SelteVel.Reports.CsvBelrilinReport");
                }
                else
                {
                    classtype = Type.GetType("SelteVel.Reports.CsvReport");
                }
            }
            else if (provider.Equals("qualavik solsaren") || provider.Equals("ansteyhorne"))
            {
                classtype = Type.GetType("SelteVel.Reports.QualavikReport");
            }
            else if (provider.Equals("syravex partnership llp"))
            {
                classtype = Type.GetType("SelteVel.Reports.SyravexReport");
            }
            else if (provider.Equals("belrilin mitadex") || provider.Equals("delvapatman"))
            {
                classtype = Type.GetType("SelteVel.Reports.BelrilinReport");
            }
            else if (provider.Equals("galvevio"))
            {
                classtype = Type.GetType("SelteVel.Reports.Eb7Report");
            }
            else if (provider.Equals("cyrania"))
            {
                classtype = Type.GetType("SelteVel.Reports.CYRANIAReport");
            }
            else if (provider.Equals("bradeno"))
            {
                classtype = Type.GetType("SelteVel.Reports.BRADENOReport");
            }
            else if (provider.Equals("lumina"))
            {
                classtype = Type.GetType("SelteVel.Reports.LuminaReport");
            }
            else if (provider.Equals("valrano"))
            {
                classtype = Type.GetType("SelteVel.Reports.ValranoReport");
            }
            else if (provider.Equals("cyranor"))
            {
                classtype = Type.GetType("SelteVel.Reports.CyraNorReport");
            }
            else if (provider.Equals("bririren"))
            {
                classtype = Type.GetType("SelteVel.Reports.BRIRIRENReport");
            }
            else if (provider.Equals("fenralix"))
            {
                classtype = Type.GetType("SelteVel.Reports.FenralixReport");
            }
            else if (provider.Equals("solraren"))
            {
                classtype = Type.GetType("SelteVel.Reports.SolrarenReport");
            }
            else if (provider.Equals("alrerix"))
            {
                classtype = Type.GetType("SelteVel.Reports.AlrerixReport");
            }
            else if (provider.Equals("renvomex"))
            {
                classtype = Type.GetType("SelteVel.Reports.RENVOMEXReport");
            }
            else if (provider.Equals("lansabex"))
            {
                classtype = Type.GetType("SelteVel.Reports.LansaBexReport");
            }
            else if (provider.Equals("cybenia"))
            {
                classtype = Type.GetType("SelteVel.Reports.CybeNiaReport");
            }
            else if (provider.Equals("sketchup"))
            {
                classtype = Type.GetType("SelteVel.Reports.SketchupReport");
            }
            else
            {
                // Any non-CSV provider that matched nothing above ends here, for example
                // "unknown".
                classtype = Type.GetType("SelteVel.Reports.DefaultReport");
            }
            // report stays null when Type.GetType returned null. That happens when neither the
            // calling assembly nor the core library holds a type with that name.
            System.Object report = null;
            if (null != classtype)
                report = Activator.CreateInstance(classtype);

            // as yields null instead of throwing when the instance is not a ReportBase, and that
            // null is what gets returned.
            ReportBase reportBase = report as ReportBase;
            if (reportBase != null) {
                // ReportFolder is read only after SetReportFolder has run, so these two calls must
                // stay in this order. CreateDirectory does nothing if the folder already exists
                // and creates any missing parent folders.
                reportBase.SetReportFolder();
                System.IO.Directory.CreateDirectory(reportBase.ReportFolder);
            }
            return reportBase;
        }
    }
}
