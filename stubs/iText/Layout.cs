// Stand-in for iText 7 (iText.Layout): hands its work on to iTextSharp.LGPLv2.Core.
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using iText.Layout.Element;
using iText.Layout.Properties;
using Sharp = iTextSharp.text;

namespace iText.Layout
{
	public class Document
	{
		private readonly PdfDocument pdfDocument;
		private PdfFont? font;

		public Document(PdfDocument pdfDocument) => this.pdfDocument = pdfDocument;

		public PdfDocument GetPdfDocument() => pdfDocument;

		public Document SetFont(PdfFont font)
		{
			this.font = font;
			return this;
		}

		private Document Add(Sharp.IElement element)
		{
			pdfDocument.Opened.Add(element);
			return this;
		}

		public Document Add(Paragraph paragraph) => Add(paragraph.ToSharp(font));
		public Document Add(Table table) => Add(table.ToSharp(font));
		public Document Add(Image image) => Add(image.Inner);

		public Document Add(AreaBreak areaBreak)
		{
			pdfDocument.Opened.NewPage();
			return this;
		}

		public void Close() => pdfDocument.Close();
	}

	public class Style
	{
		internal PdfFont? Font;
		internal float? FontSize;
		internal Color? FontColor;
		internal TextAlignment? TextAlignment;

		public Style SetFont(PdfFont font)
		{
			Font = font;
			return this;
		}

		public Style SetFontSize(float fontSize)
		{
			FontSize = fontSize;
			return this;
		}

		public Style SetFontColor(Color fontColor)
		{
			FontColor = fontColor;
			return this;
		}

		public Style SetTextAlignment(TextAlignment textAlignment)
		{
			TextAlignment = textAlignment;
			return this;
		}
	}

	/// <summary>Shows paragraphs in a rectangle of the page, from its top, even where it is lower than a line.</summary>
	public class Canvas
	{
		private readonly PdfCanvas pdfCanvas;
		private readonly Kernel.Geom.Rectangle rectangle;

		public Canvas(PdfCanvas pdfCanvas, Kernel.Geom.Rectangle rectangle)
		{
			this.pdfCanvas = pdfCanvas;
			this.rectangle = rectangle;
		}

		/// <summary>
		/// Draws the paragraph as one unwrapped line with ShowTextAligned, so longer text runs past
		/// the rectangle, whereas iText's Canvas lays the paragraph out and wraps it inside the
		/// rectangle.
		/// </summary>
		public Canvas Add(Paragraph paragraph)
		{
			var font = paragraph.GetFont(null);
			var alignment = paragraph.GetAlignment();
			var x = alignment == TextAlignment.LEFT ? rectangle.GetLeft()
				: alignment == TextAlignment.RIGHT ? rectangle.GetRight()
				: (rectangle.GetLeft() + rectangle.GetRight()) / 2;
			var y = rectangle.GetTop() - font.Size;
			iTextSharp.text.pdf.ColumnText.ShowTextAligned(pdfCanvas.Inner, Paragraph.ToSharp(alignment), new Sharp.Phrase(paragraph.Text, font), x, y, 0);
			return this;
		}
	}
}

namespace iText.Layout.Element
{
	public class Paragraph
	{
		internal readonly string Text;
		private Style? style;
		private TextAlignment? textAlignment;
		private float marginBottom;

		public Paragraph(string text) => Text = text;

		/// <summary>
		/// Replaces any earlier style, so only the last one counts; iText adds each style to the
		/// element's set and applies them all.
		/// </summary>
		public Paragraph AddStyle(Style? style)
		{
			this.style = style;
			return this;
		}

		public Paragraph SetTextAlignment(TextAlignment textAlignment)
		{
			this.textAlignment = textAlignment;
			return this;
		}

		public Paragraph SetMarginBottom(float marginBottom)
		{
			this.marginBottom = marginBottom;
			return this;
		}

		internal TextAlignment GetAlignment() => textAlignment ?? style?.TextAlignment ?? TextAlignment.LEFT;

		/// <summary>The font of the style, else the document's; iText's default size is 12.</summary>
		internal Sharp.Font GetFont(PdfFont? documentFont) => new(
			(style?.Font ?? documentFont)?.Inner ?? iTextSharp.text.pdf.BaseFont.CreateFont(),
			style?.FontSize ?? 12,
			Sharp.Font.NORMAL,
			(style?.FontColor ?? ColorConstants.BLACK).Inner);

		internal static int ToSharp(TextAlignment alignment) => alignment switch
		{
			TextAlignment.CENTER => Sharp.Element.ALIGN_CENTER,
			TextAlignment.RIGHT => Sharp.Element.ALIGN_RIGHT,
			_ => Sharp.Element.ALIGN_LEFT,
		};

		internal Sharp.Paragraph ToSharp(PdfFont? documentFont)
		{
			var result = new Sharp.Paragraph(Text, GetFont(documentFont))
			{
				Alignment = ToSharp(GetAlignment()),
				SpacingAfter = marginBottom,
			};
			result.SetLeading(0, 1.2f);
			return result;
		}
	}

	public class Cell
	{
		private readonly List<Paragraph> paragraphs = new();
		private bool hasBorder = true;

		/// <summary>
		/// Only whether the border is null matters in this stub; iText draws the given border with
		/// its own style and width.
		/// </summary>
		public Cell SetBorder(Borders.Border? border)
		{
			hasBorder = border != null;
			return this;
		}

		public Cell Add(Paragraph paragraph)
		{
			paragraphs.Add(paragraph);
			return this;
		}

		internal Sharp.pdf.PdfPCell ToSharp(PdfFont? documentFont)
		{
			var result = new Sharp.pdf.PdfPCell();
			if (!hasBorder)
				result.Border = Sharp.Rectangle.NO_BORDER;
			foreach (var paragraph in paragraphs)
				result.AddElement(paragraph.ToSharp(documentFont));
			return result;
		}
	}

	public class Table
	{
		private readonly Sharp.pdf.PdfPTable inner;
		private readonly List<Cell> cells = new();

		public Table(float[] columnWidths) => inner = new Sharp.pdf.PdfPTable(columnWidths);

		public Table(int numColumns) => inner = new Sharp.pdf.PdfPTable(numColumns);

		public Table UseAllAvailableWidth()
		{
			inner.WidthPercentage = 100;
			return this;
		}

		public Table AddCell(Paragraph paragraph) => AddCell(new Cell().Add(paragraph));

		public Table AddCell(Cell cell)
		{
			cells.Add(cell);
			return this;
		}

		/// <summary>The cells are made here, where the document's font is known.</summary>
		internal Sharp.pdf.PdfPTable ToSharp(PdfFont? documentFont)
		{
			foreach (var cell in cells)
				inner.AddCell(cell.ToSharp(documentFont));
			return inner;
		}
	}

	public class AreaBreak
	{
		/// <summary>
		/// The break type is ignored, and Document.Add always starts a new page, whereas iText
		/// keeps the type on the break.
		/// </summary>
		public AreaBreak(AreaBreakType areaBreakType)
		{
		}
	}

	public class Image
	{
		internal readonly Sharp.Image Inner;

		public Image(IO.Image.ImageData imageData) => Inner = imageData.Inner;

		public Image Scale(float horizontalScaling, float verticalScaling)
		{
			Inner.ScalePercent(horizontalScaling * 100, verticalScaling * 100);
			return this;
		}

		public Image SetHeight(float height)
		{
			Inner.ScaleAbsolute(Inner.ScaledWidth * height / Inner.ScaledHeight, height);
			return this;
		}

		public Image SetMarginTop(float value)
		{
			Inner.SpacingBefore = value;
			return this;
		}

		public Image SetMarginBottom(float value)
		{
			Inner.SpacingAfter = value;
			return this;
		}

		public Image SetHorizontalAlignment(HorizontalAlignment horizontalAlignment)
		{
			// Always centres and ignores the argument, where iText uses the given alignment.
			Inner.Alignment = Sharp.Element.ALIGN_CENTER;
			return this;
		}
	}
}

namespace iText.Layout.Properties
{
	public enum TextAlignment { LEFT, CENTER, RIGHT }

	public enum AreaBreakType { NEXT_PAGE }

	public enum HorizontalAlignment { CENTER }
}

namespace iText.Layout.Borders
{
	public abstract class Border
	{
		public static readonly Border? NO_BORDER = null;
	}
}
