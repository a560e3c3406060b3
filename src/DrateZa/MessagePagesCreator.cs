/*
 * Lists well messages as table pages, with a fixed number of rows per page, shown in the well's
 * local time. Begin and End are given in local time and shifted to UTC before each query.
 * GetPagesCount repeats the same query to predict the page count. AddPages fills each chunk's
 * table, header and footer, and adds a root bookmark with one child per day.
 */
using AlvotoSaubReport.Model;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Action;
using iText.Kernel.Pdf.Canvas;
using iText.Kernel.Pdf.Navigation;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;
using System;
using System.Linq;

namespace DrateZa
{
	internal class MessagePagesCreator : PagesCreatorBase
	{
		private readonly IReportDataSource dataSource;

		public DateTime Begin { get; set; }
		public DateTime End { get; set; }
		/// <summary>
		/// Used both to split the messages and to predict the page count, so both stay consistent.
		/// </summary>
		public int MessagesPerPage { get; set; } = 27;

		private float[] tableColumnWidths;

		public MessagePagesCreator(IReportDataSource dataSource)
		{
			this.dataSource = dataSource;

			HeaderPrefix = "Раздел \"События\"";
		}

		public override int GetPagesCount()
		{
			var wellInfo = dataSource.GetWellInfo();
			// FromTimeZoneOffsetHours subtracts the offset; with offset 5, 12:00 local becomes
			// 07:00 UTC.
			var begin = Begin.FromTimeZoneOffsetHours(wellInfo.TimeZoneOffsetTotalHours);
			var end = End.FromTimeZoneOffsetHours(wellInfo.TimeZoneOffsetTotalHours);

			var query = dataSource.GetMessages(
							begin,
							end
						);

			var totalCount = query.Count();

			// For example 55 messages at 27 per page gives ceil(55/27) = 3 pages.
			return (int)Math.Ceiling(1.0 * totalCount / MessagesPerPage);
		}

		public override void AddPages(Document document)
		{
			var wellInfo = dataSource.GetWellInfo();
			var begin = Begin.FromTimeZoneOffsetHours(wellInfo.TimeZoneOffsetTotalHours);
			var end = End.FromTimeZoneOffsetHours(wellInfo.TimeZoneOffsetTotalHours);

			var query = dataSource.GetMessages(
							begin,
							end
						);

			var totalCount = query.Count();
			if (totalCount == 0) return;

			var pageWidth = document.GetPdfDocument().GetDefaultPageSize().GetWidth();
			var dateSizeX = 60f;
			var timeSizeX = 60f;
			var bodyPadding = 100f;
			// The text column takes the remaining width; a 595-point page gives 595 - 100 - 60 -
			// 60 = 375.
			var bodySizeX = pageWidth - bodyPadding - timeSizeX - dateSizeX;
			tableColumnWidths = new float[] { dateSizeX, timeSizeX, bodySizeX, bodyPadding };
			// The root bookmark targets the page that is last when AddPages starts.
			var rootOutline = MakeBookmarkOnCurrentPage("Сообщения", document, document.GetPdfDocument().GetOutlines(false));
			// Starts one day before Begin so the first message normally opens a day bookmark.
			var outline_date = Begin.AddDays(-1);

			for (int i = 0; i < totalCount; i += MessagesPerPage)
			{
				var table = new Table(tableColumnWidths).UseAllAvailableWidth();

				// Each chunk re-runs the query with Skip and Take.
				var messages = query.Skip(i).Take(MessagesPerPage).ToList();
				foreach (var message in messages)
				{
					var dt = message.Date.ToTimeZoneOffsetHours(wellInfo.TimeZoneOffsetTotalHours);

					var dateParagraph = new Paragraph(dt.ToString("dd.MM.yyyy"))
						.AddStyle(StyleBase)
						.SetTextAlignment(TextAlignment.CENTER);

					var timeParagraph = new Paragraph(dt.ToString("HH:mm:ss"))
						.AddStyle(StyleBase)
						.SetTextAlignment(TextAlignment.CENTER);

					var messageParagraph = new Paragraph(message.Text)
						.AddStyle(StyleBase);

					var userParagraph = new Paragraph(message.User ?? "")
						.AddStyle(StyleBase);

					table.AddCell(dateParagraph);
					table.AddCell(timeParagraph);
					table.AddCell(messageParagraph);
					table.AddCell(userParagraph);

					// Compares only the day of month. The bookmark targets the last page as it is
					// before this chunk's table is added.
					if (outline_date.Day != dt.Day)
					{
						outline_date = dt;
						MakeBookmarkOnCurrentPage(dt.ToString("dd.MM.yyyy"), document, rootOutline);
					}
				}

				// The header range spans the first and last message of this chunk, converted back
				// to local time.
				var timeBegin = messages[0].Date.ToTimeZoneOffsetHours(wellInfo.TimeZoneOffsetTotalHours);
				var timeEnd = messages[messages.Count - 1].Date.ToTimeZoneOffsetHours(wellInfo.TimeZoneOffsetTotalHours);
				AddHeader(document, $" c {timeBegin:dd.MM.yy HH:mm} по {timeEnd:dd.MM.yy HH:mm}");

				document.Add(table);
				// The page number is the document's page count after the table has been laid out.
				AddFooter(document, $"{document.GetPdfDocument().GetNumberOfPages()}", TextAlignment.RIGHT);
				// Breaks after every chunk, including the last, so the next section starts on a
				// fresh page.
				document.Add(new AreaBreak(AreaBreakType.NEXT_PAGE));
			}
		}
	}
}
