namespace SelteVel.ReportGenerator
{
    /// <summary>
    /// What every report writer (CSV, preview, Excel) offers a report: its file type, opening
    /// from a template and saving.
    /// </summary>
    public interface IReportGenerator
    {
        string FileType { get; }
        void OpenReport(string TemplatePath, string ReportPath);
        void SaveReport(string ReportPath);
    }
}
