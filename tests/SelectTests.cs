/*
 * Drives text selection through the interface and through the plug-in's right-click menu, where
 * item 0 copies and item 1 selects all. Results are checked on the clipboard.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

public class SelectTests : PluginTest
{
	[Fact]
	public void SelectAllSelectsThePageAndCopyPutsItOnTheClipboard()
	{
		Pdf.LoadPdf(Three);
		Assert.False(Pdf.CanCopy());
		Pdf.SelectAll();
		Assert.True(Pdf.CanCopy());
		Pdf.Copy();
		Assert.Equal("Hello apple world", Clipboard.GetText());
	}

	[Fact]
	public void SelectAllOnAPageWithoutTextSelectsNothing()
	{
		Pdf.LoadPdf(WritePdf("blank.pdf", "<<>>", ""));
		Pdf.SelectAll();
		Assert.False(Pdf.CanCopy());
	}

	[Fact]
	public void RightClickMenuCopiesAndSelectsAll()
	{
		ContextMenuStrip menu = Menu;
		void RightClick()
		{
			// OnMouseDown is protected, so reflection calls it on the viewer with a right click at
			// 40, 50. The menu must then open at that point, mapped to screen through the plug-in.
			typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(Viewer, new object[] { new MouseEventArgs(MouseButtons.Right, 1, 40, 50, 0) });
			Assert.True(menu.Visible);
			Assert.Equal(Plugin.PointToScreen(new Point(40, 50)), menu.Location);
		}
		// Without a document there is nothing to select.
		RightClick();
		// With no document loaded, select all is disabled.
		Assert.False(menu.Items[1].Enabled);
		menu.Close();
		Pdf.LoadPdf(Three);
		RightClick();
		// Nothing is selected yet, so copy is disabled.
		Assert.False(menu.Items[0].Enabled);
		menu.Items[1].PerformClick();
		Assert.False(menu.Visible);
		RightClick();
		Assert.True(menu.Items[0].Enabled);
		// Cleared so the text read next can only come from this copy.
		Clipboard.Clear();
		menu.Items[0].PerformClick();
		Assert.Equal("Hello apple world", Clipboard.GetText());
	}
}
