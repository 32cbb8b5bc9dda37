/*
 * Declares the calls a host makes on the plug-in, from loading and paging through export, search,
 * zoom, rotation and printing. The example host creates the plug-in control, docks it in a form
 * and casts it to this interface to call LoadPdf.
 */
using RemObjects.Hydra.CrossPlatform;

namespace pdfmod
{
	/// <summary>
	/// What the host calls on the plug-in: every public method of PdfiumPlugin.
	/// </summary>
	public interface IPdfium : IHYCrossPlatformInterface
	{
		void SetUIStrings(string copy, string selectAll, string zoomToolTip,
		                  string actualSize, string actualSizeTooltip, string fitPage, string fitPageTooltip,
		                  string fitWidth, string fitWidthTooltip, string fitHeight, string fitHeightTooltip,
		                  string zoomOut, string zoomOutTooltip, string zoomIn, string zoomInTooltip,
		                  string singlePage, string singlePageTooltip, string continuousVertical, string continuousVerticalTooltip,
		                  string continuousHorizontal, string continuousHorizontalTooltip, string continuousFacing, string continuousFacingTooltip,
		                  string firstPage, string firstPageTooltip, string previousPage, string previousPageTooltip,
		                  string nextPage, string nextPageTooltip, string lastPage, string lastPageTooltip);
		/// <summary>
		/// Returns a status code. The example host reports any nonzero value, and the tests expect
		/// 0 after a good load.
		/// </summary>
		int LoadPdf(string inputPath);
		int LoadPdfWithPassword(string inputPath, string password);
		void FocusPdfViewer();
		string[] GetDocumentMetadata();
		int GetNumberOfPages();
		int GetCurrentPage();
		/// <summary>
		/// The page is 0-based, as in PdfiumUtils, and the result is the path that was written,
		/// which the tests then open. The tests expect the overloads without dpi to give 72-dpi
		/// images.
		/// </summary>
		string SavePageAsPng(int page, string outputPath);
		string SavePageAsJpeg(int page, string outputPath);
		string SavePageAsPng(int page, string outputPath, int dpi);
		string SavePageAsJpeg(int page, string outputPath, int dpi);
		string SaveAsTextFile(string outputPath);
		/// <summary>
		/// Both ends are included: pages 1 to 2 of a three-page file give a two-page file.
		/// </summary>
		void SplitDocument(string outputPath, int startPage, int endPage);
		void TearDownPlugin();
		void RemoveSearchHighlight();
		int StartSearch(string text, int pageIndex);
		int FindNext();
		int FindPrevious();
		void SetDarkStyles();
		bool CanCopy();
		void Copy();
		void SelectAll();
		void ZoomIn();
		void ZoomOut();
		void Zoom100();
		void ZoomFit();
		void Rotate();
		void ShowPrintDialog();
	}
}
