/*
 * Opens the print dialog on the sample file and lets a UI timer press its default button. It then
 * waits for the printed PDF and checks that it has three pages with ink on the last.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class PrintTests : PluginTest
{
	[Fact]
	public void PrintDialogOkPrintsEveryPageOnTheDefaultPrinter()
	{
		// cups-pdf, the default printer, writes each job as a PDF here.
		string output = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
		Directory.CreateDirectory(output);
		string[] before = Directory.GetFiles(output);
		Pdf.LoadPdf(Three);
		System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 300 };
		// Ticks on the UI thread while the modal dialog runs; once a modal form is open, it stops
		// and presses that form's accept button.
		timer.Tick += (s, e) =>
		{
			Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Modal);
			if (dialog != null)
			{
				timer.Stop();
				((Button)dialog.AcceptButton).PerformClick();
			}
		};
		timer.Start();
		Pdf.ShowPrintDialog();
		string printed = null;
		// Polls every half second, for at most 30 s, for a file that was not there before.
		for (int i = 0; i < 60 && printed == null; i++)
		{
			Thread.Sleep(500);
			printed = Directory.GetFiles(output).Except(before).FirstOrDefault();
		}
		Thread.Sleep(1000);
		Assert.Equal(0, Pdf.LoadPdf(printed));
		Assert.Equal(3, Pdf.GetNumberOfPages());
		// Page index 2 is the third page, since indexes start at 0.
		using (Bitmap page = new Bitmap(Pdf.SavePageAsPng(2, "printed.png")))
			Assert.True(ContainsDark(page));
	}
}
