/*
 * Checks the page that ends the report: with WellDepth rising by one each minute over one
 * 64-minute span, a third page appears that has no section band and exactly one black stroked
 * path.
 */
using AlvotoSaubReport.Model;
using UglyToad.PdfPig.Core;
using Xunit;

namespace DrateZa.Tests
{
	public class DayDepthTests
	{
		[Fact]
		public void ReportEndsWithDepthLineAcrossPage()
		{
			var dataSource = new TestDataSource();
			var beginUtc = ChartsTests.BeginUtc;
			for (var t = beginUtc; t < beginUtc.AddMinutes(60); t = t.AddSeconds(30))
				dataSource.SaubTimes.Add(t);
			dataSource.MakeSaub = t => new DataSaubReport { Date = t, Mode = 1, WellDepth = 1000 + (t - beginUtc).TotalMinutes, BitDepth = 990 };
			var generator = ChartsTests.MakeGenerator(dataSource, 1);

			using var pdf = TestDataSource.Make(generator);

			Assert.Equal(3, pdf.NumberOfPages);
			Assert.Equal(pdf.NumberOfPages, generator.GetPagesCount());
			var page = pdf.GetPage(3);
			Assert.DoesNotContain("Раздел", page.Text);
			var line = Assert.Single(page.Paths, p => p.IsStroked && p.StrokeColor!.ToRGBValues() == (0, 0, 0));
			// The ends of its line segments must start near the top edge, pass near mid-height and
			// finish near the bottom edge.
			var ys = line.SelectMany(s => s.Commands.OfType<PdfSubpath.Line>()).Select(l => l.To.Y).ToList();
			Assert.InRange(ys[0], page.Height - 40, page.Height);
			Assert.InRange(ys[ys.Count / 2], page.Height / 2 - 40, page.Height / 2 + 40);
			Assert.InRange(ys[^1], 0, 40);
		}
	}
}
