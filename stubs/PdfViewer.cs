// Stand-in for the Pdfium.Net SDK's WinForms viewer: a scrollable control that lays the pages out
// by SizeMode and ViewMode and paints the visible parts of them as pdfium renders them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Patagames.Pdf.Enums;

namespace Patagames.Pdf.Net.Controls.WinForms
{
	/// <summary>
	/// Default is the only mode here. The SDK also has modes such as a text-selection tool and a
	/// pan tool.
	/// </summary>
	public enum MouseModes { Default }

	public enum SizeModes { FitToWidth, FitToHeight, FitToSize, Zoom }

	public enum ViewModes { Vertical, Horizontal, TilesVertical, SinglePage }

	public struct SelectInfo
	{
		public int StartPage, EndPage, StartIndex, EndIndex;
	}

	public class PdfViewer : ScrollableControl
	{
		PdfDocument document;
		SizeModes sizeMode;
		ViewModes viewMode;
		float zoom = 1;
		Rectangle[] layout = new Rectangle[0];
		readonly List<Tuple<int, int, int, Color>> highlights = new List<Tuple<int, int, int, Color>>();
		SelectInfo? selection;

		// The toolstrips follow the viewer through this.
		internal event EventHandler Changed;

		public PdfViewer()
		{
			AutoScroll = true;
			DoubleBuffered = true;
			ResizeRedraw = true;
			SetStyle(ControlStyles.Selectable, true);
		}

		/// <summary>
		/// BookmarksViewer, NamedDestinationsViewer, FormHighlightColor, LoadingIconText,
		/// MouseMode, PageAlign, PageSeparatorColor, ShowLoadingIcon, ShowPageSeparator and
		/// UseProgressiveRender are stored but never read by this stub, so setting them changes
		/// nothing on screen. In the SDK viewer they shape layout, painting or linked controls.
		/// </summary>
		public bool AllowSetDocument { get; set; }
		public object BookmarksViewer { get; set; }
		public object NamedDestinationsViewer { get; set; }
		public Color CurrentPageHighlightColor { get; set; }
		public Color FormHighlightColor { get; set; }
		public string LoadingIconText { get; set; }
		public MouseModes MouseMode { get; set; }
		public ContentAlignment PageAlign { get; set; }
		public Color PageBackColor { get; set; } = Color.White;
		public Color PageBorderColor { get; set; }
		public Padding PageMargin { get; set; }
		public Color PageSeparatorColor { get; set; }
		public RenderFlags RenderFlags { get; set; }
		public bool ShowCurrentPageHighlight { get; set; }
		public bool ShowLoadingIcon { get; set; }
		public bool ShowPageSeparator { get; set; }
		public Color TextSelectColor { get; set; }
		public int TilesCount { get; set; } = 2;
		public bool UseProgressiveRender { get; set; }

		public PdfDocument Document
		{
			get => document;
			set { document = value; Relayout(); }
		}

		public int CurrentIndex
		{
			get => document == null ? -1 : document.Pages.CurrentIndex;
			set
			{
				if (document == null)
					return;
				document.Pages.CurrentIndex = value;
				Relayout();
			}
		}

		public SizeModes SizeMode
		{
			get => sizeMode;
			set { sizeMode = value; Relayout(); }
		}

		public ViewModes ViewMode
		{
			get => viewMode;
			set { viewMode = value; Relayout(); }
		}

		public float Zoom
		{
			get => zoom;
			set { zoom = value; Relayout(); }
		}

		public void LoadDocument(string path, string password)
		{
			Open(PdfDocument.Load(path, password));
		}

		public void LoadDocument(Stream stream, string password)
		{
			MemoryStream memory = new MemoryStream();
			stream.CopyTo(memory);
			Open(PdfDocument.Load(memory.ToArray(), password));
		}

		void Open(PdfDocument loaded)
		{
			document?.Dispose();
			document = loaded;
			selection = null;
			highlights.Clear();
			AutoScrollPosition = Point.Empty;
			CurrentIndex = 0;
		}

		// Lays out the pages in document coordinates: rows of one (Vertical), all (Horizontal) or
		// TilesCount (TilesVertical) pages; SinglePage lays out the current page alone.
		void Relayout()
		{
			int count = document?.Pages.Count ?? 0;
			int columns = viewMode == ViewModes.Horizontal ? Math.Max(count, 1) : viewMode == ViewModes.TilesVertical ? TilesCount : 1;
			// The fit modes leave room for both scrollbars.
			Size client = ClientSize - new Size(SystemInformation.VerticalScrollBarWidth, SystemInformation.HorizontalScrollBarHeight);
			layout = new Rectangle[count];
			int x = 0, y = 0, rowHeight = 0, width = 0, column = 0;
			for (int i = 0; i < count; i++)
			{
				if (viewMode == ViewModes.SinglePage && i != CurrentIndex)
					continue;
				PdfPage page = document.Pages[i];
				float fitWidth = (client.Width / (float)columns - PageMargin.Horizontal) / page.Width;
				float fitHeight = (client.Height - PageMargin.Vertical) / page.Height;
				float scale = sizeMode == SizeModes.FitToWidth ? fitWidth : sizeMode == SizeModes.FitToHeight ? fitHeight
					: sizeMode == SizeModes.FitToSize ? Math.Min(fitWidth, fitHeight) : zoom * 96 / 72;
				layout[i] = new Rectangle(x + PageMargin.Left, y + PageMargin.Top, Math.Max((int)(page.Width * scale), 1), Math.Max((int)(page.Height * scale), 1));
				x = layout[i].Right + PageMargin.Right;
				width = Math.Max(width, x);
				rowHeight = Math.Max(rowHeight, layout[i].Bottom + PageMargin.Bottom - y);
				if (++column == columns)
				{
					column = 0;
					x = 0;
					y += rowHeight;
					rowHeight = 0;
				}
			}
			// Pages are always centred across the width here, whatever PageAlign holds.
			int center = Math.Max(0, (client.Width - width) / 2);
			for (int i = 0; i < count; i++)
				layout[i].Offset(center, 0);
			AutoScrollMinSize = new Size(width, y + rowHeight);
			Invalidate();
			Changed?.Invoke(this, EventArgs.Empty);
		}

		Rectangle PageRect(int page)
		{
			Rectangle rect = layout[page];
			rect.Offset(AutoScrollPosition);
			return rect;
		}

		public void ScrollToPage(int index)
		{
			CurrentIndex = index;
			AutoScrollPosition = new Point(layout[index].X - PageMargin.Left, layout[index].Y - PageMargin.Top);
			Invalidate();
		}

		public Point PageToClient(int page, PointF point)
		{
			Rectangle rect = PageRect(page);
			Native.FPDF_PageToDevice(document.Pages[page].Handle, rect.X, rect.Y, rect.Width, rect.Height, 0, point.X, point.Y, out int x, out int y);
			return new Point(x, y);
		}

		public void HighlightText(int page, int charIndex, int count, Color color)
		{
			highlights.Add(Tuple.Create(page, charIndex, count, color));
			Invalidate();
		}

		public void RemoveHighlightFromText()
		{
			highlights.Clear();
			Invalidate();
		}

		public void SelectText(SelectInfo info)
		{
			selection = info;
			Invalidate();
		}

		// The selected characters of a page: from StartIndex on the first page to EndIndex (one past
		// the last) on the last page.
		bool Selected(int page, out int start, out int end)
		{
			SelectInfo s = selection.GetValueOrDefault();
			start = page == s.StartPage ? s.StartIndex : 0;
			end = page == s.EndPage ? s.EndIndex : document.Pages[page].Text.CountChars;
			return selection != null && page >= s.StartPage && page <= s.EndPage;
		}

		public string SelectedText
		{
			get
			{
				StringBuilder text = new StringBuilder();
				for (int page = 0; page < layout.Length; page++)
					if (Selected(page, out int start, out int end))
						text.Append(document.Pages[page].Text.GetText(start, end - start));
				return text.ToString();
			}
		}

		public void RotatePage(int page, PageRotate rotation)
		{
			document.Pages[page].Rotation = rotation;
			Relayout();
		}

		protected override void OnClientSizeChanged(EventArgs e)
		{
			base.OnClientSizeChanged(e);
			Relayout();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// A click only takes focus. Unlike the SDK viewer in its default mode, this stub
			// selects no text by dragging.
			Focus();
			base.OnMouseDown(e);
		}

		protected override void OnScroll(ScrollEventArgs se)
		{
			base.OnScroll(se);
			FollowScroll();
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			FollowScroll();
		}

		// The page most in view becomes the current page.
		void FollowScroll()
		{
			int best = CurrentIndex, bestArea = 0;
			for (int i = 0; i < layout.Length; i++)
			{
				Rectangle visible = Rectangle.Intersect(PageRect(i), ClientRectangle);
				if (visible.Width * visible.Height > bestArea)
				{
					bestArea = visible.Width * visible.Height;
					best = i;
				}
			}
			if (best != CurrentIndex)
				CurrentIndex = best;
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			for (int i = 0; i < layout.Length; i++)
			{
				Rectangle rect = PageRect(i);
				Rectangle visible = Rectangle.Intersect(rect, e.ClipRectangle);
				if (visible.Width <= 0 || visible.Height <= 0)
					continue;
				using (PdfBitmap bitmap = new PdfBitmap(visible.Width, visible.Height, false))
				{
					using (Graphics g = Graphics.FromImage(bitmap.Image))
						g.Clear(PageBackColor);
					document.Pages[i].Render(bitmap, rect.X - visible.X, rect.Y - visible.Y, rect.Width, rect.Height, PageRotate.Normal, RenderFlags);
					e.Graphics.DrawImage(bitmap.Image, visible);
				}
				using (Pen border = new Pen(i == CurrentIndex && ShowCurrentPageHighlight ? CurrentPageHighlightColor : PageBorderColor))
					e.Graphics.DrawRectangle(border, rect);
				foreach (Tuple<int, int, int, Color> highlight in highlights)
					if (highlight.Item1 == i)
						Fill(e.Graphics, i, highlight.Item2, highlight.Item3, highlight.Item4);
				if (Selected(i, out int start, out int end))
					Fill(e.Graphics, i, start, end - start, TextSelectColor);
			}
		}

		void Fill(Graphics g, int page, int index, int count, Color color)
		{
			using (SolidBrush brush = new SolidBrush(color))
				foreach (FS_RECTF r in document.Pages[page].Text.GetTextInfo(index, count).Rects)
				{
					Point a = PageToClient(page, new PointF(r.left, r.top)), b = PageToClient(page, new PointF(r.right, r.bottom));
					g.FillRectangle(brush, Rectangle.FromLTRB(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Max(a.X, b.X), Math.Max(a.Y, b.Y)));
				}
		}
	}
}
