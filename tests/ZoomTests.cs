/*
 * Checks zoom, rotation, UI captions, dark styling and the toolbar buttons against the viewer's
 * state and the toolbar items found among the plug-in's children.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using pdfmod;
using Patagames.Pdf.Enums;
using Patagames.Pdf.Net.Controls.WinForms;
using Patagames.Pdf.Net.Controls.WinForms.ToolBars;
using Xunit;

public class ZoomTests : PluginTest
{
	[Fact]
	public void ZoomStepsAndLimits()
	{
		Pdf.LoadPdf(Three);
		Pdf.ZoomIn();
		Assert.Equal(SizeModes.Zoom, Viewer.SizeMode);
		// The first step from the loaded view switches to explicit zoom at 1.2, compared to three
		// decimal places.
		Assert.Equal(1.2f, Viewer.Zoom, 3);
		for (int i = 0; i < 40; i++)
			Pdf.ZoomIn();
		// Forty more steps end clamped at 8, and fifty steps down end clamped at 0.0833.
		Assert.Equal(8f, Viewer.Zoom);
		for (int i = 0; i < 50; i++)
			Pdf.ZoomOut();
		Assert.Equal(0.0833f, Viewer.Zoom);
		Pdf.Zoom100();
		Assert.Equal(1f, Viewer.Zoom);
		Pdf.ZoomFit();
		Assert.Equal(SizeModes.FitToSize, Viewer.SizeMode);
	}

	[Fact]
	public void RotateTurnsTheCurrentPageRound()
	{
		Pdf.LoadPdf(Three);
		foreach (PageRotate rotation in new[] { PageRotate.Rotate90, PageRotate.Rotate180, PageRotate.Rotate270, PageRotate.Normal })
		{
			// Each call turns page 0 a further quarter turn, so the fourth call returns it to
			// Normal.
			Pdf.Rotate();
			Assert.Equal(rotation, Viewer.Document.Pages[0].Rotation);
		}
	}

	[Fact]
	public void SetUIStringsNamesEveryItem()
	{
		string[] strings = Enumerable.Range(0, 31).Select(i => "s" + i).ToArray();
		// Invoke takes the 31-element array as the argument list, so each string fills one
		// parameter in order.
		typeof(IPdfium).GetMethod("SetUIStrings").Invoke(Pdf, strings);
		ToolStripItemCollection zoom = Part<PdfToolStripZoomEx>().Items, modes = Part<PdfToolStripViewModes>().Items, pages = Part<PdfToolStripPages>().Items;
		ToolStripItemCollection levels = ((ToolStripDropDownButton)zoom[0]).DropDownItems;
		Assert.Equal(new[] { "s0", "s1", "s2" }, new[] { Menu.Items[0].Text, Menu.Items[1].Text, zoom[0].ToolTipText });
		ToolStripItem[] named = { levels[16], levels[17], levels[18], levels[19], zoom[1], zoom[3], modes[0], modes[1], modes[2], modes[3], pages[0], pages[1], pages[3], pages[4] };
		// The remaining 28 strings go in pairs, text then tooltip, to the 14 items in this order.
		Assert.Equal(strings.Skip(3), named.SelectMany(item => new[] { item.Text, item.ToolTipText }));
	}

	[Fact]
	public void DarkStylesColourThePluginAndItsToolstrips()
	{
		Pdf.SetDarkStyles();
		foreach (Control control in new Control[] { Plugin, Part<PdfToolStripZoomEx>(), Part<PdfToolStripViewModes>(), Part<PdfToolStripPages>() })
		{
			Assert.Equal(ColorTranslator.FromHtml("#555555"), control.BackColor);
			// The plug-in itself is not a ToolStrip, so for it the fallback makes this comparison
			// pass and only its colour is checked.
			Assert.Equal("DarkRenderer", (control as ToolStrip)?.Renderer.GetType().Name ?? "DarkRenderer");
		}
	}

	[Fact]
	public void ZoomDropDownAndViewModeButtonsChangeTheViewer()
	{
		Pdf.LoadPdf(Three);
		ToolStripItemCollection zoom = Part<PdfToolStripZoomEx>().Items;
		((ToolStripDropDownButton)zoom[0]).DropDownItems[10].PerformClick();
		Assert.Equal((SizeModes.Zoom, 2f), (Viewer.SizeMode, Viewer.Zoom));
		zoom[3].PerformClick();
		Assert.Equal(3f, Viewer.Zoom);
		((ToolStripDropDownButton)zoom[0]).DropDownItems[18].PerformClick();
		Assert.Equal(SizeModes.FitToWidth, Viewer.SizeMode);
		ToolStripItemCollection modes = Part<PdfToolStripViewModes>().Items;
		// Buttons 0 to 3 map to single page, vertical, horizontal and vertical tiles; clicking
		// vertical last checks a change back from tiles.
		foreach (var (button, mode) in new[] { (0, ViewModes.SinglePage), (2, ViewModes.Horizontal), (3, ViewModes.TilesVertical), (1, ViewModes.Vertical) })
		{
			modes[button].PerformClick();
			Assert.Equal(mode, Viewer.ViewMode);
		}
	}
}
