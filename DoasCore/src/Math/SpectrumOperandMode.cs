using System;

namespace DoasCore.Math
{

	/// <summary>
	/// Indicates a mode of operation on how to handle multiple spectrum 
	/// operands in a merge operation
	/// </summary>
	public enum SpectrumOperandMode:int
	{
		/// <summary>
		/// Vector-wise addition of values
		/// </summary>
		Normal			= 0,
		/// <summary>
		/// Weighted addition favouring more important parts of 
		/// the spectrum and than other parts
		/// </summary>
		ScanWeighted	= 1,
		/// <summary>
			/// Weighted addition favouring long exposure times 
		/// over short exposure times
		/// </summary>
		TimeWeighted	= 2
	}
}
