/*
 * Shades full-width horizontal bands, one for each run of consecutive records that share a mode
 * id. Band colors come from the ModeParams passed to the constructor. GetModesList collapses the
 * data into change points. Draw maps each change point's time to a height and fills from there to
 * the next change point, or to begin + step for the last one. Fill opacity is set to one half
 * while the bands are drawn and reset to full afterwards.
 */
using AlvotoSaubReport.Model;
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf.Canvas;
using iText.Kernel.Pdf.Extgstate;

namespace DrateZa.Chart
{
    internal class RectangleSeries<TData> : ISeries<TData>
        where TData : DataReport
    {
        private readonly Dictionary<int, Color> modeParams;
        private readonly Func<TData, int?> accessor;

        public string Title { get; set; } = null!;
        public Color Color { get; set; } = new DeviceRgb(180, 180, 180);
        public int StepsCount { get; set; } = 65;
        public double MaxValue { get; set; } = 100;
        public double MinValue { get; set; } = 0;

        public RectangleSeries(IEnumerable<ModeParams> modeParams, Func<TData, int?> accessor)
        {
            // A duplicate Id overwrites the color stored for the earlier entry.
            this.modeParams = new Dictionary<int, Color>(modeParams.Count());
            foreach (var item in modeParams)
                this.modeParams[item.Id] = item.Color;
            this.accessor = accessor;
        }

        public void Draw(PdfCanvas canvas, Rectangle rectangle, DateTime begin, TimeSpan step,
            IEnumerable<TData> data)
        {
            if (data == null || !data.Any()) return;

            var list = GetModesList(begin, data);

            var rectTop = rectangle.GetTop();
            var rectBottom = rectangle.GetBottom();

            // The window's end time gives the lower edge of the final band.
            DateTime end = begin + step;

            var scaleY = rectangle.GetHeight() / step.TotalSeconds;

            float ScaleAndLimitY(DateTime val)
            {
                var result = rectTop - scaleY * (val - begin).TotalSeconds;
                if (result > rectTop)
                    return rectTop;
                if (result < rectBottom)
                    return rectBottom;
                return (float)result;
            }

            canvas.SetExtGState(new PdfExtGState().SetFillOpacity(0.5f));
            for (var i = 0; i < list.Count; i++)
            {
                var color = modeParams.GetValueOrDefault(list[i].id);
                // Ids with no configured color are left unpainted; a null id becomes -1 and is
                // only painted if -1 is configured.
                if (color == null) continue;

                var top = ScaleAndLimitY(list[i].date);
                // Example: change points at begin and begin + 20 min with a one-hour step give one
                // band from the top down to the 20-minute mark, and a second band from there to
                // the bottom.
                var bot = i == (list.Count - 1) ? ScaleAndLimitY(end) : ScaleAndLimitY(list[i + 1].date);

                canvas.SetFillColor(color)
                    .Rectangle(rectangle.GetX(), top, rectangle.GetWidth(), bot - top)
                    .Fill()
                    .EndPath();
            }
            // Restores full fill opacity so later drawing on the same canvas is not half
            // transparent.
            canvas.SetExtGState(new PdfExtGState().SetFillOpacity(1f));
        }


        /// <summary>
        /// The first entry is anchored at begin rather than at the first record's date, so the
        /// first band always reaches the top. A new entry is added only when the id differs from
        /// the previous entry, and null ids count as -1. Example: ids 1, 1, 2, 2, 1 give three
        /// entries.
        /// </summary>
        private List<ModeRect> GetModesList(DateTime begin, IEnumerable<TData> data)
        {
            var list = new List<ModeRect>(4);
            var prev = new ModeRect { id = accessor(data.First()) ?? -1, date = begin };
            list.Add(prev);
            foreach (var d in data)
            {
                if (prev.id != (accessor(d) ?? -1))
                {
                    prev = new ModeRect { id = accessor(d) ?? -1, date = d.Date };
                    list.Add(prev);
                }
            }
            return list;
        }

        /// <summary>
        /// A change point: the mode id and the time from which it applies.
        /// </summary>
        private struct ModeRect
        {
            public int id;
            public DateTime date;
        }
    }
}
