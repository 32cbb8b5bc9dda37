// Stand-in for the Pdfium.Net SDK's WinForms toolstrips: pages, view modes and zoom, each acting on
// the PdfViewer it is bound to.
using System;
using System.Linq;
using System.Windows.Forms;

namespace Patagames.Pdf.Net.Controls.WinForms.ToolBars
{
	public class PdfToolStrip : ToolStrip
	{
		PdfViewer viewer;

		public PdfViewer PdfViewer
		{
			get => viewer;
			set
			{
				if (viewer != null)
					viewer.Changed -= ViewerChanged;
				viewer = value;
				if (viewer != null)
					viewer.Changed += ViewerChanged;
				ViewerChanged(this, EventArgs.Empty);
			}
		}

		protected virtual void ViewerChanged(object sender, EventArgs e) { }

		// The item acts only while a viewer with a document is bound.
		protected T Acting<T>(T item, Action<PdfViewer> action) where T : ToolStripItem
		{
			item.Click += (s, e) =>
			{
				if (viewer?.Document != null)
					action(viewer);
			};
			return item;
		}
	}

	public class PdfToolStripPages : PdfToolStrip
	{
		readonly ToolStripTextBox page = new ToolStripTextBox();

		public PdfToolStripPages()
		{
			// Mono's toolstrip otherwise shrinks the text box to nothing.
			page.TextBox.MinimumSize = new System.Drawing.Size(40, 0);
			// These buttons carry short text labels and no tooltips, while the SDK's toolstrips
			// show icons.
			Items.AddRange(new ToolStripItem[] {
				Acting(new ToolStripButton("|<"), v => Go(v, 0)),
				Acting(new ToolStripButton("<"), v => Go(v, v.CurrentIndex - 1)),
				page,
				Acting(new ToolStripButton(">"), v => Go(v, v.CurrentIndex + 1)),
				Acting(new ToolStripButton(">|"), v => Go(v, v.Document.Pages.Count - 1)) });
			page.KeyDown += (s, e) =>
			{
				if (e.KeyCode == Keys.Enter && PdfViewer?.Document != null && int.TryParse(page.Text, out int number))
					Go(PdfViewer, number - 1);
			};
		}

		static void Go(PdfViewer viewer, int index)
		{
			viewer.ScrollToPage(Math.Max(0, Math.Min(index, viewer.Document.Pages.Count - 1)));
		}

		protected override void ViewerChanged(object sender, EventArgs e)
		{
			page.Text = PdfViewer?.Document == null ? "" : (PdfViewer.CurrentIndex + 1).ToString();
		}
	}

	public class PdfToolStripViewModes : PdfToolStrip
	{
		public PdfToolStripViewModes()
		{
			Items.AddRange(new ToolStripItem[] {
				Acting(new ToolStripButton("1"), v => v.ViewMode = ViewModes.SinglePage),
				Acting(new ToolStripButton("V"), v => v.ViewMode = ViewModes.Vertical),
				Acting(new ToolStripButton("H"), v => v.ViewMode = ViewModes.Horizontal),
				Acting(new ToolStripButton("2"), v => { v.TilesCount = 2; v.ViewMode = ViewModes.TilesVertical; }) });
		}
	}

	public class PdfToolStripZoomEx : PdfToolStrip
	{
		readonly ToolStripDropDownButton zoom = new ToolStripDropDownButton("100%");
		float[] levels = new float[0];

		public PdfToolStripZoomEx()
		{
			Items.AddRange(new ToolStripItem[] {
				zoom,
				Acting(new ToolStripButton("-"), v => SetZoom(v, levels.Where(l => l < v.Zoom * 100 - 0.01f).DefaultIfEmpty(levels.Min()).Max())),
				new ToolStripSeparator(),
				Acting(new ToolStripButton("+"), v => SetZoom(v, levels.Where(l => l > v.Zoom * 100 + 0.01f).DefaultIfEmpty(levels.Max()).Min())) });
		}

		// Percents, as the drop-down lists them.
		public float[] ZoomLevel
		{
			get => levels;
			set
			{
				levels = value;
				zoom.DropDownItems.Clear();
				foreach (float level in levels)
					zoom.DropDownItems.Add(Acting(new ToolStripMenuItem(level + "%"), v => SetZoom(v, level)));
				zoom.DropDownItems.Add(new ToolStripSeparator());
				zoom.DropDownItems.Add(Acting(new ToolStripMenuItem("Actual size"), v => SetZoom(v, 100)));
				zoom.DropDownItems.Add(Acting(new ToolStripMenuItem("Fit page"), v => v.SizeMode = SizeModes.FitToSize));
				zoom.DropDownItems.Add(Acting(new ToolStripMenuItem("Fit width"), v => v.SizeMode = SizeModes.FitToWidth));
				zoom.DropDownItems.Add(Acting(new ToolStripMenuItem("Fit height"), v => v.SizeMode = SizeModes.FitToHeight));
			}
		}

		static void SetZoom(PdfViewer viewer, float percent)
		{
			viewer.SizeMode = SizeModes.Zoom;
			viewer.Zoom = percent / 100;
		}

		protected override void ViewerChanged(object sender, EventArgs e)
		{
			zoom.Text = PdfViewer == null ? "" : Math.Round(PdfViewer.Zoom * 100) + "%";
		}
	}
}
