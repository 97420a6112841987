using System;

using DoasCore.Spectra;
using DoasCore.Utils;

namespace DoasCore.Device
{
	/// <summary>
	/// <see cref="CALBERIAAutoScan"/> is the implementation of an underlying <see cref="Acton"/> and
	/// used to communicate with an Acton Research device.
	/// </summary>
	public class CALBERIAAutoScan : Acton 
	{
		/// <summary>
		/// This table is separate from the Acton table, so AutoScan uses its own "CALBERIAAutoScan"
		/// calibration keys.
		/// </summary>
		private static MonitoredArrayDouble[] madCALBERIAAutoCalibPoly = null;

		protected object objActiveXAutoScan = null;
		protected Type typeActiveXAutoScan = null;

		protected const int MAXGRATINGS = 3;
		/// <summary>
		/// The default saturation level is 0.8, the fraction of MaxIntCounts used as the AutoScan
		/// target; with 65536 counts that is about 52429.
		/// </summary>
		protected double fSatLevel = 0.8;
		protected int iMaxIntCount = 65536;
		
		public CALBERIAAutoScan()
		{
			// makes it easier to alter the wavelength calibration at run-time
			// => but it is shared between different instances of CALBERIAAutoScan!
			if (madCALBERIAAutoCalibPoly == null)
			{
				madCALBERIAAutoCalibPoly = new MonitoredArrayDouble[MAXGRATINGS];
				IConfiguration iCfg = ConfigurationFactory.CreateConfiguration (typeof(Acton).Assembly, true);
				try {
					for (int i = 0; i < MAXGRATINGS; ++i) {
						madCALBERIAAutoCalibPoly[i] = new MonitoredArrayDouble();
						iCfg.Section = "Calibration";
						string[] arrayStr = iCfg.GetStringArray (("CALBERIAAutoScan" + (i == 0 ? "" : i.ToString())), null);
						if (arrayStr != null)
							madCALBERIAAutoCalibPoly[i].FromStringArray (arrayStr);
					}

				} catch (Exception) {
					for (int i = 0; i < MAXGRATINGS; ++i)
						madCALBERIAAutoCalibPoly[i] = new MonitoredArrayDouble();
				}
			}

			// The base Acton constructor has already run, so both COM drivers must be registered;
			// a missing AutoScan driver surfaces as DeviceNotPresent.
			try {
			// create the AutoScan driver
				typeActiveXAutoScan = ComType.FromProgID("WinDoasCALBERIA.DoasScan");
				objActiveXAutoScan = Activator.CreateInstance (typeActiveXAutoScan);
			} catch (Exception e) {
				throw new DeviceNotPresent(e);
			}
		}
		
		/// <summary>
		/// Scans a spectrum
		/// </summary>
		/// <param name="specData">the spectrum to save the data to</param>
		/// <param name="iScans">the number of iterations to scan the spectrum</param>
		/// <param name="fSaturationLevel">the fraction of the <see cref="MaxIntCounts"/> value</param>
		/// <returns>true if succeeded or false otherwise</returns>
		/// <remarks>This method derives scanning behaviour from the <see cref="Acton"/> base class.
		/// This overloaded method allows one to use AutoScan (if possible in Hardware).</remarks>
		public override bool Scan (ISpectrum specData, int iScans, double fSaturationLevel)
		{
			specData.SuspendEvents();

			Type type = typeActiveXAutoScan;
			// The order of the arguments has to match the AutoScan method signature of the COM
			// driver.
			object[] arrayParams = new object[4];
			arrayParams[0] = specData;				// the spectrum to write to
			arrayParams[1] = iMaxIntCount;			// the maxint parameter
			arrayParams[2] = fSaturationLevel;		// the saturation level to use
			arrayParams[3] = iScans;				// the number of iterations

			// This overload does not call base.Scan, so Acton's spectrum reversal is never applied
			// to AutoScan data.
			if (Convert.ToBoolean (type.InvokeMember("AutoScan", 
				System.Reflection.BindingFlags.InvokeMethod, null, objActiveXAutoScan, arrayParams)) == true) {
			
			// set wavelength calibration from external source
				if (CalibrationPolynomial != null && CalibrationPolynomial.Count > 0)
					specData.CalibPolynomial = CalibrationPolynomial;
				else
					specData.CenterWavelength = Wavelength;
				specData.ResumeEvents();
				return true;
			}
			// Events are resumed on both paths; an exception from InvokeMember skips ResumeEvents.
			specData.ResumeEvents();
			return false;
		}
		/// <summary>
		/// Really scans a spectrum
		/// </summary>
		/// <param name="specData">the spectrum to save the data to</param>
		/// <returns>true if succeeded or false otherwise</returns>
		/// <remarks>This method derives scanning behaviour from the <see cref="Acton"/> base class.
		/// This overloaded method allows one to set the saturation level.</remarks>
		public override bool Scan (ISpectrum specData)
		{
			return Scan (specData, NumScans, SaturationLevel);
		}

	// Properties

		/// <summary>
		/// Gets or sets the scanning exposure time of a spectrometer in msec
		/// </summary>
		/// <remarks>CALBERIAAutoScan does not support the overridden property. Therefore you do not
		/// even see this property in the device settings window.</remarks>
		[System.ComponentModel.Category("Scan Settings")]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Description("Gets or sets the exposure time.")]
		public override double ExposureTime
		{ 
			// Always 0 because AutoScan chooses its own exposure.
			get { return 0;	}
		}

		/// <summary>
		/// Gets or sets the maximum number of overrange channels.
		/// </summary>
		[System.ComponentModel.Category("Scan Settings")]
		[System.ComponentModel.Description("Gets or sets the maximum number of overrange channels.")]
		public int MaxOverrangeChannels
		{
			get { return System.Convert.ToInt32(typeActiveXAutoScan.InvokeMember("MaxOverrangeChannels", 
													System.Reflection.BindingFlags.GetProperty, 
													null, objActiveXAutoScan, null)); }
			set { typeActiveXAutoScan.InvokeMember("MaxOverrangeChannels", 
													System.Reflection.BindingFlags.SetProperty, 
													null, objActiveXAutoScan, new object[] { value }); }
		}

		/// <summary>
		/// Gets or sets the saturation level.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets the saturation level.")]
		[System.ComponentModel.Category("Scan Settings")]
		public double SaturationLevel
		{
			get { return fSatLevel; }
			set { fSatLevel = value; } 
		}

		/// <summary>
		/// Gets or sets the maximum intensity counts.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets the maximum intensity counts.")]
		[System.ComponentModel.Category("Scan Settings")]
		public int MaxIntCounts 
		{
			get { return iMaxIntCount; }
			set { iMaxIntCount = value; }
		}

		public override object Clone()
		{
			CALBERIAAutoScan specData = (CALBERIAAutoScan)base.Clone();
			specData.SaturationLevel = SaturationLevel;
			specData.MaxIntCounts = MaxIntCounts;
			// Copying MaxOverrangeChannels makes COM calls on both devices.
			specData.MaxOverrangeChannels = MaxOverrangeChannels;
			return specData;
		}

		public override bool CopySettings (ISpectrograph specSource)
		{
			if (specSource is CALBERIAAutoScan) {
				CALBERIAAutoScan specSrc = (CALBERIAAutoScan)specSource;
				// A source of any other type is rejected without copying even the base settings.
				base.CopySettings (specSource);
				SaturationLevel = specSrc.SaturationLevel;
				MaxIntCounts = specSrc.MaxIntCounts;
				MaxOverrangeChannels = specSrc.MaxOverrangeChannels;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Gets the monitored array containing the wavelength calibration polynomial (or an empty array if 
		/// that information is not available).
		/// </summary>
		[System.ComponentModel.Category("Calibration")]
		[System.ComponentModel.Description("Edit the wavelength calibration polynomial.")]
		public override IMonitoredArrayDouble CalibrationPolynomial
		{
			get { 
				int iGrating = Grating;
				if (iGrating < 0 || iGrating >= MAXGRATINGS)
					iGrating = 0;
				return madCALBERIAAutoCalibPoly[iGrating];
			}
			set {
				int iGrating = Grating;
				if (iGrating < 0 || iGrating >= MAXGRATINGS)
					iGrating = 0;
				madCALBERIAAutoCalibPoly[iGrating] = (MonitoredArrayDouble)value;

			// save monochromator specific setting locally
				IConfiguration iCfg = ConfigurationFactory.CreateConfiguration(typeof(Acton).Assembly, true);
				iCfg.Section = "Calibration";
				iCfg.SetStringArray (("CALBERIAAutoScan" + (iGrating == 0 ? "" : iGrating.ToString())), 
					madCALBERIAAutoCalibPoly[iGrating].ToStringArray());
			}
		}
	}
}
