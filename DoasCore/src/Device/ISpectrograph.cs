using System;
using DoasCore.Spectra;
using DoasCore.Utils;

namespace DoasCore.Device
{
	/// <summary>
	/// Interface definition for all spectrograph type devices
	/// </summary>
	public interface ISpectrograph : System.ICloneable
	{
		#region -------------- ISpectrograph Properties -------------- 
		/// <summary>
		/// Number of scans to average into a spectrum
		/// </summary>
		int NumScans { get; set; }

		/// <summary>
		/// Exposure time for each scan (milliseconds)
		/// </summary>
		double ExposureTime { get; set; }

		#endregion//-- ISpectrograph Properties ---------

		#region ----------- ISpectrograph Methods -------------- 
		/// <summary>
		/// <p>
		/// Perform a device specific scan operation and store
		/// scan results in a spectrum object.
		/// </p>
		/// </summary>
		/// <param name="specScan">Spectrum object to receive scan results</param>
		/// <returns>true if succeeded</returns>
		bool Scan(ISpectrum specScan);

		/// <summary>
		/// <p>
		/// Perform a device specific scan operation and store
		/// scan results in a spectrum object.
		/// </p>
		/// </summary>
		/// <param name="specScan">Spectrum object to receive scan results</param>
		/// <param name="iNumScans">Number of scans to integrate/average</param>
		/// <param name="fExposureTime">Exposure time for each scan in milliseconds</param>
		/// <returns>true if succeeded</returns>
		bool Scan(ISpectrum specScan, int iNumScans, double fExposureTime);

		/// <summary>
		/// <p>
		/// Get a single scan of the CCD array and returns the maximum intensity value.
		/// </p>
		/// <p>
		/// <b>Note:</b> this is method performs all necessary hardware and interface
		/// initialization, and might not return <u>before a certain amount of time</u>!
		/// Only use this function when polling signal levels, it's very slow!
		/// </p>
		/// </summary>
		double ScanSignalLevel(double fExposureTime);

		/// <summary>
		///Dummy Readout, i.e. one usefull !!! scan done to flush readouts
		/// </summary>
		bool DummyReadout();

        /// <summary>
        /// Initialize hardware and set parameters to default values
        /// </summary>
        bool Initialize();

		#endregion//-- ISpectrograph Methods ------------
	    
		/// <summary>
		/// <p>
		/// Direct handle to the instrument-specific wavelength calibration 
		/// polynomial array.
		/// </p>
		/// </summary>
		IMonitoredArrayDouble CalibrationPolynomial
		{
			// Implementations may share this array between devices of the same type.
			get;
			set;
		}

		/// <summary>
		/// Copies all device settings from the source object to this object.
		/// </summary>
		/// <param name="specSource">Device to copy device settings from</param>
		/// <returns>true if succeeded</returns>
		bool CopySettings(ISpectrograph specSource);
	}
}
