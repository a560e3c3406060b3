/*
 * Writes the PDF report: a title page, optional event-message pages, and optional chart pages
 * followed by day-depth pages, raising progress events along the way. The Begin and End setters
 * pass the values on to the message and chart creators, and Step reads and writes the chart
 * creator's value. Make first counts the pages so that the START_PAGE handler can turn page
 * numbers into a percentage between 5 and 95. Fonts are read from a Resources folder beside the
 * assembly or from embedded resources.
 */
using System.IO;
using iText.IO.Image;
using iText.Kernel.Colors;
using iText.Kernel.Events;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;
using Border = iText.Layout.Borders.Border;
using AlvotoSaubReport;
using AlvotoSaubReport.Model;
using System;

namespace DrateZa
{
	public class ReprotGeneratorPdf: IReportGenerator
	{
		private readonly IReportDataSource dataSource;
		private readonly WellInfoReport info;
		private readonly MessagePagesCreator messagePagesCreator;
		private readonly ChartPagesCreator chartPagesCreator;
		private readonly DayDepthCreator dayDepthCreator;
		private Document? document;
		private DateTime begin;
		private DateTime end;

		public DateTime Begin
		{
			get => begin;
			set
			{
				// Clearing the DateTimeKind means the creators receive the wall-clock value with
				// no Local or Utc marking.
				begin = DateTime.SpecifyKind(value, DateTimeKind.Unspecified);
				messagePagesCreator.Begin = begin;
				chartPagesCreator.Begin = begin;
			}
		}
		public DateTime End
		{
			get => end;
			set
			{
				end = DateTime.SpecifyKind(value, DateTimeKind.Unspecified);
				messagePagesCreator.End = end;
				chartPagesCreator.End = end;
			}
		}
		public TimeSpan Step
		{
			get => chartPagesCreator.Step;
			set => chartPagesCreator.Step = value;
		}

		public bool WithCharts { get; set; }
		public bool WithEvents { get; set; }

		public event EventHandler<ProgressEventArgs>? OnProgress;

		/// <summary>
		/// One instance is mutated and passed to every OnProgress call, so handlers always see the
		/// same object holding the latest values.
		/// </summary>
		public ProgressEventArgs ProgressEventArgs { get; set; } = new ();
		/// <summary>
		/// It starts at DateTime.MinValue, so the first throttled page notification always gets
		/// through.
		/// </summary>
		private DateTime lastPagesCountNotify;

		public ReprotGeneratorPdf(IReportDataSource dataSource)
		{
			this.dataSource = dataSource;
			info = dataSource.GetWellInfo();
			// MessagesPerPage and TimeStepsPerPage set how the creators split content, and so feed
			// GetPagesCount.
			messagePagesCreator = new (dataSource)
			{
				MessagesPerPage = 27,
			};
			chartPagesCreator = new ChartPagesCreator(dataSource)
			{
				TimeStepsPerPage = 64,
			};
			dayDepthCreator = new DayDepthCreator(dataSource);
		}

		public string GetReportDefaultFileName()
		{
			// For example, deposit "A/B" would come out as "A_B" after invalid file-name
			// characters are replaced with '_'.
			var result = $"saub_report_{info.Deposit}_{info.Cluster}_{info.Well}_{DateTime.Now:dd.MM.yy}.pdf";
			foreach (var c in Path.GetInvalidFileNameChars())
			{
				result = result.Replace(c, '_');
			}
			return result;
		}

		public void Make(string fileName)
		{
			ProgressEventArgs.Progress = 0;
			ProgressEventArgs.CurrentPage = 0;
			// The total must be known before writing, because PagesCountUpdated divides by it.
			ProgressEventArgs.TotalPages = GetPagesCount();
			OnProgressInvoke("Запуск формирования", 0);
			var directoryPath = Path.GetDirectoryName(fileName);
			if (!string.IsNullOrEmpty(directoryPath) && !Directory.Exists(directoryPath))
				Directory.CreateDirectory(directoryPath);
			// This local shadows the field and re-reads well info from the data source for the
			// title page.
			var info = dataSource.GetWellInfo();
			var handler = new PdfDocumentEventHandler(PagesCountUpdated);
			using (var pdfDocument = new PdfDocument(new PdfWriter(new FileStream(fileName, FileMode.Create, FileAccess.Write))))
			{
				var reportStyle = CreateReportStyle();
				chartPagesCreator.FontBase = reportStyle.FontBase;
				dayDepthCreator.FontBase = reportStyle.FontBase;
				chartPagesCreator.StyleBase = messagePagesCreator.StyleBase = reportStyle.StyleBase;
				pdfDocument.AddFont(reportStyle.FontBase);
				// Chart.Draw reads this default page size to lay out chart pages.
				pdfDocument.SetDefaultPageSize(PageSize.A4);
				pdfDocument.AddEventHandler(PdfDocumentEvent.START_PAGE, handler);
				document = new Document(pdfDocument);
				document.SetFont(reportStyle.FontBase);
				OnProgressInvoke("Формируется титульная страница.", 5);
				// Null when no logo file lies beside the assembly; the title page then omits the
				// image.
				var logoData = GetFileBytes("logo_720x404.png");
				new TitlePageCreator(info)
				{
					StyleBase = reportStyle.StyleBase,
					StyleH1 = reportStyle.StyleH1,
					Begin = Begin,
					End = End,
					Logo = logoData != null ? new Image(ImageDataFactory.Create(logoData)) : null,
					WithCharts = WithCharts,
					WithEvents = WithEvents,
				}.AddPages(document);
				if (WithEvents)
				{
					// Passing NaN updates only the operation text and keeps the current progress
					// value.
					OnProgressInvoke("Формируется страница сообщений.", float.NaN);
					messagePagesCreator.AddPages(document);
				}
				if (WithCharts)
				{
					OnProgressInvoke("Формируется страница графиков.", float.NaN);
					chartPagesCreator.AddPages(document);
					// The page break makes day-depth content start on a fresh page after the
					// charts.
					document.Add(new AreaBreak(AreaBreakType.NEXT_PAGE));
					dayDepthCreator.AddPages(document);
				}
				OnProgressInvoke("Сохранение.", 95);
				// Closing the layout document finishes writing the PDF before 100 percent is
				// reported.
				document.Close();
				OnProgressInvoke("Отчет успешно сформирован", 100);
			}
		}

		/// <summary>
		/// Roboto-Light is loaded with the CP1251 encoding and fully embedded. The base style uses
		/// 9-point black text, and H1 uses 15 points, centered.
		/// </summary>
		private static PdfReprtStyle CreateReportStyle()
		{
			var resName = "Roboto-Light.ttf";
			var fontSize = 9;
			var font = PdfFontFactory.CreateFont(GetResourceFile(resName), "CP1251", PdfFontFactory.EmbeddingStrategy.FORCE_EMBEDDED);
			return new PdfReprtStyle()
			{
				FontBase = font,
				StyleBase = new Style().SetFont(font).SetFontSize(fontSize).SetFontColor(ColorConstants.BLACK),
				StyleH1 = new Style().SetFont(font).SetFontSize(fontSize + 6).SetTextAlignment(TextAlignment.CENTER).SetFontColor(ColorConstants.BLACK),
			};
		}

		/// <summary>
		/// An empty operation keeps the previous text, and a NaN or infinite progress keeps the
		/// previous percentage; the event is raised either way.
		/// </summary>
		private void OnProgressInvoke(string? operation = null, float progress = float.NaN)
		{
			if (!string.IsNullOrEmpty(operation))
				ProgressEventArgs.Operation = operation;
			if (float.IsFinite(progress))
				ProgressEventArgs.Progress = progress;
			OnProgress?.Invoke(this, ProgressEventArgs);
		}
		/// <summary>
		/// Maps a page number into the range 5 to 95. For example, page 10 of 20 gives 5 + 90 × 10
		/// / 20 = 50. When the gain over the last reported value is under 0.51 points (a decrease
		/// included), a notification is sent only if 500 ms have passed since the last one.
		/// </summary>
		private void PagesCountUpdated(int currentPage)
		{
			ProgressEventArgs.CurrentPage = currentPage;
			var progress = 5 + 90f * currentPage / ProgressEventArgs.TotalPages;
			progress = progress > 5 ? progress : 5;
			progress = progress < 95 ? progress : 95;
			if (progress - ProgressEventArgs.Progress < 0.51f)
			{
				if ((DateTime.Now - lastPagesCountNotify).TotalMilliseconds < 500)
					return;
			}
			ProgressEventArgs.Progress = progress;
			OnProgress?.Invoke(this, ProgressEventArgs);
			lastPagesCountNotify = DateTime.Now;
		}

		/// <summary>
		/// One title page, plus chart and day-depth pages when charts are on, plus message pages
		/// when events are on; negative chart or message counts add nothing.
		/// </summary>
		public int GetPagesCount()
		{
			var result = 1;
			if (WithCharts)
			{
				var chartsCount = chartPagesCreator.GetPagesCount();
				result += chartsCount > 0 ? chartsCount : 0;
				result += dayDepthCreator.GetPagesCount();
			}
			if (WithEvents)
			{
				var messagesCount = messagePagesCreator.GetPagesCount();
				result += messagesCount > 0 ? messagesCount : 0;
			}
			return result;
		}

		/// <summary>
		/// A Resources subfolder beside the assembly is tried first, then the embedded resource
		/// "DrateZa.Resources.&lt;name&gt;". ArgumentException is thrown when both are absent.
		/// </summary>
		public static byte[] GetResourceFile(string resName)
		{
			var execAssembly = System.Reflection.Assembly.GetExecutingAssembly();
			var localFilename = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(execAssembly.Location), "Resources", resName);
			if (System.IO.File.Exists(localFilename))
				return System.IO.File.ReadAllBytes(localFilename);
			var stream = execAssembly.GetManifestResourceStream($"{nameof(DrateZa)}.Resources.{resName}");
			if (stream == null)
				throw new ArgumentException($"dll doesn't contain \"{resName}\" in embedded resources", nameof(resName));
			var result = new byte[stream.Length];
			stream.Read(result);
			return result;
		}
		/// <summary>
		/// Looks directly beside the assembly, with no Resources subfolder and no embedded
		/// fallback, and returns null when the file is absent.
		/// </summary>
		private static byte[]? GetFileBytes(string resName)
		{
			var localFilename = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), resName);
			if (System.IO.File.Exists(localFilename))
				return System.IO.File.ReadAllBytes(localFilename);
			return null;
		}
	}

	class TitlePageCreator: PagesCreatorBase
	{
		private readonly WellInfoReport info;
		public bool WithCharts { get; set; }
		public bool WithEvents { get; set; }
		public Style? StyleH1 { get; set; }
		public DateTime Begin { get; set; }
		public DateTime End { get; set; }
		public Image? Logo { get; set; }

		public TitlePageCreator(WellInfoReport info) 
		{
			this.info = info;
		}

		/// <summary>
		/// The title depends on the flags: with both, the chart title is followed by a second line
		/// for the event log; with events only, the log title alone; with neither, an empty title.
		/// After the well details table come a footer with today's date and a bookmark. A closing
		/// page break makes the next creator start on a new page.
		/// </summary>
		public override void AddPages(Document document)
		{
			Cell MakeCellTextRight(string text)
			{
				return new Cell()
					.SetBorder(Border.NO_BORDER)
					.Add(new Paragraph(text).AddStyle(StyleBase).SetTextAlignment(TextAlignment.RIGHT));
			}
			if (Logo is not null)
			{
				Logo.Scale(33, 33).SetHeight(90)
					.SetMarginBottom(40)
					.SetMarginTop(60)
					.SetHorizontalAlignment(HorizontalAlignment.CENTER);
				document.Add(Logo);
			}
			var reportTitle = (WithCharts ? "ВРЕМЕННАЯ ДИАГРАММА" : "")
				+ (WithEvents ? (WithCharts ? "\r\n И ЖУРНАЛ СОБЫТИЙ" : "ЖУРНАЛ СОБЫТИЙ") : "");
			var paragraph = new Paragraph(reportTitle).AddStyle(StyleH1);
			document.Add(paragraph);
			var periodParagraph = new Paragraph($"период: {Begin:dd.MM.yyyy HH:mm} - {End:dd.MM.yyyy HH:mm}")
				.AddStyle(StyleBase)
				.SetTextAlignment(TextAlignment.CENTER)
				.SetMarginBottom(40);
			document.Add(periodParagraph);
			var table = new Table(1).UseAllAvailableWidth();
			table.AddCell(MakeCellTextRight($"Заказчик: {info.Customer}"));
			table.AddCell(MakeCellTextRight($"Месторождение: {info.Deposit}"));
			table.AddCell(MakeCellTextRight($"Куст: {info.Cluster}"));
			table.AddCell(MakeCellTextRight($"Скважина: {info.Well}"));
			table.AddCell(MakeCellTextRight($"Начало бурения: {info.DrillingStartDate}"));
			table.AddCell(MakeCellTextRight($"часовой пояс: {info.TimeZoneId} ({TimeSpan.FromHours(info.TimeZoneOffsetTotalHours):hh\\:mm})"));
			document.Add(table);
			AddFooter(document, $"Сформирован {DateTime.Now: dd.MM.yyyy}", TextAlignment.CENTER);
			MakeBookmarkOnCurrentPage("Титульный лист", document);
			document.Add(new AreaBreak(AreaBreakType.NEXT_PAGE));
		}

		/// <summary>
		/// Matches the single title page that ReprotGeneratorPdf.GetPagesCount counts.
		/// </summary>
		public override int GetPagesCount() => 1;
	}
}
