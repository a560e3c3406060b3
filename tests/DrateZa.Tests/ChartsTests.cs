/*
 * Checks the chart pages: each test puts a time every 30 seconds from BeginUtc into SaubTimes,
 * builds a generator over whole 64-minute spans with MakeGenerator, renders it through
 * TestDataSource.Make and reads it back with PdfPig.
 */
using AlvotoSaubReport.Model;
using UglyToad.PdfPig.Outline;
using Xunit;

namespace DrateZa.Tests
{
	public class ChartsTests
	{
		// 10:00 in the well's time (UTC+5)
		internal static readonly DateTime BeginUtc = new(2026, 3, 1, 5, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// Begin and End are in the well's time, spans × 64 minutes apart, so spans = 3 gives 10:00
		/// to 13:12.
		/// </summary>
		internal static ReprotGeneratorPdf MakeGenerator(TestDataSource dataSource, int spans) => new(dataSource)
		{
			Begin = new DateTime(2026, 3, 1, 10, 0, 0),
			End = new DateTime(2026, 3, 1, 10, 0, 0).AddMinutes(64 * spans),
			Step = TimeSpan.FromMinutes(1),
			WithCharts = true,
		};

		[Fact]
		public void ChartPagesForSpansWithData()
		{
			var dataSource = new TestDataSource();
			// 128 minutes of data fill only the first two spans, so the third, 12:08 to 13:12,
			// gets no items.
			for (var t = BeginUtc; t < BeginUtc.AddMinutes(128); t = t.AddSeconds(30))
				dataSource.SaubTimes.Add(t);
			var generator = MakeGenerator(dataSource, 3);

			using var pdf = TestDataSource.Make(generator);

			var chartPages = Enumerable.Range(1, pdf.NumberOfPages).Select(pdf.GetPage)
				.Where(p => EventsTests.Band(p, true).StartsWith("Раздел\"графики\"")).ToList();
			Assert.Equal(new[] { 2, 3 }, chartPages.Select(p => p.Number));
			Assert.Equal("Раздел\"графики\"c01.03.2610:00по01.03.2611:04", EventsTests.Band(chartPages[0], true));
			Assert.Equal("Раздел\"графики\"c01.03.2611:04по01.03.2612:08", EventsTests.Band(chartPages[1], true));
			foreach (var page in chartPages)
			{
				Assert.Equal($"{page.Number}", EventsTests.Band(page, false));
				var text = page.Text.Replace(" ", "");
				foreach (var title in new[] { "Ручной", "Блокировка", "Моментнароторе", "Скоростьбурения", "Рабочеедавление" })
					Assert.Contains(title, text);
			}
			Assert.Contains("10:30", chartPages[0].Text);
			// 05:30 is the UTC time of 10:30, so its absence shows that the axis labels are in
			// well time.
			Assert.DoesNotContain("05:30", chartPages[0].Text);
			Assert.Contains("11:30", chartPages[1].Text);
			Assert.Equal(pdf.NumberOfPages, generator.GetPagesCount());

			Assert.True(pdf.TryGetBookmarks(out var bookmarks));
			var charts = Assert.IsType<DocumentBookmarkNode>(bookmarks.Roots[1]);
			Assert.Equal(("Графики", 2), (charts.Title, charts.PageNumber));
			// Both spans lie on 01.03.2026, so one day node points at the first chart page.
			var day = Assert.IsType<DocumentBookmarkNode>(Assert.Single(charts.Children));
			Assert.Equal(("01.03.2026", 2), (day.Title, day.PageNumber));
		}

		[Fact]
		public void FeedRegulatorStripFollowsItsOwnValue()
		{
			var dataSource = new TestDataSource();
			for (var t = BeginUtc; t < BeginUtc.AddMinutes(64); t = t.AddSeconds(30))
				dataSource.SaubTimes.Add(t);
			// The regulator id switches from 1 to 5 halfway through the one span.
			dataSource.MakeSaub = t => new DataSaubReport
			{
				Date = t, Mode = 1, WellDepth = 1000, BitDepth = 990,
				IdFeedRegulator = t < BeginUtc.AddMinutes(32) ? 1 : 5,
			};

			using var pdf = TestDataSource.Make(MakeGenerator(dataSource, 1));

			var fills = pdf.GetPage(2).Paths.Where(p => p.IsFilled && p.FillColor != null)
				.Select(p => p.FillColor!.ToRGBValues()).ToList();
			// ToRGBValues gives components from 0 to 1, so the fill sought is RGB 255, 128, 0.
			Assert.Contains(fills, c => c.r == 1 && Math.Abs(c.g - 128 / 255.0) < 0.01 && c.b == 0);
		}

		[Fact]
		public void ChartPageWithoutDepthsLeavesTheirCellsEmpty()
		{
			var dataSource = new TestDataSource();
			for (var t = BeginUtc; t < BeginUtc.AddMinutes(64); t = t.AddSeconds(30))
				dataSource.SaubTimes.Add(t);
			// WellDepth is unset and BitDepth is null for the first 32 minutes; the page must
			// still render, showing 990 from the second half.
			dataSource.MakeSaub = t => new DataSaubReport { Date = t, Mode = 1, BitDepth = t < BeginUtc.AddMinutes(32) ? null : 990 };

			using var pdf = TestDataSource.Make(MakeGenerator(dataSource, 1));

			var text = pdf.GetPage(2).Text;
			Assert.Contains("10:30", text);
			Assert.Contains("990", text);
		}
	}
}
