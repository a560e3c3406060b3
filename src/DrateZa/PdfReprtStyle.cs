/*
 * Groups the base font with the base and first-heading text styles.
 */
using iText.Kernel.Font;
using iText.Layout;

namespace DrateZa
{
	public class PdfReprtStyle
	{
		public PdfFont FontBase { get; set; }
		public Style StyleBase { get; set; }
		public Style StyleH1 { get; set; }
	}
}
