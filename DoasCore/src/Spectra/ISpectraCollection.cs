using System;
using System.Collections;

namespace DoasCore.Spectra
{
	#region ----------- SpectraCollection delegates -------------- 

	#endregion//-- SpectraCollection delegates ------------

	/// <summary>
	/// Interface for a spectra collection object, a derrivate of the C# IDictionary interface
	/// </summary>
	public interface ISpectraCollection : IDictionary
	{
		#region -------------- Collection events -------------- 
		/// <summary>
		/// Invoked after a spectrum in the list has been added, changed or removed.
		/// </summary>
		event SpectraEventHandler SpectraChangedEvent;

		/// <summary>
		/// Invoked after a spectrum data values in the list changed.
		/// </summary>
		event SpectraEventHandler SpectraDataChangedEvent;

		/// <summary>
		/// Invoked after the property of a spectrum in the list has been changed.
		/// </summary>
		event SpectraPropertyChangedEventHandler SpectraPropertyChangedEvent;

		/// <summary>
		/// Invoked after the statistics of a spectrum in the list have been changed.
		/// </summary>
		event SpectraPropertyChangedEventHandler SpectraStatisticsChangedEvent;

		/// <summary>
		/// Invoked after the markers of a spectrum in the list have been changed.
		/// </summary>
		event SpectraPropertyChangedEventHandler SpectraMarkerChangedEvent;

		/// <summary>
		/// Invoked after a new spectrum has been added to the list.
		/// </summary>
		event SpectraEventHandler SpectraAddedEvent;

		/// <summary>
		/// Invoked before a spectrum is removed from the list.
		/// </summary>
		event SpectraEventHandler SpectraRemovedEvent;

		/// <summary>
		/// Invoked after a different spectrum object has been specified as the primary spectrum.
		/// </summary>
		event SpectraEventHandler SpectraPrimaryChangedEvent;

		#endregion//-- Collection events ----------
	
		#region ----------- IDictionary Members -------------- 
		/// <summary>
		/// Adds a spectrum with the specified key to the list.
		/// </summary>
		/// <param name="szKey">Key of the spectrum</param>
		/// <param name="dsData">Spectrum object to insert</param>
		void Add(string szKey, ISpectrum dsData);

		/// <summary>
		/// Spectrum with the given key value
		/// </summary>
		ISpectrum this[object objKey]
		{
			// Returns null for an unknown key. NewSpectrum relies on this.
			get;
			set;
		}

		/// <summary>
		/// Gets a spectrum object by its index into the list
		/// </summary>
		/// <param name="iIndex">Index of the spectrum object</param>
		/// <returns>The spectrum object</returns>
		ISpectrum GetByIndex(int iIndex);

		/// <summary>
		/// Removes a spectrum from the list.
		/// </summary>
		/// <param name="objKey">Key of the spectrum</param>
		void Remove(object objKey);

		/// <summary>
		/// Remove the spectrum at the given index in the collection
		/// </summary>
		/// <param name="iIndex">Index to remove spectrum from</param>
		void RemoveAt(int iIndex);
		
		/// <summary>
		/// Removes all spectra from the collection => Detaches from collection
		/// </summary>
		void Clear();


		#endregion//-- IDictionary Members ----------

		#region -------------- ISpectraCollection iMembers -------------- 
		/// <summary>
		/// Reference to the CurrentSpectrum
		/// </summary>
		ISpectrum CurrentSpectrum
		{
			// May be null after CloseAllSpectra.
			get;
			set;
		}

		/// <summary>
		/// Switch whether primary spectrum handling is on or off.
		/// </summary>
		bool ManageSpectra
		{
			// Controls whether primary spectrum handling and SpectraPrimaryChangedEvent are
			// active.
			get;
			set;
		}

		#endregion//-- ISpectraCollection Members ------------
	}
}
