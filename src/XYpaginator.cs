using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace plcsim
{
	/// <summary>
	/// Lays an element out at its own size and cuts it into pages of the page size, across and
	/// down, each page with the header on top and the footer at the bottom (both may be null).
	/// </summary>
	public class XYpaginator : DocumentPaginator, IDisposable
	{
		FrameworkElement content;
		FrameworkElement header;
		FrameworkElement footer;
		Size pageSize;
		double headerHeight;
		double footerHeight;
		int columns;
		int rows;

		public XYpaginator(FrameworkElement content, FrameworkElement header, FrameworkElement footer, Size pageSize)
		{
			this.content = content;
			this.header = header;
			this.footer = footer;

			content.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
			content.Arrange(new Rect(content.DesiredSize));
			content.UpdateLayout();

			PageSize = pageSize;
		}

		/// <summary>
		/// Lays out a header or footer across the page and gives its height
		/// </summary>
		double layout(FrameworkElement e)
		{
			if (e == null)
				return 0;
			e.Measure(new Size(pageSize.Width, double.PositiveInfinity));
			e.Arrange(new Rect(0, 0, pageSize.Width, e.DesiredSize.Height));
			e.UpdateLayout();
			return e.DesiredSize.Height;
		}

		double bodyHeight
		{
			get { return Math.Max(1, pageSize.Height - headerHeight - footerHeight); }
		}

		/// <summary>
		/// Draws the part from of element e into the rectangle to
		/// </summary>
		static void draw(DrawingContext dc, FrameworkElement e, Rect from, Rect to)
		{
			if (e == null || to.Height <= 0)
				return;
			VisualBrush brush = new VisualBrush(e);
			brush.ViewboxUnits = BrushMappingMode.Absolute;
			brush.Viewbox = from;
			brush.Stretch = Stretch.Fill;
			dc.DrawRectangle(brush, null, to);
		}

		public override DocumentPage GetPage(int pageNumber)
		{
			int column = pageNumber % columns;
			int row = pageNumber / columns;
			double body = bodyHeight;

			DrawingVisual page = new DrawingVisual();
			using (DrawingContext dc = page.RenderOpen())
			{
				draw(dc, header, new Rect(0, 0, pageSize.Width, headerHeight), new Rect(0, 0, pageSize.Width, headerHeight));
				draw(dc, content, new Rect(column * pageSize.Width, row * body, pageSize.Width, body), new Rect(0, headerHeight, pageSize.Width, body));
				draw(dc, footer, new Rect(0, 0, pageSize.Width, footerHeight), new Rect(0, headerHeight + body, pageSize.Width, footerHeight));
			}

			Rect all = new Rect(pageSize);
			return new DocumentPage(page, pageSize, all, all);
		}

		public override bool IsPageCountValid
		{
			get { return true; }
		}

		public override int PageCount
		{
			get { return columns * rows; }
		}

		public override Size PageSize
		{
			get { return pageSize; }
			set
			{
				pageSize = value;
				headerHeight = layout(header);
				footerHeight = layout(footer);
				columns = Math.Max(1, (int)Math.Ceiling(content.ActualWidth / pageSize.Width));
				rows = Math.Max(1, (int)Math.Ceiling(content.ActualHeight / bodyHeight));
			}
		}

		public override IDocumentPaginatorSource Source
		{
			get { return null; }
		}

		/// <summary>
		/// The editor lays itself out again where it is put back
		/// </summary>
		public void Dispose()
		{
			content.InvalidateMeasure();
		}
	}
}
