namespace DoasCore.Spectra
{
	/// <summary>
	/// 	<p>
	/// 		Interface definition for objects managing spectra and settings.
	/// 	</p>
	/// </summary>
	/// <remarks>
	///     <p>
	///         This interface describes the minimum set of methods necessary 
	///         to initialize and create a global static object managing spectra
	///         and settings in an application.
	///     </p>
	/// </remarks>
	public interface IManageSpectra
	{

		#region ----------- IManageSpectra Properties -------------- 
		/// <summary>
		/// 	<p>
		/// 		A collection of spectra.
		/// 	</p>
		/// </summary>
		/// <remarks>
		///		<p>
		///			Use this property to manage access to a collection of 
		///			spectra objects referencing spectrum data objects by name.
		///		</p>
		/// </remarks>
		ISpectraCollection Spectra
		{
			// Spectra are keyed by name.
			get;
			set;
		}

		/// <summary>
		/// 	<p>
		/// 		The currently active spectrum.
		/// 	</p>
		/// </summary>
		/// <remarks>
		/// 	<p>
		/// 		Use this property to get or set a reference to the spectrum object that is currently 
		///			"activated", i.e. edited with a visible user interface.
		/// 	</p>
		/// </remarks>
		ISpectrum CurrentSpectrum
		{
			// Can be null when no spectrum is loaded.
			get;
			set;
		}
		#endregion//-- IManageSpectra Properties ------------


		#region ----------- IManageSpectra Methods -------------- 

		/// <summary>
		///  <p>
		/// 		Creates a new instance of a spectrum object, initializes it 
		/// 		with default values and adds it to the collection.
		/// 	</p>
		/// </summary>
		/// <param name="szName">
		/// The name of the spectrum.
		/// </param>
		/// <returns>
		/// A reference to the new spectrum. If the name has already been taken, 
		/// the return value is NULL.
		/// </returns>
		ISpectrum NewSpectrum(string szName);

		/// <summary>
		/// 	<p>
		/// 		Gets a reference to a named spectrum object from the collection.
		/// 	</p>
		/// </summary>
		/// <param name="szName">
		/// 	Name of the spectrum
		/// </param>
		/// <returns>
		/// 	The spectrum object if succeeded, null otherwise.
		/// </returns>
		ISpectrum GetSpectrum(string szName);

		/// <summary>
		/// 	<p>
		/// 		Removes all loaded spectra from the collection.
		/// 	</p>
		/// </summary>
		/// <returns>true if successful</returns>
		bool CloseAllSpectra();

		#endregion//-- IManageSpectra Methods ----------

	} // IManageSpectra
}
