// Stand-in for iText 7 (iText.Kernel): hands its work on to iTextSharp.LGPLv2.Core.
using iText.Kernel.Events;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf.Action;
using Sharp = iTextSharp.text.pdf;

namespace iText.Kernel.Colors
{
	public abstract class Color
	{
		internal iTextSharp.text.BaseColor Inner = null!;
	}

	public class DeviceRgb : Color
	{
		public DeviceRgb(int r, int g, int b) => Inner = new iTextSharp.text.BaseColor(r, g, b);
	}

	public static class ColorConstants
	{
		public static readonly Color BLACK = new DeviceRgb(0, 0, 0);
	}
}

namespace iText.Kernel.Events
{
	public class Event
	{
	}

	public interface IEventHandler
	{
		void HandleEvent(Event currentEvent);
	}

	public class PdfDocumentEvent : Event
	{
		public const string START_PAGE = "StartPdfPage";
		private readonly Pdf.PdfDocument document;

		internal PdfDocumentEvent(Pdf.PdfDocument document) => this.document = document;

		public Pdf.PdfDocument GetDocument() => document;
	}
}

namespace iText.Kernel.Font
{
	public class PdfFont
	{
		internal readonly Sharp.BaseFont Inner;

		internal PdfFont(Sharp.BaseFont inner) => Inner = inner;
	}

	public static class PdfFontFactory
	{
		public enum EmbeddingStrategy { PREFER_EMBEDDED, FORCE_EMBEDDED }

		/// <summary>
		/// Both overloads ignore the embedding strategy and always embed the font in this stub,
		/// whereas iText 7 acts on the strategy it is given.
		/// </summary>
		public static PdfFont CreateFont(string fontProgram, string encoding, EmbeddingStrategy embeddingStrategy) =>
			new(Sharp.BaseFont.CreateFont(fontProgram, encoding, Sharp.BaseFont.EMBEDDED));

		// the name's extension tells iTextSharp that the bytes are a TrueType program
		public static PdfFont CreateFont(byte[] fontProgram, string encoding, EmbeddingStrategy embeddingStrategy) =>
			new(Sharp.BaseFont.CreateFont("font.ttf", encoding, Sharp.BaseFont.EMBEDDED, false, fontProgram, null));
	}
}

namespace iText.Kernel.Geom
{
	public class Rectangle
	{
		private readonly float x, y, width, height;

		public Rectangle(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public float GetX() => x;
		public float GetY() => y;
		public float GetLeft() => x;
		public float GetBottom() => y;
		public float GetRight() => x + width;
		public float GetTop() => y + height;
		public float GetWidth() => width;
		public float GetHeight() => height;
	}

	public class PageSize : Rectangle
	{
		public static readonly PageSize A4 = new(595, 842);

		public PageSize(float width, float height) : base(0, 0, width, height)
		{
		}
	}
}

namespace iText.Kernel.Pdf
{
	public class PdfWriter
	{
		internal readonly Stream Stream;

		public PdfWriter(Stream stream) => Stream = stream;
	}

	public class PdfDocument : IDisposable
	{
		private readonly iTextSharp.text.Document document = new();
		private readonly List<IEventHandler> startPageHandlers = new();
		private PageSize defaultPageSize = PageSize.A4;
		private bool opened;
		internal readonly Sharp.PdfWriter Writer;

		public PdfDocument(PdfWriter writer)
		{
			Writer = Sharp.PdfWriter.GetInstance(document, writer.Stream);
			Writer.PageEvent = new PageEvents(this);
		}

		/// <summary>The document, opened on first use so that the page size can be set before.</summary>
		internal iTextSharp.text.Document Opened
		{
			get
			{
				Open();
				return document;
			}
		}

		private void Open()
		{
			if (opened)
				return;
			opened = true; // the page events of Open already ask for the pages
			document.Open();
		}

		public PdfFont AddFont(PdfFont font) => font; // iTextSharp embeds a font where it is used

		public void SetDefaultPageSize(PageSize pageSize)
		{
			defaultPageSize = pageSize;
			document.SetPageSize(new iTextSharp.text.Rectangle(pageSize.GetLeft(), pageSize.GetBottom(), pageSize.GetRight(), pageSize.GetTop()));
		}

		public PageSize GetDefaultPageSize() => defaultPageSize;

		public void AddEventHandler(string type, IEventHandler handler)
		{
			// Handlers for any other event type are silently dropped in this stub, while iText 7
			// keeps handlers for every event type it is given.
			if (type == PdfDocumentEvent.START_PAGE)
				startPageHandlers.Add(handler);
		}

		public int GetNumberOfPages()
		{
			Open();
			return Writer.PageNumber;
		}

		public PdfPage GetLastPage() => new(this, GetNumberOfPages());

		/// <summary>
		/// The updateOutlines flag is ignored here and the writer's root outline is always
		/// returned, while in iText 7 a true flag makes it read the document's existing outline
		/// tree first.
		/// </summary>
		public PdfOutline GetOutlines(bool updateOutlines)
		{
			Open();
			return new(this, null, Writer.DirectContent.RootOutline);
		}

		internal void Close()
		{
			startPageHandlers.Clear(); // iTextSharp begins a page on closing that it does not write
			if (document.IsOpen())
				document.Close();
		}

		public void Dispose() => Close();

		private class PageEvents : Sharp.PdfPageEventHelper
		{
			private readonly PdfDocument pdfDocument;

			public PageEvents(PdfDocument pdfDocument) => this.pdfDocument = pdfDocument;

			public override void OnStartPage(Sharp.PdfWriter writer, iTextSharp.text.Document document)
			{
				foreach (var handler in pdfDocument.startPageHandlers)
					handler.HandleEvent(new PdfDocumentEvent(pdfDocument));
			}
		}
	}

	public class PdfPage
	{
		internal readonly PdfDocument Document;
		internal readonly int Number;

		internal PdfPage(PdfDocument document, int number)
		{
			Document = document;
			Number = number;
		}

		/// <summary>
		/// Every page in this stub reports the document's current default page size, unlike iText
		/// 7, where each page gives its own media box, so a size set after the page was begun shows
		/// here too.
		/// </summary>
		public Rectangle GetPageSize() => Document.GetDefaultPageSize();
	}

	public class PdfOutline
	{
		private readonly PdfDocument document;
		private readonly PdfOutline? parent;
		private readonly string title;
		private Sharp.PdfOutline? inner;

		internal PdfOutline(PdfDocument document, PdfOutline? parent, Sharp.PdfOutline? inner, string title = "")
		{
			this.document = document;
			this.parent = parent;
			this.inner = inner;
			this.title = title;
		}

		public PdfOutline AddOutline(string title) => new(document, this, null, title);

		// iTextSharp makes an outline together with its action: the bookmark is written when the action is added
		public void AddAction(PdfAction action) => inner = new Sharp.PdfOutline(parent!.inner, action.Inner, title);
	}
}

namespace iText.Kernel.Pdf.Navigation
{
	public class PdfExplicitDestination
	{
		internal readonly Pdf.PdfPage Page;
		internal readonly Sharp.PdfDestination Inner;

		private PdfExplicitDestination(Pdf.PdfPage page, Sharp.PdfDestination inner)
		{
			Page = page;
			Inner = inner;
		}

		public static PdfExplicitDestination CreateFitH(Pdf.PdfPage page, float top) =>
			new(page, new Sharp.PdfDestination(Sharp.PdfDestination.FITH, top));
	}
}

namespace iText.Kernel.Pdf.Action
{
	public class PdfAction
	{
		internal readonly Sharp.PdfAction Inner;

		private PdfAction(Sharp.PdfAction inner) => Inner = inner;

		public static PdfAction CreateGoTo(Navigation.PdfExplicitDestination destination) =>
			new(Sharp.PdfAction.GotoLocalPage(destination.Page.Number, destination.Inner, destination.Page.Document.Writer));
	}
}

namespace iText.Kernel.Pdf.Extgstate
{
	public class PdfExtGState
	{
		internal readonly Sharp.PdfGState Inner = new();

		public PdfExtGState SetFillOpacity(float fillOpacity)
		{
			Inner.FillOpacity = fillOpacity;
			return this;
		}
	}
}

namespace iText.Kernel.Pdf.Canvas
{
	using iText.Kernel.Colors;
	using iText.Kernel.Pdf.Extgstate;

	public class PdfCanvas
	{
		private readonly PdfPage page;
		internal readonly Sharp.PdfContentByte Inner;

		/// <summary>Draws on the page being written, the one that <see cref="PdfDocument.GetLastPage"/> gives.</summary>
		public PdfCanvas(PdfPage page)
		{
			this.page = page;
			Inner = page.Document.Writer.DirectContent;
		}

		public PdfDocument GetDocument() => page.Document;

		private PdfCanvas Do(Action<Sharp.PdfContentByte> action)
		{
			action(Inner);
			return this;
		}

		public PdfCanvas SetStrokeColor(Color color) => Do(c => c.SetColorStroke(color.Inner));
		public PdfCanvas SetFillColor(Color color) => Do(c => c.SetColorFill(color.Inner));
		public PdfCanvas SetLineWidth(float width) => Do(c => c.SetLineWidth(width));
		public PdfCanvas SetExtGState(PdfExtGState state) => Do(c => c.SetGState(state.Inner));
		public PdfCanvas SetFontAndSize(PdfFont? font, float size) => Do(c => c.SetFontAndSize(font!.Inner, size));
		public PdfCanvas MoveTo(float x, float y) => Do(c => c.MoveTo(x, y));
		public PdfCanvas LineTo(float x, float y) => Do(c => c.LineTo(x, y));
		public PdfCanvas Rectangle(float x, float y, float width, float height) => Do(c => c.Rectangle(x, y, width, height));
		public PdfCanvas Stroke() => Do(c => c.Stroke());
		public PdfCanvas Fill() => Do(c => c.Fill());
		public PdfCanvas FillStroke() => Do(c => c.FillStroke());
		public PdfCanvas EndPath() => Do(c => c.NewPath());
		public PdfCanvas BeginText() => Do(c => c.BeginText());
		public PdfCanvas MoveText(float x, float y) => Do(c => c.MoveText(x, y));
		public PdfCanvas ShowText(string text) => Do(c => c.ShowText(text));
		public PdfCanvas EndText() => Do(c => c.EndText());
	}
}
