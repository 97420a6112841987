using System;
using System.Runtime.InteropServices;

namespace DoasCore.Utils.Win32.Native {
	public class GDI32 {
		#region RasterOperationMode enum

		/// <summary>
		/// The raster codes are passed as the dwRop argument of BitBlt.
		/// </summary>
		[Flags]
		public enum RasterOperationMode : uint {
			SRCCOPY = 0x00cc0020,
			SRCPAINT = 0x00ee0086,
			SRCAND = 0x008800C6,
			SRCINVERT = 0x00660046, 
			SRCERASE = 0x00440328,
			NOTSRCCOPY = 0x00330008,
			NOTSRCERASE = 0x001100A6,
			MERGECOPY = 0x00C000CA,
			MERGEPAINT = 0x00BB0226,
			PATCOPY = 0x00F00021,
			PATPAINT = 0x00FB0A09,
			PATINVERT = 0x005A0049,
			DSTINVERT = 0x00550009,
			BLACKNESS = 0x00000042,
			WHITENESS = 0x00FF0062,
			/// <summary>
			/// The two high bits are modifiers that can be combined with one raster code; the other
			/// values are alternatives, not combinable flags.
			/// </summary>
			NOMIRRORBITMAP = 0x80000000,
			CAPTUREBLT = 0x40000000
		}
		#endregion

		/// <summary>
		/// SetLastError allows Marshal.GetLastWin32Error to be read after a failed call that
		/// returns IntPtr.Zero.
		/// </summary>
		[DllImport("gdi32.dll", SetLastError=true)]
		public static extern IntPtr CreateCompatibleBitmap(IntPtr hDC, int width, int height);

		///<summary>
		///  Copies the enhanced metafile to the clipboard. 
		///</summary>
		///
		///<param name="hemfSrc">
		///  Handle to the enhanced metafile to be copied. 
		/// </param>
		///<param name="hNULL">
		///  Reserved; must be NULL. 
		///</param>
		[DllImport("gdi32.dll")]
		public static extern IntPtr CopyEnhMetaFile(IntPtr hemfSrc, IntPtr hNULL);

		///<summary>
		///  Deletes an enhanced-format metafile
		///  or an enhanced-format metafile handle. 
		///</summary>
		///
		/// <param name="hemf">
		/// Handle to an enhanced metafile. 
		/// </param>
		[DllImport("gdi32.dll")]
		public static extern bool DeleteEnhMetaFile(IntPtr hemf);

		/// <summary>
		/// Both device contexts must be valid and compatible; the method returns false on failure.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, RasterOperationMode dwRop);
	}
}
