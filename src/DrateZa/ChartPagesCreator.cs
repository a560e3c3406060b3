/*
 * Lays out a report's data as chart pages in an iText PDF document, each page covering one slice
 * of time. The constructor builds a Chart with four plot areas, mode colour lists, a grid and a
 * depth table, and runs the data source analysis once. GetPagesCount estimates the page count from
 * the converted and clamped time range. AddPages walks from Begin to End in TimePerPage chunks,
 * drawing each chunk on the last page and adding bookmarks, a header and a footer.
 */
using AlvotoSaubReport.Model;
using DrateZa.Chart;
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Action;
using iText.Kernel.Pdf.Canvas;
using iText.Kernel.Pdf.Navigation;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;
using System;
using System.Collections.Generic;

namespace DrateZa
{
	internal class ChartPagesCreator : PagesCreatorBase
	{
		private readonly Chart.Chart chart;
		private readonly IReportDataSource dataSource;
		/// <summary>
		/// Computed once in the constructor; GetPagesCount clamps the requested range to its
		/// MinDate and MaxDate.
		/// </summary>
		private readonly AnalyzeResult analyzeResult;
		private TimeSpan step;
		public DateTime Begin { get; set; }
		public DateTime End { get; set; }

		/// <summary>
		/// Any step below one second, including the default zero, is replaced by one second and
		/// stored back, so TimePerPage stays nonzero while TimeStepsPerPage is positive.
		/// </summary>
		public TimeSpan Step { get
			{
				if (step.TotalSeconds < 1)
					step = TimeSpan.FromSeconds(1);
				return step;
			}
			set => step = value; }
		/// <summary>
		/// The setter needs TableSeries, which the constructor assigns; areas built in MakeAreas
		/// keep the font that was read when they were constructed.
		/// </summary>
		public PdfFont FontBase { 
			get => chart.FontBase;
			set
			{
				chart.FontBase = value;
				chart.TableSeries.FontBase = value;
			}
		}
		public int TimeStepsPerPage { get; set; } = 64;

		/// <summary>
		/// Example: a step of one minute with 64 steps gives 64 minutes of data per page.
		/// </summary>
		private TimeSpan TimePerPage => Step * TimeStepsPerPage;

		public ChartPagesCreator(IReportDataSource dataSource)
		{
			chart = new Chart.Chart(dataSource);
			// MakeAreas reads FontBase through chart, so the chart must exist before this call.
			chart.Areas = MakeAreas();

			chart.HeaderModes = new List<ModeParams> {
				new ModeParams(0, "Ручной", 240, 240, 240),
				new ModeParams(1, "Ротор", 255, 245, 203),
				new ModeParams(2, "Проработка", 229, 255, 255),
				new ModeParams(3, "Слайд", 187, 225, 187),
				new ModeParams(4, "Спуск СПО", 188, 191, 224),
				new ModeParams(5, "Подъем СПО", 214, 188, 224),
				new ModeParams(6, "Подъем с проработкой", 234, 200, 159),
				new ModeParams(10, "Блокировка", 251, 178, 177),
			};

			chart.FeedRegulatorModes = new List<ModeParams> {
				new ModeParams(1, "", 0, 255, 0),
				new ModeParams(2, "", 0, 0, 255),
				new ModeParams(3, "", 255, 0, 0),
				new ModeParams(4, "", 255, 255, 0),
				new ModeParams(5, "", 255, 128, 0),
			};

			chart.SubsystemStates = new List<ModeParams> {
				new ModeParams(1, "", 255, 199, 0),
				new ModeParams(2, "", 0, 231, 189),
			};

			var grid = new Chart.Grid
			{
				Color = new DeviceRgb(180, 180, 180),

				HCount = 6,
				VCount = 65,
			};

			chart.Grid = grid;

			// FontBase here reads chart.FontBase, so the table starts with the same font as the
			// chart.
			chart.TableSeries = new TableSeries
			{
				Color = chart.Grid.Color,
				FontBase = FontBase,

				StepsCount = chart.Grid.VCount,
				WellDepthAccessor = a => (float?)a.WellDepth,
				BitDepthAccessor = a => (float?)a.BitDepth,
			};

			HeaderPrefix = "Раздел \"графики\"";

			this.dataSource = dataSource;
			analyzeResult = dataSource.Analyze();
		}

		public override int GetPagesCount()
		{
			var wellInfo = dataSource.GetWellInfo();
			// Begin and End are converted to UTC using the well's offset before they are clamped
			// to the analysis range.
			var begin = Begin.FromTimeZoneOffsetHours(wellInfo.TimeZoneOffsetTotalHours);
			if (begin < analyzeResult.MinDate)
				begin = analyzeResult.MinDate;
			var end = End.FromTimeZoneOffsetHours(wellInfo.TimeZoneOffsetTotalHours);
			if (end > analyzeResult.MaxDate)
				end = analyzeResult.MaxDate;

			var timeSpan = end - begin;
			// Example: a clamped range of 180 minutes at 64 minutes per page gives 2.8125, which
			// rounds up to 3 pages; a range that ends before it begins gives zero or a negative
			// count.
			return (int)Math.Ceiling(1.0 * timeSpan / TimePerPage);
		}

		public override void AddPages(Document document)
		{
			var rootOutline = MakeBookmarkOnCurrentPage("Графики", document, document.GetPdfDocument().GetOutlines(false));
			// Starting one day before Begin makes the day check fail on the first drawn chunk, so
			// that page always gets a date bookmark.
			var outline_date = Begin.AddDays(-1);

			// Unlike GetPagesCount, the loop uses Begin and End without time zone conversion or
			// clamping.
			for (var beginChart = Begin; beginChart < End; beginChart += TimePerPage)
			{
				var beginHeader = beginChart;
				var endHeader = beginChart + TimePerPage;
				// Drawing goes onto the document's last page; the page break below makes a fresh
				// page for the next chunk.
				var canvas = new PdfCanvas(document.GetPdfDocument().GetLastPage());
				// The bookmark, header, footer and page break are added only when Draw returns
				// true, so a chunk that returns false leaves the next chunk on the same page.
				if (chart.Draw(canvas, beginChart, TimePerPage))
				{
					// Only the day of month is compared, so a date bookmark is added whenever a
					// chunk starts on a different day than the last bookmarked chunk.
					if (outline_date.Day != beginHeader.Day)
					{
						outline_date = beginHeader;
						MakeBookmarkOnCurrentPage(beginHeader.ToString("dd.MM.yyyy"), document, rootOutline);
					}
					
					AddHeader(document, $" c {beginHeader:dd.MM.yy HH:mm} по {endHeader:dd.MM.yy HH:mm}");
					// The document's page count at this moment equals the current page number.
					AddFooter(document, $"{document.GetPdfDocument().GetNumberOfPages()}", TextAlignment.RIGHT);

					// Leaving out the break after the last chunk avoids a trailing blank page.
					if (beginChart + TimePerPage < End)
						document.Add(new AreaBreak(AreaBreakType.NEXT_PAGE));
				}
			}
		}

		/// <summary>
		/// All four areas share one Grid instance that is separate from chart.Grid but has the same
		/// settings, and every area fixes its minimum at zero.
		/// </summary>
		private List<Area> MakeAreas()
		{
			var grid = new Chart.Grid
			{
				Color = new DeviceRgb(180, 180, 180),

				HCount = 6,
				VCount = 65,
			};

			return new List<Area>
			{
				new Area{
					Grid = grid,
					IsMinValueFixed = true,
					MinValue = 0,
					FontBase = FontBase,
					Series = new List<ISeries<DataSaubReport>>
					{
						new LineSeries
						{
							Accessor = a => a.RotorTorque,
							Color = new DeviceRgb(2, 73, 160),
							Title = "Момент на роторе",
						},

						new LineSeries
						{
							Accessor = a => a.BlockPosition,
							Color = new DeviceRgb(0, 0, 0),
							Title = "Высота таль-блока",
						},
					},
				},

				new Area{
					Grid = grid,
					IsMinValueFixed = true,
					MinValue = 0,
					MaxValue = 240,
					IsMaxValueLimited = true,
					FontBase = FontBase,
					Series = new List<ISeries<DataSaubReport>>
					{
						new LineSeries
						{
							// Only this area caps its scale, with a maximum of 240 and
							// IsMaxValueLimited set.
							Accessor = a => a.BlockSpeed,
							Color = new DeviceRgb(0, 178, 0),
							Title = "Скорость бурения",
						},

						new LineSeries
						{
							Accessor = a => a.Pump0Flow,
							Color = new DeviceRgb(96, 104, 209),
							Title = "Расход БН 1",
						},

						new LineSeries
						{
							Accessor = a => a.Pump1Flow,
							Color = new DeviceRgb(91, 95, 146),
							Title = "Расход БН 2",
						},

						new LineSeries
						{
							Accessor = a => a.Pump2Flow,
							Color = new DeviceRgb(77, 78, 92),
							Title = "Расход БН 3",
						},
					},
				},

				new Area{
					Grid = grid,
					IsMinValueFixed = true,
					MinValue = 0,
					FontBase = FontBase,
					Series = new List<ISeries<DataSaubReport>>
					{
						new LineSeries
						{
							Accessor = a => a.HookWeight,
							Color = new DeviceRgb(0, 255, 255),
							Title = "Вес на крюке",
						},

						new LineSeries
						{
							Accessor = a => a.AxialLoad,
							Color = new DeviceRgb(0, 0, 255),
							Title = "Осевая нагрузка",
						},

						new LineSeries
						{
							Accessor = a => a.Flow,
							Color = new DeviceRgb(255, 0, 255),
							Title = "Расход",
						},

						new LineSeries
						{
							Accessor = a => a.RotorSpeed,
							Color = new DeviceRgb(255, 0, 0),
							Title = "Обороты ротора",
						},
					},
				},

				new Area{
					Grid = grid,
					IsMinValueFixed = true,
					MinValue = 0,
					FontBase = FontBase,
					Series = new List<ISeries<DataSaubReport>>
					{
						new LineSeries
						{
							Accessor = a => a.Pressure,
							Color = new DeviceRgb(178, 0, 0),
							Title = "Рабочее давление",
						},

						new LineSeries
						{
							Accessor = a => a.PressureSp,
							Color = new DeviceRgb(208, 108, 0),
							Title = "Заданное давление",
						},

						new LineSeries
						{
							Accessor = a => a.PressureSpDevelop,
							Color = new DeviceRgb(255, 255, 0),
							Title = "Давление в прораб",
						},
					},
				},
			};
		}
	}
}
