using System;

using DoasCore.Device;
using DoasCore.Math;
using DoasCore.Script;
using DoasCore.IO;

namespace DoasCore.Spectra
{
	/// <summary>
	/// Spectrum collection management with global STATIC references to:
	/// <list>
	/// <item type="member">Spectra - Current spectrum collection</item>
	/// <item type="member">CurrentSpectrum - The currently "active" spectrum - often equals Spectra[....]</item>
	/// </list>
	/// </summary>
	/// <remarks>
	///	Spectra contains all spectra and references that are currently loaded by the program
	///		- The keys are the names of the spectra.
	///	CurrentSpectrum is a pointer to the active spectrum.
	///	The NewSpectrum function creates a new spectrum.
	///	</remarks>
	public class Specbar
	{ 
		/// <summary>
		/// One collection shared process-wide by all static members.
		/// </summary>
		private static SpectraCollection spectraList = new SpectraCollection();

		public Specbar()
		{
		}

		/// <summary>
		/// Gets or sets the SpectraCollection.
		/// </summary>
		/// <remarks>
		/// Use this function to add a new spectrum data set to the specbar:
		/// <example>
		///		Specbar.Spectra.Add("Name", new Spectrum());
		/// </example>
		/// </remarks>
		public static ISpectraCollection Spectra
		{ 
			get
			{
				return spectraList; 
			} 
			set 
			{
				// The cast throws unless the value is a SpectraCollection.
				spectraList = (SpectraCollection) value; 
			}
		}

		/// <summary>
		/// Creates a new spectrum and adds it to the collection.
		/// </summary>
		/// <param name="szName">The name of the spectrum.</param>
		/// <returns>A reference to the new spectrum. If the name has already been taken, NULL.</returns>
		public static ISpectrum NewSpectrum(string szName)
		{
			// Names must be unique. An existing entry makes this return null without changing the
			// collection.
			if (spectraList[szName] != null) 
				return null;

			Spectrum specTmp = new Spectrum();

			specTmp.Name	 = szName;
			specTmp.ObjectKey= szName;
			// Add the spectrum to the collection
			spectraList.Add(szName, specTmp);

			return specTmp;
		}

		/// <summary>
		/// Gets a named spectrum object from the collection.
		/// </summary>
		/// <param name="szName">Name of the spectrum</param>
		/// <returns>The spectrum object or a new spectrum object with the given name, if no old one found.</returns>
		public static ISpectrum GetSpectrum(string szName)
		{
			// Never returns null for a new name, because a missing spectrum is created and added
			// first.
			Spectrum spec = (Spectrum) spectraList[szName];
			if (spec == null)
				NewSpectrum(szName);

			return spectraList[szName];
		}
		/// <summary>
		/// Gets or sets the current spectrum.
		/// </summary>
		public static ISpectrum CurrentSpectrum { 
			get
			{
				// Returns null while the collection is empty.
				if (spectraList.Count > 0)
					return spectraList.CurrentSpectrum;
				
				return null;
			}
			set
			{
				spectraList.CurrentSpectrum = value;
			}
		}

		/// <summary>
		/// Removes all loaded spectra from the collection.
		/// </summary>
		/// <returns>true if successful</returns>
		public static bool CloseAllSpectra()
		{
			// Disposes from a snapshot array rather than the live collection.
			ISpectrum [] arraySpectra = new ISpectrum[spectraList.Count];

			spectraList.GetValueList().CopyTo(arraySpectra, 0);

			foreach (ISpectrum spec in arraySpectra)
			{
				spec.Dispose();
			}
			spectraList.CurrentSpectrum=null;
			return true;
		}
	}
}
