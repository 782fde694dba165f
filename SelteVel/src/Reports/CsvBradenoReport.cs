namespace SelteVel.Reports
{
	/// <summary>
	/// CSV export for the "BRADENO" provider (ReportsFactory). Written from its callers: the rows and
	/// columns are those of CsvReport; like BRADENOReport, the files go to the job folder itself,
	/// which is the folder the report dialogs open for this provider.
	/// </summary>
	class CsvBradenoReport : CsvReport
	{
		public override void SetReportFolder() => ReportFolder = entBll.DocumentJobFolder;
	}
}
