using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using Patagames.Pdf.Enums;
using Patagames.Pdf.Net;

namespace pdfmod
{
	/// <summary>
	/// Exports of the viewer's document. Pages are 0-based.
	/// </summary>
	public static class PdfiumUtils
	{
		public static string SavePageAsPng(PdfDocument doc, int page, string outputPath, int dpi)
		{
			return SavePage(doc, page, outputPath, dpi, ImageFormat.Png);
		}

		public static string SavePageAsJpeg(PdfDocument doc, int page, string outputPath, int dpi)
		{
			return SavePage(doc, page, outputPath, dpi, ImageFormat.Jpeg);
		}

		// The page is rendered on white at dpi: a page of 612 points gives 1224 pixels at 144 dpi.
		private static string SavePage(PdfDocument doc, int page, string outputPath, int dpi, ImageFormat format)
		{
			PdfPage pdfPage = doc.Pages[page];
			int width = (int)(pdfPage.Width * dpi / 72f);
			int height = (int)(pdfPage.Height * dpi / 72f);
			using (PdfBitmap bmp = new PdfBitmap(width, height, false))
			{
				using (Graphics graphics = Graphics.FromImage(bmp.Image))
				{
					graphics.Clear(Color.White);
				}
				pdfPage.Render(bmp, 0, 0, width, height, PageRotate.Normal, RenderFlags.FPDF_ANNOT);
				bmp.Image.Save(outputPath, format);
			}
			return outputPath;
		}

		public static string SaveAsTextFile(PdfDocument doc, string outputPath)
		{
			StringBuilder text = new StringBuilder();
			for (int i = 0; i < doc.Pages.Count; i++)
			{
				PdfText pdfText = doc.Pages[i].Text;
				text.AppendLine(pdfText.GetText(0, pdfText.CountChars));
			}
			File.WriteAllText(outputPath, text.ToString());
			return outputPath;
		}

		// Pages startPage to endPage, both included, go into a new PDF at outputPath.
		public static void SplitDocument(PdfDocument doc, string outputPath, int startPage, int endPage)
		{
			using (PdfDocument part = PdfDocument.CreateNew())
			{
				part.Pages.ImportPages(doc, (startPage + 1) + "-" + (endPage + 1), 0);
				part.Save(outputPath);
			}
		}
	}
}
