/*
 * Each test gets a new plug-in docked in a visible form and reached through IPdfium. Helpers find
 * its child controls, read its private context menu by reflection, scan images for ink and write
 * small PDFs to the temp folder. Field initializers build the form, the plug-in and the sample
 * file, the constructor then shows them, and Dispose closes the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using pdfmod;
using Patagames.Pdf.Net.Controls.WinForms;

// The plug-in as a host joins it: created, docked in a shown Form and used through IPdfium.
public abstract class PluginTest : IDisposable
{
	protected readonly Form Form = new Form { Width = 900, Height = 700 };
	protected readonly PdfiumPlugin Plugin = new PdfiumPlugin();
	protected readonly IPdfium Pdf;
	/// <summary>
	/// Three pages, with "apple" at char 6 on page 0 and at chars 0 and 14 on page 2; page 1 has no
	/// match.
	/// </summary>
	protected readonly string Three = WritePdf("three.pdf", "<<>>", "Hello apple world", "Second page", "apple pie and apple");

	protected PluginTest()
	{
		Plugin.Dock = DockStyle.Fill;
		Form.Controls.Add(Plugin);
		Form.Show();
		// Processes pending window messages so the shown form is laid out before any test uses it.
		Application.DoEvents();
		Pdf = Plugin;
	}

	/// <summary>
	/// Throws unless exactly one direct child of that type exists.
	/// </summary>
	protected T Part<T>() => Plugin.Controls.OfType<T>().Single();

	protected PdfViewer Viewer => Part<PdfViewer>();

	protected ContextMenuStrip Menu => (ContextMenuStrip)typeof(PdfiumPlugin).GetField("contextMenuStrip1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Plugin);

	public void Dispose() => Form.Dispose();

	protected static bool ContainsDark(Bitmap image)
	{
		// Samples every second pixel in each direction; a red channel under 100 counts as ink.
		for (int y = 0; y < image.Height; y += 2)
			for (int x = 0; x < image.Width; x += 2)
				if (image.GetPixel(x, y).R < 100)
					return true;
		return false;
	}

	// A PDF 1.4 with one line of Helvetica on each page ("" for a page without text) and the given
	// info dictionary, written with a correct xref table.
	protected static string WritePdf(string name, string info, params string[] pages)
	{
		// Each object's number is its list position plus one: 1 catalog, 2 page tree (filled after
		// the loop), 3 font, 4 info. Each page then adds a content stream and a page object.
		List<string> objects = new List<string> { "<</Type/Catalog/Pages 2 0 R>>", "", "<</Type/Font/Subtype/Type1/BaseFont/Helvetica>>", info };
		string kids = "";
		foreach (string text in pages)
		{
			string content = text == "" ? "" : "BT /F1 24 Tf 72 700 Td (" + text + ") Tj ET";
			objects.Add("<</Length " + content.Length + ">>stream\n" + content + "\nendstream");
			// Count is read before this Add, so it is the number of the stream just added: 5 for
			// the first page, whose page object becomes 6.
			objects.Add("<</Type/Page/Parent 2 0 R/MediaBox[0 0 612 792]/Resources<</Font<</F1 3 0 R>>>>/Contents " + objects.Count + " 0 R>>");
			kids += objects.Count + " 0 R ";
		}
		objects[1] = "<</Type/Pages/Count " + pages.Length + "/Kids[" + kids + "]>>";
		StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
		StringBuilder xref = new StringBuilder("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
		for (int i = 0; i < objects.Count; i++)
		{
			// The offset is taken before the object is appended. Three pages give 10 objects, so
			// Size is 11 once free entry 0 is counted.
			xref.Append(pdf.Length.ToString("D10") + " 00000 n \n");
			pdf.Append(i + 1 + " 0 obj\n" + objects[i] + "\nendobj\n");
		}
		int start = pdf.Length;
		pdf.Append(xref + "trailer\n<</Size " + (objects.Count + 1) + "/Root 1 0 R/Info 4 0 R>>\nstartxref\n" + start + "\n%%EOF\n");
		string path = Path.Combine(Path.GetTempPath(), name);
		File.WriteAllText(path, pdf.ToString());
		return path;
	}
}
