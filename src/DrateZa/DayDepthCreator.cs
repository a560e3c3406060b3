/*
 * Draws one well-depth line chart from all stored SAUB items across the whole document's last
 * page. Items are ordered by date and thinned by timestamp, and the first and last dates set the
 * time axis. The vertical range comes from the thinned points. No new page is added.
 */
using AlvotoSaubReport.Model;
using DrateZa.Chart;
using iText.Kernel.Colors;
using iText.Kernel.Events;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using iText.Layout;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrateZa
{
	internal class DayDepthCreator : PagesCreatorBase
	{
		private readonly IReportDataSource dataSource;

		public PdfFont FontBase { get; set; }

		public DayDepthCreator(IReportDataSource dataSource)
		{
			this.dataSource = dataSource;
		}

		public override void AddPages(Document document)
		{
			var begin = DateTime.MinValue;
			var end = DateTime.MaxValue;

			var items = dataSource.GetDataSaubItems(begin, end).OrderBy(i => i.Date);
			var totalCount = items.Count();
			if (totalCount == 0) return;
			// Thinning divisor aimed at about 2048 points; for example 5000 items gives
			// ceil(5000/2048) = 3.
			var ratio = (int)Math.Ceiling(1.0 * totalCount / 2048);

			var beginHeader = items.First().Date;
			var endHeader = items.Last().Date;
			
			// Keeps items whose second-of-year is divisible by the ratio, so the kept count
			// depends on timestamp spacing rather than item position.
			var query = (
				from i in items
				where (((i.Date.DayOfYear * 24 + i.Date.Hour) * 60 + i.Date.Minute) * 60 + i.Date.Second) % ratio == 0
				select i).ToList();

			var grid = new Chart.Grid
			{
				Color = new DeviceRgb(64, 64, 64),

				HCount = 7,
				VCount = 20,
			};

			// Draws onto the existing last page, which is why GetPagesCount reports one page
			// whatever the data.
			var page = document.GetPdfDocument().GetLastPage();
			var canvas = new PdfCanvas(page);
			var page_size = page.GetPageSize();
			// Leaves a 20-point margin on each side of the page.
			var area_rect = new Rectangle(page_size.GetX() + 20, page_size.GetY() + 20, page_size.GetWidth() - 20 - 20, page_size.GetHeight() - 20 - 20);
			var area = new Area {
				Grid = grid,
				MaxValue = query.Max(i => i.WellDepth).GetValueOrDefault(),
				MinValue = query.Min(i => i.WellDepth).GetValueOrDefault(),
				FontBase = FontBase,
				Series = new List<ISeries<DataSaubReport>>
				{
					new LineSeries
					{
						// Ties the line's step count to the grid's vertical division count.
						StepsCount = grid.VCount,
						Accessor = i => i.WellDepth,
						Color = new DeviceRgb(0, 0, 0),
					}
				}
			};

			var duration = endHeader - beginHeader;
			area.Draw(canvas, area_rect, beginHeader, duration, query);
		}

		public override int GetPagesCount()
		{
			return 1;
		}
	}
}
