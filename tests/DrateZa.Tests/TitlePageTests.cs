/*
 * Checks the default file name, and a report with no section turned on: a single title page with
 * the well's details and the period as given, one bookmark, and a final progress event of 100.
 */
using AlvotoSaubReport;
using Xunit;

namespace DrateZa.Tests
{
	public class TitlePageTests
	{
		[Fact]
		public void MakeWritesTitlePageIntoNewFolder()
		{
			var dataSource = new TestDataSource();
			var generator = new ReprotGeneratorPdf(dataSource)
			{
				Begin = new DateTime(2026, 3, 1, 8, 0, 0),
				End = new DateTime(2026, 3, 2, 8, 0, 0),
			};
			var progress = new List<ProgressEventArgs>();
			generator.OnProgress += (_, e) => progress.Add(new() { Operation = e.Operation, Progress = e.Progress });

			// Neither folder exists, so Make must create both levels.
			var fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "sub", "title.pdf");
			generator.Make(fileName);

			using var pdf = UglyToad.PdfPig.PdfDocument.Open(fileName);
			Assert.Equal(1, pdf.NumberOfPages);
			var text = pdf.GetPage(1).Text;
			foreach (var expected in new[] { "Заказчик: Заказчик", "Месторождение: Месторождение", "Куст: Куст7", "Скважина: Скв12", "период: 01.03.2026 08:00 - 02.03.2026 08:00" })
				Assert.Contains(expected.Replace(" ", ""), text.Replace(" ", ""));
			Assert.True(pdf.TryGetBookmarks(out var bookmarks));
			Assert.Equal("Титульный лист", Assert.Single(bookmarks.Roots).Title);
			Assert.Equal(100, progress[^1].Progress);
			Assert.Equal("Отчет успешно сформирован", progress[^1].Operation);
		}

		[Fact]
		public void DefaultFileNameReplacesInvalidCharacters()
		{
			var dataSource = new TestDataSource();
			// The slash, which is not allowed in file names, comes out as an underscore in 12_3.
			dataSource.Info.Well = "12/3";
			var name = new ReprotGeneratorPdf(dataSource).GetReportDefaultFileName();
			Assert.StartsWith("saub_report_Месторождение_Куст7_12_3_", name);
			Assert.EndsWith(".pdf", name);
		}
	}
}
