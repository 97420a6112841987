using System;

namespace DoasCore.Spectra
{
	/// <summary>
	/// Determines what should be done if a spectrum overlay will be added.
	/// </summary>
	public enum OverlayMode
	{
		/// <summary>
		/// Just add the overlay without any further processing.
		/// </summary>
		Normal,

		/// <summary>
		/// Rescale the intensities of the overlay to map the data of the original spectra.
		/// </summary>
		RescaleOverlay
	};

	/// <summary>
	/// Different Scales that can be used for the intensity.
	/// </summary>
	public enum Scale {
		Intensity,
		OpticalDensity
	}

	/// <summary>
	/// Flags that are used duringt the preparation of the spectrum. The prepare fit
	/// method will be called by the fitting routines automatically. However, this method
	/// can also forced to fit a spectrum faster.
	/// </summary>
	[Flags]
	public enum PrepareFitMode 
	{
		/// <summary>
		/// Use only this value.
		/// </summary>
		Unprepared						= 0x1,		//Only use this
		ChannelBasedPrepared			= 0x2,
		WavelengthBasedPrepared			= 0x4,
		LogarithmSpectrum				= 0x10,
		NormalizeData					= 0x20
	};

	/// <summary>
	/// Additional modes for spectrum copy methods.
	/// </summary>
	[Flags]
	public enum SpectrumCopyMode 
	{
		NoCopy							= 0x0,
		SpectralData					= 0x1,
		/// <summary>
		/// SpectralData | 0x2 gives 0x3, so a test of (mode &amp; SpectralData) also matches this
		/// member.
		/// </summary>
		SpectralDataOneDimensional		= (SpectralData | 0x2),
		PropertiesData					= 0x4,
		PropertiesDataPreserveName		= (PropertiesData | 0x8),
		/// <summary>
		/// This is 0x1 | 0x4 = 0x5, so AllData sets neither the one-dimensional bit 0x2 nor the
		/// preserve-name bit 0x8 (PropertiesDataPreserveName is 0xC).
		/// </summary>
		AllData							= (SpectralData | PropertiesData)
	}
}
