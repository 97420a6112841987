using DoasCore.Spectra;
using DoasCore.Math;
using DoasCore.Utils;

namespace DoasCore.Device
{
	/// <summary>
	/// The Acton class is the implementation of an underlying <see cref="CALBERIADefaultSpectrograph"/> and
	/// used to communicate with an Acton Research device.
	/// </summary>
	public class Acton : CALBERIADefaultSpectrograph
	{
		protected const int MAXGRATINGS = 3;
		private static MonitoredArrayDouble[] madActonCalibPoly = null;
		/// <summary>
		/// The reverse flag is static and shared by every Acton instance and subclass; its default
		/// is true.
		/// </summary>
		private static bool bReverseSpectrum = true;

		public Acton() : base("WinDoasActon.DoasActon")
		{
			// makes it easier to alter the wavelength calibration at run-time
			// => but it is shared between different instances of Acton!
			if (madActonCalibPoly == null)
			{
				madActonCalibPoly = new MonitoredArrayDouble[MAXGRATINGS];
				IConfiguration iCfg = ConfigurationFactory.CreateConfiguration(typeof(Acton).Assembly, true);
				try {
					for (int i = 0; i < MAXGRATINGS; ++i) {
						madActonCalibPoly[i] = new MonitoredArrayDouble();
						iCfg.Section = "Calibration";
						// Keys follow the pattern "Acton", "Acton1", "Acton2" for gratings 0, 1
						// and 2.
						string[] arrayStr = iCfg.GetStringArray (("Acton" + (i == 0 ? "" : i.ToString())), null);
						if (arrayStr != null)
							madActonCalibPoly[i].FromStringArray (arrayStr);
					}

				} catch (System.Exception) {
					for (int j = 0; j < MAXGRATINGS; ++j)
						madActonCalibPoly[j] = new MonitoredArrayDouble();
				}

			// read the reverse spectrum flag and cache it
				iCfg.Section = "Acton";
				bReverseSpectrum = iCfg.GetBoolean ("ReverseSpectrum", true);
			}
		}

		/// <summary>
		/// Gets or sets device ID.
		/// </summary>
		[System.ComponentModel.Category("Device Settings")]
		[System.ComponentModel.Description("Gets or sets device ID.")]
		public int ActonNumber
		{
			// The value is read from the COM object through late binding, so a missing member
			// fails only at run time.
			get { return System.Convert.ToInt32(typeActiveX.InvokeMember("ActonNumber", System.Reflection.BindingFlags.GetProperty, null, objActiveX, null)); }
			set { typeActiveX.InvokeMember("ActonNumber", System.Reflection.BindingFlags.SetProperty, null, objActiveX, new object[] { value }); }
		}

		/// <summary>
		/// Gets or sets the spectrum reversal flag.
		/// </summary>
		[System.ComponentModel.Category("Device Settings")]
		[System.ComponentModel.Description("Gets or sets the spectrum reversal flag.")]
		public bool ReverseSpectrum
		{
			get { return bReverseSpectrum; }
			set 
			{ 
				bReverseSpectrum = value; 
				IConfiguration iCfg = ConfigurationFactory.CreateConfiguration(typeof(Acton).Assembly, true);
				iCfg.Section = "Acton";
				iCfg.SetBoolean ("ReverseSpectrum", bReverseSpectrum);
			}
		}

		public override object Clone()
		{
			Acton actonNew = (Acton)base.Clone();
			// Reading ActonNumber here makes a COM call on the source device.
			actonNew.ActonNumber = ActonNumber;
			return actonNew;
		}

		/// <summary>
		/// Gets the monitored array containing the wavelength calibration polynomial (or an empty array if 
		/// that information is not available).
		/// </summary>
		[System.ComponentModel.Category("Calibration")]
		[System.ComponentModel.Description("Edit the wavelength calibration polynomial.")]
		public override IMonitoredArrayDouble CalibrationPolynomial
		{
			get 
			{ 
				int iGrating = Grating;
				// An out-of-range grating uses the grating 0 calibration.
				if (iGrating < 0 || iGrating >= MAXGRATINGS)
					iGrating = 0;
				return madActonCalibPoly[iGrating];
			}
			set 
			{
				int iGrating = Grating;
				if (iGrating < 0 || iGrating >= MAXGRATINGS)
					iGrating = 0;
				madActonCalibPoly[iGrating] = (MonitoredArrayDouble)value;

			// save monochromator specific setting locally
				IConfiguration iCfg = ConfigurationFactory.CreateConfiguration(typeof(Acton).Assembly, true);
				iCfg.Section = "Calibration";
				iCfg.SetStringArray (("Acton" + (iGrating == 0 ? "" : iGrating.ToString())), 
					madActonCalibPoly[iGrating].ToStringArray());
			}
		}

	// Methods

		/// <summary>
		/// Scans a spectrum
		/// </summary>
		/// <param name="specData">the spectrum to save the data to</param>
		/// <param name="iScans">the number of iterations to scan the spectrum</param>
		/// <returns>true if succeeded or false otherwise</returns>
		/// <remarks>This method takes care of a reversed readout of the spectrograph. If the reverse spectrum flag
		/// is set, the resulting spectrum is reversed again.</remarks>
		public override bool Scan(ISpectrum specData, int iScans, double fExpTime)
		{
			// Events stay suspended across both the scan and the reversal, so listeners get a
			// single update for the final, reversed data.
			specData.SuspendEvents();

			// The result of base.Scan is not checked; the data is reversed even when the scan
			// failed.
			bool bRet = base.Scan (specData, iScans, fExpTime);
			if (bReverseSpectrum) {
			// reverse spectra in-place but do not fire an update;
				bool bVal = specData.EnableMathMarker;
				specData.EnableMathMarker = false;
				SpecMath.Reverse (specData);
				specData.EnableMathMarker = bVal;
			}

			specData.ResumeEvents();
			return bRet;
		}

		public override bool Scan (ISpectrum specData)
		{
			specData.SuspendEvents();

			bool bRet = base.Scan (specData);
			if (bReverseSpectrum) {
			// reverse spectra in-place but do not fire an update;
				bool bVal = specData.EnableMathMarker;
				specData.EnableMathMarker = false;
				SpecMath.Reverse (specData);
				specData.EnableMathMarker = bVal;
			}

			specData.ResumeEvents();
			return bRet;
		}
	}
}
