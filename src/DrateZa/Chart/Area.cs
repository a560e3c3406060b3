/*
 * Draws one chart panel: it works out a value range for the panel's series, writes three scale
 * labels just above the panel, strokes the grid, then gives every series the same range and step
 * count before drawing it. Only LineSeries members take part in the range search, through their
 * Accessor, so other series kinds never widen or narrow the scale. The range is computed again on
 * every Draw call from the data passed in, and the series' MinValue, MaxValue and StepsCount are
 * overwritten each time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlvotoSaubReport.Model;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf.Canvas;

namespace DrateZa.Chart
{
	class Area
	{
		public Grid Grid { get; set; }
		public List<ISeries<DataSaubReport>> Series { get; set; }
		public double MinValue { get; set; }
		/// <summary>
		/// Serves as the upper bound when no LineSeries yields a value, as the fixed top when
		/// IsMaxValueFixed is set, and as the cap when IsMaxValueLimited is set.
		/// </summary>
		public double MaxValue { get; set; } = 100;
		public bool IsMinValueFixed { get; set; }
		public bool IsMaxValueFixed { get; set; }
		/// <summary>
		/// ограничивает максимальное значение максимальным
		/// </summary>
		public bool IsMaxValueLimited { get; set; }
		public string ScaleFormat { get; set; } = "#0";
		public PdfFont? FontBase { get; set; }

		public Area()
		{
			Grid = new Grid();
			Series = new List<ISeries<DataSaubReport>>();
		}

		/// <summary>
		/// Returns before drawing anything, not even the scale or grid, when data is null or empty.
		/// The scale is written before the grid, and each series is drawn after the grid, so series
		/// strokes lie over the grid lines.
		/// </summary>
		public void Draw(PdfCanvas canvas, Rectangle rectangle, DateTime begin, TimeSpan step, IEnumerable<DataSaubReport> data)
		{
			if (data == null || !data.Any())
				return;
			var (min, max) = FindMinMax(data);
			DrawScale(canvas, rectangle, min, max);
			var drawArea = rectangle;
			Grid?.Draw(canvas, drawArea);
			foreach (var serie in Series)
				{
				// Each series divides its area by the grid's VCount, so its steps line up with the
				// grid's divisions.
				serie.StepsCount = Grid.VCount;
				serie.MinValue = min;
				serie.MaxValue = max;
				serie.Draw(canvas, drawArea, begin, step, data);
			}
		}

		/// <summary>
		/// If both bounds are fixed, the data is not scanned. Otherwise each unfixed bound is taken
		/// over the non-null accessor values of every LineSeries, then passed through NiceNumber.
		/// The double.MaxValue and double.MinValue sentinels survive only when no value was found,
		/// and then MinValue or MaxValue is used instead. For example, with IsMaxValueLimited,
		/// MaxValue 100 and a rounded maximum of 120, the result is capped at 100.
		/// </summary>
		private (double min, double max) FindMinMax(IEnumerable<DataSaubReport> data)
		{
			if (IsMinValueFixed && IsMaxValueFixed)
				return (MinValue, MaxValue);
			var minRead = double.MaxValue;
			var maxRead = double.MinValue;
			double? minValue = double.MaxValue;
			double? maxValue = double.MinValue;
			foreach (var serie in Series)
			{
				if (serie is LineSeries lineSerie)
				{
					if (!IsMinValueFixed)
					{
						// When no item has a value, Min gets an empty sequence and returns null,
						// so minRead keeps its sentinel.
						minValue = data.Where(i => lineSerie.Accessor(i).HasValue).Min(lineSerie.Accessor);
						if (minValue is not null && minValue < minRead)
							minRead = minValue.Value;
					}
					if (!IsMaxValueFixed)
					{
						maxValue = data.Where(i => lineSerie.Accessor(i).HasValue).Max(lineSerie.Accessor);
						if (maxValue is not null && maxRead < maxValue)
							maxRead = maxValue.Value;
					}
				}
			}
			if (minRead == double.MaxValue)
				minRead = MinValue;
			if (maxRead == double.MinValue)
				maxRead = MaxValue;
			minRead = IsMinValueFixed ? MinValue : minRead.NiceNumber(false);
			maxRead = IsMaxValueFixed ? MaxValue : maxRead.NiceNumber(true);
			if (IsMaxValueLimited)
				maxRead = maxRead > MaxValue ? MaxValue : maxRead;
			return (minRead, maxRead);
		}

		/// <summary>
		/// Places three labels (min, midpoint, max) evenly from the left edge to x2. x2 is pulled
		/// in from the right by about 5.6 points per character of the max label, so the last label
		/// ends near the right edge. For example, with min 0, max 100 and format "#0", the labels
		/// are 0, 50 and 100, and x2 is right minus 16.8. The labels sit 2 points above the top.
		/// </summary>
		private float DrawScale(PdfCanvas canvas, Rectangle rectangle, double min, double max)
		{
			var fontSize = 8f;
			var fontScaleWidth = fontSize * 5.6f / 8f;
			var x1 = rectangle.GetLeft();
			var x2 = rectangle.GetRight() - fontScaleWidth * max.ToString(ScaleFormat, System.Globalization.CultureInfo.InvariantCulture).Length;
			var scalePointsCount = 3;
			var scaleCaptionStepHorizontal = (x2 - x1) / (scalePointsCount - 1);
			var y = rectangle.GetTop() + 2;
			canvas.SetFontAndSize(FontBase, fontSize)
				.SetFillColor(Grid.Color);
			for (var i = 0; i < scalePointsCount; ++i)
			{
				var scaleValue = min + (max - min) * i / (scalePointsCount - 1);
				var scaleCaption = scaleValue.ToString(ScaleFormat, System.Globalization.CultureInfo.InvariantCulture);
				canvas
					.BeginText()
					.MoveText(x1 + scaleCaptionStepHorizontal * i, y)
					.ShowText(scaleCaption)
					.EndText();
			}
			return fontSize;
		}

	}
}
