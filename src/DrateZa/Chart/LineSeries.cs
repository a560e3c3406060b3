/*
 * Draws one numeric value per record as a polyline inside a rectangle. The value runs left to
 * right, and time runs downward from the top starting at begin. Both coordinates are clamped to
 * the rectangle's edges. Draw builds local scaling helpers, starts the path at the first record,
 * and adds a segment for each record whose Accessor returns a value.
 */
using AlvotoSaubReport.Model;
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf.Canvas;

namespace DrateZa.Chart
{
    internal class LineSeries : ISeries<DataSaubReport>
    {
        public string Title { get; set; } = null!;
        public Color Color { get; set; } = new DeviceRgb(180, 180, 180);

        public int StepsCount { get; set; } = 65;
        public double MaxValue { get; set; } = 100;
        public double MinValue { get; set; }
        public Func<DataSaubReport, double?> Accessor { get; set; } = null!;

        public void Draw(PdfCanvas canvas, Rectangle rectangle, DateTime begin, TimeSpan step,
             IEnumerable<DataSaubReport> data)
        {
            var rectLeft = rectangle.GetLeft();
            var rectTop = rectangle.GetTop();
            var rectWidth = rectangle.GetWidth();
            var rectHeight = rectangle.GetHeight();
            var rectRight = rectangle.GetRight();
            var rectBottom = rectangle.GetBottom();

            // Returns without drawing for empty data, a near-zero rectangle, a zero step or an
            // empty value range; the last check keeps scaleX from dividing by zero.
            if (!data.Any() || rectWidth < 0.01 || rectHeight < 0.01 || step.Ticks == 0 || MaxValue == MinValue) return;

            var scaleX = rectWidth / (MaxValue - MinValue);
            // Example: a 600-point tall rectangle with a one-hour step gives 600/3600 points per
            // second, so a record 30 minutes after begin sits 300 points below the top.
            var scaleY = rectHeight / step.TotalSeconds;

            float ScaleAndLimitX(double val)
            {
                var result = scaleX * (val - MinValue) + rectLeft;
                if (result > rectRight)
                    return rectRight;
                if (result < rectLeft)
                    return rectLeft;
                return (float)result;
            }

            float ScaleAndLimitY(DateTime val)
            {
                var result = rectTop - scaleY * (val - begin).TotalSeconds;
                result = result > rectTop ? rectTop : result < rectBottom ? rectBottom : result;
                return (float)result;
            }

            // A null first value starts the path from 0, which is then scaled and clamped into the
            // rectangle like any other value.
            var prevVal = Accessor(data.First()).GetValueOrDefault();
            var prevDate = data.First().Date;

            var prevX = ScaleAndLimitX(prevVal);
            var prevY = ScaleAndLimitY(prevDate);

            canvas.SetStrokeColor(Color)
                .SetLineWidth(1)
                .MoveTo(prevX, prevY);
            foreach (var item in data)
            {
                var curVal = Accessor(item);
                // Null values are skipped, so the line runs straight across gaps rather than
                // breaking.
                if (!curVal.HasValue) continue;

                prevVal = curVal.GetValueOrDefault();
                prevDate = item.Date;

                prevX = ScaleAndLimitX(prevVal);
                prevY = ScaleAndLimitY(prevDate);

                canvas.LineTo(prevX, prevY);
            }
            canvas.Stroke()
                .EndPath();
        }
    }
}
