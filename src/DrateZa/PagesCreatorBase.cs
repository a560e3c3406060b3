/*
 * Provides the shared base for report sections. Subclasses add their pages and predict how many
 * they need. A shared style and header prefix are used by helpers that draw a footer or header at
 * fixed positions on the current last page, and that add bookmarks pointing to it.
 */
using AlvotoSaubReport.Model;
using iText.Kernel.Colors;
using iText.Kernel.Events;
using iText.Kernel.Font;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Action;
using iText.Kernel.Pdf.Canvas;
using iText.Kernel.Pdf.Navigation;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;

namespace DrateZa
{
	internal abstract class PagesCreatorBase
	{
		public Style StyleBase { get; set; }
		public string HeaderPrefix { get; set; }

		public abstract void AddPages(Document document);
		public abstract int GetPagesCount();

		protected void AddFooter(Document document,  string pageNumber, TextAlignment textAlignment = TextAlignment.RIGHT)
		{
			var page = document.GetPdfDocument().GetLastPage();
			var canvasPdf = new PdfCanvas(page);
			var sizePage = page.GetPageSize();
			// The footer box sits 20 points from the left and bottom, is 10 points high, and is
			// the page width minus 40 wide.
			var area = new iText.Kernel.Geom.Rectangle(20, 20, sizePage.GetWidth() - 40, 10);
			var canvas = new Canvas(canvasPdf, area);
			var paragraph = new Paragraph(pageNumber)
				.AddStyle(StyleBase)
				.SetTextAlignment(textAlignment);
			canvas.Add(paragraph);
		}

		protected void AddHeader(Document document, string headerBody)
		{
			var page = document.GetPdfDocument().GetLastPage();
			var canvasPdf = new PdfCanvas(page);
			var sizePage = page.GetPageSize();
			// The header box starts 40 points from the left and 30 points below the page top, and
			// is 15 points high.
			var area = new iText.Kernel.Geom.Rectangle(40, sizePage.GetBottom() + sizePage.GetHeight() - 30, sizePage.GetWidth() - 40, 15);
			var canvas = new Canvas(canvasPdf, area);
			var paragraph = new Paragraph($"{HeaderPrefix} {headerBody}")
				.AddStyle(StyleBase)
				.SetTextAlignment(TextAlignment.LEFT);
			canvas.Add(paragraph);
		}

		protected static PdfOutline MakeBookmarkOnCurrentPage(string title, Document document, PdfOutline pdfOutline = null)
		{
			// With no parent given, the bookmark attaches to the document's top-level outlines.
			var outline = (pdfOutline ?? document.GetPdfDocument().GetOutlines(false)).AddOutline(title);
			var pageLast = document.GetPdfDocument().GetLastPage();
			// Jumps to the top of the last page, fitting its width.
			outline.AddAction(PdfAction.CreateGoTo(PdfExplicitDestination.CreateFitH(pageLast, pageLast.GetPageSize().GetTop())));
			// Returned so that callers can nest child bookmarks under it.
			return outline;
		}
	}
}
