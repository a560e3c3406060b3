/*
 * Strokes a lattice of 0.1-wide lines in Color. HCount + 1 vertical lines are spaced evenly from
 * the left edge, and VCount + 1 horizontal lines are spaced evenly from the top down, so both
 * counts give cells, not lines.
 */
using iText.Kernel.Colors;
using iText.Kernel.Geom;
using iText.Kernel.Pdf.Canvas;

namespace DrateZa.Chart
{
	class Grid
	{
		public int VCount { get; set; }
		public int HCount { get; set; }
		public Color Color { get; set; }

		public void Draw(PdfCanvas canvas, Rectangle rectangle)
		{
			var x1 = rectangle.GetX();
			var x2 = rectangle.GetX() + rectangle.GetWidth();
			var y1 = rectangle.GetY();
			var y2 = rectangle.GetY() + rectangle.GetHeight();
			var chartWidth = rectangle.GetWidth() / HCount;
			var chartHeight = rectangle.GetHeight() / VCount;
			canvas.SetStrokeColor(Color)
					.SetLineWidth(0.1f);
			var x = 0f;
			for (int i = 0; i <= HCount; ++i)
			{
				canvas.MoveTo(x1 + x, y1).LineTo(x1 + x, y2);
				x = (i + 1) * chartWidth;
			}
			canvas.Stroke().EndPath();
			x = 0f;
			for (int i = 0; i <= VCount; ++i)
			{
				// Offsets are measured down from the top edge; with VCount 4 and height 100, lines
				// fall at 0, 25, 50, 75 and 100 below the top.
				canvas.MoveTo(x1, y2-x).LineTo(x2, y2-x);
				x = (i + 1) * chartHeight;
			}
			canvas.Stroke().EndPath();
		}
	}
}
