/*
 * Writes a column of time labels inside a PDF rectangle and pairs each with bit and well depth
 * values interpolated from report data at that time. Draw splits the time span into StepsCount
 * rows and prints each row's time near the right edge, bit depth just left of it and well depth at
 * the left edge. Linterp supplies each depth by locating the records around that time.
 */
using AlvotoSaubReport.Model;
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf.Canvas;
using System.Linq.Expressions;

namespace DrateZa.Chart
{
    internal class TableSeries : ISeries<DataSaubReport>
    {
        public string Title { get; set; } = null!;
        public Color Color { get; set; } = null!;
        public PdfFont FontBase { get; set; } = null!;
        public int StepsCount { get; set; }
        public double MaxValue { get; set; } = 100;
        public double MinValue { get; set; }
        public Func<DataSaubReport, float?> WellDepthAccessor { get; set; } = null!;
        public Func<DataSaubReport, float?> BitDepthAccessor { get; set; } = null!;


        public void Draw(PdfCanvas canvas, Rectangle rectangle, DateTime begin, TimeSpan step, 
            IEnumerable<DataSaubReport> data)
        {
            // Skips drawing when data is empty, the rectangle is under 0.01 points in either
            // dimension, or step is zero.
            if (!data.Any() || rectangle.GetWidth() < 0.01 || rectangle.GetHeight() < 0.01 || step.Ticks == 0) return;
            var fontSize = 8;

            var dy = rectangle.GetHeight() / StepsCount;

            // Starts just below the top edge, offset by (8 - 4) / 2 = 2 points.
            var curY = rectangle.GetY() + rectangle.GetHeight() - (fontSize - 4) / 2f;
            var curX = rectangle.GetX() + rectangle.GetWidth() - 25;
            var curBDepthX = rectangle.GetX() + rectangle.GetWidth() - 48;
            var curWDepthX = rectangle.GetX();

            float curYcount = dy;
            canvas.SetFontAndSize(FontBase, fontSize).SetFillColor(Color);
            // A one-hour step with StepsCount 6 gives 10-minute rows.
            var stepS = step / StepsCount;
            int i = 1;
            // Only rows 1 to StepsCount - 1 are drawn, so with StepsCount 6 five labels appear and
            // the span's start and end get none.
            while (i < StepsCount)
            {
                var time = begin + (stepS * i);
                var dateText = time.ToString("HH:mm");
                // A null interpolation prints as an empty string, and "#0" rounds to a whole
                // number.
                var wellText = Linterp(time, data, WellDepthAccessor)?.ToString("#0") ?? "";
                var bitText = Linterp(time, data, BitDepthAccessor)?.ToString("#0") ?? "";
                canvas.BeginText()
                    .MoveText(curX, curY - curYcount)
                    .ShowText(dateText)
                    .EndText()
                    .BeginText()
                    .MoveText(curBDepthX, curY - curYcount)
                    .ShowText(bitText)
                    .EndText()
                    .BeginText()
                    .MoveText(curWDepthX, curY - curYcount)
                    .ShowText(wellText)
                    .EndText();

                i++;
                curYcount = (i) * dy;
            }
        }

        private static double? Linterp(DateTime date, IEnumerable<DataSaubReport> data,
            Func<DataSaubReport, float?> accessor)
        {
            if (!data.Any()) return null;

            // Relies on data being sorted by Date ascending, since both searches follow
            // enumeration order.
            var prev = data.LastOrDefault(d => d.Date <= date);
            var next = data.FirstOrDefault(d => d.Date >= date);

            if (prev == null && next == null)
                return null;

            // Outside the data's time range the nearest endpoint's value is returned unchanged.
            if (prev == null && next != null)
                return accessor(next);
            if (prev != null && next == null)
                return accessor(prev);

            // An exact date match returns that record and avoids dividing by zero seconds.
            if (prev!.Date == next!.Date)
                return accessor(prev);
            var valP = accessor(prev);
            var valN = accessor(next);

            var diffVal = valN - valP;
            var diffDate = (next!.Date - prev!.Date).TotalSeconds;

            // A null accessor value on either side makes the result null.
            var change = diffVal / diffDate; //change per 1 sec

            // With prev 100 at 10:00, next 160 at 10:10 and date 10:05, the change is 0.1 per
            // second and the result is 130.
            return valP + change * (date - prev!.Date).TotalSeconds; // lerp val
        }
    }
}
