// Stand-in for iText 7 (iText.IO): hands its work on to iTextSharp.LGPLv2.Core.
namespace iText.IO.Font.Constants
{
	public static class StandardFonts
	{
		public const string HELVETICA = "Helvetica";
	}
}

namespace iText.IO.Image
{
	public class ImageData
	{
		internal readonly iTextSharp.text.Image Inner;

		internal ImageData(iTextSharp.text.Image inner) => Inner = inner;
	}

	public static class ImageDataFactory
	{
		public static ImageData Create(byte[] bytes) => new(iTextSharp.text.Image.GetInstance(bytes));
	}
}
