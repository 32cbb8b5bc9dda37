// Stand-in for the Pdfium.Net SDK: the calls into pdfium's C API (libpdfium.so) that the stand-in's
// classes make. Strings go to pdfium as UTF-8 (Mono's default on Linux) or UTF-16 (LPWStr).
using System;
using System.Runtime.InteropServices;

namespace Patagames.Pdf
{
	public struct FS_RECTF
	{
		public float left, top, right, bottom;
	}

	static class Native
	{
		const string Lib = "pdfium";

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int WriteBlock(IntPtr self, IntPtr data, UIntPtr size);

		[StructLayout(LayoutKind.Sequential)]
		public struct FileWrite
		{
			public int Version;
			public WriteBlock Write;
		}

		[DllImport(Lib)] public static extern void FPDF_InitLibrary();
		[DllImport(Lib)] public static extern uint FPDF_GetLastError();
		[DllImport(Lib)] public static extern IntPtr FPDF_LoadDocument(string path, string password);
		[DllImport(Lib)] public static extern IntPtr FPDF_LoadMemDocument(IntPtr data, int size, string password);
		[DllImport(Lib)] public static extern IntPtr FPDF_CreateNewDocument();
		[DllImport(Lib)] public static extern void FPDF_CloseDocument(IntPtr document);
		[DllImport(Lib)] public static extern int FPDF_GetPageCount(IntPtr document);
		[DllImport(Lib)] public static extern bool FPDF_GetFileVersion(IntPtr document, out int version);
		[DllImport(Lib)] public static extern UIntPtr FPDF_GetMetaText(IntPtr document, string tag, byte[] buffer, UIntPtr length);
		[DllImport(Lib)] public static extern bool FPDF_ImportPages(IntPtr dest, IntPtr src, string range, int index);
		[DllImport(Lib)] public static extern bool FPDF_SaveAsCopy(IntPtr document, ref FileWrite write, UIntPtr flags);
		[DllImport(Lib)] public static extern IntPtr FPDF_LoadPage(IntPtr document, int index);
		[DllImport(Lib)] public static extern void FPDF_ClosePage(IntPtr page);
		[DllImport(Lib)] public static extern float FPDF_GetPageWidthF(IntPtr page);
		[DllImport(Lib)] public static extern float FPDF_GetPageHeightF(IntPtr page);
		[DllImport(Lib)] public static extern int FPDFPage_GetRotation(IntPtr page);
		[DllImport(Lib)] public static extern void FPDFPage_SetRotation(IntPtr page, int rotate);
		[DllImport(Lib)] public static extern void FPDF_RenderPageBitmap(IntPtr bitmap, IntPtr page, int x, int y, int width, int height, int rotate, int flags);
		[DllImport(Lib)] public static extern bool FPDF_PageToDevice(IntPtr page, int x, int y, int width, int height, int rotate, double pageX, double pageY, out int deviceX, out int deviceY);
		[DllImport(Lib)] public static extern IntPtr FPDFBitmap_Create(int width, int height, int alpha);
		[DllImport(Lib)] public static extern IntPtr FPDFBitmap_GetBuffer(IntPtr bitmap);
		[DllImport(Lib)] public static extern int FPDFBitmap_GetStride(IntPtr bitmap);
		[DllImport(Lib)] public static extern void FPDFBitmap_Destroy(IntPtr bitmap);
		[DllImport(Lib)] public static extern IntPtr FPDFText_LoadPage(IntPtr page);
		[DllImport(Lib)] public static extern void FPDFText_ClosePage(IntPtr textPage);
		[DllImport(Lib)] public static extern int FPDFText_CountChars(IntPtr textPage);
		[DllImport(Lib)] public static extern int FPDFText_GetText(IntPtr textPage, int start, int count, byte[] result);
		[DllImport(Lib)] public static extern int FPDFText_CountRects(IntPtr textPage, int start, int count);
		[DllImport(Lib)] public static extern bool FPDFText_GetRect(IntPtr textPage, int index, out double left, out double top, out double right, out double bottom);
		[DllImport(Lib)] public static extern IntPtr FPDFText_FindStart(IntPtr textPage, [MarshalAs(UnmanagedType.LPWStr)] string what, UIntPtr flags, int start);
		[DllImport(Lib)] public static extern bool FPDFText_FindNext(IntPtr find);
		[DllImport(Lib)] public static extern bool FPDFText_FindPrev(IntPtr find);
		[DllImport(Lib)] public static extern int FPDFText_GetSchResultIndex(IntPtr find);
		[DllImport(Lib)] public static extern int FPDFText_GetSchCount(IntPtr find);
		[DllImport(Lib)] public static extern void FPDFText_FindClose(IntPtr find);
	}
}
