/*
 * Hosts a PDF viewer inside a Hydra visual plugin and exposes loading, metadata, page export,
 * search, selection, zoom, rotation and printing to the host through IPdfium. LoadPdfWithPassword
 * opens a document into pdfViewer1 and attaches the three toolstrips to the viewer only after a
 * successful load. Many public methods read pdfViewer1.Document, so they expect a loaded document.
 * Search keeps its place in findText, findPageIndex and findCharIndex: StartSearch sets them, and
 * FindNext and FindPrevious continue from them. Printing renders each page to a bitmap sized to
 * the printer's printable area and draws that bitmap into the print job.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.IO;
using Patagames.Pdf;
using Patagames.Pdf.Enums;
using Patagames.Pdf.Net;
using Patagames.Pdf.Net.Exceptions;
using Patagames.Pdf.Net.Controls.WinForms;
using Patagames.Pdf.Net.Controls.WinForms.ToolBars;
using RemObjects.Hydra;
using RemObjects.Hydra.CrossPlatform;

namespace pdfmod
{
    [Plugin]
    [VisualPlugin]
    public class PdfiumPlugin : VisualPlugin, IPdfium
    {
		/// <summary>
		/// Alpha 120 of 255 makes selections semi-transparent; the constructor applies it after
		/// InitializeComponent, replacing the designer's alpha-70 colour.
		/// </summary>
		private static Color TEXT_SELECT_COLOR = System.Drawing.Color.FromArgb(120, 51, 102, 153);
		/// <summary>
		/// Semi-transparent yellow that HighlightSearchResult paints over each search match.
		/// </summary>
		private static Color HIGHLIGHT_COLOR = Color.FromArgb(150, 255, 255, 0);
		/// <summary>
		/// Zoom values are scale factors: 8f is 800% and 0.0833f is 8.33%, the two
		/// ends of the ZoomLevel list below.
		/// </summary>
		const float MAX_ZOOM = 8f;
		const float MIN_ZOOM = 0.0833f;
		const float ZOOM_100 = 1f;
		/// <summary>
		/// Step that ZoomIn and ZoomOut add or subtract; from 1.0, five ZoomIn calls reach about
		/// 2.0.
		/// </summary>
		const float ZOOM_DELTA = 0.2f;

		private System.ComponentModel.IContainer components;
		private PdfViewer pdfViewer1;
		private PdfToolStripViewModes pdfToolStripViewModes1;
		private PdfToolStripZoomEx pdfToolStripZoomEx1;
		private PdfToolStripPages pdfToolStripPages1;
		private PrintDialog printDialog1;
		private ContextMenuStrip contextMenuStrip1;
		private ToolStripMenuItem copyToolStripMenuItem;
		private ToolStripMenuItem selectAllToolStripMenuItem;

		/// <summary>
		/// A value of -1 means no current match; FindNext and FindPrevious return -1 while either
		/// index is -1 or findText is null.
		/// </summary>
		private int findPageIndex;
		private int findCharIndex;
		private string findText;
		/// <summary>
		/// Stream that backs the document when it was opened through the FileStream fallback; it
		/// stays open while loaded and is closed by the next load or by Dispose.
		/// </summary>
		private FileStream unicodeFilenameStream;

		/// <summary>
		/// Installed by SetDarkStyles: a pressed drop-down button is filled with flat gray, and all
		/// other button backgrounds use the default painting.
		/// </summary>
		private class DarkRenderer : ToolStripProfessionalRenderer
		{
			private static Color dropDownPressedGray = System.Drawing.ColorTranslator.FromHtml("#777777");
			private static Color darkGray = System.Drawing.ColorTranslator.FromHtml("#555555");
			protected override void OnRenderDropDownButtonBackground(ToolStripItemRenderEventArgs e)
			{
				if(e.Item.Pressed)
				{
					e.Graphics.Clear(dropDownPressedGray);
				}
				else
				{
					base.OnRenderDropDownButtonBackground(e);
				}
			}
			/// <summary>
			/// Left empty so no border is drawn around the toolstrip.
			/// </summary>
			protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
			{
			}
		}
		private class DarkColors : ProfessionalColorTable
		{
		}

		/// <summary>
		/// Resets search state, then initialises the PDF library before InitializeComponent creates
		/// the viewer control.
		/// </summary>
		public PdfiumPlugin()
		{
			findPageIndex = -1;
			findCharIndex = -1;
			findText = null;
			
			Patagames.Pdf.Net.PdfCommon.Initialize("YOUR_PDFIUM_LICENSE_KEY", null);
			
			InitializeComponent();
			
			pdfViewer1.TextSelectColor = TEXT_SELECT_COLOR;
		}

		/// <summary>
		/// Disposes the designer components first, then closes any stream kept from a FileStream
		/// fallback load.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
			if (disposing && unicodeFilenameStream != null)
			{
				unicodeFilenameStream.Close();
			}
		}

		/// <summary>
		/// Designer layout: AllowSetDocument is false and every toolstrip starts with PdfViewer
		/// null, so the strips stay inert until a load succeeds. ZoomLevel entries are percentages,
		/// unlike the scale factors in the zoom constants.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.pdfViewer1 = new PdfViewer();
			this.pdfToolStripViewModes1 = new PdfToolStripViewModes();
			this.pdfToolStripZoomEx1 = new PdfToolStripZoomEx();
			this.pdfToolStripPages1 = new PdfToolStripPages();
			this.printDialog1 = new PrintDialog();
			this.contextMenuStrip1 = new ContextMenuStrip(this.components);
			this.copyToolStripMenuItem = new ToolStripMenuItem();
			this.selectAllToolStripMenuItem = new ToolStripMenuItem();
			this.contextMenuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// pdfViewer1
			// 
			this.pdfViewer1.AllowSetDocument = false;
			this.pdfViewer1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.pdfViewer1.BackColor = System.Drawing.SystemColors.ControlDark;
			this.pdfViewer1.BookmarksViewer = null;
			this.pdfViewer1.CurrentIndex = -1;
			this.pdfViewer1.CurrentPageHighlightColor = System.Drawing.Color.FromArgb(170, 70, 130, 180);
			this.pdfViewer1.Document = null;
			this.pdfViewer1.FormHighlightColor = System.Drawing.Color.Transparent;
			this.pdfViewer1.LoadingIconText = "Loading...";
			this.pdfViewer1.Location = new System.Drawing.Point(0, 0);
			this.pdfViewer1.Margin = new Padding(0);
			this.pdfViewer1.MouseMode = MouseModes.Default;
			this.pdfViewer1.Name = "pdfViewer1";
			this.pdfViewer1.NamedDestinationsViewer = null;
			this.pdfViewer1.PageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.pdfViewer1.PageBackColor = System.Drawing.Color.White;
			this.pdfViewer1.PageBorderColor = System.Drawing.Color.Black;
			this.pdfViewer1.PageMargin = new Padding(10);
			this.pdfViewer1.PageSeparatorColor = System.Drawing.Color.Gray;
			this.pdfViewer1.RenderFlags = RenderFlags.FPDF_ANNOT;
			this.pdfViewer1.ShowCurrentPageHighlight = true;
			this.pdfViewer1.ShowLoadingIcon = true;
			this.pdfViewer1.ShowPageSeparator = true;
			this.pdfViewer1.Size = new System.Drawing.Size(829, 528);
			this.pdfViewer1.SizeMode = SizeModes.FitToWidth;
			this.pdfViewer1.TabIndex = 0;
			this.pdfViewer1.TextSelectColor = System.Drawing.Color.FromArgb(70, 70, 130, 180);
			this.pdfViewer1.TilesCount = 2;
			this.pdfViewer1.UseProgressiveRender = true;
			this.pdfViewer1.ViewMode = ViewModes.Vertical;
			this.pdfViewer1.Zoom = 1F;
			this.pdfViewer1.KeyDown += new KeyEventHandler(this.pdfViewer1_KeyDown);
			this.pdfViewer1.MouseDown += new MouseEventHandler(this.pdfViewer1_MouseDown);
			// 
			// pdfToolStripViewModes1
			// 
			this.pdfToolStripViewModes1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.pdfToolStripViewModes1.Dock = DockStyle.None;
			this.pdfToolStripViewModes1.GripStyle = ToolStripGripStyle.Hidden;
			this.pdfToolStripViewModes1.Location = new System.Drawing.Point(481, 529);
			this.pdfToolStripViewModes1.Name = "pdfToolStripViewModes1";
			this.pdfToolStripViewModes1.PdfViewer = null;
			this.pdfToolStripViewModes1.Size = new System.Drawing.Size(135, 27);
			this.pdfToolStripViewModes1.TabIndex = 2;
			this.pdfToolStripViewModes1.Text = "pdfToolStripViewModes1";
			// 
			// pdfToolStripZoomEx1
			// 
			this.pdfToolStripZoomEx1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.pdfToolStripZoomEx1.Dock = DockStyle.None;
			this.pdfToolStripZoomEx1.GripStyle = ToolStripGripStyle.Hidden;
			this.pdfToolStripZoomEx1.Location = new System.Drawing.Point(624, 531);
			this.pdfToolStripZoomEx1.Name = "pdfToolStripZoomEx1";
			this.pdfToolStripZoomEx1.PdfViewer = null;
			this.pdfToolStripZoomEx1.Size = new System.Drawing.Size(205, 25);
			this.pdfToolStripZoomEx1.TabIndex = 5;
			this.pdfToolStripZoomEx1.Text = "pdfToolStripZoomEx1";
			this.pdfToolStripZoomEx1.ZoomLevel = new float[] {
				8.33F, 12.5F, 25F, 33.33F, 50F, 66.67F, 75F, 100F,
				125F, 150F, 200F, 300F, 400F, 600F, 800F};
			// 
			// pdfToolStripPages1
			// 
			this.pdfToolStripPages1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.pdfToolStripPages1.Dock = DockStyle.None;
			this.pdfToolStripPages1.GripStyle = ToolStripGripStyle.Hidden;
			this.pdfToolStripPages1.Location = new System.Drawing.Point(271, 529);
			this.pdfToolStripPages1.Name = "pdfToolStripPages1";
			this.pdfToolStripPages1.PdfViewer = null;
			this.pdfToolStripPages1.Size = new System.Drawing.Size(211, 27);
			this.pdfToolStripPages1.TabIndex = 5;
			this.pdfToolStripPages1.Text = "pdfToolStripPages1";
			// 
			// printDialog1
			// 
			this.printDialog1.UseEXDialog = true;
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
				this.copyToolStripMenuItem,
				this.selectAllToolStripMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(123, 48);
			this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
			// 
			// copyToolStripMenuItem
			// 
			this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
			this.copyToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.copyToolStripMenuItem.Text = "Copy";
			this.copyToolStripMenuItem.Click += new EventHandler(this.copyToolStripMenuItem_Click);
			// 
			// selectAllToolStripMenuItem
			// 
			this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
			this.selectAllToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.selectAllToolStripMenuItem.Text = "Select All";
			this.selectAllToolStripMenuItem.Click += new EventHandler(this.selectAllToolStripMenuItem_Click);
			// 
			// PdfiumPlugin
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.pdfToolStripZoomEx1);
			this.Controls.Add(this.pdfToolStripViewModes1);
			this.Controls.Add(this.pdfViewer1);
			this.Controls.Add(this.pdfToolStripPages1);
			this.Name = "PdfiumPlugin";
			this.Size = new System.Drawing.Size(829, 556);
			this.Toolbars.Clear();
			this.contextMenuStrip1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		/// <summary>
		/// Localises menu and toolbar texts by reaching items at fixed positions in each strip's
		/// Items and in the zoom drop-down. If a strip's layout changes, these indexes point at
		/// other items, and a cast to the wrong item type throws InvalidCastException. Items[2] of
		/// the zoom and page strips is not touched.
		/// </summary>
		public void SetUIStrings(string copy, string selectAll, string zoomToolTip, 
		                         string actualSize, string actualSizeTooltip, string fitPage, string fitPageTooltip,
		                         string fitWidth, string fitWidthTooltip, string fitHeight, string fitHeightTooltip,
		                         string zoomOut, string zoomOutTooltip, string zoomIn, string zoomInTooltip,
		                         string singlePage, string singlePageTooltip, string continuousVertical, string continuousVerticalTooltip,
		                         string continuousHorizontal, string continuousHorizontalTooltip, string continuousFacing, string continuousFacingTooltip,
		                         string firstPage, string firstPageTooltip, string previousPage, string previousPageTooltip,
		                         string nextPage, string nextPageTooltip, string lastPage, string lastPageTooltip)
		{
			
			copyToolStripMenuItem.Text = copy;
			selectAllToolStripMenuItem.Text = selectAll;
			
			var zoomItem = (ToolStripDropDownButton)pdfToolStripZoomEx1.Items[0];
			zoomItem.ToolTipText = zoomToolTip;
			zoomItem.DropDownItems[16].Text = actualSize;
			zoomItem.DropDownItems[16].ToolTipText = actualSizeTooltip;
			zoomItem.DropDownItems[17].Text = fitPage;
			zoomItem.DropDownItems[17].ToolTipText = fitPageTooltip;
			zoomItem.DropDownItems[18].Text = fitWidth;
			zoomItem.DropDownItems[18].ToolTipText = fitWidthTooltip;
			zoomItem.DropDownItems[19].Text = fitHeight;
			zoomItem.DropDownItems[19].ToolTipText = fitHeightTooltip;
			
			var zoomOutItem = (ToolStripButton)pdfToolStripZoomEx1.Items[1];
			zoomOutItem.Text = zoomOut;
			zoomOutItem.ToolTipText = zoomOutTooltip;
			var zoomInItem = (ToolStripButton)pdfToolStripZoomEx1.Items[3];
			zoomInItem.Text = zoomIn;
			zoomInItem.ToolTipText = zoomInTooltip;
			
			var singlePageItem = (ToolStripButton)pdfToolStripViewModes1.Items[0];
			singlePageItem.Text = singlePage;
			singlePageItem.ToolTipText = singlePageTooltip;
			var continuousVerticalItem = (ToolStripButton)pdfToolStripViewModes1.Items[1];
			continuousVerticalItem.Text = continuousVertical;
			continuousVerticalItem.ToolTipText = continuousVerticalTooltip;
			var continuousHorizontalItem = (ToolStripButton)pdfToolStripViewModes1.Items[2];
			continuousHorizontalItem.Text = continuousHorizontal;
			continuousHorizontalItem.ToolTipText = continuousHorizontalTooltip;
			var continuousFacingItem = (ToolStripButton)pdfToolStripViewModes1.Items[3];
			continuousFacingItem.Text = continuousFacing;
			continuousFacingItem.ToolTipText = continuousFacingTooltip;
			
			var firstPageItem = (ToolStripButton)pdfToolStripPages1.Items[0];
			firstPageItem.Text = firstPage;
			firstPageItem.ToolTipText = firstPageTooltip;
			var previousPageItem = (ToolStripButton)pdfToolStripPages1.Items[1];
			previousPageItem.Text = previousPage;
			previousPageItem.ToolTipText = previousPageTooltip;
			var nextPageItem = (ToolStripButton)pdfToolStripPages1.Items[3];
			nextPageItem.Text = nextPage;
			nextPageItem.ToolTipText = nextPageTooltip;
			var lastPageItem = (ToolStripButton)pdfToolStripPages1.Items[4];
			lastPageItem.Text = lastPage;
			lastPageItem.ToolTipText = lastPageTooltip;
		
		}
		
		/// <summary>
		/// Same as LoadPdfWithPassword with no password.
		/// </summary>
		public int LoadPdf(string inputPath)
		{
			return LoadPdfWithPassword(inputPath, null);
		}
		
		/// <summary>
		/// Returns 0 on success, 1 for a wrong password, 2 for a bad format and 3 for any other
		/// failure; on a nonzero result the toolstrips are not attached.
		/// </summary>
		public int LoadPdfWithPassword(string inputPath, string password)
		{
			// The stream of the previous load is closed and the field cleared on every load, so it
			// only ever refers to a stream opened by this call.
			if (unicodeFilenameStream != null)
			{
				unicodeFilenameStream.Close();
			}
			unicodeFilenameStream = null;
			try 
			{
				pdfViewer1.LoadDocument(inputPath, password);
			} 
			catch
			( Patagames.Pdf.Net.Exceptions.InvalidPasswordException )
			{
				return 1; //password is wrong
			}
			catch
			( Patagames.Pdf.Net.Exceptions.BadFormatException )
			{
				return 2; //the format is incorrect
			}
			catch
			( PdfiumException error )
			{
				// Only error code 123 triggers a second attempt through a FileStream; any other
				// PdfiumException returns 3.
				if (error.ErrorCode == 123u) 
				{ // this error code returned if filename contains unicode characters. Lets try to load it using FileStream
					// On success this stream stays open and is kept in unicodeFilenameStream. It
					// is closed on the failure returns below and by the next load.
					try 
					{
						unicodeFilenameStream = File.OpenRead(inputPath);
						pdfViewer1.LoadDocument(unicodeFilenameStream, password);
					} 
					catch
					( Patagames.Pdf.Net.Exceptions.InvalidPasswordException )
					{
					    if (unicodeFilenameStream != null)
					    {
					        unicodeFilenameStream.Close();
					    }
						return 1; //password is wrong
					}
					catch
					( Patagames.Pdf.Net.Exceptions.BadFormatException )
					{
					    if (unicodeFilenameStream != null)
					    {
					        unicodeFilenameStream.Close();
					    }
						return 2; //the format is incorrect
					}
					catch
					( Exception )
					{
					    if (unicodeFilenameStream != null)
					    {
					        unicodeFilenameStream.Close();
					    }
						return 3; //other errors
					}
				} 
				else 
				{
					return 3; //other errors
				}
			} // other errors
			catch (Exception)
			{
				return 3; //other errors
			}
			
			// Reached only after one of the two loads succeeded; this connects the page, view-mode
			// and zoom strips to the loaded viewer.
			pdfToolStripPages1.PdfViewer = pdfViewer1;
			pdfToolStripViewModes1.PdfViewer = pdfViewer1;
			pdfToolStripZoomEx1.PdfViewer = pdfViewer1;
			
			return 0;
		}
		
		public void FocusPdfViewer()
		{
			pdfViewer1.Focus();
		}
		
		/// <summary>
		/// Returns ten strings in fixed positions: title, author, subject, page count, creation
		/// date, modification date, keywords, version, creator, producer. Callers must read them by
		/// index.
		/// </summary>
		public string[] GetDocumentMetadata()
		{
			string[] metadata = new string[10];
			for (int i = 0; i < metadata.Length; i++) 
			{
				metadata[i] = "";
			}
			metadata[0] = pdfViewer1.Document.Title;
			metadata[1] = pdfViewer1.Document.Author;
			metadata[2] = pdfViewer1.Document.Subject;
			metadata[3] = "" + pdfViewer1.Document.Pages.Count; // Page count
			metadata[4] = pdfViewer1.Document.CreationDate; // Creation Date
			metadata[5] = pdfViewer1.Document.ModificationDate; // Modification Date
			metadata[6] = pdfViewer1.Document.Keywords; // Keywords
			string version = "";
			// The version integer is converted to dotted form, so 14 becomes "1.4"; a value
			// outside 10 to 17 is returned as the plain integer text, so 20 gives "20".
			switch (pdfViewer1.Document.Version) { // '.Version' is an integer
				case 10:
					version = "1.0";
					break;
				case 11:
					version = "1.1";
					break;
				case 12:
					version = "1.2";
					break;
				case 13:
					version = "1.3";
					break;
				case 14:
					version = "1.4";
					break;
				case 15:
					version = "1.5";
					break;
				case 16:
					version = "1.6";
					break;
				case 17:
					version = "1.7";
					break;
				default:
					version = ""+pdfViewer1.Document.Version;
					break;
			} 
			metadata[7] = version;
			metadata[8] = pdfViewer1.Document.Creator;
			metadata[9] = pdfViewer1.Document.Producer;
			return metadata;
		}
		
		public int GetNumberOfPages()
		{
			return pdfViewer1.Document.Pages.Count;
		}
		
		/// <summary>
		/// Zero-based index of the viewer's current page.
		/// </summary>
		public int GetCurrentPage()
		{
			return pdfViewer1.CurrentIndex;
		}
		
		/// <summary>
		/// These two overloads render at 72 dpi.
		/// </summary>
		public string SavePageAsPng(int page, string outputPath)
		{
			return SavePageAsPng(page, outputPath, 72);
		}
		
		public string SavePageAsJpeg(int page, string outputPath)
		{
			return SavePageAsJpeg(page, outputPath, 72);
		}
		
		public string SavePageAsPng(int page, string outputPath, int dpi)
		{
			return PdfiumUtils.SavePageAsPng(pdfViewer1.Document, page, outputPath, dpi);
		}
		
		public string SavePageAsJpeg(int page, string outputPath, int dpi)
		{
			return PdfiumUtils.SavePageAsJpeg(pdfViewer1.Document, page, outputPath, dpi);
		}
		
		public string SaveAsTextFile(string outputPath)
		{
			return PdfiumUtils.SaveAsTextFile(pdfViewer1.Document, outputPath);
		}
		
		public void SplitDocument(string outputPath, int startPage, int endPage)
		{
			PdfiumUtils.SplitDocument(pdfViewer1.Document, outputPath, startPage, endPage);
		}
		
		/// <summary>
		/// Undoes the toolstrip attachment made by a successful load.
		/// </summary>
		public void TearDownPlugin()
		{
			pdfToolStripPages1.PdfViewer = null;
			pdfToolStripViewModes1.PdfViewer = null;
			pdfToolStripZoomEx1.PdfViewer = null;
		}
		
		/// <summary>
		/// Clears earlier highlights, highlights the match, makes its page current, then scrolls so
		/// the first matched character's top-left corner reaches the viewer's top-left. If the
		/// library reports no rectangle for that character, it only scrolls to the page.
		/// </summary>
		private void HighlightSearchResult(int pageIndex, PdfFind pdfFind)
		{
			//Remove highlight only for visible pages
			pdfViewer1.RemoveHighlightFromText();
			
			//Highlight a text
			pdfViewer1.HighlightText(pageIndex, pdfFind.CharIndex, pdfFind.CharsCount, HIGHLIGHT_COLOR);

			//Scroll to a founded text for current page only
			pdfViewer1.CurrentIndex = pageIndex;
			var page = pdfViewer1.Document.Pages[pageIndex];
			var ti = page.Text.GetTextInfo(pdfFind.CharIndex, 1);
			if (ti.Rects == null || ti.Rects.Count == 0)
			{
				pdfViewer1.ScrollToPage(pageIndex);
				return;
			}
			// Converts the top-left of the first character's first rectangle from page coordinates
			// to viewer client coordinates.
			var pt = pdfViewer1.PageToClient(pageIndex, new PointF(ti.Rects[0].left, ti.Rects[0].top));
			var scroll = pdfViewer1.AutoScrollPosition;
			//Scroll to a FOUNDED text
			// The AutoScrollPosition is odd, in that it returns positive values
			// as you scroll down, but requires you to set it with negative values.
			// So you have to take the difference.
			pdfViewer1.AutoScrollPosition = new Point(pt.X - scroll.X, pt.Y - scroll.Y);
		}
		
		public void RemoveSearchHighlight()
		{
			pdfViewer1.RemoveHighlightFromText();
		}
		
		/// <summary>
		/// Rejects a start page outside 0 to Pages.Count-1 with -1; otherwise searches from the
		/// first character of that page.
		/// </summary>
		public int StartSearch(string text, int pageIndex)
		{
			if (pageIndex < 0 || pageIndex >= pdfViewer1.Document.Pages.Count)
			{
				return -1;
			}
			return Find(text, pageIndex, 0);
		}
		
		/// <summary>
		/// Searches from startCharIndex on startPageIndex, then moves page by page from character
		/// 0, wrapping from the last page to page 0. The loop runs Pages.Count+1 times, so the
		/// start page is searched again from 0 after wrapping and finds matches before
		/// startCharIndex. With 3 pages and a start on page 1, it visits pages 1, 2, 0 and 1. The
		/// result is a character index within its page.
		/// </summary>
		private int Find(string text, int startPageIndex, int startCharIndex)
		{
			findText = text;
			findCharIndex = startCharIndex;
			
			PdfFind pdfFind = null;
			
			int pageIndex = startPageIndex, 
				charIndex = startCharIndex;
			
			//If a page does not contain a word - then try to search in other pages
			for (int i = 0; i <= pdfViewer1.Document.Pages.Count; i++)
			{
				PdfText pdfText = pdfViewer1.Document.Pages[pageIndex].Text;
				
				pdfFind = PdfFind.Find(findText, pdfText, FindFlags.None, charIndex);
				if (pdfFind != null)
				{
					break;
				}
				
				//Continue to search on next page
				pageIndex++;
				// Wrap-around: after the last page the search continues on page 0.
				if (pageIndex >= pdfViewer1.Document.Pages.Count)
				{
					pageIndex = 0;
				}
				charIndex = 0;
			}
			
			// On success the match position is stored for FindNext and FindPrevious. On failure
			// findCharIndex keeps the start value set above, and findPageIndex is unchanged.
			if (pdfFind != null)
			{
				HighlightSearchResult(pageIndex, pdfFind);
				findCharIndex = pdfFind.CharIndex;
				findPageIndex = pageIndex;
				return findCharIndex;
			}
			
			return -1;
		}
		
		/// <summary>
		/// Resumes one character after the current match, so the same match is not returned again.
		/// </summary>
		public int FindNext()
		{
			if (findText == null || findPageIndex == -1 || findCharIndex == -1)
			{
				return -1;
			}
			return Find(findText, findPageIndex, findCharIndex + 1);
		}
		
		/// <summary>
		/// Re-finds the current match to get a PdfFind positioned on it, then steps backwards. If
		/// the current page has no earlier match, it moves to earlier pages, wrapping from page 0
		/// to the last page, and takes the last match on each page it visits.
		/// </summary>
		public int FindPrevious()
		{
			if (findText == null || findPageIndex == -1 || findCharIndex == -1)
			{
				return -1;
			}
			
			PdfText pdfText = pdfViewer1.Document.Pages[findPageIndex].Text;
			
			//Find a current founded char
			PdfFind pdfFind = PdfFind.Find(findText, pdfText, FindFlags.None, findCharIndex);
			// If the stored match can no longer be found from findCharIndex, the method gives up.
			if (pdfFind == null)
			{
				return -1;
			}
			
			//Try to search back in the same page and previous pages
			int pageIndex = findPageIndex;
			for (int i = 0; i <= pdfViewer1.Document.Pages.Count; i++)
			{
				// pdfFind is non-null here only on the first pass, where it holds the re-found
				// current match; a true FindPrev result means an earlier match on that page was
				// found.
				if (pdfFind != null && pdfFind.FindPrev())
				{
					break;
				}
				
				if (pageIndex == 0)
				{
					pageIndex = pdfViewer1.Document.Pages.Count - 1;
				}
				else
				{
					pageIndex--;
				}
				
				pdfText = pdfViewer1.Document.Pages[pageIndex].Text;
				
				int charIndex = 0;
				PdfFind tmpPdfFind = null;
				pdfFind = null;
				
				tmpPdfFind = PdfFind.Find(findText, pdfText, FindFlags.None, charIndex);
				// Repeats forward searches one character past each hit; the last hit kept is the
				// page's final match. With matches at 4, 20 and 57, it searches from 0, 5, 21 and
				// 58 and keeps 57.
				while (tmpPdfFind != null)
				{
					pdfFind = tmpPdfFind;
					charIndex = pdfFind.CharIndex + 1;
					
					tmpPdfFind = PdfFind.Find(findText, pdfText, FindFlags.None, charIndex);
				}
				
				if (pdfFind != null)
				{
					break;
				}
			}
			
			//Try to find a last char in the page
			if (pdfFind == null)
			{
				return -1;
			}
			
			// Stores the new position so that further FindNext or FindPrevious calls continue from
			// this match.
			HighlightSearchResult(pageIndex, pdfFind);
			findPageIndex = pageIndex;
			findCharIndex = pdfFind.CharIndex;
			
			return findCharIndex;
		}
		
		/// <summary>
		/// Uses the same gray as DarkRenderer. Each strip gets its own renderer instance, and the
		/// zoom button's text turns white to stay readable.
		/// </summary>
		public void SetDarkStyles() 
		{
			Color darkGray = System.Drawing.ColorTranslator.FromHtml("#555555");
			
			BackColor = darkGray;
			pdfToolStripPages1.BackColor = darkGray;
			pdfToolStripViewModes1.BackColor = darkGray;
			pdfToolStripZoomEx1.BackColor = darkGray;
			
			pdfToolStripZoomEx1.Renderer = new DarkRenderer();
			pdfToolStripViewModes1.Renderer = new DarkRenderer();
			pdfToolStripPages1.Renderer = new DarkRenderer();
			
			ToolStripDropDownButton zoomItem = (ToolStripDropDownButton)pdfToolStripZoomEx1.Items[0];
			zoomItem.ForeColor = Color.White;
		}
		
		#region Contexmenu
		/// <summary>
		/// e.X and e.Y are relative to pdfViewer1, but the menu is placed relative to this control;
		/// the two coincide because the viewer sits at (0, 0).
		/// </summary>
		void pdfViewer1_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				contextMenuStrip1.Show(this, new Point(e.X, e.Y));
			}
			
		}
		
		/// <summary>
		/// The menu is closed before the copy runs.
		/// </summary>
		void copyToolStripMenuItem_Click(object sender, EventArgs e) 
		{
			contextMenuStrip1.Close();
			Copy();
		}
		
		void selectAllToolStripMenuItem_Click(object sender, EventArgs e) {
			contextMenuStrip1.Close();
			SelectAll();
		}
		
		/// <summary>
		/// True only when the selected text is neither null nor empty.
		/// </summary>
		public bool CanCopy() 
		{
			return pdfViewer1.SelectedText != null && !pdfViewer1.SelectedText.Equals("");
		}
		
		public void Copy() 
		{
			if (CanCopy()) {
				Clipboard.SetText(this.pdfViewer1.SelectedText);
			}
		}
		
		/// <summary>
		/// Selects every character of the current page only, from index 0 to CountChars; a page
		/// without text leaves the selection unchanged.
		/// </summary>
		public void SelectAll() 
		{
			int countChars = this.pdfViewer1.Document.Pages[this.GetCurrentPage()].Text.CountChars;
			if (countChars == 0) {
				return;
			}
			
			SelectInfo selectInfo = default(SelectInfo);
			selectInfo.StartPage = GetCurrentPage();
			selectInfo.EndPage = selectInfo.StartPage;
			selectInfo.StartIndex = 0;
			selectInfo.EndIndex = countChars;
			pdfViewer1.SelectText(selectInfo);
		}
		#endregion	
		
		#region Zoom
		/// <summary>
		/// Switching to SizeModes.Zoom makes the explicit Zoom value take effect instead of a fit
		/// mode; the result is capped, so 7.9 plus 0.2 gives 8.
		/// </summary>
		public void ZoomIn() 
		{
			pdfViewer1.SizeMode= SizeModes.Zoom;
			pdfViewer1.Zoom = Math.Min(pdfViewer1.Zoom + ZOOM_DELTA, MAX_ZOOM);
		}
		
		/// <summary>
		/// Floored at MIN_ZOOM, so 0.2 minus 0.2 gives 0.0833 rather than 0.
		/// </summary>
		public void ZoomOut() 
		{
			pdfViewer1.SizeMode= SizeModes.Zoom;
			pdfViewer1.Zoom = Math.Max(pdfViewer1.Zoom - ZOOM_DELTA, MIN_ZOOM);
		}
		
		public void Zoom100() 
		{ // Restore to Zoom 100
			pdfViewer1.SizeMode= SizeModes.Zoom;
			pdfViewer1.Zoom = ZOOM_100;
		}
		
		/// <summary>
		/// Only the size mode changes; the stored Zoom value is left as it was.
		/// </summary>
		public void ZoomFit() 
		{ // Zoom Fit whole page
			pdfViewer1.SizeMode= SizeModes.FitToSize;
		}
		
		/// <summary>
		/// Each call turns the current page a further quarter turn: Normal, 90, 180, 270, then back
		/// to Normal. Any other value resets the page to Normal.
		/// </summary>
		public void Rotate() 
		{ // Rotate the current page by a right angle
			PageRotate pageRotate;
			switch (pdfViewer1.Document.Pages[GetCurrentPage()].Rotation) {
				case Patagames.Pdf.Enums.PageRotate.Normal:
					pageRotate = Patagames.Pdf.Enums.PageRotate.Rotate90;
					break;
				case Patagames.Pdf.Enums.PageRotate.Rotate90:
					pageRotate = Patagames.Pdf.Enums.PageRotate.Rotate180;
					break;
				case Patagames.Pdf.Enums.PageRotate.Rotate180:
					pageRotate = Patagames.Pdf.Enums.PageRotate.Rotate270;
					break;
				case Patagames.Pdf.Enums.PageRotate.Rotate270:
					pageRotate = Patagames.Pdf.Enums.PageRotate.Normal;
					break;
				default:
					pageRotate = Patagames.Pdf.Enums.PageRotate.Normal;
					break;
			}
			pdfViewer1.RotatePage(GetCurrentPage(), pageRotate);
		}
		#endregion
		
		/// <summary>
		/// Copy is enabled only when there is selected text, and Select All only when a document is
		/// loaded.
		/// </summary>
		private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			copyToolStripMenuItem.Enabled = CanCopy();
			selectAllToolStripMenuItem.Enabled = pdfViewer1.Document != null;
		}
		
		#region Printdialog
		/// <summary>
		/// Rotation added on top of the page's own rotation, wrapped into four steps: if Rotation
		/// is 1 and OriginalRotation is 3 as integers, -2 becomes 2.
		/// </summary>
		private PageRotate PageRotation(PdfPage pdfPage)
		{
			int rotation = (int)pdfPage.Rotation - (int)pdfPage.OriginalRotation;
			if (rotation < 0)
			{
				rotation = 4 + rotation;
			}
			return (PageRotate)rotation;
		}
		
		/// <summary>
		/// The result keeps the page's aspect ratio and makes one side equal fitSize. For a
		/// 600x800 page in 1000x1000, the result is 750x1000. For an 800x600 page, 1333 exceeds
		/// 1000, so the result is 1000x750.
		/// </summary>
		private System.Drawing.SizeF GetRenderSize(System.Drawing.Size pageSize, System.Drawing.Size fitSize)
		{
			//Calculate optimal size to render a pdf page to fit it size (fitSize)
			double w = pageSize.Width;
			double h = pageSize.Height;
			double height = fitSize.Height;
			
			double width = w * height / h;
			// The height-fitted width is used unless it is wider than fitSize; in that case the
			// width is fitted instead.
			if (width > fitSize.Width)
			{
				width = fitSize.Width;
				height = h * width / w;
			}
			return new System.Drawing.SizeF((float)width, (float)height);
		}
		
		/// <summary>
		/// Builds a PrintDocument with three handlers that share pageForPrint, shows a dialog,
		/// prints on OK, then disposes both objects.
		/// </summary>
		public void ShowPrintDialog() 
		{
			PrintDocument pd = new PrintDocument();
			
			//Required to make pages count valid for PrintDocument class
			pd.PrinterSettings.MinimumPage = 1;
			// PrintDocument page numbers are 1-based, so the valid range is 1 to the document's
			// page count.
			pd.PrinterSettings.MaximumPage = pdfViewer1.Document.Pages.Count;
			pd.PrinterSettings.FromPage = pd.PrinterSettings.MinimumPage;
			pd.PrinterSettings.ToPage = pd.PrinterSettings.MaximumPage;

			// Zero-based index of the page being printed; the three handlers below read and update
			// it.
			int pageForPrint = 0;
			
			//Make updates before a pdf document will be printed.
			pd.BeginPrint += delegate(object s, PrintEventArgs e)
			{
				//Print only current page or a selection (selecting pages)
				switch (pd.PrinterSettings.PrintRange)
				{
				case PrintRange.CurrentPage:
				case PrintRange.Selection:
					// Current Page and Selection both print just the viewer's current page:
					// CurrentIndex 4 prints page 5 only.
					pd.PrinterSettings.FromPage = pdfViewer1.Document.Pages.CurrentIndex + 1;
					pd.PrinterSettings.ToPage = pdfViewer1.Document.Pages.CurrentIndex + 1;
					break;
				case PrintRange.SomePages:
					//It is already contains a data - do nothing
					break;
				default:
					pd.PrinterSettings.FromPage = pd.PrinterSettings.MinimumPage;
					pd.PrinterSettings.ToPage = pd.PrinterSettings.MaximumPage;
					break;
				}
				
				// Converts the 1-based FromPage to the zero-based index used with Pages.
				pageForPrint = pd.PrinterSettings.FromPage - 1;
			};
			
			//Do updates before each a pdf page will be printed
			pd.QueryPageSettings += delegate(object s, QueryPageSettingsEventArgs e)
			{
				// Each page starts from the printer's default orientation and switches to
				// landscape when the page is rotated a quarter turn.
				e.PageSettings.Landscape = pd.PrinterSettings.DefaultPageSettings.Landscape;
				
				//Verify size and rotation of a next page
				if (pdfViewer1.Document.Pages[pageForPrint].Rotation == PageRotate.Rotate90 ||
				    pdfViewer1.Document.Pages[pageForPrint].Rotation == PageRotate.Rotate270)
				{
					e.PageSettings.Landscape = true;
				}
			};
			
			//Print a page
			pd.PrintPage += delegate(object s, PrintPageEventArgs e)
			{
				//We should take into account size and resolution of a printer
				//It can be landscape
				
				//Size of a paper to print a pdf page
				// Mono leaves PrintableArea empty: there the whole page counts as printable.
				RectangleF printableArea = e.PageSettings.PrintableArea.IsEmpty ? e.PageBounds : e.PageSettings.PrintableArea;
				// PrintableArea is in hundredths of an inch and page sizes are in points (1/72
				// inch); both are converted to device pixels. At 600 dpi an 850-hundredths width
				// gives 5100 pixels, and a 612-point page width also gives 5100.
				System.Drawing.Size paperSize = new System.Drawing.Size((int)(e.Graphics.DpiX * printableArea.Width / 100f),
				                                        (int)(e.Graphics.DpiY * printableArea.Height / 100f));
				System.Drawing.Size pageSize = new System.Drawing.Size((int)(pdfViewer1.Document.Pages[pageForPrint].Width / 72f * e.Graphics.DpiX),
				                                       (int)(pdfViewer1.Document.Pages[pageForPrint].Height / 72f * e.Graphics.DpiY));
				
				// For pages whose own rotation is a quarter turn, the paper dimensions are swapped
				// before fitting.
				if (pdfViewer1.Document.Pages[pageForPrint].OriginalRotation == PageRotate.Rotate90 ||
				    pdfViewer1.Document.Pages[pageForPrint].OriginalRotation == PageRotate.Rotate270)
				{
					paperSize = new System.Drawing.Size(paperSize.Height, paperSize.Width);
				}
				
				// The rendered size keeps the page's aspect ratio, and one side equals the paper
				// size.
				System.Drawing.SizeF newPageSize = GetRenderSize(pageSize, paperSize);
				
				//One of page size (width or height) will be correct!
				
				using (PdfBitmap bmp = new PdfBitmap((int)newPageSize.Width, (int)newPageSize.Height, true))
				{	//Create a bitmap. Page size = current page size
					
					//Render a pdf page on it
					pdfViewer1.Document.Pages[pageForPrint].Render(bmp, 
					                                               0, 0, (int)newPageSize.Width, (int)newPageSize.Height,
					                                               PageRotate.Normal, RenderFlags.FPDF_ANNOT | RenderFlags.FPDF_PRINTING);

					//Take existing page rotation into account
					if (PageRotation(pdfViewer1.Document.Pages[pageForPrint]) == PageRotate.Rotate270)
					{
						bmp.Image.RotateFlip(System.Drawing.RotateFlipType.Rotate270FlipNone);
					} 
					else if (PageRotation(pdfViewer1.Document.Pages[pageForPrint]) == PageRotate.Rotate180)
					{
						bmp.Image.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipNone);
					} 
					else if (PageRotation(pdfViewer1.Document.Pages[pageForPrint]) == PageRotate.Rotate90)
					{
						bmp.Image.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
					}
					
					((Bitmap)bmp.Image).SetResolution(e.Graphics.DpiX, e.Graphics.DpiY);

					// The page is rendered unrotated, and only the rotation added on top of its
					// own is applied with RotateFlip. The bitmap resolution is set to the printer
					// DPI so that drawing it unscaled maps each pixel to one device pixel.
					e.Graphics.DrawImageUnscaled(bmp.Image, (int)printableArea.X, (int)printableArea.Y);
				}
				
				// Printing continues until index ToPage-1 is done; with FromPage 2 and ToPage 4,
				// indexes 1, 2 and 3 are printed.
				if (pageForPrint < pd.PrinterSettings.ToPage - 1)
				{
					pageForPrint++;
					e.HasMorePages = true;
				}
			};
			
			// All three range options are enabled; BeginPrint reads the chosen range when printing
			// starts.
			PrintDialog printDialog = new PrintDialog();
			printDialog.AllowCurrentPage = true;
			printDialog.AllowSelection = true;
			printDialog.AllowSomePages = true;
			printDialog.UseEXDialog = true;
			printDialog.Document = pd;
			
			if (printDialog.ShowDialog() == DialogResult.OK) 
			{
				pd.Print();
			}
			printDialog.Dispose();
			pd.Dispose();
		}
		#endregion
		
		/// <summary>
		/// PageDown (Keys.Next) and PageUp (Keys.Prior) move one page, clamped to the document:
		/// PageDown on page 9 of 10 stays on 9. Any other key re-applies the current index and
		/// scrolls to it.
		/// </summary>
		private void pdfViewer1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (this.pdfViewer1.Document == null) {
				return;
			}
			int index = this.pdfViewer1.CurrentIndex;
			if (e.KeyCode == Keys.Next) {
				index++;
			} else if (e.KeyCode == Keys.Prior) {
				index--;
			}
			index = Math.Max(0, Math.Min(index, this.pdfViewer1.Document.Pages.Count - 1));
			this.pdfViewer1.CurrentIndex = index;
			this.pdfViewer1.ScrollToPage(index);
		}
	}
}
