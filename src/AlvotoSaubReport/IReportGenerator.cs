/*
 * Declares what a report generator offers: a period and sampling step, chart and event switches,
 * progress notification, and calls that write the file, count pages and suggest a file name.
 */
namespace AlvotoSaubReport
{
	public interface IReportGenerator
	{
		DateTime Begin { get; set; }
		DateTime End { get; set; }
		TimeSpan Step { get; set; }
		bool WithCharts { get; set; }
		bool WithEvents { get; set; }

		event EventHandler<ProgressEventArgs>? OnProgress;

		void Make(string fileName);
		int GetPagesCount();
		string GetReportDefaultFileName();
	}

	public class ProgressEventArgs : EventArgs
	{
		public string Operation { get; set; } = "";
		public float Progress { get; set; }
		public int CurrentPage { get; set; }
		public int TotalPages { get; set; }
	}
}
