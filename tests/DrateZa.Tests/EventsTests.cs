/*
 * Checks the events section. Messages are listed in the well's time after the title page. Each
 * page has a top band naming the section and the span of its messages, and its number in the
 * bottom band. There is one bookmark per day, and a period without messages adds nothing. Band
 * reads those bands by word position within 40 points of an edge.
 */
using AlvotoSaubReport.Model;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Outline;
using Xunit;

namespace DrateZa.Tests
{
	public class EventsTests
	{
		/// <summary>The text of the page's top or bottom band, without spaces.</summary>
		internal static string Band(Page page, bool top) => string.Concat(page.GetWords()
			.Where(w => top ? w.BoundingBox.Bottom > page.Height - 40 : w.BoundingBox.Top < 40)
			.Select(w => w.Text));

		[Fact]
		public void EventsPagesShowMessagesInWellTime()
		{
			var dataSource = new TestDataSource();
			var firstUtc = new DateTime(2026, 3, 1, 12, 0, 0, DateTimeKind.Utc); // 17:00 in the well's time
			// The 30 messages, 15 minutes apart, run from 17:00 to 00:15 the next day in well
			// time; the last one has no user.
			for (var i = 1; i <= 30; i++)
				dataSource.Messages.Add(new MessageReport { Date = firstUtc.AddMinutes(15 * (i - 1)), Text = $"Сообщение{i:00}", User = i == 30 ? null : "Оператор" });
			var generator = new ReprotGeneratorPdf(dataSource)
			{
				Begin = new DateTime(2026, 3, 1, 16, 0, 0),
				End = new DateTime(2026, 3, 2, 16, 0, 0),
				WithEvents = true,
			};

			using var pdf = TestDataSource.Make(generator);

			Assert.Equal(3, pdf.NumberOfPages);
			Assert.Equal(pdf.NumberOfPages, generator.GetPagesCount());
			Assert.Contains("ЖУРНАЛСОБЫТИЙ", pdf.GetPage(1).Text.Replace(" ", ""));
			Assert.DoesNotContain("ВРЕМЕННАЯ", pdf.GetPage(1).Text);
			var page2 = pdf.GetPage(2).Text;
			// Page 2 holds messages 1 to 27, from 17:00 to 23:30 (17:00 plus 26 × 15 minutes).
			Assert.Equal(27, Enumerable.Range(1, 30).Count(i => page2.Contains($"Сообщение{i:00}")));
			Assert.Contains("01.03.2026", page2);
			Assert.Contains("17:00:00", page2);
			// 12:00:00 is the first message's UTC time.
			Assert.DoesNotContain("12:00:00", page2);
			Assert.Equal("Раздел\"События\"c01.03.2617:00по01.03.2623:30", Band(pdf.GetPage(2), true));
			Assert.Equal("2", Band(pdf.GetPage(2), false));
			var page3 = pdf.GetPage(3).Text;
			Assert.Equal(new[] { 28, 29, 30 }, Enumerable.Range(1, 30).Where(i => page3.Contains($"Сообщение{i:00}")));
			Assert.Contains("02.03.2026", page3);
			Assert.Contains("00:15:00", page3);
			Assert.Equal("Раздел\"События\"c01.03.2623:45по02.03.2600:15", Band(pdf.GetPage(3), true));
			Assert.Equal("3", Band(pdf.GetPage(3), false));

			Assert.True(pdf.TryGetBookmarks(out var bookmarks));
			var messages = Assert.IsType<DocumentBookmarkNode>(bookmarks.Roots[1]);
			Assert.Equal("Сообщения", messages.Title);
			Assert.Equal(2, messages.PageNumber);
			// Page 3 starts at 23:45 on 01.03, yet the 02.03.2026 node points to it, because its
			// 00:00 message is that day's first.
			Assert.Equal(new[] { ("01.03.2026", 2), ("02.03.2026", 3) },
				messages.Children.Cast<DocumentBookmarkNode>().Select(b => (b.Title, b.PageNumber)));
		}

		[Fact]
		public void NoMessageInPeriodGivesNoEventsPage()
		{
			var dataSource = new TestDataSource();
			// 5 March UTC lies past the period's end, so GetMessages returns nothing.
			dataSource.Messages.Add(new MessageReport { Date = new DateTime(2026, 3, 5, 0, 0, 0, DateTimeKind.Utc), Text = "Позже" });
			var generator = new ReprotGeneratorPdf(dataSource)
			{
				Begin = new DateTime(2026, 3, 1, 0, 0, 0),
				End = new DateTime(2026, 3, 2, 0, 0, 0),
				WithEvents = true,
			};

			using var pdf = TestDataSource.Make(generator);

			Assert.Equal(1, pdf.NumberOfPages);
			Assert.Equal(1, generator.GetPagesCount());
			Assert.True(pdf.TryGetBookmarks(out var bookmarks));
			// Only the title page's root remains.
			Assert.Single(bookmarks.Roots);
		}
	}
}
