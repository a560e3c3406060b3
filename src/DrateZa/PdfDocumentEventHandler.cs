/*
 * Passes iText document events to a callback with the document's current page count, calling it
 * only when the count differs from the last one reported.
 */
using iText.Kernel.Events;
using System;

namespace DrateZa
{
	class PdfDocumentEventHandler : IEventHandler
	{
		private readonly Action<int> pageCountUpdated;

		/// <summary>
		/// Starting at int.MinValue makes the first document event always report.
		/// </summary>
		int lastPageCount = int.MinValue;

		public PdfDocumentEventHandler(Action<int> pageCountUpdated)
		{
			this.pageCountUpdated = pageCountUpdated;
		}

		public void HandleEvent(Event currentEvent)
		{
			if (currentEvent is PdfDocumentEvent docEvent)
			{
				var pageCount = docEvent.GetDocument().GetNumberOfPages();
				
				if (lastPageCount != pageCount)
				{
					lastPageCount = pageCount;
					pageCountUpdated?.Invoke(pageCount);
				}
			}
		}
	}
}
