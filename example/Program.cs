// The host's part: loads the plug-in assembly, creates the class marked [VisualPlugin], docks it
// in a Form and opens the PDF named on the command line.
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using pdfmod;
using RemObjects.Hydra;

static class Program
{
	[STAThread]
	static void Main(string[] args)
	{
		Assembly plugins = Assembly.Load("PdfiumPlugin");
		Type type = plugins.GetTypes().First(t => t.IsDefined(typeof(VisualPluginAttribute), false));
		Control plugin = (Control)Activator.CreateInstance(type);
		Form form = new Form { Text = "PDF viewer", Width = 900, Height = 700 };
		plugin.Dock = DockStyle.Fill;
		form.Controls.Add(plugin);
		form.Shown += (s, e) =>
		{
			int code = ((IPdfium)plugin).LoadPdf(args[0]);
			if (code != 0)
				MessageBox.Show("LoadPdf returned " + code);
		};
		Application.Run(form);
	}
}
