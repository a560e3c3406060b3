/*
 * Contract for a chart series: title, color, step count, value range, and a Draw call that renders
 * one time window of data into a PDF canvas rectangle.
 */
using AlvotoSaubReport.Model;
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf.Canvas;

namespace DrateZa.Chart
{
    public interface ISeries<TData>
    {
        string Title { get; set; }
        Color Color { get; set; }


        int StepsCount { get; set; }

        double MaxValue { get; set; }
        double MinValue { get; set; }
        void Draw(PdfCanvas canvas, Rectangle rectangle, DateTime begin, TimeSpan step, IEnumerable<TData> data);
    }
}
