// Stand-in for the Pdfium.Net SDK (Patagames): initialization, documents, pages, text, search,
// bitmaps and the SDK's exceptions, with all PDF work done by pdfium (see Native.cs).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Patagames.Pdf.Enums;
using Patagames.Pdf.Net.Exceptions;

namespace Patagames.Pdf.Enums
{
	/// <summary>
	/// Only two flags are defined here, while the SDK's RenderFlags holds many more of pdfium's
	/// rendering flags.
	/// </summary>
	[Flags]
	public enum RenderFlags { FPDF_ANNOT = 0x01, FPDF_PRINTING = 0x800 }

	public enum PageRotate { Normal = 0, Rotate90 = 1, Rotate180 = 2, Rotate270 = 3 }

	/// <summary>
	/// Only None is defined here. The SDK's FindFlags also offers case and whole-word matching,
	/// which this stub cannot pass on to pdfium.
	/// </summary>
	public enum FindFlags { None = 0 }
}

namespace Patagames.Pdf.Net.Exceptions
{
	public class PdfiumException : Exception
	{
		public uint ErrorCode { get; }

		public PdfiumException(uint errorCode) : base("pdfium error " + errorCode)
		{
			ErrorCode = errorCode;
		}
	}

	public class InvalidPasswordException : PdfiumException
	{
		public InvalidPasswordException() : base(4) { }
	}

	public class BadFormatException : PdfiumException
	{
		public BadFormatException() : base(3) { }
	}
}

namespace Patagames.Pdf.Net
{
	public static class PdfCommon
	{
		static bool initialized;

		// No key is accepted: the stand-in always runs unlicensed, as the SDK does with a refused key.
		public static void Initialize(string licenseKey, string specificPath)
		{
			// specificPath is ignored here, so pdfium is always found by the library name in
			// Native.cs. The SDK uses this argument as the folder of its native library.
			if (initialized)
				return;
			initialized = true;
			Console.Error.WriteLine("licence key not accepted: running unlicensed");
			Native.FPDF_InitLibrary();
		}
	}

	public class PdfDocument : IDisposable
	{
		internal readonly IntPtr Handle;
		readonly IntPtr memory;

		public PdfPageCollection Pages { get; }

		PdfDocument(IntPtr handle, IntPtr memory)
		{
			Handle = handle;
			this.memory = memory;
			Pages = new PdfPageCollection(this);
		}

		/// <summary>
		/// This Load is internal here, so outside code reaches it only through
		/// PdfViewer.LoadDocument. In the SDK, PdfDocument.Load is public.
		/// </summary>
		internal static PdfDocument Load(string path, string password)
		{
			return Open(Native.FPDF_LoadDocument(path, password), IntPtr.Zero);
		}

		internal static PdfDocument Load(byte[] data, string password)
		{
			IntPtr memory = Marshal.AllocHGlobal(data.Length);
			Marshal.Copy(data, 0, memory, data.Length);
			return Open(Native.FPDF_LoadMemDocument(memory, data.Length, password), memory);
		}

		static PdfDocument Open(IntPtr handle, IntPtr memory)
		{
			if (handle != IntPtr.Zero)
				return new PdfDocument(handle, memory);
			uint error = Native.FPDF_GetLastError();
			Marshal.FreeHGlobal(memory);
			if (error == 4)
				throw new InvalidPasswordException();
			if (error == 3)
				throw new BadFormatException();
			throw new PdfiumException(error);
		}

		public static PdfDocument CreateNew()
		{
			return new PdfDocument(Native.FPDF_CreateNewDocument(), IntPtr.Zero);
		}

		public void Save(string path)
		{
			using (FileStream file = File.Create(path))
			{
				Native.FileWrite write = new Native.FileWrite { Version = 1 };
				write.Write = (self, data, size) =>
				{
					byte[] bytes = new byte[(int)size];
					Marshal.Copy(data, bytes, 0, bytes.Length);
					file.Write(bytes, 0, bytes.Length);
					return 1;
				};
				if (!Native.FPDF_SaveAsCopy(Handle, ref write, UIntPtr.Zero))
					throw new PdfiumException(Native.FPDF_GetLastError());
			}
		}

		string Meta(string tag)
		{
			UIntPtr length = Native.FPDF_GetMetaText(Handle, tag, null, UIntPtr.Zero);
			byte[] buffer = new byte[(int)length];
			Native.FPDF_GetMetaText(Handle, tag, buffer, length);
			return Encoding.Unicode.GetString(buffer).TrimEnd('\0');
		}

		public string Title => Meta("Title");
		public string Author => Meta("Author");
		public string Subject => Meta("Subject");
		public string Keywords => Meta("Keywords");
		public string Creator => Meta("Creator");
		public string Producer => Meta("Producer");
		public string CreationDate => Meta("CreationDate");
		public string ModificationDate => Meta("ModDate");

		public int Version
		{
			get
			{
				Native.FPDF_GetFileVersion(Handle, out int version);
				return version;
			}
		}

		public void Dispose()
		{
			foreach (PdfPage page in Pages.Loaded.Values)
				page.Close();
			Native.FPDF_CloseDocument(Handle);
			Marshal.FreeHGlobal(memory);
		}
	}

	public class PdfPageCollection
	{
		readonly PdfDocument document;
		internal readonly Dictionary<int, PdfPage> Loaded = new Dictionary<int, PdfPage>();

		internal PdfPageCollection(PdfDocument document)
		{
			this.document = document;
		}

		public int Count => Native.FPDF_GetPageCount(document.Handle);

		public int CurrentIndex { get; set; }

		public PdfPage this[int index]
		{
			get
			{
				if (!Loaded.TryGetValue(index, out PdfPage page))
					Loaded[index] = page = new PdfPage(Native.FPDF_LoadPage(document.Handle, index));
				return page;
			}
		}

		public void ImportPages(PdfDocument source, string pageRange, int insertIndex)
		{
			if (!Native.FPDF_ImportPages(document.Handle, source.Handle, pageRange, insertIndex))
				throw new PdfiumException(Native.FPDF_GetLastError());
		}
	}

	public class PdfPage
	{
		internal readonly IntPtr Handle;
		PdfText text;

		internal PdfPage(IntPtr handle)
		{
			Handle = handle;
			OriginalRotation = Rotation;
		}

		public PdfText Text => text ?? (text = new PdfText(Native.FPDFText_LoadPage(Handle)));

		public float Width => Native.FPDF_GetPageWidthF(Handle);

		public float Height => Native.FPDF_GetPageHeightF(Handle);

		public PageRotate OriginalRotation { get; }

		public PageRotate Rotation
		{
			get => (PageRotate)Native.FPDFPage_GetRotation(Handle);
			internal set => Native.FPDFPage_SetRotation(Handle, (int)value);
		}

		public void Render(PdfBitmap bitmap, int x, int y, int width, int height, PageRotate rotate, RenderFlags flags)
		{
			Native.FPDF_RenderPageBitmap(bitmap.Handle, Handle, x, y, width, height, (int)rotate, (int)flags);
		}

		internal void Close()
		{
			if (text != null)
				Native.FPDFText_ClosePage(text.Handle);
			Native.FPDF_ClosePage(Handle);
		}
	}

	public class PdfTextInfo
	{
		public List<FS_RECTF> Rects { get; } = new List<FS_RECTF>();
	}

	public class PdfText
	{
		internal readonly IntPtr Handle;

		internal PdfText(IntPtr handle)
		{
			Handle = handle;
		}

		public int CountChars => Native.FPDFText_CountChars(Handle);

		public PdfTextInfo GetTextInfo(int index, int count)
		{
			PdfTextInfo info = new PdfTextInfo();
			int rects = Native.FPDFText_CountRects(Handle, index, count);
			for (int i = 0; i < rects; i++)
			{
				Native.FPDFText_GetRect(Handle, i, out double left, out double top, out double right, out double bottom);
				info.Rects.Add(new FS_RECTF { left = (float)left, top = (float)top, right = (float)right, bottom = (float)bottom });
			}
			return info;
		}

		public string GetText(int index, int count)
		{
			byte[] buffer = new byte[(count + 1) * 2];
			int written = Native.FPDFText_GetText(Handle, index, count, buffer);
			return Encoding.Unicode.GetString(buffer, 0, Math.Max(written - 1, 0) * 2);
		}
	}

	public class PdfFind
	{
		readonly IntPtr handle;

		PdfFind(IntPtr handle)
		{
			this.handle = handle;
		}

		public int CharIndex => Native.FPDFText_GetSchResultIndex(handle);

		public int CharsCount => Native.FPDFText_GetSchCount(handle);

		public static PdfFind Find(string text, PdfText pdfText, FindFlags flags, int startIndex)
		{
			IntPtr handle = Native.FPDFText_FindStart(pdfText.Handle, text, (UIntPtr)(uint)flags, startIndex);
			if (Native.FPDFText_FindNext(handle))
				return new PdfFind(handle);
			Native.FPDFText_FindClose(handle);
			return null;
		}

		public bool FindPrev()
		{
			return Native.FPDFText_FindPrev(handle);
		}
	}

	public class PdfBitmap : IDisposable
	{
		internal readonly IntPtr Handle;

		// Image is a Bitmap over pdfium's own pixels (BGRA, or BGRx without alpha).
		public Bitmap Image { get; }

		public PdfBitmap(int width, int height, bool useAlpha)
		{
			Handle = Native.FPDFBitmap_Create(width, height, useAlpha ? 1 : 0);
			Image = new Bitmap(width, height, Native.FPDFBitmap_GetStride(Handle),
				useAlpha ? PixelFormat.Format32bppArgb : PixelFormat.Format32bppRgb, Native.FPDFBitmap_GetBuffer(Handle));
		}

		public void Dispose()
		{
			Image.Dispose();
			Native.FPDFBitmap_Destroy(Handle);
		}
	}
}
