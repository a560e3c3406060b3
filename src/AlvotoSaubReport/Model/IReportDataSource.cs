namespace AlvotoSaubReport.Model
{
	/// <summary>
	/// The report's data, handed in by the library's caller.
	/// The getters return the items with begin &lt;= Date &lt; end; all times are UTC.
	/// </summary>
	public interface IReportDataSource
	{
		WellInfoReport GetWellInfo();
		AnalyzeResult Analyze();
		IEnumerable<DataSaubReport> GetDataSaubItems(DateTime begin, DateTime end);
		IEnumerable<DataSpinReport> GetDataSpinItems(DateTime begin, DateTime end);
		IEnumerable<MessageReport> GetMessages(DateTime begin, DateTime end);
	}
}

