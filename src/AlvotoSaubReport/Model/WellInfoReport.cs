/*
 * Plain data holders: well details for the report header with its time zone, an operator message
 * with an optional user, and the earliest and latest sample times a source reports.
 */
namespace AlvotoSaubReport.Model
{
	public class WellInfoReport
	{
		public string? Customer { get; set; }
		public string? Deposit { get; set; }
		public string? Cluster { get; set; }
		public string? Well { get; set; }
		public DateTime? DrillingStartDate { get; set; }
		public string? TimeZoneId { get; set; }
		public double TimeZoneOffsetTotalHours { get; set; }
	}

	public class MessageReport
	{
		public DateTime Date { get; set; }
		public string Text { get; set; } = "";
		public string? User { get; set; }
	}

	public class AnalyzeResult
	{
		public DateTime MinDate { get; set; }
		public DateTime MaxDate { get; set; }
	}
}
