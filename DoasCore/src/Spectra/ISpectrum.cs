using System;
using DoasCore.Utils;

namespace DoasCore.Spectra
{
	/// <summary>
	/// This interface allows to interact with the spectra. In order to create a spectra
	/// use DllInstance.Spectrum.Create() only (never call new). The DllInstance class allows
	/// access to the backbone of the DLL (see DLLInstance for more details). In case you want to
	/// work with more than one spectra, please use only 1 instance of the DLLInstance class.
	/// This means only the first call should create a new instance of the class, the other objects
	/// only use the storage of the existing instance. Don't forget to free the objects. Else the DLL
	/// can't free unused memory.
	/// </summary>
	public interface ISpectrum
	{
		/// <summary>
		/// Is called when the spectrum data has been changed (e.g. the spectra was detected)
		/// </summary>
		event SpectrumChangedEventHandler SpectrumDataChangedEvent;

		/// <summary>
		/// Is called when a spectrum property has been changed (e.g. the spectra name has been changed).
		/// </summary>
		event SpectrumPropertyChangedEventHandler SpectrumPropertyChangedEvent;

		/// <summary>
		/// Is called when the spectrum's statistics have changed (e.g. after cropping)
		/// </summary>
		event SpectrumPropertyChangedEventHandler SpectrumStatisticsChangedEvent;

		/// <summary>
		/// Is called when one of the markers of the spectrum has changed.
		/// </summary>
		event SpectrumPropertyChangedEventHandler SpectrumMarkerChangedEvent;

		/// <summary>
		/// Is called when the multichannel counter of a spectrum object changes.
		/// </summary>
		event SpectrumChangedEventHandler SpectrumMultiChartChangedEvent;

		/// <summary>
		/// Is called when the spectrum object is about to be destroyed.
		/// </summary>
		event SpectrumChangedEventHandler SpectrumDisposingEvent;


		/// <summary>
		/// Gets access to the spectra properties.
		/// </summary>
		/// <note>Although properties is still accessible there should be no need for the user to use it actively.</note>
		ISpectrumPropertyList Properties { get; }

		/// <summary>
		/// Renaming is the example the SpectrumPropertyChangedEvent summary gives, so handlers of
		/// that event can run during this setter unless SuspendEvents was called first. Pair every
		/// SuspendEvents with ResumeEvents, as that method's note asks.
		/// </summary>
		string Name { get; set; }

		/// <summary>
		/// This is a free string with no format given here. The collection delegates
		/// SpectraEventHandler and SpectraPropertyChangedEventHandler pass their own string key
		/// next to the spectrum, so a handler receives a key alongside the spectrum itself.
		/// </summary>
		string ObjectKey { get; set; }

		/// <summary>
		/// Save() takes no path and writes to the spectrum's current file, while SaveAs and Open
		/// take a full path. Their notes list SPE and CAS as the supported file types.
		/// </summary>
		string FileName { get; set; }

		/// <summary>
		/// This field holds the name of the location where the record was taken.
		/// </summary>
		string Site { get; set; }

		/// <summary>
		/// This field allows to record the device used for storing the spectrum data.
		/// </summary>
		string Device { get; set; }

		/// <summary>
		/// This field allows for adding any further informative data to the spectra.
		/// </summary>
		string Remark { get; set; }

		/// <summary>
		/// This field stores the light source used while the measurement was taken.
		/// </summary>
		string LightSource { get; set; }

		/// <summary>
		/// This field stores the ambient temperature where the measurement was taken.
		/// </summary>
		double TemperatureAmbient { get; set; }

		/// <summary>
		/// The start instant is exposed as one DateTime and again split into StartDate and
		/// StartTime. Each is settable on its own, and nothing here says which one an
		/// implementation stores. Code that writes more than one of them relies on how the
		/// implementation keeps them in step.
		/// </summary>
		System.DateTime StartDateAndTime { get; set; }

		/// <summary>
		/// This is typed DateTime, so the value carries a time of day as well as a date. Callers
		/// wanting only the date should not expect that part to be zero unless the implementation
		/// clears it.
		/// </summary>
		System.DateTime StartDate { get; set; }

		/// <summary>
		/// A TimeSpan may be negative or longer than 24 hours, and this interface puts no such
		/// bound on StartTime. None of the start or stop members says whether it is local time or
		/// GMT. TimeZoneOffset is the only zone information declared here.
		/// </summary>
		TimeSpan StartTime { get; set; }

		/// <summary>
		/// Specifies the timezone the spectrum was taken in. The time value can represent
		/// positive or negative offset to GMT.
		/// </summary>
		TimeSpan TimeZoneOffset { get; set; }

		/// <summary>
		/// This follows the same split as the start members: one DateTime plus a DateTime date and
		/// a TimeSpan time, each separately settable. Nothing here enforces that the stop lies
		/// after the start.
		/// </summary>
		System.DateTime StopDateAndTime { get; set; }

		/// <summary>
		/// This is DateTime as well, so a time of day travels with the date.
		/// </summary>
		System.DateTime StopDate { get; set; }

		/// <summary>
		/// This is a TimeSpan again with the same missing bound, so negative values and values
		/// beyond one day are representable.
		/// </summary>
		TimeSpan StopTime { get; set; }

		/// <summary>
		/// This field stores the number of scans that has been added up in this spectra.
		/// </summary>
		int NumScans { get; set; }

		/// <summary>
		/// This field contains the total integration time for the spectra in sec.
		/// </summary>
		double ExposureTime { get; set; }

		/// <summary>
		/// This field holds the location of the recording.
		/// </summary>
		double Longitude { get; set; }

		/// <summary>
		/// This field holds the location of the recording.
		/// </summary>
		double Latitude { get; set; }

		/// <summary>
		/// This field holds the location of the recording.
		/// </summary>
		double Altitude { get; set; }

		/// <summary>
		/// This field contains the azimuth angle of the measurement. 'North' is 0.
		/// </summary>
		double AzimuthAngle { get; set; }

		/// <summary>
		/// This field contains the elevation angle of the measurement. 'Zenith' is 0.
		/// </summary>
		double ElevationAngle { get; set; }

		/// <summary>
		/// Gain is declared as a plain double with no unit or range given. Nothing in the interface
		/// ties it to IntensityScale or to the ScanMax clipping note.
		/// </summary>
		double Gain { get; set; }

		/// <summary>
		/// This field contains flags which allow for more detailed description of
		/// the absense of the data.
		/// </summary>
		/// <comment>
		/// Allows the user to know about the reason its not there (e.g. the detector was
		/// in DarkMode).
		/// </comment>
		uint Flags { get; set; }

		/// <summary>
		/// This field contains some counter for multichannel detectors.
		/// </summary>
		int MultiChannelCounter { get; set; }

		/// <summary>
		/// This field holds the length of the lightpath during the measurement.
		/// </summary>
		double LightPath { get; set; }

		/// <summary>
		/// This field contains the air pressure at measurement
		/// </summary>
		double Pressure { get; set; }

		/// <summary>
		/// This field holds the authors name.
		/// </summary>
		string Author { get; set; }

		/// <summary>
		/// This field contains the maximum value in the channel. It should only be altered by intent.
		/// Due to rounding or clipping the calculation of statistic properties may be limited.
		/// </summary>
		double ScanMax { get; set; }

		/// <summary>
		/// This field contains the value of the brightest channel.
		/// </summary>
		double Max { get; }

		/// <summary>
		/// This field contains the value of the darkest channel.
		/// </summary>
		double Min { get; }

		/// <summary>
		/// Mean value of all channel values.
		/// </summary>
		double Average { get; }

		/// <summary>
		/// Difference of maximum and minimum values.
		/// </summary>
		double Delta { get; }

		/// <summary>
		/// Relative fractional difference between maximum and minimum values.
		/// </summary>
		double DeltaRel { get; }

		/// <summary>
		/// Optical density as ND.
		/// </summary>
		double OpticalDensity { get; }

		/// <summary>
		/// Variance of all channel values.
		/// </summary>
		double Variance { get; }

		/// <summary>
		/// Standard deviation.
		/// </summary>
		double Deviation { get; }

		/// <summary>
		/// This field contains the intensity at the marker position.
		/// </summary>
		double MarkerValue { get; }

		/// <summary>
		/// This field contains the wavelength of the marker position.
		/// </summary>
		double MarkerWavelength { get; set; }

		/// <summary>
		/// This field contains the channel index of the marker position.
		/// </summary>
		double Marker { get; set; }

		/// <summary>
		/// This field contains the minimum channel index. (Channels with lower indexes will not be used elsewhere.)
		/// </summary>
		int MinChannel { get; set; }

		/// <summary>
		/// This field contains the maximum channel index. (Channels with higher indexes will not be used elsewhere.)
		/// </summary>
		int MaxChannel { get; set; }

		/// <summary>
		/// The lower channel index for some basic mathematical operations (e.g. average caculation).
		/// </summary>
		int MathLow { get; set; }

		/// <summary>
		/// The upper channel index for some basic mathematical operations.
		/// </summary>
		int MathHigh { get; set; }

		/// <summary>
		/// This field determines whether the data marker is taken in account for mathematical operations.
		/// </summary>
		/// <note>This property needs to synchonized with a GUI, because some tool automatically enable or disable
		/// this property.</note>
		bool EnableMathMarker { get; set; }

		/// <summary>
		/// The lower fit channel index. This the lower range under which the spectra is considered to be 0.
		/// </summary>
		int FitLow { get; set; }

		/// <summary>
		/// The upper fit channel index.
		/// </summary>
		int FitHigh { get; set; }

		/// <summary>
		/// Fit ranges.
		/// </summary>
		IMonitoredArray FitRanges { get; set; }

		/// <summary>
		/// The lower channel index for optical density computation.
		/// </summary>
		int OpticalDensityLeft { get; set; }

		/// <summary>
		/// The center channel index for optical density computation.
		/// </summary>
		int OpticalDensityCenter { get; set; }

		/// <summary>
		/// The upper channel index for optical density computation.
		/// </summary>
		int OpticalDensityRight { get; set; }

		/// <summary>
		/// A special user field that is not use for anything.
		/// </summary>
		int SelectedRowIndex { get; set; }

		/// <summary>
		/// The intensity array contains all the intensities of the spectra.
		/// </summary>
		IMonitoredArrayDouble Intensity { get; set; }

		/// <summary>
		/// Number of rows in the raw spectra (only used for multi-scans e.g. CCD-arrays. Not supported yet.)
		/// </summary>
		int NumRows { get; set; }

		/// <summary>
		/// The rows array collect all intensities per scans (the array is used for storing dpectral figures).
		/// The columns being described as channels.
		/// </summary>
		IMonitoredArray Rows { get; }

		/// <summary>
		/// The wavelength array holds calibration data.
		/// The index of the array is identical to the one used in the intensity aray.
		/// </summary>
		IMonitoredArrayDouble Wavelength { get; set; }

		/// <summary>
		/// This field indicates whether the calibration based on a polynomial or an array is usable.
		/// </summary>
		bool IsWavelengthValid { get; set; }

		/// <summary>
		/// Number of channels being stored.
		/// </summary>
		int NChannel { get; set; }

		/// <summary>
		/// The order of the wavelength calibration polynomial.
		/// </summary>
		int CalibPolynomialOrder { get; set; }

		/// <summary>
		/// The wavelength calibration polynomial coefficients. They are in descending order.
		/// </summary>
		IMonitoredArrayDouble CalibPolynomial { get; set; }

		/// <summary>
		/// This field marks whether the it has been changed since the last time storage was flushed.
		/// </summary>
		bool Modified { get; set; }

		/// <summary>
		/// Adds a new fit range to the spectrum.
		/// </summary>
		/// <param name="iLimitLow">Start channel in counting of channels.</param>
		/// <param name="iLimitHigh">Stop channel in counting of channels.</param>
		/// <returns>Success</returns>
		bool AddFitRange(int iLimitLow, int iLimitHigh);

		/// <summary>
		/// Removes a fit range to the spectrum.
		/// </summary>
		/// <param name="iLimitLow">Start channel in counting of channels.</param>
		/// <param name="iLimitHigh">Stop channel in counting of channels.</param>
		/// <returns>Success</returns>
		bool RemoveFitRange(int iLimitLow, int iLimitHigh);

		/// <summary>
		/// Removes all additional fit ranges.
		/// </summary>
		/// <returns>Success</returns>
		/// <note>The fit range from 'FitLow' to 'FitHigh' will be kept.</note>
		bool RemoveAllAdditionalFitRanges();

		/// <summary>
		/// Disables the spectrum's event mechanisms.
		/// </summary>
		void SuspendEvents();

		/// <summary>
		/// Enables the spectrum's event mechanisms (should always be used after calling ISpectrum.SuspendEvents()).
		/// </summary>
		void ResumeEvents();

		/// <summary>
		/// Completely resets the spectrum's event handling.
		/// </summary>
		void ResetEventHandling();

		/// <summary>
		/// Forces the spectrum to renew depending data.
		/// </summary>
		void Refresh();

		/// <summary>
		/// This method allows to convert the tabular data in a format that is better suited
		/// for the fitting algorithms to work with.
		/// </summary>
		bool PrepareFit(PrepareFitMode pfmMode);

		/// <summary>
		/// Adds an overlay spectrum to the list of overlays.
		/// </summary>
		/// <param name="specOverlay">The overlay data.</param>
		/// <note>The spectrum itself is not copied rather the references to that object (things more efficient that way).</note>
		void AddOverlay(ISpectrum specOverlay);

		/// <summary>
		/// Removes an overlay spectrum to the list of overlays.
		/// </summary>
		/// <param name="specOverlay">The overlay data.</param>
		void RemoveOverlay(ISpectrum specOverlay);

		/// <summary>
		/// Removes all overlays.
		/// </summary>
		void RemoveAllOverlays();

		/// <summary>
		/// Gets the list of all overlays.
		/// </summary>
		IMonitoredArray Overlays { get; }

		/// <summary>
		/// Gets or sets the current overlay mode.
		/// </summary>
		OverlayMode OverlayMode { get; set; }

		/// <summary>
		/// Adds an MultiChannelCounter spectrum to the list of MultiChannelCounters.
		/// </summary>
		/// <param name="specOverlay">The Spectrum.</param>
		/// <note>
		/// The spectrum itself is not copied rather the references to that object (things more efficient that way).
		/// Only Spectra with same wavelength will be accepted.
		/// </note>
		void AddMultiChart(ISpectrum specOverlay);

		/// <summary>
		/// Removes an MultiChannelCounter spectrum to the list of MultiChannelCounters.
		/// </summary>
		/// <param name="specOverlay">The Spectrum.</param>
		/// <note>
		/// Only Spectra with same wavelength will be accepted.
		/// </note>
		void RemoveMultiChart(ISpectrum specOverlay);

		/// <summary>
		/// Removes all MultiChannelCounter spectra.
		/// </summary>
		void RemoveAllMultiCharts();

		/// <summary>
		/// Gets the list of all MultiChannelCounter spectra.
		/// </summary>
		IMonitoredArray MultiCharts { get; }

		/// <summary>
		/// The spectra collection where this spectrum belongs too.
		/// </summary>
		ISpectraCollection SpectraCollection { get; set; }


		/// <summary>
		/// This method should be called to destroy a spectra object before deallocating it.
		/// </summary>
		/// <note>
		/// Because the DLLs interna use reference counting. Because a spectra object can be
		/// spread silently all over the system it is not safe to destroy the object just to
		/// free its memory. In this case might occure that the rest of the system depend on
		/// that object. If the instance still exists each program part can check the validilty
		/// of the instance before using it. If you are sure that there is no further reference
		/// to that object and that no other program part is using it - than you can safely
		/// deallocate it.
		/// </note>
		void Dispose();

		/// <summary>
		/// This method should be called whenever you want to make a copy of the spectrum.
		/// </summary>
		ISpectrum CreateCopy();
		/// <summary>
		/// Unlike CreateCopy and Clone, both Copy overloads take an existing spectrum and return an
		/// ISpectrum. The interface summary rules out creating spectra with new, so the argument
		/// should come from DllInstance.Spectrum.Create() or from another spectrum's copy methods.
		/// </summary>
		ISpectrum Copy(ISpectrum specCopy);
		/// <summary>
		/// SpectrumCopyMode is a Flags enum. NoCopy is 0x0 and AllData is 0x5 (SpectralData 0x1 |
		/// PropertiesData 0x4). The one-dimensional bit 0x2 and the preserve-name bit 0x8 are not
		/// in AllData and must be added explicitly; for example, SpectralDataOneDimensional |
		/// PropertiesDataPreserveName gives 0xF.
		/// </summary>
		ISpectrum Copy(ISpectrum specCopy, SpectrumCopyMode scmMode);

		/// <summary>
		/// Clone as deep copy.
		/// </summary>
		/// <returns>New spectrum.</returns>
		ISpectrum Clone();

		/// <summary>
		/// Split the spectrum into its scans.
		/// </summary>
		/// <returns>The scans.</returns>
		ISpectrum[] Split();

		/// <summary>
		/// Saves the spectrum to its current file.
		/// </summary>
		void Save();

		/// <summary>
		/// Saves the spectrum into a file with the specified path and name.
		/// </summary>
		/// <note>
		/// Current supported file types are:
		/// SPE
		/// CAS
		/// </note>
		void SaveAs(string szFileName);

		/// <summary>
		/// Opens a spectrum file.
		/// </summary>
		/// <param name="szFileName">The full path and file name.</param>
		/// <note>
		/// Current supported file types are:
		/// SPE
		/// CAS
		/// </note>
		void Open(string szFileName);

		/// <summary>
		/// Open a file that contains only calibration data (maybe dark-spectrum as well).
		/// </summary>
		/// <param name="szFileName">The file name.</param>
		/// <returns>Success.</returns>
		bool OpenCalibrationData(string szFileName);

		/// <summary>
		/// Crops the spectrum in the specified channel range.
		/// </summary>
		/// <param name="iLowChannel">Lower limit of the range that is kept (first channel is 0).</param>
		/// <param name="iHighChannel">Highest channel that is kept.</param>
		/// <returns>Success.</returns>
		/// <note>
		/// The crop command sets the start and stop wavelength of the spectrum. Identical
		/// to the channels the wavelengths set the borders of what should be kept. Data
		/// out of the given range will be cut off.
		/// </note>
		bool Crop(int iLowChannel, int iHighChannel);

		/// <summary>
		/// Maximum display value of chart. Used for fixed scales.
		/// </summary>
		double ChartYAxisMax { get; set; }

		/// <summary>
		/// Minimum display value of chart. Used for fixed scales.
		/// </summary>
		double ChartYAxisMin { get; set; }

		/// <summary>
		/// Scale modes.
		/// </summary>
		ChartAxisMode ChartYAxis { get; set; }

		/// <summary>
		/// Display mode.
		/// </summary>
		ChartStyle ChartDrawStyle { get; set; }

		/// <summary>
		/// X-axis label.
		/// </summary>
		string ChartXAxisLabel { get; set; }

		/// <summary>
		/// Y-axis label.
		/// </summary>
		string ChartYAxisLabel { get; set; }

		/// <summary>
		/// Wavelength center of the spectrum
		/// </summary>
		double CenterWavelength { get; set; }

		/// <summary>
		/// Dispersion of spectral channel in nanometers.
		/// </summary>
		double WavelengthLinearDispersion { get; set; }

		/// <summary>
		/// Wavelength of first channel.
		/// </summary>
		double Wavelength1 { get; set; }

		/// <summary>
		/// Wavelength of lass channel.
		/// </summary>
		double Wavelength2 { get; set; }

		/// <summary>
		/// Observation geometry.
		/// </summary>
		DoasCore.Math.ScanGeometry ScanGeometry { get; set; }


		/// <summary>
		/// Resets all markers of the chart to invalid states.
		/// </summary>
		void ResetAllMarkers();

		/// <summary>
		/// Automatically sets the data marker.
		/// </summary>
		/// <param name="mode">The mode e.g. top most or down most intensity.</param>
		void AutoSetMarker(SetMarkerMode mode);

		/// <summary>
		/// Scale has two members, Intensity (0) and OpticalDensity (1). A Scale field an
		/// implementation never assigns holds 0, which is Intensity. The OpticalDensity property is
		/// tied to the OpticalDensityLeft, Center and Right channels declared above.
		/// </summary>
		Scale IntensityScale { get; set; }

		/// <summary>
		/// Free text field
		/// </summary>
		string UserParam1 { get; set; }

		/// <summary>
		/// Free text field
		/// </summary>
		string UserParam2 { get; set; }

		/// <summary>
		/// Free text field
		/// </summary>
		string UserParam3 { get; set; }

		/// <summary>
		/// Free text field
		/// </summary>
		string UserParam4 { get; set; }

		/// <summary>
		/// Free text field
		/// </summary>
		string UserParam5 { get; set; }

		/// <summary>
		/// Free text field
		/// </summary>
		string UserParam6 { get; set; }

		/// <summary>
		/// Free text field
		/// </summary>
		string UserParam7 { get; set; }

		/// <summary>
		/// Free text field
		/// </summary>
		string UserParam8 { get; set; }
	};
}
