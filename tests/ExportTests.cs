/*
 * Checks through the plug-in interface that page images match the size set by dpi and show the
 * page on a white background. It also checks that the text export keeps the pages in order and
 * that a split keeps only the given pages.
 */
using System.Drawing;
using System.IO;
using Xunit;

public class ExportTests : PluginTest
{
	[Fact]
	public void PageImagesHaveTheSizeOfTheDpiAndShowThePage()
	{
		Pdf.LoadPdf(Three);
		foreach (var (saved, dpi) in new[] { (Pdf.SavePageAsPng(1, "page.png"), 72), (Pdf.SavePageAsPng(1, "page144.png", 144), 144),
			(Pdf.SavePageAsJpeg(1, "page.jpg"), 72), (Pdf.SavePageAsJpeg(1, "page144.jpg", 144), 144) })
			using (Bitmap image = new Bitmap(saved))
			{
				// At 144 dpi, a 612 by 792 point page gives 1224 by 1584 pixels.
				Assert.Equal(new Size(612 * dpi / 72, 792 * dpi / 72), image.Size);
				Assert.True(image.GetPixel(0, 0).GetBrightness() > 0.95);
				Assert.True(ContainsDark(image));
			}
	}

	[Fact]
	public void TextFileHoldsThePagesInOrder()
	{
		Pdf.LoadPdf(Three);
		string text = File.ReadAllText(Pdf.SaveAsTextFile("three.txt"));
		Assert.Matches("Hello apple world\\s+Second page\\s+apple pie and apple", text);
	}

	[Fact]
	public void SplitKeepsTheGivenPages()
	{
		Pdf.LoadPdf(Three);
		// Pages are 0-based, so this keeps the second and third pages.
		Pdf.SplitDocument("part.pdf", 1, 2);
		Assert.Equal(0, Pdf.LoadPdf("part.pdf"));
		Assert.Equal(2, Pdf.GetNumberOfPages());
		Assert.Matches("^Second page\\s+apple pie and apple\\s+$", File.ReadAllText(Pdf.SaveAsTextFile("part.txt")));
	}
}
