using System;

namespace DoasCore.Math
{
	/// <summary>
	/// Specify a mode how to prepare a ParamFunction 
	/// to be used as a convolution kernel.
	/// </summary>
	[Flags()]
	public enum KernelPrepMode
	{
		/// <summary>
		/// Don't modify the filter (only required to perform a pixel stepping).
		/// </summary>
		Unmodified     = 0x00,
		/// <summary>
		/// Modify the kernel's Y values so that their sum is 1.
		/// </summary>
		Normalize      = 0x01,
		/// <summary>
		/// Auto-shift kernel's X values so that the peak is at X=0
		/// </summary>
		AutoSearchPeak = 0x02,
		/// <summary>
		/// Perform both normalization and peak search.
		/// </summary>
		NormalizeAndSearchPeak = 0x03
	}
}
