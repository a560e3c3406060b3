/*
 * Writes a PDF report of made-up drilling data, to the file named by the first argument or else
 * report.pdf. The generator gets a local-time period, a one-minute step, and both charts and
 * events; each progress event is printed before Make writes the file. ExampleDataSource computes
 * each sample from its time alone, so repeated calls over a range give the same values. Each of
 * its timed getters walks one fixed four-hour UTC grid and keeps only the times inside the
 * half-open range asked for.
 */
using AlvotoSaubReport.Model;
using DrateZa;

var fileName = args.Length > 0 ? args[0] : "report.pdf";
// Begin and End minus the five-hour offset are 17:00 to 21:00 UTC, exactly the span the data
// source covers.
var generator = new ReprotGeneratorPdf(new ExampleDataSource())
{
	// the well's time
	Begin = new DateTime(2026, 11, 30, 22, 0, 0),
	End = new DateTime(2026, 12, 1, 2, 0, 0),
	Step = TimeSpan.FromMinutes(1),
	WithCharts = true,
	WithEvents = true,
};
// Progress is padded to three characters with no decimals, so 7.6 prints as "  8%".
generator.OnProgress += (_, e) => Console.WriteLine($"{e.Progress,3:0}% {e.Operation} (page {e.CurrentPage} of {e.TotalPages})");
generator.Make(fileName);
Console.WriteLine($"Written: {fileName} (a default name would be {generator.GetReportDefaultFileName()})");

/// <summary>
/// Four hours of generated drilling data of a well at UTC+5, made anew on each call, as a database would.
/// </summary>
class ExampleDataSource : IReportDataSource
{
	private static readonly DateTime start = new(2026, 11, 30, 17, 0, 0, DateTimeKind.Utc);
	private static readonly DateTime end = start.AddHours(4);
	/// <summary>
	/// Indexed by m / 25 below, so the mode changes every 25 minutes and repeats after 200; at m =
	/// 60 the index is 2 and the mode 2.
	/// </summary>
	private static readonly int[] modes = { 1, 3, 2, 1, 0, 4, 5, 6 };

	public WellInfoReport GetWellInfo() => new()
	{
		Customer = "ООО «Нефтебурсервис»",
		Deposit = "Приобское",
		Cluster = "114",
		Well = "2207",
		DrillingStartDate = new DateTime(2026, 11, 20),
		TimeZoneId = "Asia/Yekaterinburg",
		TimeZoneOffsetTotalHours = 5,
	};

	public AnalyzeResult Analyze() => new() { MinDate = start, MaxDate = end };

	public IEnumerable<DataSaubReport> GetDataSaubItems(DateTime begin, DateTime end) =>
		Times(begin, end, 10).Select(t =>
		{
			// m is minutes since 17:00 UTC and drives every channel; depth climbs 0.4 per minute,
			// from 1500 to about 1596 at the last sample, 10 s before the end.
			var m = (t - start).TotalMinutes;
			var depth = 1500 + m * 0.4;
			return new DataSaubReport
			{
				Date = t,
				Mode = modes[(int)(m / 25) % modes.Length],
				IdFeedRegulator = 1 + (int)(m / 15) % 5,
				WellDepth = depth,
				BitDepth = depth - 2 - 2 * Math.Sin(m / 9),
				BlockPosition = 15 + 10 * Math.Sin(m / 5),
				BlockSpeed = 60 + 40 * Math.Sin(m / 7),
				Pressure = 120 + 20 * Math.Sin(m / 11),
				PressureSp = 130,
				PressureSpDevelop = 110,
				HookWeight = 80 + 10 * Math.Cos(m / 6),
				AxialLoad = 8 + 4 * Math.Sin(m / 4),
				RotorTorque = 12 + 5 * Math.Cos(m / 3),
				RotorSpeed = 60 + 20 * Math.Sin(m / 13),
				Flow = 32 + 4 * Math.Sin(m / 8),
				Pump0Flow = 16,
				Pump1Flow = m % 60 < 30 ? 16 : null,
				Pump2Flow = 0,
			};
		}).ToList();

	public IEnumerable<DataSpinReport> GetDataSpinItems(DateTime begin, DateTime end) =>
		Times(begin, end, 30).Select(t =>
		{
			// Truncated to whole minutes: the torque master is on in minutes 0 to 19 of each 40,
			// the spin master in 30 to 39, and neither in 20 to 29.
			var m = (int)(t - start).TotalMinutes;
			return new DataSpinReport { Date = t, Mode = 1, IsWorkingTorqueMaster = m % 40 < 20, IsWorkingSpinMaster = m % 40 >= 30 };
		}).ToList();

	public IEnumerable<MessageReport> GetMessages(DateTime begin, DateTime end) => new[]
	{
		new MessageReport { Date = start.AddMinutes(5), Text = "Начало бурения интервала", User = "Иванов И. И." },
		new MessageReport { Date = start.AddMinutes(40), Text = "Превышение давления", User = "Иванов И. И." },
		new MessageReport { Date = start.AddMinutes(95), Text = "Включен регулятор подачи", User = null },
		new MessageReport { Date = start.AddMinutes(130), Text = "Смена бригады", User = "Петров П. П." },
		new MessageReport { Date = start.AddMinutes(200), Text = "Наращивание", User = "Петров П. П." },
	}.Where(m => begin <= m.Date && m.Date < end).ToList();

	private static IEnumerable<DateTime> Times(DateTime begin, DateTime end, int seconds)
	{
		// The grid is anchored at start, not begin, so a begin between grid points yields the next
		// point, and a range outside the four hours yields nothing.
		for (var t = start; t < ExampleDataSource.end; t = t.AddSeconds(seconds))
			if (begin <= t && t < end)
				yield return t;
	}
}
