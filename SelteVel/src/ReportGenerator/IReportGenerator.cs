namespace SelteVel.ReportGenerator
{
    /// <summary>
    /// Named by every report writer (CSV, preview, Excel); nothing calls a writer through it.
    /// </summary>
    public interface IReportGenerator
    {
    }
}
