using System;
using System.Runtime.CompilerServices;

using DoasCore.Utils;

namespace DoasCore.Device
{
	/// <summary>
	/// The <see cref="Triax"/> class is the implementation of an underlying <see cref="CALBERIADefaultSpectrograph"/> and
	/// used to communicate with a HORIBA Jobin Yvon Triax device.
	/// </summary>
	public class Triax : CALBERIADefaultSpectrograph
	{
		protected const int MAXGRATINGS = 3;
		private static MonitoredArrayDouble[] madTriaxCalibPoly = null;

		/// <summary>
		/// Constructs a <see cref="Triax"/> object.
		/// </summary>
		public Triax() : base ("WinDoasTriax.DoasTriax")
		{
			// makes it easier to alter the wavelength calibration at run-time
			// => but it is shared between different instances of Triax!
			if (madTriaxCalibPoly == null)
			{
				// The array is static, so every Triax instance reads and edits the same
				// per-grating calibration tables; they are loaded only by the first constructor
				// call.
				madTriaxCalibPoly = new MonitoredArrayDouble[MAXGRATINGS];
				// The settings are read through the Acton assembly, so Triax and Acton
				// calibrations share one configuration store and are kept apart only by their key
				// prefixes.
				IConfiguration iCfg     = ConfigurationFactory.CreateConfiguration (typeof(Acton).Assembly, true);
				try {
					for (int i = 0; i < MAXGRATINGS; ++i) {
						madTriaxCalibPoly[i] = new MonitoredArrayDouble();
						iCfg.Section = "Calibration";
						// Grating 0 is stored under the plain key "Triax", and later gratings
						// under "Triax1", "Triax2".
						string[] arrayStr = iCfg.GetStringArray (("Triax" + (i == 0 ? "" : i.ToString())), null);
						if (arrayStr != null)
							madTriaxCalibPoly[i].FromStringArray (arrayStr);
					}

				} catch (Exception) {
					// A failed read leaves an empty polynomial in every slot of the table.
					for (int i = 0; i < MAXGRATINGS; ++i)
						madTriaxCalibPoly[i] = new MonitoredArrayDouble();
				}
			}
			InitAdditionalComponents();
		}

	// Properties

		[System.ComponentModel.Description("Edit the wavelength calibration polynomial.")]
		[System.ComponentModel.Category("Calibration")]
		public override IMonitoredArrayDouble CalibrationPolynomial {
			get { 
				int iGrating = Grating;
				// A grating index outside 0..MAXGRATINGS-1 falls back to grating 0 instead of
				// throwing.
				if (iGrating < 0 || iGrating >= MAXGRATINGS)
					iGrating = 0;
				return madTriaxCalibPoly[iGrating];
			}
			set {
				int iGrating = Grating;
				if (iGrating < 0 || iGrating >= MAXGRATINGS)
					iGrating = 0;
				// The cast requires a MonitoredArrayDouble; any other IMonitoredArrayDouble
				// implementation throws InvalidCastException here.
				madTriaxCalibPoly[iGrating] = (MonitoredArrayDouble)value;

				// save monochromator specific setting locally
				IConfiguration iCfg     = ConfigurationFactory.CreateConfiguration (typeof(Acton).Assembly, true);
				iCfg.Section = "Calibration";
				// The whole array is written back under the same key name that the constructor
				// reads.
				iCfg.SetStringArray (("Triax" + (iGrating == 0 ? "" : iGrating.ToString())), 
					madTriaxCalibPoly[iGrating].ToStringArray());
			}
		}
	}
}
