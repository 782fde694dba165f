namespace SelteVel.Reports
{
    /// <summary>
    /// Excel report for the "bririren" provider (ReportsFactory). Written from its callers, which use
    /// only the ReportBase members: it writes the DefaultReport sheets from the default template.
    /// </summary>
    class BRIRIRENReport : DefaultReport
    {
    }
}
