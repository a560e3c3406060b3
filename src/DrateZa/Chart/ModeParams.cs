/*
 * Pairs an integer id and label text with an iText DeviceRgb color built from three integer
 * channel values.
 */
using iText.Kernel.Colors;

namespace DrateZa.Chart
{
    internal class ModeParams
    {
        public int Id { get; set; }
        public Color Color { get; set; }
        public string Text { get; set; }

        public ModeParams(int id, string text, int r, int g, int b)
        {
            Id = id;
            Text = text;
            Color = new DeviceRgb(r, g, b);
        }
    }
}
