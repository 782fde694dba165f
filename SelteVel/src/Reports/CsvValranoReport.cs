namespace SelteVel.Reports
{
	/// <summary>
	/// CSV export for the "Valrano" provider (ReportsFactory). Written from its callers, which use only
	/// the ReportBase members: the files carry the rows and columns of CsvReport.
	/// </summary>
	class CsvValranoReport : CsvReport
	{
	}
}
