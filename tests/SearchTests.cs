/*
 * Checks that search returns the character index of the current match, moves the current page to
 * it and paints a yellow highlight in the viewer.
 */
using System.Drawing;
using System.Linq;
using Xunit;

public class SearchTests : PluginTest
{
	// How many pixels of the viewer are painted in the search highlight's yellow.
	int YellowPixels()
	{
		using (Bitmap shot = new Bitmap(Viewer.Width, Viewer.Height))
		{
			Viewer.DrawToBitmap(shot, new Rectangle(Point.Empty, shot.Size));
			// Flat index i maps to x = i % width and y = i / width. White paper fails the blue
			// test and black text fails the red test.
			return Enumerable.Range(0, shot.Width * shot.Height).Select(i => shot.GetPixel(i % shot.Width, i / shot.Width))
				.Count(c => c.R > 200 && c.G > 200 && c.B < 150);
		}
	}

	[Fact]
	public void SearchGoesThroughTheMatchesBothWaysAndWraps()
	{
		Pdf.LoadPdf(Three);
		Assert.Equal(6, Pdf.StartSearch("apple", 0));
		Assert.Equal(0, Pdf.GetCurrentPage());
		Assert.True(YellowPixels() > 100);
		// Forward from page 0 index 6, the matches run to page 2 at 0, then 14, then wrap to page
		// 0. The next loop runs the same ring backward.
		foreach (var (index, page) in new[] { (0, 2), (14, 2), (6, 0) })
		{
			Assert.Equal(index, Pdf.FindNext());
			Assert.Equal(page, Pdf.GetCurrentPage());
		}
		foreach (var (index, page) in new[] { (14, 2), (0, 2), (6, 0) })
		{
			Assert.Equal(index, Pdf.FindPrevious());
			Assert.Equal(page, Pdf.GetCurrentPage());
		}
		// Starting on page 1, which has no match, the search lands on the first match of page 2.
		Assert.Equal(0, Pdf.StartSearch("apple", 1));
		Assert.Equal(2, Pdf.GetCurrentPage());
		Pdf.RemoveSearchHighlight();
		Assert.Equal(0, YellowPixels());
	}

	[Fact]
	public void SearchWithoutMatchGivesMinusOne()
	{
		Pdf.LoadPdf(Three);
		Assert.Equal(-1, Pdf.FindNext());
		Assert.Equal(-1, Pdf.FindPrevious());
		// Start page 3 lies past the last page.
		Assert.Equal(-1, Pdf.StartSearch("apple", 3));
		Assert.Equal(-1, Pdf.StartSearch("pear", 0));
	}
}
