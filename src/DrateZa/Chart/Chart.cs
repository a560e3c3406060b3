/*
 * Lays out one chart page. The page gets a legend header at the top, then a 70-point table column
 * at the left, a narrow subsystem-state strip, a mode-colored band under equal-width Areas placed
 * side by side, and a feed-regulator strip at the right. Draw loads data for a single interval in
 * the well's time zone and thins it to about 1024 points. It returns false without drawing when
 * there is no SAUB data. drawArea is set by Draw from the document's default page size and then
 * read by DrawHeader, so the header can only be drawn from within Draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlvotoSaubReport.Model;
using iText.IO.Font.Constants;
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf.Canvas;

namespace DrateZa.Chart
{
	class Chart
	{
		private readonly Color colorHeaderText;
		private readonly Color colorHeaderRectStroke;
		/// <summary>
		/// Null until Draw runs; DrawHeader relies on Draw having set it.
		/// </summary>
		private Rectangle? drawArea;

		public TableSeries? TableSeries { get; set; }
		public Grid? Grid { get; set; }
		public List<ModeParams>? HeaderModes { get; set; }
		public List<ModeParams>? FeedRegulatorModes { get; set; }
		public List<ModeParams>? SubsystemStates { get; set; }
		public PdfFont? FontBase { get; set; }
		public List<Area> Areas { get; set; }
		public float MarginLeft { get; set; } = 20;
		public float MarginRight { get; set; } = 20;
		public float MarginTop { get; set; } = 35;
		public float MarginBottom { get; set; } = 30;
		public float FeedRegulatorWidth { get; set; } = 20;
		public float SubsystemStatesWidth { get; set; } = 20;

		private readonly IReportDataSource dataSource;
		private readonly WellInfoReport info;

		/// <summary>
		/// Well info is read once here; its time-zone offset converts interval bounds to UTC and
		/// item dates back to local time.
		/// </summary>
		public Chart(IReportDataSource dataSource)
		{
			FontBase = PdfFontFactory.CreateFont(StandardFonts.HELVETICA, "CP1251", PdfFontFactory.EmbeddingStrategy.PREFER_EMBEDDED);
			this.dataSource = dataSource;
			info = dataSource.GetWellInfo();
			colorHeaderText = new DeviceRgb(64, 64, 64);
			colorHeaderRectStroke = new DeviceRgb(180, 180, 180);
		}
		/// <summary>
		/// рисует график
		/// </summary>
		/// <param name="canvas">канвас для рисования</param>
		/// <param name="begin">начало интервала</param>
		/// <param name="step">длительность интервала, не менее 1 сек</param>
		/// <returns>истина, если данные присутствовали</returns>
		public bool Draw(PdfCanvas canvas, DateTime begin, TimeSpan step)
		{
			// Either list is null if loading threw an exception; only the SAUB list decides
			// whether the page is drawn.
			var listSaub = GetSparseData<DataSaubReport>(begin, step);
			var listSpin = GetSparseData<DataSpinReport>(begin, step);
			if (listSaub is null || !listSaub.Any())
				return false;
			drawArea = canvas.GetDocument().GetDefaultPageSize();
			var dy = 10f;
			// The header is drawn first because the height left for the charts depends on it.
			var headerMaxHeight = DrawHeader(canvas);
			// With A4 (842 high) and a header height of 65, the result is 842 - 65 - 30 - 35 - 20
			// = 692 points.
			var chartModesHeight = drawArea.GetHeight() - headerMaxHeight - MarginBottom - MarginTop - 2 * dy;
			var modesRect = new Rectangle(drawArea.GetX() + MarginLeft, drawArea.GetY() + MarginBottom, 70, chartModesHeight);
			TableSeries?.Draw(canvas, modesRect, begin, step, listSaub);

			// Gaps of dy go between neighbouring Areas. For example, on A4 width 595 with two
			// Areas: (595 - 20 - 20 - 20 - 20 - 70 - 10) / 2 = 217.5 each.
			var chartWidth = (drawArea.GetWidth() - FeedRegulatorWidth - SubsystemStatesWidth - MarginLeft - MarginRight - modesRect.GetWidth() - dy * (Areas.Count - 1)) / Areas.Count;
			var chartBottom = drawArea.GetBottom() + MarginBottom;
			// Spans all Areas and their gaps, so the header-mode band is drawn once underneath
			// every Area, which is then drawn over it.
			var chartRect = new Rectangle(drawArea.GetLeft() + modesRect.GetWidth() + MarginLeft + SubsystemStatesWidth, chartBottom, drawArea.GetWidth() - modesRect.GetWidth() - 
				MarginLeft - MarginRight - FeedRegulatorWidth - SubsystemStatesWidth, chartModesHeight);
			if (HeaderModes?.Any() ?? false)
			{
				var rectangleHeaderModes = new RectangleSeries<DataReport>(HeaderModes, static a => a.Mode);
				rectangleHeaderModes.Draw(canvas, chartRect, begin, step, listSaub);
			}



			// The feed-regulator strip sits against chartRect's right edge, and the subsystem
			// strip against its left edge. Each gets a one-cell grid as a frame.
			var chartFeedRegulatorRect = new Rectangle(chartRect.GetRight(), chartBottom, FeedRegulatorWidth, chartModesHeight);
			var chartSubsystemStatesRect = new Rectangle(chartRect.GetLeft() - SubsystemStatesWidth, chartBottom, SubsystemStatesWidth, chartModesHeight);
			var gridModes = new Grid() { Color = new DeviceRgb(180, 180, 180), HCount = 1, VCount = 1 };
			gridModes.Draw(canvas, chartFeedRegulatorRect);
			gridModes.Draw(canvas, chartSubsystemStatesRect);
			if (FeedRegulatorModes.Any())
			{
				var feedRegulatorRectangleSeries = new RectangleSeries<DataSaubReport>(FeedRegulatorModes, static a => a.IdFeedRegulator);
				feedRegulatorRectangleSeries.Draw(canvas, chartFeedRegulatorRect, begin, step, listSaub);
			}
			if (SubsystemStates.Any())
			{
				// Both subsystem series share one strip and one mode list: torque-master work maps
				// to mode 1, spin-master work to mode 2, and idle to 0.
				var torqueMasterStates = new RectangleSeries<DataSpinReport>(SubsystemStates, static a => a.IsWorkingTorqueMaster ? 1 : 0);
				torqueMasterStates.Draw(canvas, chartSubsystemStatesRect, begin, step, listSpin);
				var spinMasterStates = new RectangleSeries<DataSpinReport>(SubsystemStates, static a => a.IsWorkingSpinMaster ? 2 : 0);
				spinMasterStates.Draw(canvas, chartSubsystemStatesRect, begin, step, listSpin);
			}
			for (var i = 0; i < Areas.Count; ++i)
			{
				// The Areas are stepped left to right by chartWidth plus the dy gap, starting
				// after the margin, the table column and the subsystem strip.
				var areaRectangle = new Rectangle(drawArea.GetLeft() + MarginLeft + modesRect.GetWidth() + SubsystemStatesWidth + (chartWidth + dy) * i, chartBottom, chartWidth, chartModesHeight);
				// The page font is handed to each Area before drawing, because Area writes its
				// scale labels with it.
				Areas[i].FontBase = FontBase;
				Areas[i].Draw(canvas, areaRectangle, begin, step, listSaub);
			}
			return true;
		}

		/// <summary>
		/// Header modes are drawn from y in columns of five. y0 is then fixed at five rows (5 × 13
		/// = 65) below y, whether or not any modes exist. Each Area's series legend stacks upward
		/// from one row above y0 and starts 80 points to the right. Successive Areas are spaced by
		/// the usable width divided by Areas.Count + 1. The returned height is therefore always 65.
		/// </summary>
		private float DrawHeader(PdfCanvas canvas)
		{
			var squareBlockHeight = 10;
			var seriesSquareHeight = 6.5f;
			var squareBlockWidth = 12;
			var squarePad = 3;
			var fontSize = 8;
			var y = drawArea.GetTop() - MarginTop - 15;
			var y0 = y;
			var x0 = drawArea.GetX() + MarginLeft;
			// The result is negative, (6.5 - 8) / 2 = -0.75, which lowers the caption slightly
			// against the smaller series square.
			var captionOffset = (seriesSquareHeight - fontSize) / 2;
			var areaWidth = (drawArea.GetWidth() - MarginLeft - MarginRight) / (1 + Areas.Count);
			canvas.SetFontAndSize(FontBase, fontSize).SetStrokeColor(colorHeaderRectStroke);
			DrawHeaderModes(canvas, y0, x0);
			y0 = y - (squareBlockHeight + squarePad) * 5;
			x0 += 80;
			foreach (var area in Areas)
			{
				var ySquare = y0 + squareBlockHeight + squarePad;
				foreach (var serie in area.Series)
				{
					canvas.SetFillColor(serie.Color)
							.Rectangle(x0, ySquare, squareBlockWidth, seriesSquareHeight)
							.FillStroke()
							.BeginText()
							.MoveText(x0 + squareBlockWidth + squarePad, ySquare + captionOffset)
							.SetFillColor(colorHeaderText)
							.ShowText(serie.Title)
							.EndText();
					ySquare += squareBlockHeight + squarePad;
				}
				x0 += areaWidth;
			}
			canvas.EndPath();
			return y - y0;
		}

		/// <summary>
		/// Fills squares downward in columns of five, each column 80 points wide. For example,
		/// index 7 goes to column 1 (x + 80) and row 2 (y - 26). captionOffset uses integer
		/// division: (10 - 8) / 2 = 1.
		/// </summary>
		private void DrawHeaderModes(PdfCanvas canvas, float y, float x)
		{
			if (HeaderModes == null || !HeaderModes.Any())
				return;
			var squareBlockHeight = 10;
			var squareBlockWidth = 12;
			var squarePad = 3;
			var fontSize = 8;
			var captionOffset = (squareBlockHeight - fontSize) / 2;
			var squareIndex = 0;
			var maxSquaresInColumn = 5;
			foreach (var h in HeaderModes)
			{
				float ySquare = y - (squareBlockHeight + squarePad) * (squareIndex % maxSquaresInColumn);
				var xSquare = x + 80 * (squareIndex / maxSquaresInColumn);
				canvas.SetFillColor(h.Color)
						.Rectangle(xSquare, ySquare, squareBlockWidth, squareBlockHeight)
						.FillStroke()
						.BeginText()
						.MoveText(xSquare + squareBlockWidth + squarePad, ySquare + captionOffset)
						.SetFillColor(colorHeaderText)
						.ShowText(h.Text)
						.EndText();
				squareIndex++;
			}
			canvas.EndPath();
		}

		/// <summary>
		/// Steps under one second are raised to one second. The local begin time is moved to UTC,
		/// and the type argument picks SAUB or spin items. If there are more than 1024 items, only
		/// those whose second-of-year counter is divisible by ratio are kept. Dates are then
		/// shifted back to local time on the same item objects. Any exception yields null.
		/// </summary>
		private IEnumerable<TData> GetSparseData<TData>(DateTime begin, TimeSpan step) where TData : DataReport
		{
			try
			{
				if (step.TotalSeconds < 1)
					step = TimeSpan.FromSeconds(1);
				var beginToUtc = begin.FromTimeZoneOffsetHours(info.TimeZoneOffsetTotalHours);
				var endToUtc = beginToUtc + step;
				IEnumerable<TData> result = typeof(TData) == typeof(DataSaubReport)
					? dataSource.GetDataSaubItems(beginToUtc, endToUtc).ToList() as IEnumerable<TData>
					: dataSource.GetDataSpinItems(beginToUtc, endToUtc).ToList() as IEnumerable<TData>;
				var count = result.Count();
				// For example, 3000 items give ratio ceil(2.93) = 3, so only timestamps whose
				// second counter is a multiple of 3 pass. For items one second apart, that is
				// about a third of them.
				var ratio = (int)Math.Ceiling(1d * count / 1024d);
				if (ratio > 1)
					result = result.Where(d => ((((d.Date.DayOfYear * 24 + d.Date.Hour) * 60 + d.Date.Minute) * 60 + d.Date.Second) % ratio) == 0);
				return result.Select(d =>
				{
					d.Date = d.Date.ToTimeZoneOffsetHours(info.TimeZoneOffsetTotalHours);
					return d;
				}).ToList();
			}
			catch (Exception)
			{
			}
			return null;
		}
	}
}
