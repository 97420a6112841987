using DoasCore.Spectra;

namespace DoasCore.IO
{
	/// <summary>
	/// Base interface definition for spectrum file objects.
	/// Holds the methods to save and load files containing 
	/// spectrum data.
	/// </summary>
	public interface ISpectrumFile
	{
		/// <summary>
		/// Save the spectrum to file.
		/// </summary>
		/// <param name="specData">Spectrum data to save</param>
		/// <param name="szFileName">Full path and file name of the file to save to</param>
		void SaveAs(ISpectrum specData, string szFileName);

		/// <summary>
		/// Load the spectrum from file.
		/// </summary>
		/// <param name="szFileName">Full path and file name of the file to load</param>
		/// <returns>Spectrum data object with the data from the file, if succeeded</returns>
		ISpectrum Open(string szFileName);

		/// <summary>
		/// Gets the last error description (can be less precise than exception information)
		/// </summary>
		string ErrorText {get;}
	}
}
