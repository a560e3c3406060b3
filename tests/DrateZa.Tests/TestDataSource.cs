/*
 * Every time in SaubTimes yields one saub item built by MakeSaub and one spin item that carries
 * only its date. Analyze reports the earliest and latest of those times, or an empty result when
 * there are none. Tests fill the lists, may swap MakeSaub, then call Make.
 */
using AlvotoSaubReport.Model;
using UglyToad.PdfPig;

namespace DrateZa.Tests
{
	/// <summary>
	/// The caller's data in memory, in UTC; the items are made anew on each call, as a database would.
	/// </summary>
	class TestDataSource : IReportDataSource
	{
		/// <summary>
		/// The offset of 5 hours matches the tests' pairing of 05:00 UTC with 10:00 in the report.
		/// </summary>
		public WellInfoReport Info { get; } = new()
		{
			Customer = "Заказчик",
			Deposit = "Месторождение",
			Cluster = "Куст7",
			Well = "Скв12",
			TimeZoneId = "Asia/Yekaterinburg",
			TimeZoneOffsetTotalHours = 5,
		};
		public List<DateTime> SaubTimes { get; } = new();
		public Func<DateTime, DataSaubReport> MakeSaub { get; set; } = t => new DataSaubReport
		{
			Date = t, Mode = 1, IdFeedRegulator = 1, WellDepth = 1000, BitDepth = 990, RotorTorque = 10,
		};
		public List<MessageReport> Messages { get; } = new();

		public WellInfoReport GetWellInfo() => Info;

		public AnalyzeResult Analyze() => SaubTimes.Count == 0 ? new()
			: new() { MinDate = SaubTimes.Min(), MaxDate = SaubTimes.Max() };

		public IEnumerable<DataSaubReport> GetDataSaubItems(DateTime begin, DateTime end) =>
			SaubTimes.Where(t => begin <= t && t < end).Select(MakeSaub).ToList();

		public IEnumerable<DataSpinReport> GetDataSpinItems(DateTime begin, DateTime end) =>
			SaubTimes.Where(t => begin <= t && t < end).Select(t => new DataSpinReport { Date = t }).ToList();

		public IEnumerable<MessageReport> GetMessages(DateTime begin, DateTime end) =>
			Messages.Where(m => begin <= m.Date && m.Date < end).ToList();

		/// <summary>Makes the report into a new file and opens it.</summary>
		public static PdfDocument Make(ReprotGeneratorPdf generator)
		{
			// The GUID folder does not exist yet, so Make has to create it; the caller disposes
			// the returned document.
			var fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "report.pdf");
			generator.Make(fileName);
			return PdfDocument.Open(fileName);
		}
	}
}
